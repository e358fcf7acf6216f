/*
 * Abstract base for UI weapon icons that draw particle effects around a player RectTransform.
 * Subclasses size the player with playerSize, create a particle child with allocShootFX and store
 * it in particule_FX, then call hitboxEmit. hitboxEmit needs hitboxFX and particule_FX set and
 * colours its burst with the subclass's hitBoxColor.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class WeaponIconHitbox : MonoBehaviour {

    private RectTransform rt_;
    public RectTransform rt {
        get {
            // Cached on first access; Unity's overloaded bool test also refetches it if the cached
            // component was destroyed.
            if(!rt_)
                rt_ = GetComponent<RectTransform>();
            return rt_;
        }
    }
    public Particule particule_FX { get; protected set; }
    public RectTransform player;
    public EmitShootFX hitboxFX;
    public PapierAMusique.Mode mode = PapierAMusique.Mode.Normal;
    public abstract Color hitBoxColor { get; }

    protected void hitboxEmit() {
        hitboxFX.Emit( particule_FX , new Vector2( 0.5f , 0.5f) , 7.5f , hitBoxColor , 1f );
    }

    protected float playerSize( float width ) {
        // Player width is scaled by the screen's height-to-width ratio; e.g. width 125 on
        // 1920×1080 gives 125 × 0.5625 × 150/1024 ≈ 10.3.
        float playerSize = width * Screen.height / Screen.width * 150.0f / 1024.0f;//1024f is 128x4x2(eq. dpi 2)
        player.anchorMax = player.anchorMin = new Vector2( 0.5f , 0.1f );
        player.pivot = new Vector2( 0.5f , 0.5f );
        player.offsetMin = new Vector2( - playerSize / 2 , 0f );
        player.offsetMax = new Vector2( playerSize / 2 , playerSize);
        return playerSize;
    }

    protected Particule allocShootFX( bool realTime , bool isStatic ) {
        GameObject go_ps = new GameObject("Particle" , typeof(RectTransform));
        go_ps.transform.SetParent( player.transform );
        go_ps.transform.localScale = Vector3.one;
        go_ps.transform.localPosition = Vector3.zero;
        // First sibling, so the particles draw behind the player's other UI children.
        go_ps.transform.SetSiblingIndex(0);
        RectTransform rt = go_ps.GetComponent<RectTransform>();
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.offsetMax = rt.offsetMin = Vector2.zero;
        go_ps.layer = this.gameObject.layer;
        Particule particule_fx = go_ps.AddComponent<Particule>();
        particule_fx.mode = mode;
        particule_fx.shaderUI = ConfigLevelSelector.I != null ?
            ConfigLevelSelector.I.playersBulletMover[0].bullets.shader : ConfigIngame.I.playersBulletMover[0].bullets.shader;
        particule_fx.global_time = realTime;
        particule_fx.enabled = !isStatic;
        return particule_fx;
    }

}
