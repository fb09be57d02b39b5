/*
 * Destroys its own game object as soon as it starts.
 */
using UnityEngine;

public class RemoveOnDroid : MonoBehaviour
{
    void Start()
    {
        Destroy(gameObject);
    }
}
