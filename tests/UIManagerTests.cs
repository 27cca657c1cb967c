/*
 * Plays through the start scene's menus and levels using UIManager's handlers, Escape presses and
 * waits. It checks active panels, label texts, cash and the PlayerPrefs keys that hold progress:
 * LevelCompleted, the stars per level under Level<n>, SelectBike and enter_game. A level load
 * needs about six seconds of waiting before its panels settle. Complete seeds Random to pick the
 * ad branch after a level, and the cash and panel checks depend on that branch.
 */
using UnityEngine;
using Xunit;

public class UIManagerTests : Play
{
	/// <summary>
	/// The second child of a level button is its lock, which is active while the level is locked.
	/// </summary>
	bool Locked(int level) => scene.Find("Level" + level).transform.GetChild(1).gameObject.activeSelf;

	/// <summary>
	/// The first child of a star is its fill, which is active when that star was earned.
	/// </summary>
	bool Filled(int star) => scene.Find("Star" + star).transform.GetChild(0).gameObject.activeSelf;

	[Fact]
	public void LevelSelectLoadsAnUnlockedLevelOnly()
	{
		Begin();
		// Level2 is locked at the start, so selecting it opens no loading panel.
		Press("UIManager.OnLevelSelect", "Level2");
		Assert.False(Active("LoadingPanel"));

		Press("UIManager.OnLevelSelect", "Level1");
		Assert.True(Active("LoadingPanel"));
		Assert.Equal("Level 1", Label("LevelDisplay"));
		scene.Wait(6);
		Assert.Equal("Level1", Application.loadedLevelName);
		Assert.False(Active("LoadingPanel"));
		Assert.False(Active("HomePanel"));
		Assert.True(Active("InGamePanel"));
		// The coin label counts up to the level's total: 10 for level 1 and 11 for level 2.
		Assert.Equal("0/10", Label("Coins"));
		// The instruction panel shows on level 1 but not on level 2, as checked below.
		Assert.True(Active("InstructionPanel"));

		Press("UIManager.OnHelpback");
		Press("UIManager.OnNextLevel");
		scene.Wait(6);
		Assert.Equal("0/11", Label("Coins"));
		Assert.False(Active("InstructionPanel"));
	}

	[Fact]
	public void ProgressSavedEarlierUnlocksThoseLevelsAtStart()
	{
		// Five completed levels unlock every level through 6, one past the last completed.
		PlayerPrefs.SetInt("LevelCompleted", 5);
		Begin();
		Assert.False(Locked(6));
		Assert.True(Locked(7));
	}

	[Fact]
	public void EscapePausesAndASecondEscapeContinues()
	{
		Begin();
		Press("EveryplayEngine.setSwitch", "true");
		LoadLevel(1);

		scene.Key("Escape");
		scene.Wait(0.1f);
		// Pause sets a tiny time scale rather than zero. It also pauses recording, because the
		// switch was turned on above.
		Assert.Equal(0.000001f, Time.timeScale);
		Assert.True(Active("PausePanel"));
		Assert.False(Active("InGamePanel"));
		Assert.Contains("[Everyplay] PauseRecording", log);

		// Within a second of pausing, Escape does not continue yet.
		scene.Key("Escape");
		scene.Wait(0.1f);
		Assert.True(Active("PausePanel"));

		scene.Wait(1.5f);
		scene.Key("Escape");
		scene.Wait(0.1f);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Active("PausePanel"));
		Assert.True(Active("InGamePanel"));
		Assert.Contains("[Everyplay] ResumeRecording", log);

		// After a continue by button, the next Escape pauses and stays paused.
		scene.Key("Escape");
		// The 1.5 s wait puts OnContinue past the one-second guard, so its effect on the next
		// Escape is what gets checked.
		scene.Wait(1.5f);
		Press("UIManager.OnContinue");
		scene.Key("Escape");
		scene.Wait(0.1f);
		Assert.True(Active("PausePanel"));
	}

	[Fact]
	public void LevelCompleteGivesStarsCashAndTheNextLevel()
	{
		Begin();
		LoadLevel(1);
		Complete(2600);

		Assert.Equal(1f, scene.Find("LevelCompletePanel").GetComponent<UIPanel>().alpha);
		Assert.True(Filled(1));
		Assert.True(Filled(2));
		Assert.False(Filled(3));
		Assert.Equal("2600", Label("CompleteScore"));
		// Cash is 10 per star plus one per 20 points: 2 × 10 + 2600 / 20 = 150.
		Assert.Equal(2 * 10 + 2600 / 20, Cash);
		// LevelCompleted holds the highest level finished, and Level1 holds its stars, so level 2
		// unlocks and level 3 stays locked.
		Assert.Equal(1, PlayerPrefs.GetInt("LevelCompleted"));
		Assert.Equal(2, PlayerPrefs.GetInt("Level1"));
		Assert.False(Locked(2));
		Assert.True(Locked(3));
		Assert.True(Active("Next"));

		// On the last level there is no next one, so the Next button hides.
		UIManager.currentLevel = DataManager.MAX_LEVEL;
		Complete(0);
		Assert.False(Active("Next"));
	}

	[Fact]
	public void StarsNeedMoreThanMinScoreAndFiveHundredAndOneThousandMore()
	{
		Begin();
		LoadLevel(1);
		// 2000 earns no star, 2020 earns one, 2500 still one, 2520 two, 3000 still two and 3020
		// three. So each star needs a score strictly above 2000, 2500 and 3000. Steps of 20 keep
		// score / 20 exact; for example, 2520 pays 2 × 10 + 126 = 146.
		int[][] scoreAndStars = { new[] { 2000, 0 }, new[] { 2020, 1 }, new[] { 2500, 1 }, new[] { 2520, 2 }, new[] { 3000, 2 }, new[] { 3020, 3 } };
		foreach (int[] pair in scoreAndStars)
		{
			int before = Cash;
			Complete(pair[0]);
			Assert.Equal(pair[1] * 10 + pair[0] / 20, Cash - before);
		}
		// A replay with fewer stars keeps the best.
		Assert.Equal(3, PlayerPrefs.GetInt("Level1"));
	}

	[Fact]
	public void PurchasePromoGoesOnToTheCompletePanel()
	{
		Begin();
		LoadLevel(1);
		// Seed 2 picks the purchase promo, which holds back the complete panel and its cash.
		Complete(2600, 2);
		Assert.Equal(1f, scene.Find("IapPromoPanel").GetComponent<UIPanel>().alpha);
		Assert.Equal(0f, scene.Find("LevelCompletePanel").GetComponent<UIPanel>().alpha);
		Assert.Equal(0, Cash);

		// Once the purchase completes and 4 s pass, the complete panel shows and the level's 150
		// cash is paid.
		StoreControl.CompletePurchase(true, false);
		scene.Wait(4);
		Assert.Equal(0f, scene.Find("IapPromoPanel").GetComponent<UIPanel>().alpha);
		Assert.Equal(1f, scene.Find("LevelCompletePanel").GetComponent<UIPanel>().alpha);
		Assert.Equal(150, Cash);
	}

	[Fact]
	public void TheVideoInterstitialAfterACompleteDoesNotPutANewBikeInPlay()
	{
		Begin();
		LoadLevel(1);
		// Seed 1 picks the video interstitial: the level's cash is still paid, and no new bike
		// goes through GameManager's check.
		Complete(2600, 1);
		Assert.Contains("[AdEngine] ShowInterstial", log);
		Assert.DoesNotContain("GameManager checked", log);
		Assert.Equal(150, Cash);
	}

	[Fact]
	public void GameOverOffersAPurchasedContinueFromThreeHundredCash()
	{
		Begin();
		LoadLevel(1);
		// 299 is one short of the 300 cash that a continue needs.
		CashManager.staticInstance.AddCash(299);
		Press("UIManager.OnGameOver");
		Assert.True(Active("GameOverPanel"));
		Assert.False(Active("Continue"));
		Assert.Equal("Restart this level again", Label("Hint"));

		CashManager.staticInstance.AddCash(1);
		Press("UIManager.OnGameOver");
		Assert.True(Active("Continue"));
		Assert.False(Active("UnlimitTry"));

		BikeController crashed = BikeController.instance;
		// The continue spends all 300 cash and destroys the crashed bike, which Unity's overloaded
		// bool then reports as false. It also spawns the selected bike at x = 500, and play only
		// restarts after about a second.
		Press("UIManager.OnPurchaseContinue");
		Assert.Equal(0, Cash);
		Assert.False(Active("GameOverPanel"));
		Assert.True(Active("InGamePanel"));
		Assert.False(crashed);
		Assert.Equal("BikeKind1(Clone)", BikeController.instance.name);
		Assert.Equal(500f, BikeController.instance.transform.position.x);
		Assert.False(UIManager.isGameStart);
		scene.Wait(1);
		Assert.True(UIManager.isGameStart);
	}

	[Fact]
	public void GameOverAfterACheckpointOffersTheRewardVideo()
	{
		// The second start stands for a scene reload: the first UIManager is destroyed.
		Begin();
		Begin();
		LoadLevel(1);
		// A cleared checkpoint sends game over to the reward panel while a reward video is cached.
		scene.Set("GameManager.isCheckPointCleard", "true");
		Press("UIManager.OnGameOver");
		Assert.True(Active("GameOverRewardPanel"));
		Assert.False(Active("GameOverPanel"));

		Press("UIManager.OnClickRewardNo");
		Assert.False(Active("GameOverRewardPanel"));
		Assert.True(Active("GameOverPanel"));

		// SelectBike 2 respawns BikeKind3, because the prefab names count from 1.
		PlayerPrefs.SetInt("SelectBike", 2);
		Press("UIManager.OnGameOver");
		Press("UIManager.OnWatchVideo");
		Assert.False(Active("GameOverRewardPanel"));
		Assert.True(Active("InGamePanel"));
		Assert.Equal("BikeKind3(Clone)", BikeController.instance.name);
		// The reward callback fires once for the one video watched.
		Assert.Single(log, l => l.StartsWith("onRewardAdCallBack"));

		// No reward video is cached any more: the plain panel shows.
		Press("UIManager.OnGameOver");
		Assert.False(Active("GameOverRewardPanel"));
		Assert.True(Active("GameOverPanel"));
	}

	[Fact]
	public void GameOverShowsTheUnlimitedButtonOnlyAfterThatPurchase()
	{
		Begin();
		LoadLevel(1);
		// After the unlimited purchase, game over offers UnlimitTry instead of Continue, even with
		// no cash.
		StoreControl.CompletePurchase(false, true);
		Press("UIManager.OnGameOver");
		Assert.True(Active("UnlimitTry"));
		Assert.False(Active("Continue"));
	}

	[Fact]
	public void BikesAreSelectedOrBoughtWithEnoughCash()
	{
		Begin();
		Press("UIManager.OnupGrade");
		scene.Wait(0.1f);
		// The first bike is owned from the start, so its label reads SELECT and there is no left
		// arrow.
		Assert.Equal("SELECT", Label("Price"));
		Assert.False(Active("BikeLeftArrow"));
		Press("UIManager.OnSelectBike");
		Assert.Equal(0, PlayerPrefs.GetInt("SelectBike", -1));
		Assert.True(Active("HomePanel"));
		Assert.False(Active("BikeSelectionPanel"));

		Press("UIManager.OnupGrade");
		Press("UIManager.OnRightArrowBike");
		Press("UIManager.OnRightArrowBike");
		// The carousel slides for about a second, and after two steps Bike2 sits at the centre, x
		// = 0.
		scene.Wait(1.5f);
		Assert.Equal(0f, scene.Find("Bike2").transform.localPosition.x);
		Assert.Equal("500", Label("Price"));
		Assert.True(Active("BikeLeftArrow"));

		// 499 is one short of the 500 price: a dialog says so and nothing is spent.
		CashManager.staticInstance.AddCash(499);
		Press("UIManager.OnSelectBike");
		Assert.True(Active("Dialog"));
		Assert.Equal("NOT ENOUGH CASH", Label("Message"));
		Assert.Equal(499, Cash);

		CashManager.staticInstance.AddCash(1);
		// At exactly 500 the purchase goes through and leaves 0 cash. The label turns to SELECT,
		// and a further press selects the bike.
		Press("UIManager.OnSelectBike");
		Assert.Equal(0, Cash);
		Assert.Equal("SELECT", Label("Price"));
		Press("UIManager.OnSelectBike");
		Assert.Equal(1, PlayerPrefs.GetInt("SelectBike"));

		Press("UIManager.OnupGrade");
		// One step right from where the panel opens reaches the last bike, so the right arrow
		// hides. Stepping back shows the owned bike as SELECT.
		Press("UIManager.OnRightArrowBike");
		scene.Wait(1.5f);
		Assert.False(Active("BikeRightArrow"));
		Press("UIManager.OnLeftArrowBike");
		scene.Wait(1.5f);
		Assert.Equal("SELECT", Label("Price"));
	}

	[Fact]
	public void PlayAndBackMoveTheMenuTweens()
	{
		Begin();
		// The menu tweens in for about two seconds before positions are read.
		scene.Wait(2);
		Assert.Equal(0f, scene.Find("Settings").transform.localPosition.x);

		Press("UIManager.OnPlay");
		scene.Wait(2);
		// Play slides the home panel out to x = -1000, the level panel in to x = 0 and the
		// settings out to x = -600. Back reverses all of them within three seconds.
		Assert.Equal(-1000f, scene.Find("HomePanel").transform.localPosition.x);
		Assert.Equal(0f, scene.Find("LevelPanel").transform.localPosition.x);
		Assert.Equal(-600f, scene.Find("Settings").transform.localPosition.x);

		Press("UIManager.OnBack");
		scene.Wait(3);
		Assert.Equal(0f, scene.Find("HomePanel").transform.localPosition.x);
		Assert.Equal(1000f, scene.Find("LevelPanel").transform.localPosition.x);
		Assert.Equal(0f, scene.Find("Play").transform.localPosition.x);
		Assert.Equal(0f, scene.Find("Settings").transform.localPosition.x);
	}

	[Fact]
	public void SettingsOpenButNotRightAfterTheRateDialog()
	{
		Begin();
		// With the rate flag set, the first settings press is swallowed and the second opens the
		// panel.
		RateEngine.sRateShowed = true;
		Press("UIManager.OnSetting");
		Assert.False(Active("Setting"));
		Press("UIManager.OnSetting");
		Assert.True(Active("Setting"));
		Assert.False(Active("Home"));
		Press("UIManager.OnSettingBack");
		Assert.True(Active("Home"));
	}

	[Fact]
	public void SoundOffKeepsSoundMangerSilent()
	{
		Begin();
		// With sound off, EngineSound does not start the engine clip, and turning sound on lets it
		// play.
		Press("UIManager.OnSoundOnOff", "OFF");
		SoundManger.instance.EngineSound();
		Assert.False(SoundManger.instance.engineSound.isPlaying);
		Press("UIManager.OnSoundOnOff", "ON");
		SoundManger.instance.EngineSound();
		Assert.True(SoundManger.instance.engineSound.isPlaying);
	}

	[Fact]
	public void EscapeOnTheMenuQuitsAndTheLinksOpen()
	{
		Begin();
		Press("UIManager.OnReview");
		Press("UIManager.OnFbPage");
		Assert.Contains("[Browser] open https://play.google.com/store/apps/details?id=com.examplegames.bikerace.hd", log);
		Assert.Contains("[Browser] open http://m.facebook.com/examplegamesapp/", log);

		// Escape from the settings or the level selection goes back to the menu only.
		Press("UIManager.OnSetting");
		scene.Key("Escape");
		scene.Wait(0.1f);
		Assert.False(Active("Setting"));
		Press("UIManager.OnPlay");
		scene.Wait(2);
		scene.Key("Escape");
		scene.Wait(3);
		Assert.Equal(1000f, scene.Find("LevelPanel").transform.localPosition.x);
		Assert.False(Application.quitRequested);

		// Only on the home menu does Escape request a quit.
		scene.Key("Escape");
		scene.Wait(0.1f);
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void NextReplayMenuAndFreeModeLoadTheirScenes()
	{
		Begin();
		LoadLevel(1);
		// OnNextLevel switches scenes at once, while Replay needs about a second before it reloads
		// the last level played.
		Press("UIManager.OnNextLevel");
		Assert.Equal("Level2", Application.loadedLevelName);
		scene.Wait(6);
		Press("UIManager.OnMenu");
		Assert.Equal("StartScene", Application.loadedLevelName);
		Press("UIManager.OnReplay");
		scene.Wait(1.5f);
		Assert.Equal("Level2", Application.loadedLevelName);
		Press("UIManager.OnLoadFreeMode");
		Assert.Equal("FreeMode", Application.loadedLevelName);
		Assert.Equal("Free Mode", Label("LevelDisplay"));
	}

	[Fact]
	public void EveryFifthLevelLoadAsksForAReview()
	{
		Begin();
		// With four entries saved, the next level load asks for no review and the one after it
		// does.
		PlayerPrefs.SetInt("enter_game", 4);
		LoadLevel(1);
		Assert.DoesNotContain("[Review] RequestReview", log);
		Press("UIManager.OnNextLevel");
		scene.Wait(6);
		Assert.Contains("[Review] RequestReview", log);
	}
}
