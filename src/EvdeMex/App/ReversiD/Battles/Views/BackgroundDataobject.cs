/*
 * Loads a matched pair of textures for the given tribe from Unity's Resources folder: a background
 * and its highlight effect. The constructor fills both properties at once, using only the 1024x256
 * lookups, so each new instance performs two Resources.Load calls. Every lookup maps DEMON, GOD
 * and DRAGON to their own asset and sends any other tribe to the evil asset.
 */
using EvdeMex.App.ReversiD.Common.Essentials;

using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Views
{
    /// <summary>
    /// PvP開始ビューの背景データ.
    /// </summary>
    public class BackgroundDataobject
    {
        /// <summary>
        /// Folder prefix inside a Resources folder; Resources.Load takes such a path without a file
        /// extension.
        /// </summary>
        readonly string ImagePath = "Masks/Images/";

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="tribe"></param>
        public BackgroundDataobject(Tribe tribe)
        {
            // If no asset exists at the built path, Resources.Load returns null, so either
            // property can end up null.
            Background = TargetBGImage256(tribe);
            BackgroundEffect = TargetEffectImage256(tribe);
        }

        #region Property

        /// <summary> 背景 </summary>
        public Texture2D Background { get; set; }
        /// <summary> 背景のエフェクト </summary>
        public Texture2D BackgroundEffect { get; set; }

        #endregion

        #region Private

        /// <summary> 対象種族に合致する背景画像を取得 </summary>
        Texture2D TargetBGImage(EvdeMex.App.ReversiD.Common.Essentials.Tribe tribe)
        {
            // Picks the 1280x248 background; for example GOD loads "Masks/Images/bg_god_1280x248".
            switch (tribe)
            {
                case Tribe.DEMON:
                    return Resources.Load<Texture2D>(ImagePath + "bg_evil_1280x248");

                case Tribe.GOD:
                    return Resources.Load<Texture2D>(ImagePath + "bg_god_1280x248");

                case Tribe.DRAGON:
                    return Resources.Load<Texture2D>(ImagePath + "bg_dragon_1280x248");

                // Unlisted tribe values reuse the DEMON image rather than returning null.
                default:
                    return Resources.Load<Texture2D>(ImagePath + "bg_evil_1280x248");
            }
        }

        /// <summary>
        /// Same tribe mapping as TargetBGImage but loads the 1024x256 assets; the constructor uses
        /// this one.
        /// </summary>
        Texture2D TargetBGImage256(EvdeMex.App.ReversiD.Common.Essentials.Tribe tribe)
        {
            switch (tribe)
            {
                case Tribe.DEMON:
                    return Resources.Load<Texture2D>(ImagePath + "bg_evil_1024x256");

                case Tribe.GOD:
                    return Resources.Load<Texture2D>(ImagePath + "bg_god_1024x256");

                case Tribe.DRAGON:
                    return Resources.Load<Texture2D>(ImagePath + "bg_dragon_1024x256");

                default:
                    return Resources.Load<Texture2D>(ImagePath + "bg_evil_1024x256");
            }
        }

        /// <summary> 対象種族に合致する背景エフェクト画像を取得 </summary>
        Texture2D TargetEffectImage(EvdeMex.App.ReversiD.Common.Essentials.Tribe tribe)
        {
            // Same mapping pattern as the backgrounds, choosing the highlight overlay that is
            // drawn with the background.
            switch (tribe)
            {
                case Tribe.DEMON:
                    return Resources.Load<Texture2D>(ImagePath + "bg_evil_highlight_1280x248");

                case Tribe.GOD:
                    return Resources.Load<Texture2D>(ImagePath + "bg_god_highlight_1280x248");

                case Tribe.DRAGON:
                    return Resources.Load<Texture2D>(ImagePath + "bg_dragon_highlight_1280x248");

                default:
                    return Resources.Load<Texture2D>(ImagePath + "bg_evil_highlight_1280x248");
            }
        }

        /// <summary>
        /// 1024x256 highlight lookup used by the constructor, with the same evil fallback for other
        /// tribes.
        /// </summary>
        Texture2D TargetEffectImage256(EvdeMex.App.ReversiD.Common.Essentials.Tribe tribe)
        {
            switch (tribe)
            {
                case Tribe.DEMON:
                    return Resources.Load<Texture2D>(ImagePath + "bg_evil_highlight_1024x256");

                case Tribe.GOD:
                    return Resources.Load<Texture2D>(ImagePath + "bg_god_highlight_1024x256");

                case Tribe.DRAGON:
                    return Resources.Load<Texture2D>(ImagePath + "bg_dragon_highlight_1024x256");

                default:
                    return Resources.Load<Texture2D>(ImagePath + "bg_evil_highlight_1024x256");
            }
        }

        #endregion
    }
}
