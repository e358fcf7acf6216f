using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's asset database: ship weapons, levels, enemy sprites, board proportions and level
/// rewards. The scene holds it; if none is there, an empty one is made.
/// </summary>
public class GameLib : MonoBehaviour
{
    static GameLib i_;
    public static GameLib I
    {
        get
        {
            if (!i_)
            {
                i_ = FindObjectOfType<GameLib>();
                if (!i_)
                {
                    var go = new GameObject("GameLib");
                    DontDestroyOnLoad(go);
                    i_ = go.AddComponent<GameLib>();
                }
            }
            return i_;
        }
    }

    /// <summary>
    /// A ship weapon. tiers holds one shot pattern per tier; an empty tiers means a laser ship,
    /// whose tiers are the plasmaSize prefabs of tiersLaser.
    /// </summary>
    [Serializable]
    public class WeaponEntry
    {
        public string name;
        public Sprite ship;
        public RefAudioClip sound;
        public bool playSound;
        public List<Player.BulletShotData> tiers = new List<Player.BulletShotData>();
        public List<GameObject> tiersLaser = new List<GameObject>();
    }

    /// <summary>
    /// A binary level: the Resources path of a TextAsset written by LevelExporter.
    /// </summary>
    [Serializable]
    public class LevelRes
    {
        public string res;
    }

    /// <summary>Indexed by ship id.</summary>
    public List<WeaponEntry> l_weapons = new List<WeaponEntry>();

    /// <summary>The level assets, in level order.</summary>
    public EnnemyWaveMultiSeq[] levels_res = new EnnemyWaveMultiSeq[0];
    /// <summary>The exported levels, in level order.</summary>
    public LevelRes[] levels_flat_res = new LevelRes[0];
    public string[] levelsname = new string[0];

    /// <summary>Number of enemy sprite types.</summary>
    public int count_ennemys;
    /// <summary>One sprite set per enemy type.</summary>
    public BulletSprite[] res_sprites_ennemy = new BulletSprite[0];

    /// <summary>UI scale used for the shooter rect.</summary>
    public float scale = 1f;
    /// <summary>Board width / height.</summary>
    public float IngameAspectRatio = 0.5625f;
    /// <summary>Bullets.rewidth of the in-game board.</summary>
    public float IngameRewidth = 1f;

    /// <summary>
    /// Reward cards, 3 per difficulty, in the order world, level, difficulty, mission. A shorter
    /// table repeats from its start.
    /// </summary>
    public List<RouletteShop.ItemConfig> levelRewards = new List<RouletteShop.ItemConfig>();

    public RouletteShop.ItemConfig GetLevelRewards(int world, int level, int difficulty, int mission)
    {
        int index = ((world * Data.levelsPerWorld + level) * Data.nbDifficulties + difficulty) * Data.nbMissions + mission;
        return levelRewards[index % levelRewards.Count];
    }
}
