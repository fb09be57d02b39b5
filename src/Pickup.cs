/*
 * A pooled collectible that goes back to the pool once the player is more than the track's
 * stream-out distance past it, or when the track fires its pickup-delete event. The distance check
 * pools the parent, while Remove pools mainObject. RemoveWithPFX spawns the destruction effect at
 * the pickup first. Update does nothing until InitWithTrack sets track and player.
 */
using UnityEngine;

public class Pickup : MonoBehaviour
{
    public enum PickupType
    {
        Coin,
        PowButton,
        LargeCoin,
    };

    public GameObject destructionPFX;
    public PickupType type;
    public GameObject mainObject;
    public Animation playOnPickup;

    private Track track;
    private BouncyPlayer player;
    
    void Update()
    {
        if (!track || !player)
            return;

        if (player.transform.position.x - transform.position.x > track.streamOutDist)
        {
            ObjectPoolController.Destroy(transform.parent.gameObject);
            return;
        }
    }

    void OnDisable()
    {
        if (player)
        {
            track.DeletePickups -= Remove;
        }
    }
    
    public void Remove()
    {
        ObjectPoolController.Destroy(mainObject);
    }

    public void RemoveWithPFX()
    {
        Instantiate(destructionPFX, transform.position, destructionPFX.transform.rotation);
        Remove();
    }

    public void InitWithTrack(Track t)
    {
        track = t;
        player = t.player;
        track.DeletePickups += Remove;
    }
}
