/*
 * Builds a vertical frame of a given height from main-asset clips: a header, body tiles stacked to
 * cover the height, a footer, and left and right shadows stretched over the body span. The four
 * corner clips are tinted with the given color. The static helper sizes a frame from a guide clip,
 * puts it behind the guide's siblings and hides the guide.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

public class StitchedFrameView : AppDisplayObjectContainer
{
	/// <summary>
	/// Indexed by the WidthType value, so FULL uses the plain clip names and HALF appends Half. A
	/// new enum member needs a matching entry here.
	/// </summary>
	private static readonly string[] WIDTH_TYPE_SUFFIX = new string[] {string.Empty, "Half"};
	public enum WidthType

	{
		FULL,
		HALF
	}

	public StitchedFrameView(float height, Color color, WidthType widthType = WidthType.FULL, bool useInnerFrame = false)
	{
		AddChildren(height, color, widthType, useInnerFrame);
		Layout();
	}

	public static StitchedFrameView AddStitchedFrameViewWithGuide(string guideName, DisplayObject target, Color color,
		WidthType widthType = WidthType.FULL, bool useInnerFrame = false)
	{
		MovieClip guide_mc = AsMovieClip(target, guideName);
		// The height is twice the guide's y, so a guide at y 300 yields a 600-tall frame.
		StitchedFrameView view = new StitchedFrameView(guide_mc.y * 2f, color, widthType, useInnerFrame);
		// Index 0 places the frame beneath the guide's siblings.
		guide_mc.parent.addChildAt(view, 0);
		guide_mc.visible = false;
		return view;
	}

	private void AddChildren(float height, Color color, WidthType widthType, bool useInnerFrame)
	{
		string widthTypeSuffix = WIDTH_TYPE_SUFFIX[(int) widthType];
		string headerName = "StitchedFrameHeader" + widthTypeSuffix;
		string bodyName = "StitchedFrameBody" + widthTypeSuffix;
		string footerName = "StitchedFrameFooter" + widthTypeSuffix;

		AddAsset(null);
		x = 0;
		y = 0;

		MovieClip body_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, bodyName);
		MovieClip rightShadow_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "StitchedFrameRightShadow");
		MovieClip leftShadow_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "StitchedFrameLeftShadow");
		MovieClip footer_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, footerName);
		MovieClip header_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, headerName);
		// The number of body tiles needed may be fractional. Height 620 with a header and footer
		// of 100 each and a body of 80 gives 5.25.
		double numBodies = (height - header_mc.height - footer_mc.height) / body_mc.height;
		// Inner frame lines are hidden only for full width without useInnerFrame; half width
		// always keeps them.
		if (!useInnerFrame && widthType == WidthType.FULL)
		{
			AsMovieClip(footer_mc, "InnerFrame").visible = false;
			AsMovieClip(header_mc, "InnerFrame").visible = false;
			AsMovieClip(body_mc, "InnerFrame").visible = false;
		}

		addChild(header_mc);

		leftShadow_mc.x = leftShadow_mc.width * 0.5f;
		rightShadow_mc.x = leftShadow_mc.width + rightShadow_mc.width * 0.5f + body_mc.width;
		// Both shadows get y equal to the header height plus half of the right shadow's height
		// times numBodies. This is computed before the heights are stretched below.
		rightShadow_mc.y = leftShadow_mc.y = (float) (header_mc.height + rightShadow_mc.height * numBodies * 0.5);
		leftShadow_mc.height = (float) (leftShadow_mc.height * numBodies);
		rightShadow_mc.height = (float) (rightShadow_mc.height * numBodies);

		footer_mc.y = (float) (header_mc.height + (double) body_mc.height *numBodies);

		body_mc.y = header_mc.height;


		addChild(leftShadow_mc);
		addChild(rightShadow_mc);
		addChild(body_mc);

		// The first tile sits at index 0. With 5.25 this adds tiles 1 to 5, six in all, and the
		// last one reaches past the footer's y of 520. The footer is added afterwards and so is
		// drawn on top.
		for (double i = 1.0; i < numBodies; i += 1.0)
		{
			body_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, bodyName);
			if (!useInnerFrame && widthType == WidthType.FULL)
			{
				AsMovieClip(body_mc, "InnerFrame").visible = false;
			}
			body_mc.y = (float) (header_mc.height + (double) body_mc.height *i);
			addChild(body_mc);
		}

		addChild(footer_mc);

		AsMovieClip(header_mc, "rightup").colorTransform = color;
		AsMovieClip(header_mc, "leftup").colorTransform = color;
		AsMovieClip(footer_mc, "rightbottom").colorTransform = color;
		AsMovieClip(footer_mc, "leftbottom").colorTransform = color;
	}

}
