/*
 * Draws an evolution item as a thumbnail: a base clip framed by rarity, the item's image loaded
 * asynchronously into a sprite, and optional rarity stars. The constructor decides once whether
 * the stars exist, and later rarity updates check the same flag. Update stores the item, toggles
 * the base, starts the image load and moves the base and stars to the item's rarity. Destroy
 * clears the image graphics.
 */
namespace EvdeMex.App.ReversiD.Main.Views {
    using System.Collections;
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Models;
    using EvdeMex.App.ReversiD.Utils;
    using EvdeMex.App.ReversiD.Views;
    using pumpkin.display;

    // ==========================================================================
    // item icon and text for evolution select page
    // ==========================================================================
    public class EvolutionItemThumbnail : Thumbnail {

        public const float SIZE = 170f;
        public const float TEX_SIZE = 256f;

#region properties
        /// <summary>
        /// Fixed at construction; when false, mRarity_mc is never created.
        /// </summary>
        private bool mEnabledRarity;
#endregion

/// EvoItem
        public IEvoItem EvoItem { get; private set; }
#region Assets
        private MovieClip mBase_mc;

        private Sprite mImage_mc;

        private RarityStarView mRarity_mc;
#endregion
        public EvolutionItemThumbnail(bool enabledRarity = true) {
            mEnabledRarity = enabledRarity;

            AddChildren();
            Layout();
        }

        public override void Destroy() {
            EvoItem = null;

            SetTexture(); // Clear Graphics

            base.Destroy();
        }

        public void Update(IEvoItem evoItem, bool forceHiddenBase = false) {
            EvoItem = evoItem;
            // evoItem's Id and Rarity are read right away, so a null item is not handled.
            mBase_mc.visible = !forceHiddenBase; 
            SetTexture(EvoItem.Id);
            UpdateRarity(EvoItem.Rarity);
        }

#region Constructions
        private void AddChildren() {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "EvolutionItemThumbnail"));
            mBase_mc = AsMovieClip(mAsset_mc, "base_mc");
            AddImage();
            AddRarity();
        }

        private void AddImage() {
            mImage_mc = new Sprite();
            mImage_mc.x = -43f;
            mImage_mc.y = -73.1f;
            mAsset_mc.addChild(mImage_mc);
        }

        private void AddRarity() {
            if (!mEnabledRarity) { return; }
            mRarity_mc = new RarityStarView(RarityStarStyle.EMBOSS);
            mAsset_mc.addChild(mRarity_mc);
            mRarity_mc.y = mBase_mc.height - 40;
        }
#endregion

#region utilities
        /// <summary>
        /// Called with no id, this only clears the image, which is how Destroy wipes it.
        /// </summary>
        private void SetTexture(string itemId = null) {
            mImage_mc.graphics.clear();
            if (itemId == null) { return; }
            UnityUtils.StartCoroutine(LoadEvolutionItemTexture(itemId));
        }

        private IEnumerator LoadEvolutionItemTexture(string itemId) {

            var request = AssetBundleUtils.LoadEvItemMaterial(itemId, false);
            // The request is awaited before its material is drawn into the sprite.
            yield return request;

            var evItemMat = request.GetMaterial();

            UniSWFUtils.DrawMaterial(evItemMat, mImage_mc);
        }

        private void UpdateRarity(int rarity) {
            // The base frame is the rarity number and is set even when stars are disabled.
            mBase_mc.gotoAndStop(rarity);
            if (!mEnabledRarity) { return; }
            mRarity_mc.Update(rarity);
            // Centers the stars on the base; for example, a base 170 wide with stars 90 wide gives
            // x 40.
            mRarity_mc.x = (mBase_mc.width - mRarity_mc.width) * 0.5f;
        }
#endregion
    }
}
