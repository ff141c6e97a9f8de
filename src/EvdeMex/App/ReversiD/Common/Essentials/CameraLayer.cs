namespace EvdeMex.App.ReversiD.Common.Essentials
{
    ///<summary>
    /// レイヤー定義
    ///</summary>    
    public enum CameraLayer
    {
        /// <summary>
        /// Members count up from 0, so their positions follow the project's layer order; insert new
        /// layers only where the layer setup matches.
        /// </summary>
        DEFAULT = 0, // 基本的にここに描画するオブジェクトは作成しない
        RESERVED_1, // 拡張に使用する予定のレイヤー
        RESERVED_2, // 拡張に使用する予定のレイヤー
        RESERVED_3, // 拡張に使用する予定のレイヤー
        RESERVED_4, // 拡張に使用する予定のレイヤー
        RESERVED_5, // 拡張に使用する予定のレイヤー
        RESERVED_6, // 拡張に使用する予定のレイヤー
        RESERVED_7, // 拡張に使用する予定のレイヤー
        MAIN_2D_FRONT, // mainCameraで描画する2Dレイヤー
        MAIN_2D_BACK,// mainCameraで描画する2Dレイヤー(裏側)
        MAIN_3D_FRONT,// mainCameraで描画する3Dレイヤー
        MAIN_3D_BACK,// mainCameraで描画する3Dレイヤー(裏側)
        /// <summary>
        /// Only this layer may be in the culling mask of the camera that draws it.
        /// </summary>
        APPLICATION_MAIN_2D, // アプリケーション全体に渡って使う2D背景(Culling Maskに他のレイヤーは設定不可)
        LANDSCAPE_PARTICLE, // 星が瞬くなどのパーティクル表現
        AVOID_DARKNESS, // 暗転の影響を受けないレイヤー
        CHARA, // キャラクターが描画されるレイヤー
        OVL_PARTICLES, // ガチャのキラキラなどのパーティクルが描画されるレイヤー
        HIDDEN, // 描画されないレイヤー（ほとんど使う必要はない）
        /// <summary>
        /// Used only for transitions.
        /// </summary>
        MAIN_2D_FOREGROUND, // トランジション描画レイヤー（各画面では使用厳禁）
    }
}
