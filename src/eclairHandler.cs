/*
 * Follows its own enable state to switch an Eclair effect on and off, pointing its origin at the
 * nearest Player up the hierarchy; in either demo mode it only pins its RectTransform to fixed
 * anchors.
 */
using UnityEngine;

public class eclairHandler : MonoBehaviour
{
    public Eclair eclair;
    private Player player_;
    public RectTransform me;

    public bool demo, staticDemo;


    private Player player
    {
        get
        {
            if (!player_)
            {
                // Walks up from the parent until a Player is found, then caches it; stays null if
                // none.
                Transform t = transform.parent;
                do
                {
                    player_ = t.GetComponent<Player>();
                    t = t.parent;
                } while (t && !player_);
            }
            return player_;
        }
    }

    void OnEnable()
    {
        if (demo || staticDemo)
        {
            // Spans x 0.4–0.6 and y from a third up to the top, with zero offsets so it fills
            // exactly that region.
            me.anchorMin = new Vector2(0.4f, 1.0f / 3.0f);
            me.anchorMax = new Vector2(0.6f, 1.0f);
            me.offsetMax = me.offsetMin = Vector2.zero;
            return;
        }
        eclair.origin = player.gameObject;
        eclair.gameObject.SetActive(true);
    }
    void OnDisable()
    {
        if (demo || staticDemo)
            return;
        eclair.origin = player.gameObject;
        eclair.gameObject.SetActive(false);
    }
}
