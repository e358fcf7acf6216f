using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The daily-quest list, built like QuestsGraphicalSpawn. It also runs the daily reset: 12 hours
/// after pref_quests_daily_reset_date (the time timerReset counts down to), or when the quests were
/// never reset, every quest gets ResetForDaily and the date becomes now.
/// </summary>
public class DailyQuestsGraphicalSpawn : MonoBehaviour {
    public QuestsItem prefab;
    public RectTransform parent;
    public Quests q;
    public UI ui;

    public List<QuestsItem> lst = new List<QuestsItem>();

    void Start() {
        q.Awake();
        CheckReset();
        int n = q.items.Count;
        float N = n;
        for (int i = 0; i < n; i++) {
            QuestsItem batline = Instantiate(prefab);
            batline.rt.SetParent(parent);
            batline.rt.offsetMax = batline.rt.offsetMin = Vector2.zero;
            batline.rt.anchorMin = new Vector2(0, 1f - (i + 1) / N);
            batline.rt.anchorMax = new Vector2(1, 1f - (i + 0) / N);
            batline.rt.localScale = Vector3.one;
            batline.gameObject.layer = parent.gameObject.layer;
            batline.item = q.items[i];
            batline.indice = i;
            batline.ui = ui;
            batline.enabled = true;
            lst.Add(batline);
        }
    }

    void LateUpdate() {
        CheckReset();
        int n = q.items.Count;
        parent.sizeDelta = new Vector2(0, (parent.parent as RectTransform).rect.size.y * n / 5f);
    }

    void CheckReset() {
        if (DateTime.Now < Data.I.pref_quests_daily_reset_date.val.AddMinutes(720)) {
            for (int i = 0; i < q.items.Count; i++)
                if (q.maxrang.f[i] != 0)
                    return;
        }
        for (int i = 0; i < q.items.Count; i++) {
            q.items[i].ResetForDaily();
            q.items[i].toRefresh = true;
        }
        Data.I.pref_quests_daily_reset_date.val = DateTime.Now;
    }
}
