using UnityEngine;
using UnityEngine.UI;

public class CheckTimer : MonoBehaviour {
    public Button.ButtonClickedEvent callback;

    // tick Time
    float lastTimeCheck;
    private void Start()
    {
        Set_LastTime();
    }

    // Check every second if time elapsed
    private void LateUpdate()
    {
        // This fires at most once per frame after more than one second. Drift accumulates because
        // the base resets to the firing time.
        if (Time.time - lastTimeCheck > 1)
            TickSeconds();
    }

    private void Set_LastTime()
    {
        lastTimeCheck = Time.time;
    }

    // Call function if new second
    void TickSeconds()
    {
        callback.Invoke();
        Set_LastTime();
    }
}
