/*
 * Each frame, pulls objects toward this transform at speed units per second without overshooting.
 * When unselected is set, it moves every non-current player; otherwise it moves the active passif
 * or the current player, as passif chooses.
 */
using UnityEngine;

public class MoveHere : MonoBehaviour {

    public bool passif;
    public bool unselected;

    public float speed = 5.0f;

	// Update is called once per frame
	void Update () {
        if (unselected)
        {
            foreach (Player p in Menu.Instance.players)
            {
                if (p == Player.Current)
                    continue;
                p.transform.position = Vector3.MoveTowards(p.transform.position, transform.position, Time.deltaTime * speed);                
            }
        }
        else
        {
            Transform t = (passif) ? Menu.Instance.passifs[Menu.Instance.currentPassif].transform : Player.Current.transform;
            t.position = Vector3.MoveTowards(t.position, transform.position, Time.deltaTime * speed);
        }	
	}
}
