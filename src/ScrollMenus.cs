/*
 * Lays child screens side by side in one wide strip and scrolls that strip horizontally from a
 * slider value. Init runs lazily from either ReposScroll; it sizes the strip to as many canvas
 * widths as there are children and anchors each child to an equal slice. ReposScroll then shifts
 * the strip and switches the screen panels on or off around the current position, and the main
 * menu sliders are repositioned on the first LateUpdate and after each scroll.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class ScrollMenus : MonoBehaviour
{
    public AspectRatioFitter aspRat;
    public RectTransform scrollRect;

    public PluginProps.AdsSprite adsSprite;

    public int nbScreens;

    //Position is between 0 and nbScreens - 1
    private float screenPos;
    private float screenSize;

    public Slider sliderMenus;

    private RectTransform[] _elements;
    /// <summary>
    /// Children of scrollRect are read once on first access and cached, so children added later are
    /// not picked up.
    /// </summary>
    public RectTransform[] elements
    {
        get
        {
            if (_elements == null)
            {
                List<RectTransform> elementsTmp = new List<RectTransform>();
                for (int i = 0; i < scrollRect.childCount; i++)
                {
                    elementsTmp.Add(scrollRect.GetChild(i) as RectTransform);
                }
                _elements = elementsTmp.ToArray();
            }
            return _elements;
        }
    }

    public GameObject[] pan_screens;
    public Pan.Anim[] anims;
    public Pan pan_slideMenus;

    private bool isInit;
    private bool lateStarted;

    private void ReposSliders()
    {
        for (int i = 0; i < LevelSelector.I.mainMenuSliders.Length; i++)
            LevelSelector.I.mainMenuSliders[i].UpdatePos();
    }

    void LateUpdate()
    {
        if (!lateStarted)
            LateStart();
    }

    void LateStart()
    {
        ReposSliders();
        lateStarted = true;
    }

    public void AspectRatioChanged()
    {
        Vector2 canvasSize = MainMenu.I.canvas.GetComponent<RectTransform>().sizeDelta;
        Vector2 pubSize = Data.I.pref_inAppBuyed.val <= 0 ? PubInfo.GetPubSize(adsSprite) : Vector2.zero;
        // The ratio is usable width over usable height, times the screen count. A 1080x1920 canvas
        // with a pubSize.y of 120 and 5 screens gives 1080 / 1800 * 5 = 3. pubSize is zero
        // whenever pref_inAppBuyed.val is above 0.
        aspRat.aspectRatio = (canvasSize.x / (canvasSize.y - pubSize.y)) * nbScreens;
    }

    void Init()
    {
        if (isInit)
            return;

        nbScreens = elements.Length;

        AspectRatioChanged();

        Vector2 canvasSize = MainMenu.I.canvas.GetComponent<RectTransform>().sizeDelta;
        screenSize = canvasSize.x;
        for (int i = 0; i < elements.Length; i++)
        {
            // Each child gets an equal slice: with 5 screens, child 2 spans anchors 0.4 to 0.6.
            // Zero offsets make it fill that slice exactly.
            elements[i].anchorMin = new Vector2((1f / nbScreens) * i, 0);
            elements[i].anchorMax = new Vector2((1f / nbScreens) * (i + 1), 1f);
            elements[i].offsetMax = elements[i].offsetMin = Vector2.zero;
        }

        isInit = true;
    }

    public void ReposScroll()
    {
        if (!isInit)
            Init();

        float val = sliderMenus.value;
        // The slider range 0..1 maps to screen index 0..nbScreens-1, so 0.5 with 5 screens gives
        // 2.
        screenPos = val * (nbScreens - 1);

        ReposScroll(screenPos);
    }

    public void ReposScroll(float forceValue)
    {
        if (!isInit)
            Init();

        screenPos = forceValue;
        scrollRect.anchoredPosition = new Vector3(-(screenSize * screenPos), 0, 0);

        for (int i = 0; i < pan_screens.Length; i++)
        {
            // A panel stays active while screenPos is within 0.99 of its index, so at 1.5 both
            // panels 1 and 2 are on. SwitchMenu runs only for a panel that was inactive.
            if (screenPos >= i - 0.99f && screenPos <= i + 0.99f)
            {
                if (!pan_screens[i].activeSelf)
                    SwitchMenu(i);
            }
            else
            {
                if (pan_screens[i].activeSelf)
                {
                    pan_screens[i].SetActive(false);
                }
            }
        }

        ReposSliders();
    }

    public void SwitchSlideAnimTransition(int animID)
    {
        // Swaps the animation held in slot 1 of pan_slideMenus.
        pan_slideMenus.anim[1] = anims[animID];
    }

    private void SwitchMenu(int screenID)
    {
        switch (screenID)
        {
            case 0:
                MainMenu.I.Go_DailyGift();
                break;
            case 1:
                MainMenu.I.Go_Quests();
                break;
            case 2:
                MainMenu.I.Go_Config();
                break;
            case 3:
                MainMenu.I.Go_Shop();
                break;
            case 4:
                break;
        }
    }
}
