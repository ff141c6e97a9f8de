/*
 * Builds the animated title shown during a card evolution and plays it on request. The constructor
 * picks the movie-clip variant from the evolution type and the card rarity, adds it and keeps the
 * view hidden. StartAnimation fades the view in, then tweens four child clips from a large,
 * offset, transparent state into place, one after another.
 */
using UnityEngine;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using pumpkin.events;
using pumpkin.utils;
using pumpkin.tweener;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class EvolutionAnimationViewTitle : AppDisplayObjectContainer
    {
        public EvolutionAnimationViewTitle(ImmutableCardModel evolutionCard, EvolutionType evoType)
        {
            // The suffixes stack in a fixed order, so a COMBAT evolution of an S_plus card loads
            // "EvolutionAnimationViewTitle_Combat_S".
            string linkageName = "EvolutionAnimationViewTitle";
            if(evoType == EvolutionType.COMBAT)
            {
                linkageName += "_Combat";
            };
            if(evolutionCard.RarityType == RarityType.S_plus)
            {
                linkageName += "_S";
            };

            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.CARD_EVOLVE, linkageName));
            Layout();
            // Stays hidden until StartAnimation fades it in.
            visible = false;

            (this.mAsset_mc as MovieClip).mouseEnabled = false;
        }

        public override void Destroy()
        {
            base.Destroy();
        }
            
        public void StartAnimation()
        {
            FadeIn(this, 0.2f, 0, false, "linear");
            AnimateTitle();
        }

        private void AnimateTitle()
        {
            mAsset_mc.visible = true;
            GenericCollection obj = null;
            for (int i = 1; i <= 4; i++)
            {
                // Children are named c_1_mc to c_4_mc, one per loop pass.
                MovieClip c_mc = AsMovieClip(mAsset_mc, "c_" + i + "_mc");
                c_mc.alpha = 0;
                Scale(c_mc, 4);
                c_mc.visible = false;

                obj = new GenericCollection();
                obj.Add("alpha", 1);
                // The tween targets record the clip's resting position here, before the shift at
                // the end of the loop moves it, so the clip animates from the shifted spot back to
                // where it started.
                obj.Add("x", c_mc.x);
                obj.Add("y", c_mc.y);
                obj.Add("scaleX", 1);
                obj.Add("scaleY", 1);
                obj.Add("transition", "easeOutExpo");
                obj.Add("time", 0.3f);
                // Staggered starts of 0.2, 0.3, 0.4 and 0.5 seconds for i = 1 to 4.
                obj.Add("delay", i * 0.1f + 0.1f);
                Tweener.addTween(c_mc, obj)
                    .OnStartWithTarget((target) =>
                {
                    // The clip is hidden before the tween starts, so it only appears once its
                    // delay has passed.
                    target.visible = true;
                });
                c_mc.y += 40;
                c_mc.x = 0;
            }
        }
    }
}
