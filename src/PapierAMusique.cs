using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// "Sheet music": the game clocks, one per Mode, kept across scenes. Each clock counts its own
/// time and beats it into ticks of timeTick seconds; gameplay counts ticks, and anything that moves
/// per frame uses the deltaTime of its clock.
/// The Normal clock's pause holds every game clock (Normal, Freezable, Ui), and so does the user
/// pause (truePause). The Demo clock is never held. Demo ticks (tickCallbacks_demo) run on every
/// clock even while it is held: they drive menu and demo previews.
/// </summary>
public class PapierAMusique : MonoBehaviour
{
    /// <summary>
    /// Normal: the player's ships and weapons. Freezable: what a Freeze stops (enemies). Demo: menu
    /// previews, never paused. Ui: in-game interface animations.
    /// </summary>
    public enum Mode
    {
        Normal,
        Freezable,
        Demo,
        Ui,
    }

    /// <summary>
    /// Note lengths. The int value is the length in ticks: a double croche is one tick.
    /// </summary>
    public enum TimeUnit
    {
        DoubleCroche = 1,
        Croche = 2,
        Noire = 4,
        Blanche = 8,
        Ronde = 16,
    }

    /// <summary>Time scale during the player's explosion (SlowDeath).</summary>
    const float SLOW_DEATH_SCALE = 0.25f;
    /// <summary>How long a Freeze stops the clock, in real seconds.</summary>
    const float FREEZE_TIME = 3f;

    static readonly PapierAMusique[] clocks = new PapierAMusique[4];
    static readonly List<KeyValuePair<Coroutine, MonoBehaviour>> links = new List<KeyValuePair<Coroutine, MonoBehaviour>>();

    /// <summary>
    /// The clock of that mode, created on first use on its own object that survives scene loads.
    /// </summary>
    public static PapierAMusique I(Mode mode)
    {
        PapierAMusique p = clocks[(int)mode];
        if (!p)
        {
            GameObject go = new GameObject("PapierAMusique " + mode);
            DontDestroyOnLoad(go);
            p = go.AddComponent<PapierAMusique>();
            p.mode = mode;
            clocks[(int)mode] = p;
        }
        return p;
    }

    /// <summary>
    /// The game pause, that is the Normal clock's pause, which holds every game clock. Set after a
    /// ship death and at game over; unpausing the Normal clock resumes them all.
    /// </summary>
    public static bool Paused
    {
        get { return I(Mode.Normal).paused; }
        set { I(Mode.Normal).paused = value; }
    }

    /// <summary>
    /// The user pause (pause menu, game-over offer): every game clock is held while it is set.
    /// </summary>
    public static bool truePause { get; set; }

    /// <summary>
    /// Restarts every clock at time 0, stops the linked coroutines, and pauses the game until the
    /// countdown unpauses the Normal clock.
    /// </summary>
    public static void Reset()
    {
        foreach (var l in links)
        {
            if (l.Value)
                l.Value.StopCoroutine(l.Key);
        }
        links.Clear();
        for (int i = 0; i < clocks.Length; i++)
        {
            PapierAMusique p = I((Mode)i);
            p.time = 0;
            p.deltaTime = 0;
            p.accumulated = 0;
            p.accumulatedDemo = 0;
        }
        Paused = true;
    }

    /// <summary>
    /// Clears the death slow-down and any freeze on every clock.
    /// </summary>
    public static void ResetTimeScales()
    {
        for (int i = 0; i < clocks.Length; i++)
        {
            PapierAMusique p = I((Mode)i);
            p.deathScale = 1f;
            p.freezeLeft = 0;
        }
    }

    /// <summary>
    /// Registers a coroutine started on host, so that Reset stops it there.
    /// </summary>
    public static void Link(Coroutine c, MonoBehaviour host)
    {
        links.Add(new KeyValuePair<Coroutine, MonoBehaviour>(c, host));
    }

    public Mode mode;
    /// <summary>Seconds per tick.</summary>
    public float timeTick = 0.0390625f;
    /// <summary>Per-clock pause; the Normal clock's also holds the other game clocks.</summary>
    public bool paused;

    /// <summary>Clock time in seconds; it does not advance while the clock is held.</summary>
    public float time { get; private set; }
    /// <summary>This frame's step of the clock: 0 while held, scaled by SlowDeath and Freeze.</summary>
    public float deltaTime { get; private set; }

    /// <summary>Raised once per tick while the clock runs, with the clock time of that tick.</summary>
    public event Action<float> tickCallbacks;
    /// <summary>Raised once per tick of real time, even while the clock is held.</summary>
    public event Action<float> tickCallbacks_demo;

    float accumulated;
    float accumulatedDemo;
    float deathScale = 1f;
    float freezeLeft;

    /// <summary>True while this clock does not advance.</summary>
    bool held
    {
        get
        {
            if (paused)
                return true;
            if (mode == Mode.Demo)
                return false;
            return truePause || (mode != Mode.Normal && I(Mode.Normal).paused);
        }
    }

    /// <summary>Slows the clock during the player's explosion.</summary>
    public void SlowDeath()
    {
        deathScale = SLOW_DEATH_SCALE;
    }

    public void BackToNormal()
    {
        deathScale = 1f;
    }

    /// <summary>Stops the clock for FREEZE_TIME seconds of play.</summary>
    public void Freeze()
    {
        freezeLeft = FREEZE_TIME;
    }

    void Update()
    {
        float dt = Time.deltaTime;

        accumulatedDemo += dt;
        while (accumulatedDemo >= timeTick)
        {
            accumulatedDemo -= timeTick;
            if (tickCallbacks_demo != null)
                tickCallbacks_demo(time);
        }

        if (held)
        {
            deltaTime = 0;
            return;
        }
        float scale = deathScale;
        if (freezeLeft > 0)
        {
            freezeLeft -= dt;
            scale = 0;
        }
        deltaTime = dt * scale;
        time += deltaTime;
        accumulated += deltaTime;
        while (accumulated >= timeTick)
        {
            accumulated -= timeTick;
            if (tickCallbacks != null)
                tickCallbacks(time - accumulated);
        }
    }
}
