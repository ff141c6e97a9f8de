/*
 * Static helpers that construct canvases, components and widgets, and that destroy the scene's
 * event system and canvases.
 */
using UnityEngine;
using UnityEngine.UI;
using obvato.unity.ui.uGUIProvider.Widget;
using obvato.unity.ui.uGUIProvider.Component;
namespace obvato.unity.ui.uGUIProvider
{
    public class nGUIUtils
    {
        public nGUIUtils()
        {

        }

        /// <summary>
        /// nGUI.Canvasオブジェクトの生成初期化
        /// </summary>
        public static uGUICanvas Initialize()
        {
            uGUICanvas canvasComponent = new uGUICanvas();
            return canvasComponent;
        }

        /// <summary>
        /// uGUIComponentプロバイダー
        /// </summary>
        public static T Build<T>() where T : new()
        {
            return new T();
        }

        /// <summary>
        /// uGUIWidgetプロバイダー
        /// </summary>
        public static T Build<T, Canvas>(Canvas canvas)
        {
            // Canvas here is the method's type parameter, not UnityEngine.Canvas. The method finds
            // T's public constructor that takes that type, so Build<uGUIText, GameObject>(go) runs
            // new uGUIText(go). If no such constructor exists, GetConstructor returns null and
            // Invoke throws.
            return (T)typeof(T).GetConstructor(new System.Type[] { typeof(Canvas) }).Invoke(new object[] { canvas });
        }

        /// <summary>
        /// UGUIオブジェクトを破棄する
        /// </summary>
        public static void DestroyUGUIObject()
        {
            // Find matches by name and returns one active object only; Destroy takes effect at the
            // end of the frame.
            GameObject eventSystem = GameObject.Find("EventSystem");
            if (eventSystem != null)
            {
                GameObject.Destroy(eventSystem);
            }

            Canvas[] canvases = GameObject.FindObjectsOfType<Canvas>();

            for (int i = 0; i < canvases.Length; i++)
            {
                GameObject.Destroy(canvases[i].gameObject);
            }
        }
    }
}
