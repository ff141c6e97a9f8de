using UnityEngine;

namespace EvdeMex.App.ReversiD.Assets
{
    /// <summary>
    /// Utility.
    /// </summary>
    public class Utility
    {
        /// <summary>
        /// Returns the platform dependent asset bundle output path.
        /// </summary>
        public const string AssetBundlesOutputPath = "AssetBundles";


        /// <summary>
        /// Returns the platform name used for AssetBundle path.
        /// In a case that platform is NOT iOS or Android, returns null, assuming that it is for Standalone.
        /// </summary>
        public static string GetPlatformName()
        {
            // Uses the platform the app is running on, so it gives null inside the editor or on
            // desktop.
            return GetPlatformForAssetBundles(Application.platform);
        }


        /// <summary>
        /// UnityのRumtimePlatformの型を引き渡しで、プラットフォーム名を返します。
        /// </summary>
        static string GetPlatformForAssetBundles(RuntimePlatform platform)
        {
            switch (platform)
            {
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.IPhonePlayer:
                    return "iOS";
                default:
                    break;
            }

            return null;
        }
    }
}
