/*
 * On start, appends a licence attribution sentence after the existing text of the Text component
 * on this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditAdditions : MonoBehaviour
{
    void Start()
    {
        Text credits = gameObject.GetComponent<Text>();

        credits.text += "The Android robot is reproduced or modified from work created and shared by Google and used according to terms described in the Creative Commons 3.0 Attribution License.";
    }
}
