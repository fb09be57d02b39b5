/*
 * Runs the box-opening screen. A box of the chosen rarity is spawned and stepped through PreOpen,
 * Opening and Open on timers; a character reward then appears, and after a further delay one claim
 * button is shown. StartReward charges the rarity price unless freeGift is set,
 * StartChallengeReward gives the track's challenge character, and the EOR path asks for
 * confirmation in a popup first. fromEOR and fromChallenge choose the transitions and the claim
 * button, and RemoveReward clears them and destroys the spawned objects.
 */
using UnityEngine;
using System.Collections;

// Controller for Reward screen
public class UIRewardScreen : MonoBehaviour
{
    [HideInInspector] public CharacterManager.Rarity boxType;
	public CharacterManager characterManger;
    public Track track;
	
    public Animator uiAnimator;
	public UIProgressBarNextBitbox uiNextBitbox;
    
    public GameObject[] bitboxPrefabs;

	GameObject currentReward;
    GameObject currentBitbox;
	Bitbox bitbox;

	public GameObject placeholderReward;
	public GameObject rewardContainer;
	public GameObject bitboxContainer;
    public GameObject buttonOpen;
	public GameObject buttonClaim;
	public GameObject buttonClaimFromEOR;
	public GameObject buttonClaimFromMain;
    public GameObject buttonClaimFromChallenge;
    /// <summary>
    /// Skips the charge for exactly one StartReward call, which then clears it.
    /// </summary>
    [HideInInspector] public bool freeGift = false;
	[HideInInspector]public bool fromEOR = false;
    [HideInInspector] public bool fromChallenge = false;

    public UIPopupGeneric popupWindow;

    public float rewardOpenDelay = 0.5f;
    public float rewardSpawnDelay = 1.0f;
    public float rewardClaimDelay = 3.0f;

	Animator rewardAnim;
	string rewardType;
    /// <summary>
    /// When set, the next opened reward is this character rather than a pick from
    /// GetCharacterReward; OpenReward clears it after use.
    /// </summary>
    CharacterManager.CharacterData specificCharacter = null;

	// Use this for initialization
	void Start ()
	{
		buttonOpen.SetActive (false);
		buttonClaim.SetActive (false);
		buttonClaimFromEOR.SetActive (false);
		buttonClaimFromMain.SetActive (false);
    }

	public void StartReward( string rewardType )
	{
		rewardAnim = rewardContainer.GetComponent<Animator>();

        // Enum.Parse throws for a name that is not a Rarity member, so rewardType must match a
        // member name exactly.
        boxType = (CharacterManager.Rarity)System.Enum.Parse(typeof(CharacterManager.Rarity), rewardType);

        // Check if already maxed
        if (CharacterManager.CheckRarityCollected(boxType))
        {
            // Returning here charges nothing and clears fromEOR, so the next attempt starts
            // without the EOR flag.
            popupWindow.PopupOkay("ALL COLLECTED", "You already own all of the characters in this category.", () => ClosePanel());
            AudioController.Play("UI_Fail");
            fromEOR = false;
            return;
        }

        // Check if player has enough coins
        int cost = GameManager.rarityPrices[(int)boxType];

		// A free gift is never checked against the balance.
		if(!freeGift)
		{

			// The price may equal the balance; for example, 100 coins and a price of 80 leave 20.
			if(cost <= GameManager.Coins)
			{
				GameManager.Coins -= cost;

				// The box opens from the screen it was bought on, once it is paid for.
				uiAnimator.Play(fromEOR ? "UI_EOR_To_BitboxOpen" : "UI_Bitbox_To_BitboxOpen");
			}
			else
			{
				popupWindow.PopupOkay("FAIL", "You need more coins.", ()=> ClosePanel());
				AudioController.Play("UI_Fail");
				fromEOR = false;
				return;
			}
		}
		else
		{
			freeGift = false;
		}

        // Common, Rare and Epic use bitboxPrefabs entries 0, 1 and 2.
        switch (boxType)
        {
            case CharacterManager.Rarity.Common:
                currentBitbox = InstantiatePrefab(bitboxPrefabs[0], bitboxContainer);
                break;
            case CharacterManager.Rarity.Rare:
                currentBitbox = InstantiatePrefab(bitboxPrefabs[1], bitboxContainer);
                break;
            case CharacterManager.Rarity.Epic:
                currentBitbox = InstantiatePrefab(bitboxPrefabs[2], bitboxContainer);
                break;
        }

        bitbox = currentBitbox.transform.GetComponent<Bitbox>();
        bitbox.SetState("PreOpen");

		// The object is activated before the coroutine starts because Unity cannot start a
		// coroutine on an inactive object.
		gameObject.SetActive(true);

        StartCoroutine(PreOpenReward());
    }

    // Gift challenge free character
    public void StartChallengeReward()
    {
        // The challenge character is assigned up front and kept in specificCharacter so that
        // OpenReward shows that exact character; no coins are charged.
        specificCharacter = CharacterManager.GetCharacter(track.ChallengeReward);
        characterManger.AssignChallengeReward(specificCharacter);

        rewardAnim = rewardContainer.GetComponent<Animator>();

        boxType = specificCharacter.rarity;

        fromChallenge = true;

        switch (boxType)
        {
            case CharacterManager.Rarity.Common:
                currentBitbox = InstantiatePrefab(bitboxPrefabs[0], bitboxContainer);
                break;
            case CharacterManager.Rarity.Rare:
                currentBitbox = InstantiatePrefab(bitboxPrefabs[1], bitboxContainer);
                break;
            case CharacterManager.Rarity.Epic:
                currentBitbox = InstantiatePrefab(bitboxPrefabs[2], bitboxContainer);
                break;
        }

        bitbox = currentBitbox.transform.GetComponent<Bitbox>();
        bitbox.SetState("PreOpen");

        gameObject.SetActive(true);

        StartCoroutine(PreOpenReward());
    }

    private void ClosePanel()
    {

    }

    /// <summary>
    /// With the default delays, the box waits 0.5 s before opening, the reward appears 1 s later,
    /// and a claim button follows 3 s after that, 4.5 s in all.
    /// </summary>
    IEnumerator PreOpenReward()
    {
        yield return new WaitForSeconds(rewardOpenDelay);

        StartOpenReward();
    }

    public void StartOpenReward()
    {
        StartCoroutine(OpenReward());
    }

    // OPEN A BITBOX
	IEnumerator OpenReward()
	{
        bitbox.SetState ("Opening");
		yield return new WaitForSeconds(rewardSpawnDelay);
		
		bitbox.SetState ("Open");
		// InstantiatePrefab also replays the reward container's open animation.
		currentReward						= InstantiatePrefab( placeholderReward, rewardContainer );

        if (specificCharacter != null)
        {
            currentReward.GetComponent<Character>().SetCharacter(specificCharacter);
            AudioController.Play(specificCharacter.startAudio);

            specificCharacter = null;
        }
        else
        {
            currentReward.GetComponent<Character>().SetCharacter(characterManger.GetCharacterReward(boxType));
        }

        StartCoroutine(EnableClaimButton());
        StopCoroutine(OpenReward());
    }

    // Enable CLAIM buttons

    IEnumerator EnableClaimButton()
    {

        yield return new WaitForSeconds(rewardClaimDelay);

        // fromEOR takes precedence over fromChallenge; with neither set, the plain claim button
        // appears.
        if (fromEOR)
        {
            buttonClaimFromEOR.SetActive(true);
        }
        // Main Menu "Gift" button From challenge
        else if (fromChallenge)
        {
            buttonClaimFromChallenge.SetActive(true);
        }
        else
        {
            buttonClaim.SetActive(true);
        }

        StopCoroutine(EnableClaimButton());
    }
    
    // Remove showing reward for this cycle
    public void RemoveReward()
	{
		// Undoes what one reward cycle set, so the next StartReward begins with hidden buttons and
		// cleared flags.
		buttonOpen.SetActive(false);
		buttonClaim.SetActive(false);
		buttonClaimFromEOR.SetActive(false);
		buttonClaimFromChallenge.SetActive(false);
		fromEOR = false;
		fromChallenge = false;
		Destroy(currentBitbox);
		Destroy(currentReward);
	}

	/// <summary>
	/// Stores rewardType because the confirm callback takes no arguments and EorBitboxPurchase
	/// reads it from the field.
	/// </summary>
	public void ConfirmEorBitboxPurchase( string rewardType )
	{
		this.rewardType 	= rewardType;
		
		int cost			= GameManager.rarityPrices[(int)System.Enum.Parse(typeof(CharacterManager.Rarity), rewardType)];

        popupWindow.PopupConfirm("Confirm purchase", "Buy a " +rewardType+ " Bitbox for "+cost+" coins?", () => EorBitboxPurchase(), () => ClosePanel());
	}

	public void EorBitboxPurchase()
	{
		// Set before StartReward so the purchase plays the EOR transition and later shows the EOR
		// claim button.
		fromEOR	= true;
		
		StartReward( this.rewardType );

		// Passing 0 restarts the progress bar at the balance left after the charge.
		uiNextBitbox.UpdateProgressBar(0);
		AudioController.Play("UI_Click");

		characterManger.ResetRewardName();
	}

	GameObject InstantiatePrefab( GameObject srcPrefab, GameObject parentGO )
	{
		GameObject newGO			= Instantiate(srcPrefab) as GameObject;
		// The copy is parented first, then given the prefab's own local position, rotation and
		// scale, so it sits at that offset inside the new parent.
		newGO.transform.parent		= parentGO.transform;
		newGO.name					= srcPrefab.name;

		// rewardAnim must already be fetched; both start methods fetch it before their first call
		// here.
		rewardAnim.Play("Anim_Reward_Open");

		newGO.transform.localPosition		= srcPrefab.transform.localPosition;
		newGO.transform.localRotation		= srcPrefab.transform.localRotation;
		newGO.transform.localScale			= srcPrefab.transform.localScale;

		return newGO;
	}

	public void ClaimFromEor()
	{
		uiAnimator.Play("UI_BitboxOpen_To_EOR");
		RemoveReward();

		characterManger.ResetRewardName();
    }

	public void ClaimFromMain()
	{
		uiAnimator.Play("UI_BitboxOpen_To_MainMenu");
		RemoveReward();

		characterManger.ResetRewardName();
	}

    public void ClaimFromChallenge()
    {
		RemoveReward();
	}

}
