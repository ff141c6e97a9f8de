/*
 * Shows an alert with a title, a message, an optional banner image loaded through ImageStore, an
 * optional link button and a close button. The constructor builds these parts and then calls
 * Layout, whose AlignAssets stacks them from top to bottom. While a banner exists, the alert
 * listens to ImageStore's event to swap in the downloaded material.
 */
using System;
using UnityEngine;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Alerts
{
  public class ImageLinkAlert : AbstractAlert
  {
    /// <summary>バナーのサイズ</summary>
    private const float BANNER_WIDTH = 630, BANNER_HEIGHT = 180;

    private AlertButton mLinkButton;
    private Banner mBanner_mc;


    public ImageLinkAlert(string title, string message, string imageUrl, string linkUrl, string linkName, Action<IAlert, int> selectCallback, string closeButtonLabel = "閉じる") : base(selectCallback)
    {
      InitBody(title, message, imageUrl, linkUrl, linkName, closeButtonLabel);
      Layout();
    }

    public override void Destroy()
    {
      // Without this, the ImageStore instance would keep calling OnImageStore after mBanner_mc is
      // cleared below.
      ImageStore.Instance.ImageStoreEvent -= OnImageStore;
      if (mLinkButton != null)
      {
        mLinkButton.Destroy();
        mLinkButton = null;
      }
      if (mBanner_mc != null) 
      {
        mBanner_mc.Destroy();
        mBanner_mc = null;
      }
      base.Destroy();
    }

    protected override pumpkin.display.MovieClip CreateBody()
    {
      var alert_mc = Linkage("AlertView");
      return alert_mc.getChildByName<pumpkin.display.MovieClip>("body_mc");
    }

    protected override void AlignAssets()
    {
      AlignTitleLine();
      // タイトルラインの直下にバナーを配置
      var nextAssetY = mHLine_1_mc.y + mHLine_1_mc.height;
      if (mBanner_mc != null) 
      {
        mBanner_mc.x = 141f;
        mBanner_mc.y = nextAssetY + 25f;
        nextAssetY = nextAssetY + 205;
      }
      // メッセージテキストを配置
      mMessage_mc.y = nextAssetY + 40;
      nextAssetY = mMessage_mc.y + mMessage_mc.TextHeight;

      mHLine_2_mc.y = nextAssetY + 40;
      nextAssetY = mHLine_2_mc.y + mHLine_2_mc.height;
      if (mLinkButton != null)
      {
        mLinkButton.x = 137f;
        mLinkButton.y = nextAssetY + 30;
        // The inner button's position is set separately and must follow mLinkButton.y.
        mLinkButton.Button.SetY(mLinkButton.y);
        nextAssetY = mLinkButton.y + mLinkButton.height;
        // With a link button the footer goes 20 below it; without one, AlignFooter places the
        // footer from the second line.
        mFooter_mc.y = nextAssetY + 20;
        return;
      }
      AlignFooter(mHLine_2_mc);
    }

    private void InitBody(string title, string message, string imageUrl, string linkUrl, string linkName, string closeButtonLabel)
    {
      InitLines();
      AddTitle(title, 53);
      AddMessage(message, 305);
      // The banner appears only for a non-empty image URL. The link button appears only when both
      // the link URL and the name are non-empty.
      if (!string.IsNullOrEmpty(imageUrl))
      {
        AddBanner(imageUrl);
      }
      if (!string.IsNullOrEmpty(linkUrl) && !string.IsNullOrEmpty(linkName))
      {
        AddLinkButton(linkUrl, linkName);
      }
      AddCloseButton(AlertButtonStyle.LIGHT_BROWN_2, null, true, closeButtonLabel);
    }

    private void AddBanner(string url)
    {
        // Subscribing before the image is requested means a finished download for this URL is
        // still handled.
        ImageStore.Instance.ImageStoreEvent += OnImageStore;
        mBanner_mc = new Banner(url, BANNER_WIDTH, BANNER_HEIGHT, ColorUtils.HexToColor(4011567), 0);
        mBody_mc.addChild(mBanner_mc);

        // 一時的にローディングアニメを表示させる
        mBanner_mc.ShowIndicator();
            // 画像をキャッシュかDLで取得する
        Material banner_mat = ImageStore.Instance.GetImage(mBanner_mc.BannerURL);
        // ローディングアニメを非表示にして、すでにDLされていればすぐに、
        // そうでなければDL完了後に、メインの画像を表示する
        mBanner_mc.SetMaterial(banner_mat);
    }

    private void AddLinkButton(string link, string text)
    {
      // The link button reports POSITIVE_INDEX to the selection callback.
      mLinkButton = new AlertButton(POSITIVE_INDEX, text, (sender, index) =>
      {
        Select(index);
      }, AlertButtonStyle.DARK_BROWN_1);
      mBody_mc.addChild(mLinkButton);
    }

    private void OnImageStore(System.Object sender, ImageStoreEventArgs args)
    {
      // ImageStore raises its event for every image, so only the one matching this banner's URL is
      // applied.
      if (args.Url == mBanner_mc.BannerURL)
      {
        mBanner_mc.SetMaterial(args.Mat);
      }
    }
  }
}
