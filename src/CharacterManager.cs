using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CharacterManager : MonoBehaviour
{
    // PlayerPrefs
    private const string CHARACTER_SAVE_PREFIX = "Char_";
    private const string CHARACTER_PURCHASED_PREFIX = "Purchased_";

    public static List<CharacterData> characters;

    public Material deathPfxMaterial;
    public TextAsset dataTable;
    public TextAsset dataTableAndroid;
    public float selectedScaleMultiplier;
    public float selectedScaleDistance;
    public RectTransform characterSelectorUI;
    public UIScrollViewSnap characterSelectorScroller;
    public BouncyPlayer player;
    public GameManager game;
    public Track track;
    public GameObject buttonPrefab;
    public Material disabledButtonMaterial;
    public Text rewardNameLabel;
    public Text selectorNameLabel;
    public Text selectorRarityLabel;
    public GameObject buyButton;
    public GameObject challengeButton;
    public GameObject coinMultiplier;
    public UICharacterInfo uiCharacterInfo;
    
    public TextColour[] rarityColours;
    public Vector3 initialOffset;
    public Vector3 offsetIncrement;
    public float contentWidthIncrement;

    public Vector3 dirtyRaycastOrigin;
    public Vector3 dirtyRaycastDir;
    public float dirtyRaycastLength;
    public LayerMask dirtyRaycastLayers;

    public string selectedCharStoreID;
    public CharacterData selectedCharForStore;

    public CharacterData SelectedChar
    {
        get;
        set;
    }

    Vector3 curOffset = Vector3.zero;
    string lastCharTickPlayed = string.Empty;

    Vector2 initialSliderSize;

    public bool SelectionLocked
    {
        get;
        set;
    }

    public UIPopupGeneric popupWindow;

    private void Awake()
    {
        ResetRewardName();
        SelectionLocked = false;
        curOffset = initialOffset;
        characters = new List<CharacterData>();
        LinkPopup();

        TextAsset table = dataTable;
#if UNITY_ANDROID
        table = dataTableAndroid;
#endif

        foreach (string line in table.text.Split('\n'))
        {
            string[] values = line.TrimEnd('\r').Split(',');

            if (values.Length < Enum.GetValues(typeof(CharacterDataFields)).Length)
            {
                break;
            }

            CharacterData data = new CharacterData();

            data.name = values[(int)CharacterDataFields.Name];
            data.rarity = (Rarity)int.Parse(values[(int)CharacterDataFields.Rarity]);
            data.texture = Resources.Load<Texture2D>("Characters/Textures/Character_" + data.name);
            data.startAudio = values[(int)CharacterDataFields.StartAudio];
            data.press1Audio = values[(int)CharacterDataFields.Press1Audio];
            data.press2Audio = values[(int)CharacterDataFields.Press2Audio];
            data.death1Audio = values[(int)CharacterDataFields.Death1Audio];
            data.death2Audio = values[(int)CharacterDataFields.Death2Audio];
            data.bounce1Audio = values[(int)CharacterDataFields.Bounce1Audio];
            data.bounce2Audio = values[(int)CharacterDataFields.Bounce2Audio];
            data.storeID = values[(int)CharacterDataFields.StoreID];
            data.stars = int.Parse(values[(int)CharacterDataFields.Stars]);
            data.defaultUnlocked = values[(int)CharacterDataFields.DefaultUnlocked] == "Y";
            data.challengeUnlocked = values[(int)CharacterDataFields.ChallengeUnlocked] == "Y";

            if (!(data.mesh = Resources.Load<Mesh>("Characters/Meshes/Character_" + data.name)))
                data.mesh = Resources.Load<Mesh>("Characters/Meshes/Character_Default");

            if (!(data.deathPFX = Resources.Load<GameObject>("Characters/PFX/Deaths/PFX_Death_Character_" + data.name)))
                data.deathPFX = Resources.Load<GameObject>("Characters/PFX/Deaths/PFX_Death_Character_Default");

            if (!(data.bouncePFX = Resources.Load<GameObject>("Characters/PFX/Puffs/PFX_Puff_" + data.name)))
                data.bouncePFX = Resources.Load<GameObject>("Characters/PFX/Puffs/PFX_Puff_Default");

            if (!(data.trailPFX = Resources.Load<GameObject>("Characters/PFX/Trails/PFX_Trail_" + data.name)))
                data.trailPFX = Resources.Load<GameObject>("Characters/PFX/Trails/PFX_Trail_Default");

            if (data.defaultUnlocked)
            {
                SetOwned(data.storeID);
            }

            characters.Add(data);
        }

        debug_numCharacters = characters.Count;
        characterSelectorUI.GetComponentInParent<UIScrollViewSnap>().numElements = debug_numCharacters;
        RefreshAllButtons();

        Resources.UnloadUnusedAssets();
    }

    int debug_numCharacters;

    private void Update()
    {
        RaycastHit hit;

        if (GameManager.gameMode == GameManager.GameMode.Menu && !SelectionLocked && Input.touchCount == 0 && !Input.GetMouseButton(0) && Physics.Raycast(dirtyRaycastOrigin, dirtyRaycastDir, out hit, dirtyRaycastLength, dirtyRaycastLayers))
        {
            var character = hit.transform.GetComponentInParent<Character>();

            if (character && (character.Data.name != lastCharTickPlayed))
            {
                lastCharTickPlayed = character.Data.name;

                AudioController.Play("UI_Tick");
            }

            else if (character && characterSelectorScroller.Resting && character.Data.name != player.character.Data.name)
            {
                if (IsOwned(character.Data.storeID))
                {
                    SelectedChar = character.Data;
                    GameManager.SelectedCharacter = character.Data.name;
                }

                player.character.SetCharacter(character.Data, null);
                AudioController.Play(character.Data.startAudio);
                SetLabels(character.Data);
                selectedCharStoreID = character.Data.storeID;
                selectedCharForStore = character.Data;

                // Challenge-Only Buttons
                challengeButton.SetActive(character.Data.challengeUnlocked);

                buyButton.SetActive(!character.Data.challengeUnlocked);

                return;
            }
        }

        if (GameManager.gameMode == GameManager.GameMode.Menu)
        {
            for (int i = 0; i < characters.Count; i++)
            {
                float scaleProportion = Mathf.Lerp(selectedScaleMultiplier, 1f, Mathf.Clamp(Mathf.Abs(characters[i].selectionButton.transform.position.x) / selectedScaleDistance, 0f, 1f));
                characters[i].selectionButton.meshFilter.transform.localScale = characters[i].selectionButton.OriginalScale * scaleProportion;
            }
        }
    }

    public void RefreshAllButtons()
    {
        bool assignedDefaultCharacter = false;

        for (int i = 0; i < characters.Count; i++)
        {
            if (characters[i].selectionButton)
            {
                Destroy(characters[i].selectionButton.gameObject);
            }

            GameObject instance = Instantiate(buttonPrefab, curOffset, buttonPrefab.transform.rotation) as GameObject;
            instance.transform.SetParent(characterSelectorUI, false);
            instance.transform.localScale = Vector3.one;
            instance.transform.localPosition = curOffset;
            characterSelectorUI.sizeDelta = new Vector2(characterSelectorUI.rect.width + (contentWidthIncrement), characterSelectorUI.rect.height);

            Character chara = instance.GetComponentInChildren<Character>();
            characters[i].selectionButton = chara;
            chara.SetCharacter(characters[i], IsOwned(characters[i].storeID) ? null : disabledButtonMaterial);
            curOffset += offsetIncrement;

            if (GameManager.SelectedCharacter == string.Empty && !assignedDefaultCharacter && characters[i].defaultUnlocked)
            {
                SelectedChar = characters[i];
                player.character.SetCharacter(characters[i], null);
                SetLabels(characters[i]);
                assignedDefaultCharacter = true;
            }
        }

        if (!assignedDefaultCharacter)
        {
            SelectedChar = GetCharacter(GameManager.SelectedCharacter);
            player.character.SetCharacter(GameManager.SelectedCharacter);
        }
    }

    public void RefreshOwnership()
    {
        foreach (CharacterData data in characters)
        {
            if (IsOwned(data.storeID))
                data.selectionButton.Enable();
        }
    }

    public void UpdateAllOwnership()
    {
        RefreshOwnership();

        popupWindow.PopupOkay("COMPLETED", "Restoring purchases was successful.", UpdateAllOwnershipComplete);
    }

    void UpdateAllOwnershipComplete()
    {
        AudioController.Play("UI_Purchase");
    }

    public static CharacterData GetCharacter(string characterName)
    {
        for (int i = 0; i < CharacterManager.characters.Count; i++)
        {
            if (CharacterManager.characters[i].name == characterName)
            {
                return CharacterManager.characters[i];
            }
        }

        return null;
    }
    public static string GetCharacterStoreId(string characterName)
    {
        for (int i = 0; i < CharacterManager.characters.Count; i++)
        {
            if (CharacterManager.characters[i].name == characterName)
            {
                return CharacterManager.characters[i].storeID;
            }
        }

        return null;
    }

    void SetLabels(CharacterData character)
    {
        uiCharacterInfo.SetCharacterInfo(character.name, IsOwned(character.storeID), character.storeID, character.rarity.ToString(), 0.99f, character.stars);

        coinMultiplier.SetActive(player.character.Data.name == "Epic Bits Box" || player.character.Data.name == "Dragon" || player.character.Data.name == "Toes" || player.character.Data.name == "Penelope" || player.character.Data.name == "Golden Goose");
    }

    public static bool IsOwned(string storeID)
    {
        for (int i = 0; i < characters.Count; i++)
        {
            if (characters[i].storeID == storeID && characters[i].defaultUnlocked)
            {
                return true;
            }
        }

        if (PlayerPrefs.GetInt(CHARACTER_SAVE_PREFIX + storeID, 0) == 1 || PlayerPrefs.GetInt(CHARACTER_PURCHASED_PREFIX + storeID, 0) == 1)
        {
            return true;
        }

        return false;
    }

    public static void SetOwned(string storeID)
    {
        PlayerPrefs.SetInt(CHARACTER_SAVE_PREFIX + storeID, 1);
    }

    public static void SetPurchased(string storeID)
    {
        PlayerPrefs.SetInt(CHARACTER_PURCHASED_PREFIX + storeID, 1);
    }

    public static void SetAllOwned(bool owned)
    {
        foreach (CharacterData data in characters)
        {
            SetOwned(data.storeID);
        }
    }

    public static bool CheckRarityCollected(Rarity rarity)
    {
        List<CharacterData> charactersOfRarity = new List<CharacterData>(from x in characters
                                                                         where !x.challengeUnlocked && x.rarity == rarity && !IsOwned(x.storeID)
                                                                         select x);

        return charactersOfRarity.Count == 0;
    }

    public CharacterData GetCharacterReward(Rarity rarity)
    {
        List<CharacterData> charactersOfRarity = new List<CharacterData>(from x in characters
                                                        where !x.challengeUnlocked && x.rarity == rarity && !IsOwned(x.storeID) && !x.defaultUnlocked
                                                        select x);

        int i = UnityEngine.Random.Range(0, charactersOfRarity.Count);
        CharacterData rewardChar = charactersOfRarity[i];

        while (UnityEngine.Random.Range(0f, 1f) > 1f / charactersOfRarity.Count) // Hypothetically chance of picking the right char should be 1f / numCharacters
        {
            rewardChar = charactersOfRarity[++i % charactersOfRarity.Count];
        }

        rewardNameLabel.text = Localisation.GetLocalisedString(rewardChar.name.ToUpper());

        AudioController.Play(rewardChar.startAudio);
        SetOwned(rewardChar.storeID);
        rewardChar.selectionButton.Enable();
        player.character.SetCharacter(rewardChar, null);
        GameManager.SelectedCharacter = rewardChar.name;
        SelectedChar = rewardChar;
        deathPfxMaterial.mainTexture = rewardChar.texture;

        return rewardChar;
    }

    public void AssignChallengeReward(CharacterData rewardChar)
    {
        rewardNameLabel.text = Localisation.GetLocalisedString(rewardChar.name.ToUpper());
        player.character.SetCharacter(rewardChar, null);
        GameManager.SelectedCharacter = rewardChar.name;
        deathPfxMaterial.mainTexture = rewardChar.texture;
    }

    public void ResetRewardName()
    {
        rewardNameLabel.text = "?????";
    }

    public void StartPlayerCharacter()
    {
        PlayerPrefs.Save();
        player.character.SetCharacter(SelectedChar, null);
        deathPfxMaterial.mainTexture = SelectedChar.texture;
    }

    public string[] StoreIDs()
    {
        List<string> storeIDs = new List<string>();

        foreach (CharacterData character in characters)
        {
            if (!string.IsNullOrEmpty(character.storeID))
            {
                storeIDs.Add(character.storeID);
                
                if (IsOwned(character.storeID))
                {
                    character.selectionButton.Enable();
                }
            }
        }

        return storeIDs.ToArray();
    }

    public void PurchaseCharacter()
    {
        if (SelectionLocked)
        {
            return;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            popupWindow.PopupOkay("NOT CONNECTED", "You are not connected to the internet.", DoNothing);
            return;
        }

        SelectionLocked = true;
        PurchaseHandler purchaseHandler = GameObject.Find("/IAP").GetComponent<PurchaseHandler>();
        purchaseHandler.BuyNonConsumable(selectedCharStoreID);
    }

    public void RestorePurchases()
    {
        PurchaseHandler purchaseHandler = GameObject.Find("/IAP").GetComponent<PurchaseHandler>();
        purchaseHandler.RestorePurchases();
    }

    public void ReleasePurchaseLock(bool success)
    {
        SelectionLocked = false;

        if (success)
        {
            selectedCharForStore.selectionButton.Enable();
            AudioController.Play("UI_Purchase");
            popupWindow.PopupOkay("COMPLETED", "Purchase was successful.", UpdateAllOwnershipComplete);
            SelectedChar = selectedCharForStore;
        }

        else
        {
            popupWindow.PopupOkay("ERROR", "Purchase was unsuccessful.", DoNothing);
        }
    }

    void DoNothing()
    {
        Debug.Log("Popup UI Complete");
    }

    void LinkPopup()
    {
    }

    [Serializable]
    public class TextColour
    {
        public Color mainColour;
        public Color strokeColour;
    }

    public enum CharacterDataFields
    {
        Name,
        Rarity,
        StartAudio,
        Press1Audio,
        Press2Audio,
        Death1Audio,
        Death2Audio,
        Bounce1Audio,
        Bounce2Audio,
        StoreID,
        Stars,
        DefaultUnlocked,
        ChallengeUnlocked
    }

    public enum Rarity
    {
        Common,
        Rare,
        Epic
    }

    public class CharacterData
    {
        public string name;
        public Rarity rarity;
        public Texture2D texture;
        public Mesh mesh;
        public GameObject deathPFX;
        public GameObject bouncePFX;
        public GameObject trailPFX;

        public string startAudio;
        public string press1Audio;
        public string press2Audio;
        public string death1Audio;
        public string death2Audio;
        public string bounce1Audio;
        public string bounce2Audio;

        public Character selectionButton;

        public string storeID;
        public int stars;

        public bool defaultUnlocked;
        public bool challengeUnlocked;

        public string specialEffect;
    }
}
