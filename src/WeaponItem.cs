/*
 * Base for active weapons shown as an in-game button with ammo. Init binds the button and sets the
 * rarity colours. A click with ammo left calls Action, which spends one charge, counts stats and
 * quest progress, and calls the subclass hook OnAction with the current level and tier. It then
 * starts a reload, or locks the button when ammo runs out. Subclasses override Preload,
 * OnPlayerDeath, OnQuit and OnBulletExplode as needed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

//*****************

[Serializable]
public class WeaponItem
{
    [Header("Game Infos")]

    [SerializeField]
    private BonusItem.BonusType _type;
    [SerializeField]
    private int _index;
    [SerializeField]
    protected float _range;
    [SerializeField]
    protected AnimationCurve _progress;
    [SerializeField]
    protected EmitParticles _particles;
    [SerializeField]
    protected PapierAMusique.Mode _mode;
    /// <summary>
    /// Read and written through ammo so the label and button stay in step.
    /// </summary>
    private int _ammo;

    [Header("Linking")]
    [SerializeField]
    private AdvancedButton _button;
    [SerializeField]
    private ReloadingButton _reloading;
    [SerializeField]
    private Image _buttonIcon;
    [SerializeField]
    private Image _backgroundCard;
    [SerializeField]
    private Image _bordsCard;
    [SerializeField]
    private Text _text;

    [SerializeField]
    protected float _particleScale = 1f;
    [SerializeField]
    protected float _collisionTimeScale = 1f;
    [SerializeField]
    protected float _particuleTimeScale = 1f;
    [SerializeField]
    protected float _reloadTime = 0.5f;

    public int ammo
    {
        get
        {
            return _ammo;
        }
        set
        {
            // Setting ammo refreshes the label and shows the button only when the current
            // configuration's active slot is this item's index. It then refreshes the in-game
            // buttons.
            _ammo = value;
            _text.text = value.ToString();
            _button.gameObject.SetActive(Data.I.pref_configActif[Data.I.pref_currentConfig.val] == _index);
            ConfigIngame.I.UpdateInGameBtn();
        }
    }

    public BonusItem.BonusType type { get { return _type; } }
    public int index { get { return _index; } }
    /// <summary>
    /// Reflects the button's own active flag, not whether its parents are shown.
    /// </summary>
    public bool active { get { return _button.gameObject.activeSelf; } }

    public PapierAMusique.Mode mode { get { return _mode; } }

    public virtual Color hitboxColor
    {
        get { return Color.white; }
    }

    public virtual float multiplier
    {
        get
        {
            return 1f;
        }
    }

    public int level { get { return Data.GetItemLevel(Data.WeaponType.Actif, _index); } }


    //***********************	
    public void Init(int startingAmmo)
    {
        ammo = startingAmmo;
        // Clearing first keeps repeated Init calls from stacking click handlers.
        _button.onClick.RemoveAllListeners();
        _button.onClick.AddListener(() => OnClicked());
        int rarity = Data.GetActifRarity(_index);
        _backgroundCard.color = Data.I.Lib.rarityBGColor[rarity];
        _bordsCard.color = Data.I.Lib.rarityColor[rarity];
        _reloading.Stop();
    }

    public void SetButtonIcon()
    {

        // A negative tier hides the button; the reload state is unlocked either way.
        if (Data.GetItemTiers(Data.WeaponType.Actif, _index) < 0)
        {
            _button.gameObject.SetActive(false);
        }
        else
        {
            _buttonIcon.sprite = Data.I.Lib.activWeapons[_index].transfo[Data.GetItemTiers(Data.WeaponType.Actif, _index)];
        }

        _reloading.UnlockReloading();
    }

    public void OnClicked()
    {
        // activeInHierarchy also blocks clicks while a parent is hidden, unlike the active
        // property.
        if (ammo <= 0 || !_button.gameObject.activeInHierarchy)
        {
            return;
        }
        Action();
    }

    private void Action()
    {
        // Decremented before OnAction, so the subclass and the button already see the reduced
        // count.
        ammo--;

        PlayerStats.stats.activeWeaponsUsed++;
        PlayerStats.stats.activeWeaponsUsedKind[_index]++;

        Data.I.pref_quests_activeWeaponsKind[_index]++;
        Data.I.pref_quests_activeWeaponsKind_forDaily[_index]++;

        int tier = Data.GetItemTiers(Data.WeaponType.Actif, _index);
        int level = Data.GetItemLevel(Data.WeaponType.Actif, _index);


        // Tier and level are read fresh from Data on every use.
        OnAction(level, tier);

        Reload();
    }

    private void Reload()
    {
        // When the last charge is spent, the button is locked instead of reloading.
        if (ammo > 0)
        {
            _reloading.StartReloading(_reloadTime, _mode);
        }
        else
        {
            _reloading.LockReloading();
        }
    }

    /// <summary>
    /// Starts a reload of any length on any clock, without the ammo check that Reload makes.
    /// </summary>
    public void CustomReload(float time, PapierAMusique.Mode mode)
    {
        _reloading.StartReloading(time, mode);
    }

    //***********
    protected virtual void OnAction(int level, int tier)
    {
    }

    //*********************

    public virtual void OnBulletExplode(Vector2 position, float angular)
    {

    }

    public virtual void OnPlayerDeath()
    {
        _reloading.LockReloading();
    }

    public virtual void OnQuit()
    { }

    public virtual void OnPlayerSwitch()
    {
    }

    public virtual void OnNewPlayer()
    {
        // Undoes the lock from OnPlayerDeath only when ammo remains.
        if (ammo > 0)
        {
            _reloading.UnlockReloading();
        }
    }

    public virtual void OnWeaponHit()
    {
    }

    public virtual void Preload()
    {
        // Particles are optional; without them nothing is preloaded here.
        if (_particles != null)
        {
            _particles.Preload(ConfigIngame.I.particules);
        }
    }

    //********
}
