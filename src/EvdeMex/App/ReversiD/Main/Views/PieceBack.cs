/*
 * Draws the back of a piece for a given rarity, loading one of four clips from the MAIN_PIECE
 * library, with each plus rarity sharing its base clip. Create is the factory. S and S_plus get
 * PieceBack_S, which runs the base setup and then makes three named parts of the loaded clip
 * blink.
 */
using UnityEngine;
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class PieceBack : AppDisplayObjectContainer
    {
        public PieceBack(RarityType type)
        {
            RarityType = type;
            AddChildren();
        }

        /// <summary>
        /// Use this rather than the constructor to get the blinking variant for S ranks.
        /// </summary>
        public static PieceBack Create(RarityType type)
        {
            if(type == RarityType.S || type == RarityType.S_plus)
            {
                return new PieceBack_S(type);
            }
            return new PieceBack(type);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public RarityType RarityType { get; private set; }

        private void AddChildren()
        {
            string linkageName = null;
            // Each plus rarity maps to the same clip as its base letter; for example, B_plus loads
            // PieceBack_B.
            switch(RarityType)
            {
                case RarityType.A:
                case RarityType.A_plus:
                    linkageName = "PieceBack_A";
                    break;
                case RarityType.B:
                case RarityType.B_plus:
                    linkageName = "PieceBack_B";
                    break;
                case RarityType.C:
                case RarityType.C_plus:
                    linkageName = "PieceBack_C";
                    break;
                case RarityType.S:
                case RarityType.S_plus:
                    linkageName = "PieceBack_S";
                    break;
            }

            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_PIECE, linkageName));
        }
    }

    public class PieceBack_S : PieceBack
    {
        /// <summary>
        /// The base constructor has already loaded the asset, so the named parts exist when this
        /// body runs.
        /// </summary>
        public PieceBack_S(RarityType type) : base(type)
        {
            mAsset_mc.addChild(CreateBlink("light_1_mc", 3f));
            mAsset_mc.addChild(CreateBlink("flash_mc", 3f));
            // light_2_mc goes in at index 0, so its wrapper sits beneath the other parts.
            mAsset_mc.addChildAt(CreateBlink("light_2_mc", 3f), 0);
        }

        private BlinkView CreateBlink(string name, float speed)
        {
            // Finds the named clip inside the asset and wraps it in a BlinkView that pulses alpha
            // from 0 to 1 at the given speed; the wrapper is what gets added back.
            MovieClip mc = AsMovieClip(mAsset_mc, name);
            BlinkView blink = new BlinkView(mc);
            blink.BlinkAlpha(speed, 0f, 1f);
            return blink;
        }
    }
}
