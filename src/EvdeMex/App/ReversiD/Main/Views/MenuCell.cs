/*
 * Shows one menu entry: a label clip picked by name from the MENU library, an optional NEW icon,
 * and a button that covers the whole cell. Update takes a pair of a Content key and a linkage
 * name. It swaps the label, sets whether the button is enabled, and adds or removes the icon. The
 * pair is kept in Menu so callers can tell which entry the cell holds.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.UIControls;
using pumpkin.display;
using pumpkin.events;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class MenuCell : AbstractCell
    {
        // セルのサイズ
        public static readonly Vector2 CELL_SIZE = new Vector2(967, 185);
        // ボーダーのサイズ
        public static readonly Vector2 BORDER_SIZE = new Vector2(767, 60);

        private UIShiftDownButton mButton;
        private MovieClip mLabel_mc;
        /// <summary>
        /// Holds the NEW icon while one is shown, and is null otherwise.
        /// </summary>
        private DisplayObjectContainer mFlag_mc;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="selectedCallback"></param>
        public MenuCell(Action<ITableCell> selectedCallback) : base(selectedCallback)
        {
            AddChildren();
            Layout();
        }

        /// <summary>
        /// 破壊メソッド
        /// </summary>
        public override void Destroy()
        {
            mButton.Destroy();
            base.Destroy();
        }

        /// <summary>
        /// 表示を更新する
        /// </summary>
        /// <param name="menu"></param>
        /// <param name="isNew"></param>
        public void Update(KeyValuePair<Content, string> menu, bool isNew = false)
        {
            Menu = menu;

            // GIFT_LIST_MENU_CONTENT is the only key that disables the button; every other key
            // enables it. Both paths replace the label.
            switch (Menu.Key)
            {
                case Content.GIFT_LIST_MENU_CONTENT:
                    AddLabel(menu.Value);
                    mButton.Enabled = false;
                    break;
                default:
                    AddLabel(menu.Value);
                    mButton.Enabled = true;
                    break;
            }

            // isNew defaults to false, so a plain Update clears any icon left from an earlier
            // call.
            if (isNew)
            {
                AddNewIcon();
            }
            else
            {
                RemoveFlag();
            }
        }

        /// <summary>
        /// 内容番号
        /// </summary>
        public KeyValuePair<Content, string> Menu { get; private set; }


        // =========================
        // プライベートメソッド
        // =========================
        private void AddChildren()
        {
            // 本体のムービークリップ
            AddAsset(new MovieClip());
            // The button wraps the whole asset, so its tap area is the full cell, including labels
            // added later.
            InitButton();
        }

        /// <summary>
        /// メニューのラベルの追加
        /// </summary>
        /// <param name="linkage"></param>
        private void AddLabel(string linkage)
        {
            // The old label is detached first, so repeated updates keep at most one label in the
            // asset.
            RemoveLabel();
            mLabel_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MENU, linkage);
            mAsset_mc.addChild(mLabel_mc);
        }

        /// <summary>
        /// NEWアイコンの追加
        /// </summary>
        private void AddNewIcon()
        {
            // Clearing first keeps at most one icon in the asset.
            RemoveFlag();
            mFlag_mc = new NewIcon(NewIconType.CELL, true);
            // Right-aligns the icon with a 40-pixel margin, measured from the asset's current
            // width, which includes the label. For example, a 967-wide asset and a 100-wide icon
            // give x = 827.
            mFlag_mc.x = mAsset_mc.width - mFlag_mc.width - 40;
            mFlag_mc.y = -10;

            mAsset_mc.addChild(mFlag_mc);
        }

        /// <summary>
        /// メニューのラベルの破壊
        /// </summary>
        private void RemoveLabel()
        {
            if (mLabel_mc != null)
            {
                mAsset_mc.removeChild(mLabel_mc);
                mLabel_mc = null;
            }
        }

        /// <summary>
        /// フラグアイコンの破壊
        /// </summary>
        private void RemoveFlag()
        {
            if (mFlag_mc != null)
            {
                mAsset_mc.removeChild(mFlag_mc);
                mFlag_mc = null;
            }
        }

        private void InitButton()
        {
            mButton = new UIShiftDownButton(mAsset_mc, sender =>
               {
                   SelectPositive();
               });
            mButton.DisabledColor = Color.white;
        }
    }
}
