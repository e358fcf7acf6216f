/*
 * Converts an ad's size into canvas units. The size is picked in density-independent units:
 * 300×250 for square ads, otherwise 320×50, or 1024×90 on tablets. It is turned into pixels with
 * the plugin's dpi over 160, margins are added, and the total is divided by a scale factor
 * recomputed from the canvas's CanvasScaler.
 */
using UnityEngine;
using UnityEngine.UI;
using PluginProps;
using AndroidPlugin;

public class PubInfo : MonoBehaviour {

	static public Vector2 GetPubSize(PluginProps.AdsSprite adsSprite ){

		AdUserType pluType =  PluginScript.Instance.listAds[adsSprite.indexPubPluginScript].type;

		bool isSquare = pluType == AdUserType.SQUARE;

		float newWidth = isSquare ? 300 : (Utils.isTablet ? 1024 : 320);
		float newHeight = isSquare ? 250 : (Utils.isTablet ? 90 : 50);

		if (isSquare && AndroidPlugin.Adskit.UseHeader)
			newHeight += 20;


		CanvasScaler scaler = adsSprite.canvas.GetComponent<CanvasScaler>();
		// Ratios of the actual screen to the reference resolution, combined per match mode below;
		// e.g. a 2160-pixel-high screen over a 1080 reference gives 2.
		float heightApparitio = Screen.height / scaler.referenceResolution.y;
		float widthApparitio = Screen.width / scaler.referenceResolution.x;

		float scaleFactorApparition = 0;
		switch (scaler.screenMatchMode) {
		case CanvasScaler.ScreenMatchMode.Expand:
			scaleFactorApparition = Mathf.Min(heightApparitio, widthApparitio );
			break;
		case CanvasScaler.ScreenMatchMode.Shrink:
			scaleFactorApparition = Mathf.Max(heightApparitio , widthApparitio ); 
			break;
		case CanvasScaler.ScreenMatchMode.MatchWidthOrHeight:
			scaleFactorApparition = scaler.matchWidthOrHeight * heightApparitio + widthApparitio * (1f - scaler.matchWidthOrHeight);
			break;
		}

		float dpi = PluginScript.Instance.dpi();
		// Example: a phone banner at 320 dpi becomes 640×100 pixels; with a scale factor of 2 it
		// returns to 320×50 canvas units before margins.
		float width = newWidth * dpi / 160.0f;
		float height = newHeight * dpi / 160.0f;

		//This part is for the margin
		switch (adsSprite.position) {
		case AdUserPos.TOPLEFT:
		case AdUserPos.TOPRIGHT:
		case AdUserPos.BOTTOMLEFT:
		case AdUserPos.BOTTOMRIGHT:
		case AdUserPos.TOP:
		case AdUserPos.BOTTOM:
			// An ad on one edge gets one margin on that axis; a centered ad gets a margin on both
			// sides. The margin is in canvas units, so it is scaled to pixels like the size.
			height += adsSprite.margin * scaleFactorApparition;
			break;
		case AdUserPos.LEFT:
		case AdUserPos.RIGHT:
		case AdUserPos.CENTER:
			height += adsSprite.margin * 2 * scaleFactorApparition;
			break;
		}

		switch (adsSprite.position) {
		case AdUserPos.TOPLEFT:
		case AdUserPos.TOPRIGHT:
		case AdUserPos.BOTTOMLEFT:
		case AdUserPos.BOTTOMRIGHT:
		case AdUserPos.LEFT:
		case AdUserPos.RIGHT:
			width += adsSprite.margin * scaleFactorApparition;
			break;
		case AdUserPos.TOP:
		case AdUserPos.BOTTOM:
		case AdUserPos.CENTER:
			width += adsSprite.margin * 2 * scaleFactorApparition;
			break;
		}
		//End of margin


		if (scaleFactorApparition == 0)
			return Vector2.zero;

		float w = width / scaleFactorApparition;
		// Background ads span the full screen width in canvas units, with margins ignored.
		if (adsSprite.useForBG)
		  w = Screen.width / scaleFactorApparition;
		
		return new Vector2( w , height / scaleFactorApparition);

	}
	
}
