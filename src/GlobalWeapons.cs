/*
 * Coordinates the player's weapon items, bonus shields and the "wings" animations shown while a
 * weapon override runs. Awake builds the item list, and Init sets ammo on it and picks the first
 * active item as current. Most player events (death, switch, new player, quit, hit) are relayed to
 * the shields and the current item, along with the switch-player button's reload lock. The
 * override calls show and hide as many wings as the current weapon's tier and run a caller action
 * when the animation ends. The explosion helpers damage enemy and bullet entries around a point
 * given in 0..1 field coordinates.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GlobalWeapons : MonoBehaviour
{
    [HeaderAttribute("Infos")]
    [SerializeField]
    private ReloadingButton _switchPlayer;

    [HeaderAttribute("Bonus")]
    public BonusShield BonusShield;
    public CircularBallShield BallShield;
    [Space]
    
    [HeaderAttribute("Items")]
    public MolotovItem MolotovItem;
    public BombItem BombItem;
    public EMPItem EMPItem;
    public MegaBombItem MegaBombItem;
    public MonoLaserItem MonoLaserItem;
    public BulletRainItem BulletRainItem;
    public TurtleSpikeItem TurtleSpikeItem;
    public BombMissileItem BombMissileItem;
    [NonSerialized]
    public WeaponItem current;
    [Space]

    [HeaderAttribute("Wings")]
    [SerializeField]
    private AnimParts[] _wings;

    private List<WeaponItem> _items = new List<WeaponItem>();

    private Item Freeze;
    private Item Split;
    private Item Emp;
    private bool _overrideWeapon = false;
    public bool overrideWeapon
    {
        get
        {
            return _overrideWeapon;
        }
    }
    public Color overrideColor
    {
        get
        {
            return current.hitboxColor;
        }
    }

    [HeaderAttribute("Debug")]
    [SerializeField]
    private int _startingAmmo = 10;


    public PapierAMusique.Mode mode = PapierAMusique.Mode.Normal;

    public BulletMover ennemis;
    public BulletMover[] all_ennemies;
    public BulletMoverDirection[] ennemis_bullets;
    public EmitParticles bombEMP;
    private BulletMover[] ennemis_plus_bullets_;

    /// <summary>
    /// Built once on first read, from ennemis_bullets with ennemis added last, and then cached.
    /// </summary>
    private BulletMover[] ennemis_plus_bullets
    {
        get
        {
            if(ennemis_plus_bullets_ == null)
            {
                var l = new List<BulletMover>(ennemis_bullets);
                l.Add(ennemis);
                ennemis_plus_bullets_ = l.ToArray();
            }
            return ennemis_plus_bullets_;
        }
    }
    public void OnPlayerDeath()
    {
        BonusShield.Stop();
        BallShield.Stop();
        current.OnPlayerDeath();
        // Reloading stays locked until OnNewPlayer unlocks it.
        _switchPlayer.LockReloading();
    }
    public void OnQuit()
    {
        current.OnQuit();
    }
    public void OnPlayerSwitch()
    {
        BonusShield.OnPlayerSwitch();
        BallShield.OnPlayerSwitch();
        current.OnPlayerSwitch();
    }
    public void LockButtons(float time)
    {
        // Uses the Demo clock for both the switch button and the current item's reload.
        _switchPlayer.StartReloading(time, PapierAMusique.Mode.Demo, null);
        current.CustomReload(time, PapierAMusique.Mode.Demo);
    }
    public void OnNewPlayer()
    {
        BallShield.OnPlayerSwitch();
        current.OnNewPlayer();
        _switchPlayer.UnlockReloading();
    }
    public WeaponItem GetItem(int index)
    {
        return _items[index];
    }

    public void Reset()
    {
        Init();
    }

    /// <summary>
    /// Ammo is set before FindCurrent, and current must be found before its button icon is set.
    /// </summary>
    public void Init()
    {
        InitAmmo(_startingAmmo);
        FindCurrent();
        current.SetButtonIcon();
        _switchPlayer.Stop();
        _switchPlayer.UnlockReloading();
        BallShield.Init();
    }

    private void InitAmmo(int ammo)
    {
        for (int i = 0; i < _items.Count; ++i)
        {
            _items[i].Init(ammo);
        }
    }

    /// <summary>
    /// Takes the first active item in Awake's list order. If none is active, current keeps its
    /// previous value.
    /// </summary>
    private void FindCurrent()
    {
        for(int i = 0; i < _items.Count; ++i)
        {
            if (_items[i].active)
            {
                current = _items[i];
                return;
            }
        }
    }

    /// <summary>
    /// The list order fixes the indexes that GetItem and FindCurrent use.
    /// </summary>
    void Awake()
    {
        _items = new List<WeaponItem>();
        _items.Add(MolotovItem);
        _items.Add(EMPItem);
        _items.Add(MegaBombItem);
        _items.Add(MonoLaserItem);
        _items.Add(BulletRainItem);
        _items.Add(TurtleSpikeItem);
        _items.Add(BombMissileItem);
    }
    //Wings animations

    public void StartOverrideWeapon(Action toReplace, bool doWingsAnim, Color color, float duration)
    {
        _overrideWeapon = true;
        _switchPlayer.StartReloading(duration, PapierAMusique.Mode.Normal, null);
        if (doWingsAnim)
        {
            SoundLibrary.instance.PlayInGameSound("WingsStart", 0);
            // The tier gives the highest wing index used, so tier 2 shows wings 0, 1 and 2.
            int tier = Data.GetItemTiers(Data.WeaponType.Actif, current.index);
            int index = tier;
            float refTime = _wings[0].apparitionDuration;
            float time = _wings[index].apparitionDuration;
            // For example, if wing 0's apparition lasts 1 s and wing 2's lasts 2 s, invSpeed is 2,
            // so wing 2 appears in 1 s, as long as wing 0's own apparition.
            float speed = refTime / time;
            float invSpeed = 1f / speed;
            for(int i = index; i >= 0; --i)
            {
                _wings[i].gameObject.SetActive(true);
                _wings[i].SetColor(color);
                // Wings are parented to the current player and centered on it, starting from zero
                // size.
                _wings[i].transform.SetParent(Player.Current.transform);
                _wings[i].rect.anchoredPosition = Vector2.zero;
                _wings[i].rect.sizeDelta = Vector2.zero;
                // Only the highest wing carries toReplace, so it runs once, when that wing's
                // apparition ends.
                _wings[i].StartAnim((i == index)?toReplace:null, 1f, invSpeed);
            }
        }
        else
        {
            toReplace();
        }
    }
    public void StopOverrideWeapon(Action after, bool doWingsAnim)
    {
        if (!_overrideWeapon)
            return;
        // An empty action lets the cleanup below be appended. The caller's action runs first, then
        // the cleanup.
        if (after == null)
            after = () => { };
        after += () =>
        {
            _switchPlayer.Stop();
            _overrideWeapon = false;
            for (int i = 0; i < _wings.Length; ++i)
            {
                _wings[i].gameObject.SetActive(false);
            }
        };
        if (doWingsAnim)
        {
            SoundLibrary.instance.PlayInGameSound("WingsStart", 0);
            int tier = Data.GetItemTiers(Data.WeaponType.Actif, current.index);
            // Covers the same wings StartOverrideWeapon showed, as long as the current weapon's
            // tier is unchanged.
            int count = tier + 1;
            for(int i = 0; i < count ; ++i)
            {
                // Only the last wing gets the combined callback, so cleanup runs when that wing
                // finishes disappearing, or at once if it had nothing playing.
                _wings[i].Stop((i == count - 1)?after:null);
            }
        }
        else
        {
            for(int i = 0; i < _wings.Length; ++i)
            {
                _wings[i].gameObject.SetActive(false);
            }
            after();
        }
    }

	public void OnWeaponHit()
    {
        current.OnWeaponHit();
    }

    private void FreezeClicked()
    {
        // Does nothing without a remaining charge. Otherwise it spends one and freezes the
        // Freezable clock.
        if (Freeze.Number <= 0)
            return;
        Freeze.Number--;
        var b = PapierAMusique.I(PapierAMusique.Mode.Freezable);
        b.Freeze();
    }

    /// <summary>
    /// The blast radius grows linearly from 0 to 1 over duration on the selected clock. For
    /// example, with duration 0.5 at 0.25 s, the radius is 0.5.
    /// </summary>
    private IEnumerator BombExplosion(Vector2 position, bool hitEnnemis, bool hitBullets, float duration = 0.5f)
    {
        float start = PapierAMusique.I(mode).time;
        while(PapierAMusique.I(mode).time - start < duration)
        {
            float time = Mathf.Clamp01((PapierAMusique.I(mode).time - start) / duration);
            if (hitEnnemis)
            {
                for (int i = 0; i < all_ennemies.Length; ++i)
                {
                    // Walks from the last index down, so entries removed by a hit would not shift
                    // the indexes still to visit.
                    for (int j = all_ennemies[i].bullets.count - 1; j >= 0; --j)
                    {
                        // The enemy distance is multiplied by √2, so enemies are reached later. An
                        // enemy at 0.3 counts as 0.42 and is hit once the radius passes that.
                        float dist = (all_ennemies[i].bullets.bullets[j].center - position).magnitude * Mathf.Sqrt(2);
                        if (dist < time)
                            all_ennemies[i].HasBeenHit(j, ConfigIngame.I.explosion_dammage, BulletMoverInfo.HitStatus.Hit);
                    }
                }
            }
            if (hitBullets)
            {
                for (int i = 0; i < ennemis_bullets.Length; ++i)
                {
                    for (int j = ennemis_bullets[i].bullets.count - 1; j >= 0; --j)
                    {
                        float dist = (ennemis_bullets[i].bullets.bullets[j].center - position).magnitude;
                        if (dist < time)
                            ennemis_bullets[i].HasBeenHit(j, ConfigIngame.I.explosion_dammage, BulletMoverInfo.HitStatus.Destroyed);
                    }
                }
            }
            // Waits one frame between growth steps. The loop ends once elapsed time reaches
            // duration.
            yield return false;
        }
        yield break;
    }

    /// <summary>
    /// Hits every entry of the selected movers at once, whatever their position, with the default
    /// hit status.
    /// </summary>
    private void InstantExplosion(Vector2 position, bool hitEnnemis, bool hitBullets)
    {
        if (hitEnnemis)
        {
            for (int i = 0; i < all_ennemies.Length; ++i)
            {
                for (int j = all_ennemies[i].bullets.count - 1; j >= 0; --j)
                {
                    all_ennemies[i].HasBeenHit(j, ConfigIngame.I.explosion_dammage);
                }
            }
        }
        if (hitBullets)
        {
            for (int i = 0; i < ennemis_bullets.Length; ++i)
            {
                for (int j = ennemis_bullets[i].bullets.count - 1; j >= 0; --j)
                {
                    ennemis_bullets[i].HasBeenHit(j, ConfigIngame.I.explosion_dammage);
                }
            }
        }
    }

    static GlobalWeapons i;
    /// <summary>
    /// Finds the scene instance on first access and caches it.
    /// </summary>
    public static GlobalWeapons I
    {
        get
        {
            if(!i)
            {
                i = FindObjectOfType<GlobalWeapons>();
            }
            return i;
        }
    }

    public void ClearEnnemyBullets(float duration = 0.5f)
    {
        // The blast is centered on the player, converted to the 0..1 coordinates that bullet
        // centers use.
        var center = ennemis.bullets.to01Position(Player.Current.transform.localPosition);
        var c = StartCoroutine(BombExplosion(center, false, true, duration));
        PapierAMusique.Link(c, this);
    }
    public void ClearEverythings(float duration = 0.5f)
    {
        var center = ennemis.bullets.to01Position(Player.Current.transform.localPosition);
        var c = StartCoroutine(BombExplosion(center, true, true, duration));
        PapierAMusique.Link(c, this);
    }
    public void ClearEnnemiesAndBullets()
    {
        // Center of the 0..1 field.
        var center = new Vector2(0.5f, 0.5f);
        InstantExplosion(center, true, true);
    }

	[System.Serializable]
	public class Item
    {
        public AdvancedButton button;
        public Text txt;

        public int index;
        int Number_;
        public int Number
        {
            get
            {
                return Number_;
            }
            // Every write refreshes the label, shows the button only when the active config for
            // the current preference equals index, and refreshes the in-game buttons.
            set
            {
                Number_ = value;
                txt.text = value.ToString();
                button.gameObject.SetActive(Data.I.pref_configActif[Data.I.pref_currentConfig.val] == index);
                ConfigIngame.I.UpdateInGameBtn();
            }
        }
    }
}
