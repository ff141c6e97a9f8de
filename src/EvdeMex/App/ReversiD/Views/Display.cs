/*
 * Base container that can wrap one child and exposes Show and Hide as coroutines; each sets
 * visibility and alpha at once and then yields for a single frame.
 */
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Views
{
    public class Display : DisplayObjectContainer, IDisplay
    {
        private DisplayObject _child;

        public Display(DisplayObject child = null) : base()
        {
            Initialize(child);
        }

        public DisplayObject Child
        {
            get { return _child; }
        }

        public void Initialize(DisplayObject child)
        {
            // Stores the child even when it is null; only a non-null child is added to this
            // container.
            _child = child;
            if (_child != null)
                addChild(_child);
        }

        public virtual System.Collections.IEnumerator Show()
        {
            visible = true;
            alpha = 1;
            yield return null;
        }

        public virtual System.Collections.IEnumerator Hide()
        {
            visible = false;
            alpha = 0;
            yield return null;
        }

        public virtual void Destroy()
        {
            // Removal from the display list is delegated to UniSWFUtils.
            UniSWFUtils.RemoveFromDisplayList(this);
        }
        
    }
}
