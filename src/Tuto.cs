using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tutorial overlay. Each tutorial is a list of step panels shown one at a time inside pan_base.
/// Tuto_NextStep starts a tutorial or moves it on a step; after its last step the overlay closes
/// and the tutorial is not started again in this session unless forced.
/// </summary>
public class Tuto : MonoBehaviour {

    public enum TutoType { Shop }

    [Serializable]
    public class Steps {
        public TutoType type;
        public GameObject[] steps;
    }

    public GameObject pan_base;
    public List<Steps> tutos = new List<Steps>();

    static readonly HashSet<TutoType> done = new HashSet<TutoType>();
    Steps current;
    int step;

    public void Tuto_NextStep(TutoType type, bool force) {
        if (current == null || current.type != type) {
            if (done.Contains(type) && !force)
                return;
            current = tutos.Find(t => t.type == type);
            if (current == null)
                return;
            step = 0;
        } else {
            step++;
        }
        for (int i = 0; i < current.steps.Length; i++)
            current.steps[i].SetActive(i == step);
        if (step >= current.steps.Length) {
            done.Add(type);
            current = null;
            pan_base.SetActive(false);
            return;
        }
        pan_base.SetActive(true);
    }

    /// <summary>For the overlay's "next" button.</summary>
    public void Click_Next() {
        if (current != null)
            Tuto_NextStep(current.type, true);
    }
}
