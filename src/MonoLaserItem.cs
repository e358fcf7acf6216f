/*
 * Fires the linked HandleLaserWeapon for a duration that grows with level and at a size taken per
 * tier. When the player dies, it stops the laser without the wings animation.
 */
using UnityEngine;

using BulletShotData = Player.BulletShotData;

[System.Serializable]
public class MonoLaserItem : WeaponItem
{    
	public override Color hitboxColor
	{
		get
		{
			return _hitboxColor;
		}
	}

	private float duration
	{
		get
		{
			// _duration 2, a gain of 0.25 and level 4 give 3 seconds.
			return _duration + _durationGainPerLevel * Data.GetItemLevel(Data.WeaponType.Actif,index);

		}

	}

	public override float multiplier
	{
		get
		{
			return 1.1f;
		}
	}	

	//*********

	[SerializeField]
	private HandleLaserWeapon _laser;
	[SerializeField]
	private BulletMoverDirection[] _targets;
	[SerializeField]
	private Color _hitboxColor;
	[SerializeField]
	private float[] _scaleSizeByTier;

	
	[SerializeField,Header("Progression")]
	private float _durationGainPerLevel;
	[SerializeField]
	private float _duration = 2f;
		
	//*********	
	protected override void OnAction(int level,int tier)
	{
		base.OnAction(level,tier);
		Vector2 position = Player.Current.center01;
		
		// tier indexes _scaleSizeByTier, so the array needs an entry for each reachable tier.
		StartLaser(position,_scaleSizeByTier[tier]);
	}

	private void StartLaser(Vector2 posPlayer,float scale)
	{
		// No onEnd callback is given, so nothing extra runs when the laser expires.
		_laser.Init(duration,_mode,null,hitboxColor,scale);
	}

	public override void OnPlayerDeath()
	{
		base.OnPlayerDeath();
		_laser.Stop(false);
	}

	public override void Preload()
	{
		base.Preload();
		_laser.Preload();        
	}
}
