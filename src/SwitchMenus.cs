/*
 * Follows a SliderWithMask on the same GameObject, which Init fetches lazily from Awake or
 * OnChange_SliderValue. OnChange_SliderValue only records each new positionID in lastPositionID.
 * SwitchMenu maps positions 0 to 3 to the daily gift, config, quests and shop menus of MainMenu,
 * and does nothing for other values.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SwitchMenus : MonoBehaviour, IPointerUpHandler
{
    private int lastPositionID;
    private SliderWithMask slider;

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
    }

    private void Awake()
    {
        if (this.slider == null) this.Init();
    }

    private void Init()
    {
        slider = GetComponent<SliderWithMask>();
        lastPositionID = slider.positionID;
    }

    public void OnChange_SliderValue()
    {
        if (this.slider == null) this.Init();

        if (slider.positionID == lastPositionID) return;
        lastPositionID = slider.positionID;
    }

    private void SwitchMenu()
    {
        switch (slider.positionID)
        {
            case 0:
                MainMenu.I.Go_DailyGift();
                break;
            case 1:
                MainMenu.I.Go_Config();
                break;
            case 2:
                MainMenu.I.Go_Quests();
                break;
            case 3:
                MainMenu.I.Go_Shop();
                break;
        }
    }
}
