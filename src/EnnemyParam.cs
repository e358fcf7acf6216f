/*
 * Holds an editable enemy definition and exposes it through IEnnemyParam, so gameplay code can
 * treat it and the stream-loaded FlatEnnemyParam alike. Collect walks the enemy graph of weapons,
 * parts, sub-wave and death shot into flat lists. Write then stores each reference as an index
 * into those lists, in the exact order FlatEnnemyParam's constructor and FlatPart read them back.
 * StaticPreload and StaticMarkActiveEnnemies serve both implementations and recurse through parts,
 * the sub-wave and the death shot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnnemyParam : ScriptableObject,ArmedI<IWeapon>,IEnnemyParam, IMarkEnnemy{
	
	#region ArmedI implementation
	IWeapon ArmedI<IWeapon>.Weapons {
		get {
			return Weapons;
		}
	}
	/// <summary>
	/// Returns null for a missing array or an out-of-range difficulty instead of throwing.
	/// </summary>
	IWeapon ArmedI<IWeapon>.WeaponsDifficulty (int d)
	{
		if(WeaponsDifficulty==null || d <0 || d>=WeaponsDifficulty.Length)
			return null;
		return WeaponsDifficulty[d];
	}
	#endregion
	
	bool IEnnemyParam.count_killed {get {return count_killed;}}
	
	EnnemyParam.EnnemyType IEnnemyParam.ennemyType {
		get {
			return ennemyType;
		}
	}
	
	int IEnnemyParam.sprite {
		get {
			return sprite;
		}
	}
	
	int IEnnemyParam.life {
		get {
			return life;
		}
	}
	
	float IEnnemyParam.ragIncrement {
		get {
			return ragIncrement;
		}
	}
	
	int IEnnemyParam.scoreIncrement {
		get {
			return scoreIncrement;
		}
	}
	
	int IEnnemyParam.keepAlive {
		get {
			return keepAlive;
		}
	}
	
	RefAudioClip IEnnemyParam.explosionAudio {
		get {
			return explosionAudio;
		}
	}
	
	int IEnnemyParam.explosionDecoupe {
		get {
			return explosionDecoupe;
		}
	}
	
	IBulletWeaponScriptable IEnnemyParam.ShootOnDestroy {
		get {
			return ShootOnDestroy;
		}
	}
	
	int IEnnemyParam.ShootOnDestroy_indexBullet {
		get {
			return ShootOnDestroy_indexBullet;
		}
	}
	
	IEnnemyWave IEnnemyParam.sub_ennemy {
		get {
			return sub_ennemy;
		}
	}
	
	public string bulletScriptName;
	public EnnemyParam.EnnemyType ennemyType;
	public int sprite;
	public int life = 3;
	public int keepAlive;
	public float ragIncrement = 0.04f;
	public int scoreIncrement = 10;
	public BulletWeaponMultiSeq Weapons;
	public BulletWeaponMultiSeq[] WeaponsDifficulty;
	public RefAudioClip explosionAudio;
	public int explosionDecoupe; // combien de div
	public BulletWeaponScriptable  ShootOnDestroy;
	public int ShootOnDestroy_indexBullet;
	public EnnemyWave sub_ennemy;

	[Header("morceaux")]
	public SubPart[] parts;
	
	[Header("est-ce qu'il compte pour la statistique 90% d'ennemis tués")]
	public bool count_killed = true;
	
	/// <summary>
	/// Fills the shared lists that Write later indexes into. The sub-wave is added after its own
	/// walk, while the death-shot weapon is added before its own.
	/// </summary>
	public void Collect(List<BonusItem> allBonusses,List<BulletWeaponScriptableROOT> allWeapons,List<EnnemyParam> allEnnemis,List<EnnemyWaveRoot> allWaves){
		// Checked before recursing into weapons and parts so an enemy reached again through them
		// stops the recursion here.
		if(allEnnemis.Contains(this)) return;
		allEnnemis.Add(this);
		SerialisationTools.CollectWeapon(Weapons, allBonusses, allWeapons, allEnnemis, allWaves);
		Array.ForEach(WeaponsDifficulty, (BulletWeaponMultiSeq w)=>{
			SerialisationTools.CollectWeapon(w, allBonusses, allWeapons, allEnnemis, allWaves);
		});
		foreach(SubPart part in parts){
			part.p.Collect(allBonusses, allWeapons, allEnnemis, allWaves);
		}
		if(sub_ennemy){
			sub_ennemy.Collect(allBonusses, allWeapons, allEnnemis, allWaves);
			if(!allWaves.Contains(sub_ennemy))allWaves.Add(sub_ennemy);
		}
		if(ShootOnDestroy){
			if(!allWeapons.Contains(ShootOnDestroy))allWeapons.Add(ShootOnDestroy);
			ShootOnDestroy.Collect(allBonusses, allWeapons, allEnnemis, allWaves);
		}
	}

	public void Write(WimpNet.NetStream stream,
	                  List<EnnemyParam> all_ennemis,
	                  List<BonusItem> all_bonusses,
	                  List<BulletWeaponScriptableROOT> all_weapons,
	                  List<EnnemyWaveRoot> all_waves
	                  ){
		// The field order here is a wire format, so any change needs the same change in
		// FlatEnnemyParam's constructor.
		stream.WriteBool(count_killed);
		stream.WriteInt(sprite);
		stream.WriteInt(life);
		stream.WriteInt(scoreIncrement);
		stream.WriteInt(keepAlive);
		stream.WriteInt(explosionDecoupe);
		stream.WriteInt(ShootOnDestroy_indexBullet);
		stream.WriteInt((int)ennemyType);
		SerialisationTools.WriteRefAudio(stream,explosionAudio);
		// IndexOf gives -1 for an absent weapon, and FlatEnnemyParam.Complete turns that back into
		// null.
		stream.WriteInt(all_weapons.IndexOf(ShootOnDestroy));
		stream.WriteFloat(ragIncrement);
		
		SerialisationTools.WriteWeapon(all_weapons, stream,Weapons);
		stream.WriteTab<BulletWeaponMultiSeq>((s,w)=>SerialisationTools.WriteWeapon(all_weapons,s,w), WeaponsDifficulty);
		// A sub-wave missing from all_waves is only logged. It is written as -1 and so loads as no
		// sub-enemy.
		if(sub_ennemy && all_waves.IndexOf(sub_ennemy)==-1)
			Debug.Log("Ennemi non trouvé "+sub_ennemy);
		stream.WriteInt(all_waves.IndexOf(sub_ennemy));
		stream.WriteTab<SubPart>((s,x)=>x.Write(s,all_ennemis,all_bonusses,all_weapons), parts);
		
		
	}
	
	[Serializable]
	public class SubPart:SubPart0<EnnemyParam>{
		/// <summary>
		/// Writes the same eleven values, in the same order, that the FlatPart constructor reads.
		/// The child enemy is stored as its index in all_ennemis.
		/// </summary>
		public void Write(
			WimpNet.NetStream stream,
			List<EnnemyParam> all_ennemis ,
			List<BonusItem> all_bonusses,
			List<BulletWeaponScriptableROOT> all_weapons
		){
			stream.WriteBool(enabled);
			stream.WriteInt(all_ennemis.IndexOf(p));
			stream.WriteFloat(angular);
			stream.WriteFloat(rayon);
			stream.WriteInt((int)shotDirectionPlayer);
			stream.WriteInt(waitShot);
			stream.WriteInt(munitions);
			stream.WriteFloat(angularShotDec);
			stream.WriteInt(immortel);
			stream.WriteBool(silent);
			stream.WriteBool(nextPhaseOnDestroy);
		}
	}
	
	public enum EnnemyType{
		Base,
		Insectoid,
		God,
		None,
		BossInsectoid,
		BossAsteroid,
		BossLaser
	}

	public Bullets B{
		get{
			// Searches the scene on every access and returns null when no object carries that
			// name.
			var go = GameObject.Find(bulletScriptName);//pour ne pas lier des prefabs
			return go == null ? null : go.GetComponent<Bullets>();
		}
	}

	public BulletSprite bulletSprite{
		get{
			// sprite is an index into the Bullets sprite table found by B.
			return B.s[sprite];
		}
	}
	
	public int WeaponsDifficultyCount {
		get {
			return WeaponsDifficulty==null?0:WeaponsDifficulty.Length;
		}
	}

	static void Preload(string particuleName,string soundName){
		RandomParticle.instance.Preload(particuleName,ConfigIngame.I.particules_ennemiesExplosion);
		SoundLibrary.instance.Preload(soundName);
		
	}
	public void Preload(){
		StaticPreload(this);
	}
	
	/// <summary>
	/// Every enemy preloads its type's scream and its explosion sound. The three boss types also
	/// load boss music and a named explosion particle and sound. The method then recurses into each
	/// part's enemy, the sub-wave and the death-shot weapon.
	/// </summary>
	public static void StaticPreload(IEnnemyParam iep){
		SoundLibrary.instance.PreloadScream(iep.ennemyType);
		SoundEventManager.I.Preload(iep.explosionAudio);
		switch(iep.ennemyType){
		case EnnemyParam.EnnemyType.BossInsectoid:

			SoundLibrary.instance.PreloadBossMusic();
			Preload("BossInsectoid","BossExplosionInsect");
			break;
		case EnnemyParam.EnnemyType.BossAsteroid:

			SoundLibrary.instance.PreloadBossMusic();
			Preload("BossAsteroid","BossExplosionNormal");
			break;
		case EnnemyParam.EnnemyType.BossLaser:

			SoundLibrary.instance.PreloadBossMusic();
			Preload("BossLaser","BossExplosionNormal");
			break;
			
		}
		
		
		for(int i=0; i<iep.partLength; i++)iep.part(i).p.Preload();
		if(iep.sub_ennemy!=null)iep.sub_ennemy.Preload();
		if(iep.ShootOnDestroy!=null) iep.ShootOnDestroy.Preload();
	}

	/// <summary>
	/// Reports an error when any difficulty weapon has one or when the main weapon has one. It also
	/// reports one when a main weapon and difficulty weapons are both set: a valid Weapons plus two
	/// valid difficulty entries still returns true.
	/// </summary>
	public static bool Error(IEnnemyParam t){
		for(int i=0; i<t.WeaponsDifficultyCount; i++){
			if(t.WeaponsDifficulty(i).Error)
				return true;
		}
		return ((t.Weapons != null && t.Weapons.Error) || (t.Weapons != null && t.WeaponsDifficultyCount > 0));

	}

	#region IEnnemyParam implementation
	public int partLength {
		get {
			return parts.Length;
		}
	}
	public void MarkActiveEnnemies(bool[] buffer)
	{
		StaticMarkActiveEnnemies(this, buffer);
	}
	/// <summary>
	/// buffer is indexed by sprite id, so it needs an entry for every sprite reached through parts,
	/// sub-waves and death shots.
	/// </summary>
	public static void StaticMarkActiveEnnemies(IEnnemyParam iep, bool[] buffer)
	{
		buffer[iep.sprite] = true;
		for(int i=0; i<iep.partLength; i++){
			iep.part(i).p.MarkActiveEnnemies(buffer);
		}
		if(iep.sub_ennemy!=null)
			iep.sub_ennemy.MarkActiveEnnemies(buffer);
		if(iep.ShootOnDestroy!=null)
			iep.ShootOnDestroy.MarkActiveEnnemies(buffer);
		// sans les armements
		EnnemyWave.Mark<IWeapon>(iep,buffer);
	}
	#endregion

	#region IEnnemyParam implementation
	public ISubPart part (int i)
	{
		return parts [i];
	}
	#endregion



	/// <summary>
	/// Generic over the enemy type, so the authored SubPart holds an EnnemyParam asset while
	/// FlatPart holds an IEnnemyParam resolved after loading.
	/// </summary>
	public class SubPart0<T>:ISubPart
		where T:IEnnemyParam
	{
		#region ISubPart implementation
		bool ISubPart.enabled {
			get {
				return enabled;
			}
		}
		IEnnemyParam ISubPart.p {
			get {
				return p;
			}
		}
		float ISubPart.angular {
			get {
				return angular;
			}
		}
		float ISubPart.rayon {
			get {
				return rayon;
			}
		}
		BulletEnnemyMover.Direction ISubPart.shotDirectionPlayer {
			get {
				return shotDirectionPlayer;
			}
		}
		int ISubPart.waitShot {
			get {
				return waitShot;
			}
		}
		int ISubPart.munitions {
			get {
				return munitions;
			}
		}
		float ISubPart.angularShotDec {
			get {
				return angularShotDec;
			}
		}
		bool ISubPart.silent {
			get {
				return silent;
			}
		}
		int ISubPart.immortel {
			get {
				return immortel;
			}
		}
		bool ISubPart.nextPhaseOnDestroy {
			get {
				return nextPhaseOnDestroy;
			}
		}
		#endregion
		public bool enabled = true;//champ sérializable pour ne pas charger les textures dans l'inpsectorwindow

		public T p;//position de ce prefab img , sera local à l'ennemi
		[Range(0f,6.2831855f)] public float angular;
		[Range(0f,1f)]
		public float rayon;

		public BulletEnnemyMover.Direction shotDirectionPlayer;
		
		public int waitShot;
		public int munitions;

		[FloatAngular(0,12)]
		public float angularShotDec;

		public bool silent;
		public int immortel;
		public bool nextPhaseOnDestroy;
		


	}

	/// <summary>
	/// The stream holds only the child enemy's index, and p stays unset until Complete looks it up
	/// in the loaded enemy list.
	/// </summary>
	public class FlatPart:SubPart0<IEnnemyParam>{

		int index;
		public FlatPart(WimpNet.NetStream stream){
			enabled = stream.ReadBool();
			index = stream.ReadInt();
			angular = stream.ReadFloat();
			rayon = stream.ReadFloat();
			shotDirectionPlayer = (BulletEnnemyMover.Direction)stream.ReadInt();
			waitShot = stream.ReadInt();
			munitions = stream.ReadInt();
			angularShotDec = stream.ReadFloat();
			immortel = stream.ReadInt();
			silent = stream.ReadBool();
			nextPhaseOnDestroy = stream.ReadBool();
		}

		public void Complete(IList<FlatEnnemyParam> all_ennemis,IList<IBonusItem> all_bonusses,IList<IBulletWeaponScriptableROOT> all_weapons, IEnnemyWaveRoot[] all_waves){
			p = all_ennemis[index];
		}
	}
}
