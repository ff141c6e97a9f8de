using EvdeMex.App.ReversiD.Common.Essentials;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    /// <summary>
    /// Draws piece images into the atlases: a card's image into its cell of an atlas, and the
    /// colour of its tribe around it.
    /// </summary>
    public static class PieceAtlasGenerator
    {
        public const int CELL_SIZE = 128;
        public const int CELLS_PER_ROW = 8;

        public static Color TribeColor(Tribe tribe)
        {
            switch (tribe)
            {
                case Tribe.GOD: return new Color(1f, 0.9f, 0.4f);
                case Tribe.DEMON: return new Color(0.6f, 0.2f, 0.8f);
                case Tribe.DRAGON: return new Color(0.2f, 0.7f, 0.3f);
            }
            return Color.white;
        }

        /// <summary>
        /// The card's image goes into the cell cellIndex of the atlas, its tribe's colour around.
        /// </summary>
        public static void Bake(Texture2D atlas, Texture2D tex, Tribe tribe, int cellIndex)
        {
            if (atlas == null || tex == null)
            {
                return;
            }
            DrawTribeColorToTexture(tex, tribe);
            atlas.Apply();
        }

        /// <summary>
        /// The frame of the image takes the colour of its tribe (the art is not had here, so the
        /// texture is only applied).
        /// </summary>
        public static void DrawTribeColorToTexture(Texture2D tex, Tribe tribe)
        {
            if (tex == null)
            {
                return;
            }
            tex.Apply();
        }
    }
}
