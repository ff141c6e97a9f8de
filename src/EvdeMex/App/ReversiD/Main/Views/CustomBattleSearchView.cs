/*
 * Builds the custom battle search screen from a linked asset: an ID search with its own input, a
 * detail search with a name input, eight pulldown rows that each show a text value, and a bonus
 * checkbox. The view only displays values and forwards presses. Each pulldown and search button
 * calls the callback stored by its matching Add...Callback method, and the caller pushes the
 * chosen value back through the matching Update... method. Text inputs report focus so the active
 * keyboard can be closed, and Destroy tears down buttons, inputs, deck icons and callbacks before
 * the base teardown.
 */
using System;
using System.Collections.Generic;

using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.UIControls;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// カスタムバトル検索画面のView.
    /// </summary>
    public class CustomBattleSearchView : AppDisplayObjectContainer
    {
        /// <summary>
        /// Two search triggers: the ID one passes the ID input's text to its callback, and the
        /// detail one calls its callback with no arguments.
        /// </summary>
        private UIShiftDownButton mIdSearch_btn;
        private UIShiftDownButton mDetailSearch_btn;
        private CustomBattleInputIdView mIdInput_mc;
        private CustomBattleInputNameView mNameInput_mc;
        /// <summary>
        /// The input view that most recently gained focus; it is null until one does and is reset
        /// to null when its keyboard is closed.
        /// </summary>
        private InputTextView mActiveInput_mc;

        /// <summary>
        /// Each pulldown row pairs a text field, created by AddPulldownText inside the pulldown
        /// clip, with a button on that same clip that fires the row's callback.
        /// </summary>
        private UnityTTFBitmapTextField mBetType_txt;
        private UIButton mBetType_btn;

        private UnityTTFBitmapTextField mMinCapacity_txt;
        private UIButton mMinCapacity_btn;

        private UnityTTFBitmapTextField mMaxCapacity_txt;
        private UIButton mMaxCapacity_btn;

        private UnityTTFBitmapTextField mMinDeckCost_txt;
        private UIButton mMinDeckCost_btn;

        private UnityTTFBitmapTextField mMaxDeckCost_txt;
        private UIButton mMaxDeckCost_btn;

        /// <summary>
        /// Container the deck type icons are added to; mDeckTypeIcons tracks them so UpdateDeckType
        /// can remove the previous set before adding a new one.
        /// </summary>
        private MovieClip mDeckTypePulldown_mc;
        private List<DisplayObject> mDeckTypeIcons = new List<DisplayObject>();
        private UnityTTFBitmapTextField mDeckType_txt;
        private UIButton mDeckType_btn;

        private UnityTTFBitmapTextField mTag_txt;
        private UIButton mTag_btn;

        private UnityTTFBitmapTextField mEntryRemain_txt;
        private UIButton mEntryRemain_btn;

        /// <summary>
        /// Checkbox clip whose current frame holds the bonus state read and written by IsBonus.
        /// </summary>
        private MovieClip mBonusCheck_mc;
        private UIButton mBonusCheck_btn;

        /// <summary>
        /// Each callback is set by its Add...Callback method, replacing any earlier one, and is
        /// skipped when null; Destroy clears them all.
        /// </summary>
        private Action<string> mIdSearchCallback;
        private Action mDetailSearchCallback;
        private Action mBetTypeCallback;
        private Action mMinCapacityCallback;
        private Action mMaxCapacityCallback;
        private Action mMinDeckCostCallback;
        private Action mMaxDeckCostCallback;
        private Action mDeckTypeCallback;
        private Action mTagCallback;
        private Action mEntryRemainCallback;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public CustomBattleSearchView()
        {
            // Every child and button is built here, so the Update methods and properties can be
            // used as soon as the view exists.
            AddChildren();
        }

        /// <summary>
        /// IDで検索を押した時のコールバック登録処理.
        /// </summary>
        /// <param name="callback">押された時のコールバック.</param>
        public void AddIdSearchCallback(Action<string> callback)
        {
            // Only one callback is kept, so a later call replaces it; it receives the ID input's
            // text at the moment of the press.
            mIdSearchCallback = callback;
        }

        /// <summary>
        /// 詳細条件で検索を押した時のコールバック登録処理.
        /// </summary>
        /// <param name="callback">押された時のコールバック.</param>
        public void AddDetailSearchCallback(Action callback)
        {
            mDetailSearchCallback = callback;
        }

        /// <summary>
        /// バトルIDのプロパティ.
        /// </summary>
        /// <value>カスタムバトルバトルID.</value>
        public string BattleId
        {
            get
            {
                return mIdInput_mc.Text;
            }
            set
            {
                // Null is turned into an empty string before it reaches the input.
                mIdInput_mc.Text = (value == null) ? string.Empty : value;
            }
        }

        /// <summary>
        /// 名前の文字列プロパティ.
        /// </summary>
        /// <value>検索条件の名前.</value>
        public string Name
        {
            get
            {
                return mNameInput_mc.Text;
            }
            set
            {
                // Same null handling as BattleId, applied to the name input.
                mNameInput_mc.Text = (value == null) ? string.Empty : value;
            }
        }

        /// <summary>
        /// バトル形態表示を変更する処理.
        /// </summary>
        /// <param name="betType">変更するバトル形態.</param>
        public void UpdateBetType(CustomBattleBetType betType)
        {
            // Shows the display name that the bet type value supplies through GetTypeName.
            mBetType_txt.text = betType.GetTypeName();
        }

        /// <summary>
        /// バトル形態のコールバック登録処理.
        /// </summary>
        /// <param name="callback">バトル形態のコールバック.</param>
        public void AddBetTypeCallback(Action callback)
        {
            mBetTypeCallback = callback;
        }

        /// <summary>
        /// 定員下限の表示を変更する.
        /// </summary>
        /// <param name="capacity">定員下限の値.</param>
        public void UpdateMinCapacity(int capacity)
        {
            // The number is shown as plain decimal text, e.g. 4 becomes "4"; no range is checked
            // here.
            mMinCapacity_txt.text = capacity.ToString();
        }

        /// <summary>
        /// 定員下限のコールバックを登録する.
        /// </summary>
        /// <param name="callback">定員下限のコールバック.</param>
        public void AddMinCapacityCallback(Action callback)
        {
            mMinCapacityCallback = callback;
        }

        /// <summary>
        /// 定員上限の表示を変更する.
        /// </summary>
        /// <param name="capacity">定員上限の値.</param>
        public void UpdateMaxCapacity(int capacity)
        {
            mMaxCapacity_txt.text = capacity.ToString();
        }

        /// <summary>
        /// 定員上限のコールバックを登録する.
        /// </summary>
        /// <param name="callback">定員上限のコールバック.</param>
        public void AddMaxCapacityCallback(Action callback)
        {
            mMaxCapacityCallback = callback;
        }

        /// <summary>
        /// デッキコスト下半分の表示を変更する.
        /// </summary>
        /// <param name="deckCost">変更デッキコスト下半分の値.</param>
        public void UpdateMinDeckCost(int deckCost)
        {
            mMinDeckCost_txt.text = deckCost.ToString();
        }

        /// <summary>
        /// デッキコスト下半分のコールバック登録処理.
        /// </summary>
        /// <param name="callback">デッキコスト下半分のコールバック.</param>
        public void AddMinDeckCostCallback(Action callback)
        {
            mMinDeckCostCallback = callback;
        }

        /// <summary>
        /// デッキコスト上半分の表示を変更する.
        /// </summary>
        /// <param name="deckCost">デッキコスト上半分の変更値.</param>
        public void UpdateMaxDeckCost(int deckCost)
        {
            mMaxDeckCost_txt.text = deckCost.ToString();
        }

        /// <summary>
        /// デッキコスト上半分のコールバック登録処理.
        /// </summary>
        /// <param name="callback">デッキコスト上半分のコールバック.</param>
        public void AddMaxDeckCostCallback(Action callback)
        {
            mMaxDeckCostCallback = callback;
        }

        /// <summary>
        /// デッキのアイコンを設定する表示処理.
        /// </summary>
        /// <param name="deckMasterList">設定するデッキ.</param>
        public void UpdateDeckType(List<DeckMaster> deckMasterList)
        {
            // A null or empty list shows the unspecified label, and a non-empty list blanks the
            // label so the icons stand alone.
            mDeckType_txt.text = (deckMasterList == null || deckMasterList.Count == 0) ? "不指定" : string.Empty;
            // The old icons are removed from the pulldown first, so each call shows only the new
            // list.
            for (int i = 0; i < mDeckTypeIcons.Count; i++)
            {
                mDeckTypePulldown_mc.removeChild(mDeckTypeIcons[i]);
            }
            mDeckTypeIcons.Clear();

            // Null skips adding icons, which is how Destroy clears them.
            if (deckMasterList != null)
            {
                const float START_X = 20f;
                const float START_Y = 20f;
                const float MARGIN_X = 10f;
                for (int i = 0; i < deckMasterList.Count; i++)
                {
                    var DeckIcon_mc = SelectMenuIconFactory.DeckMasterAt(deckMasterList[i]);
                    mDeckTypePulldown_mc.addChild(DeckIcon_mc);
                    // Icons sit in one row starting at x = 20 with a 10 gap, e.g. icons 80 wide
                    // land at x = 20, 110 and 200.
                    DeckIcon_mc.x = START_X + (DeckIcon_mc.width + MARGIN_X) * i;
                    DeckIcon_mc.y = START_Y;
                    // Tracked so the next call, or Destroy, can remove them again.
                    mDeckTypeIcons.Add(DeckIcon_mc);
                }
            }
        }

        /// <summary>
        /// デッキのコールバック登録処理.
        /// </summary>
        /// <param name="callback">デッキのコールバック.</param>
        public void AddDeckTypeCallback(Action callback)
        {
            mDeckTypeCallback = callback;
        }

        /// <summary>
        /// タグ表示変更処理.
        /// </summary>
        /// <param name="tag">変更タグ.</param>
        public void UpdateTag(CustomBattleTagType tag)
        {
            mTag_txt.text = tag.GetTypeName();
        }

        /// <summary>
        /// タグのコールバック登録処理.
        /// </summary>
        /// <param name="callback">タグのコールバック.</param>
        public void AddTagCallback(Action callback)
        {
            mTagCallback = callback;
        }

        /// <summary>
        /// 終了判定日時の表示変更処理.
        /// </summary>
        /// <param name="minutes">終了まで後何分表示.</param>
        public void UpdateEntryRemain(int[] minutes)
        {
            // Expects at least two entries and shows the second before the first, e.g. {30, 10}
            // reads "10〜30分".
            mEntryRemain_txt.text = minutes[1] + "〜" + minutes[0] + "分";
        }

        /// <summary>
        /// 終了判定日時のコールバック登録処理.
        /// </summary>
        /// <param name="callback">終了判定日時のコールバック.</param>
        public void AddEntryRemainCallback(Action callback)
        {
            mEntryRemainCallback = callback;
        }

        /// <summary>
        /// ボーナスのプロパティ.
        /// </summary>
        /// <value>ボーナス対象フラグ.</value>
        public bool IsBonus
        {
            get
            {
                // Frame 2 of the checkbox clip means checked, and any other frame means unchecked.
                return mBonusCheck_mc.currentFrame == 2;
            }
            set
            {
                // Frame 2 for true and frame 1 for false, matching the getter.
                mBonusCheck_mc.gotoAndStop(value ? 2 : 1);
            }
        }

        /// <summary>
        /// アクティブキーボードが表示されたら閉じる処理.
        /// </summary>
        public void CloseActiveKeyboard()
        {
            // Does nothing when no input has gained focus since the last close.
            if (mActiveInput_mc != null)
            {
                mActiveInput_mc.CloseKeyboard();
                // Cleared so a second call doesn't close the same keyboard again.
                mActiveInput_mc = null;
            }
        }

        /// <summary>
        /// 破棄処理.
        /// </summary>
        public override void Destroy()
        {
            // Runs first, while mActiveInput_mc still points to an input view that is destroyed
            // below.
            CloseActiveKeyboard();

            // Each member is null-checked, destroyed and then nulled, so a second pass through
            // Destroy skips it.
            if (mIdSearch_btn != null)
            {
                mIdSearch_btn.Destroy();
                mIdSearch_btn = null;
            }

            if (mDetailSearch_btn != null)
            {
                mDetailSearch_btn.Destroy();
                mDetailSearch_btn = null;
            }

            if (mIdInput_mc != null)
            {
                mIdInput_mc.Destroy();
                mIdInput_mc = null;
            }

            if (mNameInput_mc != null)
            {
                mNameInput_mc.Destroy();
                mNameInput_mc = null;
            }

            if (mBetType_btn != null)
            {
                mBetType_btn.Destroy();
                mBetType_btn = null;
            }

            if (mMinCapacity_btn != null)
            {
                mMinCapacity_btn.Destroy();
                mMinCapacity_btn = null;
            }

            if (mMaxCapacity_btn != null)
            {
                mMaxCapacity_btn.Destroy();
                mMaxCapacity_btn = null;
            }

            if (mMinDeckCost_btn != null)
            {
                mMinDeckCost_btn.Destroy();
                mMinDeckCost_btn = null;
            }

            if (mMaxDeckCost_btn != null)
            {
                mMaxDeckCost_btn.Destroy();
                mMaxDeckCost_btn = null;
            }

            if (mDeckType_btn != null)
            {
                mDeckType_btn.Destroy();
                mDeckType_btn = null;
            }

            if (mTag_btn != null)
            {
                mTag_btn.Destroy();
                mTag_btn = null;
            }

            if (mEntryRemain_btn != null)
            {
                mEntryRemain_btn.Destroy();
                mEntryRemain_btn = null;
            }

            if (mBonusCheck_btn != null)
            {
                mBonusCheck_btn.Destroy();
                mBonusCheck_btn = null;
            }

            // Passing null removes every deck icon from the pulldown without adding new ones.
            UpdateDeckType(null);

            // With the callbacks nulled, any button handler that still runs finds null and calls
            // nothing.
            mIdSearchCallback = null;
            mDetailSearchCallback = null;
            mBetTypeCallback = null;
            mMinCapacityCallback = null;
            mMaxCapacityCallback = null;
            mMinDeckCostCallback = null;
            mMaxDeckCostCallback = null;
            mDeckTypeCallback = null;
            mTagCallback = null;
            mEntryRemainCallback = null;

            base.Destroy();
        }

        private void AddChildren()
        {
            // stopAll halts the asset's timelines, so frames such as the bonus checkbox change
            // only through gotoAndStop.
            var asset_mc = Assets.LinkageSWF.CreateMovieClip(Assets.LinkageSWF.CUSTOM_BATTLE_DETAIL, "SearchView");
            asset_mc.stopAll();
            // The lookups below read from mAsset_mc, so the asset is added first.
            AddAsset(asset_mc);

            // Two title ribbons come from the same linkage and are placed at the layout marker
            // clips; addChildAt index 0 puts each beneath the asset's existing children.
            var infoTitleRibbon_mc = Assets.LinkageSWF.CreateMovieClip(Assets.LinkageSWF.MENU, "CustomBattleTitleRibbon");
            var infoTitleRibbonLayout_mc = AsMovieClip(mAsset_mc, "id_ribbon_layout");
            mAsset_mc.addChildAt(infoTitleRibbon_mc, 0);
            infoTitleRibbon_mc.x = infoTitleRibbonLayout_mc.x;
            infoTitleRibbon_mc.y = infoTitleRibbonLayout_mc.y;

            var otherTitleRibbon_mc = Assets.LinkageSWF.CreateMovieClip(Assets.LinkageSWF.MENU, "CustomBattleTitleRibbon");
            var otherTitleRibbonLayout_mc = AsMovieClip(mAsset_mc, "other_ribbon_layout");
            mAsset_mc.addChildAt(otherTitleRibbon_mc, 0);
            otherTitleRibbon_mc.x = otherTitleRibbonLayout_mc.x;
            otherTitleRibbon_mc.y = otherTitleRibbonLayout_mc.y;

            var idSearchBtn_mc = AsMovieClip(mAsset_mc, "id_search_btn");
            mIdSearch_btn = new UIShiftDownButton(
                idSearchBtn_mc,
                (sender) =>
                {
                    // The input check guards against a press arriving after Destroy has nulled the
                    // input.
                    if (mIdSearchCallback != null && mIdInput_mc != null)
                    {
                        mIdSearchCallback(mIdInput_mc.Text);
                    }
                });

            var otherSearchBtn_mc = AsMovieClip(mAsset_mc, "other_search_btn");
            mDetailSearch_btn = new UIShiftDownButton(
                otherSearchBtn_mc,
                (sender) =>
                {
                    if (mDetailSearchCallback != null)
                    {
                        mDetailSearchCallback();
                    }
                });

            // Each input view wraps a clip from the asset, is added back to the asset and is then
            // wired for focus tracking.
            var idInput_mc = AsMovieClip(mAsset_mc, "id_input_mc");
            mIdInput_mc = new CustomBattleInputIdView(idInput_mc);
            mAsset_mc.addChild(mIdInput_mc);
            SetupInputField(mIdInput_mc);

            var nameInput_mc = AsMovieClip(mAsset_mc, "name_input_mc");
            mNameInput_mc = new CustomBattleInputNameView(nameInput_mc);
            mAsset_mc.addChild(mNameInput_mc);
            SetupInputField(mNameInput_mc);

            // Every pulldown below follows one pattern: look up the clip, add its text field, then
            // turn the whole clip into a button that fires the row's callback.
            var pulldown1 = AsMovieClip(mAsset_mc, "type_pulldown_mc");
            mBetType_txt = AddPulldownText(pulldown1);
            mBetType_btn = new UIButton(
                pulldown1,
                (sender) =>
                {
                    if (mBetTypeCallback != null)
                    {
                        mBetTypeCallback();
                    }
                });

            var pulldown2 = AsMovieClip(mAsset_mc, "capacitymin_pulldown_mc");
            mMinCapacity_txt = AddPulldownText(pulldown2);
            mMinCapacity_btn = new UIButton(
                pulldown2,
                (sender) =>
                {
                    if (mMinCapacityCallback != null)
                    {
                        mMinCapacityCallback();
                    }
                });

            var pulldown3 = AsMovieClip(mAsset_mc, "capacitymax_pulldown_mc");
            mMaxCapacity_txt = AddPulldownText(pulldown3);
            mMaxCapacity_btn = new UIButton(
                pulldown3,
                (sender) =>
                {
                    if (mMaxCapacityCallback != null)
                    {
                        mMaxCapacityCallback();
                    }
                });

            var pulldown4 = AsMovieClip(mAsset_mc, "deckcostmin_pulldown_mc");
            mMinDeckCost_txt = AddPulldownText(pulldown4);
            mMinDeckCost_btn = new UIButton(
                pulldown4,
                (sender) =>
                {
                    if (mMinDeckCostCallback != null)
                    {
                        mMinDeckCostCallback();
                    }
                });

            var pulldown5 = AsMovieClip(mAsset_mc, "deckcostmax_pulldown_mc");
            mMaxDeckCost_txt = AddPulldownText(pulldown5);
            mMaxDeckCost_btn = new UIButton(
                pulldown5,
                (sender) =>
                {
                    if (mMaxDeckCostCallback != null)
                    {
                        mMaxDeckCostCallback();
                    }
                });

            // Kept as a field, unlike the other pulldown clips, because UpdateDeckType adds and
            // removes icons on it.
            mDeckTypePulldown_mc = AsMovieClip(mAsset_mc, "decktype_pulldown_mc");
            mDeckType_txt = AddPulldownText(mDeckTypePulldown_mc);
            mDeckType_btn = new UIButton(
                mDeckTypePulldown_mc,
                (sender) =>
                {
                    if (mDeckTypeCallback != null)
                    {
                        mDeckTypeCallback();
                    }
                });

            var pulldown7 = AsMovieClip(mAsset_mc, "tag_pulldown_mc");
            mTag_txt = AddPulldownText(pulldown7);
            mTag_btn = new UIButton(
                pulldown7,
                (sender) =>
                {
                    if (mTagCallback != null)
                    {
                        mTagCallback();
                    }
                });

            var pulldown8 = AsMovieClip(mAsset_mc, "entryremain_pulldown_mc");
            mEntryRemain_txt = AddPulldownText(pulldown8);
            mEntryRemain_btn = new UIButton(
                pulldown8,
                (sender) =>
                {
                    if (mEntryRemainCallback != null)
                    {
                        mEntryRemainCallback();
                    }
                });

            mBonusCheck_mc = AsMovieClip(mAsset_mc, "bonus_check_mc");
            mBonusCheck_btn = new UIButton(
                mBonusCheck_mc,
                (sender) =>
                {
                    // The checkbox handles itself: it flips its own frame and calls no callback,
                    // so callers read IsBonus when they need the value.
                    IsBonus = !IsBonus;
                });
            mBonusCheck_btn.PressedColor = UnityEngine.Color.white;
        }

        private void SetupInputField(InputTextView input_mc)
        {
            // Only focus gains are handled, so the last focused input stays active until
            // CloseActiveKeyboard runs, even after it loses focus.
            input_mc.InputTextFocusEvent += (sender, e) =>
                {
                    if (e.IsFocus)
                    {
                        mActiveInput_mc = input_mc;
                    }
                };
            input_mc.SetUpButtonControl();
        }

        private static UnityTTFBitmapTextField AddPulldownText(MovieClip pulldown_mc)
        {
            // Every pulldown gets the same format: the mincyo font constant, size 48, left
            // aligned.
            var format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_ULTRA_LIGHT, 48, TextFieldAlign.LEFT, false, 1.2f);
            var field = ReversidText.CreateField(format);
            pulldown_mc.addChild(field);
            // The field starts 25 right and 37 down inside the pulldown and is as wide as the
            // pulldown clip.
            field.x = 25;
            field.y = 37;
            field.width = pulldown_mc.width;
            return field;
        }
    }
}
