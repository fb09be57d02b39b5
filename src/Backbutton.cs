/*
 * Maps the Escape key (Android's back button in Unity) either to quitting the app or to firing
 * this object's submit handler.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Backbutton : MonoBehaviour {
	public bool exitsApp;

	void Update () {
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			if(exitsApp)
			{
				Application.Quit();
			}
			else
			{
				PointerEventData pointer = new PointerEventData(EventSystem.current);
				ExecuteEvents.Execute(this.gameObject, pointer, ExecuteEvents.submitHandler);
			}
		}
	}
}
