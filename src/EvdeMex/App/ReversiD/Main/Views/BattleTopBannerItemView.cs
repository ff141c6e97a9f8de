/*
 * One cell of the banner carousel. Setup wires the button so a click passes the cell's current
 * banner to the callback. UpdateBanner enables the button only for banners with a transition, then
 * polls BattleTopBannerView's static texture cache every frame, showing the indicator until the
 * texture appears.
 */
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UGUI;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class BattleTopBannerItemView : MonoBehaviour
    {
        private ITopBanner mBanner;
        private Button mButton;
        private RawImage mRawImage;
        private Transform mIndicator;
        private UnityAction<ITopBanner> mSelectCallback;
        private IEnumerator mWaiting;

        public void Setup(UnityAction<ITopBanner> selectCallback)
        {
            mSelectCallback = selectCallback;
            mRawImage = GetComponent<RawImage>();
            mIndicator = transform.Find("Indicator");
            GetComponent<ButtonSE>().Setup();
            mButton = GetComponent<Button>();
            // Removing the listener before adding it keeps repeated Setup calls from registering
            // OnSelect twice.
            mButton.onClick.RemoveListener(OnSelect);
            mButton.onClick.AddListener(OnSelect);
        }

        public void UpdateBanner(ITopBanner banner)
        {
            // Passing the same banner reference again does nothing, so a wait already in progress
            // is not restarted.
            if (banner == mBanner)
            {
                return;
            }

            mBanner = banner;
            mButton.interactable = (mBanner.TransitionType != TopBannerTransitionType.NONE);

            if (mWaiting != null)
            {
                StopCoroutine(mWaiting);
            }

            mWaiting = WaitForLoading();
            StartCoroutine(mWaiting);
        }

        private IEnumerator WaitForLoading()
        {
            mIndicator.gameObject.SetActive(true);
            var textureName = BattleTopBannerView.GetTextureName(mBanner);
            Texture texture;

            // Polls with no time limit. The loop ends only when the texture is cached or the next
            // UpdateBanner stops this coroutine.
            while (!BattleTopBannerView.TryGetLoadedTexture(textureName, out texture))
            {
                yield return null;
            }

            mIndicator.gameObject.SetActive(false);
            mRawImage.texture = texture;
            mWaiting = null;
            yield break;
        }

        private void OnSelect()
        {
            if (mSelectCallback != null)
            {
                mSelectCallback(mBanner);
            }
        }
    }
}
