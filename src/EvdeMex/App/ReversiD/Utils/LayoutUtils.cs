/*
 * Holds screen-wide layout metrics, derived from the real screen size against a 1024×1536 design
 * frame, plus helpers that scale and place display objects with them. InitScreenResolution may
 * lower the render resolution on Android OS 4 and records STAGE_ORIGINAL_W. SetUp then fills the
 * STAGE, SCALE, bar-height and content-rect fields from Screen, so it has to run before any helper
 * that reads them. The helpers only read these static fields and write scale and position on the
 * object passed in.
 */
using System.Diagnostics.Contracts;
using pumpkin.display;
using pumpkin.swf;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Utils
{
    public static class LayoutUtils
    {
        /// <summary>
        /// One entry for LayoutVertical: the object to stack, plus the gap it wants above and below
        /// itself.
        /// </summary>
        public struct VerticalLayoutInfo
        {
            public DisplayObject Target;
            public float MarginTop;
            public float MarginBottom;
            public VerticalLayoutInfo(DisplayObject target, float marginTop = 0, float marginBottom = 0)
            {
                Target = target;
                MarginTop = marginTop;
                MarginBottom = marginBottom;
            }
        }

        private const bool REQUIRED_SCREEN_RESOLUTION = true;

        /// <summary>
        /// Sizes in design-frame units. SetUp multiplies them by a screen scale to produce the
        /// matching fields below.
        /// </summary>
        public const float PSD_W = 1024f;                     // フレームの幅
        public const float PSD_H = 1536f;                     // フレームの高さ
        public const float PSD_NAV_BAR_H = 116f;             // タブ遷移前のNavBarの高さ
        public const float PSD_PVP_NAV_BAR_H = 116f;             // PVP用のNavBarの高さ
        public const float PSD_PROFILE_HEADER_H = 214f;             // ProfileHeaderの高さ
        public const float PSD_TAB_BAR_H = 179f;             // タブBarの高さ
        public const float PSD_FOOTER_CLOSE_H = 153f;
        public const float PSD_WEBVIEW_FOOTER_H = 139f;
        public const float PSD_PVP_READY_FOOTER_H = 233f;             // PVPの対戦開始前ボタンHの高さ

        public const float PSD_CONTENT_TOP_MARGIN = 20f;

        /// <summary>
        /// Set only by InitScreenResolution and read by SetUp for the WEBVIEW heights. If SetUp
        /// runs first, that scale becomes 2/1024.
        /// </summary>
        public static float STAGE_ORIGINAL_W;
        public static float STAGE_W = 0;            // 画面の幅
        public static float STAGE_H = 0;            // 画面の高さ
        public static float SCALE_X = 0;            // PSDからみての画面比率X
        public static float SCALE_Y = 0;            // PSDからみての画面比率Y
        public static float SCALE_X_EXCLUDE_TAB_NAV_BAR = 0;    // タブBarとNavBar抜いたPSDからみての画面比率X
        public static float SCALE_Y_EXCLUDE_TAB_NAV_BAR = 0;    // タブBarとNavBar抜いたPSDからみての画面比率Y
        public static float MIN_SCALE;
        public static float MAX_SCALE;
        public static float TAB_BAR_H = 0;          // iPad用に比率計算したタブBarの高さ（Flashでは、タブBar後付けだしなんか変だなって思うかもだけど、スマホ用に後からTransformした比率なんでタブBarがしっかり乗っかっている）
        public static float FOOTER_CLOSE_H = 0;          // iPad用に比率計算したFooterCloseの高さ
        public static float PVP_READY_FOOTER_H = 0;          // iPad用に比率計算したPVP対戦開始前フッターの高さ
        public static float TAB_BAR_H_WEBVIEW = 0;          // WebView用に比率計算したタブBarの高さ
        public static float WEBVIEW_FOOTER_H_WEBVIEW = 0;          // WebView用に比率計算したFooterBarの高さ
        public static float NAV_BAR_H = 0;          // iPad用に比率計算したNavBarの高さ
        public static float NAV_BAR_H_WEBVIEW = 0;          // WebView用に比率計算したNavBarの高さ
        public static float PROFILE_HEADER_H;       // iPad用に比率計算したProfileHeaderの高さ
        public static float PVP_NAV_BAR_H = 0;      // iPad用に比率計算したPVP用NavBarの高さ
        /// <summary>
        /// Screen-space content areas built by SetUp through CalculateContentRect. The PSD_ rects
        /// are the same areas in design units.
        /// </summary>
        public static Rect RECT_EXCLUDE_TAB_NAV_BAR;
        public static Rect RECT_EXCLUDE_PROFILE_HEADER;
        public static Rect RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;
        public static Rect RECT_EXCLUDE_PVP_NAV_BAR;
        public static Rect PSD_RECT_EXCLUDE_TAB_NAV_BAR;
        public static Rect PSD_RECT_EXCLUDE_PROFILE_HEADER;
        public static Rect PSD_RECT_EXCLUDE_PVP_NAV_BAR;
        public static float CONTENT_TOP_MARGIN;

        /// <summary>
        /// 特別な端末のみScreenResolutionを変更後にInitialize
        /// </summary>
        public static void InitScreenResolution()
        {
            float maximumWidth = 600;

            // Only Android OS 4 lowers the resolution. Android OS 5 and every other OS set
            // maximumWidth to Screen.width, which gives a factor of 1.
            if (SystemInfo.operatingSystem.IndexOf("Android OS 5") != -1)
            {
                // 未調査端末は現在の解像度で動かす
                maximumWidth = Screen.width;
            }
            else if (SystemInfo.operatingSystem.IndexOf("Android OS 4") != -1)
            {
                // Screens 1080 wide and up target 800, 720 to 1079 target 580, and narrower
                // screens drop to 85% of their width.
                if (Screen.width >= 1080)
                {
                    maximumWidth = 800f;
                }
                else if (Screen.width >= 720)
                {
                    maximumWidth = 580f;
                }
                else
                {
                    // リソース解像度制限ではなく、レスポンス解像度制限
                    maximumWidth = Screen.width * 0.85f;
                }
            }
            else
            {
                // iOSや他のOSはリソースの解像度とレスポンスの解像度が一致する
                maximumWidth = Screen.width;
            }

            // 画像リソースの解像度の縮小率 [0-1]
            float propotionPixel = maximumWidth / Screen.width;
            // Capping the factor at 1 means the resolution can only be lowered.
            if (propotionPixel > 1.0f)
            {
                propotionPixel = 1.0f;
            }

            // Both axes use the same factor, so the aspect ratio is kept; the int cast truncates.
            // The false argument asks Unity for non-fullscreen mode.
            int screenResWidth  = (int) ( Screen.width * propotionPixel);
            int screenResHeight = (int) (Screen.height * propotionPixel);
            Screen.SetResolution(screenResWidth, screenResHeight, false);


            // Read from Screen.width directly after the SetResolution call.
            STAGE_ORIGINAL_W = Screen.width;
        }

        public static void SetUp()
        {
            // iOSやAndroid端末は画面ピクセルと画面解像度が合っていないので、フレームを設ける計算をしている
            // アスペクト比は1.5なので割合でみれば現実的な数字
            // iPhone4S は、 960 * 640
            // iPhone5S は、1136 * 640
            STAGE_W = Screen.width + 2;
            // Reads Screen each time it runs, so calling it again picks up a new resolution. The
            // +2 adds one pixel on each side.
            STAGE_H = Screen.height + 2;

            // For example, a 768×1024 screen gives STAGE 770×1026, SCALE_X 770/1024≈0.752, SCALE_Y
            // 1026/1536≈0.668, MIN_SCALE 0.668 and MAX_SCALE 0.752.
            SCALE_X = STAGE_W / PSD_W;
            SCALE_Y = STAGE_H / PSD_H;

            MIN_SCALE = (SCALE_X > SCALE_Y) ? SCALE_Y : SCALE_X;
            MAX_SCALE = (SCALE_X > SCALE_Y) ? SCALE_X : SCALE_Y;

            // Every bar height scales by SCALE_X alone, so it follows the width. In the example
            // the tab bar is 179×0.752≈134.6.
            TAB_BAR_H = PSD_TAB_BAR_H * SCALE_X;    // TabBarの高さを計算
            FOOTER_CLOSE_H = PSD_FOOTER_CLOSE_H * SCALE_X;    // FooterBarの高さを計算
            PVP_READY_FOOTER_H = PSD_PVP_READY_FOOTER_H * SCALE_X;    // FooterBarの高さを計算
            NAV_BAR_H = PSD_NAV_BAR_H * SCALE_X;    // NavBarの高さを計算
            PROFILE_HEADER_H = PSD_PROFILE_HEADER_H * SCALE_X;    // ProfileHeaderの高さを計算
            PVP_NAV_BAR_H = PSD_PVP_NAV_BAR_H * SCALE_X;    // 対戦開始前NavBarの高さを計算
            // The tab/nav design rect starts below the 116 nav bar and is 1536-116-179=1241 tall.
            // The profile rect starts at 214. The PVP rect removes only the nav bar at the top.
            PSD_RECT_EXCLUDE_TAB_NAV_BAR = new Rect(0, PSD_NAV_BAR_H, PSD_W, PSD_H - PSD_NAV_BAR_H - PSD_TAB_BAR_H);
            PSD_RECT_EXCLUDE_PROFILE_HEADER = new Rect(0, PSD_PROFILE_HEADER_H, PSD_W, PSD_H - PSD_PROFILE_HEADER_H - PSD_TAB_BAR_H);
            PSD_RECT_EXCLUDE_PVP_NAV_BAR = new Rect(0, PSD_NAV_BAR_H, PSD_W, PSD_H - PSD_NAV_BAR_H);

            RECT_EXCLUDE_TAB_NAV_BAR = CalculateContentRect(NAV_BAR_H, TAB_BAR_H);
            RECT_EXCLUDE_PROFILE_HEADER = CalculateContentRect(PROFILE_HEADER_H, TAB_BAR_H);
            // The profile header and the nav bar are stacked together above the content.
            RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR = CalculateContentRect(PROFILE_HEADER_H + NAV_BAR_H, TAB_BAR_H);
            RECT_EXCLUDE_PVP_NAV_BAR = CalculateContentRect(PVP_NAV_BAR_H, 0);

            // Ratio of the screen content rect to the design content rect, with 1024 as the width
            // divisor and 1241 as the height divisor.
            SCALE_X_EXCLUDE_TAB_NAV_BAR = RECT_EXCLUDE_TAB_NAV_BAR.width / PSD_RECT_EXCLUDE_TAB_NAV_BAR.width;
            SCALE_Y_EXCLUDE_TAB_NAV_BAR = RECT_EXCLUDE_TAB_NAV_BAR.height / PSD_RECT_EXCLUDE_TAB_NAV_BAR.height;

            // The webview heights scale by the width recorded in InitScreenResolution, not by
            // STAGE_W.
            var scale_ = (STAGE_ORIGINAL_W + 2) / PSD_W;
            TAB_BAR_H_WEBVIEW = PSD_TAB_BAR_H * scale_;
            NAV_BAR_H_WEBVIEW = PSD_NAV_BAR_H * scale_;
            WEBVIEW_FOOTER_H_WEBVIEW = PSD_WEBVIEW_FOOTER_H * scale_;

            // Scaling by MIN_SCALE ties the margin to the tighter axis.
            CONTENT_TOP_MARGIN = PSD_CONTENT_TOP_MARGIN * MIN_SCALE;
        }

        /// <summary>
        /// top and bottom are the screen heights removed above and below. On screens relatively
        /// wider than the 2:3 frame, the width becomes 2/3 of STAGE_H and is centred; in the
        /// 770×1026 example that is width 684 at x=43. Otherwise the rect spans the full width from
        /// x=0. The height goes negative if top+bottom exceed STAGE_H.
        /// </summary>
        public static Rect CalculateContentRect(float top, float bottom)
        {
            Rect rect = new Rect(0, top, 0, 0);
            if (SCALE_X > SCALE_Y)
            {
                // 横幅が広すぎる端末では、縦横比2:3を基準に幅を決めて中央に寄せる。
                rect.width = STAGE_H * (4f / 6f);
                rect.height = STAGE_H - top - bottom;
                rect.x = (STAGE_W - rect.width) / 2;
            }
            else
            {
                rect.width = STAGE_W;
                rect.height = STAGE_H - top - bottom;
            }
            return rect;
        }

        public static void FitToStageWidth(DisplayObject target)
        {
            // Resetting the scale to 1 first makes width the natural width, so the result does not
            // depend on any earlier scale.
            target.scaleY = target.scaleX = 1;
            var scale = STAGE_W / target.width;
            target.scaleY = scale;
            target.scaleX = scale;
            return;
        }

        public static void FitToStageHeight(DisplayObject target)
        {
            target.scaleY = target.scaleX = 1;
            var scale = STAGE_H / target.height;
            target.scaleY = scale;
            target.scaleX = scale;
            return;
        }

        /// <summary>
        /// Fits to the width, then refits to the height if the object is still shorter than the
        /// stage, so the stage is covered and the longer axis overflows. A 1024×1024 object on a
        /// 642×962 stage becomes 642 tall, is refit to 962×962, and centres at x=-160.
        /// </summary>
        public static void FitToStage(DisplayObject target, float padding = 0, bool toCenter = true)
        {
            if (target == null)
            {
                return;
            }
            target.scaleY = target.scaleX = 1;
            FitToStageWidth(target);
            if (target.height < STAGE_H)
            {
                FitToStageHeight(target);
            }
            if (toCenter)
            {
                target.x = (STAGE_W - target.width) / 2;
                target.y = (STAGE_H - target.height) / 2;
            }
        }

        public static void ScaleToStageScale(DisplayObject target)
        {
            // One uniform MIN_SCALE lets a design-sized object fit on both axes.
            target.scaleX = MIN_SCALE;
            target.scaleY = MIN_SCALE;
        }

        public static void SetCenterOfRectExcludeTabNavBar(DisplayObjectContainer target_mc)
        {
            SetCenterOfRect(target_mc, RECT_EXCLUDE_TAB_NAV_BAR);
        }

        public static void SetCenterOfRect(DisplayObjectContainer target_mc, Rect rect)
        {
            // The scale always comes from the design tab/nav rect (1024×1241), whatever rect is
            // passed, so SetUp must have run. The object is fitted to rect.width/1024; if it then
            // overflows the rect's height, rect.height/1241 is used instead. It is then centred
            // using its scaled size.
            target_mc.scaleX = rect.width / PSD_RECT_EXCLUDE_TAB_NAV_BAR.width;
            target_mc.scaleY = target_mc.scaleX;
            if (target_mc.height > rect.height)
            {
                target_mc.scaleY = rect.height / PSD_RECT_EXCLUDE_TAB_NAV_BAR.height;
                target_mc.scaleX = target_mc.scaleY;
            }
            target_mc.x = rect.x + (rect.width - target_mc.width) / 2;
            target_mc.y = rect.y + (rect.height - target_mc.height) / 2;
        }

        /// <summary>
        /// DisplayObject特化 (TextField以外はScale=1として処理)
        /// </summary>
        /// <param name="target_mc"></param>
        /// <param name="marginLeft"></param>
        /// <param name="marginBottom"></param>
        public static void BottomLeft(DisplayObject target_mc, float marginLeft, float marginBottom)
        {
            // Both margins are multiplied by the target's scaleX, so they are given in the
            // target's unscaled units. width and height are the scaled size.
            target_mc.x = marginLeft * target_mc.scaleX;
            target_mc.y = STAGE_H - target_mc.height - marginBottom * target_mc.scaleX;
        }

        /// <summary>
        /// DisplayObject特化 (TextField以外はScale=1として処理)
        /// </summary>
        /// <param name="target_mc"></param>
        /// <param name="marginRight"></param>
        /// <param name="marginBottom"></param>
        public static void BottomRight(DisplayObject target_mc, float marginRight, float marginBottom)
        {
            // x puts the right edge marginRight (scaled) inside STAGE_W.
            target_mc.x = STAGE_W - target_mc.width - marginRight * target_mc.scaleX;
            target_mc.y = STAGE_H - target_mc.height - marginBottom * target_mc.scaleX;
        }

        public static void TopLeft(DisplayObject target_mc, float marginLeft, float marginTop)
        {
            target_mc.x = marginLeft * target_mc.scaleX;
            // The vertical margin is scaled by scaleX here too.
            target_mc.y = marginTop * target_mc.scaleX;
        }

        public static void TopRight(DisplayObject target_mc, float marginRight, float marginTop)
        {
            target_mc.x = STAGE_W - target_mc.width - marginRight * target_mc.scaleX;
            target_mc.y = marginTop * target_mc.scaleX;
        }

        /// <summary>
        /// 垂直方向に振り分ける
        /// </summary>
        /// <param name="baseInfo"></param>
        /// <param name="infos"></param>
        public static void LayoutVertical(VerticalLayoutInfo baseInfo, params VerticalLayoutInfo[] infos)
        {
            // Each visible target is placed below the last placed one, with a gap equal to the
            // larger of that one's MarginBottom and its own MarginTop. Example: base y 100, height
            // 50, MarginBottom 10, and next MarginTop 20 gives y 170. Null or hidden entries are
            // skipped and never become the base. baseInfo.Target must be non-null once a visible
            // entry exists.
            foreach (var vertical_layout_info in infos)
            {
                var target_mc = vertical_layout_info.Target;
                if (target_mc == null || !target_mc.visible)
                {
                    continue;
                }
                var base_mc = baseInfo.Target;
                var err_y = baseInfo.MarginBottom > vertical_layout_info.MarginTop ? baseInfo.MarginBottom : vertical_layout_info.MarginTop;
                target_mc.y = base_mc.y + base_mc.height + err_y;
                baseInfo = vertical_layout_info;
            }
            return;
        }
    }
}
