using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The rage gauge. Bonuses fill it; when full, rage starts: every Func in OnRagOn is called and the
/// Action it returns is kept, the gauge drains over duration seconds of the Normal clock, and the
/// kept Actions are called when rage ends. While rag is set every ship's weapon fires.
/// </summary>
public class RagBar : MonoBehaviour {

    static RagBar I_;
    public static RagBar I {
        get {
            if (!I_) I_ = FindObjectOfType<RagBar>();
            return I_;
        }
    }

    public Slider gauge;
    public Image fill;
    /// <summary>Gauge value that starts rage.</summary>
    public float max = 1f;
    /// <summary>Rage length in seconds.</summary>
    public float duration = 5f;

    public List<Func<Action>> OnRagOn = new List<Func<Action>>();

    public bool rag { get; private set; }

    float value;
    List<Action> restore = new List<Action>();

    public void Bonus(float amount) {
        if (rag)
            return;
        value = Mathf.Min(value + amount, max);
        Show();
        if (value >= max)
            StartRag();
    }

    void StartRag() {
        rag = true;
        restore.Clear();
        foreach (Func<Action> f in OnRagOn.ToArray())
            restore.Add(f());
    }

    void StopRag() {
        rag = false;
        value = 0;
        Show();
        foreach (Action a in restore)
            a();
        restore.Clear();
    }

    void Update() {
        if (!rag)
            return;
        value -= max * PapierAMusique.I(PapierAMusique.Mode.Normal).deltaTime / duration;
        Show();
        if (value <= 0)
            StopRag();
    }

    void Show() {
        float f = value / max;
        if (gauge != null) gauge.value = f;
        if (fill != null) fill.fillAmount = f;
    }
}
