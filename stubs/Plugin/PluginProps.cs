// Stands in for the native plugin's ad and store declarations: the AdsSprite slot component and its enums.
using UnityEngine;

namespace PluginProps
{
    public enum InAppType { InAppFailed, InAppBuyed, InAppRestored, InAppRefound }

    public enum AdUserType { BANNER, SQUARE }

    public enum AdUserPos { TOPLEFT, TOPRIGHT, BOTTOMLEFT, BOTTOMRIGHT, TOP, BOTTOM, LEFT, RIGHT, CENTER }

    /// <summary>Describes where one ad slot of PluginScript sits on a canvas.</summary>
    public class AdsSprite : MonoBehaviour
    {
        /// <summary>Index in PluginScript.listAds.</summary>
        public int indexPubPluginScript;
        /// <summary>The canvas the ad covers; it holds the CanvasScaler.</summary>
        public Canvas canvas;
        public AdUserPos position;
        public float margin;
        /// <summary>The ad area spans the whole screen width.</summary>
        public bool useForBG;
    }
}
