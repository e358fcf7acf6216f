/*
 * Animates a beam-end sprite on the PapierAMusique Normal clock. It can pulse its size around
 * _size*scale, swing its rotation, take the linked plasmaLine's colorFin for its level, and cycle
 * through a list of sprites. OnEnable restores the base size and restarts the sprite cycle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class toplazer:MonoBehaviour {
	UnityEngine.UI.Image img_;
	public UnityEngine.UI.Image img { get {
			if( !img_ ) img_=GetComponent<UnityEngine.UI.Image>();
			return img_;
		} }
	RectTransform me_;
	public RectTransform me { get {
			if( !me_ ) me_=GetComponent<RectTransform>();
			return me_;
		} }

	float size { get { return _size*scale; } }

	void Awake() {
		img.raycastTarget=false;
	}
	void OnEnable() {
		me.sizeDelta=Vector2.one*size;
		_dtSprite=0;
		_iSprite=0;
	}

	public bool demo;
	public bool staticDemo;
	public plasmaLine pl;


	public void Update() {
		float t = staticDemo ? 0 : PapierAMusique.I( PapierAMusique.Mode.Normal ).time;

		if( _scale ) {
			// The sine runs at _speedScale cycles per second, so the size moves up to _scaleRange
			// either way: a base of 150 with a range of 32 gives 118 to 182.
			float f = Mathf.Sin( t * 3.1415926f * 2 * _speedScale );
			float scale = f * _scaleRange +size;

			Vector2 v = me.sizeDelta;
			if( _scaleX )
				v.x=scale;
			if( _scaleY )
				v.y=scale;

			me.sizeDelta=v;
		}
		if( _rotate ) {
			float f = Mathf.Sin( t * 3.1415926f * 2 * _speedRotation );
			me.localRotation=Quaternion.Euler( 0,0,f * _rotationRange );

		}

		if( pl!=null ) {
			img.color=pl.colorFin( pl.level );
		}


		HandleSpriteAnim();
	}

	[SerializeField][Header( "Rotation" )] bool _rotate;
	[SerializeField] float _speedRotation = 5;
	[SerializeField] float _rotationRange = 30;

	[Header( "Scale" )]
	public bool _scale = false;
	[SerializeField] float _size = 150;
	[SerializeField] bool _scaleX = true;
	[SerializeField] bool _scaleY = true;
	[SerializeField] float _speedScale = 15;
	[SerializeField] float _scaleRange = 32;

	[System.NonSerialized] public float scale = 1;


	float _dtSprite;
	int _iSprite;
	[SerializeField][Header( "SpriteAnim" )] float _timePerSprite = 0.1f;
	[SerializeField] List<Sprite> _sprites = new List<Sprite>();

	void HandleSpriteAnim() {
		_dtSprite+=staticDemo ? 0 : PapierAMusique.I( PapierAMusique.Mode.Normal ).deltaTime;
		// Steps several frames when one delta spans more than one frame, keeping the remainder;
		// with no sprites the index stays 0 and the image is left unchanged.
		while( _dtSprite > _timePerSprite ) {
			_iSprite++;
			if( _iSprite >= _sprites.Count ) {
				_iSprite=0;
			}
			_dtSprite-=_timePerSprite;
		}

		if( _sprites.Count > 0 ) {
			img.sprite=_sprites[ _iSprite ];
		}
	}




}
