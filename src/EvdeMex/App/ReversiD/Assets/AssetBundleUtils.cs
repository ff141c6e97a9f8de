/*
 * Turns ids into bundle names under fixed folders and hands loads and unloads on to
 * AssetBundleManager and MaterialManager, which do the actual work. Only the id parts of bundle
 * names are lowercased; asset names are passed in the case given. IsMatchingName splits a bundle
 * name into folders and an optional variant suffix, and the two name queries use it to filter the
 * manifest's bundle list. The one piece of shared state is the set of battle particle bundles
 * loaded to stay. LoadBattleParticle adds to it and UnloadBattleParticle empties it, so particles
 * kept for a battle must be released through the latter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Cache;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Assets
{
    /// <summary>
    /// The game's bundles by what they hold, named by folder: "chara/&lt;type&gt;/&lt;assetId&gt;",
    /// "battleparticle/&lt;name&gt;", "skill/l" and "skill/s", "battletop", "battlegameboard",
    /// "specialcell", "stage/&lt;id&gt;", "evitem/l" and "evitem/s", "eventcoin/&lt;type&gt;",
    /// "eventbanner", "packbanner", "tips", "ugui/&lt;name&gt;" and "audio/&lt;bank&gt;". A bundle
    /// name may end in ".&lt;variant&gt;" (AssetBundleManager.ActiveVariants).
    /// </summary>
    public static class AssetBundleUtils
    {
        /// <summary>
        /// Prefix of every battle particle bundle; the mapper bundle also uses it but is never
        /// recorded in the kept set.
        /// </summary>
        private const string BATTLE_PARTICLE = "battleparticle/";

        /// <summary>
        /// Battle particle bundles kept loaded until UnloadBattleParticle.
        /// </summary>
        private static readonly HashSet<string> mBattleParticleBundles = new HashSet<string>();

        //--------------------------------------------------
        // names
        //--------------------------------------------------

        /// <summary>
        /// True when the bundle's folders start with the required ones ("swf/battle/x" matches
        /// {"swf", "battle"}) and, with a variant given, its variant is that one.
        /// </summary>
        public static bool IsMatchingName(string assetBundleName, out string error, string variant, string[] directoryRequirements)
        {
            // Only the empty-name case sets error; every other false leaves it null, so a non-null
            // error tells a bad name apart from a mismatch.
            error = null;
            if (string.IsNullOrEmpty(assetBundleName))
            {
                error = "Empty AssetBundleName";
                return false;
            }
            // The variant is whatever follows the last dot: "swf/battle/x.hd" gives name
            // "swf/battle/x" and variant "hd".
            var dot = assetBundleName.LastIndexOf('.');
            var name = (dot == -1) ? assetBundleName : assetBundleName.Substring(0, dot);
            // With variant "hd" that example passes and with "sd" it fails; a name with no dot
            // passes whatever variant is asked for, and a null variant skips the check.
            if (variant != null && dot != -1 && assetBundleName.Substring(dot + 1) != variant)
            {
                return false;
            }
            var directories = name.Split('/');
            // No requirements accepts every non-empty name of the right variant.
            if (directoryRequirements == null)
            {
                return true;
            }
            // Extra folders past the required ones are allowed: {"swf", "battle"} matches
            // "swf/battle/x" (three folders), but {"swf", "battle", "x", "y"} is longer than the
            // name and fails.
            if (directories.Length < directoryRequirements.Length)
            {
                return false;
            }
            // Folders are compared in order and case-sensitively, so a requirement's case must
            // match the manifest's names.
            for (int i = 0; i < directoryRequirements.Length; i++)
            {
                if (directories[i] != directoryRequirements[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The manifests' bundles that match one of the requirements; a bundle of another variant
        /// than the given one is left out unless allVariants.
        /// </summary>
        public static string[] GetFilteredAssetBundleNames(bool allVariants, string variant, string[][] directoryRequirements)
        {
            string error;
            // A name is kept if any one requirement array matches, and appears once even if
            // several do; allVariants passes a null variant, so every variant of a bundle is kept.
            return AssetBundleManager.GetAllAssetBundleNames()
                .Where(name => directoryRequirements.Any(requirements => IsMatchingName(name, out error, allVariants ? null : variant, requirements)))
                .ToArray();
        }

        /// <summary>
        /// The audio banks' bundles ("audio/&lt;bank&gt;").
        /// </summary>
        public static IEnumerable<string> GetAudioBankAssetNames()
        {
            string error;
            // A null variant, so each bank is listed once per variant in the manifest; ToList
            // takes the list at call time rather than on each enumeration.
            return AssetBundleManager.GetAllAssetBundleNames().Where(name => IsMatchingName(name, out error, null, new string[] { "audio" })).ToList();
        }

        /// <summary>
        /// Shaders of bundles built for a device draw wrong in the editor; there they are found
        /// again by name. Elsewhere nothing is done.
        /// </summary>
        public static void ResetShaderInEditor(GameObject go, bool includeInactive)
        {
            // Outside the editor, or with no object, nothing changes.
            if (!Application.isEditor || go == null)
            {
                return;
            }
            // includeInactive decides whether renderers under disabled children are fixed too.
            foreach (var renderer in go.GetComponentsInChildren<Renderer>(includeInactive))
            {
                foreach (var material in renderer.sharedMaterials)
                {
                    if (material != null)
                    {
                        // sharedMaterials edits the material assets themselves, so every renderer
                        // using one of them gets the looked-up shader, not only this object's.
                        material.shader = Shader.Find(material.shader.name);
                    }
                }
            }
        }

        //--------------------------------------------------
        // characters
        //--------------------------------------------------

        private static string CharaBundleName(string assetId, string type)
        {
            // Example: assetId "Abc01" with type "ActorButton" gives "chara/actorbutton/abc01";
            // the same id and type must be given to unload what was loaded.
            return "chara/" + type.ToLowerInvariant() + "/" + assetId.ToLowerInvariant();
        }

        public static AssetBundleSearchAssetsOperation PreloadCharas(IEnumerable<string> assetIds, string type, bool autoUnload)
        {
            // The names are built at once by ToList, so later changes to assetIds don't reach the
            // operation.
            return new AssetBundleSearchAssetsOperation(assetIds.Select(assetId => CharaBundleName(assetId, type)).ToList(), autoUnload, false);
        }

        public static AssetBundleLoadAssetOperation LoadChara(string assetId, string type)
        {
            // The bundle name is lowercased, but the asset inside is looked up by assetId as
            // given, as a Texture2D.
            return AssetBundleManager.LoadAssetAsync(CharaBundleName(assetId, type), assetId, typeof(Texture2D), LoadAssetType.Asset, false, false);
        }

        public static void UnloadCharas(IEnumerable<string> assetIds, string type, bool forced)
        {
            foreach (var assetId in assetIds)
            {
                AssetBundleManager.UnloadAssetBundle(CharaBundleName(assetId, type), forced);
            }
        }

        public static bool IsCharaCached(string assetId, string type)
        {
            string version;
            // The cache is checked under the variant-remapped name; the found version is
            // discarded.
            return AssetBundleManager.IsVersionCached(AssetBundleManager.RemapVariantName(CharaBundleName(assetId, type)), out version);
        }

        public static LoadMaterialOperation LoadCharaMaterial(string assetId, string type)
        {
            return MaterialManager.LoadMaterialAsync(CharaBundleName(assetId, type), assetId);
        }

        public static void UnloadCharaMaterial(string assetId, string type)
        {
            // Goes through MaterialManager with the same bundle and asset pair that
            // LoadCharaMaterial used.
            MaterialManager.UnloadMaterial(CharaBundleName(assetId, type), assetId);
        }

        public static LoadMaterialOperation LoadCharaActorButtonMaterial(string assetId)
        {
            // Always the "chara/actorbutton/<id>" bundle.
            return LoadCharaMaterial(assetId, "ActorButton");
        }

        //--------------------------------------------------
        // items, coins and banners
        //--------------------------------------------------

        private static string EvItemBundleName(bool large)
        {
            // The large flag alone picks between the two item bundles.
            return large ? "evitem/l" : "evitem/s";
        }

        public static LoadMaterialOperation LoadEvItemMaterial(string itemId, bool large)
        {
            return MaterialManager.LoadMaterialAsync(EvItemBundleName(large), itemId);
        }

        public static void UnloadEvItemMaterial(string itemId, bool large = false)
        {
            // large defaults to false, so unloading a large item's material must pass true, or it
            // targets "evitem/s" instead.
            MaterialManager.UnloadMaterial(EvItemBundleName(large), itemId);
        }

        public static LoadMaterialOperation LoadEventCoinMaterial(string eventCoinId, string typeName)
        {
            // The coin type picks the bundle folder (lowercased); the coin id is the asset name as
            // given.
            return MaterialManager.LoadMaterialAsync("eventcoin/" + typeName.ToLowerInvariant(), eventCoinId);
        }

        public static LoadMaterialOperation LoadPackBannerMaterial(string bannerName)
        {
            return MaterialManager.LoadMaterialAsync("packbanner", bannerName);
        }

        public static void UnloadPackBannerMaterial(string bannerName)
        {
            MaterialManager.UnloadMaterial("packbanner", bannerName);
        }

        public static LoadMaterialOperation LoadEventBannerMaterial(string bannerId)
        {
            return MaterialManager.LoadMaterialAsync("eventbanner", bannerId);
        }

        public static void UnloadEventBannerMaterial(string bannerId)
        {
            MaterialManager.UnloadMaterial("eventbanner", bannerId);
        }

        public static AssetBundleLoadAssetOperation LoadEventBanner(string bannerAssetName)
        {
            // Loads the banner as a plain Texture from the same "eventbanner" bundle that the
            // banner materials come from.
            return AssetBundleManager.LoadAssetAsync("eventbanner", bannerAssetName, typeof(Texture), LoadAssetType.Asset, true, false);
        }

        //--------------------------------------------------
        // screens
        //--------------------------------------------------

        public static AssetBundleLoadAssetOperation LoadTips()
        {
            // One TextAsset named "tips" in the bundle of the same name.
            return AssetBundleManager.LoadAssetAsync("tips", "tips", typeof(TextAsset), LoadAssetType.Asset, true, false);
        }

        public static AssetBundleSearchAssetsOperation LoadUGUIBundles(string[] bundleNames)
        {
            // Names are lowercased here and in UnloadUGUIBundles, so loading and unloading with
            // the same strings hits the same bundles.
            return new AssetBundleSearchAssetsOperation(bundleNames.Select(name => "ugui/" + name.ToLowerInvariant()).ToList(), false, true);
        }

        public static void UnloadUGUIBundles(string[] bundleNames)
        {
            foreach (var name in bundleNames)
            {
                AssetBundleManager.UnloadAssetBundle("ugui/" + name.ToLowerInvariant());
            }
        }

        /// <summary>
        /// The bundle is held by LoadUGUIBundles, so this load lets it go when done.
        /// </summary>
        public static AssetBundleLoadAssetOperation LoadUGUIAsset(string directory, string assetName)
        {
            // The directory is lowercased to match the bundle name LoadUGUIBundles built; the
            // asset name keeps its case.
            return AssetBundleManager.LoadAssetAsync("ugui/" + directory.ToLowerInvariant(), assetName, typeof(GameObject), LoadAssetType.Asset, true, true);
        }

        public static AssetBundleLoadAssetOperation LoadBattleTopAsset<T>(string assetName) where T : UnityEngine.Object
        {
            // T sets the asset type asked for, so one bundle serves several kinds of asset;
            // UnloadBattleTop drops the whole bundle at once.
            return AssetBundleManager.LoadAssetAsync("battletop", assetName, typeof(T), LoadAssetType.Asset, false, true);
        }

        public static void UnloadBattleTop()
        {
            AssetBundleManager.UnloadAssetBundle("battletop");
        }

        //--------------------------------------------------
        // battle
        //--------------------------------------------------

        /// <summary>
        /// With onlyOnce the bundle goes once the particle is loaded; otherwise it stays until
        /// UnloadBattleParticle.
        /// </summary>
        public static AssetBundleLoadAssetOperation LoadBattleParticle(string particleName, bool onlyOnce = false)
        {
            // Example: "Fire_A" loads asset "Fire_A" from bundle "battleparticle/fire_a".
            var bundleName = BATTLE_PARTICLE + particleName.ToLowerInvariant();
            // Only kept loads are recorded; an onlyOnce load is not, so UnloadBattleParticle never
            // touches its bundle unless the same particle was also loaded to stay.
            if (!onlyOnce)
            {
                mBattleParticleBundles.Add(bundleName);
            }
            // onlyOnce goes in as the fifth flag, the one that lets the bundle go once the asset
            // is loaded.
            return AssetBundleManager.LoadAssetAsync(bundleName, particleName, typeof(GameObject), LoadAssetType.Asset, onlyOnce, false);
        }

        public static void UnloadBattleParticle()
        {
            // Each kept bundle is unloaded with forced set.
            foreach (var bundleName in mBattleParticleBundles)
            {
                AssetBundleManager.UnloadAssetBundle(bundleName, true);
            }
            // Cleared afterwards, so a second call does nothing and the next battle starts
            // recording from empty.
            mBattleParticleBundles.Clear();
        }

        public static AssetBundleLoadAssetOperation LoadBattleParticleMapper()
        {
            // The mapper TextAsset sits under the particle folder but is loaded to be let go, and
            // is not recorded in the kept set.
            return AssetBundleManager.LoadAssetAsync(BATTLE_PARTICLE + "mapper", "mapper", typeof(TextAsset), LoadAssetType.Asset, true, false);
        }

        /// <summary>
        /// Skill particles are in "skill/l" (tablets) or "skill/s", preloaded and never unloaded.
        /// </summary>
        public static AssetBundleLoadAssetOperation LoadBattleSkillParticle(string particleName)
        {
            // UnityUtils.IsTablet picks the bundle on each call, so a skill particle name must
            // exist in both.
            return AssetBundleManager.LoadAssetAsync(UnityUtils.IsTablet ? "skill/l" : "skill/s", particleName, typeof(GameObject), LoadAssetType.Asset, false, false);
        }

        public static AssetBundleLoadAssetOperation LoadBattleBoardAtlas(string atlasName)
        {
            return AssetBundleManager.LoadAssetAsync("battlegameboard", atlasName, typeof(Texture2D), LoadAssetType.Asset, true, false);
        }

        public static AssetBundleLoadAssetOperation LoadSpecialCell(string cellId)
        {
            // Asked for as UnityEngine.Object, so an asset of any type named cellId is found; the
            // bundle stays until UnloadSpecialCell forces it out.
            return AssetBundleManager.LoadAssetAsync("specialcell", cellId, typeof(UnityEngine.Object), LoadAssetType.Asset, false, false);
        }

        public static void UnloadSpecialCell()
        {
            AssetBundleManager.UnloadAssetBundle("specialcell", true);
        }

        public static AssetBundleLoadAssetOperation LoadStageCylinder(string stageID)
        {
            // A stage's cylinder, cube and setting all come from its one "stage/<id>" bundle, with
            // the id lowercased and fixed asset names.
            return AssetBundleManager.LoadAssetAsync("stage/" + stageID.ToLowerInvariant(), "cylinder", typeof(Texture2D), LoadAssetType.Asset, true, false);
        }

        public static AssetBundleLoadAssetOperation LoadStageCube(string stageID)
        {
            return AssetBundleManager.LoadAssetAsync("stage/" + stageID.ToLowerInvariant(), "cube", typeof(Texture2D), LoadAssetType.Asset, true, false);
        }

        public static AssetBundleLoadAssetOperation LoadStageSetting(string stageID)
        {
            return AssetBundleManager.LoadAssetAsync("stage/" + stageID.ToLowerInvariant(), "setting", typeof(TextAsset), LoadAssetType.Asset, true, false);
        }
    }
}
