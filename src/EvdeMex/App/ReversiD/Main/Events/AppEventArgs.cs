/*
 * Base event data carrying an optional APIError. A failure is reported only when an error object
 * is present and its IsError is true, so the parameterless constructor yields a success.
 */
using System;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Events
{

    public class AppEventArgs : EventArgs
    {

        public APIError APIError;

        public AppEventArgs() : base()
        {
        }

        public AppEventArgs(APIError error)
        {
            this.APIError = error;
        }

        /// <summary>
        /// IsSucceedAPI is always the negation of IsFailureAPI, so it follows any override of that
        /// property.
        /// </summary>
        public Boolean IsSucceedAPI { get { return !IsFailureAPI; }
        }

        public virtual Boolean IsFailureAPI
        {
            get
            {
                // An APIError whose IsError is false still counts as success.
                return this.APIError != null && this.APIError.IsError;
            }
        }

        // --

        public override string ToString()
        {
            return string.Format("[AppEvent: IsSucceedAPI={0}, IsFailureAPI={1}]", IsSucceedAPI, IsFailureAPI);
        }


    }
}
