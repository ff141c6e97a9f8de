/*
 * Drives the form for creating a custom battle, built from the "CreateView" SWF asset. The view
 * holds no form state of its own beyond what its input fields and labels show. The owner pushes
 * values in through the Update methods and registers one handler per control through the
 * Add*Callback methods; each UI event only forwards to that handler. Name, password and capacity
 * are read back from the input fields through properties. The input that last gained focus is
 * remembered so its keyboard can be closed, and Destroy tears everything down in an order that
 * keeps the pulldown and board clips usable while icons are removed.
 */
using System;
using System.Collections.Generic;

using pumpkin.text;
using pumpkin.display;
using pumpkin.swf;

using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.UIControls;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// 開催状態の表示
    /// </summary>
    public class CustomBattleCreateView : AppDisplayObjectContainer
    {
        /// <summary>
        /// Tab strip for the bet type; its selection change is forwarded to mBetTypeCallback.
        /// </summary>
        TabView mBetTypeTab_mc;
        /// <summary>
        /// Icons currently shown inside the deck-type pulldown, kept so the next UpdateDeckType can
        /// remove them.
        /// </summary>
        List<DisplayObject> mDeckTypeIcons = new List<DisplayObject>();
        /// <summary>
        /// The three board cell clips cell_0_mc to cell_2_mc, in index order, matching positions in
        /// the list passed to UpdateBoardCells.
        /// </summary>
        List<MovieClip> mBoardCellList = new List<MovieClip>();
        /// <summary>
        /// Board icon per cell clip. The icon lives beside the cell in the cell's parent, not
        /// inside it, and is looked up here by the cell.
        /// </summary>
        Dictionary<MovieClip, BattleBoardView> mBoardIconViews = new Dictionary<MovieClip, BattleBoardView>();

        CustomBattleInputNameView mNameInput_mc;
        CustomBattleInputPasswordView mPasswordInput_mc;
        CustomBattleInputCapacityView mCapacityInput_mc;

        /// <summary>
        /// Input that most recently received focus. It is not cleared on focus loss, only by
        /// CloseActiveKeyboard.
        /// </summary>
        InputTextView mActiveInput_mc;
        UnityTTFBitmapTextField mEntryDuration_txt;
        UIButton mEntryDuration_btn;
        UnityTTFBitmapTextField mDeckCost_txt;
        UIButton mDeckCost_btn;
        MovieClip mDeckTypePulldown_mc;
        UnityTTFBitmapTextField mDeckType_txt;
        UIButton mDeckType_btn;
        UnityTTFBitmapTextField mTag_txt;
        UIButton mTag_btn;
        UIButton mBoardCells_btn;

        /// <summary>
        /// Each callback slot holds a single handler, so registering again replaces the previous
        /// one. A null slot makes the matching UI event do nothing.
        /// </summary>
        Action<int> mBetTypeCallback;
        Action<bool> mNameCallback;
        Action mEntryDurationCallback;
        Action mDeckCostCallback;
        Action mDeckTypeCallback;
        Action mTagCallback;
        Action mBoardCellsCallback;

        /// <summary>
        /// 開催状態の表示
        /// </summary>
        public CustomBattleCreateView()
        {
            // 子供を足す
            AddChildren();
        }

        /// <summary>
        /// 対戦種別タブの更新
        /// </summary>
        public void UpdateBetTypeTab(int index)
        {
            // Index of the tab to show as selected; this sets the display without firing
            // mBetTypeCallback itself.
            mBetTypeTab_mc.Update(index);
        }

        /// <summary>
        /// 対戦種別タブののコールバックの追加
        /// </summary>
        public void AddBetTypeCallback(Action<int> callback)
        {
            // Receives the new tab index whenever the user changes the bet type tab.
            mBetTypeCallback = callback;
        }

        /// <summary>
        /// 入力名を取得する
        /// </summary>
        public string Name { get { return mNameInput_mc.Text; } }

        /// <summary>
        /// 入力名コールバックの登録.
        /// </summary>
        /// <param name="callback">Callback.</param>
        public void AddNameCallback(Action<bool> callback)
        {
            // Called on every text change in the name field with the field's Valid flag, so the
            // owner can enable or disable actions as the user types.
            mNameCallback = callback;
        }

        /// <summary>
        /// Password の取得.
        /// </summary>
        /// <value>The password.</value>
        public string Password { get { return mPasswordInput_mc.Text; } }

        /// <summary>
        /// Capacity の取得.
        /// </summary>
        /// <value>The capacity.</value>
        public int Capacity { get { return mCapacityInput_mc.Capacity; } }

        /// <summary>
        /// エントリー時間の更新
        /// </summary>
        /// <param name="duration">Duration.</param>
        public void UpdateEntryDuration(int duration)
        {
            // The duration is shown as the number followed by a fixed unit suffix, e.g. 30 becomes
            // "30分".
            mEntryDuration_txt.text = duration + "分";
        }

        /// <summary>
        /// エントリー時間コールバックの登録
        /// </summary>
        public void AddEntryDurationCallback(Action callback)
        {
            mEntryDurationCallback = callback;
        }

        /// <summary>
        /// デッキコストの更新
        /// </summary>
        public void UpdateDeckCost(int deckCost)
        {
            // CustomBattleAreaInputModel.LIMIT_COST is treated as "no cost set" and shown with the
            // fixed unspecified label; any other value is shown as its number.
            mDeckCost_txt.text = deckCost == CustomBattleAreaInputModel.LIMIT_COST ? "不指定" : deckCost.ToString();
        }

        /// <summary>
        /// デッキコストコールバックの登録
        /// </summary>
        public void AddDeckCostCallback(Action callback)
        {
            mDeckCostCallback = callback;
        }

        /// <summary>
        /// デッキタイプの更新
        /// </summary>
        public void UpdateDeckType(List<ReversiD.Common.Essentials.DeckMaster> deckMasterList)
        {
            // テキストの更新
            mDeckType_txt.text = (deckMasterList == null || deckMasterList.Count == 0) ? "不指定" : string.Empty;

            // アイコンの更新
            for (int i = 0; i < mDeckTypeIcons.Count; i++)
            {
                // Previous icons are removed first, so every call fully replaces the icon row
                // rather than appending to it.
                mDeckTypePulldown_mc.removeChild(mDeckTypeIcons[i]);
            }
            mDeckTypeIcons.Clear();

            // A null list leaves the pulldown with no icons, which is how Destroy clears them.
            if (null != deckMasterList)
            {
                // 配置開始位置
                float LAYOUT_START_X = 20f;
                float LAYOUT_START_Y = 20f;
                float LAYOUT_MARGIN_X = 10f;

                // アイコンの追加
                for (int i = 0; i < deckMasterList.Count; i++)
                {
                    DisplayObject icon = SelectMenuIconFactory.DeckMasterAt(deckMasterList[i]);
                    mDeckTypePulldown_mc.addChild(icon);

                    // Icons sit left to right, each shifted by its own width plus the margin. For
                    // example, with 60-wide icons the x positions are 20, 90 and 160.
                    icon.x = LAYOUT_START_X + ((icon.width + LAYOUT_MARGIN_X) * i);
                    icon.y = LAYOUT_START_Y;

                    mDeckTypeIcons.Add(icon);
                }
            }
        }

        /// <summary>
        /// デッキタイプのコールバックの登録
        /// </summary>
        public void AddDeckTypeCallback(Action callback)
        {
            mDeckTypeCallback = callback;
        }

        /// <summary>
        /// タグの更新
        /// </summary>
        public void UpdateTag(CustomBattleTagType tag)
        {
            mTag_txt.text = tag.GetTypeName();
        }

        /// <summary>
        /// タグのコールバックの登録
        /// </summary>
        public void AddTagCallback(Action callback)
        {
            mTagCallback = callback;
        }

        /// <summary>
        /// ボード3種のコールバックの登録
        /// </summary>
        public void AddBoardCellsCallback(Action callback)
        {
            mBoardCellsCallback = callback;
        }

        /// <summary>
        /// ボードの更新
        /// </summary>
        public void UpdateBoardCells(List<string> selectedBoardIdList)
        {
            // Walks all three cells, not the input list, so cells beyond the list's length are
            // reset to empty. For example, ["a"] puts "a" in cell 0 and clears cells 1 and 2.
            // Extra ids past the third are ignored.
            for (int i = 0; i < mBoardCellList.Count; i++)
            {
                // ボードID
                string boardId = null == selectedBoardIdList || selectedBoardIdList.Count <= i
                                    ? null : selectedBoardIdList[i];

                UpdateBoardCell(i, boardId);
            }
        }

        /// <summary>
        /// アクティブなキーボードを閉じる。
        /// </summary>
        public void CloseActiveKeyboard()
        {
            // Does nothing when no input has gained focus since the last close.
            if (null != mActiveInput_mc)
            {
                mActiveInput_mc.CloseKeyboard();
                mActiveInput_mc = null;
            }
        }

        /// <summary>
        /// 破棄する.
        /// </summary>
        public override void Destroy()
        {
            // Runs first, while the input views still exist, so the keyboard is closed before its
            // field is destroyed.
            CloseActiveKeyboard();

            if (null != mBetTypeTab_mc)
            {
                mBetTypeTab_mc.Destroy();
                // Only the tab view is removed from mAsset_mc here; the other controls are just
                // destroyed and dropped.
                mAsset_mc.removeChild(mBetTypeTab_mc);
                mBetTypeTab_mc = null;
            }

            if (null != mNameInput_mc)
            {
                mNameInput_mc.Destroy();
                mNameInput_mc = null;
            }

            if (null != mPasswordInput_mc)
            {
                mPasswordInput_mc.Destroy();
                mPasswordInput_mc = null;
            }

            if (null != mCapacityInput_mc)
            {
                mCapacityInput_mc.Destroy();
                mCapacityInput_mc = null;
            }

            if (null != mEntryDuration_btn)
            {
                mEntryDuration_btn.Destroy();
                mEntryDuration_btn = null;
            }

            if (null != mDeckCost_btn)
            {
                mDeckCost_btn.Destroy();
                mDeckCost_btn = null;
            }

            if (null != mDeckType_btn)
            {
                mDeckType_btn.Destroy();
                mDeckType_btn = null;
            }

            if (null != mTag_btn)
            {
                mTag_btn.Destroy();
                mTag_btn = null;
            }

            if (null != mBoardCells_btn)
            {
                mBoardCells_btn.Destroy();
                mBoardCells_btn = null;
            }

            // デッキタイプをすべて破棄する
            UpdateDeckType(null);

            // ボードアイコンを全て破棄する
            UpdateBoardCells(null);

            // Clears the callbacks so no owner handler is reached through this view after
            // destruction.
            mBetTypeCallback = null;
            mNameCallback = null;
            mEntryDurationCallback = null;
            mDeckCostCallback = null;
            mDeckTypeCallback = null;
            mTagCallback = null;
            mBoardCellsCallback = null;

            base.Destroy();
        }

        /// <summary>
        /// 子供を足す
        /// </summary>
        void AddChildren()
        {
            // 大会作成
            var asset = LinkageSWF.CreateMovieClip(LinkageSWF.CUSTOM_BATTLE_DETAIL, "CreateView");
            asset.stopAll();
            AddAsset(asset);

            // リボン
            MovieClip ribbon = LinkageSWF.CreateMovieClip(LinkageSWF.MENU, "CustomBattleTitleRibbon");
            MovieClip ribbonLayout_mc = AsMovieClip(mAsset_mc, "ribbon_layout");
            // Inserted at child index 0 so the ribbon draws behind every other element of the
            // asset, positioned at the ribbon_layout marker clip.
            mAsset_mc.addChildAt(ribbon, 0);
            ribbon.x = ribbonLayout_mc.x;
            ribbon.y = ribbonLayout_mc.y;

            // 開催タブ
            MovieClip betTypeTab_mc = AsMovieClip(mAsset_mc, "typetab_mc");
            // The delegate forwards the new index only when a bet type callback has been
            // registered.
            mBetTypeTab_mc = new TabView(betTypeTab_mc, 2,
                delegate (TabView sender, int newIndex)
                {
                    if (null != mBetTypeCallback)
                    {
                        mBetTypeCallback(newIndex);
                    }
                });
            mAsset_mc.addChild(mBetTypeTab_mc);

            // 入力名
            MovieClip name_mc = AsMovieClip(mAsset_mc, "name_input_mc");
            mNameInput_mc = new CustomBattleInputNameView(name_mc);
            mAsset_mc.addChild(mNameInput_mc);
            // Each text input is registered so gaining focus makes it the active input that
            // CloseActiveKeyboard closes.
            SetupInputField(mNameInput_mc);
            mNameInput_mc.InputTextChangeEvent += delegate (object sender, InputTextChangeEventArg e)
            {
                if (null != mNameCallback)
                {
                    // Reads Valid at the moment of the change, so the callback always gets the
                    // validity of the current text.
                    mNameCallback(mNameInput_mc.Valid);
                }
            };

            // パスワード
            MovieClip password_mc = AsMovieClip(mAsset_mc, "password_input_mc");
            mPasswordInput_mc = new CustomBattleInputPasswordView(password_mc);
            mAsset_mc.addChild(mPasswordInput_mc);
            SetupInputField(mPasswordInput_mc);

            // 最大人数
            MovieClip capacity_mc = AsMovieClip(mAsset_mc, "capacity_input_mc");
            // The maximum comes before the minimum here, matching the parameter order of the
            // CustomBattleInputCapacityView constructor.
            mCapacityInput_mc = new CustomBattleInputCapacityView(capacity_mc,
                                    CustomBattleAreaInputModel.MAX_USER_CAPACITY, CustomBattleAreaInputModel.MIN_USER_CAPACITY);
            mAsset_mc.addChild(mCapacityInput_mc);
            SetupInputField(mCapacityInput_mc);

            // エントリー時間
            MovieClip entryDuration_mc = AsMovieClip(mAsset_mc, "entryduration_pulldown_mc");
            // Each pulldown gets its own label field; the UIButton wraps the same clip, so tapping
            // anywhere on the pulldown fires its callback.
            mEntryDuration_txt = AddPulldownText(entryDuration_mc);

            mEntryDuration_btn = new UIButton(entryDuration_mc,
                                    delegate (UIButton sender)
                                    {
                                        if (null != mEntryDurationCallback)
                                        {
                                            mEntryDurationCallback();
                                        }
                                    });

            // デッキコスト
            MovieClip deckCost_mc = AsMovieClip(mAsset_mc, "deckcost_pulldown_mc");
            mDeckCost_txt = AddPulldownText(deckCost_mc);

            mDeckCost_btn = new UIButton(deckCost_mc,
                                    delegate (UIButton sender)
                                    {
                                        if (null != mDeckCostCallback)
                                        {
                                            mDeckCostCallback();
                                        }
                                    });

            // デッキタイプ
            mDeckTypePulldown_mc = AsMovieClip(mAsset_mc, "decktype_pulldown_mc");
            // This clip is kept in a field, unlike the other pulldowns, because UpdateDeckType
            // adds and removes icons inside it.
            mDeckType_txt = AddPulldownText(mDeckTypePulldown_mc);

            mDeckType_btn = new UIButton(mDeckTypePulldown_mc,
                                    delegate (UIButton sender)
                                    {
                                        if (null != mDeckTypeCallback)
                                        {
                                            mDeckTypeCallback();
                                        }
                                    });

            // タグ
            MovieClip tag_mc = AsMovieClip(mAsset_mc, "tag_pulldown_mc");
            mTag_txt = AddPulldownText(tag_mc);

            mTag_btn = new UIButton(tag_mc,
                                    delegate (UIButton sender)
                                    {
                                        if (null != mTagCallback)
                                        {
                                            mTagCallback();
                                        }
                                    });

            // ボード3種
            MovieClip boardCells_mc = AsMovieClip(mAsset_mc, "boardcells_mc");

            // One button covers the whole boardcells_mc clip, so a tap on any of the three cells
            // fires the same callback.
            mBoardCells_btn = new UIButton(boardCells_mc,
                                           delegate (UIButton sender)
                                           {
                                               if (null != mBoardCellsCallback)
                                               {
                                                   mBoardCellsCallback();
                                               }
                                           });

            // ボードマスのMovieClip作成
            for (int i = 0; i < 3; i++)
            {
                // Cells are found by name, cell_0_mc to cell_2_mc, so list index i always maps to
                // cell_i_mc.
                MovieClip boardCell_mc = AsMovieClip(boardCells_mc, "cell_" + i + "_mc");
                mBoardCellList.Add(boardCell_mc);
            }
        }

        /// <summary>
        /// 入力テキストの初期化
        /// </summary>
        void SetupInputField(InputTextView input_mc)
        {
            // フォーカスされた時にアクティブにする
            input_mc.InputTextFocusEvent += delegate (object sender, InputTextFocusEventArg e)
            {
                // Only a gain of focus is recorded; losing focus leaves the reference in place.
                if (e.IsFocus)
                {
                    mActiveInput_mc = input_mc;
                }
            };

            // ボタンの設定
            input_mc.SetUpButtonControl();
        }

        /// <summary>
        /// プルダウンにテキストの追加
        /// </summary>
        static UnityTTFBitmapTextField AddPulldownText(MovieClip pulldown_mc)
        {
            // Static because it only builds a text field and attaches it to the given clip. It
            // uses the brown light font at size 48, left aligned.
            TextFormat textFormat = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_ULTRA_LIGHT,
                48, TextFieldAlign.LEFT, false, 1.2f);
            UnityTTFBitmapTextField txt = ReversidText.CreateField(textFormat);
            pulldown_mc.addChild(txt);

            txt.x = 25;
            txt.y = 37;
            // Width is taken from the pulldown clip as it stands when the label is added.
            txt.width = pulldown_mc.width;
            return txt;
        }

        /// <summary>
        /// 特定のボードマスの更新
        /// </summary>
        /// <param name="index">Index.</param>
        /// <param name="boardId">Board identifier.</param>
        void UpdateBoardCell(int index, string boardId)
        {
            // 存在しない
            if (index < 0 || mBoardCellList.Count <= index)
            {
                return;
            }

            MovieClip boardCell_mc = mBoardCellList[index];
            BattleBoardView boardIcon_mc = null;
            mBoardIconViews.TryGetValue(boardCell_mc, out boardIcon_mc);

            // ボードIDが違う場合Icon削除
            if (null != boardIcon_mc && boardIcon_mc.BoardId != boardId)
            {
                boardIcon_mc.Destroy();
                // The icon was added to the cell's parent, so it is removed from there rather than
                // from the cell.
                boardCell_mc.parent.removeChild(boardIcon_mc);
                mBoardIconViews.Remove(boardCell_mc);
                boardIcon_mc = null;
            }

            if (null == boardId)
            {
                // ボードの非表示
                boardCell_mc.gotoAndStop(1);
            }
            else
            {
                boardCell_mc.gotoAndStop(2);

                // ボードIDを利用してボードアイコンを作成する
                if (null == boardIcon_mc)
                {
                    // Fixed values handed to BattleBoardView for a preview icon; they do not come
                    // from the form's own deck cost.
                    const int BOARD_DIFF_FRAME_COUNT = 47;
                    const int CURRENT_ACT_COST = 5;
                    const int DECK_COST = 5;

                    boardIcon_mc = new BattleBoardView(new MovieClip(), boardId,
                                                      BOARD_DIFF_FRAME_COUNT, CURRENT_ACT_COST, DECK_COST);

                    // Placed in the cell's parent at the cell's coordinates, so the icon overlays
                    // the cell without being affected by the cell's frame changes.
                    boardCell_mc.parent.addChild(boardIcon_mc);
                    boardIcon_mc.x = boardCell_mc.x;
                    boardIcon_mc.y = boardCell_mc.y;

                    mBoardIconViews[boardCell_mc] = boardIcon_mc;
                }
            }
        }

    }

}
