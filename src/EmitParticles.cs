/*
 * Describes particle effects as groups of textured triangles and hands each particle to a
 * Particule system through AddBullet. Emit and ScaledEmit spawn n particles for each enabled
 * group, built from the group's sprite parts with random spin and drift. Explosion instead
 * shatters one sprite quad into triangles by splitting the largest piece again and again, then
 * throws each fragment outward from the centre. Preload fills the cached UV data and registers
 * renderers, and Blend is a standalone helper that averages two animation curves.
 */
using UnityEngine;
using UnityEngine.Sprites;
using System;
using System.Collections.Generic;

public class EmitParticles : ScriptableObject
{
	public float speed = 1;
	public ParticulePartGroup[] emitersGRP;
	[System.Serializable]
	public class ParticulePart{
		/// <summary>
		/// UV rectangles and pivot are cached here at run time rather than saved; a zero value
		/// means not computed yet, which Emit relies on to fill them lazily.
		/// </summary>
		[System.NonSerialized]public Vector4 outer, inner;
    	[System.NonSerialized]public Vector2 center;
		public bool disabled;
		public Sprite s;
		public Particule.PT pt1, pt2, pt3;
		public Vector2 pivot = new Vector3(0, 0);
	}
	[System.Serializable]
	public class ParticulePartGroup{
		public bool IsRandom = true;
		public ParticulePart[] parts;
		public bool disabled;
		public int n;
		public float RandomRotationSpeed;
		public float RandomRotationSpeed2;
		public float RandomderivateRayon;
		public float Randomderivate2Rayon;
		public float Randomderivate2Rayon_factor;
		public AnimationCurve alpha, scale;
		public Vector2 gravity;

    	public void Preload(){
			for (int k = 0; k < parts.Length; ++k) {
				var part = parts[k];
                if(part.disabled){continue;}
				part.outer = DataUtility.GetOuterUV(part.s);
				part.inner = DataUtility.GetInnerUV(part.s);
				// The sprite pivot is normalised by the rect size and mapped into the inner UV
				// rectangle with Bullets.appuv.
				part.center = Bullets.appuv(part.inner, new Vector2(part.s.pivot.x/part.s.rect.width, part.s.pivot.y/part.s.rect.height));
			}
		}

		/// <summary>
		/// Random drift and spin are drawn once per particle and shared by all its parts, so the
		/// parts of one particle move together.
		/// </summary>
		public void Emit(Particule p, Vector2 center, bool debug, float speed, float particleScale = 1f, AnimationCurve globalScale = null)
		{
			for(int i = 0; i < n; ++i)
			{
				var randomDirDerivate = Particule.ParticuleData.randomPtprime(RandomderivateRayon);
				// The second drift adds its own random vector, a scaled copy of the first drift
				// and gravity.
				var randomDirDerivate2 = Particule.ParticuleData.randomPtprime(Randomderivate2Rayon) + Randomderivate2Rayon_factor*randomDirDerivate + gravity;
				float randomrotv;
				float randomrotv2;
				// When IsRandom is off, the two rotation speeds are used as fixed values instead
				// of as bounds of a symmetric range.
				if (IsRandom) {
					randomrotv = UnityEngine.Random.Range(-RandomRotationSpeed, RandomRotationSpeed);
					randomrotv2 = UnityEngine.Random.Range(-RandomRotationSpeed2, RandomRotationSpeed2);
				} else {
					randomrotv = RandomRotationSpeed;
					randomrotv2 = RandomRotationSpeed2;
				}
				if(debug){Debug.Log("inject particule");}
				for(int j = 0; j < parts.Length; ++j)
				{
					var part = parts[j];
                    if(part.disabled){continue;}
					// Fallback for groups that were not preloaded; a sprite whose real UVs or
					// centre are exactly zero is recomputed each time.
					if(part.outer == Vector4.zero) {
						part.outer = DataUtility.GetOuterUV(part.s);
					}
					if(part.inner == Vector4.zero) {
						part.inner = DataUtility.GetInnerUV(part.s);
					}
					if(part.center == Vector2.zero) {
						part.center = Bullets.appuv(part.inner, new Vector2(part.s.pivot.x/part.s.rect.width, part.s.pivot.y/part.s.rect.height));
					}

                    // Each corner is mapped to the sprite's UVs, then offset by the part's pivot
                    // scaled by that corner's radius; particleScale is applied after the offset,
                    // so it does not change the pivot shift.
                    var _pt1 = part.pt1.appUV(part.outer, part.inner, part.center).move(p, -part.pivot * part.pt1.__rayon);
                    var _pt2 = part.pt2.appUV(part.outer, part.inner, part.center).move(p,  -part.pivot * part.pt2.__rayon);
                    var _pt3 = part.pt3.appUV(part.outer, part.inner, part.center).move(p,  -part.pivot * part.pt3.__rayon);

                    _pt1.__rayon *= particleScale;
                    _pt2.__rayon *= particleScale;
                    _pt3.__rayon *= particleScale;

					p.AddBullet(alpha, scale, 1,
                        globalScale, 
						part.s, center, 
                        _pt1, 
                        _pt2,
						_pt3,
                        randomDirDerivate, randomDirDerivate2, 
						randomrotv, randomrotv2, speed);
				}
			}
		}
	}

	[HeaderAttribute("découpage")]
	public float RandomRotationSpeed;
	public float RandomRotationSpeed2;
	public AnimationCurve alpha, scale;
    /// <summary>
    /// Run before emitting: it caches UVs for every enabled part and asks Particule to load a
    /// renderer for each part's sprite, disabled parts included.
    /// </summary>
    public void Preload(Particule p)
	{
		//emiters
		foreach(var x in emitersGRP){x.Preload();}
		//renderers
		for(int i = 0; i < emitersGRP.Length; ++i){
			for(int j = 0; j < emitersGRP[i].parts.Length; ++j){
				p.LoadRendererFor(emitersGRP[i].parts[j].s);
			}
		}
	}

	/// <summary>
	/// scaleTime multiplies the asset's speed and scale multiplies each particle's point radii;
	/// disabled groups emit nothing.
	/// </summary>
	public void ScaledEmit(Particule p, Vector2 center, float scaleTime, float scale, AnimationCurve globalScale = null)
	{
		foreach (var gpr in emitersGRP) {
			if(!gpr.disabled){
                gpr.Emit(p, center, debug, speed * scaleTime, scale, globalScale);
            }
		}

	}

	public void Emit(Particule p, Vector2 center)
	{
		ScaledEmit(p, center, 1f, 1f);
	}

	//découpage en triangles
	struct Tri{
		public Particule.PT pt1, pt2, pt3;
		/// <summary>
		/// Rotates the corners until edge a (pt1 to pt2) is the longest, then swaps pt1 and pt2 if
		/// needed so that b ≥ c. The loop ends because one of the three rotations always puts the
		/// longest edge first.
		/// </summary>
		public Tri(Particule.PT pt1_, Particule.PT pt2_, Particule.PT pt3_){
			pt1 = pt1_;
			pt2 = pt2_;
			pt3 = pt3_;
			while(a < b || a < c){var tmp = pt1; pt1 = pt2; pt2 = pt3; pt3 = tmp;}
			if(b < c){
				var tmp = pt1; pt1 = pt2; pt2 = tmp;
			}
		}
		public Vector2 center{get{return (pt1.pt + pt2.pt + pt3.pt)/3;}}
		public float a{get{return (pt1.pt - pt2.pt).magnitude;}}
		public float b{get{return (pt2.pt - pt3.pt).magnitude;}}
		public float c{get{return (pt3.pt - pt1.pt).magnitude;}}

		/// <summary>
		/// Area by Heron's formula.
		/// </summary>
		public float size{get{float s = (a + b + c)/2;return Mathf.Sqrt(s * (s-a) * (s-b) * (s-c));}}
	}

	// fonction qui choisit un point central du triangle le plus grand et découpe le triangle
	static void Cut(List<Tri> trs)
	{
		// Finds the largest triangle by area, keeping the first on ties, and replaces it with two.
		// A random point between 10% and 90% along its longest edge, pt1 to pt2, is joined to pt3.
		// trs must not be empty.
		var trH = trs[0];
		var tH = trH.size;
		for(int i = 1; i < trs.Count; ++i)
		{
			var ti = trs[i].size;

			if(tH < ti)
			{
				tH = ti;
				trH = trs[i];
			}
		}

		//on retire le triangle
		trs.Remove(trH);
		//on choisit un point dans le triangle
		var r = UnityEngine.Random.Range(0.1f, 0.9f);
		var pt = trH.pt1 *r + trH.pt2 * (1-r);

		trs.Add(new Tri(pt, trH.pt1, trH.pt3));
		trs.Add(new Tri(pt, trH.pt2, trH.pt3));
	}
	public void Explosion(Particule p, 
        Sprite s, 
        BulletSprite.SprRenderInfo infos, 
        Vector2 gcenter,
		float gscale = 0.1f, int ndecoupes = 5)
	{
		// Rejects an invalid centre or scale up front, since either would carry into every
		// fragment.
		if(gcenter.invalid()){throw new Exception("Particule.invalid("+gcenter+")");}
		if(gscale.invalid()){throw new Exception("Particule.invalid("+gscale+")");}
		Particule.PT[] pts = new Particule.PT[4];
		//distance/-longueur
		for(int i = 0; i < 4; ++i)
		{
			// Builds the four corners of the sprite quad from its render info, with distances
			// scaled by gscale.
			pts[i] = new Particule.PT(p, infos.uvs[i],
				Color.white,
				infos.angulars[i], infos.dists[i]*gscale);
		}
		//4=taille du tab pts
		var trs = new List<Tri>();
		// The quad starts as two triangles and each cut adds one, so ndecoupes 5 gives 7
		// fragments.
		trs.Add(new Tri(pts[0], pts[1], pts[2]));
		trs.Add(new Tri(pts[0], pts[2], pts[3]));
		//découpage X fois
		for(int i = 0; i < ndecoupes; ++i){Cut(trs);}
		//nouvelle bullet pour chaque tri
		for(int i = 0; i < trs.Count; ++i)
		{
			// Each fragment is re-centred on its centroid and placed at c + gcenter. c, its offset
			// from the quad centre, becomes its first drift and c.normalized × √|c| its second, so
			// fragments fly outward and farther pieces go faster.
			var c = trs[i].center;
			if(c.invalid()){throw new Exception("Particule.invalid("+c+")");}
			p.AddBullet(alpha,
				 scale, 1, null, 
				 s, 
				 c+gcenter, 
				 trs[i].pt1.move(-c), 
				 trs[i].pt2.move(-c), 
				 trs[i].pt3.move(-c), 
				 c, c.normalized*Mathf.Sqrt(c.magnitude),
				 //rotation 
				UnityEngine.Random.Range(-RandomRotationSpeed, RandomRotationSpeed), 
				UnityEngine.Random.Range(-RandomRotationSpeed2, RandomRotationSpeed2), speed);				
		}
	}



	/// <summary>
	/// Averages two curves sampled at `sampling` points and rescales b's time range onto a's, start
	/// to start. The last sample falls before a's end, because the step divides by sampling+1.
	/// </summary>
	public static AnimationCurve Blend(AnimationCurve a, AnimationCurve b, int sampling = 15, float weight = 0.1f){
		var keys = new Keyframe[sampling];
		var aKeys = a.keys;
		var bKeys = b.keys;

		var dt_a = aKeys[aKeys.Length - 1].time - aKeys[0].time;
		var dt_b = bKeys[bKeys.Length - 1].time - bKeys[0].time;
		var dt_b_dt_a = dt_b / dt_a;
		// Maps a's first key time onto b's first key time. Example: a keys from 0 to 1 and b keys
		// from 2 to 4 give a ratio of 2 and c = 2, so t = 0.5 reads b at 3.
		var c = bKeys[0].time - dt_b_dt_a * aKeys[0].time;
		var dt = dt_a / (sampling + 1);

		for(int i = 0; i < keys.Length; ++i)
		{
			// Sample times start at 0, not at a's first key; with sampling 15 and a spanning 1, dt
			// is 1/16 and the last key falls at 14/16.
			var t = dt * i;
			var v = (a.Evaluate(t) + b.Evaluate(dt_b_dt_a * t + c))/2f;
			keys[i] = new Keyframe(t, v);
		}
		var ac = new AnimationCurve(keys);
		for(int i = 0; i < keys.Length; ++i){
			// Each key's tangents are smoothed with the same weight after the curve is built.
			ac.SmoothTangents(i, weight);
		}
		return ac;
	}

	/// <summary>
	/// Passed down by ScaledEmit; when set, each group logs one line per particle emitted.
	/// </summary>
	public bool debug;
}
