/*
 * Static asset bundle names and asset paths. Hero bundle names and the hero asset folder switch to
 * their SD variants whenever LoadingState.UseSDVersion is true at the moment they are read.
 */
namespace TormeRix.Config
{
    public class TapGlobalConfig
    {
        public static int NEXT_FREE_GACHA = 240;

        public static string AssetBundles_Prefix = "Assets/Resources_Asset/";
        public static string AssetBundles_BG_Forest = "bg_forest";
        public static string AssetBundles_BG_Sea = "bg_sea";
        public static string AssetBundles_BG_Sky = "bg_sky";
        public static string AssetBundles_BG_Tower = "bg_tower";

        public static string AssetBundles_Common = "common";
        public static string AssetBundles_Common_Enemy = "enemy_common";

        /// <summary>
        /// heroId indexes both arrays, so they must keep the same length and the same hero order.
        /// </summary>
        public static string[] assetBundles_Heroes = new string[] { "hero_beast", "hero_mermaid", "hero_jack", "hero_cat", "hero_alad","hero_santa" };
        public static string[] assetBundlessd_Heroes = new string[] { "hero_beast_sd", "hero_mermaid_sd", "hero_jack_sd", "hero_cat_sd", "hero_alad_sd","hero_santa_sd" };

        /// <summary>
        /// heroId must be 0 to 5; any other value throws IndexOutOfRangeException. The SD flag is
        /// read on each call, not cached.
        /// </summary>
        public static string AssetBundles_Heroes(int heroId)
        {
            if(LoadingState.UseSDVersion)
                return assetBundlessd_Heroes[heroId];
            return assetBundles_Heroes[heroId]; 
        }
        public static string AssetHeroPath
        {
            get {
                return LoadingState.UseSDVersion ? "Assets/Resources_Asset/Hero_SD/" : "Assets/Resources_Asset/Hero/"; 
            }
        }

      
    }

}
