/*
 * Moves a bouncing player to the right using its own velocity, gravity and acceleration each
 * frame, and snaps it back up from a fixed ground height with a fixed bounce force. A tap cuts the
 * current jump by adding extra downward gravity until the next ground contact. OnCollisionEnter
 * decides what each contact means. Kits cause a bounce, hurdles start a death countdown that ends
 * in an interstitial ad and then OnDeath, a finish line completes a challenge, and pickups award
 * coins or turn every other pickup and hurdle into coins. Start caches the transform and spawn
 * point before Restart, which resets position, counters and track.
 */
using UnityEngine;

using System;
using UnityEngine.UI;

/// <summary>
/// Player: Responds to touch & pows boxes when collided
/// </summary>
public class BouncyPlayer : MonoBehaviour {

    /// <summary>
    /// When true, hurdle collisions skip the death branch and fall through to the finish-line and
    /// pickup checks.
    /// </summary>
    public bool godMode = false;
	public Character character;
	public GameManager game;
	public SocialHandler social;
	public Track track;
	public Animator uiAnim;
    public MainCamera mainCam;
    public GameObject coinPFX;
    public GameObject largeCoinPFX;
    public UIProgressBarNextBitbox bitboxProgressBar;
    public UIPopupGeneric popup;
    public Text finalScoreLabel;
    public Text topScoreLabel;
    public Text scoreLabel;
    public Text finalCoinLabel;
    public Renderer shadowRenderer;
    public float playerGroundedHeight;
    /// <summary>
    /// Fraction of screen height; in CheckTap, a touch above Screen.height times this value rejects
    /// a jump cut.
    /// </summary>
    public float maxInputYPos;

    private string firstRunID = "firstRun";

    public Vector3 OrigPos { get; set; }
    public Vector3 Velocity { get; set; }

    public float speed;
    public float accelleration;
    public float gravity;
    public float deathTime;
    public float interruptGravity;
    public float constantBounceForce;
    public AnimationCurve yBounceScale;
    public AnimationCurve xzBounceScale;
    public float bounceHeight;

    /// <summary>
    /// Zero means alive or death already handled, and a positive value counts down after a hurdle
    /// hit; taps, collisions and restarts wait for it to be zero.
    /// </summary>
    private float deathTimer;
    private int hurdlesClearedSinceJump;
    private int totalHurdlesCleared;
    private int totalCoinsCollected;
    private GameObject deathPFXInstance;
    /// <summary>
    /// Set by a tap and cleared by each ground contact, so at most one jump cut happens per bounce.
    /// </summary>
    private bool interrupted;
    private bool dead;
    private SocialHandler socialHandler;
    private Transform thisTrans;

    /// <summary>
    /// Every touch and the mouse button must lift before another cut can start.
    /// </summary>
    private bool released = true;
    private float debug_heightPct = 0;

	/// <summary>
	/// Starts true, so bounce sounds stay silent until MuteBounces(false) is called.
	/// </summary>
	private bool muteBounces = true;
    private PuffPfx puff;

    private Pickup collisionPickup;

    //--------------------------------------------------
    // PUBLIC METHODS
    //--------------------------------------------------

    void Start()
    {
        // OrigPos must be cached before Restart, because ResetPos returns the player to it.
        thisTrans = transform;
        OrigPos = transform.position;
        socialHandler = GameObject.Find("/IAP").GetComponent<SocialHandler>();
		Restart();
    }

    public void ResetPos()
    {
		// The trail is destroyed before the move and recreated after it, so the new trail instance
		// spawns at the start position.
		character.SwitchTrailPfx(false);
        thisTrans.position = OrigPos;
        Velocity = new Vector3(speed, 0.0f, 0.0f);
		character.SwitchTrailPfx(true);
    }

    public void Restart()
    {
		// Force GC, might be needed for AS3 android
		System.GC.Collect();

        ResetPos();
		
		// The collider a hurdle hit disabled is enabled again here; the renderer only comes back
		// through ShowPlayer when the game is not paused.
		collider.enabled = true;
		if(!GameManager.Paused) {
            ShowPlayer();
        }
        // Both counters are zeroed before UpdateHurdles, so the score label and challenge bar
        // redraw as 0.
        totalHurdlesCleared = hurdlesClearedSinceJump = 0;
        UpdateHurdles();
		totalCoinsCollected = 0;
        track.Restart();
        
        AudioController.GetAudioItem("Billy_Bounce")._lastChosen = -1;
    }

    void Update()
    {
        if (!GameManager.Paused)
        {
            // A cut needs the death timer at zero, a tap that CheckTap accepts, no cut already
            // active this bounce, and all input released since the last cut.
            if (deathTimer == 0 && CheckTap() && !interrupted && released)
            {
                // Cut jump
                interrupted = true;
                released = false;

                // Play bounce sounds. So we don't randomly play sounds, we do it by hand. Yay!
                AudioController.Play(character.Data.press1Audio);
                if (character.Data.press2Audio != string.Empty)
                {
                    AudioController.Play(character.Data.press2Audio);
                }
            }

            if (!Input.GetMouseButton(0) && Input.touchCount == 0)
            {
                released = true;
            }

            // Cut jump
            if (interrupted && !dead)
            {
                // While a cut is active, interruptGravity is added on top of normal gravity, so
                // the fall steepens until GroundContact clears interrupted.
                Velocity += Vector3.down * interruptGravity * Time.deltaTime;
            }

            // Check ground contact
            if (thisTrans.position.y <= playerGroundedHeight)
            {
                // The ground check runs before the position update, so this frame's gravity acts
                // on the new bounce velocity; with constantBounceForce 10, gravity 20 and
                // deltaTime 0.02 the vertical velocity becomes 9.6.
                GroundContact();
            }

            // Update player position
            if (!dead)
            {
                Velocity += Vector3.down * gravity * Time.deltaTime;
                Velocity += Vector3.right * accelleration * Time.deltaTime;
                thisTrans.position += Velocity * Time.deltaTime;
            }

            // Has player just died?
            if (deathTimer < 0)
            {
                // The timer only goes below zero on the frame the countdown overshoots; setting it
                // back to zero keeps the ad and OnDeath from firing again.
                AdMobWrapper.ShowEORInterstitial(OnDeath);
                deathTimer = 0;
            }

            if (deathTimer > 0)
            {
                deathTimer -= Time.deltaTime;
            }

            // Scale height according to animation curves
            float heightPct = thisTrans.position.y - playerGroundedHeight;
            // heightPct is the raw height above ground, and dividing by bounceHeight gives the
            // curve input; 2 units up with bounceHeight 4 samples both curves at 0.5.
            debug_heightPct = heightPct / bounceHeight;

            float playerScaleY = yBounceScale.Evaluate(debug_heightPct);
            float playerScaleXZ = xzBounceScale.Evaluate(debug_heightPct);
            thisTrans.localScale = new Vector3(playerScaleXZ, playerScaleY, playerScaleXZ);
        }
    }

    /// <summary>
    /// Called when player dies
    /// </summary>
    private void OnDeath()
    {
        Debug.Log("OnDeath()");
        // The end-of-round screen is reached from the ad callback, so normal time scale and the
        // unpaused state are restored here.
        Time.timeScale = 1;
        GameManager.Paused = false;

        //Toggle EOR panels
        if (GameManager.gameMode == GameManager.GameMode.Challenge)
        {
            AudioController.Play("Challenge_Fail");
            uiAnim.Play("UI_Game_To_EORCFail");
            game.challengeEorFail.InitializeEOR(track.ChallengeReward);
        }
        else
        {
            uiAnim.Play("UI_Game_To_EOR");
        }

        //Check for high score, update labels
        GameManager.HiScore = totalHurdlesCleared;

        // HiScore is assigned this run's score and then read back, so the label shows whatever the
        // GameManager setter keeps.
        topScoreLabel.text = Localisation.GetLocalisedString("BEST") + " " + GameManager.HiScore;
        finalScoreLabel.text = totalHurdlesCleared.ToString();
		
		// Update progress bar
		bitboxProgressBar.UpdateProgressBar(totalCoinsCollected);
		
		// End pfx
		character.SwitchTrailPfx(false);

        //Submit game center score
        socialHandler.lastScore = totalHurdlesCleared;
        // lastScore is recorded on every death, but a score is submitted only when at least one
        // hurdle was cleared.
        if (totalHurdlesCleared > 0) {
            socialHandler.SubmitScore(totalHurdlesCleared);
        }
    }

    /// <summary>
    /// Detect when the player hits the ground
    /// Detect when the player hits the obstacles
    /// </summary>
    void OnCollisionEnter(Collision c)
    {
        // During the death countdown every collision is ignored; after it ends the collider stays
        // disabled until Restart.
        if (deathTimer != 0)
        {
            return;
        }

        // Hit the ground?
        if (c.gameObject.GetComponent<Kit>())
        {
            GroundContact();
            return;
        }

        // Hit hurdle?
        if (c.gameObject.GetComponent<Hurdle>() && !godMode)
        {
            // Stop movement
            Velocity = Vector3.zero;
            
            // Ignore this collision
            collider.enabled = false;
            renderer.enabled = false;		

            // Play death sound, not because there are special versions,
			// but because we play both deaths (as per request)
			AudioController.Play(character.Data.death1Audio);
			if (character.Data.death2Audio != string.Empty) {
				AudioController.Play(character.Data.death2Audio);
			}
            
            // Set timer
            deathTimer = deathTime;
            // The death effect instance is kept so that RestartPressed can return it to the pool.
            deathPFXInstance = ObjectPoolController.Instantiate(character.Data.deathPFX, thisTrans.position, character.Data.deathPFX.transform.rotation);
            mainCam.PlayerDeath();
            // dead stops movement, jump cuts and ground bounces until RestartPressed clears it.
            dead = true;
            return;
        }

        //Reached end of challenge?
        if (c.gameObject.tag == "ChallengeFinishLine")
        {
            // Finishing grants the reward character; the counter advances and the claim button
            // shows only when this track is the current challenge, otherwise the OK button shows.
            GameManager.ChallengeFinished = true;
            CharacterManager.SetOwned(CharacterManager.GetCharacterStoreId(track.ChallengeReward));
            if (track.GetChallengeNum() == GameManager.CurrentChallenge)
            {
                GameManager.CurrentChallenge = GameManager.CurrentChallenge + 1;
                game.challengeClaimButton.SetActive(true);
                game.challengeOkButton.SetActive(false);
            }
            else
            {
                game.challengeClaimButton.SetActive(false);
                game.challengeOkButton.SetActive(true);
            }

            uiAnim.Play("UI_Game_To_EORCComplete");
            game.challengeEorWin.InitializeEOR(track.ChallengeReward);
            AudioController.Play("Challenge_Reveal");
        }
        // Finish-line contacts and godMode hurdle contacts also reach this pickup check, since
        // neither branch returns.
        collisionPickup = c.gameObject.GetComponent<Pickup>();
        if (collisionPickup != null)
        {
            switch (collisionPickup.type)
            {
                case Pickup.PickupType.Coin:
                    {
                        ObjectPoolController.Instantiate(coinPFX, thisTrans.position, character.Data.deathPFX.transform.rotation);
                        // With DoubleCoins each coin adds 2 to both the run total and the saved
                        // balance.
                        totalCoinsCollected += GameManager.DoubleCoins ? 2 : 1;
                        GameManager.Coins += GameManager.DoubleCoins ? 2 : 1;
                        // The pickup sits on a child object, so its parent is the object returned
                        // to the pool.
                        ObjectPoolController.Destroy(c.transform.parent.gameObject);
                        AudioController.Play("Coin");
                        break;
                    }
                case Pickup.PickupType.LargeCoin:
                    {
                        ObjectPoolController.Instantiate(largeCoinPFX, thisTrans.position, character.Data.deathPFX.transform.rotation);
                        // A large coin is worth coinsPerLargeCoin times the multiplier; for
                        // example, 5 with DoubleCoins gives 10.
                        totalCoinsCollected += game.coinsPerLargeCoin * (GameManager.DoubleCoins ? 2 : 1);
                        GameManager.Coins += game.coinsPerLargeCoin * (GameManager.DoubleCoins ? 2 : 1);
                        ObjectPoolController.Destroy(c.transform.parent.gameObject);
                        AudioController.Play("Coin_Extra");
                        AudioController.Play(character.Data.startAudio);
                        break;
                    }
                case Pickup.PickupType.PowButton:
                    {
                        //Start explosions
                        collisionPickup.playOnPickup.Play();
                        AudioController.Play("Box_Explo");

                        //Main Camera Shake
                        mainCam.PowShake();

                        //Exchange pickups to coins
                        Pickup[] pickups = FindObjectsOfType<Pickup>();
                        for (int i = 0; i < pickups.Length; i++)
                        {
                            if (pickups[i] != collisionPickup)
                            {
                                GameObject coinObj = ObjectPoolController.Instantiate(game.powBoxCoin, pickups[i].transform.position, game.powBoxCoin.transform.rotation);
                                Pickup coinPickup = coinObj.GetComponentInChildren<Pickup>();
                                if (coinPickup)
                                {
                                    coinPickup.InitWithTrack(track);
                                }
                                // Destroy original pickup
                                pickups[i].RemoveWithPFX();
                            }
                        }

                        //Exchange hurdles to coins
                        Hurdle[] hurdles = FindObjectsOfType<Hurdle>();
                        // Every hurdle in the scene is also replaced by a coin at its position;
                        // the new coins are pickups, so they never enter this hurdle list.
                        for (int i = 0; i < hurdles.Length; i++)
                        {
                            GameObject coinObj = ObjectPoolController.Instantiate(game.powBoxCoin, hurdles[i].transform.position, game.powBoxCoin.transform.rotation);
                            Pickup coinPickup = coinObj.GetComponentInChildren<Pickup>();
                            if (coinPickup)
                            {
                                coinPickup.InitWithTrack(track);
                            }
                            // Destroy original hurdle
                            hurdles[i].RemoveWithPFX();
                        }
                        break;
                    }
            }
            // The reference is only needed during this collision, so it is cleared when handling
            // ends.
            collisionPickup = null;
        }
    }

    //--------------------------------------------------
    // PRIVATE METHODS
    //--------------------------------------------------

    /// <summary>
    /// Check whether the player is allowed to interrupt with a tap
    /// </summary>
    private bool CheckTap()
    {
        // Mouse input never counts as a tap here, though Update still checks it for the release.
        if (Input.touchCount == 0)
        {
            return false;
        }

        // Make sure the touch count is below the max touch position (Hack for skipping tutorials)
        for (int i = 0; i < Input.touchCount; ++i)
        {
            // One touch above the limit rejects the whole tap; on a 1920-pixel screen with
            // maxInputYPos 0.8, a touch above 1536 blocks it.
            if (Input.touches[i].position.y > Screen.height * maxInputYPos)
            {
                return false;
            }
        }

        return true;
    }

    private void GroundContact()
    {
        // A dead player neither snaps to the ground nor bounces.
        if (dead) {
            return;
        }
        
        // Constrain player position (so it doesn't go through the floor)
        thisTrans.position = new Vector3(thisTrans.position.x, playerGroundedHeight, thisTrans.position.z);

        // Force mini jump
        Velocity = new Vector3(Velocity.x, constantBounceForce, Velocity.z);        
        // Clearing interrupted ends the extra cut gravity and allows a new cut on this bounce.
        interrupted = false;

        // Play bounce sounds. So we don't randomly play sounds, we do it by hand. Yay!
		if(!muteBounces) {
			AudioController.Play(character.Data.bounce1Audio);
			if (character.Data.bounce2Audio != string.Empty)
			{
				AudioController.Play(character.Data.bounce2Audio);
			}
		}
		
		// A pooled bounce effect spawns at every ground contact; when it has a PuffPfx, it is tied
		// to the track and this player.
		GameObject pfx = ObjectPoolController.Instantiate(character.Data.bouncePFX, thisTrans.position, character.Data.bouncePFX.transform.rotation);
		puff = pfx.GetComponent<PuffPfx>();
		if(puff) {
            puff.InitWithTrack(track, this);
		}
    }

    private void UpdateHurdles()
    {
        // HurdleCleared calls this right after each increment, so cleared hurdles move into the
        // total one at a time.
        totalHurdlesCleared += hurdlesClearedSinceJump;
        hurdlesClearedSinceJump = 0;
        scoreLabel.text = totalHurdlesCleared.ToString();
        scoreLabel.transform.GetComponent<Animator>().Play("UI_HUDScore_Add");

        if (GameManager.gameMode == GameManager.GameMode.Challenge)
        {
            // In challenge mode the progress bar follows the running hurdle total.
            game.challengeProgressBar.SetValue(totalHurdlesCleared);
        }
    }
    
    //--------------------------------------------------
    // EVENTS
    //--------------------------------------------------

    /// <summary>
    /// Let player know it's hit an unguarded hurdle
    /// </summary>
    public void HurdleCleared()
    {
        hurdlesClearedSinceJump++;
        UpdateHurdles();
        AudioController.Play("HurdleClear");
    }

    /// <summary>
    /// Show the player character (used for tutorial)
    /// </summary>
    public void ShowPlayer()
    {
        renderer.enabled = true;
        shadowRenderer.enabled = true;
		// The in-game score label is visible only in Endless mode.
		scoreLabel.gameObject.SetActive(GameManager.gameMode == GameManager.GameMode.Endless);
    }

    /// <summary>
    /// Callback from inspector
    /// </summary>
    public void RestartPressed()
    {
        // Ignored during the death countdown; after it, the death effect goes back to the pool and
        // dead is cleared before Restart.
        if (deathTimer == 0)
        {
            ObjectPoolController.Destroy(deathPFXInstance);
            dead = false;
            Restart();
        }
    }

	public void MuteBounces(bool mute) {
		muteBounces = mute;
	}
}
