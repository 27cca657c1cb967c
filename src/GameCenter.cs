using UnityEngine;
using System;
using System.Runtime.InteropServices;

using UnityEngine.SocialPlatforms;

public class GameCenter : MonoBehaviour {

	public GameObject gcButton;

	public static Action<bool> onAuthenticated = (a) => { };
	public static Action<GameCenterAchievement[]> onLoadAchievemnet = (a) => { };

    public class GameCenterAchievement
    {
        public bool completed;
        public string id;

        public GameCenterAchievement()
        {
            this.completed = false;
            this.id = string.Empty;
        }

    }

	public delegate void Action();


	// defintion
	// the functions below are ignored by the editor, but are picked up in the Xcode project's UnityInterface.h
	#if UNITY_IOS
	[DllImport ("__Internal")]
	private static extern void _GameCenterInit();

	[DllImport ("__Internal")]
	private static extern void _GameCenterAuthenticateLocalPlayer();

	[DllImport ("__Internal")]
	private  static extern void _GameCenterShowLeaderboardWithTimeScope(int timeScope);

	[DllImport ("__Internal")]
	private static extern void _IOSReportScore(string category, int score);

	[DllImport ("__Internal")]
	private static extern void _IOSGetAchievement(string category, double progress);

	[DllImport ("__Internal")]
	private static extern void _IOSLoadAchievements();

	[DllImport ("__Internal")]
	private static extern void _IOSShowAchievement();
	#endif

	private static bool isAuthent = false;

	void Start () {
		gcButton.SetActive(false);

		Debug.Log(Social.localUser.authenticated);
		if (!isAuthent) {
			#if UNITY_IOS
			Social.localUser.Authenticate(HandleAuthenticated);
			#endif
		}
	}

	void Update(){

	}

	void HandleAuthenticated (bool success) {
		Debug.Log("*** HandleAuthenticated: success = " + success);
		if (success) {
			isAuthent = true;
			onAuthenticated (success);
		}
	}

	public void ReportScore(string leaderboardId,long score){
		if (isAuthent) {
			#if UNITY_IOS
			_IOSReportScore(leaderboardId,(int)score);
			#endif
		}
	}

	public void HandleScoreReported (bool success) {
		Debug.Log("*** HandleScoreReported: success = " + success);
	}

	public void GetAchievement(string achievementID,double progress){
		if (isAuthent) {
			#if UNITY_IOS
			_IOSGetAchievement(achievementID,progress);
			#endif
		}
	}

	public void HandleAchievementReported (bool success) {
		Debug.Log("*** HandleScoreReported: success = " + success);
	}


	public void ShowLeaderboard() {

		if (isAuthent) {
			#if UNITY_IOS
			_GameCenterShowLeaderboardWithTimeScope (2);
			#endif
		}else{
			Debug.Log("***** show leaderboard fail because is not authenticated");
		}

	}

	public void ShowAchievement(){

		if (isAuthent) {
			#if UNITY_IOS
			_IOSShowAchievement();
			#endif
		}else{
			Debug.Log("***** show achievement fail because is not authenticated");
		}
	}

	public void LoadAchievements(){

		if (isAuthent) {
			#if UNITY_IOS
			_IOSLoadAchievements();
			#endif
		}else{
			Debug.Log("***** show achievement fail because is not authenticated");
		}
	}

	private void HandleLoadAchievement(IAchievement[] iAch){
		Debug.Log ("*** HandleLoadAchievement " + (iAch != null ? iAch.Length : 0));

		if (iAch == null) {
			Debug.Log("*** HandleLoadAchievement iAch is null");
			return;
		}

        GameCenterAchievement[] achievements = new GameCenterAchievement [iAch.Length];

		for (int i = 0; i < iAch.Length; i++) {

			if (iAch[i] == null) {
				Debug.Log("*** HandleLoadAchievement iAch " + i + " is null");
				continue;
			}
			
			if(achievements[i] == null) {
				Debug.Log("*** HandleLoadAchievement ach " + i + " is null");
                achievements[i] = new GameCenterAchievement();
			}

            achievements[i].completed = iAch[i].completed;
            achievements[i].id = iAch[i].id;

			Debug.Log("*** HandleLoadAchievement id:" + iAch[i].id + 
				" completed:" + iAch[i].completed);
		}

		onLoadAchievemnet (achievements);
	
	}
}
