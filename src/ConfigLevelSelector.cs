using UnityEngine;

/// <summary>
/// The menu scene's counterpart of ConfigIngame for weapon previews; I is null outside that scene.
/// </summary>
public class ConfigLevelSelector : MonoBehaviour {
    static ConfigLevelSelector i_;
    public static ConfigLevelSelector I {
        get {
            if (!i_) i_ = FindObjectOfType<ConfigLevelSelector>();
            return i_;
        }
    }

    public BulletMoverDirection[] playersBulletMover;
    public ConfigIngame.BulletSpawnerConfig[] playersBulletSpawnConfig;
}
