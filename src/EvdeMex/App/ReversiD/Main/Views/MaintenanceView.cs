/*
 * Shows a title and a wrapping message centred on the asset's horizontal origin, with an optional
 * black backdrop. The constructor only builds the text. A caller then scales and positions the
 * content through SetContentRect, which also adds or removes the backdrop.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
    using UnityEngine;
    using pumpkin.display;
    using pumpkin.swf;
    using pumpkin.text;
    using EvdeMex.App.ReversiD.Views;
    using EvdeMex.App.ReversiD.Common.Views;
    using EvdeMex.App.ReversiD.Utils;

    public class MaintenanceView : AppDisplayObjectContainer
    {
        public MaintenanceView(string message, string title = "＜維護中＞", float maxWidth = 800)
        {
            this.mMaxWidth = maxWidth;
            this.mMessage = message;
            this.mTitle = title;

            this.AddChildren();
            this.Layout();
        }

        public override void Destroy()
        {
            this.RemoveBg();
            base.Destroy();
        }

        /// <summary>
        /// Resetting the scale to 1 first makes the new scale absolute instead of compounding on
        /// the previous call. The scale is the rect width over a 1024-wide design, so a 768-wide
        /// rect gives 0.75. The content sits 40% of the leftover height below the rect top,
        /// slightly above centre.
        /// </summary>
        public void SetContentRect(Rect rect, bool bgEnabled)
        {
            Scale(this.mAsset_mc, 1);
            float scale = rect.width / 1024;
            Scale(this.mAsset_mc, scale);

            this.mAsset_mc.x = LayoutUtils.STAGE_W * 0.5f;
            this.mAsset_mc.y = rect.y + (rect.height - this.mAsset_mc.height) * 0.4f;

            if (bgEnabled)
            {
                this.AddBg();
            }
            else
            {
                this.RemoveBg();
            }
        }

        protected override void Layout()
        {
            base.Layout();
        }

        private void AddChildren()
        {
            this.AddAsset(null);
            this.AddTitle();
            this.AddMessage();
        }

        private void AddTitle()
        {
            const int SIZE = 36;
            TextFormat format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ColorUtils.HexToColor(0xF7E9BA), SIZE, TextFieldAlign.CENTER, false, 1.2f);
            UnityTTFBitmapTextField textField = ReversidText.CreateField(format);
            textField.width = this.mMaxWidth;
            // A negative x of half the width centres the field on the asset origin, which
            // SetContentRect places at the stage's horizontal centre.
            textField.x = -this.mMaxWidth * 0.5f;
            textField.y = 0;
            this.mAsset_mc.addChild(textField);

            textField.text = this.mTitle;
        }

        private void AddMessage()
        {
            const int SIZE = 32;
            TextFormat format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ColorUtils.HexToColor(0xF7E9BA), SIZE, TextFieldAlign.CENTER, true, 1.8f);
            UnityTTFBitmapTextField textField = ReversidText.CreateField(format);
            textField.width = this.mMaxWidth;
            // The message field gets the full stage height so long wrapped text has room below the
            // title, starting at y 75.
            textField.height = LayoutUtils.STAGE_H;
            textField.x = -this.mMaxWidth * 0.5f;
            textField.y = 75;
            this.mAsset_mc.addChild(textField);

            textField.text = this.mMessage;
        }

        private void AddBg()
        {
            // Repeated calls keep a single backdrop.
            if (this.mBg_mc != null)
            {
                return;
            }

            this.mBg_mc = new BackgroundView(BackgroundStyle.BLACK, alpha: 0.7f);
            // Index 0 makes the backdrop draw behind both text fields.
            this.addChildAt(this.mBg_mc, 0);
        }

        private void RemoveBg()
        {
            if (this.mBg_mc == null)
            {
                return;
            }

            this.mBg_mc.Destroy();
            this.removeChild(this.mBg_mc);
            this.mBg_mc = null;
        }

        private float mMaxWidth;
        private string mTitle;
        private string mMessage;
        private BackgroundView mBg_mc;
    }
}
