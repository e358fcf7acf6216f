/*
 * Combines a bomb and an EMP at the player. One coroutine damages enemies within range, and
 * another hits all bullets of _bulletTargets within the EMP range with a very large damage value.
 * Both ranges grow by _rangePerTier per tier.
 */
using UnityEngine;

[System.Serializable]
public class MegaBombItem : WeaponItem
{
	public override float multiplier
	{
		get
		{
			return 1.1f;
		}
	}

	[SerializeField]
	private BulletMoverDirection[] _bulletTargets;

	[Header("Damage")]
	[SerializeField]
	private float _baseDamage = 5000;

	[Header("For EMP")]
	[SerializeField]
	private float _empRange;
	[SerializeField]
	private AnimationCurve _empProgress;

	[Header("Progression")]
	[SerializeField]
	private float _rangePerTier;
	[SerializeField]
	private float _empTimeScale = 1f;

	//*******	
	protected override void OnAction(int level,int tier)
	{
		base.OnAction(level,tier);
		SoundLibrary.instance.PlayInGameSound("MegaBomb");
		int damage = Mathf.RoundToInt(_baseDamage * ConfigIngame.GetScaleDamage(level,multiplier));

		float range = _range + _rangePerTier*tier;
		float emrange = _empRange + _rangePerTier*tier;

		// Unlike BombItem, the growth here multiplies _particleScale: 1.5 with range going from
		// 0.2 to 0.3 gives 1.5 + 0.5 × 1.5 = 2.25.
		float scale = _particleScale + (range - _range)/_range*_particleScale;

		Vector2 center = Player.Current.center01;

		//*****
		//particule
		_particles.ScaledEmit(ConfigIngame.I.particules,center,_particuleTimeScale,scale);

		//bombes
		GlobalWeapons.I.StartCoroutine(CollisionBehavior.BombOnEnnemies(_mode,ConfigIngame.I.all_ennemys_config,center,damage,range,_collisionTimeScale,_progress));
		
		//molotov (pour tous les bullets)
		GlobalWeapons.I.StartCoroutine(CollisionBehavior.MolotovOnBullets(_mode,_bulletTargets,center,1000000000,emrange,_empTimeScale,_empProgress));
	}
}
