/*
 * Keeps a static running score and a combo multiplier that grows when score increases come within
 * 0.5 s of music time of each other, and decays in Update once they stop. The static score setter
 * reaches instance state through I, which finds and caches the scene's Score on first use.
 * AddScore scales each increment by the multiplier, clamps the total and refreshes both number
 * displays. Multiplier milestones raise tier messages through CheckTextEvent and ShowTextEvent,
 * and Message shows level text or the boss warning on the same panels. ResetScore clears the
 * score, the multiplier and the milestone progress together.
 */
using UnityEngine;
using UnityEngine.UI;

public class Score : MonoBehaviour {

    private static Score _I;
    public static Score I
    {
        get
        {
            // The lookup runs only while the cached reference is null, so it stays null if no
            // Score exists in the scene.
            if (_I == null) { _I = FindObjectOfType<Score>(); }
            return _I;
        }
    }

    [Header("Score")]
    public TextNumbers txt_score;
    public TextNumbers txt_multiplicator;

    [Header("Text Event")]
    public GameObject go_txtEvent;
    public GameObject go_warning;
    public Text txt_txtEvent;
    public enum TextType
    {
        Score,
        Rage,
        PowerUp,
        Bonus
    }

    [Header("Translations")]
    public string _powerUpInfo;
    public string[] _scoreInfoPerTier;

    private float _timeResetMultiplicator = 0.5f;
    private float _lastTimeIncrScore;
    private int _multiplicator = 1;
    private int _palierEvent;

    /// <summary>
    /// Ten-digit ceiling, applied by AddScore.
    /// </summary>
    private static readonly long MAX_SCORE_VALUE = 9999999999;
    private static long _score;
    public static long score
    {
        get { return _score; }
        set
        {
            if (Player.Current != null)
            {
                // The multiplier rises only when both the old and new score are positive and the
                // previous set was within the window; e.g. last increase at 10.2 s, now 10.6 s,
                // gives 0.4 ≤ 0.5, so multiplier goes up. Setting 0 never counts.
                if (_score > 0 && value > 0 && Player.Current.papierAMusique.time - I._lastTimeIncrScore <= I._timeResetMultiplicator)
                {
                    // Restarting the decay timer leaves the 0.5 s idle check in Update as the gate
                    // for the next decrement.
                    I.currentTimeDecrement = I._timeResetMultiplicator;
                    I.lastCheckDecrement = 0;
                    I._multiplicator++;
                    I.CheckTextEvent();
                }

                // Every set stamps the time, including resets and decreases.
                I._lastTimeIncrScore = Player.Current.papierAMusique.time;
            }
            else
                I._lastTimeIncrScore = 0;

            _score = value;
        }
    }

    public void CheckTextEvent()
    {
        bool milestoneReached = false;
        // Tiers sit at 25, 50, 100, 200 and 400, and _palierEvent counts those passed, so each
        // fires once per reset; the index passed on is 1 to 5.
        if (_multiplicator >= 25 && _palierEvent == 0) { milestoneReached = true; }
        else if (_multiplicator >= 50 && _palierEvent == 1) { milestoneReached = true; }
        else if (_multiplicator >= 100 && _palierEvent == 2) { milestoneReached = true; }
        else if (_multiplicator >= 200 && _palierEvent == 3) { milestoneReached = true; }
        else if (_multiplicator >= 400 && _palierEvent == 4) { milestoneReached = true; }

        if (milestoneReached)
        {
            _palierEvent++;
            ShowTextEvent(TextType.Score, _palierEvent);
        }
    }
    public void ShowTextEvent(TextType type, int id = -1)
    {
        // While a message is showing, a new one is dropped, but a score tier still counts as
        // passed.
        if (go_txtEvent.activeSelf)
            return;

        // Rage and Bonus change no text, so the panel reappears with whatever it last held.
        switch (type)
        {
            case TextType.Score:
                txt_txtEvent.text = _scoreInfoPerTier[id];
                SoundLibrary.instance.PlayInGameSound("MessageScore", 0f);
                break;
            case TextType.PowerUp:
                txt_txtEvent.text = _powerUpInfo;
                SoundLibrary.instance.PlayInGameSound("MessagePowerUp", 0f);
                break;
        }

        go_txtEvent.SetActive(true);
    }


    private float currentTimeDecrement;
    private float lastCheckDecrement;
    private float speedDecrement = 200.0f;

    private void Update()
    {
        // Decay steps once per interval after 0.5 s without an increase.
        if (Player.Current != null && _multiplicator > 1 &&
            Player.Current.papierAMusique.time - _lastTimeIncrScore > _timeResetMultiplicator &&
            Player.Current.papierAMusique.time > lastCheckDecrement + currentTimeDecrement)
        {
            _multiplicator--;
            if (_multiplicator<1) { _multiplicator = 1; }

            lastCheckDecrement = Player.Current.papierAMusique.time;

            txt_multiplicator.Number = _multiplicator;
            // Interval is deltaTime × 200 / multiplier, so high combos fall faster: deltaTime
            // 0.016 at ×10 gives 0.32 s, at ×40 gives 0.08 s.
            currentTimeDecrement = Player.Current.papierAMusique.deltaTime * speedDecrement / _multiplicator;
        }
    }


    public void AddScore(int incr)
    {
        // E.g. score 9999999990, incr 5, ×3 adds 15, which overshoots, so the score is set to the
        // ceiling.
        if (score + incr * _multiplicator <= MAX_SCORE_VALUE)
            score += incr * _multiplicator;
        else
            score = MAX_SCORE_VALUE;
        txt_multiplicator.Number = _multiplicator;
        txt_score.Number = score;
    }

    public void ResetScore()
    {
        score = 0;
        txt_score.Number = score;
        ResetMultiplicator();
    }

    public void ResetMultiplicator()
    {
        _multiplicator = 1;
        _lastTimeIncrScore = 0;
        _palierEvent = 0;
        txt_multiplicator.Number = _multiplicator;
    }

    public void Message(IMessageLevel ml)
    {
        // Boss warnings use their own object; other messages skip the busy check in ShowTextEvent
        // and overwrite the panel text.
        if (ml.isWarningBoss)
        {
            go_warning.SetActive(true);
        }
        else
        {
            txt_txtEvent.text = ml.Message;
            go_txtEvent.SetActive(true);
        }
    }
}
