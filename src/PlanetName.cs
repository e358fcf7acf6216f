/*
 * Shows pan_planetName only while this object's y position lies between two bounds derived from
 * minPosY and maxPosY as fractions of the UI height. Init sets the label and the bounds, and
 * CheckPos toggles the panel; Start and OnEnable both run them in that order.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlanetName : MonoBehaviour
{

	public RectTransform canvas;
	[Range(0,1)]
	public float maxPosY;
	[Range(0,1)]
	public float minPosY;

	float _maxPosY;
	float _minPosY;
	public GameObject pan_planetName;
	public int id;
	public Text txt_planetName;

	public bool isLocal = true;

	void Start(){
		Init ();
		CheckPos ();
	}

	void Init(){
		txt_planetName.text = Data.I.Lib.GetPlanetName (id);

		// Local bounds are centred on zero, e.g. height 1000 and minPosY 0.2 give 200 - 500 =
		// -300; the world variant gives the same offset scaled by the canvas's y scale.
		if (isLocal) {
			_minPosY = minPosY * MainMenu.I.ui.height - (MainMenu.I.ui.height / 2f);
			_maxPosY = maxPosY * MainMenu.I.ui.height - (MainMenu.I.ui.height / 2f);	
		} else {
			_minPosY = -(0.5f - minPosY) * MainMenu.I.ui.height * canvas.localScale.y;
			_maxPosY = (maxPosY - 0.5f) * MainMenu.I.ui.height * canvas.localScale.y;
		}
	}

	void OnEnable(){
		Init ();
		CheckPos ();
	}

	public void CheckPos(){

		// Both bounds at zero, as before Init or with both ratios at 0.5, leaves the panel
		// untouched.
		if (_minPosY == 0 && _maxPosY == 0)
			return;

		if (isLocal) {
			if (pan_planetName.activeSelf) {
				// Strict comparisons mean a position exactly on a bound keeps the panel's current
				// state.
				if (transform.localPosition.y > _maxPosY || transform.localPosition.y < _minPosY)
					pan_planetName.SetActive (false);
			} else {
				if (transform.localPosition.y < _maxPosY && transform.localPosition.y > _minPosY)
					pan_planetName.SetActive (true);
			}
		} else {

			if (pan_planetName.activeSelf) {
				if (transform.position.y > _maxPosY || transform.position.y < _minPosY)
					pan_planetName.SetActive (false);
			} else {
				if (transform.position.y < _maxPosY && transform.position.y > _minPosY)
					pan_planetName.SetActive (true);
			}
		}
	}
}
