/*
 * Each frame copies the slider's x position onto this object while keeping its own y and z.
 */
using UnityEngine;

public class CharacterModelContainer : MonoBehaviour
{
    public Transform slider;
    private Transform t;

    private void Start()
    {
        if (!t)
        {
            t = transform;
        }
    }

    private void Update()
    {
        t.position = new Vector3(slider.position.x, t.position.y, t.position.z);
    }
}
