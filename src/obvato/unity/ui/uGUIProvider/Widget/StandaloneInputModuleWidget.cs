/*
 * Adds a StandaloneInputModule to a GameObject at construction and exposes its input settings as
 * properties that read and write the module directly.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using obvato.unity.ui.uGUIProvider;
using obvato.unity.ui.uGUIProvider.Core;

namespace obvato.unity.ui.uGUIProvider.Widget
{
    public class StandaloneInputModuleWidget : IStandaloneInputModule
    {
        public StandaloneInputModuleWidget(GameObject gameObject)
        {
            StandaloneInputModuleScript = gameObject.AddComponent<StandaloneInputModule>();
        }

        /// <summary>
        /// Settable; replacing it changes which module the properties touch but does not remove the
        /// component added in the constructor.
        /// </summary>
        public StandaloneInputModule StandaloneInputModuleScript { get; set; }

        /// <summary>
        /// Axis and button names must match entries in the project's Input Manager, because the
        /// module reads input through these names.
        /// </summary>
        public string HorizontalAxis
        {
            get
            {
                return StandaloneInputModuleScript.horizontalAxis;
            }

            set
            {
                StandaloneInputModuleScript.horizontalAxis = value;
            }
        }

        public string VerticalAxis
        {
            get
            {
                return StandaloneInputModuleScript.verticalAxis;
            }

            set
            {
                StandaloneInputModuleScript.verticalAxis = value;
            }
        }

        public string SubmitButton
        {
            get
            {
                return StandaloneInputModuleScript.submitButton;
            }

            set
            {
                StandaloneInputModuleScript.submitButton = value;
            }
        }

        public string CancelButton
        {
            get
            {
                return StandaloneInputModuleScript.cancelButton;
            }

            set
            {
                StandaloneInputModuleScript.cancelButton = value;
            }
        }

        /// <summary>
        /// Limits how many navigation actions per second come from held keys or sticks.
        /// </summary>
        public float InputActionsPerSecond
        {
            get
            {
                return StandaloneInputModuleScript.inputActionsPerSecond;
            }

            set
            {
                StandaloneInputModuleScript.inputActionsPerSecond = value;
            }
        }

        /// <summary>
        /// Reads and writes forceModuleActive, which keeps the module active whatever the device.
        /// </summary>
        public bool AllowActivationOnMobileDevice
        {
            get
            {
                return StandaloneInputModuleScript.forceModuleActive;
            }

            set
            {
                StandaloneInputModuleScript.forceModuleActive = value;
            }
        }

    }
}
