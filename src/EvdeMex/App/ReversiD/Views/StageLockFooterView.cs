/*
 * Builds a footer anchored at the bottom centre of the stage. It shows the user's numeric id on a
 * base plate that is stretched to fit the text, a cache button to its right, and a progress label
 * above both. The constructor stores the id and the two callbacks, starts AddChildren as a
 * coroutine and lays out at once. The progress label exists only after the coroutine's first step,
 * and the two buttons only after its one-frame wait. Until then, taps do nothing and SetProgress
 * is ignored. Destroy stops a coroutine that is still running before it tears down the buttons.
 */
using System;
using System.Collections;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using pumpkin.text;

namespace EvdeMex.App.ReversiD.Views
{
    public class StageLockFooterView : AppDisplayObjectContainer
    {
        private ulong mUserId;
        private TextField mProgress_txt;
        private UIButton mContactId_btn;
        private UIButton mClearCache_btn;
        private Action mContactCallback;
        private Action mCacheCallback;
        private IEnumerator mAddChildrenTask;

        public StageLockFooterView(ulong userId, Action contactCallback, Action cacheCallback)
        {
            mUserId = userId;
            mContactCallback = contactCallback;
            mCacheCallback = cacheCallback;

            AddAsset(null);
            mAddChildrenTask = AddChildren();
            // The enumerator is kept so Destroy can stop it; otherwise it could resume after the
            // view is destroyed and wrap buttons around dead clips.
            UnityUtils.StartCoroutine(mAddChildrenTask);

            Layout();
        }

        public void SetProgress(int progress)
        {
            // The label is assigned inside the coroutine, so calls made before that are dropped.
            // When the user id is 0 the label is never created and every call is dropped.
            if (mProgress_txt == null)
            {
                return;
            }

            mProgress_txt.text = progress.ToString();
        }

        public override void Destroy()
        {
            // Stopping here matters only while the coroutine is still paused at its one-frame
            // wait, before the buttons are created.
            if (mAddChildrenTask != null)
            {
                UnityUtils.StopCoroutine(mAddChildrenTask);
                mAddChildrenTask = null;
            }

            // The button lambdas check these fields, so clearing them turns any late tap into a
            // no-op.
            mContactCallback = null;
            mCacheCallback = null;

            if (mContactId_btn != null)
            {
                mContactId_btn.Destroy();
                mContactId_btn = null;
            }

            if (mClearCache_btn != null)
            {
                mClearCache_btn.Destroy();
                mClearCache_btn = null;
            }
            
            base.Destroy();
        }

        protected override void Layout()
        {
            base.Layout();
            // The asset's origin is the bottom centre of the stage, so children are placed
            // relative to it: negative y moves up and negative x moves left.
            mAsset_mc.x = LayoutUtils.STAGE_W * 0.5f;
            mAsset_mc.y = LayoutUtils.STAGE_H;
            LayoutUtils.ScaleToStageScale(mAsset_mc);
        }

        private IEnumerator AddChildren()
        {
            // mUserId is unsigned, so this only catches 0; in that case no children are added and
            // the footer stays empty.
            if (mUserId <= 0)
            {
                yield break;
            }
            
            // The asset is kept hidden while its children are built; it is shown again after the
            // one-frame wait below.
            mAsset_mc.visible = false;
            
            var txt_mc = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "ContactIdText");
            var txt = txt_mc.AsTextField("txt");
            txt.text = mUserId.ToString();

            var base_mc = LinkageSWF.CreateScale9MovieClip(LinkageSWF.EMBED_ASSETS, "ContactIdBase");
            // Scaling by (base + text) / base widens the plate by the text width. For example, a
            // base of 100 and text of 60 give scaleX 1.6, so the plate becomes 160 wide.
            base_mc.scaleX = (base_mc.width + txt_mc.width) / base_mc.width; 

            var contactId_mc = new MovieClip();
            contactId_mc.addChild(base_mc);
            contactId_mc.addChild(txt_mc);
            mAsset_mc.addChild(contactId_mc);

            var cache_mc = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "ClearCacheButton");
            mAsset_mc.addChild(cache_mc);
            // base_mc.width is read after scaling, so the cache button sits 17 units past the
            // stretched plate.
            cache_mc.x = base_mc.width + 17f;

            // With a plate of 160, the button starts at x = 177; if the button is 80 wide,
            // footer_width is 257. Both clips then shift left by 128.5, so the pair is centred on
            // the anchor.
            float footer_width = cache_mc.x + cache_mc.width;
            
            contactId_mc.x -= footer_width*0.5f;
            cache_mc.x -= footer_width*0.5f;

            // progress
            var progress_txt_mc = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "LoadingText");
            mProgress_txt = progress_txt_mc.AsTextField("txt");
            // Shows 0 until the caller reports progress.
            SetProgress(0);

            mAsset_mc.addChild(progress_txt_mc);
            // Places the label 125 units above the bottom anchor.
            progress_txt_mc.y = -125;

            yield return null; // NOTE: fix ugui clipping bug

            // Shown again after one frame; the buttons are only wrapped after this point, so
            // nothing is tappable before then.
            mAsset_mc.visible = true;

            // The callback is re-checked on every tap because Destroy may have cleared it.
            mContactId_btn = new UIButton(contactId_mc, (sender) =>
            {
                if (mContactCallback != null)
                {
                    mContactCallback();
                }
            });

            mClearCache_btn = new UIButton(cache_mc, (sender) =>
            {
                if (mCacheCallback != null)
                {
                    mCacheCallback();
                }
            });
        }
    }
}
