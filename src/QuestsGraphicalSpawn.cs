/*
 * Builds one QuestsItem card for each entry of q.items under parent, stacking the cards as equal
 * horizontal bands from the top. Each LateUpdate it sets parent's height delta to its own parent's
 * height times n/5.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestsGraphicalSpawn : MonoBehaviour
{
	public QuestsItem prefab;
	public RectTransform parent;
	public Quests q;
	public UI ui;
	// Use this for initialization
	void Start ()
    {
        q.Awake();
		int n=q.items.Count;
		float N=n;

		for(int i=0;i<n;i++)
		{
			QuestsItem card=Instantiate(prefab);
            card.rt.SetParent(parent);
            card.rt.offsetMax=card.rt.offsetMin=Vector2.zero;
			// N is a float, so (i+1)/N is not integer division; with N=4, card 0 spans anchor y
			// 0.75 to 1 and card 3 spans 0 to 0.25.
			card.rt.anchorMin = new Vector2(0,1f-(i+1)/N);
			card.rt.anchorMax = new Vector2(1,1f-(i+0)/N);
            card.rt.localScale=Vector3.one;
            card.gameObject.layer=parent.gameObject.layer;
            card.item = q.items[i];
            card.indice=i;
            card.ui=ui;
            // QuestsItem.OnEnable reads item and ui, so both are assigned before the component is
            // enabled.
            card.enabled=true;
		}
	}
	void LateUpdate () {
        int n=q.items.Count;
		// Example: 10 items under a parent's parent 800 high give sizeDelta (0, 1600).
		parent.sizeDelta=new Vector2(0,(parent.parent as RectTransform).rect.size.y*n/5f);
	}
}
