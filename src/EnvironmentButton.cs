/*
 * Holds one Inspector-set integer for other code to read; no behaviour.
 */
using UnityEngine;

public class EnvironmentButton : MonoBehaviour {
    public int environmentNumber;
}
