/*
 * On start, applies fontToUse when useOnAndroid is set and newSize when changeSize is set, then
 * destroys itself; objects without a Text component keep it.
 */
using UnityEngine;
using UnityEngine.UI;

public class FontExchange : MonoBehaviour
{
	public Font fontToUse;
	public bool useOnIOS;
	public bool useOnAndroid;
	
	public bool changeSize;
	public int newSize;
	
	void Start()
	{
		useOnIOS = true;
		
		Text textComp = gameObject.GetComponent<Text>();
		
		if (textComp == null) {
			return;
		}
		
		if (useOnAndroid) {
			textComp.font = fontToUse;
		}
		if (changeSize) {
			textComp.fontSize = newSize;
		}
		
		Destroy(this);
	}
}
