/*
 * Runs the menus and level flow of the bike game through one static instance. Button handlers swap
 * NGUI panels, play position tweens and start coroutines that load a level scene asynchronously
 * and then reset the shared BikeController score and coins. OnGameComplete may show an ad or a
 * purchase promo before the complete panel counts the score up into stars and cash. OnGameOver
 * offers a reward video, a paid continue or a restart. Progress, the sound setting, owned bikes
 * and the selected bike are kept in PlayerPrefs, and isGameStart marks when play is live.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using SampleClassLibrary;

public class UIManager : MonoBehaviour {
	
	/// <summary>
	/// Static, so other scripts read it; true only between the end of a level load or respawn and
	/// the next game over, completion or return to the menu.
	/// </summary>
	public static bool isGameStart;


	/// <summary>
	/// Reassigned in every Awake, so it points at the manager of the most recently loaded scene.
	/// </summary>
	public static UIManager instance = null;

    public UIScrollView   levelScrollView;

    public UIPanel homePanel;
	public UIPanel levelPanel;
	public UIPanel mainPanel;
	public UIPanel loadingpanel;
	public UIPanel inGamePlayPanel;
	public UIPanel pausePanel;
	public UIPanel levelCompletePanel;
	public UIPanel gameOverPanel;
    public UIPanel gameOverRewardPanel;
	public UIPanel fadepanel;
	public UIPanel bikeSelectionPanel;
	public UIPanel instructionPanel;
    public UIPanel storePanel;
    public UIPanel iapPromoPanel;

	public GameObject setting;
	public GameObject home;
	public UISprite checkmarkON;
	public UISprite checkmarkOFF;

	/// <summary>
	/// The level arrays below are indexed by level number minus one, so level 1 reads slot 0.
	/// </summary>
	public GameObject[] Levels;
	/// <summary>
	/// Lowest score for the first star on each level; the second and third stars need 500 and 1000
	/// more.
	/// </summary>
	public int[] minScore;
	public int[] coinsPerLevel;
	
	/// <summary>
	/// Bike models lined up 1000 units apart in x; bikeCounter indexes this list and bikePrices
	/// together.
	/// </summary>
	public List<Transform> Bikes;			
	public List<int> bikePrices;

	public UILabel flipLabel;
	public UILabel levelDisplay;
	public UILabel collectedCoins;
	public UILabel scoreDisplay;

	public Transform coinImage;
	public GameObject levelScreen1;
	public GameObject levelScreen2;
	public GameObject levelScreen3;
	public GameObject[] levelHints;


	public UISlider loadingSlider;

	public Transform leftArrow;
	public Transform rightArrow;

	public GameObject watchVideoButton;
	public GameObject continueButton;
	public GameObject unlimitTryButton;

	public UILabel hintLabel;

	public Transform bikeLeftArrow;
	public Transform bikeRightArrow;
	TweenPosition homePanelPosition;
	TweenPosition levelPanelPosition;

	public Transform play;
	TweenPosition playPosition;

	public Transform settings;
	TweenPosition settingsPosition;

	public Transform upgrades;
	TweenPosition upgradesPosition;

    public Transform stores;
    TweenPosition storePosition;

	public GameObject NextlevelButton;
    public GameObject storeButton;
    public GameObject shareButton;

	int reachedLevelNumber;             //maximum Level Reached that will unlock from next level.

	/// <summary>
	/// Has the form "Level" followed by the number, which OnLevelSelect and OnNextLevel parse from
	/// index 5.
	/// </summary>
	public static string currentLevelName;
	public static int currentLevel = 0;

    DataStore ds;
    string data;

    bool canContinueByEscape;
	
	/// <summary>
	/// Gate for the bike arrows: false while a slide is running, so a second press cannot start
	/// another one.
	/// </summary>
	public static bool isLeftOrRight;
	private static int launchCount;

	/// <summary>
	/// Index of the bike on show, kept in 0..Bikes.Count-1 because Update hides the arrow at each
	/// end.
	/// </summary>
	public int bikeCounter = 0;
	public bool isRepositionedBike;
	public Vector3 newBikePos;

    public GameCenter gameCenter = null;
    public AdmobController admobController = null;
    public StartappEngine startappEngine = null;
    public AdEngine adEngineControl = null;
    /// <summary>
    /// Set just before an interstitial is shown on completion, so the next reward callback is
    /// swallowed once instead of respawning the bike.
    /// </summary>
    public bool gameOverReward = false;

    public UISlider Temp;
    int count;

	//****************************************************************************************

	void OnApplicationPause(bool pauseStatus) 
	{
		if(!pauseStatus)
		{
			
		}
	}

	void Awake() 
	{
        if (Application.internetReachability != NetworkReachability.NotReachable && Application.platform != RuntimePlatform.OSXEditor && adEngineControl)
        {
            adEngineControl.CacheInterstial();
            adEngineControl.CacheRewardAd();
        }

        // Caps rendering at 40 frames per second for the whole app.
        Application.targetFrameRate = 40;
		instance = this;

		// The stored value is the last completed level, so the reachable level is one above it;
		// with nothing stored the player starts at level 1.
		if(PlayerPrefs.HasKey("LevelCompleted")) 
		{
			reachedLevelNumber = PlayerPrefs.GetInt("LevelCompleted")+1;
		}
		else 
		{
			reachedLevelNumber = 1;
		}

		DataManager.OnStart (reachedLevelNumber);
		isGameStart = false;

        if (gameCenter == null)
        {
            gameCenter = FindObjectOfType<GameCenter>();
        }

        if (admobController == null)
        {
            admobController = FindObjectOfType<AdmobController>();
        }

        if (adEngineControl == null)
        {
            adEngineControl = FindObjectOfType<AdEngine>();
            AdEngine.onCompleteReward += onRewardAdCallBack;
        }
    }

    // The event is static and outlives this scene, so the handler leaves with this object.
    void OnDestroy()
    {
        AdEngine.onCompleteReward -= onRewardAdCallBack;
    }

	void Start()
	{
        
		if(Application.internetReachability != NetworkReachability.NotReachable && Application.platform != RuntimePlatform.OSXEditor) 
		{
			// launchCount is static, so it counts across scene loads. The event goes out on every
			// second online Start.
			launchCount++;
			
			if(launchCount == 2)
			{
				launchCount = 0;
				Umeng.Analytics.Event("game_launch");
			}
		}

        // These tweens must be cached before OnPlay, OnBack or the Escape check in Update use
        // them.
        homePanelPosition = homePanel.GetComponent<TweenPosition>();
		levelPanelPosition = levelPanel.GetComponent<TweenPosition>();
		playPosition = play.GetComponent<TweenPosition>();
		settingsPosition = settings.GetComponent<TweenPosition>();
		upgradesPosition = upgrades.GetComponent<TweenPosition>();
        storePosition = stores.GetComponent<TweenPosition>();

		leftArrow.gameObject.SetActive(false);

		// Sound defaults to on the first time; OnSoundOnOff overwrites the value later.
		if(!PlayerPrefs.HasKey("SOUND")) 
		{
			PlayerPrefs.SetString("SOUND","ON");
		}    

		isLeftOrRight = true;

        StoreControl sctr = FindObjectOfType<StoreControl>();
        if (sctr != null)
        {
            // The store calls back here after a purchase, so buying from the promo also closes it.
            sctr.setCompleteCallback(OnPurchaseComplete);
        }
	}

    private void OnPurchaseComplete()
    {
        // Alpha 1 is how OnGameComplete shows the promo, so this acts only while the promo is up.
        if (iapPromoPanel.alpha == 1)
        {
            OnPromoBack();
        }
    }

    // Update is called once per frame
    void Update () {
	
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape quits the start scene only from the menu, not while it closes the level
			// selection or the settings.
			bool onMenu = !setting.gameObject.activeSelf && (!levelPanel.gameObject.activeSelf || levelPanelPosition.tweenFactor == 0);
			// These checks are separate ifs, not else-ifs, so one Escape press can run several of
			// them in order.
			if(inGamePlayPanel.gameObject.activeSelf) 
			{
				canContinueByEscape = false;
				OnPause();
				StartCoroutine("EnableContinueByEscape");
			}

			if(levelPanel.alpha == 1)
			{
				OnBack();
			}
			if(pausePanel.gameObject.activeSelf && canContinueByEscape) 
			{
				OnContinue();
				canContinueByEscape = false;
			}

			if(setting.gameObject.activeSelf) 
			{
				OnSettingBack();
			}

			// Build index 0 is the start scene; onMenu was taken before the handlers above ran, so
			// a press that only closes a panel does not also quit.
			if(Application.loadedLevel < 1 && onMenu) 
			{
				Application.Quit();
			}

		}


		scoreDisplay.text = BikeController.score.ToString();

		// Each arrow moves the scroll target by 1000, so the pages sit at 0, -1000 and -2000; for
		// example at -1000 both arrows show, and at -2000 only the left one does.
		if(SpringPanel.instance.target.x > -1f) 
		{
			leftArrow.gameObject.SetActive (false);
			rightArrow.gameObject.SetActive (true);
		}
		else if(SpringPanel.instance.target.x < -1900f) 
		{
			leftArrow.gameObject.SetActive (true);
			rightArrow.gameObject.SetActive (false);
		}
		else 
		{
			leftArrow.gameObject.SetActive (true);
			rightArrow.gameObject.SetActive (true);
		}	
		
		if(bikeCounter == Bikes.Count-1) 
		{
			bikeRightArrow.gameObject.SetActive (false);
		}
		else 
		{
			bikeRightArrow.gameObject.SetActive (true);
		}
		
		if(bikeCounter == 0) 
		{
			bikeLeftArrow.gameObject.SetActive (false);
		}
		else 
		{
			bikeLeftArrow.gameObject.SetActive (true);
		}
	}

    public void OnupGrade()
    {
        homePanel.gameObject.SetActive(false);
        bikeSelectionPanel.gameObject.SetActive(true);
        // Refreshes the buy or select button for whichever bike bikeCounter points at when the
        // panel opens.
        UpdateBikeButton();
		Umeng.Analytics.Event ("enter_select_bike");
    }

    public void OnStore()
    {
        homePanel.gameObject.SetActive(false);
        storePanel.gameObject.SetActive(true);
		Umeng.Analytics.Event ("open_store");
    }

    public void OnStoreBack()
    {
        homePanel.gameObject.SetActive(true);
        mainPanel.gameObject.SetActive(true);
        storePanel.gameObject.SetActive(false);
    }

	IEnumerator EnableContinueByEscape() 
	{
		// WaitForSeconds runs on scaled time, and OnPause has just set timeScale to 0.000001, so
		// this is about 1 second of real time. Until then canContinueByEscape stays false, so the
		// Escape press that paused cannot also reach OnContinue further down in the same Update.
		yield return new WaitForSeconds(0.000001f);
		canContinueByEscape = true;
	}

	public void OnLevelSelect()
	{
		// The level loads only when the pressed button's second child is inactive.
		if(!UIButton.current.transform.GetChild(1).gameObject.activeSelf) 
		{
			currentLevelName = UIButton.current.name;
			// Skips the five characters before the number, so "Level12" gives 12.
			currentLevel = int.Parse(currentLevelName.Substring(5));


			loadingpanel.gameObject.SetActive(true);
			StartCoroutine("LoadLevel");
			// Panels go invisible during the load; LoadLevel sets them back to 1 once it has
			// hidden them.
			levelPanel.alpha = 0f;
			homePanel.alpha = 0f;
		}
	}


	IEnumerator LoadLevel() 
	{
		levelDisplay.text = "Level " + currentLevel;

		// The progress bar below does not read this operation; random steps fill it to 1, about
		// every two seconds on average, whatever the load is doing.
		Application.LoadLevelAsync(currentLevelName);
		while(loadingSlider.value != 1)
		{
			loadingSlider.value += Time.deltaTime * Random.Range(0f,0.5f);
			yield return 0;

		}

		yield return new WaitForSeconds(0.5f);
		levelPanel.gameObject.SetActive(false);
		homePanel.gameObject.SetActive(false);
		loadingpanel.gameObject.SetActive(false);
		mainPanel.gameObject.SetActive(false);
		BikeController.coinsCollected = 0;
		BikeController.score = 0;

		levelPanel.alpha = 1f;
		homePanel.alpha = 1f;
		inGamePlayPanel.gameObject.SetActive(true);
		isGameStart = true;


		SoundManger.instance.EngineSound();
		BikeController.score = 0;
		BikeController.coinsCollected = 0;
		// Shows the coin counter as 0 out of the level's total, for example "0/25" if
		// coinsPerLevel holds 25 for this level.
		collectedCoins.text = 0 + "/" + coinsPerLevel[currentLevel-1];

        if (admobController)
        {
			admobController.RequestInterstitial();
        }
      

		// The instruction panel appears only on the first level load ever, since the key is
		// written straight after.
		if(!PlayerPrefs.HasKey("isForFirstTime")) 
		{
			instructionPanel.gameObject.SetActive(true);
			PlayerPrefs.SetInt("isForFirstTime",1);
		}


		if(Application.internetReachability != NetworkReachability.NotReachable && Application.platform != RuntimePlatform.OSXEditor) 
		{
            if (adEngineControl)
			{
                adEngineControl.CacheInterstial();
                adEngineControl.CacheRewardAd();
			}

			EveryplayEngine.sInstance.StartRecord();
			LevelCompleteCheck = false;
		}

		// A review is asked for when the stored count is a positive multiple of 5; for example a
		// stored 10 asks and saves 11. After 1000 the count goes back to 0.
		int enterCount = PlayerPrefs.GetInt("enter_game",0);
		if(enterCount%5 == 0 && enterCount>0)
		{
			NativeReviewRequest.RequestReview();
		}


		enterCount++;
		if(enterCount>1000)
		{
			enterCount = 0;
		}
		PlayerPrefs.SetInt("enter_game",enterCount);
	}

	public void OnHelp()
	{
		homePanel.gameObject.SetActive(false);
		instructionPanel.gameObject.SetActive (true);
		instructionPanel.transform.GetChild (1).gameObject.SetActive (true);
        // The interstitial waits until three minutes of real time since startup and is skipped
        // when ads are switched off.
        if (adEngineControl && !StoreControl.isNodAd() && Time.realtimeSinceStartup > 3 * 60)
        {
            adEngineControl.ShowChartboostInter();
        }

        if (admobController && !StoreControl.isNodAd())
        {
            admobController.RequestBanner();
        }
	}
	
	public void OnHelpback()
	{
		instructionPanel.transform.GetChild (1).gameObject.SetActive (false);
		homePanel.gameObject.SetActive(true);
		instructionPanel.gameObject.SetActive (false);

        if (admobController)
            admobController.HideBanner();
	}

    /// <summary>
    /// Hides the promo and shows the level-complete panel that OnGameComplete held back.
    /// </summary>
    public void OnPromoBack()
    {
        iapPromoPanel.alpha = 0;
        showCompletePanel();
    }

	public void OnMoreGames()
	{
	}

	public void OnFbPage()
	{
		Application.OpenURL("http://m.facebook.com/examplegamesapp/");
		Umeng.Analytics.Event("FbPage");
	}
	
	public void OnGameCenter() 
	{
        if (gameCenter)
        {
            gameCenter.ShowLeaderboard();
        }
	}
	
	public void OnEveryPlay() 
	{
		Debug.Log ("OnEveryPlay");
		// Both this and the share handler wait one second before acting, through Invoke on a named
		// method.
		Invoke ("showEveryPlayDelay",1.0f);
	}

	public void showEveryPlayDelay()
	{
		if (Everyplay.IsSupported()) {
			Everyplay.Show();
		}else {
			Debug.Log ("Everyplay not supported");
		}
		Umeng.Analytics.Event("click_everyplay");
	}

	public void OnShareRecord() 
	{
		Invoke ("shareRecordDelay",1.0f);
	}

	public void shareRecordDelay()
	{
		EveryplayEngine.sInstance.ShareRecord ();
		Umeng.Analytics.Event("share_record");
	}

	public void OnReview()
	{
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.examplegames.bikerace.hd");
		Umeng.Analytics.Event("review");
	}
	
	public void OnNextLevel() 
	{
		BikeController.score = 0;
		BikeController.coinsCollected = 0;
		ResetStars();
		loadingSlider.value = 0;
		mainPanel.gameObject.SetActive(true);
		loadingpanel.gameObject.SetActive(true);
		levelCompletePanel.alpha = 0;

        // Reads the number back from the current name and builds the next one, so "Level4" becomes
        // "Level5" before LoadLevel runs.
        currentLevel = int.Parse(currentLevelName.Substring(5));
        currentLevel++;
        currentLevelName = "Level" + currentLevel;
	

		StartCoroutine("LoadLevel");

	}
	
	/// <summary>
	/// Reverses what OnPlay does: the panels slide back, then the four menu buttons return one
	/// after another at 0.8, 1.0, 1.2 and 1.4 seconds.
	/// </summary>
	public void OnBack()
	{
		homePanelPosition.PlayReverse();
		levelPanelPosition.PlayReverse();

		playPosition.delay = 0.8f;
		settingsPosition.delay = 1f;
		upgradesPosition.delay = 1.2f;
        storePosition.delay = 1.4f;

        playPosition.Play ();
		settingsPosition.Play ();
		upgradesPosition.Play ();
        storePosition.Play();
	}
	
	public void OnRepos() 
	{
		 // Play stops at once; WaitToRegenerateBike turns it back on after the new bike has
		 // settled.
		 isGameStart = false;
		BikeController.instance.characterRagdoll.SetActive(false);

		// Each panel is hidden or shown only if it is assigned, so a scene that lacks one still
		// respawns the bike.
		if ((gameOverPanel != null) && (gameOverPanel.gameObject != null))
        {
            gameOverPanel.gameObject.SetActive(false);
            Debug.Log("hide game over");
        }
        if ((gameOverRewardPanel != null) && (gameOverRewardPanel.gameObject != null))
        {
            gameOverRewardPanel.gameObject.SetActive(false);
            Debug.Log("hide game over reward");
        }
        if ((inGamePlayPanel != null) && (inGamePlayPanel.gameObject != null))
        {
            inGamePlayPanel.gameObject.SetActive(true);
        }
        GameManager.instance.GenrateNewBike();
        Debug.Log("GameManager checked");
        SoundManger.instance.EngineSound();
		StartCoroutine (WaitToRegenerateBike ());
	}

	IEnumerator WaitToRegenerateBike()
	{
		// Counts scaled time, so 0.7 seconds of game time pass before isGameStart goes back to
		// true.
		float i = 0.0f;
		while(i < 0.7f)
		{
			i += Time.deltaTime;
			yield return 0;
		}
		isGameStart = true;
	}
	
	public void OnLoadFreeMode() 
	{
		loadingpanel.gameObject.SetActive(true);
		StartCoroutine("LoadFreeMode");
		levelPanel.alpha = 0f;
		homePanel.alpha = 0f;
		Umeng.Analytics.Event("freemode");
	}
	
	IEnumerator LoadFreeMode() 
	{
		levelDisplay.text = "Free Mode";
		AsyncOperation async = Application.LoadLevelAsync("FreeMode");
		
		// Stops as soon as either the bar reaches 1 or the scene load reports done.
		while(loadingSlider.value != 1  && !async.isDone)
		{
			loadingSlider.value += Time.deltaTime * Random.Range(0f,0.5f);
			yield return 0;
			
		}
		
		homePanel.gameObject.SetActive(false);
		loadingpanel.gameObject.SetActive(false);
		mainPanel.gameObject.SetActive(false);	
	}
	
	public void OnReset() 
	{
		// Reloads the first scene in the build, wiping this scene's state.
		Application.LoadLevel(0);
	}
	
	public void OnSettingBack() 
	{
		home.gameObject.SetActive(true);
		setting.gameObject.SetActive(false);
	}
	
	public void OnSetting()
	{
		// When the rating prompt has just been shown, this click only clears that flag and does
		// nothing else.
		if(RateEngine.sRateShowed) 
		{
			Debug.Log ("sRateShowed");
			RateEngine.sRateShowed = false;
			return;
		}

		Debug.Log ("OnSetting");
		home.gameObject.SetActive(false);
		setting.gameObject.SetActive(true);

		Umeng.Analytics.Event("enter_setting");
	}

	
	public void OnPlay() 
	{
		levelPanel.gameObject.SetActive(true);

		// All four buttons leave together after 0.8 s, while OnBack staggers their return.
		playPosition.delay = 0.8f;
		settingsPosition.delay = 0.8f;
		upgradesPosition.delay = 0.8f;
        storePosition.delay = 0.8f;

        playPosition.PlayReverse ();
		settingsPosition.PlayReverse ();
		upgradesPosition.PlayReverse();
        storePosition.PlayReverse();

        homePanelPosition.Play();
		levelPanelPosition.Play();

		if(admobController)
			admobController.HideBanner();
	}
	
	IEnumerator ScreenChange() 
	{
		// Cross-fades at half a unit per second, so the home panel takes about two seconds to fade
		// out.
		while(homePanel.alpha > 0) 
		{
			homePanel.alpha -= Time.deltaTime * 0.5f;
			levelPanel.alpha +=Time.deltaTime * 0.5f;
			yield return 0;
		}
	}

	public void OnLeftArrow()
	{
		rightArrow.gameObject.SetActive (true);
		levelScrollView.GetComponent<SpringPanel>().enabled = true;
		// Raising the target scrolls one page back toward 0; the left arrow hides once the target
		// passes -1.
		SpringPanel.instance.target.x += 1000;
		if(SpringPanel.instance.target.x > -1f) 
		{
			leftArrow.gameObject.SetActive (false);
		}
	}
	
	public void OnRightArrow()
	{
		leftArrow.gameObject.SetActive (true);
		levelScrollView.GetComponent<SpringPanel>().enabled = true;
		// Lowering the target scrolls one page forward; the right arrow hides once the target
		// passes -1900.
		SpringPanel.instance.target.x -= 1000;
		if(SpringPanel.instance.target.x < -1900f) 
		{
			rightArrow.gameObject.SetActive (false);
		}
	}
	
	public void OnPause()
	{
		// Time scale is made tiny rather than 0, so scaled timers still advance, very slowly.
		Time.timeScale = 0.000001f;
		pausePanel.gameObject.SetActive(true);
		inGamePlayPanel.gameObject.SetActive(false);

		// Pausing and continuing also pause and resume the gameplay recording.
		EveryplayEngine.sInstance.PauseRecord ();
	}
	
	public void OnContinue()
	{
		Time.timeScale = 1;
		pausePanel.gameObject.SetActive(false); 
		inGamePlayPanel.gameObject.SetActive(true);

		EveryplayEngine.sInstance.ResumeRecord ();
	}

	public void OnReplay()
	{
		BikeController.score = 0;
		BikeController.coinsCollected = 0;
		ResetStars();

		gameOverPanel.gameObject.SetActive(false);
		gameOverRewardPanel.gameObject.SetActive(false);
		pausePanel.gameObject.SetActive(false);
		loadingSlider.value = 0;
		// Replay can start from the pause panel, so normal time has to come back before the fade
		// and reload.
		Time.timeScale = 1;

		fadepanel.gameObject.SetActive (true);
		StartCoroutine (FadeInOut());
	}

	IEnumerator FadeInOut() 
	{
		// Alpha rises by the frame time, so the fade to opaque takes about one second of real play
		// time.
		while (fadepanel.alpha != 1) 
		{
			fadepanel.alpha += Time.deltaTime;
			yield return 0;
		}

		AsyncOperation async = Application.LoadLevelAsync(currentLevelName);

		// The fade-out waits until the scene load has finished, so the new level is ready when it
		// becomes visible.
		yield return async;

		while (fadepanel.alpha != 0) 
		{
			fadepanel.alpha -= Time.deltaTime;
			yield return 0;
		}

		yield return new WaitForSeconds(0.5f);
		levelPanel.gameObject.SetActive(false);
		homePanel.gameObject.SetActive(false);
		loadingpanel.gameObject.SetActive(false);
		mainPanel.gameObject.SetActive(false);

		levelPanel.alpha = 1f;
		homePanel.alpha = 1f;
		inGamePlayPanel.gameObject.SetActive(true);
		isGameStart = true;
		
		
		SoundManger.instance.EngineSound();


		if(Application.internetReachability != NetworkReachability.NotReachable && Application.platform != RuntimePlatform.OSXEditor) 
		{
            if (adEngineControl)
			{
                adEngineControl.CacheInterstial();
                adEngineControl.CacheRewardAd();
			}
			EveryplayEngine.sInstance.StartRecord();
			LevelCompleteCheck = false;
		}
	}

	public void OnWatchVideo()
	{
        if (adEngineControl)
        {
            // When no reward ad can be shown, the player falls straight through to the plain
            // game-over panel.
            if (adEngineControl.ShowRewardAd())
            {
                Umeng.Analytics.Event("start_watch_video");
                gameOverRewardPanel.gameObject.SetActive(false);
            }
            else
            {
                Debug.Log("WatchVideo Failed");
                OnClickRewardNo();
            }
        }
		
		// Logged on every press, even when no ad engine is present.
		Umeng.Analytics.Event("watch_video");
	}

    public void OnPurchaseContinue()
	{
        Umeng.Analytics.Event("purchase_continue");
        // Adds a negative amount; ShowGameOverPanel offers this continue only when the player
        // holds at least 300 cash.
        CashManager.staticInstance.AddCash(-300);
        OnRepos();
    }

    public void OnUnlimitContinue() 
	{
        OnRepos();
	}

	public void OnMenu()
	{
		Time.timeScale = 1;
		ResetStars();
		Application.LoadLevel("StartScene");
	}

	bool LevelCompleteCheck;

    /// <summary>
    /// Logic when player completed the game
    /// </summary>
    public void OnGameComplete()
    {        
        bool promoFlag = false;
        Debug.Log("OnGameComplete");
        Umeng.Analytics.Event("game_complete");

        // Gives a value from 0 to 3: 0 shows the ad engine's interstitial, 1 or 2 show the AdMob
        // one, and 3 shows the purchase promo. When ads are off, every branch ends at the complete
        // panel.
        int r = Random.Range(0, 4);
        if (r == 0) // 25%
        {
            if (adEngineControl && !StoreControl.isNodAd())
            {
                // Set before the ad is shown, so onRewardAdCallBack treats the next callback as
                // this interstitial and ignores it.
                gameOverReward = true;
                adEngineControl.ShowInterstial();
            }
        }
        else if (r == 1 || r == 2) // 50%
        {
            if (admobController && !StoreControl.isNodAd())
            {
                admobController.ShowInterstitial();
            }
            else
            {
                Debug.Log("admob controller is null");
            }
        }
        else if(!StoreControl.isNodAd()) // 25%
        {
            promoFlag = true;
        }

        if(promoFlag) 
        {
            // The promo keeps the complete panel hidden until OnPromoBack or a finished purchase
            // calls showCompletePanel.
            iapPromoPanel.alpha = 1;
        }
        else 
        {
            showCompletePanel();
        }
    }

    private void showCompletePanel()
    {
        count++;
        if (Application.internetReachability != NetworkReachability.NotReachable && Application.platform != RuntimePlatform.OSXEditor && !LevelCompleteCheck)
        {
            LevelCompleteCheck = true;
        }
            
        isGameStart = false;
        inGamePlayPanel.gameObject.SetActive(false);

        // On the last level there is no next level to load, so that button is hidden.
        if (currentLevel == DataManager.MAX_LEVEL) {
            NextlevelButton.SetActive(false);
        }
        levelCompletePanel.alpha = 1;
        string bundleName = "com.freeman.bike.free";
        if (gameCenter != null)
        {
            // Achievements are granted only on levels 1, 5, 10, 20 and 30, each at 100 percent.
            if (currentLevel == 1)
            {
                gameCenter.GetAchievement(bundleName + ".achievement1", 100);
            }
            else if (currentLevel == 5)
            {
                gameCenter.GetAchievement(bundleName + ".achievement2", 100);
            }
            else if (currentLevel == 10)
            {
                gameCenter.GetAchievement(bundleName + ".achievement3", 100);
            }
            else if (currentLevel == 20)
            {
                gameCenter.GetAchievement(bundleName + ".achievement4", 100);
            }
            else if (currentLevel == 30)
            {
                gameCenter.GetAchievement(bundleName + ".achievement5", 100);
            }
        }
        else
        {
            Debug.Log("game center is null");
        }

        if (shareButton != null)
        {
            // Sharing is offered only when a recording is running for this level.
            if (EveryplayEngine.sInstance.isRecordOn())
            {
                shareButton.SetActive(true);
            }
            else
            {
                shareButton.SetActive(false);
            }
        }
        StartCoroutine("ScoreCounting");
    }

	
	void ResetStars()
    {
		// Does nothing unless the complete panel is active; otherwise it shrinks all three stars
		// to zero scale and hides the panel.
		if(levelCompletePanel.gameObject.activeSelf) 
		{
			for (int i = 0; i < 3; i++) 
			{
				LevelComplete.instance.stars [i].transform.GetChild (0).localScale = Vector3.zero;
			}
			levelCompletePanel.alpha = 0f;
		}
	}
	
	IEnumerator ScoreCounting() {
		int stars = 0;
		int counter = 0;
		
		// The counter climbs 20 per frame and is clamped to the score, so the loop ends exactly on
		// it; with a score of 0 it never runs, and no stars or cash are given.
		while(counter != BikeController.score) 
		{
			counter += 20;
			if(counter > BikeController.score) 
			{
				counter = BikeController.score;
			}
			// Once the counter passes a threshold, that star is shown and its tween and sound are
			// started again on every later frame.
			if(counter > minScore[currentLevel - 1]) 
			{
				LevelComplete.instance.stars[0].transform.GetChild(0).gameObject.SetActive(true);
				LevelComplete.instance.stars[0].transform.GetChild(0).GetComponent<TweenScale>().Play();
				SoundManger.instance.StarSound();
				stars = 1;
			}

			if(counter > minScore[currentLevel - 1] + 500) 
			{
				LevelComplete.instance.stars[1].transform.GetChild(0).gameObject.SetActive(true);
				LevelComplete.instance.stars[1].transform.GetChild(0).GetComponent<TweenScale>().Play();
				SoundManger.instance.StarSound();
				stars = 2;
			}
			
			if(counter > minScore[currentLevel - 1] + 1000) 
			{
				LevelComplete.instance.stars[2].transform.GetChild(0).gameObject.SetActive(true);
				LevelComplete.instance.stars[2].transform.GetChild(0).GetComponent<TweenScale>().Play();
				SoundManger.instance.StarSound();
				stars = 3;
			}
			LevelComplete.instance.score.text = counter.ToString();
			yield return 0;
		}

		// Worked example: minScore 400 and score 1030 pass 400 and 900 but not 1400, so stars is 2
		// and cash is 2 * 10 + 1030 / 20 = 20 + 51 = 71.
		int cash = stars * 10 + counter/20;
		CashManager.staticInstance.AddCash (cash);
		Debug.Log ("add cash "+cash);

        if (gameCenter)
        {
            gameCenter.ReportScore("com.freeman.bikerace.highestlevel", currentLevel);
        }

		
        EveryplayEngine.sInstance.StopRecord();
        // The data manager records the result and returns the new reachable level; past level 5 a
        // store review is requested.
        reachedLevelNumber = DataManager.OnLevelComplete (currentLevel, currentLevelName,stars);
        RateEngine rateEngine = FindObjectOfType<RateEngine>();
        if (rateEngine)
        {
            rateEngine.checkShowTime();
        }
        else
        {
            Debug.Log("RateEngine is null");
        }

        if(reachedLevelNumber > 5) 
		{
			NativeReviewRequest.RequestReview();
		}
	}

    // Called when player is crash one the bike or goes beyond screen boundry
    public void OnGameOver() {
        inGamePlayPanel.gameObject.SetActive(false);
        // Debug or unlimited-try players always get a free continue button.
        if (Initializer.isDebugSetting || StoreControl.isUnlimitedTry())
        {
            gameOverPanel.gameObject.SetActive(true);
            unlimitTryButton.SetActive(true);
            continueButton.SetActive(false);
        }
        else if ((adEngineControl != null) && adEngineControl.NeedShowReward() && ConfigParserManager.getInstance().enableReward && GameManager.instance.isCheckPointCleard)
        {
            if (!gameOverRewardPanel.gameObject.activeSelf) {
                gameOverRewardPanel.gameObject.SetActive(true);
            }
        }
        else
        {
            ShowGameOverPanel();
        }

        Debug.Log("OnGameOver curLevel=level" + currentLevel);
        Umeng.GA.FailLevel ("level"+currentLevel);
        Umeng.Analytics.Event("gameover");
        mOverTime++;

        // Unless ads are switched off, an AdMob interstitial is also tried, whichever panel was
        // chosen above.
        if (admobController && !StoreControl.isNodAd())
        {
            admobController.ShowInterstitial();
        }
        else
        {
            Debug.Log("admob controller is null");
        }

        mOverTime = 0;
		ConfigEngine config = FindObjectOfType<ConfigEngine>();
		if(config)
		{
			config.onGameOver();
		}
		else
		{
			Debug.Log("config engine is null");
		}
    }

    private static int mOverTime;
    public void OnClickRewardNo()
    {
        gameOverRewardPanel.gameObject.SetActive(false);
        ShowGameOverPanel();
    }
    /// <summary>
    /// Hides both continue buttons first and turns one back on only when at least 300 cash is held,
    /// matching what OnPurchaseContinue takes.
    /// </summary>
    private void ShowGameOverPanel()
    {
        gameOverPanel.gameObject.SetActive(true);
        unlimitTryButton.SetActive(false);
        continueButton.SetActive(false);
            if (CashManager.staticInstance.getCash() >= 300)
            {
                hintLabel.text = "Purchase 300 cash to continue";
                continueButton.SetActive(true);
            }
            else
            {
                hintLabel.text = "Restart this level again";
            }
        watchVideoButton.SetActive(false);
    }

	public void OnSoundOnOff() 
	{
		// The pressed button's name picks the setting; any other name leaves it unchanged.
		if(UIButton.current.name.Equals("ON")) 
		{
			PlayerPrefs.SetString("SOUND","ON");
		}
		
		if(UIButton.current.name.Equals("OFF")) 
		{
			PlayerPrefs.SetString("SOUND","OFF");
		}
	}
	//****************************************************************************************
	
	public void OnLeftArrowBike() 
	{
		if(isLeftOrRight) 
		{
			// Moves the row 1000 units left and steps the index down; the left arrow is hidden at
			// index 0, so the index cannot go below it.
			bikeCounter--;
			isLeftOrRight = false;
			foreach (Transform bike in Bikes)
			{
				StartCoroutine(moveBike(bike, bike.localPosition - new Vector3(1000,0,0)));
			}
			UpdateBikeButton ();
		}
     }
	
	public void OnRightArrowBike()
	{
		if(isLeftOrRight) 
		{
			bikeCounter++;
			isLeftOrRight = false;
			foreach (Transform bike in Bikes)
			{
	        	StartCoroutine(moveBike(bike, bike.localPosition + new Vector3(1000,0,0)));
			}
			UpdateBikeButton ();
		}
	}

	void UpdateBikeButton()
	{
		// Ownership of each bike is stored under "bike" plus its index, with 1 meaning owned;
		// bikes never bought read as 0.
		bool purchased = (PlayerPrefs.GetInt ("bike" + bikeCounter, 0) == 1);
		int price = bikePrices [bikeCounter];
		SelectBikeButton sb = FindObjectOfType<SelectBikeButton>();
		sb.setButtonPrice (price, purchased);
	}
	
	public void OnSelectBike()
	{
		int price = bikePrices [bikeCounter];
		bool purchased = PlayerPrefs.GetInt("bike" + bikeCounter, 0)==1;
		// Free or owned bikes are selected and the panel closes. Buying a bike only marks it as
		// owned and stays on the panel, so a second press selects it.
		if(price == 0 || purchased) 
		{
			PlayerPrefs.SetInt ("SelectBike", bikeCounter);
			homePanel.gameObject.SetActive(true);
			mainPanel.gameObject.SetActive(true);
			bikeSelectionPanel.gameObject.SetActive(false);

			Umeng.Analytics.Event("sel_bike","bike"+bikeCounter);
		}
		else 
		{
			if (price > CashManager.staticInstance.getCash()) 
			{
				WarnDialog warnDialog = FindObjectOfType<WarnDialog>();
				if (warnDialog)
				{
					warnDialog.Show("NOT ENOUGH CASH");
				}
			}
			else 
			{
				CashManager.staticInstance.deductCash(price);
				PlayerPrefs.SetInt("bike" + bikeCounter, 1);
				UpdateBikeButton ();

				Umeng.Analytics.Event("buy_bike","bike"+bikeCounter);
			}
		}
	}
	
	IEnumerator moveBike(Transform bike, Vector3 newPos) 
	{
		float i = 0.0f;
		while (i < 1.0f) 
		{
			i += Time.deltaTime;
			// Lerps from the current position with a t that grows each frame, so the bike eases
			// in; once t reaches 1 it lands exactly on newPos.
			bike.localPosition = Vector3.Lerp(bike.localPosition, newPos, i);
			yield return 0;
		}
		// Every bike's coroutine sets this, so the arrows unlock when the first slide ends, about
		// one second after the press.
		isLeftOrRight = true;
	}

    public void onRewardAdCallBack(bool completed)
    {
        if (gameOverReward)
        {
            gameOverReward = false;
            return;
        }
        Debug.Log("onRewardAdCallBack" + completed);
        // A finished video respawns the bike; a skipped one falls back to the plain game-over
        // panel.
        if (completed)
        {
            OnRepos();
        }
        else
        {
            gameOverRewardPanel.gameObject.SetActive(false);
            ShowGameOverPanel();
        }
    }
}
