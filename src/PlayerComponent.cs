using UnityEngine;

/// <summary>
/// Base of components that live under a Player: player is found up the hierarchy and cached.
/// </summary>
public class PlayerComponent : MonoBehaviour {
    Player player_;

    public Player player {
        get {
            if (!player_) {
                for (Transform t = transform; t && !player_; t = t.parent) {
                    player_ = t.GetComponent<Player>();
                }
            }
            return player_;
        }
    }

    /// <summary>Forgets the cached player, after a reparent or a disable.</summary>
    public void ResetPlayerBuffer() {
        player_ = null;
    }
}
