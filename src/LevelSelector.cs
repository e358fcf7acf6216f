/*
 * Controls the switch between the ship configuration menu and the level map, and the level map
 * itself. Awake picks the first screen from where the loading screen came from, setting
 * DontPlayFirstEnable on the Pan components involved and switching the targets of their Disable
 * transitions on or off. Start subscribes to mission changes and loadLS rebuilds every level
 * button: ids, lock chain, last playable level, cursor and scroll position. animDoorEdited records
 * that setGoLS changed the door's transitions, so the next Go_Main or Go_LevelSelector restores
 * them first. ClickLevel saves the chosen level and opens the pre-level popup, and FIGHT tracks
 * the run and loads the game.
 */
using UnityEngine;
using UnityEngine.UI;
using static CommonAnalytics;

public class LevelSelector : MonoBehaviour
{
    #region Singleton

    private static LevelSelector _i = null;
    public static LevelSelector I
    {
        get
        {
            if (_i == null)
            {
                // Looked up once in the scene and cached; stays null while no LevelSelector
                // exists.
                _i = FindObjectOfType<LevelSelector>();
            }
            return _i;
        }
    }

    #endregion

    public Transform levelsHolder;
    public LevelButton[] levels;
    public Text txt_planetName;
    public GameObject popup_preLevel;
    public Text txt_medals;

    public Animations cursor;
    public pointillés pointilles;
    public PlanetName[] planetNames;
    public UI ui;
    public GPGSPanel gpgsPanel;
    public ScrollRect levelsScrollRect;

    [Header("Ecrans")] 
    public GameObject pan_goToSpace;
    public GameObject pan_levels;
    public GameObject pan_uiLevelSelector;
    public GameObject pan_door;
    public GameObject pan_TopUI;

    public Follow[] mainMenuSliders;
    
    private bool animDoorEdited;
    private bool firstGoLS = true;

    public static ModePackLevel levelInfo;

    // Manage start display
    void Awake()
    {
        MainMenu.I.checkAds.SwitchPub(0);
        MainMenu.I.checkAds.ShowPub(0);

        // Coming from the home screen or a game with loadShipConfig opens the configuration menu;
        // a game without it opens the level map directly, and any other origin opens the menu.
        if (LoadingScreen.comeFrom == LoadingScreen.LoadingTo.Home)
        {
            PluginScript.Instance.track("Home/ConfigShips");
            setGoMain();
        }
        else if (LoadingScreen.comeFrom == LoadingScreen.LoadingTo.InGame)
        {

            if (LoadingScreen.loadShipConfig)
            {
                PluginScript.Instance.track("InGame/ConfigShips");
                setGoMain();
            }
            else
            {
                PluginScript.Instance.track("InGame/LevelSelector");
                setGoLS();
            }
        }
        else
        {
            setGoMain();
        }

        pan_TopUI.SetActive(true);
    }

    // Go to main config UI
    private void setGoMain()
    {
        // Each panel shown at start gets DontPlayFirstEnable, and the targets of its Disable
        // transitions are switched on so the menu appears in its open state.
        pan_door.GetComponent<Pan>().DontPlayFirstEnable = true;

        var topUI = pan_TopUI.GetComponent<Pan>();
        topUI.DontPlayFirstEnable = true;
        for (int i = 0; i < topUI.anim.Count; i++)
        {
            if(topUI.anim[i].mode == Pan.Transition.Disable)
            {
                topUI.anim[i].toDisable.SetActive(true);
            }
        }

        var config = MainMenu.I.pan_configs.GetComponent<Pan>();
        config.DontPlayFirstEnable = true;
        for (int i = 0; i < config.anim.Count; i++)
        {
            if (config.anim[i].mode == Pan.Transition.Disable)
            {
                config.anim[i].toDisable.SetActive(true);
            }
        }

        var menus = MainMenu.I.pan_slideMenus.GetComponent<Pan>();
        menus.DontPlayFirstEnable = true;
        for (int i = 0; i < menus.anim.Count; i++)
        {
            if (menus.anim[i].mode == Pan.Transition.Disable)
            {
                menus.anim[i].toDisable.SetActive(true);
            }
            else if (menus.anim[i].mode == Pan.Transition.FadeOut)
            {
                menus.anim[i].canvasGroup.alpha = 1;
            }
        }

        

        // Jouer animation entree Ui Main, si tutorial fini
        if (Data.I.pref_missionsDone[0, 0, 0])
        {
            var mainUI = MainMenu.I.pan_mainUI.GetComponent<Pan>();
            mainUI.DontPlayFirstEnable = true;
            for (int i = 0; i < mainUI.anim.Count; i++)
            {
                if (mainUI.anim[i].mode == Pan.Transition.Disable)
                {
                    mainUI.anim[i].toDisable.SetActive(true);
                }
            }
        }

        MainMenu.I.InitConfig();
        // The space transition is left playable so the first move to the level map still animates.
        pan_goToSpace.GetComponent<Pan>().DontPlayFirstEnable = false;

        MainMenu.I.scrollMenus.ReposScroll(2f);
        Go_Main();
        MainMenu.I.MainMenu_UI(true);
    }

    // Go directly to level selection
    private void setGoLS()
    {
        Pan door = pan_door.GetComponent<Pan>();
        pan_goToSpace.GetComponent<Pan>().DontPlayFirstEnable = true;

        Go_LevelSelector();
        LevelSelector_UI(true);

        for (int i = 0; i < door.anim.Count; i++)
        {
            if (door.anim[i].mode == Pan.Transition.Disable)
            {
                // Disable transitions of the door are set to In with their targets hidden;
                // animDoorEdited records this so ResetAnimDoor can put them back to InOut.
                door.anim[i].toDisable.SetActive(false);
                door.anim[i].active = Pan.Active.In;
            }
        }

        // Only before the first mission is done are the configuration panel's Disable transitions
        // changed in the same way.
        if (!Data.I.pref_missionsDone[0, 0, 0])
        {
            var config = MainMenu.I.pan_configs.GetComponent<Pan>();
            config.DontPlayFirstEnable = true;
            for (int i = 0; i < config.anim.Count; i++)
            {
                if (config.anim[i].mode == Pan.Transition.Disable)
                {
                    config.anim[i].toDisable.SetActive(false);
                    config.anim[i].active = Pan.Active.In;
                }
            }

            MainMenu.I.scrollMenus.ReposScroll(2f);
        }

        animDoorEdited = true;
        MainMenu.I.MainMenu_UI(false);
    }

    private void ResetAnimDoor()
    {
        Pan door = pan_door.GetComponent<Pan>();
        for (int i = 0; i < door.anim.Count; i++)
        {
            if (door.anim[i].mode == Pan.Transition.Disable)
            {
                door.anim[i].toDisable.SetActive(false);
                door.anim[i].active = Pan.Active.InOut;
            }
        }

        animDoorEdited = false;
    }

    public void Go_Main()
    {
        if (animDoorEdited)
        {
            ResetAnimDoor();
        }
        Disable_AllPlanetNames();

        pan_goToSpace.SetActive(false);
        pan_door.SetActive(true);
    }

    public void Go_LevelSelector()
    {
        if (animDoorEdited)
        {
            ResetAnimDoor();
        }

        pan_goToSpace.SetActive(true);

        // Runs from the second visit on; on the first visit loadLS scrolls to the last playable
        // level instead.
        if (!firstGoLS)
        {
            Set_LS_ScrollPos_ToCursor();
        }
        pan_door.SetActive(false);

        firstGoLS = false;
    }

    // Set active or inactive level selector Ui
    public void LevelSelector_UI(bool show)
    {
        pan_levels.SetActive(show);
        pan_uiLevelSelector.SetActive(show);
    }

    void Start()
    {
        Data.I.pref_missionsDone.onchange += LS_data_changed;
        gpgsPanel.Register();
        loadLS();
    }

    void OnDestroy()
    {
        if (Data.I)
        {
            Data.I.pref_missionsDone.onchange -= LS_data_changed;
        }
    }

    void LS_data_changed(int difficulty, int lvlID, int missionID, bool val)
    {
        loadLS();
    }

    // Set informations to each level, unlock levels
    private void loadLS()
    {
        bool unlockNextLevel = true;
        for (int i = 0; i < levels.Length; i++)
        {
            levels[i].isLastLevel = false;
            // With the flat index i, if levelsPerWorld were 10, button 19 gets levelID 9 and
            // planetID 1 and is a boss level, the last of its world.
            levels[i].isBoosLevel = i % Data.levelsPerWorld == Data.levelsPerWorld - 1;
            levels[i].levelID = i % Data.levelsPerWorld;
            levels[i].planetID = i / Data.levelsPerWorld;

            levels[i].GetComponent<AdvancedButton>().ui = MainMenu.I.ui;

            // The first button is always open; each next one opens only if mission 0 of the
            // previous level on difficulty 0 is done.
            levels[i].locked = !unlockNextLevel;
            unlockNextLevel = Data.I.pref_missionsDone[0, i, 0];
            // An open level whose own first mission is not done is marked as the last playable
            // one, and the dotted path is cut there.
            if (!unlockNextLevel && !levels[i].locked && i < Data.nbLevels)
            {
                pointilles.lockAt = i;
                levels[i].isLastLevel = true;
            }

            levels[i].UpdateState();
        }
        // Parents the cursor to the last playable level and scrolls to it.
        UpdateCursorPos(true);
        txt_medals.text = Data.nbMedals.ToString("D3");
    }

    private void Set_LS_ScrollPos_ToCursor()
    {
        // Converts the saved world and level into the flat button index, level + world ×
        // levelsPerWorld.
        Set_LS_ScrollPos(levels[Data.I.pref_lastLevel.val + Data.I.pref_lastWorld.val * Data.levelsPerWorld].transform);
    }

    private void Set_LS_ScrollPos(Transform target)
    {
        float contentHeight = levelsScrollRect.content.rect.height;
        Vector3 targetLocalPos = levelsScrollRect.content.InverseTransformPoint(target.position);

        float canvasHeight = MainMenu.I.canvas.GetComponent<RectTransform>().sizeDelta.y; // Get canvas height

        // Places the target at half the canvas height, then keeps the offset between
        // −(contentHeight − canvasHeight) and 0. With contentHeight 5000, canvasHeight 1920 and
        // target y 2000, the offset is −1040, which is inside that range.
        float newContentPosY = -(targetLocalPos.y - canvasHeight / 2);

        if(newContentPosY > 0)
        {
            newContentPosY = 0;
        }
        // If the content is shorter than the canvas, it stays at the top.
        if(newContentPosY < -(contentHeight - canvasHeight))
        {
            newContentPosY = Mathf.Min(0, -(contentHeight - canvasHeight));
        }

        // Only y moves; x keeps the content's current local x.
        levelsScrollRect.content.anchoredPosition = new Vector2(levelsScrollRect.content.localPosition.x, newContentPosY);
    }


    // Reload all levels
    private void OnDataLoaded()
    {
        for (int i = 0; i < levels.Length; i++)
        {
            levels[i].UpdateState();
        }
    }

    // When a level is selected
    public void ClickLevel(int packID, int lvID)
    {
        Data.I.pref_lastWorld.val = packID;
        Data.I.pref_lastLevel.val = lvID;
        // Shows the planet name with the 1-based level number: lvID 2 shows as name-3.
        txt_planetName.text = Data.I.Lib.GetPlanetName(packID) + "-" + (lvID + 1);
        popup_preLevel.SetActive(true);
        UpdateCursorPos();
    }

    // Manage tracking
    public static void SetLevelTrack()
    {
        string difName = string.Empty;
        // World and level are tracked 1-based.
        int lastWorldTrack = Data.I.pref_lastWorld.val + 1;
        int lastLevelTrack = Data.I.pref_lastLevel.val + 1;

        // Difficulty values other than 0, 1 and 2 leave the name empty.
        switch (Data.I.pref_lastDifficulty.val)
        {
            case 0: difName = "Normal"; break;
            case 1: difName = "Hard"; break;
            case 2: difName = "Extrem"; break;
        }

        levelInfo = new ModePackLevel(difName, lastWorldTrack, lastLevelTrack);
    }

    // Move cursor to new level selected
    private void UpdateCursorPos(bool toLastUnlocked = false)
    {
        if (toLastUnlocked)
        {
            Transform target = null;
            // The last button marked isLastLevel wins; without any, the final button is used.
            for (int i = 0; i < levels.Length; i++)
            {
                if (levels[i].isLastLevel)
                {
                    target = levels[i].transform;
                }
            }
            if (target == null)
            {
                target = levels[levels.Length-1].transform;
            }

            // Parenting makes the cursor follow the button when the map scrolls.
            cursor.transform.SetParent(target);
            Set_LS_ScrollPos(target);
        }
        else
        {
            cursor.transform.SetParent(levels[Data.I.pref_lastLevel.val + Data.I.pref_lastWorld.val * Data.levelsPerWorld].transform);
        }
    }

    // Lancer une partie
    public void FIGHT()
    {
        LevelSelector.SetLevelTrack();
        TrackNewGame(LevelSelector.levelInfo);

        // All three main slots of the current configuration are tracked under the same Main path.
        PluginScript.Instance.track("UseWeapon/Main/" + GameLib.I.l_weapons[Data.I.pref_configMain1[Data.I.pref_currentConfig.val]].name);
        PluginScript.Instance.track("UseWeapon/Main/" + GameLib.I.l_weapons[Data.I.pref_configMain2[Data.I.pref_currentConfig.val]].name);
        PluginScript.Instance.track("UseWeapon/Main/" + GameLib.I.l_weapons[Data.I.pref_configMain3[Data.I.pref_currentConfig.val]].name);

        // The active weapon is tracked only when its tier is 0 or higher.
        if (Data.GetItemTiers(Data.WeaponType.Actif, Data.I.pref_configActif[Data.I.pref_currentConfig.val]) >= 0)
        {
            PluginScript.Instance.track("UseWeapon/Active/" + Data.I.Lib.activWeapons[Data.I.pref_configActif[Data.I.pref_currentConfig.val]].name);
        }

        LoadingScreen.Go_LoadingScreen(LoadingScreen.LoadingTo.InGame);
    }

    // Close prelevel panel
    public void ClosePreLevel()
    {
        popup_preLevel.SetActive(false);
    }

    // Check planet names positions
    public void CheckPosPlanets()
    {
        // Planet name positions are only checked while the level selector UI is shown.
        if (!pan_uiLevelSelector.activeSelf)
        {
            return;
        }
        for (int i = 0; i < planetNames.Length; i++)
        {
            planetNames[i].CheckPos();
        }
    }

    private void Disable_AllPlanetNames()
    {
        for(int i = 0; i < planetNames.Length; i++)
        {
            // Hidden whenever the menu is opened, so no name stays over it.
            planetNames[i].pan_planetName.SetActive(false);
        }
    }
}
