/*
 * Returns a pooled track kit's parent to the pool once the player is more than the track's
 * stream-out distance past it, except in challenge mode. Update does nothing until InitWithTrack
 * sets track and player.
 */
using UnityEngine;

public class Kit : MonoBehaviour
{
    private Track track;
    private BouncyPlayer player;
    void Update()
    {
        if (!track || !player)
            return;

        if (GameManager.gameMode != GameManager.GameMode.Challenge)
        {
            if (player.transform.position.x - transform.position.x > track.streamOutDist)
            {
                ObjectPoolController.Destroy(transform.parent.gameObject);
                return;
            }
        }
    }

    void OnDisable()
    {
        // In menu mode the track is told which parent object left.
        if (GameManager.gameMode == GameManager.GameMode.Menu)
            track.KitRemoved(transform.parent.gameObject);

        if (player)
        {
            // The delete hook is only added outside challenge mode, but removing an unadded
            // handler from a C# event does nothing.
            track.DeleteKits -= Remove;
        }
    }

    void Remove()
    {
        ObjectPoolController.Destroy(transform.parent.gameObject);
    }

    public void InitWithTrack(Track t)
    {
        track = t;
        player = t.player;

        if (GameManager.gameMode != GameManager.GameMode.Challenge)
        {
            track.DeleteKits += Remove;
        }
    }
}
