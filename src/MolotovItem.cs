/*
 * Throws a molotov at the player's position that burns enemies over time, with tier stretching
 * both timescales. A particle burst and the MolotovOnEnnemies coroutine start at separately offset
 * points. Each hit reported back through emitHit shows an impact particle, unless that enemy
 * bullet had one within _minTimeBetweenHit.
 */
using System;
using UnityEngine;

[Serializable]
public class MolotovItem : WeaponItem
{
	public override float multiplier
	{
		get
		{
			return 1.1f;
		}
	}

	[SerializeField, Header("Damage")]
	private float _baseDamage = 1000;

	[SerializeField]
    [Header("Progression")]
	private float _timeScalePerTier;

	[SerializeField, Range(0f, 1f)]
	private float _offsetLandParticule01 = 0.15f;
	[SerializeField, Range(0f, 1f)]
	private float _offsetLandCollision01 = 0.15f;

	[SerializeField, Header("Sounds")]
	private RefAudioClip _onLandSound;
	[SerializeField]
	private float _minTimeBetweenHit = 0.2f;
	[SerializeField]
	private EmitParticles _hitParticule;

	//*******		
	public override void Preload()
	{
		base.Preload();
		_hitParticule.Preload(ConfigIngame.I.particules_ennemiesExplosion);
		SoundEventManager.I.Preload(_onLandSound);
	}

	protected override void OnAction(int level,int tier)
	{
		base.OnAction(level,tier);

		SoundEventManager.I.Play(_onLandSound);

		int damage = Mathf.RoundToInt(_baseDamage * ConfigIngame.GetScaleDamage(level,multiplier));

		// Tier 2 with _timeScalePerTier 0.5 gives 2; range and particle size do not grow with
		// tier.
		float scaleTime = 1f + _timeScalePerTier*tier;
		float scaleCT = _collisionTimeScale * scaleTime; // TIMESCALE

		float scaleT = _particuleTimeScale * scaleTime; // TIMESCALE

		Vector2 center = Player.Current.center01;

		Vector2 dp = new Vector2(0f,_offsetLandParticule01);
		Vector2 dc = new Vector2(0f,_offsetLandCollision01);

		// Receives an enemy config index and a bullet index within that config.
		System.Action<int,int> emitHit = (int ie,int ib) =>
		{// Emit in ennemies hitboxes
			ConfigIngame.BulletSEnnemyConfig config = ConfigIngame.I.all_ennemys_config[ie];
			// With the last hit at 10.0 and the time now 10.15, the gap of 0.15 is below the
			// default 0.2, so no particle is emitted.
			float dt = config.bl.b.papierAMusique.time - config.bl.lastHitParticle[ib];

			if(dt > _minTimeBetweenHit)
			{
				EmitHit(ie,ib);
			}
		};


		// Particle
		_particles.ScaledEmit(ConfigIngame.I.particules,center + dp,scaleT,_particleScale);

		//Ennemies Collision
		GlobalWeapons.I.StartCoroutine(CollisionBehavior.MolotovOnEnnemies(_mode,ConfigIngame.I.all_ennemys_config,center + dc,damage,_range,scaleCT,_progress,emitHit));
	}

	private void EmitHit(int ie,int ib)
	{// called to emit particule
		// Marks the hit before emitting the particle at the enemy bullet's centre.
		ConfigIngame.I.all_ennemys_config[ie].bl.HasBeenHitImpact(ib);
		Vector2 pos = ConfigIngame.I.all_ennemys_config[ie].bm.bullets.bullets[ib].center;
		_hitParticule.Emit(ConfigIngame.I.particules_ennemiesExplosion,pos);
	}

	public override void OnQuit()
	{
		base.OnQuit();
		// Stops the land sound immediately when leaving.
		SoundEventManager.I.StopLoopNow(_onLandSound);
	}
}
