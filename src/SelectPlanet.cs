/*
 * Clicking an unlocked planet plays a click sound with a callback that loads the in-game screen,
 * while a locked planet only plays its locked sound.
 */
using UnityEngine;

public class SelectPlanet : MonoBehaviour
{
    public RefAudioClip sfx_click, sfx_locked;
    public int planetID;
    public bool locked = true;

    void OnMouseUpAsButton()
    {
        if (!locked)
        {
            SoundEventManager.I.Play(sfx_click, ClickPlanet, 0f);
        }
        else
        {
            SoundEventManager.I.Play(sfx_locked, 0f);
        }
    }

    void ClickPlanet()
    {
        LoadingScreen.Go_LoadingScreen(LoadingScreen.LoadingTo.InGame);
    }
}
