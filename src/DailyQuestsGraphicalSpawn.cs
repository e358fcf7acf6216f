using System;
using System.Collections.Generic;

/// <summary>
/// The daily-quest list: QuestsGraphicalSpawn's cards for the daily quests. It also runs the daily
/// reset: 12 hours after pref_quests_daily_reset_date (the time timerReset counts down to), or when
/// the quests were never reset, every quest gets ResetForDaily and the date becomes now.
/// </summary>
public class DailyQuestsGraphicalSpawn : QuestsGraphicalSpawn {
    /// <summary>The daily cards built under parent.</summary>
    public List<QuestsItem> lst {
        get { return new List<QuestsItem>(parent.GetComponentsInChildren<QuestsItem>(true)); }
    }

    /// <summary>The first reset comes before the inherited Start builds the cards.</summary>
    void Awake() {
        q.Awake();
        Update();
    }

    void Update() {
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
