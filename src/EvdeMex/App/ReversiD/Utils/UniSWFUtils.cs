/*
 * Manages a uniSWF stage drawn by an overlay camera and offers helpers for the display objects on
 * it. Initialize must run first: it sets the overlay camera name, turns off keyboard and
 * mouse-over input, empties the stage, adds one named container per Layer entry and sets
 * fluidScale from the screen width. AddToDisplayList and GetLayer then place or find objects
 * through those containers, and ClearAll and DisposeStage empty the stage again. The other methods
 * play MovieClip frames from coroutines, load and draw textures into sprites, fit or clamp objects
 * on screen, and print display trees for debugging.
 */
using pumpkin.display;
using pumpkin.geom;
using pumpkin.swf;
using pumpkin.text;
using pumpkin.utils;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Sprite = pumpkin.display.Sprite;
using EvdeMex.App.ReversiD.Assets;

namespace EvdeMex.App.ReversiD.Utils
{
    public static class UniSWFUtils
    {
        /// <summary>
        /// Camera name that Initialize uses when no name is passed.
        /// </summary>
        public static readonly string CAMERA_FOR_UNISWF = "2D Camera";
        /// <summary>
        /// Reference width in pixels; fluidScale is the screen width divided by this.
        /// </summary>
        private const float RESOURCE_PSD_WIDTH = 1024f;
        #region static field

        /// <summary>
        /// Holds one container per Layer entry in declaration order, so AddToDisplayList can index
        /// it by the enum's int value. It is null until Initialize runs.
        /// </summary>
        private static List<DisplayObjectContainer> layers;

        /// <summary>
        /// Uniform scale that AddToDisplayList applies when isFluid is set; it stays 0 until
        /// Initialize runs.
        /// </summary>
        public static float fluidScale { get; private set; }

        /// <summary>
        /// Set by Initialize and cleared by DisposeStage; AddToDisplayList reads it for
        /// Layer.STAGE, and ForceInStageRect measures against it.
        /// </summary>
        public static Stage StageRef { get; private set; }
        #endregion
        #region static method

        public static void Initialize(string uniSWF_camera_name = "")
        {
            // The camera name is assigned before MovieClipOverlayCameraBehaviour.instance is read
            // below.
            if (string.IsNullOrEmpty(uniSWF_camera_name))
            {
                MovieClipOverlayCameraBehaviour.overlayCameraName = CAMERA_FOR_UNISWF;
            }
            else
            {
                MovieClipOverlayCameraBehaviour.overlayCameraName = uniSWF_camera_name;
            }

            MovieClipOverlayCameraBehaviour _behaviour = MovieClipOverlayCameraBehaviour.instance;
            _behaviour.enableKeyboard = false;
            _behaviour.enableMouseOver = false;

            StageRef = _behaviour.stage;
            // Clearing first stops a repeated Initialize from stacking a second set of layer
            // containers on the stage.
            StageRef.removeAllChildren();

            // @see Layer
            layers = System.Enum.GetNames(typeof(Layer))
                .Select((s) =>
                {
                    // Each container is named after its Layer entry, and GetLayer finds it again
                    // by that name.
                    DisplayObjectContainer container = new DisplayObjectContainer();
                    container.name = s;
                    StageRef.addChild(container);
                    return container;
                }).ToList();

            // Example: a 2048-pixel-wide screen gives 2048 / 1024 = 2.0, and a 768-pixel one gives
            // 0.75.
            var f = (Screen.width / RESOURCE_PSD_WIDTH);
            fluidScale = f;
        }

        /// <summary>
        /// クライアントで管理しているレイヤー(DisplayObjectContainer)を取得する
        /// </summary>
        public static DisplayObjectContainer GetLayer(Layer l)
        {
            // Returns null before Initialize or after DisposeStage. Otherwise it looks up the
            // Layer entry's name among the stage's direct children.
            if (null == StageRef)
            {
                return null;
            }
            return StageRef == null ? null : StageRef.getChildByName(l.ToString()) as DisplayObjectContainer;
        }

        /// <summary>
        /// リソースに関連する描画を全て破棄する
        /// </summary>
        public static void ClearAll()
        {
            // This also removes the layer containers, so Initialize has to run again before
            // layered content can appear on the stage.
            if (StageRef != null)
            {
                StageRef.removeAllChildren();
            }

            // Input is switched back on so that an earlier StopInteraction does not outlast the
            // clear.
            StartInteraction();

            MaterialManager.UnloadAllMaterials();
        }

        /// <summary>
        /// 操作を有効にする、ver1と同じやつ
        /// 
        /// </summary>
        public static void StartInteraction()
        {
            if (MovieClipOverlayCameraBehaviour.instance == null) { return; }

            MovieClipOverlayCameraBehaviour.instance.enableMouse = true;
            MovieClipOverlayCameraBehaviour.instance.enableTouch = true;
        }

        /// <summary>
        /// 操作を無効にする、ver1と同じやつ
        /// </summary>
        public static void StopInteraction()
        {
            if (MovieClipOverlayCameraBehaviour.instance == null) { return; }

            MovieClipOverlayCameraBehaviour.instance.enableMouse = false;
            MovieClipOverlayCameraBehaviour.instance.enableTouch = false;
        }

        /// <summary>
        /// タッチ操作が有効かどうか
        /// </summary>
        public static bool CanInteraction
        {
            // Reports only the mouse flag; StartInteraction and StopInteraction always set mouse
            // and touch together, so it stands for both.
            get { return MovieClipOverlayCameraBehaviour.instance.enableMouse; }
        }

        public static void DisposeStage()
        {
            if (StageRef != null)
            {
                StageRef.removeAllChildren();
            }
            StageRef = null;
        }
        #endregion
        #region Add

        /// <summary>
        /// Takes every child by index through getChildAt&lt;T&gt;, with no name filtering, unlike
        /// GetAllChildrenByName.
        /// </summary>
        public static List<T> getAllChildren<T>(this DisplayObjectContainer container) where T : DisplayObject
        {
            List<T> ret = new List<T>();
            for (int i = 0; i < container.numChildren; i++)
            {
                ret.Add(container.getChildAt<T>(i));
            }
            return ret;
        }

        public static List<T> GetAllChildrenByName<T>(DisplayObjectContainer container, string pattern) where T : DisplayObject
        {
            List<T> ret = new List<T>();
            for (int i = 0; i < container.numChildren; i++)
            {
                T child = container.getChildAt<T>(i);
                // Regex.IsMatch finds the pattern anywhere in the name unless it is anchored with
                // ^ and $, so btn also matches btn_ok. A null name makes Regex.IsMatch throw
                // ArgumentNullException.
                if (Regex.IsMatch(child.name, pattern))
                {
                    ret.Add(child);
                }
            }
            return ret;
        }

        #region Iterator
        public static Iterator<DisplayObject> IterateContainer(DisplayObjectContainer container)
        {
            return new Iterator<DisplayObject>(GetEnumerator_(container));
        }

        public static IEnumerator<DisplayObject> GetEnumerator_(DisplayObjectContainer container)
        {
            int i = 0;
            // numChildren is read again before every step, so children added or removed during
            // iteration change where it stops.
            while (i < container.numChildren)
            {
                yield return container.getChildAt(i++);
            }
        }
        #endregion
        #region Debug

        // ツリー構造デバッグ
        public static string DOTree(DisplayObject disp, string s = "")
        {
            // Objects without a name fall back to their ToString text.
            string name = string.IsNullOrEmpty(disp.name) ? disp.ToString() : disp.name;
            // Each call puts the current object in front and recurses to its parent, so the result
            // reads from the root down to disp. For a clip in a layer on the stage it gives stage,
            // layer, clip, one per line with scaleX and scaleY, and ends in a newline.
            s = $"{name}({disp.scaleX},{disp.scaleY})\n{s}";
            if (disp.parent != null)
            {
                return DOTree(disp.parent, s);
            }
            return s;
        }

        // デバッグ用 含何層のリソースか
        public static string DumpChildren(DisplayObject disp, string s = "", int depth = 0, System.Func<DisplayObject, string> f = null)
        {
            // At depth 0 the incoming s is replaced by the header, so only the recursive calls
            // carry text through.
            s = (depth == 0) ? "------- DumpChildren --------" : s;

            // The optional f adds caller-chosen text inside the angle brackets after each name.
            string _status = null == f ? string.Empty : f(disp);

            string name = string.IsNullOrEmpty(disp.name) ? disp.ToString() : disp.name;
            // The indent is depth + 1 pairs of spaces: two spaces for the root and four for its
            // children.
            s = string.Format(
                "{0}\n{1}{2}<{3}>",
                s,
                Enumerable.Range(0, depth + 1).Select(j => "  ").Aggregate((a, b) => a + b),
                name, _status);

            DisplayObjectContainer cont = disp as DisplayObjectContainer;
            if (null != cont)
            {
                int num = cont.numChildren;
                // Children are visited depth-first in index order, and each recursive call returns
                // the accumulated string.
                for (int i = 0; i < num; i++)
                {
                    DisplayObject child = cont.getChildAt(i);
                    s = DumpChildren(child, s, depth + 1, f);
                }
            }
            return s;
        }
        #endregion
        #endregion
        /// <summary>
        /// UniSWFリソースを表示リストに乗せる。
        /// </summary>
        /// <param name="dObj"></param>
        /// <returns></returns>
        public static DisplayObject AddToDisplayList(this DisplayObject dObj, bool isFluid = false, Layer layer = Layer.CONTENT)
        {
            // isFluid overwrites any existing scale with fluidScale rather than multiplying it.
            if (isFluid)
            {
                dObj.scaleX = fluidScale;
                dObj.scaleY = fluidScale;
            }

            // Layer.STAGE goes straight onto the stage, not into its container. Other layers are
            // indexed by their int value, and when Initialize has not run nothing is added, but
            // dObj is still returned.
            if (layer == Layer.STAGE)
            {
                StageRef.addChild(dObj);
            }
            else if (layers != null)
            {
                layers[(int)layer].addChild(dObj);
            }

            return dObj;
        }

        public static void RemoveFromDisplayList(this DisplayObject dObj)
        {
            if (dObj == null) { return; }

            //外されることはないはず・・・
            if (dObj.parent == null) { return; }

            // A MovieClip is stopped before it is detached.
            MovieClip mc = dObj as MovieClip;
            if (mc != null)
            {
                mc.stop();
            }

            //対象のMCをDisplayListから外す。
            dObj.parent.removeChild(dObj);
        }

        public static void DrawExternalImage(string resourceURL, MovieClip holder, int iconWidth, int iconHeight)
        {
            // Returns at once; the drawing happens later on the shared coroutine runner.
            UnityUtils.StartCoroutine(LoadImageThenDraw(resourceURL, holder, iconWidth, iconHeight));
        }

        public static IEnumerator LoadImageThenDraw(string resourceURL, MovieClip holder, int iconWidth, int iconHeight)
        {
            LoadMaterialOperation request = MaterialManager.LoadMaterialFromWebAsync(resourceURL);
            // Polls once per frame until the load operation stops waiting.
            while (request.keepWaiting) { yield return null; }

            Material mat = request.GetMaterial();
            Sprite spr = new Sprite();
            holder.addChild(spr);
            // The whole texture, UV 0 to 1, is stretched into an iconWidth by iconHeight rectangle
            // in a new Sprite added to holder.
            spr.graphics.drawRectUV(mat, new Rect(0, 0, 1f, 1f), new Rect(0, 0, iconWidth, iconHeight));
        }

        /// <summary>
        /// ワンショット再生
        /// beginFrame～endFrameをコルーチンで順次パラパラ再生。
        /// </summary>
        /// <param name="mc">対象のMovieClip</param>
        /// <param name="beginFrame">開始フレーム</param>
        /// <param name="endFrame">終了フレーム</param>
        /// <returns></returns>
        public static IEnumerator PlayOneShoot(MovieClip mc, int beginFrame = 1, int endFrame = -1)
        {
            // Because this is an iterator, the checks throw only when the coroutine is first
            // advanced, not when PlayOneShoot is called.
            if (beginFrame < 1)
            {
                throw new System.Exception("invalid param");
            }

            // An endFrame of -1 means the last frame. After this, beginFrame must be below
            // endFrame and endFrame within totalFrames, so a one-frame range throws.
            endFrame = endFrame == -1 ? mc.totalFrames : endFrame;

            if (beginFrame >= endFrame || endFrame > mc.totalFrames)
            {
                throw new System.Exception("invalid param");
            }

            //1frame待たないとUpdateの処理に間に合わない。

            yield return null;

            //Applicationのtvラムとあわせて再生速度を調整する
            int fps = Application.targetFrameRate;

            int cfrm = beginFrame;
            // Sets the frames skipped per update so playback keeps a 60 fps pace: a
            // targetFrameRate of 30 gives a step of 2 and 60 gives 1. Unity's default of -1 gives
            // -60, which is clamped to 1.
            int frameCount = Mathf.Max(1, Mathf.FloorToInt(60f / fps));

            // Example: begin 1, end 10 and step 2 show frames 1, 3, 5, 7 and 9, then exit at 11;
            // the gotoAndStop after the loop then shows 10.
            while (cfrm <= endFrame)
            {
                mc.gotoAndStop(cfrm);

                cfrm += frameCount;
                yield return null;
            }

            //最終フレーム表示抜けの可能性あるので補正。
            mc.gotoAndStop(endFrame);
        }

        /// <summary>
        /// Loop再生
        /// </summary>
        /// <param name="mc"></param>
        /// <returns></returns>
        public static IEnumerator PlayLoop(MovieClip mc)
        {
            // targetFrameRate is read once, so later changes to it do not alter the step.
            int fps = Application.targetFrameRate;

            int cfrm = 1;

            // cfrm resets to 1 whenever it passes totalFrames, so this loop never ends by itself
            // and runs until the coroutine is stopped. With 10 frames and a step of 3 it shows 1,
            // 4, 7 and 10, then 1 again.
            while (cfrm <= mc.totalFrames)
            {
                mc.gotoAndStop(cfrm);

                cfrm += Mathf.Max(1, Mathf.FloorToInt(60f / fps));
                yield return null;

                if (cfrm > mc.totalFrames)
                {
                    cfrm = 1;
                }
            }
        }

        public static Vector3 ScreenToWorld(Vector2 screenLoc)
        {
            // Looks up the overlay camera name set by Initialize on every call.
            Camera camera = GameObject.Find(MovieClipOverlayCameraBehaviour.overlayCameraName).GetComponent<Camera>();

            return UnityUtils.ScreenToWorld(screenLoc, camera);
        }

        /// <summary>
        /// CocosのようなアスペクトをUnity + UniSWFで実現する。
        /// 作成後の計算なので座標計算には注意。
        /// UniSWFはアスペクトロジック再現が困難なので
        /// 事前に用意しておいた基準座標、スケールからスケーリングによって
        /// </summary>
        /// <param name="range"></param>
        /// <param name="disp"></param>
        /// <param name="fitType"></param>
        public static void FitToRange(Rect range, DisplayObject disp, FitType fitType = FitType.AUTO)
        {
            float scale = 100f;

            if (fitType == FitType.WIDTH || fitType == FitType.AUTO)
            {
                // Dividing by the full matrix's a entry removes the horizontal scale already
                // applied. The scale is then range.width over that unscaled width: a width of 400
                // under an a of 2 is 200, and a range 100 wide gives 0.5.
                float cb_x = disp.width * (1 / disp.getFullMatrix().a);
                scale = 1 / ((cb_x) / range.width);
            }

            if (fitType == FitType.HEIGHT || fitType == FitType.AUTO)
            {
                float cb_y = disp.height * (1 / disp.getFullMatrix().d);
                float s = 1 / ((cb_y) / range.height);
                // AUTO keeps the smaller of the two scales so disp fits both sides; with HEIGHT
                // alone, the starting value of 100 caps the result.
                scale = Mathf.Min(s, scale);
            }

            // One scale is set on both axes and replaces the current one; position is not changed.
            disp.scaleX = disp.scaleY = scale;

        }

        /// <summary>
        /// 画面外に消えないように強制移動
        /// </summary>
        /// <param name="disp"></param>
        public static void ForceInStageRect(DisplayObject disp)
        {
            // Bounds are measured in stage coordinates, and only the horizontal axis is checked.
            Rect bounds = disp.getBounds(StageRef).rect;

            float width = StageRef.stageWidth;

            if (bounds.x < 0)
            {
                // Any object that crosses the left edge is moved to x 40, whatever its width.
                disp.x = 40f;
            }
            else if (bounds.x + bounds.width > width)
            {
                // Example: a stageWidth of 1024 and a bounds width of 200 give x = 1024 - 100 - 10
                // = 914.
                disp.x = width - bounds.width * 0.5f - 10;
            }
        }

        public static void DrawMaterial(Material mat, Sprite canvas)
        {
            if (null == canvas)
            {
                return;
            }
            // The canvas is cleared first, so a null material or texture leaves it empty.
            canvas.graphics.clear();

            if (null == mat || null == mat.mainTexture)
            {
                return;
            }
            // Draws the whole texture at its own pixel size.
            canvas.graphics.drawRectUV(mat, new Rect(0, 0, 1f, 1f), new Rect(
                0, 0, mat.mainTexture.width, mat.mainTexture.height)
            );
        }


        public static Rect GetBounds(DisplayObject mc, DisplayObjectContainer container)
        {
            // The bounds are given in the container's coordinate space.
            Rectangle r = mc.getBounds(container);
            return new Rect(r.x, r.y, r.width, r.height);
        }

        /// <summary>
        /// UniSWF内で設定されている縮尺を考慮せず、スレッド内の実サイズ
        /// すごく手間を書けている気はするが仕方ない。描画後にscaleXに設定されるため。
        /// </summary>
        /// <param name="disp"></param>
        /// <returns></returns>
        public static float GetActualWidth(DisplayObject disp)
        {
            if (null == disp)
            {
                return 0f;
            }

            // The parent is kept so that disp can be added back after the measurement.
            DisplayObjectContainer parent = disp.parent;

            float scaleX = disp.scaleX;
            float scaleY = disp.scaleY;
            bool b = disp.visible;

            // disp 親から除去
            RemoveFromDisplayList(disp);

            // The width is read at scale 1, with disp visible and off the display list.
            // RemoveFromDisplayList has also stopped a MovieClip, and it is not restarted here.
            disp.scaleX = disp.scaleY = 1.0f;
            disp.visible = true; //うっかり非表示設定されていたら一瞬表示切り替えされるがしょうがない
            float size = disp.width;
            disp.visible = b;

            disp.scaleX = scaleX;
            disp.scaleY = scaleY;

            if (null != parent)
            {
                // addChild appends, so disp returns as the parent's last child rather than at its
                // old index.
                parent.addChild(disp);
            }

            return size;
        }
    }
}
