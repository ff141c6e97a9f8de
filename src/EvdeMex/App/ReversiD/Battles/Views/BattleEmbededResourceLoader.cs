/*
 * Preloads every BattleEmbededResource asset except NONE from Unity Resources into a static
 * dictionary, then hands out typed references or fresh instances of them. Initialize must run
 * before Load, Instantiate or InstantiateGoThenGetMonoBehaviour, and ClearAll drops the
 * dictionary, so Load fails again until Initialize is called once more. Each asset's path is a
 * directory chosen by GetAssetDirectory followed by the enum member's name, so resource file names
 * have to match those names. InstantiateGoThenGetMonoBehaviour builds on Instantiate, which builds
 * on Load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Views
{
    public static class BattleEmbededResourceLoader
    {
        private const string PREFAB_DIRECTORY = "GameBoardPrefabs/";
        /// <summary>
        /// Directories nest by string concatenation, so this is "GameBoardPrefabs/Mesh/" and the
        /// texture directory below is "GameBoardPrefabs/Textures/".
        /// </summary>
        private const string MESH_DIRECTORY = PREFAB_DIRECTORY + "Mesh/";
        private const string TEXTURE_DIRECTORY = PREFAB_DIRECTORY + "Textures/";

        private const string STAGE_DIRECTORY = "Stages/";
        private const string BLOCK_DIRECTORY = STAGE_DIRECTORY + "Block/";

        private const string PARTICLE_DIRECTORY = "Particles/";
        private const string BATTLE_PARTICLE_DIRECTORY = PARTICLE_DIRECTORY + "Battle/";
        private const string BATTLE_UI_PARTICLE_DIRECTORY = BATTLE_PARTICLE_DIRECTORY + "BattleUI/";

        private const string MASKS_DIRECTORY = "Masks/";
        private const string MASKS_IMAGE_DIRECTORY = MASKS_DIRECTORY + "Images/";

        private const string JSON_DIRECTORY = "Jsons/";

        /// <summary>
        /// Null until Initialize runs; Load calls ContainsKey on it directly, so using it before
        /// Initialize or after ClearAll throws a NullReferenceException.
        /// </summary>
        private static Dictionary<BattleEmbededResource, UnityEngine.Object> cache;

        public static void Initialize()
        {
            // One Resources.Load per enum member, all done up front. A path with no asset still
            // gets a key, holding the null that Resources.Load returns. Two enum names sharing one
            // value would give duplicate keys and make ToDictionary throw.
            cache = Enum.GetValues(typeof(BattleEmbededResource))
                    .Cast<BattleEmbededResource>()
                    .Where(ber => ber != BattleEmbededResource.NONE)
                    .ToDictionary(
                        assetId => assetId,
                        assetId => Resources.Load(GetAssetPath(assetId)
                    ));
        }

        public static void ClearAll()
        {
            cache = null;
        }

        public static T Load<T>(BattleEmbededResource assetId) where T : UnityEngine.Object
        {
            // Only the key is checked, so a key whose asset failed to load yields null rather than
            // this exception. NONE is never a key, so Load(NONE) always lands here.
            if (!cache.ContainsKey(assetId))
            {
                throw new Exception(string.Format("{0}がキャッシュされてません。ResourceLoader.Initialize()を呼ぶ必要があります。", assetId));
            }
            // A cached asset whose type differs from T makes this cast throw InvalidCastException.
            return (T)cache[assetId];
        }

        public static T Instantiate<T>(BattleEmbededResource assetId) where T : UnityEngine.Object
        {
            // NONE is handled here because Load would throw for it; callers get null instead.
            if (assetId == BattleEmbededResource.NONE)
                return null;

            // Each call returns a new copy; the cached asset itself stays unchanged and can be
            // copied again.
            return UnityEngine.Object.Instantiate(Load<T>(assetId));
        }

        public static MonoBehaviour InstantiateGoThenGetMonoBehaviour(BattleEmbededResource assetId, string className)
        {
            // For NONE this is null, so the GetComponent call below throws a
            // NullReferenceException instead of returning.
            var go = Instantiate<GameObject>(assetId);
            // The string overload looks the component up by type name; the as cast turns a found
            // component that is not a MonoBehaviour into null, which the check below reports.
            var mb = go.GetComponent(className) as MonoBehaviour;
            if (mb == null)
            {
                throw new Exception("Not found the behavior has such a name " + className);
            }

            return mb;
        }

        /// <summary>
        /// Maps an area number to its block prefab id, e.g. 2 gives AreaBlock2; 3 and every other
        /// value, including 0, negatives and 4, give AreaBlock3.
        /// </summary>
        public static BattleEmbededResource GetAreaBlock(int i)
        {
            switch (i)
            {
                case 1:
                    return BattleEmbededResource.AreaBlock1;
                case 2:
                    return BattleEmbededResource.AreaBlock2;
                case 3:
                    return BattleEmbededResource.AreaBlock3;
                default:
                    return BattleEmbededResource.AreaBlock3;
            }
        }

        /// <summary>
        /// アセット毎にディレクトリを設定
        /// </summary>
        private static string GetAssetPath(BattleEmbededResource assetName)
        {
            // The enum formats as its member name, so AreaBlock1 becomes "Stages/Block/AreaBlock1"
            // and GamePiece becomes "GameBoardPrefabs/GamePiece".
            return string.Format("{0}{1}", GetAssetDirectory(assetName), assetName);
        }

        /// <summary>
        /// 派生アセットはディレクトリを返す
        /// </summary>
        private static string GetAssetDirectory(BattleEmbededResource assetName)
        {
            // Stacked cases fall through to the next return, so each group shares one directory.
            switch (assetName)
            {
                case BattleEmbededResource.AvoidFX:
                case BattleEmbededResource.GameChara:
                case BattleEmbededResource.GamePiece:
                case BattleEmbededResource.CharaThumb:
                case BattleEmbededResource.GameBoardView:
                case BattleEmbededResource.GameBoardCellView:
                case BattleEmbededResource.Aura_mini:
                case BattleEmbededResource.Aura:
                case BattleEmbededResource.PiecePopup:

                case BattleEmbededResource.AvoidMark:
                case BattleEmbededResource.Cell_Modify_CharaBUFF:
                case BattleEmbededResource.Cell_Modify_GOD:
                case BattleEmbededResource.Cell_Modify_DEMON:
                case BattleEmbededResource.Cell_Modify_DRAGON:
                case BattleEmbededResource.Cell_Modify_HEAL:
                case BattleEmbededResource.Cell_Modify_DMG:
                case BattleEmbededResource.Cell_Modify_SAVOID:
                case BattleEmbededResource.Cell_Modify_CharaBUFF_WithOwner:
                case BattleEmbededResource.Cell_Modify_GOD_WithOwner:
                case BattleEmbededResource.Cell_Modify_DEMON_WithOwner:
                case BattleEmbededResource.Cell_Modify_DRAGON_WithOwner:
                case BattleEmbededResource.Cell_Modify_HEAL_WithOwner:
                case BattleEmbededResource.Cell_Modify_DMG_WithOwner:
                case BattleEmbededResource.Cell_Modify_SAVOID_WithOwner:

                case BattleEmbededResource.Flash_CharaBUFF:
                case BattleEmbededResource.Flash_GOD:
                case BattleEmbededResource.Flash_DEMON:
                case BattleEmbededResource.Flash_DRAGON:
                case BattleEmbededResource.Flash_DmgA:
                case BattleEmbededResource.Flash_DmgB:
                case BattleEmbededResource.Flash_HEAL:
                case BattleEmbededResource.Flash_SAVOID:
                case BattleEmbededResource.PieceAtlas:
                case BattleEmbededResource.Cell_Modify_QUESTION:
                case BattleEmbededResource.Cell_Modify_EMPTY:

                case BattleEmbededResource.puttableCell_slight:
                case BattleEmbededResource.puttableCell:
                case BattleEmbededResource.puttableCell_skill:
                case BattleEmbededResource.puttableCell_combo:
                case BattleEmbededResource.selectedCell:
                case BattleEmbededResource.fbsub:
                case BattleEmbededResource.FireBall:
                case BattleEmbededResource.Dmg:
                case BattleEmbededResource.Star:
                case BattleEmbededResource.ComboLine:
                case BattleEmbededResource.ComboLineFire:
                case BattleEmbededResource.Clear:
                case BattleEmbededResource.PieceStar:
                case BattleEmbededResource.Smoke:
                case BattleEmbededResource.Win:
                    // This explicit list returns the same value as the default branch.
                    return PREFAB_DIRECTORY;
                // These three fall through with question and the void entries, so TribeGod
                // resolves to "GameBoardPrefabs/Textures/TribeGod".
                case BattleEmbededResource.TribeGod:
                case BattleEmbededResource.TribeEvil:
                case BattleEmbededResource.TribeDragon:
                //------------------ Effect Material Texture end
                case BattleEmbededResource.question:
                case BattleEmbededResource.void_mini:
                case BattleEmbededResource.void_effect:
                    return TEXTURE_DIRECTORY;
                case BattleEmbededResource.WorldScene:
                case BattleEmbededResource.combined:
                    return STAGE_DIRECTORY;
                case BattleEmbededResource.block_base_mesh:
                case BattleEmbededResource.block_corner_mesh:
                    return MESH_DIRECTORY;
                case BattleEmbededResource.AreaBlock1:
                case BattleEmbededResource.AreaBlock2:
                case BattleEmbededResource.AreaBlock3:
                    return BLOCK_DIRECTORY;
                case BattleEmbededResource.effect_decrease:
                case BattleEmbededResource.effect_increase:
                case BattleEmbededResource.promotion_lose:
                    // Gives paths such as "Particles/Battle/BattleUI/effect_decrease".
                    return BATTLE_UI_PARTICLE_DIRECTORY;
                default:
                    // Any member not listed, including newly added enum values, is loaded from
                    // "GameBoardPrefabs/" unless a case is added for it.
                    return PREFAB_DIRECTORY;
            }
        }
    }
}
