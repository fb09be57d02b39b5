/*
 * Finds the child named Shadow once at start and scales it uniformly by shadowSize, then each
 * frame keeps it under the root bone's x and z.
 */
using UnityEngine;

public class DropShadowFollow : MonoBehaviour
{
    public Transform rootbone;
    public float shadowSize = 1f;

    private Transform t;

    private void Start()
    {
        t = FindDropshadow();
    }

    private void Update()
    {
        // The height is fixed at 0.1, so the shadow stays at that height whatever height the bone
        // reaches.
        t.position = new Vector3(rootbone.position.x, 0.1f, rootbone.position.z);
    }

    private Transform FindDropshadow()
    {
        Transform shadowTransform = transform.FindChild("Shadow");
        shadowTransform.localScale = new Vector3(shadowSize, shadowSize, shadowSize);
        return shadowTransform;
    }
}
