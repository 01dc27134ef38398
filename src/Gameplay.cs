/*
 * Runs one scene's game flow. It restores saved progress from PlayerPrefs, switches between the
 * start screen and its sub-screens behind a fade, spawns the chosen level and drives the pecking
 * loop each frame. Start reads the saved level numbers and star string, then picks the first
 * screen from the restart type that MainManager reports. Play goes through PlayAction, whose
 * coroutine instantiates the level and clears isPaused. While unpaused, Update polls input and
 * ticks the UFO trail, freeze, fire, HUD and star timer. Pecks go through Attack and SeedPecked,
 * which end the round through Finish, where FinishCoroutine offers a revive or shows the result
 * screen that saves stars and unlocks.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Spine.Unity;
using UnityEngine.UI;
using UnityEngine.Audio;

public class Gameplay : BaseSceneManager<Gameplay>
{
	[SerializeField] private List<Level> levels;
	/// <summary>
	/// Fixes the length of the stars list and of the saved star string, and bounds the level chosen
	/// when a restart is not a gameplay restart.
	/// </summary>
	public const int levelsCount = 220;
	private int currentLevelNumber;
	private int lastLevelUnlocked;
	/// <summary>
	/// One entry per level, indexed by level number, holding 0 to 3 stars; 0 means the level has
	/// not been passed yet.
	/// </summary>
	private List<int> stars = new List<int>();
	[SerializeField] private List<AudioSource> failSounds;
	[SerializeField] private List<AudioSource> jumpEmptySounds;
	[SerializeField] private List<AudioSource> eatSounds;
	[SerializeField] private List<AudioSource> coughSounds;

	private Level currentLevel;

	[SerializeField] private StartScreen startScreen;
	[SerializeField] private Hud hud;

	[SerializeField] private Skins skins;
	[SerializeField] private MoneyBar moneyBar;
	[SerializeField] private GameSettings settings;
	[SerializeField] private Modes modes;
	[SerializeField] private DailyBonus dailyBonus;
	[SerializeField] private GameObject updateScreen;
	[SerializeField] private AudioSource colorSwitchSound;
	[SerializeField] private AudioSource wood;
	
	[SerializeField] private LevelScreen levelScreen;
	[SerializeField] private FinalScreen finalScreen;
	[SerializeField] private GamePassed gamePassedScreen;

	[SerializeField] private Image fade;

	[SerializeField] private SkeletonAnimation colorSwitch;
	
	[SerializeField] private Transform pauseButton;

	/// <summary>
	/// Starts true so Update does nothing until HenAppearCoroutine finishes the hen's entrance;
	/// Finish also returns early while this is set.
	/// </summary>
	private bool isPaused = true;

	/// <summary>
	/// Limits the revive offer in FinishCoroutine to one per scene load, since only that offer sets
	/// it and nothing shown clears it.
	/// </summary>
	private bool revived = false;

	/// <summary>
	/// True during the one-second celebration after a win; it freezes the star timer and makes
	/// Finish return early, so a second finish cannot start.
	/// </summary>
	private bool trimphSecond = false;

	private RestartType currentRestartType;

	private bool isWormGold = false;

	/// <summary>
	/// Seconds of play used for star rating, in scaled time, so it runs at half speed while freeze
	/// sets the time scale to 0.5.
	/// </summary>
	private float timer = 0f;
	
	// UFO variables
	[SerializeField] private SkeletonAnimation space;
	private SkeletonAnimation UFO;
	private bool isUFOInTheSky = false;
	private Coroutine ufoCoroutine;
	[SerializeField] private AudioSource ufoStartSound;
	[SerializeField] private AudioSource ufoAttackSound;
	[SerializeField] private AudioSource ufoIdleSound;

	/// <summary>
	/// Hen trail for the UFO: x and y in the level centre's local space, with Time.time stored in
	/// z. Index 0 is the newest sample; angleMemories runs in parallel with the hen's z angle
	/// relative to the centre.
	/// </summary>
	private List<Vector3> memories = new List<Vector3>();
	private List<float> angleMemories = new List<float>();
	
	// Powerups utils
	[SerializeField] private GameObject freeze;
	/// <summary>
	/// Counted down in unscaled time, so freeze lasts five real seconds even though the game runs
	/// at half speed.
	/// </summary>
	private const float freezeLength = 5f;
	private float freezeTimer = 0f;
	private int fireCounter = 0;
	/// <summary>
	/// Number of automatic pecks one fire seed grants.
	/// </summary>
	private const int fireAmount = 6;
	
	[SerializeField] private AudioSource freezeSound;
	[SerializeField] private AudioMixer mixer;

	[SerializeField] private PhotoLab photoLab;
	
	private void Awake()
	{
		Application.targetFrameRate = 60;
	}
	
	private void Start()
	{
		FadeIn();
		moneyBar.gameObject.SetActive(true);
		
		// True only when saved stars exist but the update-screen flag does not. The flag is set
		// further down on every start, so the update screen appears at most once.
		bool needToSwitchToNextUpdate = PlayerPrefs.HasKey("stars") && !PlayerPrefs.HasKey("update03Shown");
		
		currentLevelNumber = PlayerPrefs.HasKey("currentLevelNumber") ? PlayerPrefs.GetInt("currentLevelNumber") : 0;
		lastLevelUnlocked = PlayerPrefs.HasKey("lastLevelUnlocked") ? PlayerPrefs.GetInt("lastLevelUnlocked") : 0;

		currentRestartType = MainManager.GetInstance().GetCurrentRestartType();
		// For any restart except a gameplay restart, the level jumps to the last unlocked one,
		// clamped to 0..219. A gameplay restart keeps the saved current level.
		if (currentRestartType != RestartType.RT_Gameplay)
		{
			SetLevelNumber(Mathf.Clamp(lastLevelUnlocked, 0, levelsCount - 1));
		}

		// Each character is read as one digit, and positions past the end give 0. For example,
		// "32" yields 3 for level 0, 2 for level 1 and 0 for the rest.
		string starsString = PlayerPrefs.HasKey("stars") ? PlayerPrefs.GetString("stars") : string.Empty;
		for (int i = 0; i < levelsCount; i++)
		{
			stars.Add(i >= starsString.Length ? 0 : int.Parse(starsString.Substring(i, 1)));
		}
		
		// The update screen takes priority over whatever screen the restart type asks for.
		if (needToSwitchToNextUpdate)
		{
			OpenUpdateAction();
		}
		else if (currentRestartType == RestartType.RT_Start)
		{
			startScreen.gameObject.SetActive(true);
		}
		else if (currentRestartType == RestartType.RT_Gameplay)
		{
			PlayAction();
		}
		else if (currentRestartType == RestartType.RT_Levels)
		{
			OpenLevelsAction();
		}
		else if (currentRestartType == RestartType.RT_Skins)
		{
			OpenSkinsAction();
		}

		PlayerPrefs.SetInt("update03Shown", 1);
		UpdateSoundSettings();
		
		RefreshWorm();
	}

	// Btn methods
	public void OpenSkins()
	{
		// Every public open or close button method follows this pattern: fade to opaque, swap the
		// active screens in the matching Action method while hidden, then fade back in.
		FadeOutIn(() => OpenSkinsAction());
	}

	private void OpenSkinsAction()
	{
		startScreen.gameObject.SetActive(false);
		skins.gameObject.SetActive(true);
	}
	
	public void CloseSkins()
	{
		FadeOutIn(() => CloseSkinsAction());
	}

	private void CloseSkinsAction()
	{
		startScreen.gameObject.SetActive(true);
		skins.gameObject.SetActive(false);
	}
	
	public void OpenLevels()
	{
		FadeOutIn(() => OpenLevelsAction());
	}
	
	private void OpenLevelsAction()
	{
		startScreen.gameObject.SetActive(false);
		levelScreen.gameObject.SetActive(true);
	}

	public void CloseLevels()
	{
		FadeOutIn(() => CloseLevelsAction());
	}

	private void CloseLevelsAction()
	{
		startScreen.gameObject.SetActive(true);
		levelScreen.gameObject.SetActive(false);
	}
	
	public void OpenSettings()
	{
		FadeOutIn(() => OpenSettingsAction());
	}

	private void OpenSettingsAction()
	{
		startScreen.gameObject.SetActive(false);
		settings.gameObject.SetActive(true);
	}
	
	public void CloseSettings()
	{
		FadeOutIn(() => CloseSettingsAction());
	}

	private void CloseSettingsAction()
	{
		startScreen.gameObject.SetActive(true);
		settings.gameObject.SetActive(false);
	}
	
	public void OpenModes()
	{
		FadeOutIn(() => OpenModesAction());
	}

	private void OpenModesAction()
	{
		startScreen.gameObject.SetActive(false);
		modes.gameObject.SetActive(true);
	}
	
	public void CloseModes()
	{
		FadeOutIn(() => CloseModesAction());
	}

	private void CloseModesAction()
	{
		startScreen.gameObject.SetActive(true);
		modes.gameObject.SetActive(false);
	}
	
	public void OpenDailyBonus()
	{
		FadeOutIn(() => OpenDailyBonusAction());
	}

	private void OpenDailyBonusAction()
	{
		startScreen.gameObject.SetActive(false);
		dailyBonus.gameObject.SetActive(true);
	}
	
	public void CloseDailyBonus()
	{
		FadeOutIn(() => CloseDailyBonusAction());
	}

	private void CloseDailyBonusAction()
	{
		startScreen.gameObject.SetActive(true);
		dailyBonus.gameObject.SetActive(false);
	}
	
	public void OpenUpdate()
	{
		FadeOutIn(() => OpenUpdateAction());
	}

	private void OpenUpdateAction()
	{
		startScreen.gameObject.SetActive(false);
		updateScreen.gameObject.SetActive(true);
	}

	public void CloseUpdate()
	{
		FadeOutIn(() => CloseUpdateAction());
	}
	
	private void CloseUpdateAction()
	{
		startScreen.gameObject.SetActive(true);
		updateScreen.gameObject.SetActive(false);
	}
	
	public void Play()
	{
		FadeOutIn(() => PlayAction());
	}

	private void PlayAction()
	{
		hud.gameObject.SetActive(true);
		startScreen.gameObject.SetActive(false);
		
		// Level spawn and the hen's entrance run as a coroutine. The analytics start event pads
		// the level number to four digits, so level 7 is sent as "0007".
		StartCoroutine(HenAppearCoroutine());
		
		GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, "Default", currentLevelNumber.ToString("D4"));
		OnlineManager.GetInstance().GameStartedAchievement();
	}

	public void StartColorSwitch()
	{
		// Initialize(false) resets the skeleton before "appear" plays once and "idle" loops.
		// EndColorSwitch only plays "disappear" and leaves the object active; DisableColorSwitch
		// hides it and stops the sound.
		colorSwitch.gameObject.SetActive(true);
		colorSwitchSound.Play();
		colorSwitch.Initialize(false);
		colorSwitch.AnimationState.SetAnimation(0, "appear", false);
		colorSwitch.AnimationState.AddAnimation(0, "idle", true, 0);
	}

	public void EndColorSwitch()
	{
		colorSwitch.Initialize(false);
		colorSwitch.AnimationState.SetAnimation(0, "disappear", false);
	}

	public void DisableColorSwitch()
	{
		colorSwitchSound.Stop();
		colorSwitch.gameObject.SetActive(false);
	}
	
	private IEnumerator HenAppearCoroutine()
	{
		// currentLevel is a clone of the prefab at index currentLevelNumber, placed at its start
		// position. This clone is what the result screens destroy.
		currentLevel = Instantiate(levels[currentLevelNumber], levels[currentLevelNumber].GetStartPosition(), Quaternion.identity);
		Hen.Instance.SetSkin(SkinManager.GetInstance().GetCurrentSkinName());
		Hen.Instance.Run();
		Hen.Instance.SetFogEnabled(currentLevel.HasFog());
		CameraBehavior.Instance.SetFogEnabled(currentLevel.HasFog());
		BackgroundSwitcher.Instance.SetBackground(currentLevel.GetFruitType(), currentLevel.HasFog());
		
		if (currentLevel.GetTutorialType() != TutorialType.TT_None)
		{
			// The tutorial must finish before the hen slides in, and play stays paused until the
			// slide ends.
			yield return StartCoroutine(hud.ShowTutorialCoroutine(currentLevel.GetTutorialType()));
		}
		
		// Linear slide from (0,-4,0) to the hen holder over 0.5 s. At 0.25 s the hen is halfway.
		// The clamp makes the last frame land exactly on the target, and parenting afterwards
		// makes the hen follow the holder.
		Transform henHolder = currentLevel.GetHenHolder(Hen.Instance.transform.position);
		float duration = 0.5f;
		float timer = 0;
		Vector3 startPosition = new Vector3(0f, -4f, 0f);
		Vector3 targetPosition = henHolder.position;
		while (timer < duration)
		{
			timer += Time.deltaTime;
			if (timer > duration) timer = duration;
			Hen.Instance.transform.position = startPosition + (targetPosition - startPosition) * timer / duration;
			yield return null;
		}
		Hen.Instance.transform.parent = henHolder;
		
		// The only place in this flow that unpauses after the entrance, so input, power-ups and
		// the star timer start here.
		isPaused = false;
	}
	
	private void Update()
	{
		if (isPaused)
		{
			return;
		}
		
		UpdateInput();
		UpdateUFO();
		UpdateFreezeAndFire();
		UpdatePowerupUI();
		UpdateTapTutorial();
		UpdateStars();
	}

	private void UpdatePowerupUI()
	{
		// The HUD gets fractions. With 2.5 s of freeze left it shows 0.5; with 3 fire pecks left
		// it shows 3/6 = 0.5. The cast avoids integer division.
		hud.SetPowerups(currentLevel.GetColorSwichProgress(), freezeTimer / freezeLength, fireCounter / (float) fireAmount);
	}

	private void UpdateStars()
	{
		if (trimphSecond)
		{
			return;
		}
		
		// Example with a 3-star time of 20 and a 2-star time of 40: at 10 s the HUD shows 3 stars
		// at (20-10)/20 = 0.5; at 30 s it shows 2 stars at (40-30)/(40-20) = 0.5; past 40 s it
		// shows 1 star at 0.
		timer += Time.deltaTime;
		if (timer < currentLevel.GetTimeFor3Stars())
		{
			hud.SetStarsProgress(3, (currentLevel.GetTimeFor3Stars() - timer) / currentLevel.GetTimeFor3Stars());
		}
		else if (timer < currentLevel.GetTimeFor2Stars())
		{
			hud.SetStarsProgress(2, (currentLevel.GetTimeFor2Stars() - timer) / 
			                        (currentLevel.GetTimeFor2Stars() - currentLevel.GetTimeFor3Stars()));
		}
		else
		{
			hud.SetStarsProgress(1, 0);
		}
	}

	private void UpdateTapTutorial()
	{
		// The tap hint appears only on the first level, and only while no good seed has been
		// eaten, because seeds left still equals the starting count.
		if (currentLevelNumber == 0)
		{
			if (currentLevel.SeedsLeft() == currentLevel.GoodSeedsOnStart())
			{
				hud.SetTapVisible(true);
			}
			else
			{
				hud.SetTapVisible(false);
			}
		}
	}

	private void UpdateUFO()
	{
		if (!isUFOInTheSky)
		{
			return;
		}
		
		// Shifts every sample back one slot, dropping the oldest, so the list keeps the 300
		// entries LaunchUFOCoroutine filled. At the targeted 60 frames per second that covers
		// about five seconds of trail.
		for (int i = memories.Count - 1; i >= 1; i--)
		{
			memories[i] = memories[i - 1];
			angleMemories[i] = angleMemories[i - 1];
		}
		// Stored in the centre's local space so that the recorded path turns with the fruit when
		// the trail is read back.
		Vector3 localPosition = currentLevel.GetCenterOfTheWorld().worldToLocalMatrix.MultiplyPoint(Hen.Instance.transform.position);
		memories[0] = new Vector3(localPosition.x, localPosition.y, Time.time);
		angleMemories[0] = Hen.Instance.transform.rotation.eulerAngles.z - currentLevel.GetCenterOfTheWorld().rotation.eulerAngles.z;
	}

	private void UpdateInput()
	{
		// && binds tighter than ||. A click counts only if it lands more than 200 units from the
		// pause button's position, while Space always counts.
		if (Input.GetMouseButtonDown(0) && (Input.mousePosition - pauseButton.position).magnitude > 200f ||
		    Input.GetKeyDown(KeyCode.Space))
		{
			// Manual pecks are ignored while fire is active; the automatic pecks below take over.
			if (fireCounter == 0)
			{
			    Attack();
			}
		}
	}

	private void UpdateFreezeAndFire()
	{
		if (freezeTimer > 0)
		{
			// Uses unscaled time because StartFreeze halves Time.timeScale.
			freezeTimer -= Time.unscaledDeltaTime;
			if (freezeTimer <= 0)
			{
				FinishFreeze();
			}
		}
		
		if (fireCounter > 0)
		{
			// Auto-peck, at most once per frame. It picks the closest open, accessible, uneaten
			// seed below seedsWidth and cancels if the insect is within 1.0. If the closest seed
			// is Bad, nothing is pecked that frame. The counter drops only on an actual peck.
			Seed n_target = null;
			float fMinDistance = currentLevel.seedsWidth;
			
			foreach (Seed seed in currentLevel.GetAllSeeds())
			{
				if (seed.seedState == Seed.SeedState.Eaten || seed.seedState == Seed.SeedState.Respawn || 
				    !currentLevel.IsSeedAccesible(seed) || 
				    !seed.IsOpened())
				{
					continue;
				}
            	
				float fDistance = seed.HowIsPointIn(Hen.Instance.transform.position + Hen.Instance.correction);
				if (fDistance < fMinDistance)
				{
					n_target = seed;
					fMinDistance = fDistance;
				}
			}

			if (currentLevel.GetInsect() != null && currentLevel.GetInsect().HowIsPointIn(Hen.Instance.transform.position) < 1.0f)
			{
				n_target = null;
			}
			
			if (n_target != null && n_target.seedType != Seed.SeedType.Bad)
			{
				SeedPecked(n_target);
				fireCounter--;
			}
			
			if (fireCounter <= 0)
			{
				FinishFire();
			}
		}
	}

	private void StartFreeze()
	{
		freezeTimer = freezeLength;

		// Slows the whole game to half speed and lowers the music pitch; FinishFreeze restores
		// both.
		Time.timeScale = 0.5f;
		freeze.gameObject.SetActive(true);
		freezeSound.Play();
		MusicManager.GetInstance().SetPitch(0.8f);
	}

	private void FinishFreeze()
	{
		freezeTimer = 0f;

		Time.timeScale = 1f;
		freeze.gameObject.SetActive(false);
		freezeSound.Stop();
		MusicManager.GetInstance().SetPitch(1);
	}

	private void StartFire()
	{
		// Resets the counter to the full six even if fire was already running.
		fireCounter = fireAmount;
		Hen.Instance.SetTrailActive(true);
	}

	private void FinishFire()
	{
		fireCounter = 0;
		Hen.Instance.SetTrailActive(false);
	}
	
	/// <summary>
	/// Plays the start sound again as the UFO leaves and runs the disappear animations. The UFO
	/// object itself is not destroyed here.
	/// </summary>
	private void FinishUFO()
	{
		ufoIdleSound.Stop();
		ufoStartSound.Play();
		space.AnimationState.SetAnimation(0, "disappear", false);
		UFO.AnimationState.SetAnimation(0, "disappear", false);
		isUFOInTheSky = false;
	}

	public Level GetCurrentLevel()
	{
		return currentLevel;
	}
	
	/// <summary>
	/// Checks in this order: insect first, then rotator notification, then a level hull, then the
	/// nearest seed. The insect branch returns early, so a peck on it never reaches seeds.
	/// </summary>
	private void Attack()
	{
		Seed n_target = null;
		float fMinDistance = currentLevel.seedsWidth;
		
		// Insect within 1.0 of the hen: a good insect counts as a worm of size 3, and a bad one
		// fails the level.
		if (currentLevel.GetInsect() != null && currentLevel.GetInsect().HowIsPointIn(Hen.Instance.transform.position) < 1.0f)
		{
			currentLevel.GetInsect().WasEaten();
			
			if (currentLevel.GetInsect().IsGood())
			{
				Hen.Instance.TakeWorn();
				currentLevel.WormEaten(3);
			}
			else
			{
				failSounds[Random.Range(0, failSounds.Count)].Play();
				
				Hen.Instance.FailFly();
				Finish(true);
			}
			
			return;
		}
		
		// Rotator levels are notified on every peck that gets past the insect check, whether or
		// not anything is hit.
		if (currentLevel.GetFruitType() == Level.FruitType.Rotator)
		{
			(currentLevel as Rotator).Pecked();
		}
		
		// When a hull is present, seeds are not searched. A peck on the hull fails the level, and
		// anything else only plays the worm-taking animation.
		if (currentLevel.HullPresent())
		{
			if (currentLevel.HullPecked(Hen.Instance.transform.position))
			{
				Hen.Instance.Fail();
				failSounds[Random.Range(0, failSounds.Count)].Play();
				Finish(true);
			}
			else
			{
				Hen.Instance.TakeWorn();
			}
		}
		else
		{
			// Nearest uneaten, accessible seed below seedsWidth. Unlike the fire search, unopened
			// seeds are included, and SeedPecked fails the level on them.
			foreach (Seed seed in currentLevel.GetAllSeeds())
			{
				if (seed.seedState == Seed.SeedState.Eaten || seed.seedState == Seed.SeedState.Respawn || 
				    !currentLevel.IsSeedAccesible(seed))
				{
					continue;
				}
            
				float fDistance = seed.HowIsPointIn(Hen.Instance.transform.position + Hen.Instance.correction);

				if (fDistance < fMinDistance)
				{
					n_target = seed;
					fMinDistance = fDistance;
				}
			}

			if (n_target != null)
			{
				SeedPecked(n_target);
			}
			else
			{
				Hen.Instance.Attack();

				// An empty peck on these fruit types only animates the hen. Other fruits register
				// a failed attack with the wood sound and dust.
				if (currentLevel.GetFruitType() != Level.FruitType.Watermelon &&
				    currentLevel.GetFruitType() != Level.FruitType.Pea &&
				    currentLevel.GetFruitType() != Level.FruitType.Pistachio &&
				    currentLevel.GetFruitType() != Level.FruitType.Almond &&
				    currentLevel.GetFruitType() != Level.FruitType.Hazelnut &&
				    currentLevel.GetFruitType() != Level.FruitType.Durian)
				{
					currentLevel.FailAttack();
					wood.Play();
				    Hen.Instance.dust.Play();
				}
			}	
		}
	}

	/// <summary>
	/// Branch order matters. An unopened seed fails before its type is checked, and a seed in the
	/// Hull state is only kicked, whatever its type. Bomb, Good and Respawn can end the level as a
	/// win once no seeds are left.
	/// </summary>
	private void SeedPecked(Seed nearestSeed)
	{
		if (!nearestSeed.IsOpened())
		{
			failSounds[Random.Range(0, failSounds.Count)].Play();
			
			Hen.Instance.Fail();
			Finish(true);
		}
		else if (nearestSeed.seedState == Seed.SeedState.Hull)
		{
			nearestSeed.KickHull();
			Hen.Instance.Attack();
		}
		else if (nearestSeed.seedType == Seed.SeedType.Bomb)
		{
			currentLevel.BombExplode(nearestSeed);
			nearestSeed.WasEaten();

			CameraBehavior.Instance.Shake();
            
			if (currentLevel.SeedsLeft() <= 0)
			{
				Finish(false);
			}

			Hen.Instance.AttackSpecial();
		}
		else if (nearestSeed.seedType == Seed.SeedType.UFO)
		{
			currentLevel.ShrinkFruit(nearestSeed);
            
			// A second UFO seed stops the running UFO coroutine and flies that UFO away first. UFO
			// is reassigned only afterwards, so FinishUFO acts on the old one.
			if (isUFOInTheSky)
			{
				StopCoroutine(ufoCoroutine);
				FinishUFO();
			}
			UFO = nearestSeed.TakeUFO();
			ufoCoroutine = StartCoroutine(LaunchUFOCoroutine());

			nearestSeed.WasEaten();

			Hen.Instance.AttackSpecial();
		}
		else if (nearestSeed.seedType == Seed.SeedType.Fire)
		{
			currentLevel.ShrinkFruit(nearestSeed);
			StartFire();
			nearestSeed.WasEaten();
			Hen.Instance.AttackSpecial();
		}
		else if (nearestSeed.seedType == Seed.SeedType.Freeze)
		{
			currentLevel.ShrinkFruit(nearestSeed);
			StartFreeze();
			nearestSeed.WasEaten();
			Hen.Instance.AttackSpecial();
		}
		else if (nearestSeed.seedType == Seed.SeedType.Laser)
		{
			currentLevel.LaserHuyak(nearestSeed);
			nearestSeed.WasEaten();
			CameraBehavior.Instance.Shake();
			Hen.Instance.AttackSpecial();
		}
		else if (nearestSeed.seedType == Seed.SeedType.Color)
		{
			currentLevel.ShrinkFruit(nearestSeed);
			currentLevel.ColorSwitch();
			nearestSeed.WasEaten();
			Hen.Instance.AttackSpecial();
		}
		else if (nearestSeed.seedType == Seed.SeedType.Good)
		{
			nearestSeed.WasEaten();
			currentLevel.GoodSeedEaten();
			currentLevel.ShrinkFruit(nearestSeed);
            
			if (currentLevel.SeedsLeft() <= 0)
			{
				Finish(false);
			}

			Hen.Instance.Attack();
		}
		else if (nearestSeed.seedType == Seed.SeedType.Respawn)
		{
			nearestSeed.WasEaten();
			currentLevel.GoodSeedEaten();
            
			if (currentLevel.SeedsLeft() <= 0)
			{
				Finish(false);
			}

			Hen.Instance.Attack();
		}
		else if (nearestSeed.seedType == Seed.SeedType.Bad)
		{
			// A bad seed in the Worm state is eaten for its wormSize; any other bad seed fails the
			// level.
			if (nearestSeed.seedState == Seed.SeedState.Worm)
			{
				Hen.Instance.TakeWorn();
				nearestSeed.WormEaten();
				currentLevel.WormEaten(nearestSeed.wormSize);
				eatSounds[Random.Range(0, eatSounds.Count)].Play();
				
			}
			else
			{
				Hen.Instance.Fail();
				failSounds[Random.Range(0, failSounds.Count)].Play();
				Finish(true);
			}
		}
	}

	public void Finish(bool isFailed)
	{
		// Returns while paused or celebrating, so a finish during the entrance, after a fail or
		// during the win celebration does not start another FinishCoroutine.
		if (isPaused)
		{
			return;
		}
		if (trimphSecond)
		{
			return;
		}
		StartCoroutine(FinishCoroutine(isFailed));
	}

	private IEnumerator FinishCoroutine(bool isFailed)
	{
		// Every active power-up and the UFO are shut down before the outcome is handled, so time
		// scale, pitch and the trail are back to normal.
		EndColorSwitch();
		DisableColorSwitch();
		
		if (ufoCoroutine != null)
		{
			StopCoroutine(ufoCoroutine);
		}

		if (fireCounter > 0)
		{
			FinishFire();
		}
		
		if (freezeTimer > 0)
		{
			FinishFreeze();
		}
		
		if (isUFOInTheSky)
		{
            FinishUFO();
		}
		
		if (isFailed)
		{
			// Paused at once so input and timers stop while the revive offer or fail screen is
			// pending.
			isPaused = true;
			
			// Revive is offered once, when at most a quarter of the starting good seeds remain
			// (rounded up) and a video ad is ready. With 10 seeds, ceil(2.5) = 3, so 3 or fewer
			// left qualifies.
			if (!revived && currentLevel.SeedsLeft() <= Mathf.CeilToInt(currentLevel.GoodSeedsOnStart()/4f) && 
			    AdsManager.GetInstance().IsVideoReady())
			{
				revived = true;
				
				yield return new WaitForSeconds(0.25f);
				
				hud.ShowRevive();
				// Compares the runtime class name of the level as a string.
				if (currentLevel.GetType().Name != "Watermelon")
				{
					CameraBehavior.Instance.Up();
				}
			}
			else
			{
				yield return new WaitForSeconds(1f);
				ShowFinalScreen(true);
			}
		}
		else
		{
			// On a win, the level is cleaned and trimphSecond holds for one second. Only then is
			// play paused and the win screen faded in.
			hud.Konfeti();
			
			currentLevel.Clean();
			trimphSecond = true;
			
			yield return new WaitForSeconds(1f);
			trimphSecond = false;
			
			isPaused = true;
			ShowFinalScreen(false);
		}
	}

	public void Revive()
	{
		// Must unpause before the check below, because Finish returns early while paused. If the
		// last seeds went during the fail, revive turns straight into a win.
		isPaused = false;
		Hen.Instance.Run();
		
		if (currentLevel.GetType().Name != "Watermelon")
		{
			CameraBehavior.Instance.Down();
		}
		
		if (currentLevel.SeedsLeft() <= 0)
		{
			Finish(false);
		}
	}

	public void ShowFinalScreen(bool isFailed)
	{
		if (isFailed)
		{
			// The screen swap waits for the fade, while the analytics event is sent immediately.
			FadeOutIn(() => ShowFailScreen());
			GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Fail, "Default", currentLevelNumber.ToString("D4"));
		}
		else
		{
			FadeOutIn(() => ShowWinScreen());
			GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "Default", currentLevelNumber.ToString("D4"));
		}
	}

	private void ShowWinScreen()
	{
		// Destroy takes effect at the end of the frame, so currentLevel's star times are still
		// readable further down in this method.
		if (currentLevel.GetInsect() != null)
		{
			Destroy(currentLevel.GetInsect().gameObject);
		}
		
		if (currentLevel && currentLevel.gameObject)
		{
			Destroy(currentLevel.gameObject);
		}

		hud.gameObject.SetActive(false);
		// Zero stars before this win means the level is passed for the first time, which triggers
		// the achievement.
		int oldStars = stars[currentLevelNumber];
		if (oldStars == 0)
		{
			OnlineManager.GetInstance().LevelPassedAchievement(GetLevelNumber());
		}
		
		// With thresholds of 20 and 40, a timer of 25 gives 2 stars and a timer of 15 gives 3.
		int currentStars = 1;

		if (timer <= currentLevel.GetTimeFor2Stars())
		{
			currentStars = 2;
		}

		if (timer <= currentLevel.GetTimeFor3Stars())
		{
			currentStars = 3;
		}
        
		// SaveStars only raises the stored value. The final screen gets the old count and the
		// stored best, which can differ from this run.
		SaveStars(currentStars);
		// UnlockLevel ignores numbers not above the current unlock, so replaying an older level
		// unlocks nothing.
		UnlockLevel(GetLevelNumber() + 1);
		
		finalScreen.gameObject.SetActive(true);
		finalScreen.Init(false, oldStars, stars[currentLevelNumber]);
		
		AdsManager.GetInstance().ShowInterstitial();
	}

	private void ShowFailScreen()
	{
		if (currentLevel.GetInsect() != null)
		{
			Destroy(currentLevel.GetInsect().gameObject);
		}
		Destroy(currentLevel.gameObject);
		
		hud.gameObject.SetActive(false);
		finalScreen.gameObject.SetActive(true);
		finalScreen.Init(true, stars[currentLevelNumber], stars[currentLevelNumber]);
		
		AdsManager.GetInstance().ShowInterstitial();
	}
	
	public void Restart(RestartType restartType)
	{
		currentRestartType = restartType;
		// Fades out without fading back in, then hands the stored restart type to MainManager.
		FadeOut(() => Restart());
	}

	private void Restart()
	{
		MainManager.GetInstance().Restart(currentRestartType);
	}

	public bool IsPaused()
	{
		return isPaused;
	}
	
	public int GetLevelNumber()
	{
		return currentLevelNumber;
	}

	public int GetLastLevelUnlocked()
	{
		return lastLevelUnlocked;
	}
	
	public void SetLevelNumber(int n)
	{
		currentLevelNumber = n;
		// Saved immediately, so the next Start resumes this level.
		PlayerPrefs.SetInt("currentLevelNumber", currentLevelNumber);
		PlayerPrefs.Save();
		MusicManager.GetInstance().LevelStarted();
	}

	public void UnlockLevel(int n)
	{
		// Only moves forward; it saves and syncs online just when the value grows.
		if (lastLevelUnlocked < n)
		{
			lastLevelUnlocked = n;
			PlayerPrefs.SetInt("lastLevelUnlocked", lastLevelUnlocked);
			PlayerPrefs.Save();
			
			OnlineManager.GetInstance().SaveToGP();
		}
	}

	public void SaveStars(int s)
	{
		// Rewrites only on a better result. All 220 entries are joined as single digits, e.g.
		// [3,2,0,...] becomes "320...", matching the one-character parse in Start; the total of
		// all stars is then reported.
		if (s > stars[currentLevelNumber])
		{
			stars[currentLevelNumber] = s;
			
			string starsString = string.Empty;

			for (int i = 0; i < levelsCount; i++)
			{
				starsString += stars[i].ToString();
			}
			PlayerPrefs.SetString("stars", starsString);
			PlayerPrefs.Save();

			int globalStars = 0;
			for (int i = 0; i < levelsCount; i++)
			{
				globalStars += stars[i];
			}
			
			OnlineManager.GetInstance().ReportStars(globalStars);
		}
	}

	public void Pause()
	{
		// Also hides the money bar; UnPause shows it again.
		isPaused = true;
		moneyBar.gameObject.SetActive(false);		
	}
	
	public void UnPause()
	{
		isPaused = false;
		moneyBar.gameObject.SetActive(true);
	}

	private IEnumerator LaunchUFOCoroutine()
	{
		ufoStartSound.Play();
		// Fills 300 copies of the hen's current pose, so the trail lookups below find data from
		// the first frame.
		memories.Clear();
		angleMemories.Clear();
		for (int i = 0; i < 300; i++)
		{
			Vector3 localPosition = currentLevel.GetCenterOfTheWorld().worldToLocalMatrix.MultiplyPoint(Hen.Instance.transform.position);
			memories.Add(new Vector3(localPosition.x, localPosition.y, Time.time));
			angleMemories.Add(Hen.Instance.transform.rotation.eulerAngles.z - currentLevel.GetCenterOfTheWorld().rotation.eulerAngles.z);
		}
		
		isUFOInTheSky = true;
		
		ufoIdleSound.Play();
		UFO.AnimationState.SetAnimation(0, "start", false);
		UFO.AnimationState.AddAnimation(0, "fly", true, 0);
		
		space.gameObject.transform.position = currentLevel.GetStartPosition();
		space.AnimationState.SetAnimation(0, "appear", false);
		space.AnimationState.AddAnimation(0, "idle", true, 0);

		UFO.transform.parent = currentLevel.GetCenterOfTheWorld();
		
		CameraBehavior.Instance.Push(UFO.transform.eulerAngles.z - 90f);
		yield return new WaitForSeconds(1f);
		
		// Fires five shots. The UFO follows the hen's recorded path delay seconds behind, and
		// delay grows after each shot: 1, 1.5, 2, 2.5, then 3 s.
		float delay = 1f;
		for (int i = 0; i < 5; i++)
		{
			Seed targetSeed = null;
			while (targetSeed == null)
			{
				yield return null;
				
				// Scans from newest to oldest for the first sample older than the target time,
				// then lerps towards the next newer sample. With samples at 10.00 and 10.02 and a
				// target of 10.01, t = 0.5.
				for (int j = 1; j < memories.Count; j++)
				{
					if (memories[j].z < Time.time - delay)
					{
						float t = (Time.time - delay - memories[j].z) / (memories[j - 1].z - memories[j].z);

						Vector3 position1 = currentLevel.GetCenterOfTheWorld().localToWorldMatrix.MultiplyPoint(memories[j]);
						Vector3 position2 = currentLevel.GetCenterOfTheWorld().localToWorldMatrix.MultiplyPoint(memories[j - 1]);
						UFO.transform.position =
							new Vector3(Mathf.Lerp(position1.x, position2.x, t), Mathf.Lerp(position1.y, position2.y, t), 0f);
						
						UFO.transform.rotation = Quaternion.Euler(0f, 0f, 
							Mathf.Lerp(
							angleMemories[j] + currentLevel.GetCenterOfTheWorld().rotation.eulerAngles.z, 
							angleMemories[j - 1] + currentLevel.GetCenterOfTheWorld().rotation.eulerAngles.z, 
							t) + 90f);
						break;
					}
				}

				// Target is an untouched, accessible, open Good or Respawn seed within 0.5 of the
				// UFO. The loop waits frame by frame until one is found.
				foreach (Seed seed in currentLevel.GetAllSeeds())
				{
					if (seed.seedType != Seed.SeedType.Good && seed.seedType != Seed.SeedType.Respawn)
					{
						continue;
					}
					
					if (seed.seedState != Seed.SeedState.Untouched ||
					    !currentLevel.IsSeedAccesible(seed) ||
					    !seed.IsOpened())
					{
						continue;
					}
					
					float fDistance = seed.HowIsPointIn(UFO.transform.position);
					if (fDistance < 0.5f)
					{
						targetSeed = seed;
						break;
					}
				}
			}

			UFO.AnimationState.SetAnimation(0, "fire", false);
			UFO.AnimationState.AddAnimation(0, "fly", true, 0);
			// The hit lands 0.15 s into the fire animation, and 0.35 s passes before the next
			// shot.
			yield return new WaitForSeconds(0.15f);
			
			currentLevel.ShrinkFruit(targetSeed);
			targetSeed.WasShoot();
			ufoAttackSound.Play();
			currentLevel.GoodSeedEaten();
            
			// A UFO shot that removes the last seed wins the level.
			if (currentLevel.SeedsLeft() <= 0)
			{
				Finish(false);
			}
			yield return new WaitForSeconds(0.35f);
			delay += 0.5f;
		}

		FinishUFO();
	}

	public void UpdateSoundSettings()
	{
		// Missing keys default to on. Volumes switch between 0 dB and -80 dB on the mixer's
		// exposed parameters.
		bool isShotsOn = PlayerPrefs.HasKey("shotsOn") ? PlayerPrefs.GetInt("shotsOn") == 1 : true;
		bool isMusicOn = PlayerPrefs.HasKey("musicOn") ? PlayerPrefs.GetInt("musicOn") == 1 : true;

		mixer.SetFloat("ShotsVolume", isShotsOn ? 0f : -80f);
		mixer.SetFloat("MusicVolume", isMusicOn ? 0f : -80f);
	}
	
	public void SetMoneyColor(Color textColor)
	{
		moneyBar.SetTextColor(textColor);
	}

	public void FadeOutIn(System.Action action)
	{
		fade.gameObject.SetActive(true);
		StartCoroutine(FadeOutCoroutine(action, true));
	}
	
	public void FadeOut(System.Action action)
	{
		fade.gameObject.SetActive(true);
		StartCoroutine(FadeOutCoroutine(action, false));
	}
	
	private void FadeIn()
	{
		fade.gameObject.SetActive(true);
		StartCoroutine(FadeInCoroutine());
	}

	private IEnumerator FadeOutCoroutine(System.Action action, bool fadeIn)
	{
		// Alpha rises from 0 to 1 over 0.25 s in scaled time. The action runs while the screen is
		// covered, then a fade back in follows only when fadeIn is set.
		float timer = 0f;
		float duration = 0.25f;

		while (timer < duration)
		{
			timer += Time.deltaTime;
			if (timer > duration)
			{
				timer = duration;
			}

			fade.color = new Color(fade.color.r, fade.color.g, fade.color.b, timer / duration);
			yield return null;
		}
		
		action();

		if (fadeIn)
		{
			StartCoroutine(FadeInCoroutine());
		}
	}

	private IEnumerator FadeInCoroutine()
	{
		float timer = 0f;
		float duration = 0.25f;

		while (timer < duration)
		{
			timer += Time.deltaTime;
			if (timer > duration)
			{
				timer = duration;
			}
			
			fade.color = new Color(fade.color.r, fade.color.g, fade.color.b, 1f - timer / duration);
			yield return null;
		}
		
		// The fade image is hidden once transparent, so it stops covering the screen.
		fade.gameObject.SetActive(false);
	}

	public bool IsWormGold()
	{
		return isWormGold;
	}

	public void RefreshWorm()
	{
		// The integer Random.Range excludes the upper bound, giving 0..9, so the worm is gold one
		// time in ten.
		isWormGold = Random.Range(0, 10) == 7;
	}

	public void PlayCoughSound()
	{
		coughSounds[Random.Range(0, coughSounds.Count)].Play();
	}

	public int GetStarsOnLevel(int l)
	{
		return stars[l];
	}

	public Level.FruitType GetLevelFruitType(int l)
	{
		return levels[l].GetFruitType();
	}

	public bool DoesLevelHasFog(int l)
	{
		return levels[l].HasFog();
	}

	public void ShowGamePassedScreen()
	{
		FadeOutIn(() => GamePassedAction());
	}

	private void GamePassedAction()
	{
		finalScreen.gameObject.SetActive(false);
		gamePassedScreen.gameObject.SetActive(true);
	}

	public void SharePhoto()
	{
		photoLab.gameObject.SetActive(true);
		// The share text uses the zero-based level number as stored.
		photoLab.SharePhotoLevels(currentLevelNumber, stars[currentLevelNumber],"Hey! I passed level " + currentLevelNumber + " in Pigeon Pop!");
	}
	
	public enum TutorialType
	{
		TT_None,
		TT_GoodAndBad,
		TT_Bomb,
		TT_Worm,
	}
}
