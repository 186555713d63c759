/*
 * Links Facebook login to an App42 scoreboard display. Awake sets up Facebook, logging in after
 * the first init, and builds the scoreboard service. The requestAllData coroutine fetches the
 * player's name and id from Graph "/me", then their rank, then the top three, then each ranker's
 * Facebook name, and fills the texts. Each asynchronous callback clears the static inProgress
 * flag, which the coroutine polls every 0.1 seconds, so the steps run strictly one after another.
 * Static fields let the nested callback classes share results. PostScore saves a score under the
 * player's Facebook id.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.game;
using Facebook.Unity;
using UnityEngine.UI;


/// <summary>
/// rank keeps "9999" until the rank callback overwrites it; an id of "n.a" marks a padding entry.
/// </summary>
public class LBResult
{
	public double score;
	public string name = string.Empty;
	public string id = string.Empty;
	public string rank = "9999";
}
public class LBTray : MonoBehaviour {
	
	public Button lbButton;
	public Text[] tops;
	public Text[] topscore;
	public Text MyRank;
	private ScoreBoardService scoreBoardService;
	public GameObject lb;
	/// <summary>
	/// Static so that the nested callbacks, which hold no LBTray reference, can replace it.
	/// </summary>
	public static List<LBResult> top3LbData;

	public static string fbName;
	public static string fbId;
	public static List<string> fb_LbIds;
	public static List<string> fb_LbNames;

	string gameName = "Jammy Road";
	string userName = "100000000000001";
	double gameScore = 121d;
	public GameObject fblogin;
	public Text fbnameText;
	/// <summary>
	/// One flag is shared by every request, so only one step can be pending at a time.
	/// </summary>
	public static bool inProgress;
	public static LBResult myLbData = null;
	public void LogoutFB() {
		FB.LogOut();
		fblogin.SetActive(true);
		lbButton.interactable = false;
	}
	void Awake(){
		// Static data survives a scene reload, so the button is enabled if data was fetched
		// earlier in the session.
		lbButton.interactable = myLbData != null;
		if (FB.IsInitialized) {
			FB.ActivateApp();
		} else {
			// Only a fresh init logs in automatically.
			FB.Init( () => {
				FB.ActivateApp();
				this.LoginFB();
			});
		}
		App42API.Initialize("YOUR_APP42_API_KEY", "YOUR_APP42_SECRET_KEY");
		scoreBoardService = App42API.BuildScoreBoardService();
	}
	void Start () {
		if (FB.IsLoggedIn) {
			fblogin.SetActive(false);
			fbnameText.text = myLbData.name;
		}
		
	}
	
	public void ShowLB()
	{
		// The panel opens at once while the coroutine fills it in.
		StartCoroutine (requestAllData ());
		lb.SetActive (true);
		
		Debug.Log ("top 3 teljesen feltöltve");
	}

	void OnApplicationPause(bool pauseStatus) {
		if (!pauseStatus) {
			Application.targetFrameRate = 60;
			// Check the pauseStatus to see if we are in the foreground
			// or background
			if (FB.IsInitialized) {
				FB.ActivateApp();
			} else {
				FB.Init(() => {
					FB.ActivateApp();
				});
			}
		}
	}
	
	public void LoginFB() {
		var perms = new List<string>(){"public_profile","email"};
		FB.LogInWithReadPermissions(perms, r => {
			if (FB.IsLoggedIn) {
				fblogin.SetActive(false);
				if (myLbData != null) {
					fbnameText.text = myLbData.name;
				}

			}
			// Runs whatever the login result is; when the player is not logged in, the coroutine
			// disables the button.
			StartCoroutine (requestAllData ());
		});
	}
	System.Collections.IEnumerator requestAllData() {
		Debug.Log ("loggedin " + FB.IsLoggedIn);
		if ( FB.IsLoggedIn) {
			LBResult resultom = new LBResult();
			inProgress = true;
			FB.API ("/me", HttpMethod.GET, grdata => {
				// The name and id are copied only if there is no error and a name is present;
				// otherwise id stays empty and the check below stops the coroutine.
				if (string.IsNullOrEmpty(grdata.Error) && grdata.ResultDictionary.ContainsKey("name")) {
					resultom.name = (string)grdata.ResultDictionary["name"];
					resultom.id = (string)grdata.ResultDictionary["id"];
				}
				inProgress = false;
			});
			while (inProgress)
			{
				yield return new WaitForSeconds(.1f);
			}
			if (resultom.id == string.Empty) {
				lbButton.interactable = false;
				yield break;
			}
			Debug.Log ("my name and id downloaded");
			myLbData = resultom;
			fbnameText.text = myLbData.name;
			inProgress = true;
			// The rank callback writes into myLbData, so myLbData must be assigned before this
			// call.
			scoreBoardService.GetUserRanking (gameName, myLbData.id, new getMyRankCallback ());
			while (inProgress)
			{
				yield return new WaitForSeconds(.1f);
			}
			inProgress = true;
			// Both callbacks pad the list to three entries, so the text arrays need at least three
			// elements.
			scoreBoardService.GetTopNRankers (gameName, 3, new scoreResultCallback ());
			while (inProgress)
			{
				yield return new WaitForSeconds(.1f);
			}
			
			Debug.Log ("leaderboard top 3 downloaded: ");
			top3LbData.ForEach (obj => {
				Debug.Log(obj.id);
			});
			Debug.Log ("start fetching from fb");
			// Each entry adds to the counter: padding entries at once, and Facebook lookups when
			// their callbacks run.
			int downloadedName=0;					
			top3LbData.ForEach (obj => {
				if(obj.id.Equals("n.a")) {
					obj.name = "No Result";
					downloadedName ++;
				}
				else {
					FB.API("/"+obj.id, HttpMethod.GET, grdata => {
						if (string.IsNullOrEmpty(grdata.Error) && grdata.ResultDictionary.ContainsKey("name")) {
							obj.name = (string)grdata.ResultDictionary["name"];
						}
						else {
							obj.name = "Hidden Player";
						}
						downloadedName ++;
					});
				}
			});
			
			// Waits until every entry has a name; a ranker that Graph does not return becomes
			// "Hidden Player".
			while (downloadedName != top3LbData.Count)
			{
				yield return new WaitForSeconds(.1f);
			}
			// The lambda captures i, so each entry writes into the next text slot in rank order.
			int i=0;
			Debug.Log ("top 3 teljesen feltöltve");
			top3LbData.ForEach(obj=>{
				Debug.Log(obj.name+"-"+obj.score+"-"+obj.id);
				tops[i].text = obj.name;
				topscore[i].text = Mathf.RoundToInt((float)obj.score) + "";
				i++;
			});
			MyRank.text = myLbData.rank;
			lbButton.interactable = true;
		} else {
			Debug.Log("kinda not logged in, LB unavailable");
			lbButton.interactable = false;
		}
		
		yield return null;
		
	}
	
	public void PostScore(double score) {
		if (FB.IsLoggedIn && myLbData != null) {

			// The App42 user name is the Facebook id, which matches the ids that the top-rankers
			// list resolves to names.
			scoreBoardService.SaveUserScore (gameName, myLbData.id, score, new saveScoreCallback ());
		}
	}
	
	public class scoreResultCallback : App42CallBack{

		public void OnSuccess(object response){
			Game game  = (Game)response;
			// Each success replaces the list rather than adding to it.
			top3LbData = new List<LBResult>();
			for(int i=0;i<game.GetScoreList().Count; i++){
				LBResult newResult = new LBResult();
				newResult.id = game.GetScoreList()[i].GetUserName();
				newResult.score = game.GetScoreList()[i].GetValue();
				top3LbData.Add(newResult);
			}
			// For example, one stored score gives one real entry plus two "n.a" entries.
			if(game.GetScoreList().Count<3){
				int lastIndex = game.GetScoreList().Count;
				for(int i = lastIndex;i < 3;i++){
					LBResult newResult = new LBResult();
					newResult.id = "n.a";
					newResult.score = 0;
					top3LbData.Add(newResult);
				}
			}

			LBTray.inProgress = false;
			
		}
		
		public void OnException(Exception e)
		{
			App42Log.Console("Exception : "+e);
			top3LbData = new List<LBResult>();
			
			for(int i = 0;i < 3;i++){
				LBResult newResult = new LBResult();
				newResult.id = "n.a";
				newResult.score = 0;
				top3LbData.Add(newResult);
			}
			LBTray.inProgress = false;
		}
	}
	public class saveScoreCallback : App42CallBack {

		public void OnSuccess(object response){
			Game game = (Game)response;
			Debug.Log("gameName is " + game.GetName());
			for (int i=0;i<game.GetScoreList().Count;i++)
			{
				Debug.Log("userName is : "+ game.GetScoreList()[i].GetUserName());
				Debug.Log("score is : "+ game.GetScoreList()[i].GetValue());
				Debug.Log("scoreId is : "+ game.GetScoreList()[i].GetScoreId());
			}   
		}
		
		public void OnException(Exception e)
		{
			Debug.Log("Exception : "+e);
		}
	}
	public class getMyRankCallback : App42CallBack {
		
		public void OnSuccess(object response){
			Game game = (Game)response;
			Debug.Log("gameName is " + game.GetName());
			for (int i=0;i<game.GetScoreList().Count;i++)
			{
				Debug.Log("userName is : "+ game.GetScoreList()[i].GetUserName());
				Debug.Log("rank is : "+ game.GetScoreList()[i].GetRank());
				Debug.Log("score is : "+ game.GetScoreList()[i].GetValue());
				Debug.Log("scoreId is : "+ game.GetScoreList()[i].GetScoreId());
				// If several entries arrive, the last one's rank wins, prefixed with "#".
				myLbData.rank = "#"+game.GetScoreList()[i].GetRank();
				
			}
			LBTray.inProgress = false;
			
		}
		
		public void OnException(Exception e)
		{
			Debug.Log("Exception : "+e);
			// On failure the displayed rank becomes "N/A", and clearing inProgress lets the
			// coroutine go on.
			myLbData.rank = "N/A";
			LBTray.inProgress = false;
		}
	}
	
	public void Invite () {
		FB.AppRequest("Come and Join me playing Jammy Road!", callback: result => {
			Debug.Log(result.RawResult);
		});
	}
}
