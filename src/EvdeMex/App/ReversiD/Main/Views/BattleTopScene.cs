/*
 * Holds the battle-top scene's centre area, its 2D and 3D cameras with their content roots, and a
 * UI raycaster whose enabled flag decides whether this canvas receives pointer hits.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class BattleTopScene : MonoBehaviour
    {
        public RectTransform CenterArea;
        public Camera Camera2D;
        public Transform Content2D;
        public Camera Camera3D;
        public Transform Content3D;

        [SerializeField]
        GraphicRaycaster m_GraphicRaycaster;
        /// <summary>
        /// Setting this to false stops the raycaster from hit-testing, so this canvas's UI gets no
        /// pointer events.
        /// </summary>
        public bool RaycastEnabled
        {
            get
            {
                return m_GraphicRaycaster.enabled;
            }
            set
            {
                m_GraphicRaycaster.enabled = value;
            }
        }

        public void EnableCameras(bool state)
        {
            // Both cameras are always switched together.
            Camera2D.enabled = Camera3D.enabled = state;
        }
    }
}
