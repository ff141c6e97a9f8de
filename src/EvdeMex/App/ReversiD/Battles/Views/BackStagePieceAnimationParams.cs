/*
 * Holds the tuning values for moving hand pieces out of the background and back, loaded once from
 * JSON. Instance reads the Jsons/bspieceanim text asset on first access and caches the result in
 * static fields.
 */
using UnityEngine;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Views
{
    /// <summary>
    /// 背景から手駒を非表示と、表示にする演出に必要なパラメータを定義します。
    /// </summary>
    public struct BackStagePieceAnimationParams {
        /// <summary>
        /// Cached value. Because the type is a struct, Instance hands out a copy of it, and
        /// changing that copy leaves the cache unchanged.
        /// </summary>
        [JsonIgnore]
        static BackStagePieceAnimationParams instance;
        [JsonIgnore]
        public static bool isInitialized;

        //手駒の表示が開始される透過度
        public float AppearGraduation;

        //ズーム倍率
        public float Zoom;
        //ズームインにかかる時間
        public float Zoom_time_up;
        //ズームアウトにかかる時間
        public float Zoom_time_down;

        //手駒の原点の始点
        public Vector2 Loc_begin_offset;
        //手駒の原点の終点
        public Vector2 Loc_top_offset;
        //上昇にかかる時間
        public float Time_up;
        //下降にかかる時間
        public float Time_down;
        //手駒が完全に表示されてから下降し始めるまでの時間
        public float Falldown_wait;

        [JsonIgnore]
        public static BackStagePieceAnimationParams Instance
        {
            get
            {
                // Setting isInitialized back to false makes the next access load the asset again.
                if (isInitialized)
                {
                    return instance;
                }

                var path = "Jsons/bspieceanim";
                var asset = Resources.Load(path) as TextAsset;
                if (asset != null)
                {
                    instance = ReversidUtils.DeSerialize<BackStagePieceAnimationParams>(asset.text);
                }
                else
                {
                    // Without the asset, every value is zero.
                    instance = new BackStagePieceAnimationParams();
                }
                isInitialized = true;
                return instance;
            }
        }
    }
}
