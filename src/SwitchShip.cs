/*
 * Swaps which of MainMenu's weapon cards is shown in the selection slot. The current card goes
 * back under its origin parent at its stored local position. The card at weapons[newShip] is then
 * moved under targetCardPos and the grid is refreshed. Index 3 is allowed only if some active
 * weapon has a tier of 0 or more, and index 4 only if some passive one does.
 */
using UnityEngine;

public class SwitchShip : MonoBehaviour
{
	//---------------------------------------------------------------------
	public SliderWithMask swm;

	//---------------------------------------------------------------------
	int lastPos = -1;
	int newPos = -1;

	//---------------------------------------------------------------------
	public void OnSwitch()
	{
		newPos = swm.GetPositionID();

		Switch(newPos);
	}

	//---------------------------------------------------------------------
	public void Switch(int newShip)
	{
		// Without a selected card nothing moves, and lastPos stays unchanged.
		if (MainMenu.I.currentCardSelected == null)
			return;
		else if (newShip == 3) // actif
		{
			bool hasAtLeastOneActif = false;
			for (int i = 0; i < Data.nbActifs; i ++)
			{
				if (Data.I.pref_tiersActif[i] >= 0)
				{
					hasAtLeastOneActif = true;
					break;
				}
			}
			if (!hasAtLeastOneActif)
				return;
		}
		else if (newShip == 4) // passif
		{
			bool hasAtLeastOnePassif = false;
			for (int i = 0; i < Data.nbPassifs; i ++)
			{
				if (Data.I.pref_tiersPassif[i] >= 0)
				{
					hasAtLeastOnePassif = true;
					break;
				}
			}
			if (!hasAtLeastOnePassif)
				return;
		}

		MainMenu.I.currentCardSelected.SetParent (MainMenu.I.originCardPos);
		// The return position is looked up by the card's index in weapons, so originCardLocalPos
		// must line up with that list.
		MainMenu.I.currentCardSelected.localPosition = MainMenu.I.originCardLocalPos[MainMenu.I.weapons.IndexOf(MainMenu.I.currentCardSelected)];
		MainMenu.I.currentCardSelected.localScale = Vector3.one;
		RectTransform rt = MainMenu.I.currentCardSelected.GetComponent<RectTransform>();
		// Vertical offsets are zeroed and horizontal ones kept, both on the way out and on the way
		// in.
		rt.offsetMin = new Vector2 (rt.offsetMin.x, 0);
		rt.offsetMax = new Vector2 (rt.offsetMax.x, 0);

		MainMenu.I.currentCardSelected = MainMenu.I.weapons[newShip];
		// Remembering the new card's origin lets the next switch send it back to the right parent.
		MainMenu.I.originCardPos = MainMenu.I.weaponsOrigins[newShip];
		MainMenu.I.currentCardSelected.SetParent (MainMenu.I.targetCardPos);
		MainMenu.I.currentCardSelected.localPosition = Vector3.zero;
		MainMenu.I.currentCardSelected.localScale = Vector3.one;
		rt = MainMenu.I.currentCardSelected.GetComponent<RectTransform>();
		rt.offsetMin = new Vector2 (rt.offsetMin.x, 0);
		rt.offsetMax = new Vector2 (rt.offsetMax.x, 0);

		// Passes false only when both the previous and the new index are among 0, 1 and 2. Since
		// lastPos starts at -1, the first switch passes true.
		MainMenu.I.Update_GridSelectorGrid(!((lastPos == 0 || lastPos == 1 || lastPos == 2) && (newShip == 0 || newShip == 1 || newShip == 2)));

		lastPos = newShip;

	}
}
