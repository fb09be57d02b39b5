/*
 * Counts down the particle system's duration from Start, then destroys the whole game object once
 * it passes zero.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class PFXAutoKill : MonoBehaviour
{
    private ParticleSystem pfx;
    private float counter;
    void Start()
    {
        pfx = GetComponent<ParticleSystem>();
        counter = pfx.duration;
    }

    void Update()
    {
        if ((counter -= Time.deltaTime) < 0)
        {
            Destroy(this.gameObject);
        }
    }
}
