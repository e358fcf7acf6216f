/*
 * Rebuilds an enemy read from a NetStream in two passes. The constructor reads fields in the order
 * EnnemyParam.Write wrote them and keeps references as indices. Complete later swaps those indices
 * for loaded objects once every list exists. Preloading and enemy marking reuse EnnemyParam's
 * static versions, so both kinds of enemy behave alike.
 */
using UnityEngine;
using System.Collections;
using WimpNet;
using System.Collections.Generic;


public class FlatEnnemyParam : ArmedI<IWeapon>,IEnnemyParam, IMarkEnnemy{
	
	#region IEnnemyParam implementation
	
	public bool count_killed{get;set;}
	public EnnemyParam.EnnemyType ennemyType{get;set;}
	public int sprite{get;set;}
	public int life{get;set;}
	public float ragIncrement{get;set;}
	public int scoreIncrement{get;set;}
	public int keepAlive{get;set;}
	public RefAudioClip explosionAudio{get;set;}
	public int explosionDecoupe{get;set;}
	public IBulletWeaponScriptable ShootOnDestroy{get;set;}
	public int ShootOnDestroy_indexBullet{get;set;}
	public IEnnemyWave sub_ennemy{get;set;}
	public WeaponFlat Weapon{ get; set; }
	IWeapon ArmedI<IWeapon>.Weapons {
		get{ return Weapon;}
	}
	#endregion
	
	/// <summary>
	/// Index into the loaded weapon list, or -1 for none; Complete resolves it.
	/// </summary>
	int ShootOnDestroy_index;

	/// <summary>
	/// Index into the loaded wave list, or -1 for none.
	/// </summary>
	int sub_ennemy_i;
	
	public int WeaponsDifficultyCount {
		get {
			return weaponsDifficulty==null?0:weaponsDifficulty.Length;
		}
	}	
	EnnemyParam.FlatPart[] parts;
	WeaponFlat[] weaponsDifficulty;

	static System.Func<
		WimpNet.NetStream,EnnemyParam.FlatPart> ado;
	
	/// <summary>
	/// The reading order must match EnnemyParam.Write exactly, because a single mismatch shifts
	/// every later value.
	/// </summary>
	public FlatEnnemyParam(WimpNet.NetStream stream){
		count_killed = stream.ReadBool();
		sprite = stream.ReadInt();
		life = stream.ReadInt();
		scoreIncrement = stream.ReadInt();
		keepAlive = stream.ReadInt();
		explosionDecoupe = stream.ReadInt();
		ShootOnDestroy_indexBullet = stream.ReadInt();
		ennemyType = (EnnemyParam.EnnemyType)stream.ReadInt();
		explosionAudio = SerialisationTools.ReadRefAudioClip(stream);
		ShootOnDestroy_index = stream.ReadInt();
		ragIncrement = stream.ReadFloat();
		
		
		Weapon = SerialisationTools.ReadWeapon(stream);
		weaponsDifficulty = stream.ReadTab<WeaponFlat>((s) => SerialisationTools.ReadWeapon(s));
		sub_ennemy_i = stream.ReadInt();
		parts = stream.ReadTab<EnnemyParam.FlatPart>((s)=>new EnnemyParam.FlatPart(s));
	}
	
	/// <summary>Buffer est de taille tout les ennemis , et marque ceux étant présents liés à l'ennemi.</summary>
	public void MarkActiveEnnemies(bool[] buffer)
	{
		EnnemyParam.StaticMarkActiveEnnemies(this, buffer);
	}
	
	#region ISubPart implementation
	public ISubPart part (int i)
	{
		return parts [i];
	}
	#endregion
	
	public void Preload ()
	{
		EnnemyParam.StaticPreload (this);
	}
	
	#region IEnnemyParam implementation
	/// <summary>
	/// Same bounds rule as EnnemyParam: returns null rather than reading outside the array.
	/// </summary>
	public IWeapon WeaponsDifficulty (int difficulty)
	{
		if(weaponsDifficulty == null || difficulty<0 || difficulty>=weaponsDifficulty.Length)
			return null;
		return weaponsDifficulty[difficulty] ;
	}
	#endregion
	
	
	#region IEnnemyParam implementation
	public int partLength {
		get {
			return parts.Length;
		}
	}
	#endregion
	
	/// <summary>
	/// Must run after all enemies, weapons and waves have been read, since it indexes into those
	/// lists, and an index of -1 becomes null. Example: ShootOnDestroy_index 3 picks the fourth
	/// loaded weapon.
	/// </summary>
	public void Complete(IList<FlatEnnemyParam> all_ennemis,IList<IBonusItem> all_bonusses,IList<IBulletWeaponScriptableROOT> all_weapons, IEnnemyWaveRoot[] all_waves){
		Weapon?.Complete(all_ennemis, all_bonusses, all_weapons, all_waves);
		foreach(WeaponFlat w in weaponsDifficulty){
			w?.Complete(all_ennemis, all_bonusses, all_weapons, all_waves);
		}
		foreach(var part in parts){
			part.Complete(all_ennemis, all_bonusses, all_weapons, all_waves);
		}
		if(sub_ennemy != null)
			(sub_ennemy as EnnemyWaveFlat).Complete(all_ennemis, all_bonusses, all_weapons, all_waves);
		
		sub_ennemy = sub_ennemy_i == -1?null: (IEnnemyWave)all_waves[sub_ennemy_i];
		

		ShootOnDestroy = ShootOnDestroy_index == -1 ? null : (IBulletWeaponScriptable)all_weapons[ShootOnDestroy_index];
	}

	
}
