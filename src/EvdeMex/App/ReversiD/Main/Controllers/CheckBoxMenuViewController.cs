/*
 * A selection menu that accepts only check-box entries.
 */
using EvdeMex.App.ReversiD.Main.Models;
using pumpkin.display;
using System;
using System.Linq;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class CheckBoxMenuViewController : SelectMenuViewController
    {
        public CheckBoxMenuViewController(DisplayObjectContainer container, string title, System.Collections.Generic.List<ISelectMenuInfo> selectMenuInfoList)
            : base(container, title, selectMenuInfoList)
        {
        }

        /// <summary>
        /// CheckBoxMenuViewControllerはチェックボタンのみ有効.
        /// </summary>
        protected override void Validate()
        {
            // Base validation runs first, then any entry that isn't a check box throws. Because
            // the list setter calls Validate, the throw happens as soon as the list is assigned.
            base.Validate();
            var info = SelectMenuInfoList.FirstOrDefault(i => !i.IsCheckBox);
            if (info != null)
            {
                throw new Exception("Exist invalid info." + info);
            }
        }
    }
}
