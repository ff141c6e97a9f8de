/*
 * Shows one gift-box entry in a table: a reward thumbnail, a title, a period line, a
 * remaining-time line, a receive button and an optional NEW icon, all laid over one movie clip
 * from the GIFTBOX library. The constructor stores the base and card callbacks and builds every
 * part. Update then fills the parts from an IGift and the current time, and can be called again on
 * the same cell. A tap on the body calls the base callback, a tap on the thumbnail calls the card
 * callback, and the receive button goes through SelectPositive. Destroy clears the callbacks,
 * destroys the buttons, hands the three text fields back to TTFCache, and only then destroys the
 * base.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using System;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class GiftBoxCell : AbstractCell
    {
        // 受取期間表示のテキスト
        private static readonly string CELL_DURATION_TITLE_UNOPENED = "領取期間";

        // 表示期間表示のテキスト
        private static readonly string CELL_DURATION_TITLE_OPENED = "表示期間";

        /// <summary>
        /// Child parts are created in AddChildren and released in Destroy; the text fields are
        /// returned to TTFCache there rather than dropped.
        /// </summary>
        private RewardThumbnail mReward_mc;
        private UnityTTFBitmapTextField mTitle_txt;
        private UnityTTFBitmapTextField mDuration_txt;
        private UnityTTFBitmapTextField mRestTime_txt;
        private NewIcon mNew_mc;
        private UIButton mButton;
        private UIShiftDownButton mReceiveButton;
        private MovieClip mReceiveButton_mc;
        /// <summary>
        /// Called with this cell when the body button is tapped; it is invoked without a null
        /// check, so it must be set whenever the body can be tapped.
        /// </summary>
        private Action<ITableCell> mBaseCallback;
        /// <summary>
        /// Called with this cell when the reward thumbnail is tapped, also without a null check.
        /// </summary>
        private Action<ITableCell> mCardCallback;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GiftBoxCell() : this(null, null, null) { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="baseCallback"></param>
        /// <param name="selectCallback"></param>
        /// <param name="cardCallback"></param>
        public GiftBoxCell(Action<ITableCell> baseCallback, Action<ITableCell> selectCallback, Action<ITableCell> cardCallback) : base(selectCallback)
        {
            mBaseCallback = baseCallback;
            mCardCallback = cardCallback;
            // Builds the asset and every child part; Update relies on this having run, since it
            // writes to these parts without null checks.
            AddChildren();
        }

        /// <summary>
        /// 破壊メソッド
        /// </summary>
        public override void Destroy()
        {
            // コールバック登録を解除
            mBaseCallback = null;
            // The callbacks are cleared first, and then the buttons that would call them are
            // destroyed.
            mCardCallback = null;

            // ボタン関際の破壊
            DestroyButton();
            DestroyReceiveButton();

            // サブパーツを破壊
            RemoveTitle();
            RemoveDuration();
            RemoveRestTime();
            RemoveReward();
            // Passing true destroys the NEW icon, while Update only hides it.
            RemoveNew(true);

            // パーツを初期化
            removeAllChildren();

            // 自オブジェクトを破壊
            base.Destroy();
        }

        // ==============
        // メソッド
        // ==============

        /// <summary>
        /// 見た目を更新する
        /// </summary>
        /// <param name="now"></param>
        /// <param name="gift"></param>
        public void Update(double now, IGift gift)
        {
            mReward_mc.Update(gift.Reward);
            mTitle_txt.text = gift.Title;
            // Frame 2 is shown for an opened gift and frame 1 otherwise. For example, an opened
            // gift gets frame 2, a disabled receive button and the opened-period label.
            mReceiveButton_mc.gotoAndStop(gift.IsOpen() ? 2 : 1);
            // 受取済みは、ボタンを触れないようにする
            mReceiveButton.Enabled = gift.IsOpen() ? false : true;
            // The period line pairs the expiry time with a label chosen by open state.
            mDuration_txt.text = DateTimeUtils.CreateDurationText(
                gift.ExpireTime,
                gift.IsOpen() ? CELL_DURATION_TITLE_OPENED : CELL_DURATION_TITLE_UNOPENED
            );
            // The remaining time is worked out from the caller's now against ExpireTime, so it
            // only changes when Update is called again with a newer now.
            mRestTime_txt.text = DateTimeUtils.RestTime(now, gift.ExpireTime);
            // NEWアイコンの表示
            if (gift.IsNew) AddNew();
            else RemoveNew();
        }


        // =================================
        // プライベートメソッド（ロジック）
        // =================================
        private void AddChildren()
        {
            // モーションのみあればいいので新規作成
            var asset_mc = LinkageSWF.CreateMovieClip(LinkageSWF.GIFTBOX, "GiftBoxCell");
            // Halting the timelines leaves frame changes to explicit gotoAndStop calls, such as
            // the receive button's frame in Update.
            asset_mc.stopAll();
            AddAsset(asset_mc);
            // These steps read mAsset_mc, so they must follow AddAsset. The reward is added before
            // the text fields, so the title and the period lines are drawn above it.
            InitButton();
            InitReceiveButton();
            AddReward();
            AddTitle();
            AddDuration();
            AddRestTime();
        }

        /// <summary>
        /// ボタンの初期化
        /// </summary>
        private void InitButton()
        {
            // The asset's base_mc part is the tap area for the cell body.
            var base_mc = mAsset_mc.AsMovieClip("base_mc");
            mButton = new UIButton(base_mc, sender =>
            {
                mBaseCallback(this);
            });
        }

        /// <summary>
        /// ボタンの破壊
        /// </summary>
        private void DestroyButton()
        {
            if (mButton != null)
            {
                mButton.Destroy();
                mButton = null;
            }
        }

        /// <summary>
        /// お宝受取ボタンの初期化
        /// </summary>
        private void InitReceiveButton()
        {
            // The clip reference is kept alongside the button because Update switches its frame by
            // open state.
            mReceiveButton_mc = mAsset_mc.AsMovieClip("receive_btn");
            mReceiveButton = new UIShiftDownButton(mReceiveButton_mc, sender =>
            {
                SelectPositive();
            });
            mReceiveButton.DisabledColor = UnityEngine.Color.white;
        }

        /// <summary>
        /// お宝受取ボタンの破壊
        /// </summary>
        private void DestroyReceiveButton()
        {
            if (mReceiveButton != null)
            {
                mReceiveButton.Destroy();
                mReceiveButton = null;
            }
        }

        /// <summary>
        /// 報酬の追加
        /// </summary>
        private void AddReward()
        {
            // The thumbnail forwards its tap to mCardCallback, which must be set by the time it is
            // tapped.
            mReward_mc = new RewardThumbnail(true, false, false, () =>
            {
                // タップ時にイベントを投げることで詳細画面に飛ばす
                mCardCallback(this);
            });
            mReward_mc.x = 48;
            mReward_mc.y = 0;
            mAsset_mc.addChild(mReward_mc);
        }

        /// <summary>
        /// 報酬の破壊
        /// </summary>
        private void RemoveReward()
        {
            if (mReward_mc != null)
            {
                mReward_mc.Destroy();
                mAsset_mc.removeChild(mReward_mc);
                mReward_mc = null;
            }
        }

        /// <summary>
        /// タイトルの追加
        /// </summary>
        private void AddTitle()
        {
            if (mTitle_txt != null) return;

            var format = default(TextFormat);
            // A format is built only when the cache holds nothing under GIFTBOX_CELL. Otherwise
            // the default is passed, and TTFCache.Get is relied on to hand back a cached field.
            if (TTFCache.Empty(TTFCacheKey.GIFTBOX_CELL))
            {
                format = ReversidText.CreateFormat(
                    ReversidText.FONT_MINCYO,
                    ReversidText.COLOR_BROWN_DARK,
                    34, TextFieldAlign.LEFT, true, 1.35f
                );
            }
            mTitle_txt = TTFCache.Get(TTFCacheKey.GIFTBOX_CELL, format);

            // updateDisplayList
            mAsset_mc.addChild(mTitle_txt);
            // Size, position and mouseEnabled are set each time a field is taken, whether it is
            // new or cached. Setting mouseEnabled to false means the title takes no mouse input.
            mTitle_txt.width = 461;
            mTitle_txt.height = 250;
            mTitle_txt.x = 265;
            mTitle_txt.y = 36;
            mTitle_txt.mouseEnabled = false;
        }

        /// <summary>
        /// タイトルの破壊
        /// </summary>
        private void RemoveTitle()
        {
            if (mTitle_txt == null) return;

            // パーツとの関連を解除
            mAsset_mc.removeChild(mTitle_txt);
            // キャッシュに追加する
            TTFCache.Cache(mTitle_txt);
            // The reference is dropped after caching, so later calls here do not touch a field the
            // cache may hand to another cell.
            mTitle_txt = null;
        }

        /// <summary>
        /// 受取期間表示の追加
        /// </summary>
        private void AddDuration()
        {
            if (mDuration_txt != null) return;

            // Built by CreateMessageText in the lightest brown; only y is set here, and x stays as
            // created.
            mDuration_txt = CreateMessageText(ReversidText.COLOR_BROWN_ULTRA_LIGHT);
            // updateDisplayList
            mDuration_txt.y = 200;
            mAsset_mc.addChild(mDuration_txt);
        }

        /// <summary>
        /// 受取期間表示の破壊
        /// </summary>
        private void RemoveDuration()
        {
            if (mDuration_txt == null) return;

            // キャッシュに追加する
            TTFCache.Cache(mDuration_txt);
            mAsset_mc.removeChild(mDuration_txt);
            // The field has already gone back to the cache, so the reference is cleared to keep
            // later calls away from it.
            mDuration_txt = null;
        }

        /// <summary>
        /// 残り時間表示の追加
        /// </summary>
        private void AddRestTime()
        {
            if (mRestTime_txt != null) return;

            mRestTime_txt = CreateRestTimeText();
            // Moves the field 10 pixels left of wherever CreateRestTimeText placed it; for
            // example, an x of 500 becomes 490. Both the period line and the remaining-time line
            // sit at y 200.
            mRestTime_txt.x -= 10;
            mRestTime_txt.y = 200;
            mAsset_mc.addChild(mRestTime_txt);
        }

        /// <summary>
        /// 残り時間表示の破壊
        /// </summary>
        private void RemoveRestTime()
        {
            if (mRestTime_txt == null) return;

            // キャッシュに追加する
            TTFCache.Cache(mRestTime_txt);

            mAsset_mc.removeChild(mRestTime_txt);
            mRestTime_txt = null;
        }

        /// <summary>
        /// NEWアイコンの追加
        /// </summary>
        private void AddNew()
        {
            // Created only for the first NEW gift, then scaled to 0.8 and placed near the top
            // right at (665, -5).
            if (mNew_mc == null)
            {
                mNew_mc = new NewIcon(NewIconType.CELL, true);
                mAsset_mc.addChild(mNew_mc);
                Scale(mNew_mc, 0.8f);
                mNew_mc.x = 665;
                mNew_mc.y = -5;
            }
            // Also reached when the icon already exists, to show it again after RemoveNew hid it.
            mNew_mc.visible = true;
        }

        /// <summary>
        /// NEWアイコンの破壊
        /// </summary>
        private void RemoveNew(bool isDestroy = false)
        {
            if (mNew_mc == null) return;

            // Without isDestroy the icon is only hidden and kept for a later AddNew to reuse.
            mNew_mc.visible = false;

            if (isDestroy)
            {
                mNew_mc.Destroy();
                mNew_mc = null;
            }
        }
    }
}
