/*
 * Lays out the track along +x as kits, which are pooled segments, plus hurdles placed between
 * them, in Menu, Endless and Challenge modes. Restart clears the old layout by raising events for
 * listeners and then seeds the first kits. Update streams further kits ahead of the player, and
 * SpawnKit fills each gameplay kit's span with hurdles drawn from difficulty tiers.
 * nextKitPosition, hurdleOffset and difficulty carry that progress from spawn to spawn. Challenge
 * mode spawns three fixed kits instead and initialises the hurdles already inside them.
 */
using UnityEngine;
using System.Collections.Generic;

public class Track : MonoBehaviour{
	public delegate void PlayerDead();
	
	public bool debugLog;
	public GameManager game;
	public BouncyPlayer player;
	public Camera cam;
	public GameObject challengeFirstKitPrefab;
	public GameObject challengeLastKitPrefab;
	public ChallengeKit[] challengeKits;
	public float trackInterval;
	public float firstKitShiftForwardDist;
	public float challengeLength;
	public float spawnDistance;
	public Environment[] environements;
	public Difficulty[] difficulties;
	public RareObject[] rareObjects;
	public GameObject starterFlag;
	public float hurdleHeight;
	public Vector3 initialKitPosition;
	public float streamOutDist;
	public Color hurdleFlashColour;
	public AnimationCurve hurdleFlashColorCurve;
	public GameObject frontend;
	
	private float hurdleOffset;
	private Vector3 nextKitPosition;
	private int difficulty;
	private bool challengeMusicPlaying;
	private List<GameObject> menuKits;
	private bool challengeKitsSpawned;
	private bool noHurdles = true;

	#region Events
	public event PlayerDead DeleteHurdles;
	public event PlayerDead ResetHurdles;
	public event PlayerDead DeleteKits;
	public event PlayerDead DeletePickups;
	public event PlayerDead DeletePfx;
	#endregion
	
	/// <summary>
	/// Static, so every Track and ChallengeReward share one selected challenge index.
	/// </summary>
	public static int ChallengeNum { get; set; }
	
	public string ChallengeReward{
		get{
			return challengeKits[ChallengeNum].rewardCharacter;
		}
	}
	
	[System.Serializable]
	public class Environment{
		public Color skyboxColour;
		public GameObject firstKitPrefab;
        public GameObject[] environmentKitPrefabs;
    }
	
	[System.Serializable]
	public class Difficulty{
        public float difficultyEndDistance;
        public float minHurdleInterval;
        public float maxHurdleInterval;
        public GameObject[] difficultyHurdles;
    }
	
	[System.Serializable]
	public class RareObject{
		public GameObject prefab;
		public float chanceToSpawn;
	}
	
	[System.Serializable]
	public class ChallengeKit{
		public GameObject prefab;
		public float kitLength;
		public string rewardCharacter;
	}
	
	void Awake(){
		menuKits = new List<GameObject>();
		object[] array = new object[16 * 128];
		for(int i=0;i < 16 * 128; i++){
			array[i] = new byte[1024];
		}
		array = null;
	}

	public void Restart(){
		if (GameManager.Paused) {
			return;
		}

		if (DeletePfx != null)
		{
			DeletePfx();
		}

		// Once a challenge layout exists, a retry only zeroes progress and resets its hurdles,
		// keeping the kits in place.
		if (GameManager.gameMode == GameManager.GameMode.Challenge && challengeKitsSpawned){
			game.challengeProgressBar.SetValue(0);
			if(ResetHurdles != null){
				ResetHurdles();
			}
			return;
		}
		
		if(frontend){
			Destroy(frontend);
		}
		if(DeleteHurdles != null){
			DeleteHurdles();
		}
		if(DeleteKits != null){
			DeleteKits();
		}
		if(DeletePickups != null){
			DeletePickups();
		}
		
		// hurdleOffset restarts at the first kit's x, so the first hurdles are measured from the
		// start of the track.
		nextKitPosition = initialKitPosition;
		hurdleOffset = initialKitPosition.x;
		difficulty = 0;
		if (GameManager.gameMode == GameManager.GameMode.Challenge){
			if(!challengeMusicPlaying){
				AudioController.Play("Amb_0");
				challengeMusicPlaying = true;
			}
			player.ResetPos();
		}
		
		switch (GameManager.gameMode){
			case GameManager.GameMode.Menu:
                SpawnKit(initialKitPosition, false); 
				nextKitPosition = initialKitPosition + Vector3.right * trackInterval;
				break;
			case GameManager.GameMode.Challenge:
                // With trackInterval 20 and kitLength 60, the first kit sits at 0, the challenge
                // kit at 20 and the last kit at 80. The challenge kit is spawned last, so its
                // hurdle count is the one left as the progress bar's maximum.
                initialKitPosition = Vector3.zero;
				SpawnKit(initialKitPosition, false, challengeFirstKitPrefab);
				SpawnKit(initialKitPosition + Vector3.right * (trackInterval+(challengeKits[ChallengeNum].kitLength)), false, challengeLastKitPrefab);
				SpawnKit(initialKitPosition + Vector3.right * trackInterval, false, challengeKits[ChallengeNum].prefab);
				challengeKitsSpawned = true;
				break;
			case GameManager.GameMode.Endless:
				game.RandomiseEnvironment();
				// With initial x 0, trackInterval 20 and a shift of 5, kits land at 0 and 25, and
				// nextKitPosition ends at 45.
				SpawnKit(nextKitPosition, false, environements[GameManager.Environment].environmentKitPrefabs[0]);
				nextKitPosition = nextKitPosition + Vector3.right * trackInterval;
				nextKitPosition = nextKitPosition + Vector3.right * firstKitShiftForwardDist;
				SpawnKit(nextKitPosition, false, environements[GameManager.Environment].firstKitPrefab);
				nextKitPosition = nextKitPosition + Vector3.right * trackInterval;
				break;
		}
	}
	
	void Update () {
		if(!GameManager.Paused){
		    switch (GameManager.gameMode){
				case GameManager.GameMode.Endless:
				case GameManager.GameMode.Menu:
					// At most one kit spawns per frame, once the player comes within spawnDistance
					// of the next kit slot.
					if(player.transform.position.x > nextKitPosition.x- spawnDistance){
						SpawnKit(nextKitPosition);
						nextKitPosition += Vector3.right * trackInterval;
					}
					break;
			}
		
		}
	}
	
	public void StartGame(){
		if (GameManager.gameMode == GameManager.GameMode.Challenge){
			Restart();
		}
		else{
			// The flag goes at nextKitPosition without advancing it. Clearing noHurdles below lets
			// later kits streamed by Update receive hurdles.
			SpawnKit(nextKitPosition, false, starterFlag);
			// Outside a challenge its kits stream out, so the next challenge lays them out again.
			challengeKitsSpawned = false;
		}
		noHurdles = false;
	}
	
	GameObject kitInstance;
	void SpawnKit(Vector3 pos, bool spawnHurdles = true, GameObject kitPrefab = null){
		switch (GameManager.gameMode){
			case GameManager.GameMode.Endless:
			case GameManager.GameMode.Menu:
				// A null prefab means a random kit from the current environment. Restart and
				// SwapKits rely on this.
				if(!kitPrefab){
					kitPrefab = environements[GameManager.Environment].environmentKitPrefabs[Random.Range(0, environements[GameManager.Environment].environmentKitPrefabs.Length)];
				}

                kitInstance = ObjectPoolController.Instantiate(kitPrefab, pos, kitPrefab.transform.rotation);
                kitInstance.GetComponent<FunctionalityLookup>().kit.InitWithTrack(this);
				if(GameManager.gameMode == GameManager.GameMode.Menu){
					menuKits.Add(kitInstance);
				}
				
				// The kit covers pos.x up to stopOffset, and hurdles are generated until
				// hurdleOffset reaches that point.
				float stopOffset = pos.x + trackInterval;

				//Only spawn hurdles if we are in gameplay (ease of creation in menu)
				if(spawnHurdles && !noHurdles){
					// The check happens before each step, so the last hurdle can land past
					// stopOffset. For example, at offset 20 with stop 40 and steps of 7, 8 and 9,
					// hurdles fall at 27, 35 and 44.
					while(hurdleOffset < stopOffset){
						hurdleOffset += Random.Range(difficulties[difficulty].minHurdleInterval, difficulties[difficulty].maxHurdleInterval);

						// The tier rises by at most one per hurdle, and the hurdle that crossed
						// the limit already uses the new tier.
						if(hurdleOffset >= difficulties[difficulty].difficultyEndDistance){
							difficulty++;
							if(debugLog){
								Debug.Log("Difficulty up!");
							}
						}

                        GameObject hurdlePrefab = GetTrackPrefab();
                        GameObject hurdleInstance = ObjectPoolController.Instantiate(hurdlePrefab, new Vector3(hurdleOffset, hurdleHeight), hurdlePrefab.transform.rotation);
                        
                        Hurdle hurdle = hurdleInstance.GetComponent<FunctionalityLookup>().hurdle;
						if(hurdle){
							hurdle.InitWithTrack(this);
						}
						
						Pickup pickup = hurdleInstance.GetComponent<FunctionalityLookup>().pickup;
						if(pickup){
							pickup.InitWithTrack(this);
						}
					}
				}
				else{
					// Kits spawned without hurdles still advance hurdleOffset, so gameplay hurdles
					// start after them rather than inside them.
					hurdleOffset = stopOffset;	
				}
				break;
			case GameManager.GameMode.Challenge:
                kitInstance = ObjectPoolController.Instantiate(kitPrefab, pos, kitPrefab.transform.rotation);
                // Challenge kits carry their own hurdles and pickups as children, so they are
                // initialised in place instead of being generated.
                Kit[] kits = kitInstance.GetComponentsInChildren<Kit>();
                foreach(Kit kit in kits){
					kit.InitWithTrack(this);
				}
				Hurdle[] hurdles = kitInstance.GetComponentsInChildren<Hurdle>();
				game.challengeProgressBar.SetMaxValue(hurdles.Length);
				foreach(Hurdle hurdle in hurdles){
					hurdle.InitWithTrack(this);
				}
				Pickup[] pickups = kitInstance.GetComponentsInChildren<Pickup>();
				foreach(Pickup pickup in pickups){
					pickup.InitWithTrack(this);
				}
				break;
		}
	    kitInstance = null;
	}
	
	public void SwapKits(){
		List<Vector3> oldKitPositions = new List<Vector3>();
		// Kit positions are collected and the kits are returned to the pool. Each spot is then
		// refilled with a random kit from the current environment, which in Menu mode is added
		// back to menuKits.
		for(int i=menuKits.Count-1; i>=0; i--){
			oldKitPositions.Add(menuKits[i].transform.position);
            ObjectPoolController.Destroy(menuKits[i]);
        }

		for(int i=0; i < oldKitPositions.Count; i++){
			SpawnKit(oldKitPositions[i], false);
		}
	}
	
	public GameObject GetTrackPrefab(){
		// Rare objects are rolled in array order, and the first success wins. For example, a
		// chanceToSpawn of 0.05 replaces roughly one hurdle in twenty. Otherwise a hurdle is
		// picked at random from the current difficulty tier.
		for(int i=0; i < rareObjects.Length; i++){
			if(Random.Range(0f,1f) <= rareObjects[i].chanceToSpawn){
				return rareObjects[i].prefab;
			}
		}
		
		return difficulties[difficulty].difficultyHurdles[Random.Range(0, difficulties[difficulty].difficultyHurdles.Length)];
	}
	
	public void SetChallengeNum(int challengeNum){
		ChallengeNum = challengeNum;
	}
	
	public int GetChallengeNum(){
		return ChallengeNum;
	}
	
	/// <summary>
	/// Only Menu mode tracks its kits, so the removal only happens there.
	/// </summary>
	public void KitRemoved(GameObject kit){
		if(GameManager.gameMode == GameManager.GameMode.Menu){
			menuKits.Remove(kit);
		}
	}
}
