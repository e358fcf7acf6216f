/*
 * Runs the end-of-run screens: a pre-game-over panel with a countdown that offers a rewarded video
 * to continue, and the final game-over panel. Go_GameOver picks which panel to show from the
 * continue count, then sets both progress bars from the enemy spawner's progress. The AnimTimer
 * coroutine, held in animTimer, drains img_timer and opens the game-over panel when it runs out.
 * The skip, hide and video paths stop it first. A finished video revives the player and marks the
 * extra life as used, so later deaths skip the offer until Show_GameOver resets the flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using System.Collections;

public class GameOver : MonoBehaviour {

	[Header("Pre GameOver")]
	public GameObject pan_preGO;
	public Image img_timer;
	[SerializeField] float _initTimerValue = 5f;
	/// <summary>
	/// Counts pre-panel offers. Show_PreGameOver increments it and Show_GameOver sets it back to
	/// zero.
	/// </summary>
	int _nbContinue = 0;
	int _maxNbContinue = 2;
    public Slider preGO_progressBar;
    public Text txt_preGoProgress;
    /// <summary>
    /// Freezes the countdown's progress without stopping the coroutine. It is paired with disabling
    /// Button.
    /// </summary>
    bool pauseTimer = false;
    public AdvancedButton Button;

    [Header("GameOver")]
    public GameObject pan_GO;
    public Slider GO_progressBar;
    public Text txt_GoProgress;

	public float waitEndPopupAnim = 0.5f;

	AnimationCurve curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
	IEnumerator animTimer = null;
	
	void Skip_PreGO()
	{
		if(animTimer != null)
		{
			StopCoroutine(animTimer);
			animTimer = null;
		}
		Show_GameOver();
	}
	
	void Init()
	{
        RestoreTimer();
		img_timer.fillAmount = 1f;
		// Keeping the enumerator lets StopCoroutine cancel this exact run later.
		StartCoroutine(animTimer = AnimTimer());
	}

	public void Go_GameOver()
	{
		if(_nbContinue < _maxNbContinue) Show_PreGameOver();
		else Show_GameOver();
        SetProgressBars();
	}

    void SetProgressBars()
    {
        float val = Menu.I.ennemySP.progress;
        preGO_progressBar.value = GO_progressBar.value = val;
        // From 50% up, the label sits over the filled part of the bar; below that, over the
        // unfilled part. For example, 0.3 anchors it from x 0.3 to 1 and shows "30%".
        if(val >= 0.5f)
        {
            txt_preGoProgress.rectTransform.anchorMin = txt_GoProgress.rectTransform.anchorMin = new Vector2(0f, 0f);
            txt_preGoProgress.rectTransform.anchorMax = txt_GoProgress.rectTransform.anchorMax = new Vector2(val, 1f);
            txt_preGoProgress.rectTransform.offsetMin = txt_GoProgress.rectTransform.offsetMin = new Vector2(0f, 2f);
            txt_preGoProgress.rectTransform.offsetMax = txt_GoProgress.rectTransform.offsetMax = new Vector2(0f, -2f);
        }else
        {
            txt_preGoProgress.rectTransform.anchorMin = txt_GoProgress.rectTransform.anchorMin = new Vector2(val, 0f);
            txt_preGoProgress.rectTransform.anchorMax = txt_GoProgress.rectTransform.anchorMax = new Vector2(1f, 1f);
            txt_preGoProgress.rectTransform.offsetMin = txt_GoProgress.rectTransform.offsetMin = new Vector2(0f, 2f);
            txt_preGoProgress.rectTransform.offsetMax = txt_GoProgress.rectTransform.offsetMax = new Vector2(0f, -2f);
        }
        txt_preGoProgress.text = txt_GoProgress.text = Mathf.RoundToInt(val * 100) + "%";
    }

	public void Reset_preGameOver()
	{
		_nbContinue = 0;
		PlayerLifes.UsedExtraLife = false;
	}

	public void Show_PreGameOver()
	{
		SoundLibrary.instance.PlayGameOverMusic();
		SoundLibrary.instance.PauseMusicTrack();
		PapierAMusique.Paused = true;
		PapierAMusique.truePause = true;
		_nbContinue++;
		// The counter is already incremented when this falls through to the final screen because
		// the extra life was used or no video is ready.
		if (PlayerLifes.UsedExtraLife || !VideoReward.Instance.IsReady())
		{
			Show_GameOver();
		}else
		{
			Init();
			pan_preGO.SetActive(true);
		}
	}

	public void Show_GameOver()
	{
		SoundLibrary.instance.PlayGameOverMusic();
		CommonAnalytics.TrackGameOver(LevelSelector.levelInfo);
		Menu.I.ennemySP.enabled = false;
		PlayerStats.FinishGame(false);
		// Clears the continue count and the extra-life flag, so the next run can offer a continue
		// again.
		Reset_preGameOver();
		pan_GO.SetActive(true);
	}

    public void PauseTimer()
    {
        pauseTimer = true;
        Button.interactable = false;
    }

    void RestoreTimer()
    {
        pauseTimer = false;
        Button.interactable = true;
    }

	public void Hide_PreGameOver()
	{
		if(animTimer != null)
		{
			StopCoroutine(animTimer);
			animTimer = null;
		}
        PauseTimer();
		pan_preGO.SetActive(false);
	}

	public void Hide_GameOver()
	{
		pan_GO.SetActive(false);
	}

	public void Video_SecondChance()
	{
		if(animTimer != null)
		{
			StopCoroutine(animTimer);
			animTimer = null;
		}
		if(VideoReward.Instance.IsReady())
		{
			PluginScript.Instance.track("PreGameOver/" + CommonAnalytics.GetLevelTrack(LevelSelector.levelInfo) + "/Continue");
			VideoReward.Instance.Show(Video_SecondChance_CallBack);
		}else
		{
			// With no video available, the player sees a message and goes straight to the final
			// screen.
			Menu.I.topUI.helpButton.ClickHelp(TextManager.translate["res_UnityAds_novideoavaible"]);
			Hide_PreGameOver();
			Show_GameOver();
            RestoreTimer();
		}
	}

	public void Video_SecondChance_CallBack(ShowResult result)
	{
        // Sets pauseTimer back to false and re-enables Button before acting on the ad result.
        RestoreTimer();
		switch(result)
		{
			case ShowResult.Failed : 
				Menu.I.topUI.helpButton.ClickHelp(TextManager.translate["res_UnityAds_novideoavaible"]); 
				CommonAnalytics.TrackUnityAdsFailed("PreGameOver/Continue");
				Hide_PreGameOver(); 
				Show_GameOver(); 
				break;
			case ShowResult.Skipped : 
				Menu.I.topUI.helpButton.ClickHelp(TextManager.translate["res_UnityAds_novideoavaible"]); 
				CommonAnalytics.TrackUnityAdsSkipped("PreGameOver/Continue");
				Hide_PreGameOver(); 
				Show_GameOver(); 
				break;
			case ShowResult.Finished :
				CommonAnalytics.TrackUnityAdsReward("PreGameOver/Continue");
				SecondChance(); 
				break;
		}
	}
	
	void SecondChance()
	{
		SoundLibrary.instance.ResumeInGameMusic();
		// Starts at a random ship and steps forward, wrapping around, until it finds one with a
		// positive pref_nbShip. For example, with 4 ships, a start of 3 and ship 3 at zero, it
		// moves to ship 0.
		int ship = Random.Range(0, Data.nbShips);
		while(Data.I.pref_nbShip[ship] <= 0)
			ship = (ship+1)%Data.nbShips;
		Player.Current = Menu.I.players[0];
		// The current laser object is destroyed before the new weapon is set.
		if(Player.Current.currentLaser != null)
		{
			Destroy(Player.Current.currentLaser.gameObject);
			Player.Current.currentLaser = null;
		}
		Player.Current.SetShipWeapon(ship);
		PlayerLifes.UsedExtraLife = true;
		Player.Current.Revive(ship);
        Menu.I.ChangeUISide(Data.I.pref_uiMode.val);
		Hide_PreGameOver();
		Menu.I.timerBeforeStart.isStartGame = false;
		Menu.I.pan_startPlaying.SetActive(true);
	}

    public void RetryLevel()
    {
        Hide_GameOver();
        Menu.I.GameOver2Game();
    }

    public void BackToHome()
    {
        Hide_GameOver();
        Menu.I.GameOver2Menu();
    }

	IEnumerator AnimTimer()
	{
		yield return new WaitForSeconds(waitEndPopupAnim);
		float from = 1f;
		float to = 0f;
		float lerp = 0f;
		while(lerp < 1)
		{
            // Each frame adds deltaTime divided by _initTimerValue, so with 5 the fill goes from 1
            // to 0 over five unpaused seconds, after the waitEndPopupAnim delay.
            if(!pauseTimer) lerp += 1f / _initTimerValue * Time.deltaTime;
			img_timer.fillAmount = from+(to-from)*curve.Evaluate(lerp);
			yield return 0;
		}
		// The handle is cleared first, so Hide_PreGameOver does not try to stop this finished
		// coroutine.
		animTimer = null;
		Hide_PreGameOver();
		Show_GameOver();
	}
}
