/*
 * Shows a cooldown on a button. StartReloading disables the CanvasGroup and runs a coroutine on
 * GlobalWeapons.I that empties the panel's fill over duration seconds of the chosen clock. End
 * then re-enables the button and calls onEnd. A lock keeps the button disabled and full even after
 * the countdown.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

class ReloadingButton : MonoBehaviour
{
    [SerializeField]
    private Image _reloadPanel;
    [SerializeField]
    private CanvasGroup _canvasGroup;

    private Action _onEnd;
    private Coroutine _c;
    private bool _locked = false;

    public void StartReloading(float duration, PapierAMusique.Mode mode, Action onEnd = null)
    {
        _locked = false;
        _onEnd = onEnd;
        _canvasGroup.interactable = false;
        // A running countdown is stopped first, on GlobalWeapons.I where it was started; its onEnd
        // has already been replaced and is not called.
        if (_c != null)
        {
            GlobalWeapons.I.StopCoroutine(_c);
            _c = null;
        }
        _c = GlobalWeapons.I.StartCoroutine(Reload(duration, mode));
    }

    public void LockReloading()
    {
        _locked = true;
        _canvasGroup.interactable = false;
        ActualizeReloading(1f);
    }
    public void UnlockReloading()
    {
        _locked = false;
        if (_c == null)
        {
            _canvasGroup.interactable = true;
            ActualizeReloading(0f);
        }
    }
    public void Stop()
    {
        if (_c != null)
        {
            GlobalWeapons.I.StopCoroutine(_c);
            _c = null;
        }
        // End still runs, so onEnd fires even when stopped early.
        End();
    }

    IEnumerator Reload(float duration, PapierAMusique.Mode mode)
    {
        _canvasGroup.interactable = false;
        float reload = 0;
        float start = PapierAMusique.I(mode).time;
        float iDuration = 1f / duration;
        while (reload < duration)
        {
            reload = PapierAMusique.I(mode).time - start;
            // With duration 2, 0.5 s elapsed gives a fill of 1 - 0.25 = 0.75.
            ActualizeReloading(1f - reload * iDuration);
            yield return false;
        }
        End();
    }

    void End()
    {
        _c = null;
        if (_locked)
        {
            LockReloading();
        }
        else
        {
            UnlockReloading();
        }
        if (_onEnd != null)
            _onEnd();
    }

    void ActualizeReloading(float progress)
    {
        _reloadPanel.fillAmount = progress;
    }
}
