/*
 * Hides its own object on Start and, on request, shows either an okay popup or a yes/no popup from
 * UIPopupGeneric; each callback only writes a debug log line.
 */
using UnityEngine;

public class UITestPopup : MonoBehaviour
{
	public UIPopupGeneric popup;
	
	// Use this for initialization
	void Start ()
	{
		gameObject.SetActive(false);
	}

	public void DoPopupOkay()
	{
		popup.PopupOkay( "JOB DONE", "Just letting you know, carry on", () => OkayFunction() );
	}

	public void DoPopupConfirm()
	{
		popup.PopupConfirm( "PLEASE CONFIRM", "You need to answer this correctly or you're done", () => YesFunction(), () => NoFunction() );
	}

	void OkayFunction()
	{
		Debug.Log("OKAY - YOU'RE DONE");
	}

	void YesFunction()
	{
		Debug.Log("YES - I GUESS IT WORKS");
	}

	void NoFunction()
	{
		Debug.Log("NO - DONT DO WHATEVER DONNY DONT DOES");
	}
}
