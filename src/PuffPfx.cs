using UnityEngine;

public class PuffPfx : MonoBehaviour
{
    private Track track;
    private BouncyPlayer player;
    private Transform t;
    //setting up a bool just to make sure this script was properly inited before trying to use the track controller
    //at all during the disable call. This was only necessary because of an occasional exception when the
    //clearPfx call was being made on disable, which should really only happen if the object is disabled by going
    //offscreen, that should never happen before it's beginning to shrink
    private bool inited;

    void Awake()
    {
        t = transform;
    }

    void Update()
    {
        // There is no init check here, so InitWithTrack must run before the first Update.
        if (player.transform.position.x - t.position.x > track.streamOutDist)
        {
            Remove();
        }
    }

    /// <summary>
    /// The parameter t hides the Transform field t, so inside this method t is the Track.
    /// </summary>
    public void InitWithTrack(Track t, BouncyPlayer p)
    {
        track = t;
        player = p;
        track.DeletePfx += Remove;
        inited = true;
    }

    private void Remove()
    {
        ObjectPoolController.Destroy(gameObject);
    }


    void OnDisable()
    {
        // The inited flag limits unsubscribing to objects that actually subscribed to DeletePfx.
        if (inited)
            track.DeletePfx -= Remove;
    }
}
