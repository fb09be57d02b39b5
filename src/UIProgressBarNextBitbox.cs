/*
 * Animates a coin bar that counts up one coin per tick to GameManager.Coins, and shows which box
 * rarity the count can buy next. UpdateProgressBar must be called before the first Update. On its
 * first call it caches the Animator and bar sizes and spawns the particle effects, the three box
 * arts and a grey box; on every call it resets the count. Each frame, Update checks for a full bar
 * and adds a coin when the tick timer expires. It then sets the target price, box art and label
 * from rarityPrices and the collected rarities, and redraws the bar.
 */
using UnityEngine;

public class UIProgressBarNextBitbox : MonoBehaviour
{
    private bool initialized;
    private enum BitboxType
    {
        Common,
        Rare,
        Epic,
        Grey
    };

	private Animator anim;

	private RectTransform	barContainer;
	public	RectTransform	bar;
    public UnityEngine.UI.Image barImage;
    public UnityEngine.UI.Text labelValue;
    public UnityEngine.UI.Text labelBitboxCount;
    public UnityEngine.UI.Text labelBitboxType;

    public GameObject[] buttonBitboxes;
    public GameObject[] bitboxArts;
    public GameObject bitboxGrey;
    public GameObject[] bitboxArtContainers;
    public GameObject bitboxGreyContainer;

	/// <summary>
	/// Width and height are read once from the RectTransforms in InitializeProgressBar and reused
	/// for every redraw.
	/// </summary>
	private float	maxBarWidth;
	private float	currentBarWidth;
	private float	defaultBarHeight;

	public Transform pfxBarFillContainer;
	public GameObject prefabPfxBarFill;
	private ParticleSystem pfxBarFill;

	public Transform pfxAffordContainer;
	public GameObject prefabPfxAfford;
	private ParticleSystem pfxAfford;

	public float initialFillDelay;

	/// <summary>
	/// Seconds per coin at speed 1; IncrementBar divides it by the current speed.
	/// </summary>
	public float incrementTime = 1.0f;
	float speed = 1.0f;
	private int currentValue = 0;
	public int targetValue = 50;
	private float fillTimer = 0.0f;
	/// <summary>
	/// Set every frame by IncrementBar when the count covers the cheapest price; it decides whether
	/// the current box's buy button can show.
	/// </summary>
	bool affordBitbox = false;
	[HideInInspector] public bool barFillFinished = false;

	bool fullBarTriggered = false;

    public Color bitboxStrokeBuy;

    // Bitboxes
    BitboxType bitboxType;
    Bitbox[] bitboxes;
    Bitbox greyBitbox;
    Bitbox currentBitbox;
    bool bitboxesReady = false;
    
    /// <summary>
    /// Order matters: the full check sees the target left by the previous frame, and the redraw
    /// comes after IncrementBar has moved the count.
    /// </summary>
    void Update()
    {
        CheckBarFull();
		IncrementBar();
        RefreshProgressBar();
	}

    void RefreshProgressBar()
    {
        int rarityAvailable = -1;
        int rarityThreshold = 0;

        // figure out what the next available bitbox is
        for(int i = 0; i < 3; i ++)
        {
            // rarityAvailable ends as the highest rarity index that is both affordable and not
            // fully collected, and rarityThreshold counts the collected ones. For example, with
            // Common collected and the count covering the Rare price but not the Epic price, it
            // ends as 1 with a threshold of 1.
            if(
                currentValue >= GameManager.rarityPrices[i] &&
               !CharacterManager.CheckRarityCollected((CharacterManager.Rarity)i))
            {
                rarityAvailable = i;
            }
            else if (CharacterManager.CheckRarityCollected((CharacterManager.Rarity)i))
            {
                rarityThreshold ++;
            }
        }

        // check if we have everything

        if (rarityThreshold == 3)
            rarityAvailable = -2;

        // -2 and -1 show the grey box. For 0 to 2 the target becomes the price of the next tier
        // up, or stays at that tier's own price when the tier above is collected. The animator's
        // rarity value follows the tier of the chosen target.
        switch(rarityAvailable)
        {
            case -2: // ALL UNLOCKED
                SwitchGreybox();
                labelBitboxType.text = Localisation.GetLocalisedString("ALL UNLOCKED!");

                anim.SetFloat("rarity", 0.0f);
                // A zero target makes SetBarWidth show COMPLETE instead of a count.
                targetValue = 0;
                break;

            case -1: // Nothing affordable yet
                SwitchGreybox();
                if (CharacterManager.CheckRarityCollected(CharacterManager.Rarity.Common))
                    labelBitboxType.text = Localisation.GetLocalisedString("ALL UNLOCKED!");
                else
                    labelBitboxType.text = Localisation.GetLocalisedString("NEXT COMMON");

                anim.SetFloat("rarity", 0.0f);
                // The target stays at the cheapest price until some uncollected rarity becomes
                // affordable.
                targetValue = GameManager.rarityPrices[0];
                break;

            case 0: // Common
                SwitchBitboxArt(0);
                if (CharacterManager.CheckRarityCollected(CharacterManager.Rarity.Rare))
                {
                    labelBitboxType.text = Localisation.GetLocalisedString("NEXT COMMON");

                    anim.SetFloat("rarity", 0.0f);
                    targetValue = GameManager.rarityPrices[0];
                }
                else
                {
                    labelBitboxType.text = Localisation.GetLocalisedString("NEXT RARE");
                    anim.SetFloat("rarity", 1.0f);
                    targetValue = GameManager.rarityPrices[1];
                }

                break;
                
            case 1: // Rare
                SwitchBitboxArt(1);
                if (CharacterManager.CheckRarityCollected(CharacterManager.Rarity.Epic))
                {
                    labelBitboxType.text = Localisation.GetLocalisedString("NEXT RARE");
                    anim.SetFloat("rarity", 1.0f);
                    targetValue = GameManager.rarityPrices[1];
                }
                else
                {
                    labelBitboxType.text = Localisation.GetLocalisedString("NEXT EPIC");
                    anim.SetFloat("rarity", 2.0f);
                    targetValue = GameManager.rarityPrices[2];
                }
                break;
                
            case 2: // Epic
                SwitchBitboxArt(2);
                labelBitboxType.text = Localisation.GetLocalisedString("NEXT EPIC");
                anim.SetFloat("rarity", 2.0f);
                targetValue = GameManager.rarityPrices[2];
                break;
        }

        SetBarWidth(currentValue);
    }

    // Switch between different bitboxes outside
    void SwitchBitboxArt(int boxId)
    {
        for(int i = 0; i < 3; i ++)
        {
            if(i == boxId)
            {
                // The container is shown, and currentBitbox and bitboxType are updated, only when
                // the type changes; a repeat call for the same box only hides the others.
                if(i != (int)bitboxType)
                {
                    bitboxArtContainers[i].SetActive(true);
                    currentBitbox = bitboxes[i];
                    bitboxType = (BitboxType)i;
                }
            }
            else
            {
                bitboxArtContainers[i].SetActive(false);
            }

            // Only the current type's buy button can show, and only while the count covers the
            // cheapest price.
            if(i == (int)bitboxType)
            {
                buttonBitboxes[i].SetActive(affordBitbox);
            }
            else
            {
                buttonBitboxes[i].SetActive(false);
            }
            
        }
        bitboxGreyContainer.SetActive(false);
    }

    // When you have all the bitboxes...
    void SwitchGreybox()
    {
        for (int i = 0; i < 3; i++)
        {
            if (i == (int)bitboxType)
            {
                buttonBitboxes[i].SetActive(affordBitbox);
            }
            else
            {
                buttonBitboxes[i].SetActive(false);
            }

                bitboxArtContainers[i].SetActive(false);
        }

        bitboxGreyContainer.SetActive(true);
        // Setting Grey makes the next SwitchBitboxArt call, whatever its index, count as a change,
        // so that box's container is shown again.
        bitboxType = BitboxType.Grey;
    }

	/// <summary>
	/// While the count is at or past the target and the Full state is not playing, this sets the
	/// animator's full flag and plays the final coin sound. Only UpdateProgressBar clears the flag.
	/// </summary>
	void CheckBarFull()
	{
		// Check if next bitboxing is valid
		fullBarTriggered = (currentValue >= targetValue);

		if(fullBarTriggered)
		{
			if(!anim.GetCurrentAnimatorStateInfo(0).IsName("UI_BitboxProgressBar_Full"))
			{
				fullBarTriggered = true;
				anim.SetBool("full", true);
				
				AudioController.Play("UI_CoinFinal");
			}
		}
	}

	void IncrementBar()
	{
        if (!barFillFinished)
        {
            // Speed is the number of coins still to show, clamped to 1 to 4. With incrementTime 1
            // and ten coins left, speed is 4 and a coin is added every 0.25 seconds. The last coin
            // takes a full second.
            speed = Mathf.Clamp(GameManager.Coins - currentValue, 1.0f, 4.0f);
            anim.SetFloat("speed", speed);
            // fillTimer starts at minus initialFillDelay, so the first coin waits that delay plus
            // one interval.
            if (fillTimer >= incrementTime / speed)
            {
                // Each added coin emits eight fill particles and restarts the add-coin animation
                // from its first frame.
                pfxBarFill.Emit(8);

                anim.Play("UI_BitboxProgressBar_AddCoin", 0, 0.0f);
                AudioController.Play("UI_CoinAdd");

                fillTimer = 0.0f;

                currentValue++;
            }
            else
            {
                fillTimer += Time.deltaTime;
            }
        }

        // This assigns and tests in one step: filling stops once the count reaches the balance,
        // and a count above the balance is pulled down to it.
        if(barFillFinished = currentValue >= GameManager.Coins)
		{
            currentValue = GameManager.Coins;
		}

		// This is also an assignment: affordBitbox records whether the count covers the cheapest
		// price, and the afford effect plays only while it does.
		if(affordBitbox = currentValue >= GameManager.rarityPrices[0])
		{
			if(!pfxAfford.isPlaying)
				pfxAfford.Play();
        }
		else
		{
			if(pfxAfford.isPlaying)
				pfxAfford.Stop();
		}
	}
	void SetBarWidth(int barValue)
	{
        // The width is the filled fraction of maxBarWidth less 10, clamped between 5 and the full
        // width. For example, 25 of 50 on a 300-wide bar gives 0.5 * 300 - 10 = 140.
        currentBarWidth = Mathf.Clamp((barValue / (float)targetValue) * maxBarWidth - 10.0f, 5.0f, maxBarWidth);
        bar.sizeDelta = new Vector3(currentBarWidth, defaultBarHeight);

		labelValue.text = barValue + "/" + targetValue;

		// A zero target is set only when every rarity is collected; it replaces the count text.
		if(targetValue == 0)
		{
			labelValue.text = Localisation.GetLocalisedString("COMPLETE");
		}
	}

    void InitializeProgressBar()
    {
        // Grab our progress bar values
        anim				= GetComponent<Animator>();
        barContainer			= GetComponent<RectTransform>();
        
        // The bar's full width is the width of the object this component sits on, captured once.
        maxBarWidth			= barContainer.rect.width;
        defaultBarHeight		= bar.sizeDelta.y;
    }

    void InitializeBitboxes()
    {
        for (int i = 0; i < 3; i++)
        {
            // Each art is parented under the container with the same index and reset to that
            // container's local origin, so bitboxArts and bitboxArtContainers need at least three
            // entries.
            GameObject bitboxArtGO = Instantiate(bitboxArts[i]) as GameObject;
            bitboxArtGO.name = bitboxArts[i].name;
            bitboxArtGO.transform.parent = bitboxArtContainers[i].transform;
            bitboxArtGO.transform.localPosition = Vector3.zero;
            bitboxArtGO.transform.localRotation = Quaternion.identity;
            bitboxArtGO.transform.localScale = Vector3.one;

            // bitboxes must already be a three-element array; UpdateProgressBar allocates it just
            // before this call.
            bitboxes[i]	= bitboxArtGO.GetComponent<Bitbox>();
            bitboxes[i].SetState("Static");
        }

        // Create grey bitboxGrey
        GameObject greyBoxGO = Instantiate(bitboxGrey) as GameObject;
        greyBoxGO.name = bitboxGrey.name;
        greyBoxGO.transform.parent = bitboxGreyContainer.transform;
        greyBoxGO.transform.localPosition = Vector3.zero;
        greyBoxGO.transform.localRotation = Quaternion.identity;
        greyBoxGO.transform.localScale = Vector3.one;

        greyBitbox = greyBoxGO.GetComponent<Bitbox>();
        greyBitbox.SetState("Static");
    }

	void InstantiatePFX()
	{
		// Instance PFXs
		pfxBarFill = (Instantiate(prefabPfxBarFill) as GameObject).GetComponent<ParticleSystem>();
		// The fill effect sits at a local z of -120 inside its container, and the afford effect at
		// its container's origin.
		pfxBarFill.transform.parent = pfxBarFillContainer;
		pfxBarFill.transform.localPosition = new Vector3(0, 0, -120);

		pfxAfford = (Instantiate(prefabPfxAfford) as GameObject).GetComponent<ParticleSystem>();
		pfxAfford.transform.parent = pfxAffordContainer;
		pfxAfford.transform.localPosition = Vector3.zero;
	}

    // Things to do at start of game in order to initialize progress bar	
    public void UpdateProgressBar(int collectedValue)
    {
        // The first call builds everything. Every call then restarts the count at the balance
        // minus collectedValue, clamped to 0 to Coins. For example, 120 coins with 30 collected
        // restarts the bar at 90, and it climbs back to 120.
        if (!initialized)
        {
            InitializeProgressBar();
            InstantiatePFX();
            
            bitboxes = new Bitbox[3];
            InitializeBitboxes();

            initialized = true;
        }
        
	    // Set value for progress bar
	    currentValue = Mathf.Clamp(GameManager.Coins - collectedValue, 0, GameManager.Coins);
	    
        
	    // Clearing the full flag before Static replays lets CheckBarFull raise it again once the
	    // new count reaches its target.
	    if(fullBarTriggered)
	    {
		    anim.SetBool("full", false);
	    }
        
	    anim.Play("Static");
        affordBitbox = false;
	    barFillFinished = false;
	    fullBarTriggered = false;
	    // This 50 lasts only until the next Update, whose RefreshProgressBar sets the target from
	    // rarityPrices; CheckBarFull compares against it once before that.
	    targetValue = 50;
	    fillTimer = -initialFillDelay;
    }
}
