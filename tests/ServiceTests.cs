/*
 * Checks the engines around outside services: screen recording, the promotion panel and icon, the
 * rate dialog, localization, analytics, interstitial ads and the sign-in button. Each test starts
 * the scene with Begin, changes settings or saved PlayerPrefs, and reads what the engines write to
 * the captured log. PlayerPrefs are cleared only in the constructor, so a later Begin in the same
 * test sees what an earlier one saved. That is how saved switches and caches are checked.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class ServiceTests : Play
{
	/// <summary>
	/// Folder four levels above the test binaries. It holds pic.png, 320 pixels wide, and icon.png,
	/// 100 pixels wide, as the asserts below expect.
	/// </summary>
	static readonly string promoteFiles = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/promote-server/promote/"));

	[Fact]
	public void RecordingFollowsTheSavedSwitch()
	{
		// With nothing saved, recording is off, so StartRecord logs nothing.
		Begin();
		EveryplayEngine.sInstance.StartRecord();
		Assert.DoesNotContain("[Everyplay] StartRecording", log);

		// setSwitch saves the switch, and the second Begin builds a fresh scene that reads it
		// back.
		Press("EveryplayEngine.setSwitch", "true");
		Begin();
		Assert.True(EveryplayEngine.sInstance.isRecordOn());
		// A resume before any start and a second stop add nothing: the expected list holds one
		// start, pause, resume and stop, in that order.
		EveryplayEngine.sInstance.ResumeRecord();
		EveryplayEngine.sInstance.StartRecord();
		EveryplayEngine.sInstance.PauseRecord();
		EveryplayEngine.sInstance.ResumeRecord();
		EveryplayEngine.sInstance.StopRecord();
		EveryplayEngine.sInstance.StopRecord();
		// The filter on "ecord" keeps both the engine's own lines and the recording callbacks'
		// lines.
		Assert.Equal(new[] { "[Everyplay] StartRecording", "Recording was started", "[Everyplay] PauseRecording",
			"[Everyplay] ResumeRecording", "[Everyplay] StopRecording", "Recording ended" }, log.FindAll(l => l.Contains("ecord")).ToArray());

		log.Clear();
		// The unsupported flag wins over the saved switch, which is still on.
		Begin("Everyplay.supported=false");
		EveryplayEngine.sInstance.StartRecord();
		Assert.DoesNotContain("[Everyplay] StartRecording", log);
	}

	/// <summary>
	/// Writes a one-game config into a new temp folder, with its picture URL set to the given path
	/// and a fixed store link. It returns the file URL, ending in a slash, of the folder that holds
	/// the config.
	/// </summary>
	string WriteConfig(string picture)
	{
		string folder = Directory.CreateTempSubdirectory().FullName;
		Directory.CreateDirectory(folder + "/promote/game");
		File.WriteAllText(folder + "/promote/game/PlatBoy",
			"{\"name\": \"PlatBoy\", \"pic_url\": \"file://" + picture + "\", \"app_url\": \"https://store.example/platboy\"}");
		return "file://" + folder + "/promote/game/";
	}

	[Fact]
	public void ThePromotionPictureIsFetchedShownAndItsConfigCached()
	{
		string config = WriteConfig(promoteFiles + "pic.png");
		// Image mode plus the temp config URL lets PromoteEngine read the config and the picture
		// from disk within the short wait.
		Begin("PromoteEngine.mMode=MODE_IMAGE", "PromoteEngine.configUrl=" + config);
		scene.Wait(0.2f);
		Assert.True(Active("PromotePanel"));
		Assert.Equal(320f, scene.Find("Picture").GetComponent<Image>().sprite.rect.width);
		// The fetched config text is kept under key_local_conf, and the fallback below relies on
		// it.
		Assert.Contains("PlatBoy", PlayerPrefs.GetString("key_local_conf"));

		Press("PromoteEngine.openAppStoreUrl");
		Assert.Contains("[Browser] open https://store.example/platboy", log);
		Press("PromoteEngine.hidePromotePanel");
		Assert.False(Active("PromotePanel"));

		// A failed fetch falls back to the cached config.
		Begin("PromoteEngine.mMode=MODE_IMAGE", "PromoteEngine.configUrl=file:///nowhere/");
		scene.Wait(0.2f);
		Assert.Contains(log, l => l.StartsWith("name=PlatBoy"));
		Assert.True(Active("PromotePanel"));
	}

	[Fact]
	public void ThePictureShowsFromItsCacheButNotAfterAFailedDownload()
	{
		// A picture that cannot be loaded keeps the panel hidden and sends no show event.
		Begin("PromoteEngine.mMode=MODE_IMAGE", "PromoteEngine.configUrl=" + WriteConfig("/nowhere/pic.png"));
		scene.Wait(0.2f);
		Assert.False(Active("PromotePanel"));
		Assert.DoesNotContain("[Umeng] Event PromoteShow", log);

		// The picture is copied to its own folder so it can be deleted without touching
		// promoteFiles.
		string picture = Directory.CreateTempSubdirectory().FullName + "/pic.png";
		File.Copy(promoteFiles + "pic.png", picture);
		string config = WriteConfig(picture);
		Begin("PromoteEngine.mMode=MODE_IMAGE", "PromoteEngine.configUrl=" + config);
		scene.Wait(0.2f);
		// With the file gone, the third start can only show the picture from the cache filled by
		// the second start.
		File.Delete(picture);
		Begin("PromoteEngine.mMode=MODE_IMAGE", "PromoteEngine.configUrl=" + config);
		scene.Wait(0.2f);
		Assert.True(Active("PromotePanel"));
		Assert.Equal(320f, scene.Find("Picture").GetComponent<Image>().sprite.rect.width);
	}

	[Fact]
	public void TheIconPromotionShowsAtGameOverAndOpensItsStore()
	{
		// An unreachable icon leaves the icon panel at scale 0, hidden in place rather than
		// removed.
		Begin("ConfigEngine.iconUrl=file:///nowhere/icon.png", "ConfigEngine.storeUrl=https://store.example/icon");
		Press("UIManager.OnGameOver");
		scene.Wait(0.2f);
		PromoteIconPanel icon = Object.FindObjectOfType<PromoteIconPanel>();
		Assert.Equal(0f, icon.transform.localScale.x);

		// Set changes the setting on the running scene without a new Begin, so the same icon panel
		// is checked again.
		scene.Set("ConfigEngine.iconUrl", "file://" + promoteFiles + "icon.png");
		Press("UIManager.OnGameOver");
		scene.Wait(0.2f);
		Assert.Equal(1f, icon.transform.localScale.x);
		Assert.Equal(100f, icon.GetComponent<Transform>().GetChild(0).GetComponent<Image>().sprite.rect.width);

		Press("PromoteIconPanel.onIconClick");
		Assert.Contains("[Browser] open https://store.example/icon", log);

		// In image mode no icon panel is found at game over, even with a valid icon URL.
		Begin("PromoteEngine.mMode=MODE_IMAGE", "ConfigEngine.iconUrl=file://" + promoteFiles + "icon.png");
		Press("UIManager.OnGameOver");
		Assert.Null(Object.FindObjectOfType<PromoteIconPanel>());
	}

	/// <summary>
	/// Unix time in milliseconds the given number of days before now, as a string; for example, 2.9
	/// days subtracts 250,560,000 ms.
	/// </summary>
	static string DaysAgo(double days) => (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - (long)(days * 86400000)).ToString();

	[Fact]
	public void TheRateDialogShowsAfterTheIntervalUntilRated()
	{
		Begin();
		Assert.False(Active("RateDialog"));
		// The first start records a show time, and the interval is counted from it.
		Assert.NotEmpty(PlayerPrefs.GetString("last_show_time"));

		// 2.9 days is too soon and 3.1 days is enough, so the interval lies between them.
		PlayerPrefs.SetString("last_show_time", DaysAgo(2.9));
		Press("RateEngine.checkShowTime");
		Assert.False(Active("RateDialog"));

		PlayerPrefs.SetString("last_show_time", DaysAgo(3.1));
		Press("RateEngine.checkShowTime");
		Assert.True(Active("RateDialog"));
		Assert.True(RateEngine.sRateShowed);
		// No only closes the dialog, and it returns once the interval has passed again.
		scene.Find("No").GetComponent<Button>().onClick.Invoke();
		Assert.False(Active("RateDialog"));

		PlayerPrefs.SetString("last_show_time", DaysAgo(4));
		Press("RateEngine.checkShowTime");
		scene.Find("OK").GetComponent<Button>().onClick.Invoke();
		Assert.Contains("[Browser] open https://play.google.com/store/apps/details?id=com.examplegames.bikerace.hd", log);
		Assert.False(Active("RateDialog"));

		// After OK the dialog stays away even past the interval, until showAgainAfterReview is
		// set.
		PlayerPrefs.SetString("last_show_time", DaysAgo(4));
		Press("RateEngine.checkShowTime");
		Assert.False(Active("RateDialog"));
		scene.Set("RateEngine.showAgainAfterReview", "true");
		Press("RateEngine.checkShowTime");
		Assert.True(Active("RateDialog"));
	}

	[Fact]
	public void LocalizeChoosesChineseOrEnglish()
	{
		Begin();
		Assert.Equal("Bike Race", Label("Title"));
		Assert.Equal("Start", scene.Find("Sign").GetComponent<TextMesh>().text);
		Assert.Equal("logo_en", scene.Find("Logo").GetComponent<SpriteRenderer>().sprite.name);

		// Both Chinese system languages pick the Chinese texts and logo, while the default
		// language gives the English ones.
		Begin("Application.systemLanguage=Chinese");
		Assert.Equal("摩托赛车", Label("Title"));
		Assert.Equal("开始", scene.Find("Sign").GetComponent<TextMesh>().text);
		Assert.Equal("logo_zh", scene.Find("Logo").GetComponent<SpriteRenderer>().sprite.name);

		Begin("Application.systemLanguage=ChineseSimplified");
		Assert.Equal("摩托赛车", Label("Title"));
		Assert.Equal("开始", scene.Find("Sign").GetComponent<TextMesh>().text);
	}

	[Fact]
	public void AnalyticsReachTheirServicesWithTheirPairs()
	{
		// The start logs the key with the channel and sends a game_start event with no pairs.
		Begin("UmengEngine.channel=test");
		Assert.Contains("[Umeng] start umeng-app-key test", log);
		Assert.Contains("[UnityAnalytics] CustomEvent game_start {}", log);

		Press("UmengEngine.Event", "crash");
		Press("UmengEngine.StartLv", "level1");
		Press("UmengEngine.FinishLv", "level1");
		Press("UmengEngine.FailedLv", "level2");
		Assert.Equal(new[] { "[Umeng] Event crash", "[Umeng] StartLevel level1", "[Umeng] FinishLevel level1", "[Umeng] FailLevel level2" },
			log.GetRange(log.Count - 4, 4).ToArray());

		// The last argument is how many name/value pairs to send: with 2, size=big is dropped.
		Press("UnityAnalysticEngine.sendEvent", "bike", "kind,color,size", "2,red,big", "2");
		Assert.Contains("[UnityAnalytics] CustomEvent bike {kind=2, color=red}", log);
		// A name repeated among the pairs ends in an ArgumentException in the log instead of an
		// event.
		Press("UnityAnalysticEngine.sendEvent", "bike", "kind,kind", "1,2", "2");
		Assert.Contains(log, l => l.StartsWith("ArgumentException"));
	}

	[Fact]
	public void StartAppShowsAnInterstitialOnlyOnceLoaded()
	{
		Begin();
		Assert.Contains("[StartApp] init", log);
		Press("StartappEngine.showInterstial");
		Assert.Contains("[StartApp] showAd: no ad loaded", log);
		Press("StartappEngine.loadInterstial");
		// One load serves both shows, so showing an ad does not use it up.
		Press("StartappEngine.showInterstial");
		Press("StartappEngine.showInterstial");
		Assert.Equal(2, log.FindAll(l => l == "[StartApp] showAd").Count);
		Press("StartappEngine.showBanner");
		Assert.Contains("[StartApp] addBanner AUTOMATIC BOTTOM", log);
	}

	[Fact]
	public void GameCenterHidesItsButtonAndRefusesWhileSignedOut()
	{
		// While signed out, the button is hidden, and both show calls log a failure instead of
		// opening anything.
		Begin();
		Assert.False(Active("GameCenterButton"));
		Press("UIManager.OnGameCenter");
		Press("GameCenter.ShowAchievement");
		Assert.Contains("***** show leaderboard fail because is not authenticated", log);
		Assert.Contains("***** show achievement fail because is not authenticated", log);
	}
}
