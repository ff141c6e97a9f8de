/*
 * Base for rule labels drawn on an AppDisplayObjectContainer. It supplies the spacing that
 * subclasses put between the parts of a label, and it reports whether anything visible was drawn.
 */
using UnityEngine;

using pumpkin.display;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public abstract class AbstractRuleLabel : AppDisplayObjectContainer
    {
        // ======================================================================================
        // フィールド

        protected readonly float LABEL_SPACING = 8f;

        // ======================================================================================
        // プロパティ

        protected AbstractRuleLabel()
        {
        }

        public bool Exists
        {
            // A label counts as existing once any child gives the container a positive width; an
            // empty or fully cleared label has width 0.
            get { return width > 0; }
        }
    }
}
