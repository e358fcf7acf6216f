// Stands in for the native Android plugin's static switches (store flavour, ad header).
namespace AndroidPlugin
{
    public static class Core
    {
        /// <summary>True on the alternative-store build, which has no in-app purchases; this is not it.</summary>
        public static bool IsAmazon()
        {
            return false;
        }
    }

    public static class Adskit
    {
        /// <summary>Square ads are shown with a header (20 dp more height).</summary>
        public static bool UseHeader;
    }
}
