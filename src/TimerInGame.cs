/*
 * Formats the music clock as minutes, seconds and milliseconds for a text field, though Awake
 * removes its object at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimerInGame : MonoBehaviour {

    public Text txt;

    void Awake()
    {
        DestroyImmediate(gameObject);
    }

    void Update()
    {
        txt.gameObject.SetActive(false);
        txt.text = ConvertTimer(GlobalWeapons.I.ennemis.bullets.papierAMusique.time);
    }

    private static string ConvertTimer(float time)
    {
        int minute = Mathf.FloorToInt(time / 60.0f);
        int second = Mathf.FloorToInt(time % 60.0f);
        // E.g. 75.25 s gives 1 minute, 15 seconds, 250 milliseconds.
        int millisecond = (int)(time * 1000);
        millisecond = millisecond % 1000;

        return Utils.ToTimeMMSSmmm(minute, second, millisecond);
    }
}
