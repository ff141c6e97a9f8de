/*
 * Turns raw pointer events into either horizontal-drag callbacks or tap and long-tap callbacks. A
 * drag only counts once the pointer has moved more than 50 px horizontally, and its positions are
 * reported as if it had started at the screen centre. A pointer-down starts a timer that Update
 * advances each frame. The press ends at pointer-up or once 0.4 s has passed, whichever comes
 * first, and only one tap result is reported per press. Callbacks are null-checked, so events
 * before Setup are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class BattleTopDragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        UnityAction<Vector2, DragState> m_DragCallback;
        UnityAction<TapState> m_TapCallback;

        /// <summary>
        /// Captured at each OnBeginDrag, so a screen resize during a drag is not picked up until
        /// the next drag.
        /// </summary>
        Vector2 m_ScreenCenterPos;
        Vector2 m_BeginDragPos;

        /// <summary>
        /// Set as soon as Unity begins a drag, even below the threshold; m_Dragging is set only
        /// once the threshold is crossed.
        /// </summary>
        bool m_RawDragging;
        bool m_Dragging;
        public bool IsDragging { get { return m_Dragging; } }

        /// <summary>
        /// -1 means no press is being timed; 0 or more is the seconds elapsed since pointer-down.
        /// </summary>
        float m_PressingAccum = -1;
        const float LONG_PRESS_DURATION = 0.4f;

        const float DRAG_THRESHOLD = 50;

        public void Setup(UnityAction<Vector2, DragState> dragCallback, UnityAction<TapState> tapCallback)
        {
            m_DragCallback = dragCallback;
            m_TapCallback = tapCallback;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            m_RawDragging = true;
            m_BeginDragPos = eventData.position;
            m_ScreenCenterPos = new Vector2(Screen.width / 2f, Screen.height / 2f);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging)
            {
                // Only horizontal distance counts. Moving 60 px right and 200 px down starts a
                // drag, while 40 px right and any vertical distance does not.
                if (Mathf.Abs((eventData.position - m_BeginDragPos).x) > DRAG_THRESHOLD)
                {
                    m_Dragging = true;
                    // Resetting the timer to -1 makes OnTapEnd return early, so neither a tap nor
                    // a long tap follows this drag.
                    m_PressingAccum = -1; // ドラッグ開始したらタップ処理を行わない
                    // Begin reports the screen centre rather than the pointer position, which
                    // matches the origin GetScreenPosFromCenter uses for the later Drag and End
                    // positions.
                    m_DragCallback?.Invoke(m_ScreenCenterPos, DragState.Begin);
                }
            }
            else
            {
                m_DragCallback?.Invoke(GetScreenPosFromCenter(eventData), DragState.Drag);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (m_Dragging)
            {
                m_DragCallback?.Invoke(GetScreenPosFromCenter(eventData), DragState.End);
                m_Dragging = false;
            }
            m_RawDragging = false;
        }

        /// <summary>
        /// Maps the pointer as if the drag had started at the screen centre. On a 1920x1080 screen,
        /// a drag begun at (100,500) with the pointer now at (300,500) yields (960,540)+(200,0) =
        /// (1160,540).
        /// </summary>
        Vector2 GetScreenPosFromCenter(PointerEventData eventData)
        {
            var offsetPos = eventData.position - m_BeginDragPos;
            var screenPos = m_ScreenCenterPos + offsetPos;
            return screenPos;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            m_PressingAccum = 0;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            OnTapEnd();
        }

        void Update()
        {
            if (m_PressingAccum >= 0)
            {
                m_PressingAccum += Time.deltaTime;
                if (m_PressingAccum > LONG_PRESS_DURATION)
                {
                    // The long tap fires while the pointer is still held. OnTapEnd then resets the
                    // timer, so the later pointer-up reports nothing.
                    OnTapEnd();
                }
            }
        }

        void OnTapEnd()
        {
            if (m_PressingAccum < 0) return;

            if (m_PressingAccum > LONG_PRESS_DURATION)
            {
                // A long tap is suppressed by any drag Unity has begun, even one still under the
                // threshold.
                if (!m_RawDragging)
                {
                    m_TapCallback?.Invoke(TapState.LongTap);
                }
            }
            else
            {
                // A short tap is suppressed only by a drag that crossed the threshold.
                if (!m_Dragging)
                {
                    m_TapCallback?.Invoke(TapState.Tap);
                }
            }
            m_PressingAccum = -1;
        }
    }
}
