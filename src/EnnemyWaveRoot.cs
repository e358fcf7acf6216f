/*
 * Abstract base for enemy-wave assets, declaring the timing, stream writing, preloading, enemy
 * marking and collection members that each concrete wave supplies.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class EnnemyWaveRoot: ScriptableObject, IEnnemyWaveRoot, TimedObject, IMarkEnnemy
{
	#region TimedObject implementation
	public abstract int duration { 
		get;
	}
	#endregion
	public abstract int ntickToWait 
	{
		get;
	}
	public abstract int ntickToWaitAfter 
	{
		get;
	}

	/// <summary>
	/// Waves built on this base never repeat.
	/// </summary>
	public bool repeat {
		get {
			return false;
		}
	}
	
	
	public abstract void Write(WimpNet.NetStream stream,
	                  List<EnnemyParam> all_ennemis,
	                  List<BonusItem> all_scriptables,
	                  List<BulletWeaponScriptableROOT> all_weapons
	                  );


	public abstract void MarkActiveEnnemies (bool[] buffer);
	public abstract void Preload ();
	public abstract void Collect(List<BonusItem> allScriptables,List<BulletWeaponScriptableROOT> allWeapons,List<EnnemyParam> allEnnemis,List<EnnemyWaveRoot> allWaves);
}
