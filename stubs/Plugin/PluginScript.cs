// Stands in for the native device plugin's bridge component (ads, in-app store, analytics, timers).
// It does no native work: events are recorded, the store fails every purchase, timers run on the engine clock.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PluginScript : MonoBehaviour
{
    static PluginScript instance;

    /// <summary>
    /// Created on its own GameObject the first time it is read, and kept across scenes.
    /// </summary>
    public static PluginScript Instance
    {
        get
        {
            if (!instance)
            {
                GameObject go = new GameObject("PluginScript");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<PluginScript>();
            }
            return instance;
        }
    }

    /// <summary>
    /// What the store answers to BuyFeature. Nothing in the game or the host sets it; only a test's
    /// own call does, so a purchase fails unless a test says otherwise.
    /// </summary>
    public static PluginProps.InAppType StoreAnswer = PluginProps.InAppType.InAppFailed;

    /// <summary>One ad slot of the plugin: its format and whether its banner is shown.</summary>
    public class AdSlot
    {
        public PluginProps.AdUserType type;
        public bool shown;
    }

    /// <summary>One store product: its id and its localized price (null until the store gives one).</summary>
    public class InApp
    {
        public string identifier;
        public string price { get; set; }
    }

    /// <summary>Handle of a repeating job started by InvokeRepeating.</summary>
    public class Task
    {
        public Coroutine coroutine;
    }

    /// <summary>Every analytics path sent through track, in order.</summary>
    public List<string> trackedEvents = new List<string>();

    /// <summary>Slot 0 is the banner.</summary>
    public List<AdSlot> listAds = new List<AdSlot> { new AdSlot { type = PluginProps.AdUserType.BANNER } };

    /// <summary>The three crystal packs of TopUI (200, 900 and 2200 crystals), in its order.</summary>
    public List<InApp> listInApp = new List<InApp> {
        new InApp { identifier = "crystals_200" },
        new InApp { identifier = "crystals_900" },
        new InApp { identifier = "crystals_2200" },
    };

    /// <summary>Purchase result: (bought, kind, product id).</summary>
    public event Action<bool, PluginProps.InAppType, string> InAppTransaction;
    /// <summary>Localized price of a product id. The stand-in store gives no prices.</summary>
    public event Action<string, string> InAppPrice;

    public void track(string path)
    {
        trackedEvents.Add(path);
    }

    public void hidePub(int slot)
    {
        listAds[slot].shown = false;
    }

    /// <summary>
    /// Starts a purchase; the store answers at once with StoreAnswer (failed by default).
    /// </summary>
    public void BuyFeature(string sku, string description)
    {
        if (InAppTransaction != null)
            InAppTransaction(StoreAnswer != PluginProps.InAppType.InAppFailed, StoreAnswer, sku);
    }

    /// <summary>Screen density; the 160 dpi baseline, where one dp is one pixel.</summary>
    public float dpi()
    {
        return 160f;
    }

    /// <summary>
    /// Runs a after delaySeconds, then every periodSeconds, on the engine clock, until cancelled.
    /// </summary>
    public Task InvokeRepeating(Action a, int delaySeconds, int periodSeconds)
    {
        Task task = new Task();
        task.coroutine = StartCoroutine(Repeat(a, delaySeconds, periodSeconds));
        return task;
    }

    IEnumerator Repeat(Action a, int delaySeconds, int periodSeconds)
    {
        yield return new WaitForSeconds(delaySeconds);
        while (true)
        {
            a();
            yield return new WaitForSeconds(periodSeconds);
        }
    }

    public void CancelInvoke(Task task)
    {
        StopCoroutine(task.coroutine);
    }
}
