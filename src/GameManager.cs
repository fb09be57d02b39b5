/*
 * Holds the game's session state in static properties (mode, pause, mute, fonts, double coins) and
 * its saved settings in PlayerPrefs-backed properties (high score, coins, selected character,
 * language, current challenge, pending screen flags). Public methods change the mode, environment,
 * language and mute, and several are zero-argument wrappers that pass a fixed challenge,
 * environment or language. Awake reapplies the stored state to the freshly loaded scene, StartGame
 * begins a run, and Restart reloads the scene. Flags set before a reload are read and cleared by
 * Start after it.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    // PlayerPrefs
    public const string HI_SCORE = "hiScore";
    /// <summary>
    /// The static properties below read and write PlayerPrefs under these keys directly, so
    /// renaming a key orphans any value saved under the old one.
    /// </summary>
    public const string COINS = "coins";
    public const string CHARACTER_SELECTED = "characterSelected";
    public const string MUTED = "muted";
    public const string LANGUAGE = "language";
    public const string FORCE_CHARACTER_SELECT = "forceCharacterSelect";
    public const string FORCE_CHALLENGE_SELECT = "forceChallengeSelect";
    public const string FIRST_PLAY_POPUP = "firstPlayPopup";
    public const string CURRENT_CHALLENGE = "currentChallenge";
    
    public Track track;
    public BouncyPlayer player;

    public static int[] rarityPrices = new int[] { 50, 100, 500 };

    public int character;

    public float powBoxDestroyDist;
    public GameObject powBoxCoin;
    public int coinsPerLargeCoin;
    public SocialHandler socialHandler;
    public AudioListener listener;

    /// <summary>
    /// Static, so it survives a scene reload and is shared with CharacterManager.Update, which only
    /// runs menu selection while this is Menu; Awake resets it on every load.
    /// </summary>
    public static GameMode gameMode = GameMode.Menu;

    public static int Environment
    {
        get;
        set;
    }

    public static int HiScore
    {
        get
        {
            return PlayerPrefs.GetInt(HI_SCORE, 0);
        }
        set
        {
            // The stored score only rises: with 120 saved, setting 90 keeps 120 and setting 150
            // stores 150.
            PlayerPrefs.SetInt(HI_SCORE, Mathf.Max(HiScore, value));
        }
    }

    public static int Coins
    {
        get
        {
            return PlayerPrefs.GetInt(COINS, 0);
        }
        set
        {
            // Stored as given, with no lower or upper bound.
            PlayerPrefs.SetInt(COINS, value);
        }
    }

    public static string SelectedCharacter
    {
        get
        {
            // An empty string means nothing has been chosen yet, which
            // CharacterManager.RefreshAllButtons treats as the cue to pick the first
            // default-unlocked character.
            return PlayerPrefs.GetString(CHARACTER_SELECTED, string.Empty);
        }
        set
        {
            PlayerPrefs.SetString(CHARACTER_SELECTED, value);
        }
    }

    public static bool Paused
    {
        get;
        set;
    }

    public static bool Muted
    {
        get;
        set;
    }

    public static Localisation.Lang Language
    {
        get
        {
            // The saved int is cast straight back to the enum, so saved languages depend on the
            // member order of Localisation.Lang.
            return (Localisation.Lang)PlayerPrefs.GetInt(LANGUAGE, 0);
        }
        set
        {
            PlayerPrefs.SetInt(LANGUAGE, (int)value);
        }
    }

    /// <summary>
    /// Set before a scene reload and consumed by Start afterwards; the value lives in PlayerPrefs
    /// so it outlasts the reload.
    /// </summary>
    public static bool EorScreenCharacterSelect
    {
        get
        {
            return PlayerPrefs.GetInt(FORCE_CHARACTER_SELECT, 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt(FORCE_CHARACTER_SELECT, value ? 1 : 0);
        }
    }

    public static bool EorScreenChallengeSelect
    {
        get
        {
            return PlayerPrefs.GetInt(FORCE_CHALLENGE_SELECT, 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt(FORCE_CHALLENGE_SELECT, value ? 1 : 0);
        }
    }

    public static bool FirstPlayPopup
    {
        get
        {
            return PlayerPrefs.GetInt(FIRST_PLAY_POPUP, 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt(FIRST_PLAY_POPUP, value ? 1 : 0);
        }
    }

    public static int CurrentChallenge
    {
        get
        {
            return PlayerPrefs.GetInt(CURRENT_CHALLENGE, 0);
        }
        set
        {
            PlayerPrefs.SetInt(CURRENT_CHALLENGE, value);
        }
    }
    
    public static UnityEngine.Font StandardFont
    {
        get;
        set;
    }

    public static UnityEngine.Font ExtendedFont
    {
        get;
        set;
    }

    public static UnityEngine.Font ThaiFont
    {
        get;
        set;
    }

    public static bool ChallengeFinished
    {
        get;
        set;
    }

    public static bool DoubleCoins
    {
        get;
        set;
    }

    public Font standardFont;
    public Font extendedFont;
    public Font thaiFont;

    public LocalisationStringFinder muteLSF;
    public UnityEngine.UI.NicerOutline muteOutline;
    public Color muteOutlineColour;
    public Color unmuteOutlineColour;
    public Toggle[] languageButtons;
    public Toggle[] muteButtons;
    public UIButtonPause pauseButton;

    public Text challengeFailLabel;
    public Text challengeWinLabel;

    public UIEorChallenge challengeEorWin;
    public UIEorChallenge challengeEorFail;

    public UIBarFill challengeProgressBar;

    private void Awake()
    {
        // Caps rendering at 60 frames per second.
        Application.targetFrameRate = 60;
        gameMode = GameMode.Menu;
        SetEnvironment(0);
        // Needs a root object named IAP carrying a SocialHandler.
        socialHandler = GameObject.Find("/IAP").GetComponent<SocialHandler>();
        // Muted is a plain static, so this reapplies the state kept from before the reload to the
        // new scene's volume, button label and outline.
        SetMute(Muted);
        StandardFont = standardFont;
        ExtendedFont = extendedFont;
        ThaiFont = thaiFont;

        Paused = false;

        // Indexes the toggles by the language's int value, so the array order must follow the
        // Localisation.Lang order.
        languageButtons[(int)Language].isOn = true;

        for (int i = 0; i < muteButtons.Length; i++)
            muteButtons[i].isOn = Muted;

        ChallengeFinished = false;

        // Places the challenge menu in proportion to the saved challenge: with 5 kits and
        // CurrentChallenge 2, t is 2 / 4 = 0.5, halfway between the minimum and maximum positions.
        challengeMenuScroller.anchoredPosition = new Vector2(Mathf.Lerp(challengeMenuMinPos, challengeMenuMaxPos, (float)CurrentChallenge / (track.challengeKits.Length - 1)), challengeMenuScroller.anchoredPosition.y);
    }

    /// <summary>
    /// Opens the screen that ToCharacterSelect or ToChallengeSelect asked for before the reload.
    /// Waits two frames so UIScreenManager has made its last pass over the initial screens first.
    /// </summary>
    private IEnumerator Start()
    {
        yield return null;
        yield return null;

        if (EorScreenCharacterSelect)
        {
            player.uiAnim.Play("UI_MainMenu_To_CharacterSelect");
            // Cleared once used, so a later reload that did not ask for this screen opens the main
            // menu.
            EorScreenCharacterSelect = false;
        }

        if (EorScreenChallengeSelect)
        {
            player.uiAnim.Play("UI_MainMenu_To_ChallengeSelect");
            EorScreenChallengeSelect = false;
        }
    }

    public void StartGame()
    {
        // Swaps the menu music for the run music before the character's start sound.
        AudioController.Stop("Music");
        AudioController.Play("Music_Fill");
        AudioController.Play(player.character.Data.startAudio);

        // Only Endless runs hide the progress bar; Challenge runs keep it.
        if (gameMode == GameMode.Endless)
        {
            challengeProgressBar.gameObject.SetActive(false);
        }

        pauseButton.EnablePauseButton();
        track.StartGame();
        // The score label is hidden only in Challenge mode.
        player.scoreLabel.gameObject.SetActive(gameMode != GameMode.Challenge);
        
        player.MuteBounces(false);

        // Uses the same five names as CharacterManager.SetLabels uses for the coin multiplier
        // badge, so the two lists have to change together.
        DoubleCoins = player.character.Data.name == "Epic Bits Box" || player.character.Data.name == "Dragon" || player.character.Data.name == "Toes" || player.character.Data.name == "Penelope" || player.character.Data.name == "Golden Goose";
    }

    public void Restart()
    {
        // Time.timeScale is global and survives a scene load, so it is reset here or a paused or
        // slowed game would stay that way after the reload.
        Time.timeScale = 1f;

        Destroy(GameObject.Find("_Audio"));

        Application.LoadLevel(Application.loadedLevel);
    }

    public void SetMute(bool mute)
    {
        // Silences everything through the global volume rather than stopping individual clips.
        AudioController.SetGlobalVolume(mute ? 0f : 1f);
        muteLSF.EnglishVersion = mute ? "UNMUTE" : "MUTE";
        muteLSF.LocaliseLabel();
        // The outline shows the colour of the action the button will perform next, so a muted game
        // shows the unmute colour.
        muteOutline.effectColor = mute ? unmuteOutlineColour: muteOutlineColour;
        Muted = mute;

        // On unmute the menu music is restarted from the beginning, with Stop first so that two
        // copies cannot play at once.
        if (!mute)
        {
            AudioController.Stop("Music");
            AudioController.Play("Music_StartFill");
            AudioController.Play("Music");
        }
    }

    public void TogglePause()
    {
        Paused = !Paused;
    }

    public void ShowPrivacy()
    {
        Application.OpenURL("http://www.game-studio.example/privacy-policy/");
    }

    public void ShowLeaderboards()
    {
        socialHandler.OpenLeaderboards();
    }

    public void SetEndless()
    {
        gameMode = GameMode.Endless;
    }

    public void SetChallengeNo(int challengeNum)
    {
        gameMode = GameMode.Challenge;
        track.SetChallengeNum(challengeNum);
        // Labels are one-based: challengeNum 0 shows "1".
        challengeWinLabel.text = (challengeNum + 1).ToString();
        challengeFailLabel.text = (challengeNum + 1).ToString();
    }

    public void SetChallenge1()
    {
        SetChallengeNo(0);
    }
    public void SetChallenge2()
    {
        SetChallengeNo(1);
    }
    public void SetChallenge3()
    {
        SetChallengeNo(2);
    }

    public void SetEnvironment(int env)
    {
        // The old ambience is stopped by the current Environment value before that value changes;
        // changing the order would leave the previous loop running.
        AudioController.Stop("Amb_" + Environment);

        Environment = env;
        // For example, env 3 takes the camera background from track.environements[3] and starts
        // "Amb_3".
        track.cam.backgroundColor = track.environements[env].skyboxColour;
        AudioController.Play("Amb_" + env);

    }

    public void RandomiseEnvironment()
    {
        // The integer overload excludes the maximum, so the index falls in 0 to Length - 1.
        SetEnvironment(UnityEngine.Random.Range(0, track.environements.Length));
    }

    public void SetEnvironment1()
    {
        SetEnvironment(0);
        AudioController.Play("Amb_0");
    }

    public void SetEnvironment2()
    {
        SetEnvironment(1);
        AudioController.Play("Amb_1");
    }

    public void SetEnvironment3()
    {
        SetEnvironment(2);
        AudioController.Play("Amb_2");
    }

    public void SetEnvironment4()
    {
        SetEnvironment(3);
        AudioController.Play("Amb_3");
    }

    public void SetEnvironment5()
    {
        SetEnvironment(4);
        AudioController.Play("Amb_4");
    }

    public void SetEnvironment6()
    {
        SetEnvironment(5);
        AudioController.Play("Amb_5");
    }

    public void ToCharacterSelect()
    {
        // Only records the request; the screen opens in Start after the next scene load, such as
        // the one Restart triggers.
        EorScreenCharacterSelect = true;
    }

    public void ToChallengeSelect()
    {
        EorScreenChallengeSelect = true;
    }

    public void SetLanguage(Localisation.Lang language)
    {
        Language = language;
    }

    public void SetLanguageArabic()
    {
        Language = Localisation.Lang.Arabic;
    }

    public void SetLanguageChinese()
    {
        Language = Localisation.Lang.Chinese;
    }

    public void SetLanguageEnglish()
    {
        Language = Localisation.Lang.English;
    }

    public void SetLanguageFrench()
    {
        Language = Localisation.Lang.French;
    }

    public void SetLanguageGerman()
    {
        Language = Localisation.Lang.German;
    }

    public void SetLanguageItalian()
    {
        Language = Localisation.Lang.Italian;
    }

    public void SetLanguageJapanese()
    {
        Language = Localisation.Lang.Japanese;
    }

    public void SetLanguageKorean()
    {
        Language = Localisation.Lang.Korean;
    }

    public void SetLanguagePortugese()
    {
        Language = Localisation.Lang.Portugese;
    }

    public void SetLanguageRussian()
    {
        Language = Localisation.Lang.Russian;
    }

    public void SetLanguageSpanish()
    {
        Language = Localisation.Lang.Spanish;
    }

    public void SetLanguageThai()
    {
        Language = Localisation.Lang.Thai;
    }

    public void SetLanguageTradititionalChinese()
    {
        Language = Localisation.Lang.TradititionalChinese;
    }

    public static void SetEnvironmentMusic(bool on)
    {
        // Restarts the current ambience only when on is true; with false the loop just stops.
        AudioController.Stop("Amb_" + Environment);
        
        if (on)
        {
            AudioController.Play("Amb_" + Environment);
        }
    }

    public enum GameMode
    {
        Endless,
        Challenge,
        Menu
    }

    /// <summary>
    /// Awake positions this scroller between the minimum and maximum anchored x values.
    /// </summary>
    public RectTransform challengeMenuScroller;
    public float challengeMenuMinPos;
    public float challengeMenuMaxPos;
    private float challengeMenuScrollerInitPos;

    public GameObject challengeClaimButton;
    public GameObject challengeOkButton;
}
