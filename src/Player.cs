/*
 * Drives one player ship in a shmup where shooting is paced by a music tick: a static list holds
 * every Player instance, and the static Current marks the ship under control. A ship swaps between
 * flying, parked ("garage") and dead through property setters. Those setters rewire tick
 * subscriptions and controllers through fixCallbacks. Each music tick, OnTick feeds the equipped
 * BulletShotData, whose PisteData counters decide when CircleShoot spawns a fan of bullets and
 * particle effects. Destroyed, the WaitEndExplosion coroutine, Revive and NextPlayer hand control
 * to the next living ship or end the game when none is left.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Player : MonoBehaviour, FXShooter
{
    /// <summary>
    /// Closes the generic shot data over BulletWeaponMultiSeq so the weapon library can store it as
    /// a serialized field type.
    /// </summary>
    [Serializable]
    public class BulletShotData : BulletShotData0<BulletWeaponMultiSeq>
    {
    }

    /// <summary>
    /// Hitbox radius in the same 0..1 field units that center01 returns; OnDrawGizmos draws a
    /// circle of this radius.
    /// </summary>
    public static float HitboxSize = 5.5f/1000f;

    EmitShootFX FXShooter.shootFX
    {
        get
        {
            return shootFX;
        }
    }
    /// <summary>
    /// Shooter size as a fraction of the screen, times the game scale: a 100x50 rect on a 1000x500
    /// screen at scale 1 gives (0.1, 0.1). CircleShoot divides spawn offsets by it.
    /// </summary>
    Vector2 FXShooter.rect
    {
        get
        {
            float scale = GameLib.I.scale;
            return new Vector2(rect.sizeDelta.x / Screen.width * scale, rect.sizeDelta.y / Screen.height * scale);
        }
    }
    Particule FXShooter.particule_FX
    {
        get
        {
            return ConfigIngame.I.particules_shoot;
        }
    }

    /// <summary>
    /// Preloads the fire sound of each registered ship's weapon, looked up by currentWeaponID in
    /// the weapon library.
    /// </summary>
    public static void Preload()
    {
        for(int i=0; i<players.Count; i++)
        {
            int weaponIndex = players[i].currentWeaponID;
            SoundEventManager.I.Preload(GameLib.I.l_weapons[weaponIndex].sound);
        }
    }

    /// <summary>
    /// Position in the bullet system's 0..1 space, the same space used for spawns and explosions.
    /// </summary>
    public Vector2 center01
    {
        get
        {
            return bullets01.to01Position(transform.localPosition);
        }
    }

    /// <summary>
    /// Cached on first read and searched among inactive children too, so it resolves even while the
    /// hitbox object is disabled.
    /// </summary>
    PlayerHitBox pHitbox_;
    public PlayerHitBox pHitbox
    {
        get
        {
            if(pHitbox_ == null)
            {
                pHitbox_ = GetComponentInChildren<PlayerHitBox>(true);
            }
            return pHitbox_;
        }
    }

    public Bullets bullets01
    {
        get
        {
            return ConfigIngame.I.bonusMover.bullets;
        }
    }
    public PapierAMusique papierAMusique
    {
        get
        {
            return PapierAMusique.I(PapierAMusique.Mode.Normal);
        }
    }

    /// <summary>
    /// Shared by all ships: set for the length of the death explosion and cleared on revive or when
    /// the explosion wait ends.
    /// </summary>
    static public bool isDying = false;
    static public float timeDeath = 0;
    /// <summary>
    /// Last position of whichever ship entered the garage last; it is static, so all ships share
    /// one slot.
    /// </summary>
    static Vector3 exPlayerPosition;
    /// <summary>
    /// Set when a ship is lost and never cleared in this class; Update uses it to hold the
    /// replacement ship in place while the music is paused and to skip the level-end exit.
    /// </summary>
    static public bool newShip;

    static Player Current__;
    static public Player Current
    {
        get { return Current__; }
        // Setting Current moves the shared shoot, hitbox and laser-impact particle systems under
        // the new ship. Each one is reset, given unit scale and zero offsets so it fills the
        // ship's rect. The value must be a live Player because its transform is read at once.
        set
        {
            Current__ = value;

            ConfigIngame.I.particules_shoot.transform.SetParent(Current__.transform);
            ConfigIngame.I.particules_shoot.transform.localScale = Vector3.one;
            ConfigIngame.I.particules_shoot.Reset();
            RectTransform rect = ConfigIngame.I.particules_shoot.GetComponent<RectTransform>();
            rect.offsetMax = rect.offsetMin = Vector3.zero;

            ConfigIngame.I.particules_hitbox.transform.SetParent(Current__.transform);
            ConfigIngame.I.particules_hitbox.transform.localScale = Vector3.one;
            rect = ConfigIngame.I.particules_hitbox.GetComponent<RectTransform>();
            ConfigIngame.I.particules_hitbox.Reset();
            rect.offsetMax = rect.offsetMin = Vector3.zero;

            ConfigIngame.I.particules_impactLaser.transform.SetParent(Current__.transform);
            ConfigIngame.I.particules_impactLaser.transform.localScale = Vector3.one;
            rect = ConfigIngame.I.particules_impactLaser.GetComponent<RectTransform>();
            ConfigIngame.I.particules_impactLaser.Reset();
            rect.offsetMax = rect.offsetMin = Vector3.zero;
        }
    }

    /// <summary>
    /// Clears both statics when any ship is destroyed, so a scene reload rebuilds the list from
    /// scratch in Awake; the next property copes with the null list.
    /// </summary>
    void OnDestroy()
    {
        Current__ = null;
        players = null;
    }

    /// <summary>
    /// Scans every slot once, in cyclic order from the slot after Current, and returns the first
    /// ship that is not dead. Example with 3 ships and Current at index 1: it checks 2, 0, then 1.
    /// If Current is not in the list, IndexOf gives -1, so the scan starts at 0. It returns null
    /// when every ship is dead or the list is empty.
    /// </summary>
    public static Player next
    {
        get
        {
            if(players == null)
            {
                players = new List<Player>();
            }
            int indice = players.IndexOf(Current) + 1;
            for(int i=indice; i<indice+players.Count; i++)
            {
                int ii = i % players.Count;
                if (!players[ii].dead)
                {
                    return players[ii];
                }
            }
            return null;
        }
    }

    static List<Player> players;
    /// <summary>
    /// Slot number of this ship; SetShipWeapon picks a per-slot weapon preference for slots 0 to 2,
    /// and the menu and lives use it to address the ship.
    /// </summary>
    public int indice;

    public RectTransform rect;
    public Image modelSprite;

    /// <summary>
    /// Index into the weapon library for bullet weapons, or -1 when the equipped weapon is a laser;
    /// curWeapon and OnTick branch on the sign.
    /// </summary>
    public int currentWeapon = 0;
    int _currentWeaponID;
    GameObject[] lazers_;
    public GameObject extendedWeaponsContainer;

    public plasmaSize currentLaser;

    public GameObject model
    {
        get
        {
            return gameObject;
        }
    }

    /// <summary>
    /// Starts true, so a ship counts as dead until OnEnable or Reset clears it.
    /// </summary>
    [UnityEngine.HideInInspector]
    bool dead_ = true;

    /// <summary>
    /// The switch sound plays even when no other ship is alive; only the menu switch and the weapon
    /// notification depend on finding one.
    /// </summary>
    public void NextPlayer()
    {
        SoundLibrary.instance.PlayInGameSound("SwitchShip");
        Player nextp = next;
        if(nextp!=null)
        {
            Menu.I.unGarage(nextp.indice, true);
            GlobalWeapons.I.OnPlayerSwitch();
        }
    }

    /// <summary>
    /// Ignored while the hitbox is invulnerable, after the level ends, or when this ship is already
    /// dead. A protecting shield swallows the hit, and it breaks only if it is also active.
    /// </summary>
    public void Destroyed()
    {
        if (pHitbox.invulnerable || ConfigIngame.levelEnded)
        {
            return;
        }
        if (dead)
        {
            return;
        }
        if (GlobalWeapons.I.BonusShield.protecting)
        {
            if (GlobalWeapons.I.BonusShield.active)
            {
                GlobalWeapons.I.BonusShield.OnBreak();
            }
            return;
        }
    
        SoundLibrary.instance.PlayInGameSound("PlayerExplosion");

        model.SetActive(false);

        // Setting dead also sends the ship to the garage through the dead setter, which hides the
        // model and disables controllers.
        dead = true;
        bonusLevel = 0;
        GlobalWeapons.I.OnPlayerDeath();

        Score.I.ResetMultiplicator();
        
        // Read before the laser is removed; it is the explosion centre in 0..1 space.
        Vector2 localPosition = bullets01.to01Position(transform.localPosition);

        if (currentLaser != null)
        {
            Destroy(currentLaser.gameObject);
            currentLaser = null;
        }
        extendedWeaponsContainer.SetActive(false);

        // Tints the explosion in the hitbox colour, keeping each particle's own alpha. Group 7 is
        // left as it is. From group 6 on, the colour is the desaturated copy, because c is
        // overwritten once at i == 6. For example, an HSV saturation of 0.8 becomes 0.2 for groups
        // 6, 8 and later.
        Color c = hitBox;
        float h = 0, s = 0, v = 0;
        for (int i = 0; i < ConfigIngame.I.player_explosion.emitersGRP.Length; i++)
        {
            if (i != 7) // skip this
            {
                if (i == 6)
                {
                    Color.RGBToHSV(c, out h, out s, out v);
                    s /= 4;
                    c = Color.HSVToRGB(h, s, v);
                }
                for (int j = 0; j < ConfigIngame.I.player_explosion.emitersGRP[i].parts.Length; j++)
                { 
                     EmitParticles.ParticulePart pt = ConfigIngame.I.player_explosion.emitersGRP[i].parts[j];
                     pt.pt1.color = new Color(c.r, c.g, c.b, pt.pt1.color.a);
                     pt.pt2.color = new Color(c.r, c.g, c.b, pt.pt2.color.a);
                     pt.pt3.color = new Color(c.r, c.g, c.b, pt.pt3.color.a);
                }
            }
        }

        ConfigIngame.I.player_explosion.Emit(ConfigIngame.I.particules_playerExplosion, localPosition);
        PlayerLifes.I.OnKill(Player.Current.indice);
        PlayerStats.stats.death++;
        // Slows every one of the four music modes, cast from 0 to 3; WaitEndExplosion restores
        // them.
        for(int i=0; i<4; i++)
        {
            PapierAMusique.I((PapierAMusique.Mode)i).SlowDeath();
        }
        // Runs on ConfigIngame rather than this ship, so the coroutine keeps running after the
        // model is deactivated; Link ties it to the music system.
        PapierAMusique.Link(ConfigIngame.I.StartCoroutine(WaitEndExplosion(ConfigIngame.I.player_explosion.speed)), ConfigIngame.I);
    }

    /// <summary>
    /// Splits the explosion time into a quarter, after which music returns to normal, and three
    /// quarters, after which the next ship is brought in. With delay 2 the waits are 0.5 s and 1.5
    /// s. Enemy bullets are cleared over the whole delay.
    /// </summary>
    System.Collections.IEnumerator WaitEndExplosion(float delay)
    {
        newShip = true;
        isDying = true;
        GlobalWeapons.I.ClearEnnemyBullets(delay);
        yield return new WaitForSeconds(delay/4.0f);
        for (int i = 0; i < 4; i++)
        {
            PapierAMusique.I((PapierAMusique.Mode)i).BackToNormal();
        }
        yield return new WaitForSeconds(3.0f*delay/4.0f);
        isDying = false;

        Player nextp = next;
        if(nextp == null)
        {
            Menu.I.GameOver();
        }
        else
        {
            // Leaving the garage makes nextp the Current ship, so the position set next applies to
            // the new ship, placed at y = -0.2, below the 0..1 field.
            nextp.garage = false;
            timeDeath = papierAMusique.time;
            Current.transform.localPosition = bullets01.toLocalPosition(new Vector2(0.5f, -0.2f)); // pas joli comme input

            // Pausing the music stops OnTick firing; with newShip set, Update eases the ship up to
            // its start height during the pause.
            PapierAMusique.Paused = true;
            SoundLibrary.instance.PlayInGameSound("ShipArriving");
            GlobalWeapons.I.OnNewPlayer();
        }
    }

    /// <summary>
    /// Brings back only Current, placed below the field and unrotated, and forces every other ship
    /// to dead and parked. Then it grants a life through PlayerLifes with the given weapon index.
    /// </summary>
    public void Revive(int weaponIndex)
    {
        isDying = false;
        timeDeath = papierAMusique.time;
        GlobalWeapons.I.ClearEnnemyBullets(.5f);
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i] == Current)
            {
                players[i].model.SetActive(true);
                players[i].dead = false;
                players[i].garage = false;
                players[i].transform.localPosition = bullets01.toLocalPosition(new Vector2(0.5f, -0.2f)); ;
                players[i].model.transform.localRotation = Quaternion.identity;
            }
            else
            {
                players[i].dead = true;
                players[i].garage = true;
            }
        }
        PlayerLifes.I.AddLife(weaponIndex);
        SoundLibrary.instance.PlayInGameSound("ShipArriving");
        GlobalWeapons.I.OnNewPlayer();
    }

    /// <summary>
    /// Each instance registers itself, so the list order follows Awake order; next and the rag-mode
    /// laser merge depend on that order.
    /// </summary>
    private void Awake()
    {
        if (players == null)
        {
            players = new List<Player>();
        }
        players.Add(this);
        SetShipWeapon();
    }

    /// <summary>
    /// Loads this slot's saved main weapon for the current configuration; slots other than 0 to 2
    /// keep the serialized currentWeapon. Any existing laser is destroyed first so
    /// SetShipWeapon(int) builds a fresh one.
    /// </summary>
    void SetShipWeapon()
    {
        // set the shipSprite right, currentWeapon is also set but will not change
        if (indice == 0)
        {
            currentWeapon = Data.I.pref_configMain1[Data.I.pref_currentConfig.val];
        }
        else if (indice == 1)
        {
            currentWeapon = Data.I.pref_configMain2[Data.I.pref_currentConfig.val];
        }
        else if (indice == 2)
        {
            currentWeapon = Data.I.pref_configMain3[Data.I.pref_currentConfig.val];
        }
        if (currentLaser != null)
        {
            Destroy(currentLaser.gameObject);
            currentLaser = null;
        }
        SetShipWeapon(currentWeapon);
    }

    /// <summary>
    /// A weapon with no bullet tiers is treated as a laser. Its prefab for the owned tier is
    /// instantiated under extendedWeaponsContainer, anchored top-centre and pivoted on its bottom
    /// edge, and currentWeapon becomes -1. A bullet weapon only drops the laser reference and swaps
    /// the ship sprite.
    /// </summary>
    public void SetShipWeapon(int weapon)
    {
        currentWeaponID = weapon;
        if (GameLib.I.l_weapons[weapon].tiers.Count == 0)
        {
            if (currentLaser == null)
            {
                // Only built when no laser is attached, so calling this again with the same laser
                // weapon keeps the existing instance.
                GameObject lazerExtended = GameObject.Instantiate(GameLib.I.l_weapons[weapon].tiersLaser[Data.GetItemTiers(Data.WeaponType.Ship, weapon)], Vector3.zero, Quaternion.identity);
                RectTransform rect = lazerExtended.GetComponent<RectTransform>();
                rect.SetParent(extendedWeaponsContainer.transform);
                rect.localScale = Vector3.one;
                rect.anchorMax = rect.anchorMin = new Vector2(0.5f, 1);
                rect.pivot = new Vector2(0.5f, 0f);
                rect.anchoredPosition3D = new Vector3(0, -12.2f, 0);
                currentLaser = lazerExtended.GetComponent<plasmaSize>();
                lazerExtended.SetActive(true);
            }
            modelSprite.sprite = Data.I.Lib.GetShip(weapon);
            currentWeapon = -1;
        }
        else
        {
            currentWeapon = weapon;
            modelSprite.sprite = Data.I.Lib.GetShip(weapon);
            currentLaser = null;
        }
    }

    public int bonusLevel { get; private set; }
    /// <summary>
    /// Prepares the ship for a new run: power level 0, saved weapon, matching hitbox colour, alive,
    /// death time cleared, and placed below the field. That position is also stored as the garage
    /// return point.
    /// </summary>
    public void Reset()
    {
        bonusLevel = 0;
        SetShipWeapon();
        SetHitboxColor();
        dead = false;
        timeDeath = 0;
        Vector2 t = bullets01.toLocalPosition(new Vector2(0.5f, -0.2f));
        Vector3 v = t;
        transform.localPosition = v;
        exPlayerPosition = v;
    }

    void SetHitboxColor()
    {
        // Bullet weapons use the colour of the first item in their first sequence at the current
        // power level, lasers use their end colour at that level, and anything else is white.
        hitBox = currentWeapon >= 0 ?
            ((BulletWeaponScriptable)curWeapon.seqs[0].getItem(0)).bulletSprite.color[bonusLevel] :
             currentLaser ? 
             currentLaser.pL.colorFin(bonusLevel) :
             Color.white;

    }

    void LevelUp()
    {
        // Clamped so bonusLevel indexes the per-level colour arrays: with maxBonusLevel 4, levels
        // run 0 to 3 and a power-up at 3 stays at 3.
        bonusLevel = Mathf.Min(bonusLevel + 1, ConfigIngame.I.maxBonusLevel-1);
        PlayerStats.stats.powerup = bonusLevel;
        SetHitboxColor();
    }

    /// <summary>
    /// Each pickup type maps to one effect; types without a case are ignored.
    /// </summary>
    public void Bonus(IBonusItem bonus)
    {
        switch(bonus.type)
        {
            case BonusItem.BonusType.PowerUp:
                Score.I.ShowTextEvent(Score.TextType.PowerUp);
                LevelUp();
                break;
            case BonusItem.BonusType.Molotov:
                GlobalWeapons.I.MolotovItem.ammo++;
                break;
            case BonusItem.BonusType.MegaBomb:
                GlobalWeapons.I.MegaBombItem.ammo++;
                break;
            case BonusItem.BonusType.Bomb:
                GlobalWeapons.I.BombItem.ammo++;
                break;
            case BonusItem.BonusType.Emp:
                GlobalWeapons.I.EMPItem.ammo++;
                break;
            case BonusItem.BonusType.MonoLaser:
                GlobalWeapons.I.MonoLaserItem.ammo++;
                break;
            case BonusItem.BonusType.BulletRain:
                GlobalWeapons.I.BulletRainItem.ammo++;
                break;
            case BonusItem.BonusType.TurtleSpike:
                GlobalWeapons.I.TurtleSpikeItem.ammo++;
                break;
            case BonusItem.BonusType.MissileBomb:
                GlobalWeapons.I.BombMissileItem.ammo++;
                break;
            case BonusItem.BonusType.RagBar:
                RagBar.I.Bonus(bonus.param_f);
                break;
            case BonusItem.BonusType.Gift:
                PlayerStats.stats.collected_gift++;
                break;
        }   
    }

    /// <summary>
    /// Removes OnTick from both tick lists before adding it to one, so repeated calls never stack
    /// duplicate subscriptions. Demo ships listen to the demo tick. Movement and hitbox components
    /// run only when the ship is neither demo nor parked, and the weapon container is shown unless
    /// parked.
    /// </summary>
    void fixCallbacks() // papier a musique fix token
    {
        papierAMusique.tickCallbacks_demo -= OnTick;
        papierAMusique.tickCallbacks -= OnTick;
        if (demo)
        {
            papierAMusique.tickCallbacks_demo += OnTick;
        }
        else
        {
            papierAMusique.tickCallbacks += OnTick;
        }
        bool controllersEnabled = !(demo || garage);
        foreach (MonoBehaviour m in playerControllers)
        {
            m.enabled = controllersEnabled;
        }
        pmd.enabled = controllersEnabled;
        extendedWeaponsContainer.SetActive(!garage);
        hitboxes[0].gameObject.SetActive(controllersEnabled);
        
    }

    /// <summary>
    /// Every enable revives the ship and resubscribes. The rag hook is added only when the rag bar
    /// exists.
    /// </summary>
    void OnEnable()
    {
        dead = false;
        fixCallbacks();
        if (RagBar.I)
        {
            RagBar.I.OnRagOn.Add(OnRagOn);
        }
    }

    /// <summary>
    /// Each check guards against the music or rag bar objects already being gone, for example when
    /// the scene tears down.
    /// </summary>
    void OnDisable()
    {
        if (papierAMusique)
        {
            papierAMusique.tickCallbacks_demo -= OnTick;
            papierAMusique.tickCallbacks -= OnTick;
        }
        if (RagBar.I)
        {
            RagBar.I.OnRagOn.Remove(OnRagOn);
        }
    }

    /// <summary>
    /// Null for lasers; otherwise the shot data of the owned tier for this weapon.
    /// </summary>
    public BulletShotData curWeapon
    {
        get
        {
            if (currentWeapon >= 0)
            {
                return GameLib.I.l_weapons[currentWeapon].tiers[Data.GetItemTiers(Data.WeaponType.Ship, currentWeapon)];
            }
            return null;
        }
    }

    public int weaponsCount
    {
        get
        {
            return GameLib.I.l_weapons.Count;
        }
    }

    public int WeaponLevel
    {
        get;
        private set;
    }
    /// <summary>
    /// Each assignment refreshes WeaponLevel from saved data, so the two stay in step.
    /// </summary>
    public int currentWeaponID
    {
        get { return _currentWeaponID; }
        set
        {
            _currentWeaponID = value;
            WeaponLevel = Data.GetItemLevel(Data.WeaponType.Ship, currentWeaponID);
        }
    }

    public GameObject[] lazers
    {
        // A destroyed child compares false in Unity, so any destroyed laser, or a change in child
        // count, forces a rebuild from the container's direct children.
        get
        {
            // Rebuilt when a laser was destroyed or added since the last read.
            if (lazers_ == null || Array.Exists(lazers_, l => !l) || lazers_.Length != extendedWeaponsContainer.transform.childCount)
            {
                List<GameObject> ls = new List<GameObject>();
                for (int i = 0; i < extendedWeaponsContainer.transform.childCount; i++) // because .GetComponentInChildren<plasmaSize>() CAN RETURNS INACTIVES COMPONENTES
                {
                    ls.Add(extendedWeaponsContainer.transform.GetChild(i).gameObject);
                }
                lazers_ = ls.ToArray();
            }
            return lazers_;
        }
    }

    /// <summary>
    /// Index of the first active laser, or -1 when none is active.
    /// </summary>
    int laserActif
    {
        get
        {
            return Array.FindIndex(lazers, l => l.activeSelf);
        }
    }

    /// <summary>
    /// A fresh snapshot on each read, holding one active flag per laser child in child order.
    /// </summary>
    List<bool> exlazerState
    {
        get
        {
            return new List<GameObject>(lazers).ConvertAll<bool>((GameObject x) => { return x.activeSelf; });
        }
    }

    /// <summary>
    /// For each laser slot, turns this ship's laser on if it is active on any ship: A [true,false]
    /// and B [false,true] give [true,true]. The slot count comes from the first registered ship.
    /// The returned action puts back this ship's states from before the merge.
    /// </summary>
    public Action OnRagOn()
    {
        List<bool> exlazerState = this.exlazerState;
        List<List<bool>> exother_lazerState = players.ConvertAll<List<bool>>((Player p) => { return p.exlazerState; });

        List<bool> lazerActifstate = new List<bool>();
        for (int j = 0; j < exother_lazerState[0].Count; j++)
        {
            lazerActifstate.Add(false);
            for (int i = 0; i < exother_lazerState.Count; i++)
            {
                lazerActifstate[j] = lazerActifstate[j] || exother_lazerState[i][j];
            }
        }
        for (int i = 0; i < lazerActifstate.Count; i++)
        {
            lazers[i].SetActive(lazerActifstate[i]);
        }

        
        return (() => OnRagOff(exlazerState));
    }

    /// <summary>
    /// Restores active flags slot by slot; the list length sets how many slots are touched.
    /// </summary>
    public void OnRagOff(List<bool> exlazerStates)
    {
        for (int i=0; i<exlazerStates.Count; i++)
        {
            lazers[i].SetActive(exlazerStates[i]);
        }
    }

    /// <summary>
    /// Fires on each music tick only when the ship is active, alive, allowed to shoot and the music
    /// is running. In rag mode outside demo, every ship's bullet weapon fires from this ship's
    /// position at that ship's power level, and lasers are skipped. Otherwise only this ship's own
    /// bullet weapon fires.
    /// </summary>
    void OnTick(float lastTickTime)
    {
        if (garage || dead || ConfigIngame.I.please_dont_shot || papierAMusique.paused)
        {
            return;
        }
        if (!CanShoot)
        {
            return;
        }
        if(!demo && RagBar.I && RagBar.I.rag)
        {
            foreach (Player p in players)
            {
                if (p.currentWeapon < 0)
                {
                    continue; // ignore lazer. thank god...
                }
                p.curWeapon.Tick(transform, ConfigIngame.I.playersBulletSpawnConfig, p.bonusLevel, this);
            }
        }
        else if (currentWeapon >= 0)
        {
            curWeapon.Tick(transform, ConfigIngame.I.playersBulletSpawnConfig, bonusLevel, this);
        }
    }

    /// <summary>
    /// Cached on first read and, unlike playerControllers, holds only children active at that
    /// moment; fixCallbacks toggles the first entry.
    /// </summary>
    List<PlayerHitBox> hitboxes__;
    public List<PlayerHitBox> hitboxes
    {
        get
        {
            if (hitboxes__ == null)
            {
                hitboxes__ = new List<PlayerHitBox>(GetComponentsInChildren<PlayerHitBox>());
            }
            return hitboxes__;
        }
    }

    public PlayerMoverDigit pmd;

    /// <summary>
    /// Includes inactive children, so fixCallbacks can switch them back on after they were
    /// disabled.
    /// </summary>
    List<MonoBehaviour> playerControllers_;
    List<MonoBehaviour> playerControllers
    {
        get
        {
            if(playerControllers_==null)
            {
                playerControllers_ = new List<MonoBehaviour>();
                playerControllers_.AddRange(GetComponentsInChildren<PlayerMoverDigit>(true));
                playerControllers_.AddRange(GetComponentsInChildren<PlayerHitBox>(true));
            }
            return playerControllers_;
        }
    }

    [HeaderAttribute("FX")]
    public EmitShootFX shootFX;
    public EmitShootFX hitboxFX;

    /// <summary>
    /// Setting dead forces the garage on, but clearing dead leaves the garage state as it is.
    /// </summary>
    public bool dead
    {
        get
        {
            return dead_;
        }
        set
        {
            dead_ = value;
            if (dead)
            {
                garage = true; // dead == automaticly on garage
            }
        }
    }
    bool garage_ = false;
    /// <summary>
    /// Entering the garage saves the position. The model is shown or hidden only when the state
    /// changes and the ship is not in demo. Leaving the garage outside demo hands movement over
    /// from the old Current and makes this ship Current. fixCallbacks runs again after that
    /// handover.
    /// </summary>
    public bool garage
    {
        get
        {
            return garage_;
        }
        set
        {
            if(value && !garage_)
            {
                exPlayerPosition = transform.localPosition;
            }
            if (value!=garage_)
            {
                if (!demo) // demo inversed garage -> no change
                {
                    model.SetActive(!value);
                }               
            }
            garage_ = value;
            fixCallbacks();
            if (!value && !demo) // take le control (if you are in garage you dont want to take the control of the player, that's just a bug.
            {
                if (Current)
                {
                    pmd.SwapFrom(Current.pmd);
                }
                Current = this;
                transform.localPosition = exPlayerPosition; // JOLI CODE IL SERT A RIEN ICI
            }
            fixCallbacks();
        }
    }

    public bool demo_ = false;
    /// <summary>
    /// Demo ships are always shown; leaving demo shows the model only if the ship is not parked and
    /// resets its scale.
    /// </summary>
    public bool demo
    {
        get
        {
            return demo_;
        }
        set
        {
            demo_ = value;
            fixCallbacks();
            if (value)
            {
                if (!model.activeSelf)
                {
                    model.SetActive(true);
                }
            }
            else
            {
                if (model.activeSelf)
                {
                    model.SetActive(!garage_);
                    transform.localScale = Vector3.one;
                }
            }
        }
    }

    public GameObject garageG;

    float speed
    {
        get
        {
            return Time.deltaTime * 300;
        }
    }

    public Color hitBox;

    public bool CanShoot
    {
        get
        {
            return !papierAMusique.paused && !ConfigIngame.levelEnded && !GlobalWeapons.I.overrideWeapon;
        }
    }

    /// <summary>
    /// Parked ships follow the garage marker by converting its world position into the parent's
    /// local space.
    /// </summary>
    void Update()
    {
        if (garage && !demo)
		{
            transform.localPosition = transform.parent.InverseTransformPoint(garageG.transform.position);
		}

        if (Current == this)
        {
            // Before play starts, or while a replacement ship waits on paused music, the Current
            // ship eases toward height 0.35, covering a 2*deltaTime fraction of the gap each
            // frame.
            if ((!Menu.I.timerBeforeStart.canPlay && !Menu.I.timerBeforeStart.inAnim) || (newShip && papierAMusique.paused))
            {
                Vector2 exPos = transform.localPosition;
                Vector3 v = bullets01.toLocalPosition(new Vector2(0.5f, 0.350f));
                transform.localPosition = Vector2.Lerp(exPos, v, 2 * Time.deltaTime);
            }
        }
        // At level end the ship flies up toward y 1.2 and, once past 1.1, calls GoodJob and clears
        // levelEnded so this block runs to completion only once.
        if (Current == this && ConfigIngame.levelEnded && !newShip)
        {
            if (!Menu.I.pre_goodjob.activeSelf)
            {
                Menu.I.pre_goodjob.SetActive(true);
                SoundLibrary.instance.PlayInGameSound("ShipArriving");
                SoundLibrary.instance.PlayGoodJobJingle();
            }
            Vector2 exPos = transform.localPosition;
            Vector3 v = bullets01.toLocalPosition(new Vector2(0.5f, 1.200f));
            transform.localPosition = Vector2.Lerp(exPos, v, 2 * Time.deltaTime);
            if (transform.localPosition.y >= bullets01.toLocalPosition(new Vector2(0.5f, 1.100f)).y)
            {
                Menu.I.GoodJob();
                ConfigIngame.levelEnded = false;
            }
        }
        // Emits a new hitbox pulse only when the previous one has no particles left, so pulses
        // never overlap; an override weapon's colour takes precedence.
        if (Current && Current == this && !demo && !garage && ConfigIngame.I.particules_hitbox.count == 0)
        {
            Color hnC = GlobalWeapons.I.overrideWeapon ? GlobalWeapons.I.overrideColor : currentWeapon >= 0 ? ((BulletWeaponScriptable)curWeapon.seqs[0].getItem(0)).bulletSprite.color[bonusLevel] :
            currentLaser ? currentLaser.pL.colorFin(currentLaser.level) : Color.white;
            hitboxFX.Emit(ConfigIngame.I.particules_hitbox, new Vector2(0.5f, 0.5f), 7.5f, hnC, 1);
        }
    }


    /// <summary>
    /// Point on the unit circle at i/n of a full turn; i == n returns to angle 0, which closes the
    /// gizmo polygon.
    /// </summary>
    Vector2 angular(int i, int n)
    {
        float a = Mathf.PI * 2 * i / n;
        return new Vector2(Mathf.Cos(a), Mathf.Sin(a));
        
    }

    void OnDrawGizmos()
    {
        Vector2 center = bullets01.to01Position(transform.localPosition);
        int n = 12;
        for (int i = 0; i < n; i++)
        {
            bullets01.DrawGizmosLine(center, angular(i, n) * HitboxSize, angular(i + 1, n) * HitboxSize);
        }
    }

    /// <summary>
    /// Holds one weapon's sequences plus lazily built per-sequence timing state, and turns ticks
    /// into bullet spawns.
    /// </summary>
    public class BulletShotData0<WImpl> where WImpl : IWeapon
    {
        public WImpl seqs;

        PapierAMusique papierAMusique;
        PisteData[] pistes = null;

        /// <summary>
        /// Valid only after the pistes have been built by a Tick; before that the array is null.
        /// </summary>
        public PisteData this[int i]
        {
            get
            {
                return pistes[i];
            }
        }

        /// <summary>
        /// Drops the timing state so the next Tick rebuilds it against the given music object,
        /// restarting every sequence.
        /// </summary>
        public void Reset(PapierAMusique p)
        {
            pistes = null;
            this.papierAMusique = p;
        }

        /// <summary>
        /// Builds one PisteData per sequence in seqs on first use.
        /// </summary>
        void checkPistes()
        {
            IWeapon w = this.seqs;
            if (pistes == null)
            {
                pistes = new PisteData[seqs.Count];
                for (int i = 0; i < pistes.Length; i++)
                {
                    pistes[i] = new PisteData(w[i], papierAMusique);
                }
            }
        }

        /// <summary>
        /// Ticks every sequence and reports whether any of them fired on this tick.
        /// </summary>
        public bool Tick(Transform transform, ConfigIngame.BulletSpawnerConfig[] b, int bonusLevel, FXShooter shooter=null)
        {
            checkPistes();

            bool res = false;
            for (int i = 0; i < pistes.Length; i++)
            {
                if (pistes[i].Tick(transform, b, bonusLevel, shooter))
                {
                    res = true;
                }
            }
            return res;
        }

        /// <summary>
        /// Returns false without shooting when no sequences are assigned; this overload can also
        /// start lasers or animations through PisteData.
        /// </summary>
        public bool Tick(Vector2 center, float angular, ConfigIngame.BulletSpawnerConfig[] b, int bonusLevel, LaserBullet lb, int bulletIndice, Bullets.BulletData bullet = null, FXShooter shooter = null)
        {
            if (seqs == null)
                return false;
            checkPistes();
            bool res = false;
            for (int i = 0; i < pistes.Length; i++)
            {
                if (pistes[i].Tick(center, angular, b, bonusLevel, lb, bulletIndice, bullet, shooter))
                {
                    res = true;
                }
            }
            return res;
        }

        public bool Tick(Bullets.BulletData bullet, float angular, ConfigIngame.BulletSpawnerConfig[] bsc, int bonusLevel, LaserBullet lb, int bulletIndice)
        {
            return Tick(bullet.center, angular, bsc, bonusLevel, lb, bulletIndice, bullet, null);
        }

        /// <summary>
        /// Timing for one sequence: a countdown of music ticks plus two counters. The global one
        /// advances on every shot, and the repetition one can reset.
        /// </summary>
        public class PisteData
        {
            PapierAMusique papierAMusique;
            ISequence<IBulletWeaponScriptableROOT> seq;
            int ntick;
            int index_shoot_repeatition;
            int global_index_shoot_repeatition;
            int currentWeapon;

            public PisteData(ISequence<IBulletWeaponScriptableROOT> seq, PapierAMusique p)
            {
                this.seq = seq;
                this.papierAMusique = p;
                Reset();
            }

            /// <summary>
            /// Current step of the sequence, chosen by the global shot counter.
            /// </summary>
            public IBulletWeaponScriptableROOT w
            {
                get
                {
                    return seq[global_index_shoot_repeatition];
                }
            }

            public void Reset()
            {
                // Starting the countdown at 1 makes the first Tick fire at once.
                ntick = 1;
                index_shoot_repeatition = 0;
                global_index_shoot_repeatition = 0;
                currentWeapon = 0;
            }

            /// <summary>
            /// Counts down one tick; on reaching zero it reloads from the step's deltaTime,
            /// truncated to whole ticks, fires bullet steps, and advances the counters.
            /// </summary>
            public bool Tick(Transform transform, ConfigIngame.BulletSpawnerConfig[] b, int bonusLevel, FXShooter shooter)
            {
                ntick--;
                if (ntick == 0)
                {
                    ntick = (int)w.deltaTime;
                    if(w is IBulletWeaponScriptable)
                    {
                        CircleShoot((w as IBulletWeaponScriptable), transform, b, bonusLevel, shooter);
                    }
                    AfterShoot();
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Same countdown, but it dispatches on the step kind: bullets fire from the given
            /// centre and angle, lasers start on the LaserBullet, and animation steps run on the
            /// origin bullet.
            /// </summary>
            public bool Tick(Vector2 center, float angular, ConfigIngame.BulletSpawnerConfig[] b, int bonusLevel, LaserBullet lb, int bulletIndice, Bullets.BulletData origin = null, FXShooter shooter = null)
            {
                ntick--;
                if (ntick == 0)
                {
                    ntick = (int)w.deltaTime;

                    if (w is IBulletWeaponScriptable)
                    {
                        IBulletWeaponScriptable w_ = w as IBulletWeaponScriptable;
                        CircleShoot(w_, center, angular, b[w_.bulletsIndex], bonusLevel, shooter);
                    }
                    else if(w is ILaserScriptable)
                    {
                        ILaserScriptable lz = (w as ILaserScriptable);
                        lb.StartLazer(bulletIndice, lz.nHit, lz.spawns, lz.angulars, lz.periode, lz.tempsCharge, lz.laserSize);
                    }
                    else if(w is IBulletWeaponAnimScriptable)
                    {
                        IBulletWeaponAnimScriptable anim = (w as IBulletWeaponAnimScriptable);
                        anim.Anim(origin, papierAMusique);
                    }
                    else
                    {
                        Debug.LogError("Mais quel est ce type d'arme ??? " + w);
                    }

                    AfterShoot();
                    return true;
                }
                return false;
            }

            public void CircleShoot(IBulletWeaponScriptable w, Transform transform, ConfigIngame.BulletSpawnerConfig[] b, int bonusLevel, FXShooter shooter)
            {
                CircleShoot(w, transform, b[w.bulletsIndex], bonusLevel, shooter);
            }

            /// <summary>
            /// Converts the shooter's world position into ConfigIngame's local space divided by its
            /// rect size, and fires at angle PI/2, which points straight up.
            /// </summary>
            public void CircleShoot(IBulletWeaponScriptable w, Transform transform, ConfigIngame.BulletSpawnerConfig b, int bonusLevel, FXShooter shooter)
            {
                Vector2 size = (ConfigIngame.I.transform as RectTransform).rect.size;
                Vector3 pos = ConfigIngame.I.transform.InverseTransformPoint(transform.position);
                Vector2 res = new Vector2(pos.x / size.x, pos.y / size.y);
                CircleShoot(w, res, Mathf.PI / 2, b, bonusLevel, shooter);
            }

            void CircleShoot(IBulletWeaponScriptable w, Vector2 center, float angular, ConfigIngame.BulletSpawnerConfig b, int bonusLevel, FXShooter shooter = null)
            {
                BulletShotData0<WImpl>.CircleShoot(w, b, index_shoot_repeatition, center, angular, bonusLevel, w.spawn_ennemy != null ? w.spawn_ennemy.ennemy : null, null, shooter);
            }

            /// <summary>
            /// The repetition counter goes back to 0 whenever Sequences.Step matches the global
            /// counter modulo the sequence count; it feeds BWSmodule and the spawn choice.
            /// </summary>
            void AfterShoot()
            {
                global_index_shoot_repeatition++;
                if (Sequences.Step(seq, global_index_shoot_repeatition) == global_index_shoot_repeatition % Sequences.count(seq))
                {
                    index_shoot_repeatition = 0;
                }
                else
                {
                    index_shoot_repeatition++;
                }
            }
        }

        /// <summary>
        /// Plain modulo, or a triangle wave when tickModuloReverse is set: with tickmodulo 3, ticks
        /// 0 to 5 give 0,1,2,3,2,1.
        /// </summary>
        public static int BWSmodule(IBulletWeaponScriptable bullet, int tick)
        {
            if (!bullet.tickModuloReverse)
                return tick % bullet.tickmodulo;
            else
            {
                int modulo_n = tick % (bullet.tickmodulo * 2);
                if (modulo_n >= bullet.tickmodulo)
                    return bullet.tickmodulo * 2 - modulo_n;
                return modulo_n;
            }
        }

        /// <summary>
        /// Fires one volley and returns how many bullets were spawned. Each bullet is registered
        /// with the optional linked, path and shooting helpers in b under the index that AddBullet
        /// returns.
        /// </summary>
        public static int CircleShoot(IBulletWeaponScriptable w, ConfigIngame.BulletSpawnerConfig b, int index_shoot_repeatition, Vector2 center, float addonAngular, int bonusLevel, IEnnemyParam ennemy_to_set = null, IEnnemyWave wave = null, FXShooter FXShooter = null)
        {
            if (w.playSoundOnFire)
            {
                SoundEventManager.I.PlayLocked(w.sound);
            }
            
            int modulo = BWSmodule(w, index_shoot_repeatition);
            // Example: n = 3, ntickmoduled 0.5, modulo 3 gives 3 + round(1.5) = 5 bullets.
            int weaponNb = w.n + Mathf.RoundToInt(w.ntickmoduled * (modulo));
            // FX speed: an explicit positive speed, otherwise the tick interval. When speed is 0
            // it becomes shots per second, so deltaTime 4 with timeTick 0.125 gives 1/(4*0.125) =
            // 2. It is capped at 9, and a value of 0 or less emits no FX.
            float s = w.speed > 0 ? w.speed : (int)w.deltaTime;
            if (w.speed == 0 && s > 0)
            {
                s = (1 / (s * PapierAMusique.I(PapierAMusique.Mode.Normal).timeTick)); // 1f = 1 second
            }
            if (s > 9)
            {
                s = 9;
            }
            // FX coordinates are relative to this fixed point in the shooter's particle space,
            // with x offsets scaled by the field width.
            Vector2 middle = new Vector2(0.5f, 0.6f);
            float width = b.bm.bullets.rewidth;
            if (w.fxMode == Particule.FxMode.FxPreDef && FXShooter != null && FXShooter.CanShoot)
            {
                Color c = b.bm.bullets.s[w.spriteindice].color[bonusLevel];
                for (int i=0; i<w.fxPosition.Length; i++)
                {
                    if(s > 0)
                    FXShooter.shootFX.Emit(FXShooter.particule_FX, middle + new Vector2(w.fxPosition[i].x * width, w.fxPosition[i].y), s, c, w.size);
                }
            }

            
            for (int i = 0; i < weaponNb; i++)
            {
                // Evenly spread mode offsets bullet i by angular*(i-(N-1)/2)/N; for N = 3 and
                // angular 0.6 that gives -0.2, 0, 0.2. Random mode draws from ±angular/2 instead.
                float angular = w.angular + w.angulartickmoduled * modulo;
                float shootAngular = addonAngular + w.angularGlobalDec + w.angularDeltaPerTick * index_shoot_repeatition + w.angularDeltaPerTickModuled * modulo +
                    (w.randomshoot ? UnityEngine.Random.Range(-angular / 2, angular / 2) : (angular * (i - (weaponNb - 1) / 2f) / weaponNb));
                Vector2 velocity = new Vector2(Mathf.Cos(shootAngular) * w.speedBullet, Mathf.Sin(shootAngular) * w.speedBullet);

                // With spawnFirstIndexModuled, bullets in one volley cycle through the spawn
                // points; otherwise the whole volley uses the point picked by the repetition
                // counter. With no spawn points, bullets start at the centre.
                Vector2 spawnXY = w.spawns.Length == 0 ? Vector2.zero : w.spawnFirstIndexModuled ? w.spawns[i % w.spawns.Length] : w.spawns[(index_shoot_repeatition % w.spawns.Length)];
                spawnXY = center + new Vector2(spawnXY.x * width, spawnXY.y);
                if(FXShooter!=null && FXShooter.CanShoot)
                {
                    Color c = b.bm.bullets.s[w.spriteindice].color[bonusLevel];
                    Vector2 rect = FXShooter.rect;
                    Vector2 spawnXY2 = w.spawns.Length == 0 ? Vector2.zero : w.spawnFirstIndexModuled ? w.spawns[i % w.spawns.Length] : w.spawns[(index_shoot_repeatition % w.spawns.Length)];
                    spawnXY2 = new Vector2(spawnXY2.x * width / rect.x, spawnXY2.y / rect.y);
                    Vector2 p = new Vector2(middle.x + spawnXY2.x,middle.y + spawnXY2.y);
                    if (w.fxMode == Particule.FxMode.FxPerBullet)
                    {
                        if(s > 0)
                        FXShooter.shootFX.Emit(FXShooter.particule_FX, p, s, c, w.size);
                    }
                }

                // The sprite angle subtracts PI/2 so a shot straight up has sprite rotation 0
                // before angularSprite0; an enemy parameter replaces the weapon's sprite.
                int l = b.bm.AddBullet(ennemy_to_set == null ? w.spriteindice : ennemy_to_set.sprite
                    , velocity, spawnXY, w.angularSprite0 + shootAngular - Mathf.PI / 2, w.angularSpeed, w.angularDirection0 + w.angularDirectionangularFactor * (i - (weaponNb - 1) / 2f) / weaponNb
                    , (w.angularDirectionangularFactorSpeedD) * (i - (weaponNb - 1) / 2f) / weaponNb + w.angularDirectionangularFactorSpeed, w, bonusLevel);

                if (b.bl != null)
                {
                    b.bl.AddBullet(l, ennemy_to_set);
                }
                if (b.bp != null)
                {
                    b.bp.AddBullet(l, wave);
                }
                // A curved wave takes its weapon from its first phase, falling back to the enemy's
                // weapon. A bullet-like wave uses its own ammo and aim. Anything else gets 1000
                // shots aimed relative to the bullet.
                if (b.bs != null)
                {
                    if (wave is IEnnemyWaveWithCurve)
                    {
                        EnnemyWaveWithCurve.IPhase p = ((wave as IEnnemyWaveWithCurve).GetPhase(0));
                        IWeapon _w = ConfigIngame.I.PickWeapons<IWeapon>(p);
                        if (_w == null)
                            _w = ConfigIngame.I.PickWeapons<IWeapon>(ennemy_to_set);
                        b.bs.Add(l, _w, p.munitions, 0, p.shotDirectionPlayer, p.angularShotDec);                     
                    }
                    else if (wave is IEnnemyWaveLikeBullet)
                    {
                        IEnnemyWaveLikeBullet p = (IEnnemyWaveLikeBullet)wave;
                        b.bs.Add(l, ConfigIngame.I.PickWeapons<IWeapon>(ennemy_to_set), p.munitions, 0, p.shotDirectionPlayer, p.angularShotDec);
                    }
                    else
                    {
                        b.bs.Add(l, ConfigIngame.I.PickWeapons<IWeapon>(ennemy_to_set), 1000, 0, BulletEnnemyMover.Direction.Relative, 0);
                    }
                }
            }
            return weaponNb;
        }
    }
}
