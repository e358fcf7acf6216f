/*
 * Switches a quest screen between daily quests (slider position 0) and the other quests. It
 * toggles the daily-only elements and both content roots, points the ScrollRect at the visible
 * root and resets the scrollbar. lastPos skips repeat calls for the same position, including when
 * OnEnable runs again.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwitchQuests : MonoBehaviour
{
    public SliderWithMask swm;
    public RectTransform dailyQuests_content, quests_content;
    public ScrollRect scrollRect;
    public Scrollbar scrollBar;

    public GameObject[] dailyElems;

    int lastPos = -1;
    private void OnEnable()
    {
        this.Switch();
    }
    public void Switch()
    {
        if (lastPos == swm.positionID)
            return;

        scrollBar.value = 1;

        bool daily = swm.positionID == 0;

        for (int i = 0; i < dailyElems.Length; i ++)
        {
            dailyElems[i].SetActive(daily);
        }

        this.quests_content.gameObject.SetActive(!daily);
        this.dailyQuests_content.gameObject.SetActive(daily);

        this.scrollRect.content = daily ? dailyQuests_content : quests_content;
        // The scroll view's top edge sits 135 units down for daily quests and 80 otherwise.
        this.scrollRect.GetComponent<RectTransform>().offsetMax = new Vector2(0, daily ? -135 : -80);

        lastPos = swm.positionID;
    }
}
