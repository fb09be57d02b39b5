using UnityEngine;

/// <summary>
/// Lives on a child of a pooled object. The parent is what goes back to the pool, so every removal
/// path destroys transform.parent.
/// </summary>
public class Hurdle : MonoBehaviour
{
    public GameObject destructionPFX;

    private Track track;
    private BouncyPlayer player;
    private Material mat;
    private bool cleared;
    private float flashCounter;
    private float curveLength;
    private Rigidbody rb;
    private Animation[] obstacleAnimation;

    void Awake()
    {
        cleared = false;
        flashCounter = 0f;

        // A kinematic Rigidbody lets the hurdle take part in trigger and collision checks without
        // physics moving it.
        if (rb == null)
        {
        	rb = gameObject.AddComponent<Rigidbody>();
        	rb.isKinematic = true;
        }
    }

    void Start()
    {
    }

    void Update()
    {
        // Does nothing until InitWithTrack has supplied both the track and the player.
        if (!track || !player)
            return;

        //So this is a little stupid looking, since the alpha isn't always accessible from the inspector
        //but I was running into issues where mat.color was returning rgba as 1.0000 or 0.9999999, so this
        //corrects to 1.0000
        if (flashCounter < 0f)
        {
            flashCounter = 0f;
            // A counter that went negative is clamped to zero and the curve is sampled at
            // curveLength, its last key, so the flash always ends on the curve's final alpha.
            mat.color = new Vector4(mat.color.r, mat.color.g, mat.color.b, track.hurdleFlashColorCurve.Evaluate(curveLength - flashCounter));
        }
        else if (flashCounter > 0f)
        {
            // The counter runs down from curveLength, so curve time runs forward from 0. With a
            // length of 0.5 and a counter of 0.3, the curve is sampled at time 0.2.
            mat.color = new Vector4(mat.color.r, mat.color.g, mat.color.b, track.hurdleFlashColorCurve.Evaluate(curveLength - flashCounter));
            flashCounter -= Time.deltaTime;
        }

        if (GameManager.gameMode != GameManager.GameMode.Challenge)
        {
            if (player.transform.position.x - transform.position.x > track.streamOutDist)
            {
                ObjectPoolController.Destroy(transform.parent.gameObject);
            }
        }
        //check to see if we've jumped over this hurdle successfully
        //the track calls for the player to go invincible if the hurdle is not cleared, so there's no need
        //to check here after clearing
        if (!cleared && player.transform.position.x > transform.position.x)
        {
            cleared = true;
            player.HurdleCleared();
            // The flash length is the time of the curve's last key, so the flash starts at curve
            // time zero.
            flashCounter = curveLength = track.hurdleFlashColorCurve.keys[track.hurdleFlashColorCurve.length-1].time;
        }
    }

    void OnDisable()
    {
        if (player)
        {
            // The player is set only in InitWithTrack, so a hurdle that was never initialised
            // skips the unsubscribe.
            track.DeleteHurdles -= Remove;
            track.ResetHurdles -= Reset;
        }

        // The hurdle stays cleared until Reset runs, so a reused hurdle cannot report a clear
        // before that.
        cleared = true;
    }

    public void Remove()
    {
        ObjectPoolController.Destroy(transform.parent.gameObject);
    }

    public void RemoveWithPFX()
    {
        // The effect is spawned at this hurdle's position before the parent returns to the pool.
        Instantiate(destructionPFX, transform.position, destructionPFX.transform.rotation);
        Remove();
    }

    //Called by the track class during object pool creation
    public void Reset()
    {
        cleared = false;

        //Rewind obstacle animations
        for (int i = 0; i < obstacleAnimation.Length; i++)
        {
            obstacleAnimation[i].Rewind();
        }
    }

    //Called by the track class when pulled from the pool
    public void InitWithTrack(Track t)
    {
        track = t;
        player = t.player;
        track.DeleteHurdles += Remove;
        // Animations are gathered from the whole pooled parent, not only this object.
        obstacleAnimation = transform.parent.GetComponentsInChildren<Animation>();
        
        //hacky workaround...only want to add a reset listener if there are animations on hurdles...this is only used
        //for challenge mode
        if (obstacleAnimation != null)
        {
            track.ResetHurdles += Reset; 
        }

        // Renderer.material gives this renderer its own material copy, so the alpha flash affects
        // only this hurdle.
        mat = transform.parent.GetComponentInChildren<Renderer>().material;
    }
}
