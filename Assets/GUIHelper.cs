/*
 * Handles the UI buttons: starting a run (with a tutorial on the first run, tracked in PlayerPrefs
 * "tutorial"), toggling persisted audio, showing a rewarded ad that continues the game, opening
 * the platform leaderboard and reloading the scene. The static isTutorial flag is read by
 * CarMovement and GateMovement. ContinueGame clears the stop and pause flags, opens every gate and
 * calls CarMovement.Continue.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.SocialPlatforms;

public class GUIHelper : MonoBehaviour {

	public GameObject waitFader;
	public Sprite audioOn;
	public Sprite audioOff;
	public Image audioBtn;
	public Animator guiAnimator;

	public GameObject[] remove;
	public GameObject[] show;

	public CarMovement CM;
	public GateMovement GM;

    public GameObject continueText;
	public GameObject noadBubble;
    public static bool isTutorial = false;
    public void _OpenUrl(string url)
	{
		Application.OpenURL (url);
	}

	public void RemoveADsBUY()
	{
		// Only shows the wait overlay.
		waitFader.SetActive (true);
	}

	public void IapRestore()
	{
		waitFader.SetActive (true);
	}

	public void ShowAd()
	{
		// If no ad is ready, the bubble appears and this object's button is disabled.
		if(Advertisement.IsReady("rewardedVideo")) {
			var options = new ShowOptions {resultCallback = HandleShowResult};
			Advertisement.Show("rewardedVideo", options);
		}
		else
		{
			noadBubble.SetActive(true);
			GetComponent<Button>().interactable = false;
		}
	}

	private void HandleShowResult (ShowResult result)
	{
		switch (result) {
		// Only a finished ad continues the game; a skipped or failed ad changes nothing.
		case ShowResult.Finished:
			Debug.Log("The ad was successfully shown.");
			ContinueGame();
			break;
		case ShowResult.Skipped:
			Debug.Log("The ad was skipped before reaching the end.");
			break;
		case ShowResult.Failed:
			Debug.LogError("The ad failed to be shown.");
			break;
		}
	}
	public void ShowLeaderboards()
	{

		Social.ShowLeaderboardUI ();	
	}
	public void ContinueGame()
	{
        continueText.SetActive(true);
		CM.GameStopped = false;
		CM.GamePaused = false;
		// With all gates open, cars reaching the gate band pass instead of crashing until the
		// player taps a gate.
		GM.isOpen[0] = GM.isOpen [1] = GM.isOpen [2] = GM.isOpen [3] = true;
		CM.firtsTap = false;
		CM.Continue ();
		_Run ();
	}
	public void _Toggle()
	{
		// Flips each object's active state instead of forcing it.
		for (int i = 0; i < remove.Length; i ++) {
			remove[i].SetActive(!remove[i].activeSelf);
		}
		for (int i = 0; i < show.Length; i ++) {
			show[i].SetActive(!show[i].activeSelf);
		}
	}

	private void SetUpAudioStuff()
	{
		// A missing key defaults to 1, which means audio is on.
		bool audio = PlayerPrefs.GetInt ("audio", 1) == 1;
		if (audio) {
			audioBtn.sprite = audioOn;
			AudioListener.volume = 1;
		} else {
			audioBtn.sprite = audioOff;
			AudioListener.volume = 0;
		}
	}

	public void _ToggleAudio()
	{
		// Flips the stored value between 1 and 0 and then applies it.
		PlayerPrefs.SetInt ("audio", PlayerPrefs.GetInt ("audio", 1) == 1 ? 0 : 1);
		SetUpAudioStuff ();
	}

	public void _Run()
	{
		for (int i = 0; i < remove.Length; i ++) {
			remove[i].SetActive(false);
		}
		for (int i = 0; i < show.Length; i ++) {
			show[i].SetActive(true);
		}
	}

	public void _RestartGame()
	{
        Application.LoadLevel(0);
    }

    public void _StartGame()
    {

        _Run();
        GameObject.Find("bgmusic").GetComponent<AudioSource>().volume = .1f;
        // Only the first run shows the tutorial, because the flag is saved as 1 at once.
        if (PlayerPrefs.GetInt("tutorial", 0) == 0)
        {

            guiAnimator.SetTrigger("startTutorial");
            isTutorial = true;
            PlayerPrefs.SetInt("tutorial", 1);
        }
        else
        {
            guiAnimator.SetTrigger("startGame");
            isTutorial = false;
        }
		CM.GamePaused = CM.GameStopped = false;
		// Clears the cars already on the road before spawning resumes through ResetRoad.
		CM.EmptyRoad ();
		
	}

	void Awake()
	{
		// Audio setup runs only where an audio button is assigned.
		if (audioBtn) 
		{
			SetUpAudioStuff();
		}
        Social.localUser.Authenticate(null);
	}
}
