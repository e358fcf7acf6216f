/*
 * Implements a hold-to-start gate. Pressing starts the AnimTimer coroutine, which shows "READY?"
 * then "GOOOOO!", starts play with GameStart, fades the text and calls EndTimer. Releasing the
 * press, or leaving the panel before the coroutine ends, runs StopTimer, which restores the paused
 * waiting state. If the game was truly paused when the component was enabled, the next press calls
 * GameStart at once with no countdown. A non-null anim marks a running countdown, and canPlay
 * blocks further presses once play has begun.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TimerBeforeStart : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{

    /// <summary>
    /// DELAY is the upper bound on timeAnim, PAUSE is each wait between phases, and
    /// TIME_SCALE_FADE_OUT lengthens the final fade relative to timeAnim.
    /// </summary>
    private static readonly float DELAY = 0.4f, PAUSE = 0.2f, TIME_SCALE_FADE_OUT = 1.5f;
    public float timeAnim = DELAY;
    public AnimationCurve curve = AnimationCurve.Linear(0, 0, 1f, 1f);
    public GameObject pan_startPlaying, pan_fingerAnim;
    public Pan backInGame;
    public GameObject go_textEvent;
    public CanvasGroup canvasGroup, fingerCanvasGroup;
    public Text txt_textEvent;

    public bool inAnim
    {
        get
        {
            return anim != null;
        }
    }

    private System.Collections.IEnumerator anim;

    private bool isHolding;

    public bool isStartGame = false;

    public bool canShoot = false;

    public bool canPlay = false;

    private bool instantGo;

    public bool allPanDisabled
    {
        get
        {
            // Returns true when no panel in panCanBlockPlay is active, including when the array is
            // empty.
            for (int i = 0; i < panCanBlockPlay.Length; i++)
            {
                if (panCanBlockPlay[i].gameObject.activeSelf)
                    return false;
            }
            return true;
        }
    }

    public Pan[] panCanBlockPlay;

    void Update()
    {
        // The finger hint is managed only while Menu's start panel is shown and no countdown runs.
        if (!Menu.I.pan_startPlaying.activeSelf || inAnim)
            return;

        // Keeps the finger hint visible exactly when no blocking panel is active.
        if (pan_fingerAnim.activeSelf)
        {
            if (!allPanDisabled)
            {
                pan_fingerAnim.SetActive(false);
            }
        }
        else
        {
            if (allPanDisabled)
            {
                pan_fingerAnim.SetActive(true);
            }
        }
    }

    void OnEnable()
    {
        // Each enable clears these flags, so a new press is needed before play.
        canPlay = false;
        canShoot = false;
        pan_fingerAnim.SetActive(true);
        ShowHelpUI(true);
        // A true pause leads to instantGo via ResetTimeScales, so the next press skips the
        // countdown.
        if (PapierAMusique.truePause)
            ResetTimeScales();
    }

    void OnDisable()
    {
        if (pan_fingerAnim != null)
            pan_fingerAnim.SetActive(false);
    }

    void ShowHelpUI(bool show)
    {
        // The top and help panels are touched only when isStartGame is set.
        if (!isStartGame)
            return;

        if (show)
            Menu.I.helpItems.UpdateStates(-1);

        Menu.I.pan_topUI.SetActive(show);
        Menu.I.pan_helpItems.SetActive(show);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Once GameStart has set canPlay, presses are ignored until OnEnable clears it.
        if (canPlay)
            return;

        if (!isHolding)
        {
            if (instantGo)
            {
                GameStart();
            }
            else
            {
                StartTimer();
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (isHolding && anim != null)
            StopTimer();
        isHolding = false;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Leaving the panel is ignored while Menu's UI is animating; a release still stops the
        // countdown.
        if (Menu.I.ui.inAnim)
            return;

        if (isHolding && anim != null)
            StopTimer();
        isHolding = false;
    }

    public void StartTimer()
    {
        SoundLibrary.instance.PlayReadyGo();

        pan_fingerAnim.SetActive(false);
        ShowHelpUI(false);
        Menu.I.pan_game.SetActive(true);
        if (Player.Current != null)
            Player.Current.papierAMusique.paused = false;
        canShoot = true;

        isHolding = true;
        // StartCoroutine runs AnimTimer up to its first yield, which clamps timeAnim, so
        // fullTimeAnim on the next line already sees the clamped value.
        StartCoroutine(anim = AnimTimer());
        GlobalWeapons.I.LockButtons(fullTimeAnim);
    }

    /// <summary>
    /// Undoes StartTimer's visible steps: shows the hint and help UI, hides the game panel,
    /// re-pauses the player and disables shooting.
    /// </summary>
    public void StopTimer()
    {
        if (anim != null)
        {
            StopCoroutine(anim);
            anim = null;
        }
        pan_fingerAnim.SetActive(true);
        ShowHelpUI(true);
        Menu.I.pan_game.SetActive(false);

        canShoot = false;
        if (Player.Current != null)
            Player.Current.papierAMusique.paused = true;

        go_textEvent.SetActive(false);

        SoundLibrary.instance.PlayBeginningAmbiance();
    }

    private void EndTimer()
    {
        // Clearing anim makes inAnim false, so Update resumes managing the finger hint.
        anim = null;
        isHolding = false;
        go_textEvent.SetActive(false);

        pan_startPlaying.SetActive(false);
        backInGame.gameObject.SetActive(true);
    }

    void StartMoving()
    {
        Player.Current.pmd.InitClickPos(Input.mousePosition);
    }

    void ResetTimeScales()
    {
        print("Reset Time Scales");
        instantGo = true;
    }

    void GameStart()
    {
        // Without a countdown, this repeats StartTimer's visible steps and finishes through
        // EndTimer directly.
        if(instantGo)
        {
            pan_fingerAnim.SetActive(false);
            ShowHelpUI(false);
            Menu.I.pan_game.SetActive(true);
            if(Player.Current!=null) Player.Current.papierAMusique.paused = false;
            canShoot = true;
            EndTimer();
            instantGo = false;
        }
        isHolding = false;
        canPlay = true;
        
        // Both paths end here: play is allowed, the true pause is cleared and the click position
        // is initialised with true.
        if (PapierAMusique.truePause)
            PapierAMusique.truePause = false;
        Menu.I.pan_game.SetActive(true);
        Player.Current.pmd.InitClickPos(Input.mousePosition, true);
    }

    public void SetText(string text)
    {
        txt_textEvent.text = text;
    }

    public float fullTimeAnim
    {
        get
        {
            // With timeAnim 0.4 this gives 0.8 + 0.4 = 1.2 s, matching when AnimTimer calls
            // GameStart after two PAUSE waits and two timeAnim ramps.
            return timeAnim*2f + PAUSE*2f + (timeAnim<DELAY ? (DELAY-timeAnim)*2f : 0f);
        }
    }

    IEnumerator AnimTimer()
    {
        Vector3 fromS = Vector3.zero;
        txt_textEvent.transform.localScale = fromS;
        Vector3 toS = Vector3.one;
        float fromA = 0f;
        canvasGroup.alpha = fromA;
        float toA = 1f;
        float lerp = 0;

        if(timeAnim>DELAY) timeAnim=DELAY;
        float rest = DELAY-timeAnim;

        // Records the pointer position at the start of the countdown.
        StartMoving();

        txt_textEvent.text = "READY?";
        go_textEvent.SetActive(true);
        yield return new WaitForSeconds(PAUSE);

        while (lerp < 1f)
        {
            // lerp grows by deltaTime/timeAnim, so each ramp lasts about timeAnim seconds.
            lerp += 1f / timeAnim * Time.deltaTime;
            canvasGroup.alpha = fromA + (toA - fromA) * curve.Evaluate(lerp);
            txt_textEvent.transform.localScale = fromS + (toS - fromS) * curve.Evaluate(lerp);
            yield return 0;
        }

        yield return new WaitForSeconds(PAUSE);

        txt_textEvent.transform.localScale = fromS;
        lerp = 0;
        txt_textEvent.text = "GOOOOO!";
        while (lerp < 1f)
        {
            lerp += 1f/timeAnim * Time.deltaTime;
            txt_textEvent.transform.localScale = fromS + (toS-fromS) * curve.Evaluate(lerp);
            yield return 0;
        }

        // Play starts before the fade-out, so the text fades while the game already runs.
        GameStart();

        lerp = 0;
        while (lerp < 1f)
        {
            // The fade lasts timeAnim*1.5, for example 0.6 s when timeAnim is 0.4.
            lerp += 1f/(timeAnim*TIME_SCALE_FADE_OUT) * Time.deltaTime;
            canvasGroup.alpha = toA + (fromA - toA) * curve.Evaluate(lerp);
            yield return 0;
        }

        txt_textEvent.transform.localScale = fromS;
        EndTimer();
    }
}
