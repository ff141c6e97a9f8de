/*
 * Moves a display object up and down on a cosine wave around a base point once per frame, and can
 * nudge it back inside a rect in stage space. FloatingObject2D creates it on its own GameObject,
 * sets owner and Location, and toggles enabled to start and stop it. Awake disables it, so nothing
 * moves until it is enabled.
 */
using System;
using UnityEngine;
using pumpkin.display;

using Vector2 = UnityEngine.Vector2;

namespace EvdeMex.App.ReversiD.Views
{
    /// <summary>
    /// 移動レイヤーを扱う浮遊クラス。
    /// 指定したownerをLocationを原点として浮遊させます。
    /// 
    /// ------------------------
    /// How to Use
    /// ------------------------
    /// var floating = new GameObject("_floating2D_").AddComponent<Floating2D>();
    /// floating.enabled = false;  // Stop
    /// floating.enabled = true;   // Start
    /// </summary>
    public class Floating2D : MonoBehaviour
    {
        internal DisplayObject owner;   // ターゲット
        float t;   // 移動位置

        internal Vector2? Location;   // 基準位置
        /// <summary>
        /// Correction built up across frames and added every frame, so an object that has been
        /// clamped stays clamped.
        /// </summary>
        Vector2 internalOffset;   // 移動範囲制限で付与する座標オフセット値
        Rect bounds;

        public float WaveHeight { get; set; }  // 振れ幅
        public float Speed { get; set; }  // 振れ速度
        public Rect? Range { get; set; }  // 移動範囲制限

        public Floating2D()
        {
            // Defaults: a swing of ±15 units, with the phase advancing 0.07 radians per frame,
            // which is about 90 frames for a full cycle.
            WaveHeight = 15;
            Speed = 0.07f;
            internalOffset = new Vector2();
        }

        void Awake()
        {
            this.enabled = false;
        }

        void Update()
        {
            _Float();
        }

        void OnDestroy()
        {
            owner = null;
            // Destroying this component also destroys its host GameObject.
            UnityEngine.Object.Destroy(this.gameObject);
        }

        void _Float()
        {
            if (owner == null || Location == null) return;

            var location = Location.Value;
            // Example: Location (100, 200) with the defaults moves y between 185 and 215. The
            // phase advances per frame, not per second, so the speed follows the frame rate.
            location.y += Mathf.Cos(t) * WaveHeight;

            owner.x = location.x;
            owner.y = location.y;
            t += Speed;

            //-----------------------------------------------
            if (Range != null)
            {
                // Bounds are measured in stage space after the wave position is applied; empty
                // bounds skip the clamp for this frame.
                var _bounds = owner.getBounds(owner.stage);
                if (_bounds.width <= 0 || _bounds.height <= 0) { return; }

                var boundsRange = Range.Value;

                bounds.x = _bounds.x;
                bounds.y = _bounds.y;
                bounds.width = _bounds.width;
                bounds.height = _bounds.height;
                // Adding the stored offset predicts where the object will sit once the correction
                // is applied.
                bounds.position += internalOffset;
                
                // 上移動制限
                if (bounds.yMin < boundsRange.yMin)
                {
                    // Example: a bounds top of -5 against a range top of 0 raises the offset by 5,
                    // pushing the object down into range.
                    internalOffset.y += boundsRange.yMin - bounds.yMin;
                }
                // 左移動制限
                if (bounds.xMin < boundsRange.xMin)
                {
                    internalOffset.x += boundsRange.xMin - bounds.xMin;
                }
                // 右移動制限
                if (bounds.xMax > boundsRange.xMax)
                {
                    internalOffset.x += boundsRange.xMax - bounds.xMax;
                }
                // 下移動制限
                if (bounds.yMax > boundsRange.yMax)
                {
                    internalOffset.y += boundsRange.yMax - bounds.yMax;
                }
                
                owner.x += internalOffset.x;
                owner.y += internalOffset.y;
            }
            //-----------------------------------------------
        }
    }
}
