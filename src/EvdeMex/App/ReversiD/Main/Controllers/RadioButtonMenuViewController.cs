/*
 * A selection menu that accepts only radio-button entries, on top of the base rule that keeps a
 * single radio checked.
 */
using EvdeMex.App.ReversiD.Main.Models;
using pumpkin.display;
using System;
using System.Linq;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class RadioButtonMenuViewController : SelectMenuViewController
    {
        public RadioButtonMenuViewController(DisplayObjectContainer container)
            : base(container)
        {
        }

        public RadioButtonMenuViewController(DisplayObjectContainer container, string title, System.Collections.Generic.List<ISelectMenuInfo> selectMenuInfoList)
            : base(container, title, selectMenuInfoList)
        {
        }

        /// <summary>
        /// RadioButtonMenuViewControllerはラジオボタンのみ有効.
        /// </summary>
        protected override void Validate()
        {
            // The base call first keeps only the first checked radio. Any non-radio entry then
            // throws, at list assignment because the setter calls Validate.
            base.Validate();
            var info = SelectMenuInfoList.FirstOrDefault(i => !i.IsRadio);
            if (info != null)
            {
                throw new Exception("Exist invalid info." + info.Title);
            }
        }
    }
}
