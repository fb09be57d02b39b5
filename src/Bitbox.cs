/*
 * Drives a box's animation, sound and particle effects from its public state, which Update checks
 * every frame. The preOpen, opening and open flags make the PreOpen, Opening and Open actions run
 * once each, while Idle keeps firing a rumble on a randomised timer. State can be set directly or
 * by name through SetState. Start must run before the stroke colour methods, because it looks up
 * the material they write to.
 */
using UnityEngine;

public class Bitbox : MonoBehaviour {

	public enum BitboxState{
		Idle,
		PreOpen,
		Opening,
		Open,
		Static
	}
	private Animator anim;
	private Material mat;
	public Color strokeColour;
	
	public BitboxState state = BitboxState.Idle;
	
	bool preOpen = false;
	bool opening = false;
	bool open = false;
	
	public float idleOffsetMin;
	public float idleOffsetMax;
	
	float idleCount = 0;
	float idleOffset = 0;
	public float idleTimer = 3f;

	public GameObject pfxIdlePrefab;
	ParticleSystem pfxIdle;
	public GameObject pfxOpeningPrefab;
	ParticleSystem pfxOpening;
	public GameObject pfxOpenPrefab;
	ParticleSystem pfxOpen;
	
	/// <summary>
	/// The value is redrawn after every rumble, so identical boxes drift out of step instead of
	/// rumbling together.
	/// </summary>
	float RandomiseOffset(){
		return Random.Range(idleOffsetMin,idleOffsetMax);
	}

	/// <summary>
	/// Enum.Parse is case-sensitive here and throws an ArgumentException for any name that is not a
	/// BitboxState member.
	/// </summary>
	public void SetState(string newState){
		state = (BitboxState)System.Enum.Parse(typeof(BitboxState), newState);
	}
	
	public void SetStrokeColor(Color newColor){
		mat.color = newColor;
	}
	public void ResetStrokeColor(){
		mat.color = strokeColour;
	}
	
	void Start () {
		anim = GetComponentInChildren<Animator>();
		// Renderer.material hands this renderer its own material instance, so colour changes
		// recolour only this box's border.
		mat = transform.GetChild(0).Find("Border").renderer.material;
		SetStrokeColor(strokeColour);
		idleOffset = RandomiseOffset();
		if(pfxIdlePrefab != null){
			pfxIdle = InstantiatePrefab(pfxIdlePrefab, transform).GetComponent<ParticleSystem>();
		}
		if(pfxIdle){
			pfxIdle.Play();
		}
	}
	
	void Update () {
		switch(state){
			case(BitboxState.Static):
				anim.Play("Static");
				break;
			case(BitboxState.Idle):
				//Idle Timer stuff
				if(idleCount > idleTimer+idleOffset){
					idleCount = 0f;
					idleOffset = RandomiseOffset();
					anim.Play("Anim_Bitbox_Rumble");
				}
				idleCount += Time.deltaTime;
				//Idle Loop
				break;
			case(BitboxState.PreOpen):
				//PreOpen Loop
				if(!preOpen){
					preOpen = true;
					anim.Play("Anim_Bitbox_PreOpen");
					AudioController.Play("BitBox_Start");
					AudioController.Play("BitBox_Loop");
					AudioController.Play("Music_Fill");
					AudioController.SetCategoryVolume("Music", 0);
				}
				break;
			case(BitboxState.Opening):
				if(!opening){
					if(pfxIdle){
						pfxIdle.Stop ();
					}
					pfxOpening = InstantiatePrefab(pfxOpeningPrefab, transform).GetComponent<ParticleSystem>();
					pfxOpening.Play();

                    opening = true;
					anim.Play("Anim_Bitbox_Open");
					AudioController.Play("BitBox_Stop");
			        AudioController.Stop("BitBox_Loop");
				}
				break;
			case(BitboxState.Open):
				if(!open){
					pfxOpen = InstantiatePrefab(pfxOpenPrefab, transform).GetComponent<ParticleSystem>();
					pfxOpen.Play();
					open = true;
				}
				break;
		}
	}
	
    /// <summary>
    /// The clone is parented first and then given the prefab's local position, rotation and scale,
    /// so the offset authored on the prefab is applied relative to this box. Copying the name drops
    /// Unity's "(Clone)" suffix.
    /// </summary>
    GameObject InstantiatePrefab(GameObject srcPrefab, Transform parentTransform){
	    GameObject newItem = Instantiate (srcPrefab) as GameObject;
	    
	    newItem.transform.parent = parentTransform;
	    newItem.name = srcPrefab.name;
	    
	    newItem.transform.localPosition = srcPrefab.transform.localPosition;
	    newItem.transform.localRotation = srcPrefab.transform.localRotation;
	    newItem.transform.localScale = srcPrefab.transform.localScale;
		
		return newItem;
    }
}
