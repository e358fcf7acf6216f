/*
 * Builds an animated vertical beam as a UI mesh. A time-driven centre curve x(i), chosen by modeI,
 * is sampled at count rows, and x1/x2 turn it into either a strip or a centred band.
 * OnPopulateMesh emits a simple triangle strip or, with beaucouptriangles, four-vertex rows whose
 * texture V restarts every count/repeat rows. LateUpdate dirties the mesh each frame and keeps
 * color on the palette entry for level.
 */
using UnityEngine;
using UnityEngine.UI;

public class plasmaLine : MaskableGraphic {
	public enum Mode { Line, Filled };

	public bool demo;
	public bool staticDemo;
	public Shader shader;
	public Mode mode;
	public int modeI;
	public float speed = 15;
	public int npoints = 5;
	public float lineWidth = 0.05f;
	public float speedup = 1.5f;
	public Sprite s;
	[HideInInspector] public bool activeWeapon;

	public int level {
		get {
			// Palette index: 0 in demo modes, for the active-weapon beam or when there is no
			// player; otherwise the player's bonus level, which must stay below three to index
			// colors.
			if( demo || staticDemo || activeWeapon || Player.Current == null ) {
				return 0;
			}

			return Player.Current.bonusLevel;

		}
	}
	public int count;
	public static Color[] colors = { plasmaLine.Color0x( 0x0074CFFF ), plasmaLine.Color0x( 0x06A851FF ), plasmaLine.Color0x( 0x77248EFF ) };

	/// <summary>
	/// Unpacks 0xRRGGBBAA, with alpha in the lowest byte, by dividing each byte by 256.
	/// </summary>
	static public Color Color0x( int c ) {
		int a = c & 0xFF;
		int b = ( c >> 8 ) & 0xFF;
		int g = ( c >> 16 ) & 0xFF;
		int r = ( c >> 24 ) & 0xFF;
		return new Color( r / 256.0f, g / 256.0f, b / 256.0f, a / 256.0f );
	}
	public Color colorDebut( int level ) {
		return colors[ level ];
	}
	public Color colorFin( int level ) {
		return colors[ level ];
	}



	private Noise noise;
	public float deltatime;
	public bool beaucouptriangles;
	public int repeat;
	public bool colored;
	public bool disableColoration;

	void Awake() {
		raycastTarget = false;
		if( shader != null ) {
			MaterialSharing.SetMat( this,shader,s.associatedAlphaSplitTexture );
		}
		base.Awake();
		if( color != colors[ level ] ) {
			color = colors[ level ];
		}
	}

	/// <summary>
	/// Beam centre at row i, where 0.5 is mid-width. Modes 0 and 3 scale the wave by
	/// (i/count)*((count-i)/count), which is 0 at both ends and 0.25 at the middle: with count 10,
	/// row 5 swings between 0.25 and 0.75. Mode 1 grows linearly along the rows, and mode 2 is
	/// straight.
	/// </summary>
	public float x( float i ) {
		float t = staticDemo ? 0 : Time.time;

		float y01 = i / (float) count;
		switch( modeI ) {
		case 0:
		return 0.5f - Mathf.Cos( ( t + deltatime ) * speed - y01 * npoints ) * ( i / count ) * ( ( count - i ) / count );
		case 1:
		return 0.5f - Mathf.Cos( ( t + deltatime ) * speed + y01 * npoints ) * ( i / count ) * 0.5f;
		case 2:
		return 1f / 2f;
		case 3:
		float val = Mathf.Sin( ( t + deltatime ) * speed + y01 * npoints );
		return 1f / 2f + val * val*val*val*val*( i / count ) * ( ( count - i ) / count );

		default:
		// Built once, sized from count at first use; the modulo keeps the time argument below 90.
		if( noise == null ) {
			noise = new Noise( count + 2,200 );
		}
		return 0.5f + noise.perlin( y01 * npoints,( t + deltatime ) * speed % 90 ) / 2;
	}
	}
	/// <summary>
	/// Distance of the centre from the nearer side: x=0.3 gives 0.3, and x=0.8 gives 0.2.
	/// </summary>
	public float dec( float i ) {
		
		float xt = x( i );
		return ( 0.5f - Mathf.Abs( xt-0.5f ) );
	}
	public float x1( float i ) {
		switch( mode ) {
			case Mode.Line:
			// Edges sit lineWidth apart inside the width: with lineWidth 0.05, x=0 gives 0.025 and
			// 0.075, and x=1 gives 0.925 and 0.975.
			return x( i ) * ( 1 - lineWidth * 2 ) + lineWidth / 2;
			case Mode.Filled:
			// dec peaks at 0.5 when the curve is mid-width, so the filled band narrows there.
			return dec( i ) * ( lineWidth );
		}
		return 1f / 2;
	}

	public float x2( float i ) {
		switch( mode ) {
			case Mode.Line:
			return x( i ) * ( 1 - lineWidth * 2 ) + lineWidth * 3 / 2;
			case Mode.Filled:
			return 1 - dec( i ) * ( lineWidth );
		}
		return 1f / 2;
	}

	void LateUpdate() {
		// Rebuilding every frame is what moves the mesh, since x and the UV helpers read the
		// clock.
		SetVerticesDirty();
		if( color != colors[ level ] ) {
			color = colors[ level ];
		}
	}

	public Color colorLerp( Color a,Color b,float f ) {
		return Color.Lerp( a,b,f );
	}
	float UvY( int i ) {
		float t = staticDemo ? 0 : Time.time;


		// part lies in (-1,1], so the result lies in (0.2,0.6]; at t=0, odd rows get 0.4 and even
		// rows 0.6.
		float part = 1 - ( ( i + t * 5 ) % 2 );
		return 0.4f + part * 0.2f;
	}
	float UvYBeaucoup( float i,int part ) {
		// Position of row i within segment part, each segment being count/repeat rows long: with
		// count 20 and repeat 4, rows 0..5 of part 0 map to 0..1.
		float first = (float) ( ( part ) * count ) / repeat;

		return ( i - first ) * (float) repeat / count;
	}
	void addPTLine( VertexHelper toFill,float i,Vector4 v,Vector4 uv,float y01,float uvY ) {
		Color color = Color.white;

		if( disableColoration ) {
			color.a = colorLerp( colorDebut( level ),colorFin( level ),y01 ).a;
		} else {
			color = colored ? this.color : colorLerp( colorDebut( level ),colorFin( level ),y01 );
		}
		color = new Color( color.r,color.g,color.b,color.a );
		// Four vertices per row: left border, both beam edges and right border, at U 0, 0.3, 0.7
		// and 1.
		toFill.AddVert( appuv( v,new Vector2( 0,y01 ) ),color,appuv( uv,new Vector2( 0,uvY ) ) );
		toFill.AddVert( appuv( v,new Vector2( x1( i ),y01 ) ),color,appuv( uv,new Vector2( 0.3f,uvY ) ) );
		toFill.AddVert( appuv( v,new Vector2( x2( i ),y01 ) ),color,appuv( uv,new Vector2( 0.7f,uvY ) ) );
		toFill.AddVert( appuv( v,new Vector2( 1,y01 ) ),color,appuv( uv,new Vector2( 1,uvY ) ) );
	}
	int nextPartMod( float i,float dec ) {
		// Integer rows per segment, so repeat must be positive and at most count.
		int nbipart = count / repeat;
		return (int) ( i ) % nbipart;
	}
	bool nextPart( float i,float dec ) {

		return nextPartMod( i,dec )==(int) dec;
	}
	protected override void OnPopulateMesh( VertexHelper toFill ) {

		toFill.Clear();
		if( ( ( Player.Current!=null && !Player.Current.CanShoot )&&!activeWeapon ) )
			return;

		Vector4 v = GetDrawingDimensions();
		Vector4 uv = s!=null ? UnityEngine.Sprites.DataUtility.GetOuterUV( s ) : Vector4.zero;
		int c = count;

		if( beaucouptriangles ) {
			int hstart = 1;

			int part = -1;

			float t = staticDemo ? 0 : Time.time;
			// Scroll offset in rows, cycling through one segment speedup times per second;
			// starting the rows at its fraction moves them smoothly.
			float dec2 = ( t * speedup % 1 ) * count / repeat;
			float prehp = UvYBeaucoup( -dec2,part );
			addPTLine( toFill,0,v,uv,0,prehp );
			for( float i = dec2 % 1f; i<c; i++ ) {
				float y01 = i / c;
				float hp = UvYBeaucoup( i-dec2,part );
				if( hp > 1.001 ) {
					Debug.LogError( "i="+i+" dec="+dec2+" part="+part+" hp="+hp+" prev="+prehp+" mod="+nextPartMod( i-1,dec2 ) );
					hp = 1;
				}

				addPTLine( toFill,i,v,uv,y01,hp );
				prehp = hp;
				hstart++;
				// A duplicate row with V 0 at the same height starts the next texture repeat
				// without a stretched quad.
				if( nextPart( i,dec2 ) ) {
					addPTLine( toFill,i,v,uv,y01,0 );
					hstart++;

					part++;
					prehp = 0;
				}
			}

			addPTLine( toFill,c,v,uv,1,UvYBeaucoup( c-dec2,part ) );
			hstart++;


			// hstart counts rows; each neighbouring pair, vertices 4k..4k+7, is joined by three
			// quads made of six triangles.
			for( int i = 0; i<hstart-1; i++ ) {
				toFill.AddTriangle( i*4,i*4+4,i*4+5 );
				toFill.AddTriangle( i*4,i*4+1,i*4+5 );
				toFill.AddTriangle( i*4+1,i*4+2,i*4+5 );
				toFill.AddTriangle( i*4+2,i*4+5,i*4+6 );
				toFill.AddTriangle( i*4+2,i*4+3,i*4+6 );
				toFill.AddTriangle( i*4+3,i*4+6,i*4+7 );
			}
		} else {
			// Two bottom vertices, count-2 alternating inner vertices and two top vertices make
			// c+2, so triangles (i,i+1,i+2) for i<c reach index c+1.
			toFill.AddVert( appuv( v,new Vector2( x2( 0 ),0 ) ),colorDebut( level ),appuv( uv,new Vector2( 0,0 ) ) );
			toFill.AddVert( appuv( v,new Vector2( x1( 0 ),0 ) ),colorDebut( level ),appuv( uv,new Vector2( 1,0 ) ) );

			for( int i = 1; i<c-1; i++ ) {
				float y01 = (float) i / (float) ( c-1 );
				float uvY = UvY( i );
				Color color = colorLerp( colorDebut( level ),colorFin( level ),y01 );

				if( i%2==0 ) {
					toFill.AddVert( appuv( v,new Vector2( x1( i ),y01 ) ),color,appuv( uv,new Vector2( 0,uvY ) ) );
				} else {
					toFill.AddVert( appuv( v,new Vector2( x2( i ),y01 ) ),color,appuv( uv,new Vector2( 1,uvY ) ) );
				}
			}

			toFill.AddVert( appuv( v,new Vector2( x2( 0 ),1 ) ),colorFin( level ),appuv( uv,new Vector2( 1,1 ) ) );
			toFill.AddVert( appuv( v,new Vector2( x1( 0 ),1 ) ),colorFin( level ),appuv( uv,new Vector2( 0,1 ) ) );

			for( int i = 0; i<c; i++ ) {
				toFill.AddTriangle( i,i+1,i+2 );
			}
		}
	}
	/// <summary>
	/// Maps a 0..1 point into an (xMin,yMin,xMax,yMax) rect: (0.5,0.25) in (0,0,100,200) gives
	/// (50,50).
	/// </summary>
	Vector2 appuv( Vector4 spriteUV,Vector2 ptUV ) {
		return new Vector2( ( 1-ptUV.x ) * spriteUV.x+ptUV.x*spriteUV.z,( 1-ptUV.y ) * spriteUV.y+ptUV.y*spriteUV.w );
	}
	public override Texture mainTexture {
		get {
			if( s == null ) {
				if( material != null && material.mainTexture != null ) {
					return material.mainTexture;
				}
				return s_WhiteTexture;
			}

			return s.texture;
		}
	}


	/// <summary>
	/// Returns the pixel-adjusted rect, inset by the sprite's padding as fractions of the sprite's
	/// size when a sprite is set.
	/// </summary>
	private Vector4 GetDrawingDimensions() {
		Vector4 padding = s==null ? Vector4.zero : UnityEngine.Sprites.DataUtility.GetPadding( s );
		Vector2 size = s==null ? Vector2.zero : new Vector2( s.rect.width,s.rect.height );

		Rect r = GetPixelAdjustedRect();

		if( s == null ) {
			return new Vector4( r.x,r.y,r.x + r.width,r.y + r.height );
		}

		int spriteW = Mathf.RoundToInt( size.x );
		int spriteH = Mathf.RoundToInt( size.y );

		var v = new Vector4(
					padding.x / spriteW,
					padding.y / spriteH,
					( spriteW - padding.z ) / spriteW,
					( spriteH - padding.w ) / spriteH );

		v = new Vector4(
					r.x + r.width * v.x,
					r.y + r.height * v.y,
					r.x + r.width * v.z,
					r.y + r.height * v.w );

		return v;
	}
}
