/*
 * Adds an EventSystem to a GameObject at construction and forwards three of its settings as
 * properties.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using obvato.unity.ui.uGUIProvider;
using obvato.unity.ui.uGUIProvider.Core;

namespace obvato.unity.ui.uGUIProvider.Widget
{
    public class EventSystemWidget : IEventSystem
    {


        public EventSystemWidget(GameObject gameObject)
        {
            EventSystemScript = gameObject.AddComponent<EventSystem>();
        }

        /// <summary>
        /// Settable: assigning another EventSystem redirects the properties but leaves the one
        /// added by the constructor on its GameObject.
        /// </summary>
        public EventSystem EventSystemScript { get; set; }

        public GameObject FirstSelectedGameObject
        {
            get
            {
                return EventSystemScript.firstSelectedGameObject;
            }

            set
            {
                EventSystemScript.firstSelectedGameObject = value;
            }
        }

        /// <summary>
        /// When false, the EventSystem sends no move, submit or cancel navigation events.
        /// </summary>
        public bool SendNavigationEvents
        {
            get
            {
                return EventSystemScript.sendNavigationEvents;
            }

            set
            {
                EventSystemScript.sendNavigationEvents = value;
            }
        }

        /// <summary>
        /// The number of pixels a pointer must move before the EventSystem treats the gesture as a
        /// drag.
        /// </summary>
        public int PixelDragThreshold
        {
            get
            {
                return EventSystemScript.pixelDragThreshold;
            }

            set
            {
                EventSystemScript.pixelDragThreshold = value;
            }
        }
    }
}
