/*
 * Insets a RectTransform vertically by header and footer heights that are given at a 1024-unit
 * reference width and scaled to the rect's actual width. Awake caches the RectTransform and Start
 * applies the insets. Each property setter reapplies them only when its value changes, and all of
 * this also runs in edit mode.
 */
using EvdeMex.App.ReversiD.UGUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EvdeMex.App.ReversiD.UGUI
{
    [ExecuteInEditMode]
    public class UIContent : MonoBehaviour
    {
        public float preferredHeaderHeight
        {
            get
            {
                return m_preferredHeaderHeight;
            }

            // A setter that changes the value before Awake runs reaches UpdateRect with a null
            // m_RectTransform.
            set
            {
                if (m_preferredHeaderHeight != value)
                {
                    m_preferredHeaderHeight = value;
                    UpdateRect();
                }
            }
        }

        public float preferredFooterHeight
        {
            get
            {
                return m_preferredFooterHeight;
            }

            set
            {
                if (m_preferredFooterHeight != value)
                {
                    m_preferredFooterHeight = value;
                    UpdateRect();
                }
            }
        }

        private RectTransform m_RectTransform;

        [SerializeField] private float m_preferredHeaderHeight;
        [SerializeField] private float m_preferredFooterHeight;

        private static float ORIGINAL_WIDTH = 1024;

        private void Awake()
        {
            m_RectTransform = GetComponent<RectTransform>();
        }

        private void Start()
        {
            UpdateRect();
        }

        /// <summary>
        /// Example: a 512-wide rect gives a ratio of 0.5, so header 100 and footer 50 put the
        /// bottom edge 25 above its anchor and the top edge 50 below its anchor. Horizontal offsets
        /// are left unchanged.
        /// </summary>
        private void UpdateRect()
        {
            var ratio = m_RectTransform.rect.width / ORIGINAL_WIDTH;
            var headerHeight = m_preferredHeaderHeight * ratio;
            var footerHeight = m_preferredFooterHeight * ratio;
            m_RectTransform.offsetMin = new Vector2(m_RectTransform.offsetMin.x, footerHeight);
            m_RectTransform.offsetMax = new Vector2(m_RectTransform.offsetMax.x, -headerHeight);
        }
    }
}
