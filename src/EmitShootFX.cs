/*
 * Builds particle bursts for shots and similar effects from one or more emitter groups, each of
 * which stamps a textured square, split into two triangles, onto a Particule through AddBullet.
 * Init prepares every group once, first the UV tables and then the geometry. Emit then takes one
 * of three paths: a per-frame timed coroutine when timedEmission is set, an immediate burst on
 * every enabled group in BasedOnSpeed mode, or a queued sequence over the first two groups in
 * FixedTime mode. The inited flag and the last emission time live on the asset instance, so every
 * caller of that asset shares them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EmitShootFX : ScriptableObject
{
	public enum ParticlesMode {BasedOnSpeed,FixedTime}
	public ParticlesMode mode = ParticlesMode.BasedOnSpeed;
	//toujours ?
	public bool timedEmission = false; //Emission pour des objets émetteurs périodiques(tirs)
	public float timeEmission = 0f;
	
	[Serializable]
	public class TrianglesParam
	{
		public Particule.PT point1;
		public Particule.PT point2;
		public Particule.PT point3;
	}
	
	[Serializable]
	public class EmitersGroup
	{
		private EmitShootFX esFX;//parent
		
		//spécifique aux particules rondes
		public List<Sprite> sprites = new List<Sprite>();
		/// <summary>
		/// These hold the sprite picked by the previous and the current emission. A value of -1
		/// means no sprite has been picked yet, which forces a UV rebuild on the first
		/// SwitchSprite.
		/// </summary>
		private int lastSpriteID=-1,currentSpriteID = -1;
		
		public float rayon;
		public Vector2 pivot = Vector2.zero;
		public int numberParticles;
		public bool disabled;
		public AnimationCurve alpha = AnimationCurve.Linear(0,0,1,1),scale = AnimationCurve.Linear(0,0,1,1);
		//toujours ?
		public float preferedSpeed;
		
		/// <summary>
		/// Per-sprite UV tables, indexed like sprites and filled by Init; SwitchSprite reads them,
		/// so Init must run before it.
		/// </summary>
		Vector4[]_outer,_inner;
		Vector2[]_spcenter;
		public void Init(EmitShootFX _esFX){
			esFX = _esFX;
			_triangles.Clear();
			currentSpriteID =lastSpriteID = -1;
			
			//sprites : pré-calculer les coordonnées UV des bords
			_outer = new Vector4[sprites.Count];
			_inner = new Vector4[sprites.Count];
			_spcenter = new Vector2[sprites.Count];
			for(int i=0; i<sprites.Count; i++){
				Sprite s = sprites[i];
				_outer[i] = UnityEngine.Sprites.DataUtility.GetOuterUV(s);
				_inner[i] = UnityEngine.Sprites.DataUtility.GetInnerUV(s);
				// The pivot becomes a fraction of the sprite rect, e.g. pivot (16,16) in a 32×32
				// rect gives (0.5,0.5), and is then mapped through the inner UV rect.
				_spcenter[i] = Bullets.appuv(_inner[i],new Vector2(s.pivot.x/s.rect.width,s.pivot.y/s.rect.height));
			}
			
		}
		/// <summary>
		/// Rebuilds the template square with its corners at distance rayon on the diagonals (45°,
		/// 135°, 225°, 315°) and UVs (1,1), (0,1), (0,0), (1,0). With rayon 2 the top-right corner
		/// sits near (1.41, 1.41). Both triangles share the (1,1) and (0,0) corners, which form the
		/// square's diagonal.
		/// </summary>
		public void AutoSet(){
			Particule p = null;
			_triangles.Clear();
			TrianglesParam tp1 = new TrianglesParam();
			TrianglesParam tp2 = new TrianglesParam();
			
			//soit un carré, découpé en deux triangles
			Color c = Color.white;
			
			float angle = Mathf.PI/4f;
			tp1.point1 = new Particule.PT(p,Vector2.one,rayon*new Vector2(Mathf.Cos(angle),Mathf.Sin(angle)),c);
			angle = Mathf.PI*3f/4f;
			tp1.point2 = new Particule.PT(p,new Vector2(0f,1f),rayon*new Vector2(Mathf.Cos(angle),Mathf.Sin(angle)),c);
			angle = Mathf.PI*5f/4f;
			tp1.point3 = new Particule.PT(p,Vector2.zero,rayon*new Vector2(Mathf.Cos(angle),Mathf.Sin(angle)),c);
			
			angle = Mathf.PI/4f;
			tp2.point1 = new Particule.PT(p,Vector2.one,rayon*new Vector2(Mathf.Cos(angle),Mathf.Sin(angle)),c);
			angle = Mathf.PI*5f/4f;
			tp2.point2 = new Particule.PT(p,Vector2.zero,rayon*new Vector2(Mathf.Cos(angle),Mathf.Sin(angle)),c);
			angle = Mathf.PI*7f/4f;
			tp2.point3 = new Particule.PT(p,new Vector2(1f,0f),rayon*new Vector2(Mathf.Cos(angle),Mathf.Sin(angle)),c);
			
			
			_triangles.Add(tp1);
			_triangles.Add(tp2);
		}
		public void SwitchSprite(Color color){
			if(sprites.Count==0)
				return;
			// With two or more sprites, a repeat of the last pick is bumped to the next index, so
			// consecutive emissions differ. With one sprite the pick is always 0.
			currentSpriteID = UnityEngine.Random.Range(0,sprites.Count);
			if(currentSpriteID == lastSpriteID)
				currentSpriteID = (currentSpriteID+1)%sprites.Count;
			
			// The colour goes into the untextured templates on every call. The UV-mapped copies
			// below are rebuilt only when the sprite changes.
			for(int i=0; i<_triangles.Count; i++){
				_triangles[i].point1.color = color;
				_triangles[i].point2.color = color;
				_triangles[i].point3.color = color;
			}
			
			if(lastSpriteID != currentSpriteID){
				lastSpriteID = currentSpriteID;
				if(_trianglesForSprite == null)
					_trianglesForSprite = new List<TrianglesParam>();
				
				for(int i=0; i<_triangles.Count; i++){
					TrianglesParam tp = _triangles[i];
					if(_trianglesForSprite.Count<=i)_trianglesForSprite.Add(new TrianglesParam());
					_trianglesForSprite[i].point1 = tp.point1.appUV(_outer[currentSpriteID],_inner[currentSpriteID],_spcenter[currentSpriteID]);
					_trianglesForSprite[i].point2 = tp.point2.appUV(_outer[currentSpriteID],_inner[currentSpriteID],_spcenter[currentSpriteID]);
					_trianglesForSprite[i].point3 = tp.point3.appUV(_outer[currentSpriteID],_inner[currentSpriteID],_spcenter[currentSpriteID]);
				}
			}
		}
		
		//correspond à 1 canon/groupe d'emission
		[NonSerialized]List<TrianglesParam> _triangles = new List<TrianglesParam>();
		[NonSerialized]List<TrianglesParam> _trianglesForSprite = new List<TrianglesParam>();
		/// <summary>
		/// Emits (int)(numberParticles*f) particles and returns that count as a fraction of
		/// numberParticles; EmitC adds the result to its running total. Example: numberParticles 10
		/// and f 0.35 give 3 particles and return 0.3, leaving 0.05 to be requested on a later
		/// frame.
		/// </summary>
		public float Emit(Particule p,Vector2 center, float speed, Color color, float size,float f=1)
		{
			if(disabled)
				return 0f;
			
			SwitchSprite(color);
			int n =(int)(numberParticles*f);
			
			for(int i=0; i<n; i++)
			{
				
				Vector2 g1 = Vector2.zero ,g2 = Vector2.zero;
				int id1 = 0 ,id2 = 0;
				for(int j=0; j<_triangles.Count; j++){
					TrianglesParam tp = _trianglesForSprite[j];
					// Each corner goes through move with the group pivot scaled by rayon as its
					// offset, so pivot (0.5,0) with rayon 2 gives an offset of (-1,0).
					Particule.PT p1 = tp.point1.move(p,-pivot*rayon) ;
					Particule.PT p2 = tp.point2.move(p,-pivot*rayon) ;
					Particule.PT p3 = tp.point3.move(p,-pivot*rayon) ;
					
					p1.color = _triangles[j].point1.color; //on met la vrai couleur pour la comparaison , certains tableaux _triangleForSprite ne datent pas d'hier
					p2.color = _triangles[j].point2.color;
					p3.color = _triangles[j].point3.color;
					
					p.AddBullet(alpha , scale ,size,null, sprites[currentSpriteID],center, p1,p2,p3,g1,g2,id1,id2,speed);
				}
			}
			
			return f*n/(numberParticles*f);
		}
	}
	
	
	// Ne pas passer la keyword static !!!
	// C'est fondamentalement réservé à l'instance unique 
	// générée entre 2 game sessions 
	bool inited;
	/// <summary>
	/// Resetting inited makes the next Init after the asset is disabled rebuild every group.
	/// </summary>
	void OnDisable()
	{
		//serialisé -> recréer une nouvelle instance au prochain play ( a command "cloner le quexte blueprint" si modifié)
		inited= false;
	}
	
	[NonSerialized()]public bool isShoot;
	[NonSerialized()] private bool canPlay;
	/// <summary>
	/// Minimum gap between two shoot emissions, checked only when isShoot is set and measured on
	/// the freezable PapierAMusique clock.
	/// </summary>
	public float lockedTime = 0.1f;
	private float _lastEmitTime = float.MinValue;
	
	public List<EmitersGroup> emitersGroup = new List<EmitersGroup>();
	//for timed emission only
	public int emissionsPerSeconds = 1;
	public AnimationCurve repartition = AnimationCurve.Linear(0f,1f,1f,1f);
	
	public void preload(Particule p, bool forceInit){
		Init(p,forceInit);//JIT compil la particule
		for(int i=0; i<emitersGroup.Count; i++){
			p.LoadRendererFor(emitersGroup[i].sprites);//déclarer les atlas qu'on va utiliser
		}
	}
	public void Init(Particule p,bool forceInit){
		if(!inited||forceInit){
			for(int i=0; i<emitersGroup.Count; i++){
				emitersGroup[i].Init(this);
				emitersGroup[i].AutoSet();
			}
			_lastEmitTime = float.MinValue;//emission sur le moment peut importe le speed
			inited = true;
		}
	}
	
	public void Emit(Particule p, Vector2 center, float speed, Color color, float size)
	{
		Init(p,false);
		// timedEmission is tested before mode, so a timed asset ignores both BasedOnSpeed and
		// FixedTime.
		if(timedEmission){
			p.StartCoroutine(EmitC(p,center,color,size));
		}
		else if(mode ==  ParticlesMode.BasedOnSpeed)
		{
			if (isShoot)
			{
				var time = PapierAMusique.I(PapierAMusique.Mode.Freezable).time;
				// Example: with lockedTime 0.1 and a last emission at 5.0, a call at 5.05 is
				// rejected because 5.1 < 5.05 is false, while a call at 5.2 is accepted.
				canPlay = _lastEmitTime+lockedTime < time;
				if(!canPlay)
					return;
				_lastEmitTime = time;
			}
			for(int i=0; i<emitersGroup.Count; i++){
				if(!emitersGroup[i].disabled)
					emitersGroup[i].Emit(p, center, speed, color, size);
			}
		}
		else
		{
			// FixedTime emits nothing at all if any group is disabled.
			canPlay=true;
			foreach(var emiterGroup in emitersGroup)
				if(emiterGroup.disabled)
					canPlay=false;
			if(canPlay)
				p.StartCoroutine(EmitQueue(p, center, speed, color, size));
		}
		
	}
	
	/// <summary>
	/// Reads groups 0 and 1, so it needs at least two groups: group 0 fires at once, then group 1
	/// fires nbDivisions times. With totalSpeed 1 and preferedSpeed 0.2 on both groups, nbDivisions
	/// is round(0.8/0.2) = 4. The first wait and the first group 1 emission use group 0's delay,
	/// because lastDelay changes only after each emission.
	/// </summary>
	IEnumerator EmitQueue(Particule p, Vector2 center, float totalSpeed, Color color, float size){
		int nbDivisions = Mathf.RoundToInt((totalSpeed-emitersGroup[0].preferedSpeed)/emitersGroup[1].preferedSpeed);
		
		float lastDelay = emitersGroup[0].preferedSpeed;
		emitersGroup[0].Emit(p, center, 1f/lastDelay, color, size);
		for(int i=0; i<nbDivisions; i++){
			yield return new WaitForSeconds(lastDelay);
			emitersGroup[1].Emit(p, center, 1f/lastDelay, color, size);
			lastDelay = emitersGroup[1].preferedSpeed;
		}
	}
	
	/// <summary>
	/// Runs for timeEmission seconds on the Particule's clock. Each frame adds deltatime ×
	/// repartition(elapsed) × emissionsPerSeconds to the wanted total, e.g. 0.02 × 1 × 10 = 0.2.
	/// Each group asks for the gap between that total and its own count, so any unemitted fraction
	/// carries to later frames. A disabled group adds nothing to its count.
	/// </summary>
	IEnumerator EmitC(Particule p, Vector2 center, Color color, float size){
		float wantedEmissions =0f;
		float[] emissions = new float[emitersGroup.Count];
		float startTime = p.time;
		while((p.time-startTime)<timeEmission){
			wantedEmissions+=p.deltatime*repartition.Evaluate(p.time-startTime)*emissionsPerSeconds;
			for(int i=0; i<emitersGroup.Count; i++){
				if(wantedEmissions!=emissions[i]){
					emissions[i]+=(emitersGroup[i].disabled?0f:emitersGroup[i].Emit(p,center,emitersGroup[i].preferedSpeed,color,size,wantedEmissions-emissions[i]));
				}
			}
			// Yielding a non-null value resumes the coroutine on the next frame.
			yield return 1;
		}
	}
	
}
