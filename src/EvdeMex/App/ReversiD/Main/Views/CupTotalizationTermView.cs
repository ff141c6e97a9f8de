/*
 * Cup term view for the totalization period, which builds the CupTotalizationTermView asset and
 * sets up the detail button with the base implementation. It adds nothing beyond the base children
 * and uses a 70 top margin.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
    using Main.Models;
    using pumpkin.display;
    using UnityEngine;
    using Assets;
    using ReversiD.Views;

        public class CupTotalizationTermView : AbstractCupTermView
        {
            //
            // Init / Dispose
            //
            public CupTotalizationTermView(Rect rect, CupInfoModel info) : base(rect, BattleScheduleTerm.TOTALIZATION, info)
            {
                // Build comes before InitButtons so the asset exists when the detail button is set
                // up.
                Build();
                InitButtons();
            }

            override public void Destroy()
            {
                base.Destroy();
            }


            //
            // Override
            //
            override protected void Layout()
            {
                base.Layout();
            }

            override protected MovieClip CreateAsset()
            {
                return LinkageSWF.CreateMovieClip( LinkageSWF.CUP, "CupTotalizationTermView" );
            }

            override protected void AddChildren()
            {
                base.AddChildren();
            }

            override protected float GetTopMargin()
            {
                return 70f;
            }

            private void InitButtons()
            {
                InitDetailButton();
            }
        }

}
