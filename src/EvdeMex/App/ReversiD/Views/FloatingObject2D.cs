/*
 * Display subclass that floats itself by creating a Floating2D behaviour on a new GameObject and
 * pointing it at this object. Wave height, speed, location and range settings are forwarded to
 * that behaviour. The object starts at Location zero and stopped. StartFloating and StopFloating
 * toggle the behaviour, and Destroy disposes of it before the base removal.
 */
using System;
using UnityEngine;
using pumpkin.display;
using EvdeMex.App.ReversiD.Common.Interfaces;

using Vector2 = UnityEngine.Vector2;

namespace EvdeMex.App.ReversiD.Views
{
    /// <summary>
    /// 移動レイヤーを扱うIFloating2Dの実装クラス。
    /// 
    /// ※要素移動を行うMoviClip等でDisplay.cs継承クラスを拡張し
    /// IFloating2D.cs実装して使用
    /// </summary>
	public class FloatingObject2D : Display, IFloating2D
	{
		protected Floating2D _behaviour;

        public FloatingObject2D(Rect? range = null) : base(null)
		{
            _behaviour = new GameObject("_floating2D_").AddComponent<Floating2D>();
            _behaviour.owner = this as DisplayObject;

            // Range is applied through the Rect? overload, which is separate from the base
            // Initialize that takes a child.
            this.Initialize(range);
            this.Location = Vector2.zero;
            this.StopFloating();
        }
        
        public void Initialize(Rect? range = null)
        {
            if(_behaviour != null)
            {
                _behaviour.Range  = range;
            }
        }
		
		public float WaveHeight {
			get { return _behaviour.WaveHeight; }
			set { _behaviour.WaveHeight = value; }
		}
		
		public float Speed {
			get { return _behaviour.Speed; }
			set { _behaviour.Speed = value; }
		}

        public virtual Vector2 Location
		{
			// Reads the behaviour's nullable base point; the constructor sets it to zero, so it
			// has a value from the start.
			get { return (Vector2)_behaviour.Location; }
			set
			{
				if (_behaviour != null)
				{
					_behaviour.Location = value;
				}
			}
		}
				
		protected virtual void DisposeBehaviour()
		{
			if( _behaviour == null ) { return; }
			
			// Unity destroys the component at the end of the frame; its OnDestroy then destroys
			// the _floating2D_ GameObject as well.
			UnityEngine.Object.Destroy(_behaviour);
			
            _behaviour = null;
		}
		
		public override void Destroy ()
		{
            DisposeBehaviour();
			base.Destroy();
		}
		
		public void StartFloating()
		{
			if( _behaviour == null ) { return; }
			
			_behaviour.enabled = true;
		}
		
		public void StopFloating()
		{
			if( _behaviour == null ) { return; }
			
			_behaviour.enabled = false;
		}
	}
}
