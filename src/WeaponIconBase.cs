/*
 * Shared base for weapon previews. LateUpdate keeps the height tied to the width through
 * IngameAspectRatio. allocIndex creates demo bullet spawner children that copy settings from the
 * player's bullet movers, taken from ConfigLevelSelector when present and from ConfigIngame
 * otherwise. The base also supplies the hitbox colour and the shoot effect to callers.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class WeaponIconBase : WeaponIconHitbox, FXShooter
{   
    public int weaponIndex;
    public int tierIndex;
    public abstract float width { get; }

    protected Player.BulletShotData bsd;
    protected ConfigIngame.BulletSpawnerConfig[] configs;
    public override Color hitBoxColor
    {
        get
        {
            // Requires bsd to be set, for example by WeaponIcon.Reset, and the first item of its
            // first sequence to be an IBulletWeaponScriptable. The colour is taken from that
            // item's sprite entry in the matching bullets.
            IBulletWeaponScriptable bspr = (IBulletWeaponScriptable)bsd.seqs[0].getItem(0);
            int i = bspr.bulletsIndex;
            Bullets b = ConfigLevelSelector.I!=null ? ConfigLevelSelector.I.playersBulletMover[i].bullets : ConfigIngame.I.playersBulletMover[i].bullets;
            return b.s[bspr.spriteindice].color[0];
        }
    }
    public void FixRatio()
    {
        float w = width;
        // For example, width 300 and ratio 0.5 give a height delta of 600.
        rt.sizeDelta = new Vector2(0, w / GameLib.I.IngameAspectRatio);
        playerSize(w);
    }
    public EmitShootFX _shootFX;
    void LateUpdate()
    {
        FixRatio();
    }
    public bool CanShoot
    {
        get
        {
            return true;
        }
    }

    public EmitShootFX shootFX
    {
        get
        {
            return _shootFX;
        }
    }


    public Vector2 rect
    {
        get
        {
            // Divides player's size by a box of width w scaled to the screen aspect. With w 200 on
            // a 1080x1920 screen the box is 200x355.6, so a size of 50x50 gives about (0.25,
            // 0.14).
            Vector2 sd = player.sizeDelta;
            float w = width;
            Vector2 d = new Vector2(w, (w / Screen.width) * Screen.height);
            return new Vector2(sd.x / d.x, sd.y / d.y);
        }
    }

    protected ConfigIngame.BulletSpawnerConfig allocIndex(int index, bool isStatic)
    {
        // An existing spawner for the index is returned unchanged.
        if (configs[index] != null)
            return configs[index];

        // Otherwise a child stretched over this icon on the same layer is created. Its mode,
        // shader and kind are copied from the source mover, its rewidth is locked to
        // IngameRewidth, and isStatic disables movement.
        GameObject go = new GameObject("bullets_" + index, typeof(RectTransform));
        go.transform.SetParent(transform);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        RectTransform rect = go.GetComponent<RectTransform>();
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.offsetMax = rect.offsetMin = Vector2.zero;
        go.layer = gameObject.layer;
        Bullets b = go.AddComponent<Bullets>();
        BulletMoverDirection bm = go.AddComponent<BulletMoverDirection>();
        bm.enabled = !isStatic;
        b.mode = ConfigLevelSelector.I != null ? ConfigLevelSelector.I.playersBulletMover[index].bullets.mode : ConfigIngame.I.playersBulletMover[index].bullets.mode;
        b.shader = ConfigLevelSelector.I != null ? ConfigLevelSelector.I.playersBulletMover[index].bullets.shader : ConfigIngame.I.playersBulletMover[index].bullets.shader;
        b.kind = ConfigLevelSelector.I != null ? ConfigLevelSelector.I.playersBulletMover[index].bullets.kind : ConfigIngame.I.playersBulletMover[index].bullets.kind;
        b.global_rescale_sizes = 1;
        b.rewidth = GameLib.I.IngameRewidth;
        b.lockedRewidth = true;
        bm.bullets = b;
        bm.use_quadtree = false;
        bm.demo = true;
        bm.Awake();
        return new ConfigIngame.BulletSpawnerConfig() { bm = bm };
    }
    /// <summary>
    /// The explicit FXShooter implementation exposes the particule_FX field that WeaponIcon.Reset
    /// assigns.
    /// </summary>
    Particule FXShooter.particule_FX
    {
        get
        {
            return particule_FX;
        }
    }
}
