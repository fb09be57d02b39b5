/*
 * Groups Hurdle, Pickup and Kit references on one object; holds no logic.
 */
using UnityEngine;

public class FunctionalityLookup : MonoBehaviour
{
    public Hurdle hurdle;
    public Pickup pickup;
    public Kit kit;
}
