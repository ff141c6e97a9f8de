using System.Collections.Generic;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Assets
{
    public static class LinkageSWF
    {
        /// <summary>
        /// Builds the pair at call time, in the same folder-then-file form as the constants below.
        /// For example, skillId "S01" gives {"skillname","S01"}, which maps to "swf/skillname/s01"
        /// before remapping.
        /// </summary>
        public static  string[] GetSkillNamePathAndSwfName(string skillId)
        {
            return new string[] { "skillname", skillId };
        }


        /// <summary>
        /// Same shape as the skill pair, but for a pack name under the "pack" folder.
        /// </summary>
        public static  string[] GetPackDetailPathAndSwfName(string packName)
        {
            return new string[] { "pack", packName };
        }


        /// <summary>
        /// Index 0 is the folder and index 1 is the file, so the array needs at least two elements.
        /// Lower-casing happens before the variant remap, so callers may use mixed case. For
        /// example, BATTLE_PVP_START {"battle","PvPStart"} becomes "swf/battle/pvpstart", and
        /// RemapVariantName's result is what is returned.
        /// </summary>
        static internal string GetSwfBundleName(string[] pathAndSwfName)
        {
            // eg. "swf/embed/load_swf"
            var bundleName = "swf/" + pathAndSwfName[0] + "/" + pathAndSwfName[1];
            bundleName = AssetBundleManager.RemapVariantName(bundleName.ToLowerInvariant());
            return bundleName;
        }


        /// <summary>
        /// This key is the remapped bundle name with ".swf" appended. Within this class it is used
        /// only to tell MovieClipPlayer which parsed swf to unload.
        /// </summary>
        static string GetSwfFileName(string[] pathAndSwfName)
        {
            return GetSwfBundleName(pathAndSwfName) + ".swf";
        }


        /// <summary>
        /// Each readonly field below is a {folder, file} pair meant for the methods in this class.
        /// The folder part groups the bundles under swf/common, swf/embed, swf/main or swf/battle.
        /// </summary>
        static public readonly string[] COMMON_SKILL_ICON = new string[] { "common", "skillIcon_1_12_0" };
        static public readonly string[] COMMON_NUMBER = new string[] { "common", "numbers_1_13_0" };
        static public readonly string[] COMMON_SKILL = new string[] { "common", "skill" };
        static public readonly string[] COMMON_ICON = new string[] { "common", "icon" };
        static public readonly string[] COMMON_PARTICLES = new string[] { "common", "particles" };
        static public readonly string[] COMMON_LILIA_NAV = new string[] { "common", "lilia_nav_1_10_0" };
        static public readonly string[] COMMON_SELECT_MENU = new string[] { "common", "select_menu" };
        static public readonly string[] COMMON_CLASSMATCH_PLATE = new string[] { "common", "classmatch_plate" };
        static public readonly string[] COMMON_CLASSMATCH_TEXT = new string[] { "common", "classmatch_text" };
        static public readonly string[] COMMON_STAMP_UI = new string[] { "common", "stampUI" };
        static public readonly string[] EMBED_ASSETS = new string[] { "embed", "assets" };
        static public readonly string[] EMBED_LOGIN_UI = new string[] { "embed", "login_ui" };
        static public readonly string[] EMBED_ALERT = new string[] { "embed", "alert" };
        static public readonly string[] EMBED_AUDIO_NOTICE = new string[] { "embed", "audioNotice" };
        static public readonly string[] EMBED_DOWNLOAD_HINT = new string[] { "embed", "downloadAndHint" };
        static public readonly string[] TRIBE_TEST = new string[] { "main", "tribe_test" };
        static public readonly string[] INTRO = new string[] { "main", "intro" };
        static public readonly string[] INTRO_BG = new string[] { "main", "intro_bg" };
        static public readonly string[] INTRO_TEXT = new string[] { "main", "intro_txt" };
        static public readonly string[] MAIN_NUMBERS = new string[] { "main", "main_numbers_2_3_0" };
        static public readonly string[] MAIN_PIECE = new string[] { "main", "main_piece" };
        static public readonly string[] FIRST_PLAY = new string[] { "main", "firstplay" };
        static public readonly string[] TUTORIAL = new string[] { "main", "tutorial" };
        static public readonly string[] CHARACTER = new string[] { "main", "character_display" };
        static public readonly string[] LOGIN_BONUS = new string[] { "main", "login_bonus_b" };
        static public readonly string[] CARD_BOX_TOP = new string[] { "main", "card_box_top" };
        static public readonly string[] DECK = new string[] { "main", "deck_1_13_0" };
        static public readonly string[] PVP_READY = new string[] { "main", "pvpready_b" };
        static public readonly string[] CARD_POWERUP = new string[] { "main", "card_powerup_1_18_0" };
        static public readonly string[] CARD_EVOLVE = new string[] { "main", "card_evolve_1_18_0" };
        static public readonly string[] CARD_TRIBE_CELL = new string[] { "main", "card_tribe_cell_1_18_0" };
        static public readonly string[] EVO_ITEM_BOX = new string[] { "main", "evo_item_box" };
        static public readonly string[] CARD_DETAIL = new string[] { "main", "card_detail_2_3_0" };
        static public readonly string[] CARD_DETAIL_BG = new string[] { "main", "card_detail_bg_b" };
        static public readonly string[] FRIEND = new string[] { "main", "friend_1_17_0" };
        static public readonly string[] BATTLE_COMMON = new string[] { "main", "battle_common" };
        static public readonly string[] COLOSSEUM = new string[] { "main", "colosseum" };
        static public readonly string[] PVP_BATTLE = new string[] { "main", "pvpbattle_1_15_0" };
        static public readonly string[] TAB_BAR = new string[] { "main", "tab_navigation_bar_1_16_0" };
        static public readonly string[] MENU = new string[] { "main", "menu" };
        static public readonly string[] MAIN_ASSETS = new string[] { "main", "main_assets_b" };
        static public readonly string[] CUP = new string[] { "main", "cup" };
        static public readonly string[] BWMATCH = new string[] { "main", "bwmatch" };
        static public readonly string[] TOWER = new string[] { "main", "tower" };
        static public readonly string[] PURCHASE = new string[] { "main", "purchase_b" };
        static public readonly string[] GACHA = new string[] { "main", "gacha_b" };
        static public readonly string[] GACHA_BINGO = new string[] { "main", "gacha_bingo" };
        static public readonly string[] OTHELLOTO = new string[] { "main", "othelloto" };
        static public readonly string[] SHOP = new string[] { "main", "shop_1_16_0" };
        static public readonly string[] CARD_BOX = new string[] { "main", "card_box_1_13_0" };
        static public readonly string[] MISSION = new string[] { "main", "mission_b" };
        static public readonly string[] GIFTBOX = new string[] { "main", "giftbox" };
        static public readonly string[] STOCKDECK = new string[] { "main", "stockdeck" };
        static public readonly string[] CLASSMATCH = new string[] { "main", "classmatch_1_18_0" };
        static public readonly string[] CLASSMATCH_INFO_PLATE = new string[] { "main", "classmatch_info_plate_1_18_0" };
        static public readonly string[] CLASSMATCH_RANKING = new string[] { "main", "classmatch_ranking" };
        static public readonly string[] HELPER = new string[] { "main", "helper" };
        static public readonly string[] VS_TOP = new string[] { "main", "vs_top" };
        static public readonly string[] STAMP_BOX = new string[] { "main", "stamp_box" };
        static public readonly string[] FAVORITE_SELECTION = new string[] { "main", "favorite_selection" };
        static public readonly string[] EVENT_NOTIFICATION = new string[] { "main", "event_notification" };
        static public readonly string[] CUSTOM_BATTLE_TOP = new string[] { "main", "custom_battle_top" };
        static public readonly string[] CUSTOM_BATTLE_DETAIL = new string[] { "main", "custom_battle_detail" };
        /// <summary>
        /// All battle-screen pairs share the "battle" folder, so they resolve to "swf/battle/..."
        /// bundle names. For example, BATTLE_CHAT_UI gives "swf/battle/chatui".
        /// </summary>
        static public readonly string[] BATTLE_PLAYER_UI = new string[] { "battle", "playerUI" };
        static public readonly string[] BATTLE_ENEMY_UI = new string[] { "battle", "enemyUI_b" };
        static public readonly string[] BATTLE_HP_BAR = new string[] { "battle", "hpBar_1_13_0" };
        static public readonly string[] BATTLE_PROGRESS = new string[] { "battle", "progress" };
        static public readonly string[] BATTLE_UI = new string[] { "battle", "battleUI" };
        static public readonly string[] BATTLE_UI_COMMON = new string[] { "battle", "battleUI_common" };
        static public readonly string[] BATTLE_EFFECT = new string[] { "battle", "battle_effect_1_15_0" };
        static public readonly string[] BATTLE_RESULT = new string[] { "battle", "battleResult" };
        static public readonly string[] BATTLE_FIRSTPLAY = new string[] { "battle", "firstPlay" };
        static public readonly string[] BATTLE_FIRSTPLAY_MOV = new string[] { "battle", "firstPlay_mov" };
        static public readonly string[] BATTLE_PVP = new string[] { "battle", "pvp" };
        static public readonly string[] BATTLE_PVP_START = new string[] { "battle", "PvPStart" };
        static public readonly string[] BATTLE_START = new string[] { "battle", "battleStart" };
        static public readonly string[] BATTLE_CLEAR = new string[] { "battle", "battleClear" };
        static public readonly string[] BATTLE_CHAT = new string[] { "battle", "chat" };
        static public readonly string[] BATTLE_CHAT_UI = new string[] { "battle", "chatUI" };




        /// <summary>
        /// swfをAssetBudle化したファイルをロードする
        /// </summary>
        static public AssetBundleSearchAssetOperation LoadSwf(string[] pathAndSwfName)
        {
            // Starts an asynchronous search for one remapped bundle name, passing null as the
            // second argument. Callers wait on the returned operation before creating clips with
            // CreateMovieClip.
            return AssetBundleManager.SearchAssetAsync(GetSwfBundleName(pathAndSwfName), null);
        }


        /// <summary>
        /// Batch form of LoadSwf that builds a single operation over every named bundle. Null pairs
        /// are skipped, so optional entries can be passed as null. An empty or all-null argument
        /// list still yields an operation, built over an empty name list.
        /// </summary>
        static public AssetBundleSearchAssetsOperation LoadSwfs(params string[][] pathAndSwfNames)
        {
            List<string>  bundleNames = new List<string>();
            foreach (string[] pathAndSwfName in pathAndSwfNames)
            {
                if (pathAndSwfName == null)
                {
                    continue;
                }

                bundleNames.Add(GetSwfBundleName(pathAndSwfName));
            }

            AssetBundleSearchAssetsOperation operation = new AssetBundleSearchAssetsOperation(bundleNames);
            return operation;
        }


        /// <summary>
        /// Returns null unless IsLoadedSwf confirms the bundle has finished loading. The player
        /// opens the clip by the file part alone under a "Resources/" prefix, not by the bundle
        /// name. For example, MENU with linkage "X" opens "Resources/menu.swf" and looks up "X" in
        /// it.
        /// </summary>
        static public pumpkin.display.MovieClip CreateMovieClip(string[] pathAndSwfName, string linkageName)
        {
            pumpkin.display.MovieClip movieClip = null;

            if (IsLoadedSwf(pathAndSwfName))
            {
                movieClip = new pumpkin.display.MovieClip("Resources/" + pathAndSwfName[1] + ".swf", linkageName);
            }

            return movieClip;
        }


        /// <summary>
        /// Uses the same readiness check as CreateMovieClip, but the Scale9 constructor takes one
        /// string with the linkage name after a colon, for example "Resources/menu.swf:X". The
        /// result is returned as the base MovieClip type, and it is null when the bundle is not
        /// loaded.
        /// </summary>
        static public pumpkin.display.MovieClip CreateScale9MovieClip(string[] pathAndSwfName, string linkageName)
        {
            Scale9MovieClip movieClip = null;

            if (IsLoadedSwf(pathAndSwfName))
            {
                movieClip = new Scale9MovieClip("Resources/" + pathAndSwfName[1] + ".swf:" + linkageName);
            }

            return movieClip;
        }


        /// <summary>
        /// 指定名のswfのロードとテクスチャ解析を解く
        /// </summary>
        static public void UnloadSwf(string[] pathAndSwfName, bool forced = false)
        {
            // The player's parsed swf is released first, using the ".swf" key, and then the
            // bundle. The forced flag is passed straight through to
            // AssetBundleManager.UnloadAssetBundle.
            pumpkin.swf.MovieClipPlayer.unloadSwf(GetSwfFileName(pathAndSwfName));
            AssetBundleManager.UnloadAssetBundle(GetSwfBundleName(pathAndSwfName), forced);
        }


        /// <summary>
        /// Unloads each non-null pair with forced left false. Null entries are ignored, in the same
        /// way as in LoadSwfs.
        /// </summary>
        static public void UnloadSwfs(params string[][] pathAndNames)
        {
            foreach (string[] pathAndSwfName in pathAndNames)
            {
                if (pathAndSwfName == null)
                {
                    continue;
                }

                UnloadSwf(pathAndSwfName);
            }
        }


        /// <summary>
        /// Identical to UnloadSwfs except that every bundle is unloaded with forced set to true.
        /// </summary>
        static public void ForceUnloadSwfs(params string[][] pathAndNames)
        {
            foreach (string[] pathAndSwfName in pathAndNames)
            {
                if (pathAndSwfName == null)
                {
                    continue;
                }

                UnloadSwf(pathAndSwfName, true);
            }
        }


        static public bool IsLoadedSwf(string[] pathAndSwfName)
        {
            string bundleName;
            // Only the bundle object matters here; the name returned through the out parameter is
            // discarded.
            var bundle = AssetBundleManager.GetLoadFinishedAssetBundle(GetSwfBundleName(pathAndSwfName), out bundleName);
            // A null bundle means AssetBundleManager has no finished bundle under this remapped
            // name, and the clip factories then return null.
            if (bundle == null)
            {
                return false;
            }

            return true;
        }
    }
}
