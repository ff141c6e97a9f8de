/*
 * Shows one banner image in a container. It builds a Banner from the model's URL, width and
 * height, shows its indicator, and applies whatever material ImageStore returns for that URL right
 * away. It also listens to ImageStore events so that a material delivered later for the same URL
 * replaces it. Destroy unsubscribes and destroys the banner.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
using UnityEngine;
using pumpkin.display;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Views;

public class MenuTopBanner : AppDisplayObjectContainer {
	// ========================================
	private ImmutableMenuTopBannerModel mBannerData;
	private Banner mBanner_mc = null;

	// ========================================
	public MenuTopBanner(ImmutableMenuTopBannerModel banner) {
		// The handler is attached before LoadBanner runs, so the banner is already listening when
		// the first lookup is made.
		ImageStore.Instance.ImageStoreEvent += OnImageStore;

		mBannerData = banner;

		AddChildren();
		LoadBanner();
		Layout();
	}

	public override void Destroy() {
		ImageStore.Instance.ImageStoreEvent -= OnImageStore;

		if(mBanner_mc != null) {
			mBanner_mc.Destroy();
			mBanner_mc = null;
		}

		base.Destroy();
	}

	protected override void Layout() {
		base.Layout();
	}

	private void AddChildren() {
		mBanner_mc = new Banner(mBannerData.ImageUrl, mBannerData.Width, mBannerData.Height, Color.clear);
		mBanner_mc.ShowIndicator();
		addChild(mBanner_mc);
	}

	private void LoadBanner() {
		Material mat = ImageStore.Instance.GetImage(mBanner_mc.BannerURL);
		mBanner_mc.SetMaterial(mat);
	}

	private void OnImageStore(object sender, ImageStoreEventArgs args) {
		// The event is raised for images other than this banner's, so only a matching URL updates
		// the material.
		if(args.Url == mBanner_mc.BannerURL) {
			mBanner_mc.SetMaterial(args.Mat);
		}
	}
}
}
