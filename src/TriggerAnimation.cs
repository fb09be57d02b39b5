/*
 * Fires a named trigger on a chosen Animator whenever Trigger is called.
 */
using UnityEngine;

public class TriggerAnimation : MonoBehaviour {

	public string triggerName;
	public Animator targetAnimator;

	public void Trigger(){
		Debug.Log ("Triggering "+triggerName);
		targetAnimator.SetTrigger (triggerName);
	}
}
