/*
 * Drives one laser beam. Each frame it places the beam at the player's position in the bullet
 * field's 0..1 space, finds the lowest live enemy bullet touching it, and applies time-scaled
 * damage to that bullet. It then stretches the beam graphic up to the contact point, or to the top
 * when nothing is hit. topFX marks the contact and botFX the base, and the hits of othersLasers
 * are gathered into otherLasersHitPos.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
[ExecuteInEditMode]
public class plasmaSize : PlayerComponent {


	public int level {
		get {
			// Uses the player's bonus level for the player's own beam, and the global weapon's
			// level for the active-weapon variant or when there is no player.
			return ( Player.Current && !_activeWeapon ) ? Player.Current.bonusLevel : GlobalWeapons.I.current.level;


		}
	}

	public List<ConfigIngame.BulletSEnnemyConfig> ennemys {
		get {
			return ConfigIngame.I ? ConfigIngame.I.all_ennemys_config : null;
		}
	}
	public RectTransform game {
		get {
			return ConfigIngame.I.transform as RectTransform;
		}
	}
	public int damage = 1;
	public toplazer topFX;
	public toplazer botFX;
	public float dx = 0.07f;


	public RectTransform me;

	public plasmaLine pL;

	public bool demo;
	public bool staticDemo;

	[SerializeField] bool _gizmos;
	[Header( "Bot FX" )]
	public plasmaSize[] othersLasers;
	public Vector2 hitPos;
	public bool isHitting;
	/// <summary>
	/// Half-width of the beam in field units, following SetScale.
	/// </summary>
	float scaledDx { get { return dx * _scale; } }

	[SerializeField] bool _activeWeapon;
	public float graphicWidth = 250;
	public bool overrideEnable = true;

	public void SetOverrideEnable( bool state ) {
		overrideEnable = state;
	}

	public RectTransform laserHolder;

	/// <summary>
	/// Cleared so that other lasers reading isHitting do not see a stale hit.
	/// </summary>
	void OnDisable() {
		isHitting = false;
		ResetPlayerBuffer();
	}

	float _scale = 1;
	public void SetScale( float scale ) {
		_scale = scale;
		Vector2 v = me.sizeDelta;
		v.x = graphicWidth * scale;
		me.sizeDelta = v;
		topFX.scale = scale;
		botFX.scale = scale;
	}

	/// <summary>
	/// Sizes the beam from a width scaled by the screen aspect: on 1920x1080 with width 1024 and
	/// graphicWidth 250, width_px is 84.375, the rect becomes 140.625 wide and both FX scale by
	/// 0.5625. The beam is centred and spans from 10% of the height to the top.
	/// </summary>
	public void FixRatio( float width ) {
		float width_px = width*Screen.height / Screen.width * 150 / 1024;
		float width_dx = width_px / 150 * graphicWidth;

		float height_dy = width*Screen.height / Screen.width;

		me.pivot = new Vector2( 0.5f,0.5f );
		me.offsetMin = new Vector2( -width_dx / 2,0 );
		me.offsetMax = new Vector2( width_dx / 2,0 );
		me.anchorMin = new Vector2( 0.5f,0.1f );
		me.anchorMax = new Vector2( 0.5f,1f );
		pL.rectTransform.offsetMax = new Vector2( 0,height_dy );

		float dx1 = width_px / 150;
		topFX._scale = true;
		botFX._scale = true;
		topFX.scale = dx1;
		botFX.scale = dx1;
	}
	void Update() {
		if( demo || staticDemo ) {
			botFX.gameObject.SetActive( true );
			return;
		}
		if( !( ConfigIngame.I && GameLib.I ) ) {
			return;
		}

		if( !overrideEnable )
			return;
		pL.activeWeapon = _activeWeapon;

		// Beam origin in field space; the hit rect spans 2*scaledDx around it and reaches 2 units
		// up.
		Vector3 pos = ennemys[ 0 ].bm.bullets.to01Position( ( Vector2 ) ( player.transform.localPosition+this.transform.localPosition ) );
		Rect rect = new Rect( pos.x-scaledDx,pos.y,scaledDx*2,2 );

		float y = 1;
		if( ( Application.isPlaying && ennemys != null ) && ennemys.Count > 0 && ( Player.Current.CanShoot || _activeWeapon ) ) {
			botFX.gameObject.SetActive( true );
			int bulletMoveId,bulletId;
			var data = Hit( pos,out bulletId,out bulletMoveId );
			isHitting = ( data != null );
			Vector2 ppos = Vector2.zero;
			// Collects the other lasers' hits as those lasers last computed them, which depends on
			// update order.
			otherLasersHitPos.Clear();
			for( int i = 0; i < othersLasers.Length; i++ ) {
				if( othersLasers[ i ].isHitting ) {
					otherLasersHitPos.Add( othersLasers[ i ].hitPos );
				}
			}


			if( isHitting ) {
				if( !_activeWeapon ) {
					int bonus = Player.Current.currentWeaponID;
					RefAudioClip clip = GameLib.I.l_weapons[ bonus ].sound;

					if( clip != null && GameLib.I.l_weapons[ bonus ].playSound ) {
						SoundEventManager.I.PlayLocked( clip );

					}
				}


				float data_size = data.size * ennemys[ bulletMoveId ].bm.bullets.s[ data.sprite ].contentSize;

				ppos = plasmaSize.GetCircleIntersection( rect,data.center,data_size );
				y = ppos.y;

				topFX.gameObject.SetActive( true );
				float mult = _activeWeapon ? GlobalWeapons.I.current.multiplier : ConfigIngame.I.player_bonus;

				// Damage scales with level, with the weapon or bonus multiplier and with
				// player.papierAMusique.deltaTime, so it accrues with elapsed time rather than per
				// frame.
				float dmg = BulletDamageMover.Damage( damage,level ) * mult * player.papierAMusique.deltaTime;


				ennemys[ bulletMoveId ].bm.HasBeenHit( bulletId,dmg,BulletMoverInfo.HitStatus.Hit );
			} else {
				topFX.gameObject.SetActive( false );
				y = 1;
			}
		} else {
			isHitting = false;
			topFX.gameObject.SetActive( false );
			botFX.gameObject.SetActive( false );
		}




		var r = game.rect.size;
		// Beam height is the field height times the gap from the origin to the contact, or to y=1
		// when nothing is hit; a NaN height falls back to 0.
		me.sizeDelta = new Vector2( me.sizeDelta.x,( r.y*( y-pos.y ) ) );

		if( float.IsNaN( me.sizeDelta.y ) ) me.sizeDelta = new Vector2( me.sizeDelta.x,0 );
	}
	public List<Vector2> otherLasersHitPos = new List<Vector2>();
	/// <summary>
	/// Keeps the lowest live bullet below y=1 that touches the beam, across every enemy config;
	/// when none touches, the result is null and both ids are -1.
	/// </summary>
	Bullets.BulletData Hit( Vector2 playerPos,out int id,out int bulletMoveId ) {
		bulletMoveId = -1;
		id = -1;
		Bullets.BulletData bd = null;

		for( int i = 0; i < ennemys.Count; i++ ) {
			var bm = ennemys[ i ].bm.bullets;
			var bl = ennemys[ i ].bl;
			for( int j = 0; j < bm.count; j++ ) {
				if( bl.life[ j ] <= 0 ) continue;

				var data = bm.bullets[ j ];
				float data_size = data.size * bm.s[ data.sprite ].contentSize;

				if( data.center.y < 1 && bm.hitLaser( data.center,data_size,playerPos,scaledDx ) ) {
					if( bd == null || bd.center.y > data.center.y ) {
						bd = data;
						id = j;
						bulletMoveId = i;
					}

				}
			}
		}

		return bd;
	}

	/// <summary>
	/// If the circle's centre lies within the rect's x span, the contact is the circle's bottom
	/// point, clamped to no lower than rect.yMin. Otherwise the nearer vertical edge is intersected
	/// with the circle: with rect x 0.4..0.5, centre (0.55,0.8) and radius 0.1, xc is 0.5, dy2 is
	/// 0.0075 and y is about 0.713. An edge outside the circle yields center.y.
	/// </summary>
	public static Vector2 GetCircleIntersection( Rect rect,Vector2 center,float radius ) {
		float xc;
		if( center.x < rect.xMin ) {
			xc = rect.xMin;
		} else if( center.x > rect.xMax ) {
			xc = rect.xMax;
		} else {
			float ypos = Mathf.Max( rect.yMin,center.y-radius );
			return new Vector2( center.x,ypos );

		}
		float dx = xc-center.x;
		float dy2 = radius * radius-dx * dx;
		if( dy2 < 0 ) {
			dy2 = 0;
		}
		float yy = center.y-Mathf.Sqrt( dy2 );
		return new Vector2( xc,yy );
	}

	void OnDrawGizmos() {
		if( _gizmos && ennemys != null ) {
			var c = Gizmos.color;
			Gizmos.color = Color.red;

			// Outlines the hit rect in field space, with its height taken from the current beam
			// graphic.
			Vector3 pos = ennemys[ 0 ].bm.bullets.to01Position( ( Vector2 ) ( player.transform.localPosition+this.transform.localPosition ) );
			Rect rect = new Rect( pos.x-scaledDx,pos.y,scaledDx*2,me.rect.size.y / game.rect.size.y );

			var bm = ennemys[ 0 ].bm.bullets;
			Vector2 tl = new Vector2( rect.xMin,rect.yMin );
			Vector2 bl = new Vector2( rect.xMin,rect.yMax );
			Vector2 br = new Vector2( rect.xMax,rect.yMax );
			Vector2 tr = new Vector2( rect.xMax,rect.yMin );
			bm.DrawGizmosLine( tl,bl );
			bm.DrawGizmosLine( bl,br );
			bm.DrawGizmosLine( br,tr );
			bm.DrawGizmosLine( tr,tl );

			Gizmos.color = c;
		}
	}
}
