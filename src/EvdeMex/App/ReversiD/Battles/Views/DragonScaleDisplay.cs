/*
 * Draws a row of 23 scale sprites whose colour cycles and whose fade pulse travels from left to
 * right each frame. Show attaches one ENTER_FRAME listener with a frame counter, and Hide removes
 * it. Each block derives its alpha from the same counter shifted by its index.
 */
using pumpkin.display;
using pumpkin.events;
using System.Collections.Generic;

using System.Linq;
using UnityEngine;
using EvdeMex.App.ReversiD.Assets;

namespace EvdeMex.App.ReversiD.Battles.Views
{
	public class DragonScaleDisplay : DisplayObjectContainer 
	{
		private List<DragonScaleBlock> _scales = null;
		
		public DragonScaleDisplay()
		{
			// Starts hidden so that the visible guard in Show lets the first call through.
			Hide();
			_scales = Enumerable.Range( 0, 23 ).ToList().Select( i => new DragonScaleBlock( i ) ).ToList();
			_scales.ForEach( (DragonScaleBlock dScale) => {
				this.addChild( dScale.Asset );
			});
		}
		
		
		public void Show()
		{
			// The guard stops a second listener from being stacked while the effect is already
			// running.
			if( this.visible ) return;
			int v = 0;

			this.addEventListener( CEvent.ENTER_FRAME, (CEvent ev) => {
				DragonScaleEffectParams prm = DragonScaleEffectParams.Instance;
				float lifeTimeFrames = prm.fadeInFrames + prm.visibleFrames + prm.fadeOutFrames + prm.invisibleFrames;
				// One colour cycle spans the full block lifetime. The hue curve is scaled from
				// degrees by 360 and the saturation and value curves by 255.
				float t = (float)( v %  lifeTimeFrames ) / lifeTimeFrames;
				float h = (float)prm.color_h.Evaluate( t ) / 360.0f;
				float s = (float)prm.color_s.Evaluate( t ) / 255.0f;
				float vv = (float)prm.color_v.Evaluate( t ) / 255.0f;	
				Color color = Color.HSVToRGB( h, s, vv );
				color.a = 1.0f;
				_scales.ForEach( (DragonScaleBlock dScale) => {
					dScale.Update( v, color );
				});
				v++;
			});

			this.visible = true;
		}

		public void Hide()
		{
			this.removeAllEventListeners( CEvent.ENTER_FRAME );
			this.visible = false;
		}
	}

	public class DragonScaleBlock
	{
		public DisplayObjectContainer Asset { get; private set; }
		private int _index;
		private readonly DisplayObject _base;

		public DragonScaleBlock( int index )
		{
			_index = index;
			Asset = LinkageSWF.CreateMovieClip (LinkageSWF.BATTLE_HP_BAR, "dragonScale");
			// Blocks sit edge to edge. Block 3 of a 40-wide asset starts at x = 120.
			Asset.x = ( Mathf.FloorToInt ((float) index * Asset.width));
			_base = Asset.getChildByName<DisplayObject>( "scale" );
		}

		internal void Update( float v, Color color )
		{
			UpdateAlpha( v );
			_base.colorTransform = color;
		}

		private void UpdateAlpha( float v )
		{
			DragonScaleEffectParams prm = DragonScaleEffectParams.Instance;
			float fade_in_frames = prm.fadeInFrames;
			float visible_frames = prm.visibleFrames;
			float fade_out_frames = prm.fadeOutFrames;
			float invisible_frames = prm.invisibleFrames;

			float lifeTimeFrames = fade_in_frames + visible_frames + fade_out_frames + invisible_frames;

			// Delays the pulse by index * delayFrames. With phases 10/20/10/20 (60 frames), index
			// 2 and delay 5, frame 3 becomes -7, then 53 after wrapping, which falls in the
			// invisible phase with alpha 0.
			v -= ( float ) _index * prm.delayFrames;
			v += ( v < 0.0f ) ? lifeTimeFrames : 0.0f;
			v %= lifeTimeFrames;
			
			if( v <= fade_in_frames ) {
				Asset.alpha = ( float ) v / fade_in_frames;
			} else if( v <= fade_in_frames + visible_frames ) {
				Asset.alpha = 1.0f;
			} else if( v <= fade_in_frames + visible_frames + fade_out_frames ) {
				Asset.alpha = 1.0f - (v - ( fade_in_frames + visible_frames ) ) /  fade_out_frames;
			} else {
				Asset.alpha = 0.0f;
			}
		}

	}
}
