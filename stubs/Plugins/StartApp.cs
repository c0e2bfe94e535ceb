// Stand-in for the banner/interstitial ad plug-in (StartApp): no ad is ever loaded or shown.
namespace StartApp
{
    public static class StartAppWrapper
    {
        public static void init()
        {
        }

        public static void loadAd()
        {
        }

        public static void showAd()
        {
        }

        /// <summary>False: no ad took the back press.</summary>
        public static bool onBackPressed(string gameObjectName)
        {
            return false;
        }
    }
}
