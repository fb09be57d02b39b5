/*
 * Keeps a UI Text showing the global coin count by polling it every quarter second.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UILabelGlobalCurrency : MonoBehaviour{
	
	Text label;
	int currentCount;
	
	void Awake(){
        label = GetComponent<Text>();
        StartCoroutine(CheckForChanges());
	}
    /// <summary>
    /// Coroutines stop when the object is disabled, so polling is restarted on each enable.
    /// </summary>
    void OnEnable(){
        StartCoroutine(CheckForChanges());
    }
	
	IEnumerator CheckForChanges(){
		while(true){
			// currentCount starts at 0, so a balance of 0 is never written until the count first
			// changes.
			if(currentCount != GameManager.Coins){
				label.text = GameManager.Coins.ToString();
				currentCount = GameManager.Coins;
			}
			yield return new WaitForSeconds(0.25f);
		}
	}
}
