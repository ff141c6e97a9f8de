/*
 * Gives static access to the main scene's camera layers, each read through
 * MainScene.Instance.LayerInfo on every access rather than cached. It turns mouse and touch input
 * on or off for the 2D overlay cameras, shows or hides the 2D and 3D layer objects, and converts
 * points between screen and world space through UnityUtils. TestGUI draws IMGUI buttons that
 * toggle the layers by hand. The touch methods catch and drop every exception, so a missing layer
 * or camera component leaves input as it was and raises no error.
 */
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
    public static class CameraHelper
    {
        /// <summary>
        /// These track only TestGUI's "all" buttons; they are not read from the objects, so they
        /// can disagree with the real state after other Activate calls.
        /// </summary>
        private static bool actived_2d_all = true;
        private static bool actived_3d_all = false;

        // マウス, タッチの入力有効化
        public static void EnableAllTouch(bool enable)
        {
            // Only Front2D and Back2D are changed; Foreground2D keeps its input setting.
            EnableFront2DTouch(enable);
            EnableBack2DTouch(enable);
        }

        public static void EnableFront2DTouch(bool enable)
        {
            try
            {
                // Any exception from reading Front2D or from EnableTouch is dropped here.
                EnableTouch(Front2D, enable);
            }
            catch (System.Exception)
            {
            }
        }

        public static void EnableBack2DTouch(bool enable)
        {
            try
            {
                EnableTouch(Back2D, enable);
            }
            catch (System.Exception)
            {
            }
        }

        public static void EnableTouch(GameObject gameObject, bool enable)
        {
            try
            {
                // If the component is missing, GetComponent returns null and the exception is
                // caught, so neither setting changes. If this line fails, the enableTouch line
                // never runs.
                gameObject.GetComponent<MovieClipOverlayCameraBehaviour>().enableMouse = enable;
                gameObject.GetComponent<MovieClipOverlayCameraBehaviour>().enableTouch = enable;
            }
            catch (System.Exception)
            {
            }
        }

        public static GameObject Foreground2D
        {
            get { return Layers.Foreground2D; }
        }

        public static GameObject Front2D
        {
            get { return Layers.Front2D; }
        }

        public static GameObject Back2D
        {
            get { return Layers.Back2D; }
        }

        public static GameObject Front3D
        {
            get { return Layers.Front3D; }
        }

        public static GameObject Back3D
        {
            get { return Layers.Back3D; }
        }

        public static Stage Foreground2DStage
        {
            get { return Layers.Foreground2DStage; }
        }

        public static Stage Front2DStage
        {
            get { return Layers.Front2DStage; }
        }

        public static Stage Back2DStage
        {
            get { return Layers.Back2DStage; }
        }

        public static DisplayObjectContainer BgLayer
        {
            // Each of these container properties returns the layer that LayerInfo.LayerAt gives
            // for that MainLayer value.
            get { return Layers.LayerAt(MainLayer.BG); }
        }

        public static DisplayObjectContainer AlertLayer
        {
            get { return Layers.LayerAt(MainLayer.ALERT); }
        }

        public static DisplayObjectContainer ModalLayer
        {
            get { return Layers.LayerAt(MainLayer.MODAL); }
        }

        public static DisplayObjectContainer PvPReadyLayer
        {
            get { return Layers.LayerAt(MainLayer.PVP_READY); }
        }

        public static DisplayObjectContainer UILayer
        {
            get { return Layers.LayerAt(MainLayer.UI); }
        }

        /// <summary>
        /// Every other layer property in this class reads through this one, so they all need
        /// MainScene.Instance to exist.
        /// </summary>
        public static MainSceneLayer Layers
        {
            get { return MainScene.Instance.LayerInfo; }
        }

        public static int Front3DLayer
        {
            // This is the Unity layer index, 0 to 31, of the Front3D GameObject, not a display
            // container.
            get { return Front3D.layer; }
        }

        public static int Back3DLayer
        {
            get { return Back3D.layer; }
        }

        public static void ActivateMain(bool active)
        {
            // This toggles the whole main-scene GameObject rather than a single layer.
            MainScene.Instance.gameObject.SetActive(active);
        }

        public static void Activate3Ds(bool active)
        {
            Front3D.SetActive(active);
            Back3D.SetActive(active);
        }

        public static void Activate2Ds(bool active)
        {
            ActivateFront2D(active);
            ActivateBack2D(active);
            // Unlike EnableAllTouch, this covers all three 2D layers, Foreground2D included.
            ActivateForeground2D(active);
        }

        public static void ActivateFront2D(bool active)
        {
            Front2D.SetActive(active);
        }

        public static void ActivateBack2D(bool active)
        {
            Back2D.SetActive(active);
        }

        public static void ActivateForeground2D(bool active)
        {
            Foreground2D.SetActive(active);
        }

        public static Vector2 ToScreen(float x, float y, Camera camera)
        {
            var worldPoint = new Vector2(x, y);
            // x and y are treated as world coordinates for the given camera.
            return UnityUtils.WorldToScreen(worldPoint, camera);
        }

        public static Vector2 ToScreen(DisplayObject mc, Camera camera, float offsetX = 0, float offsetY = 0)
        {
            // The offsets are added before conversion; for example, mc at (100, 50) with offsetX
            // 10 converts the point (110, 50).
            return ToScreen(mc.x + offsetX, mc.y + offsetY, camera);
        }

        public static Vector3 ToWorld(float x, float y, Camera camera)
        {
            var screenPoint = new Vector2(x, y);
            // Only the screen x and y are passed; the result is whatever Vector3 ScreenToWorld
            // returns.
            return UnityUtils.ScreenToWorld(screenPoint, camera);
        }

        public static void TestGUI()
        {
            // GUI.Button only works when called during OnGUI. The first row uses the stored flags;
            // the second row reads each object's activeSelf.
            if (GUI.Button(new Rect(0, 0, 100, 40), "2D All : " + actived_2d_all))
            {
                actived_2d_all = !actived_2d_all;
                Activate2Ds(actived_2d_all);
            }

            if (GUI.Button(new Rect(100, 0, 100, 40), "3D All : " + actived_3d_all))
            {
                actived_3d_all = !actived_3d_all;
                Activate3Ds(actived_3d_all);
            }

            // Reading activeSelf makes this label and toggle follow the object's real state.
            if (GUI.Button(new Rect(0, 50, 100, 40), "2D Front : " + Front2D.activeSelf))
            {
                ActivateFront2D(!Front2D.activeSelf);
            }

            if (GUI.Button(new Rect(100, 50, 100, 40), "2D Back : " + Back2D.activeSelf))
            {
                ActivateBack2D(!Back2D.activeSelf);
            }

            if (GUI.Button(new Rect(200, 50, 100, 40), "2D Fore : " + Foreground2D.activeSelf))
            {
                ActivateForeground2D(!Foreground2D.activeSelf);
            }
        }
    }
}
