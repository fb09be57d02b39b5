/*
 * Follows the player on x and z at a fixed offset while keeping the starting height, then adds
 * random jitter for two shakes driven by animation curves. PlayerDeath and PowShake load a
 * countdown with their curve's last key time. Each LateUpdate shrinks that counter and samples the
 * curve at the elapsed time, using the value as the jitter range. Start needs the player assigned
 * and both curves to have at least one key.
 */
using UnityEngine;

public class MainCamera : MonoBehaviour
{
    public Transform player;
    public AnimationCurve deathShake;
    public AnimationCurve powShake;

    private Vector3 origOffset;
    private Vector3 origPos;
    private float deathCounter;
    private float deathLength;
    private float powCounter;
    private float powLength;
    private Transform thisTrans;

    private Vector3 targetPos;
    private Vector3 oldPos;
    private Vector3 camVelocity = Vector3.zero;
    private float smoothTime = 0.3F;

    void Start()
    {
        thisTrans = transform;
        origPos = thisTrans.position;
        oldPos = origPos;
        origOffset = transform.position - player.position;
        deathLength = deathShake.keys[deathShake.length - 1].time;
        powLength = powShake.keys[powShake.length - 1].time;
    }

    void LateUpdate()
    {
        if (GameManager.Paused)
        {
            return;
        }

        // Once the challenge is finished the target stays where it was, so the camera stops
        // tracking.
        targetPos = GameManager.ChallengeFinished ? targetPos : new Vector3(player.position.x + origOffset.x, origPos.y, player.position.z + origOffset.z);

        //snap straight to the target if it moved to the left, otherwise follow with a little bit of lag
        Vector3 currentPos = oldPos.x > targetPos.x ? targetPos : Vector3.SmoothDamp(oldPos, targetPos, ref camVelocity, smoothTime);
        thisTrans.position = currentPos;
        // oldPos is saved before any shake is added, so the jitter never builds up into the follow
        // position.
        oldPos = currentPos;

        //execute the shake if it's running
        if (deathCounter < 0)
        {
            deathCounter = 0f;
        }
        else if (deathCounter > 0f)
        {
            deathCounter -= Time.deltaTime;
            float t = deathShake.Evaluate(deathLength - deathCounter);
            SetShakePos(t);
        }

        if (powCounter < 0)
        {
            powCounter = 0f;
        }
        else if (powCounter > 0f)
        {
            powCounter -= Time.deltaTime;
            float t = powShake.Evaluate(powLength - powCounter);
            SetShakePos(t);
        }
    }

    //Called by BouncyPlayer on death
    public void PlayerDeath()
    {
        deathCounter = deathLength;
    }

    public void PowShake()
    {
        powCounter = powLength;
    }

    /// <summary>
    /// Offsets are only positive, from 0 to t on each axis, so the shake pushes the camera up,
    /// right and back.
    /// </summary>
    private void SetShakePos(float t)
    {
        thisTrans.position += new Vector3(Random.Range(0f, t), Random.Range(0f, t), Random.Range(0f, t));
    }
 }
