/*
 * Tracks quest progress. Each item watches an observable counter and compares it with a list of
 * thresholds, one per rank, while its rank and daily data live in preference arrays on the engine
 * at the item's index. Awake binds items to the engine and subscribes them. A counter change only
 * marks the item dirty, and LateUpdate fires OnChanged once per frame with the number of reachable
 * ranks. In daily mode, progress is measured from a base value and capped one rank above the rank
 * held at the last daily reset.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class QuestsEngineItem
{
    public string name="debug_name";

    public InfiniteList values;
    public InfiniteList recompenses;
    public SelectIntObservable recompense_target; // sera incrémenté quand j'encaisserai la récompense
    public SelectIntObservable pref; // compteur à atteindre

    public event System.Action<int> OnChanged=(_)=>{};// countPastille

    [System.NonSerialized]
    public int indice=0;
    [System.NonSerialized]
    public QuestsEngineBase quests;
    public bool OneShot { get { return values.incr==0; } }
    public void CheatCode()
    {
    }
    public bool done { get { return rang>=maxrang; } }
    /// <summary>
    /// A one-shot quest has one rank, a daily quest uses the cap set by ResetForDaily, and
    /// otherwise the cap is effectively unlimited.
    /// </summary>
    public int maxrang { get { return OneShot ? 1 : (quests.daily ? quests.maxrang.f[indice] : 1000000); } }
    public void ResetForDaily()
    {
        int r=rang;
        quests.maxrang.f[indice]= r+1;
        int from=(r==0 ? 0 : values[r-1]);

        quests.base_value.f[indice]= pref.value;

        ExCountPastille=countPastille;
    }
    public int prefvalue { get { return quests.daily ? pref.value-quests.base_value.f[indice] : pref.value; } }
    public int rang
    {
        get { return quests.achievment_Rang.f[indice]; }
        set { quests.achievment_Rang.f[indice]=value; NewVal(0); toRefresh=true; }
    }
    public int countPastille
    {
        get
        {
            int max=maxrang;
            int c=0;
            int pv=prefvalue;
            int r=rang;
            while(pv>=values[r+c] && r+c<max) c++;
            return c;
        }
    }
    public bool pastille { get { return prefvalue>=values[rang] && rang < maxrang; } }
    public void Register()
    {
        ExCountPastille=countPastille;
        pref.AddOnChange(NewVal);
    }
    [System.NonSerialized]
    public bool toRefresh=false;

    int ExCountPastille=0;
    void NewVal(int _v)
    {
        ExCountPastille=countPastille;
        toRefresh=true;
    }
    public void CallOnChanged()
    {
        toRefresh=false;
        OnChanged(ExCountPastille);
    }
}
public abstract class QuestsEngineBase : MonoBehaviour {
    public bool daily = false;
    public ScriptFieldPlayerPreferenceArrayInt achievment_Rang;
    public ScriptFieldPlayerPreferenceArrayInt base_value;
    public ScriptFieldPlayerPreferenceArrayInt maxrang;
}
public class QuestsEngine<T> : QuestsEngineBase
    where T : QuestsEngineItem
{
    protected bool awaked=false;
    public List<T> items;
    public virtual void Awake()
    {
        // Guard so a second Awake call doesn't subscribe the items twice.
        if(awaked) return;
        awaked=true;
        for(int i=0;i<items.Count;i++)
        {
            items[i].indice=i;
            items[i].quests=this;
            items[i].Register();
        }
    }
    public virtual void LateUpdate()
    {
        int c=0;
        for(int i=0;i<items.Count;i++)
        {
            if(items[i].toRefresh)
            {
                items[i].CallOnChanged();
                c++;
            }
        }
    }
    public bool pastille { get { return items==null ? false : items.Exists(i=>i.pastille); } }
}
