/*
 * Drives a play session from the in-game menu. Start calls Play, which resets level, score, lives,
 * bullets, players, help items and weapons through ResetGame. Play then enables the enemy spawner
 * and waits for its OnLevelLoaded event to show the start panel. The pause, game-over and good-job
 * screens all leave play through QuitIngame, then either retry by calling Play again or go to the
 * menu or, through the loading screen, the level selector. The passif property switches which
 * child of passifHandler is active, storing the index per ship configuration. ChangeUISide mirrors
 * the HUD and is reapplied whenever pref_uiMode changes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using System.Linq;

public class Menu : MonoBehaviour {

	public RefAudioClip default_snd;

    [Header("UI InGame")]
    public GameObject menu;
    public GameObject pan_game;
    public RectTransform UIWeaponsBar;
    public RectTransform UIScore;
    public RectTransform UIPause;
    public GameObject[] icn_sound;
    public RectTransform UILifes;
    public Pan pan_ingame;
    public Pan pan_pause;
    public Text txt_pauseLevel;
    public Pan backInGame;
    public UI ui;
    public CheckAds checkAds;
    public Tuto tuto;
    public TopUI topUI;

    [Header("InGame Elems")]
    public Player[] players;
    /// <summary>
    /// Permet d'accéder à l'instance courante via Menu.Instance. Instance recherchée dans la scène si elle n'est pas encore connue.
    /// </summary>
    private static Menu I_;
    /// <summary>
    /// Found in the scene on first access. OnDestroy clears the cache, so a later Menu is looked up
    /// again.
    /// </summary>
    public static Menu Instance
    {
        get
        {
            if (!I_) I_ = FindObjectOfType<Menu>();
            return I_;
        }
    }
    public static Menu I { get { return Instance; } }
    public Bullets[] ingameBullets;
    public BulletMover[] ingameBulletsMovers;
    public EnnemySp ennemySP;
    public GameObject passifHandler;
    private GameObject[] passifs_;
    /// <summary>
    /// Built once from passifHandler's direct children in sibling order; children added later are
    /// not picked up.
    /// </summary>
    public GameObject[] passifs
    {
        get
        {
            if (passifs_ == null)
            {
                List<GameObject> list = new List<GameObject>();
                for (int i = 0; i < passifHandler.transform.childCount; ++i)
                    list.Add(passifHandler.transform.GetChild(i).gameObject);
                passifs_ = list.ToArray();
            }
            return passifs_;
        }
    }
    /// <summary>
    /// Index of the active passif for the current ship configuration, read from and written to
    /// pref_configPassif.
    /// </summary>
    public int currentPassif { 
        get {    
            return Data.I.pref_configPassif[Data.I.pref_currentConfig.val];
        }            
        set {
            // When the stored index is out of range, every passif is switched off and the new
            // value is stored without activating anything. Otherwise the old passif is switched
            // off and the new one on, so setting the same valid index turns it off and back on.
            if (Data.I.pref_configPassif[Data.I.pref_currentConfig.val] < 0 || Data.I.pref_configPassif[Data.I.pref_currentConfig.val] >= passifs.Length)
            {
                for (int i = 0; i < passifs.Length; ++i)
                    passifs[i].SetActive(false);
                Data.I.pref_configPassif[Data.I.pref_currentConfig.val] = value;
            }
            else
            {
                passifs[Data.I.pref_configPassif[Data.I.pref_currentConfig.val]].SetActive(false);
                Data.I.pref_configPassif[Data.I.pref_currentConfig.val] = value;
                passifs[value].SetActive(true);
            }
        }
    }
    public GameObject pan_startPlaying;
    public TimerBeforeStart timerBeforeStart;

    [Header("Screens")]
    public GameOver gameover;
    public GameObject goodJob;
    public GameObject pre_goodjob;
    public GameObject pause;
    public GameObject pan_Pause;
    public GameObject pan_topUI;
    public GameObject go_avatar;

    public GameObject pan_helpItems;
    public HelpItems helpItems;

    /// <summary>
    /// When the top of the back-button stack is the backInGame panel, calls Pause, which toggles
    /// the pause screen.
    /// </summary>
    void OnApplicationPause(bool pause) {

        if (BackButton.stack.Count != 0)
        {
            bool touched = BackButton.stack[BackButton.stack.Count - 1].name.Equals (backInGame.gameObject.name);
            if (touched)
                Pause();                         
        }
    }

	[Header("Others")]
    public FPS fps;
    public GameObject timerInGame;

    private void ResetGame()
    {
        gameover.Reset_preGameOver ();
        // An int's GetHashCode is the int itself, so Reset receives the level number.
        ConfigIngame.I.Reset(Data.I.pref_lastLevel.val.GetHashCode());
        // Flattens world and level into one index, wrapped by the number of level names. If
        // levelsPerWorld were 10, world 2 level 3 would give 23.
        int l = (Data.I.pref_lastLevel.val + Data.levelsPerWorld * Data.I.pref_lastWorld.val) % GameLib.I.levelsname.Length;
        ennemySP.LoadLevel(l);

        Player.isDying = false;

        PlayerStats.NewGame();
        ConfigIngame.I.particules.Reset();
        ConfigIngame.I.InitBackgrounds();
        PapierAMusique.Reset ();
        PapierAMusique.ResetTimeScales();

        Score.I.ResetScore();
        PlayerLifes.I.ResetLifes();

        helpItems.Reset();

        // Clears live bullets, then rebuilds each mover's quad tree over its bullet list.
        foreach (Bullets b in ingameBullets)
            b.CleanBullets();

        foreach (BulletMover b in ingameBulletsMovers)
            b.q = new QuadTree(b.bullets);

        foreach (Player p in players)
            p.Reset();
        GlobalWeapons.I.Reset();
    }

    /// <summary>
    /// With trueEnd false, as GameOver passes, the enemy spawner stays enabled. Every player goes
    /// back to the garage, and the weapons are told of the death and the quit.
    /// </summary>
    public void QuitIngame(bool trueEnd = true)
    {
        if (trueEnd)
            ennemySP.enabled = false;
        foreach (Player p in players)
            p.garage = true;
        pan_game.SetActive(false);
        GlobalWeapons.I.OnPlayerDeath();
        GlobalWeapons.I.OnQuit();
    }
    
    private void updateLevelName(int i){
    }

    /// <summary>
    /// Steps the passif index with wrap-around. With 4 passifs, index 0 and i = -1 gives (0 - 1 +
    /// 4) % 4 = 3. Holds for i no smaller than -passifs.Length.
    /// </summary>
    public void incr_passif(int i)
    {
        currentPassif = (currentPassif + i + passifs.Length) % passifs.Length;
    }

    /// <summary>
    /// Every passif is switched off before currentPassif is assigned, so the setter leaves only the
    /// stored one active, or none if it is out of range.
    /// </summary>
    void Awake()
    {
        DestroyImmediate (fps);
        DestroyImmediate (timerInGame);
        
        checkAds.CheckPub ();

        foreach (GameObject go in passifs)
            go.SetActive (false);
        currentPassif = Data.I.pref_configPassif[Data.I.pref_currentConfig.val];
        int l = (Data.I.pref_lastLevel.val + Data.I.pref_lastWorld.val * Data.levelsPerWorld);
        updateLevelName (l % GameLib.I.levels_res.Length);
        // The pause title reads the planet name, a dash and the 1-based level, so level index 0
        // shows as 1.
        txt_pauseLevel.text = Data.I.Lib.GetPlanetName (Data.I.pref_lastWorld.val) + "-" + (Data.I.pref_lastLevel.val + 1);
        

        // Player 0 is the one taken out of the garage at startup.
        players[0].garage = false;
    }

    void Start()
    {
        Play();
        SwitchIcnSound(Data.I.pref_sfxVolume.val > 0.0f);
        // Removed in OnDestroy, guarded there in case Data.I no longer exists.
        Data.I.pref_uiMode.onchange += ChangeUISide;
    }

    [SerializeField]
    private bool _avoidAppPauseInEdit = true;

    void OnDestroy()
    {
        I_ = null;        
        if (Data.I) {
            Data.I.pref_uiMode.onchange -= ChangeUISide;
        }
    }

    /// <summary>
    /// Gauche anchors the weapons bar to the left edge, orders score first and pause last, places
    /// lives at 7.3% of the width growing rightward by currentSize, and slides panels accordingly.
    /// Droite is the mirror image at 92.7%.
    /// </summary>
    public void ChangeUISide(Data.ConfigUIMode mode)
    {
        switch(mode)
        {
            case Data.ConfigUIMode.Gauche:
            UIScore.SetSiblingIndex(0);
            UIPause.SetSiblingIndex(2);
            UIWeaponsBar.anchorMin = new Vector2(0.0f, 0.0f);
            UIWeaponsBar.anchorMax = new Vector2(0.0f, 1.0f);
            UIWeaponsBar.pivot = new Vector2(0.0f, 0.0f);
            UIWeaponsBar.anchoredPosition = new Vector2(10.0f, UIWeaponsBar.anchoredPosition.y);
            UILifes.anchorMin = new Vector2(0.073f, 0.0f);
            UILifes.anchorMax = new Vector2(0.073f, 0.0f);
            UILifes.offsetMin = new Vector2(0.0f, UILifes.offsetMin.y);
            UILifes.offsetMax = new Vector2(PlayerLifes.I.currentSize, UILifes.offsetMax.y);
            pan_ingame.anim[1].mode = Pan.Transition.MoveToLeft;
            pan_pause.anim[1].mode = Pan.Transition.MoveToRight;
            pan_pause.anim[1].startPos = 150.0f;
            break;
        case Data.ConfigUIMode.Droite:
            UIPause.SetSiblingIndex(0);
            UIScore.SetSiblingIndex(2);
            UIWeaponsBar.anchorMin = new Vector2(1.0f, 0.0f);
            UIWeaponsBar.anchorMax = new Vector2(1.0f, 1.0f);
            UIWeaponsBar.pivot = new Vector2(1.0f, 0.0f);
            UIWeaponsBar.anchoredPosition = new Vector2(-10.0f, UIWeaponsBar.anchoredPosition.y);
            UILifes.anchorMin = new Vector2(0.927f, 0.0f);
            UILifes.anchorMax = new Vector2(0.927f, 0.0f);
            UILifes.offsetMin = new Vector2(-PlayerLifes.I.currentSize, UILifes.offsetMin.y);
            UILifes.offsetMax = new Vector2(0.0f, UILifes.offsetMax.y);
            pan_ingame.anim[1].mode = Pan.Transition.MoveToRight;
            pan_pause.anim[1].mode = Pan.Transition.MoveToLeft;
            pan_pause.anim[1].startPos = -150.0f;
            break;
        }
    }


    /// <summary>
    /// Leaves the game and shows the menu, with the players' bullet movers back in demo mode.
    /// </summary>
    public void GotoMenu()
    {
        QuitIngame();
        menu.SetActive(true);

        foreach (BulletMoverDirection b in ConfigIngame.I.playersBulletMover)
            b.demo = true;
        ConfigIngame.I.GameEnd();
    }

    /// <summary>
    /// Ignored while the current player is dead. Otherwise switches between the game panel and the
    /// pause screen and sets PapierAMusique.truePause to match.
    /// </summary>
    public void Pause()
    {           
        if (Player.Current.dead)
            return;
        if (pause.activeSelf)
        {
            CommonAnalytics.TrackPauseResume(LevelSelector.levelInfo);
            pan_game.SetActive(true);
            pause.SetActive(false);
            PapierAMusique.truePause = false;
        }
        else
        {
            CommonAnalytics.TrackPause(LevelSelector.levelInfo);
            pan_game.SetActive(false);
            pause.SetActive(true);
            PapierAMusique.truePause = true;
        }

    }

    /// <summary>
    /// Hides pause, ends the session the same way GotoMenu does but without showing the menu, then
    /// restarts through Play.
    /// </summary>
    public void PauseRetry()
    {
        CommonAnalytics.TrackPauseRetry(LevelSelector.levelInfo);
        pause.SetActive(false);
        QuitIngame();
        foreach (BulletMoverDirection b in ConfigIngame.I.playersBulletMover)
            b.demo = true;
        ConfigIngame.I.GameEnd();
        Play();
    }

    /// <summary>
    /// Quits with trueEnd false, so the enemy spawner stays enabled.
    /// </summary>
    public void GameOver()
    {
        gameover.Go_GameOver();
        QuitIngame(false);
    }

    public void GoodJob()
    {
        SoundLibrary.instance.PauseMusicTrack ();
        goodJob.SetActive(true);
        QuitIngame(true);
    }

    /// <summary>
    /// ResetGame runs before GotoMenu, so the menu opens on a freshly reset level.
    /// </summary>
    public void GameOver2Menu()
    {
        gameover.Hide_GameOver();
        ResetGame();
        GotoMenu();
    }

    public void GameOver2Game()
    {
        CommonAnalytics.TrackGameOverRetry(LevelSelector.levelInfo);
        gameover.Hide_GameOver();
        QuitIngame();
        foreach (BulletMoverDirection b in ConfigIngame.I.playersBulletMover)
            b.demo = true;
        ConfigIngame.I.GameEnd();
        Play();
    }

    public void GoodJob2Menu()
    {
        goodJob.SetActive(false);
        ResetGame();
        GotoMenu();
    }

    public void GoodJob2Game()
    {
        CommonAnalytics.TrackGoodJobRetry(LevelSelector.levelInfo);
        goodJob.SetActive(false);
        QuitIngame();
        foreach (BulletMoverDirection b in ConfigIngame.I.playersBulletMover)
            b.demo = true;
        ConfigIngame.I.GameEnd();
        Play();
    }

    /// <summary>
    /// Starts a session. Clears player bullets, resets the game, garages every player except player
    /// 0 and enables the spawner.
    /// </summary>
    public void Play()
    {
        go_avatar.SetActive (false);

        PapierAMusique.truePause = false;
        foreach (BulletMoverDirection b in ConfigIngame.I.playersBulletMover)
        {
            b.bullets.CleanBullets();
            b.demo = false;
        }

        ResetGame();
        foreach (Player p in players)
        {
            p.garage = true;
            p.dead = false;
            p.enabled = true;
        }
        players[0].garage = false;
        // Removing before adding keeps a single LevelLoaded subscription across repeated Play
        // calls.
        ennemySP.OnLevelLoaded -= LevelLoaded;
        ennemySP.OnLevelLoaded += LevelLoaded;
        ennemySP.enabled = true;
        ChangeUISide(Data.I.pref_uiMode.val);
        backInGame.gameObject.SetActive (false);
    }

    /// <summary>
    /// Runs once the spawner reports the level loaded. Shows the top UI and start panel, flags the
    /// start timer and plays the arrival sounds.
    /// </summary>
    void LevelLoaded()
    {
        pan_topUI.SetActive(true);
        timerBeforeStart.isStartGame = true;
        pan_startPlaying.SetActive(true);
        SoundLibrary.instance.PlayBeginningAmbiance();
        SoundLibrary.instance.PlayInGameSound("ShipArriving");
    }

    /// <summary>
    /// Only player i leaves the garage, and continuedigit is passed on to its pmd.
    /// </summary>
    public void unGarage(int i, bool continuedigit)
    {
        foreach (Player p in players)
        {
            p.garage = true;
        }
        players[i].garage = false;
        players[i].pmd.continuedigit = continuedigit;
    }

    /// <summary>
    /// Tracks which screen the player left from, checking pause, then good job, then game over.
    /// Then loads the level selector with loadShipConfig set.
    /// </summary>
    public void ReturnToMainMenu()
    {
        if (pan_Pause.activeSelf)
            CommonAnalytics.TrackPauseHome (LevelSelector.levelInfo);
        else if (goodJob.activeSelf)
            CommonAnalytics.TrackGoodJobHome (LevelSelector.levelInfo);
        else if (gameover.pan_GO.activeSelf)
            CommonAnalytics.TrackGameOverHome (LevelSelector.levelInfo);

        SoundLibrary.instance.PauseMusicTrack ();

        LoadingScreen.loadShipConfig = true;
        LoadingScreen.Go_LoadingScreen (LoadingScreen.LoadingTo.LevelSelector);
    }

    /// <summary>
    /// Like ReturnToMainMenu, but quits the session first, tracks good job as Next, and loads with
    /// loadShipConfig cleared.
    /// </summary>
    public void ReturnToLevelSelector()
    {
        QuitIngame();

        if (pan_Pause.activeSelf)
            CommonAnalytics.TrackPauseHome (LevelSelector.levelInfo);
        else if (goodJob.activeSelf)
            CommonAnalytics.TrackGoodJobNext (LevelSelector.levelInfo);
        else if (gameover.pan_GO.activeSelf)
            CommonAnalytics.TrackGameOverHome (LevelSelector.levelInfo);

        SoundLibrary.instance.PauseMusicTrack ();

        LoadingScreen.loadShipConfig = false;
        LoadingScreen.Go_LoadingScreen(LoadingScreen.LoadingTo.LevelSelector);
    }

    /// <summary>
    /// Starts at -1, so the first slider event only records a value and never counts as a sound
    /// toggle.
    /// </summary>
    private float lastSliderValue = -1.0f;
    public void CheckSoundValue(Slider sfxSlider) {
        // Only crossings to or from exactly zero are tracked: 0 to 0.4 tracks sound on, 0.4 to 0
        // tracks off, and 0.4 to 0.6 tracks nothing.
        if (lastSliderValue == 0.0f && sfxSlider.value > 0.0f) {
            CommonAnalytics.TrackPauseSoundOn ();
            SwitchIcnSound (true);
        } else if (lastSliderValue > 0.0f && sfxSlider.value == 0.0f) {
            CommonAnalytics.TrackPauseSoundOff ();
            SwitchIcnSound (false);
        }
        lastSliderValue = sfxSlider.value;
    }

    /// <summary>
    /// icn_sound[0] is shown when sound is off and icn_sound[1] when it is on.
    /// </summary>
    private void SwitchIcnSound(bool on) {
        icn_sound [0].SetActive (!on);
        icn_sound [1].SetActive (on);
    }
}
