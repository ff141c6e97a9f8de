/*
 * Shows a running per-turn total near one side's HP bar, with a sign taken from the number style.
 * AppendValue adds to the total, clearing it first when the turn number changes, and marks it
 * dirty. ShowCurrentValue then counts from the previous total to the current one while fading in,
 * kicks the bounce loop and starts the hide timer. The bounce coroutine starts on the first Show
 * and runs until Destroy, moving the inner container by _up and _offset. The hide timer waits
 * LIFE_TIME seconds, fades and lifts the display, then resets the container. _twn and _timer hold
 * routines so that later calls can stop them first.
 */
using System.Collections;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using UnityEngine;



using EvdeMex.App.ReversiD.Utils.Essentials;

namespace EvdeMex.App.ReversiD.Battles.Views
{
    public class TotalDMGDisplay : DisplayObjectContainer, IDestroyable
    {
        public TotalDMGDisplay(int startValue, NumberStyle style, int size, PlayerType type)
        {
            // Any style name containing "RED" gets a minus sign and all others a plus, so 250 in a
            // RED style shows as -250.
            prefix = style.ToString().Contains("RED") ? "-" : "+";
            var hpbar = type == PlayerType.PLAYER ? PlayerUI.Instance.Hpbar : EnemyUI.Instance.Hpbar;
            SetLocation(hpbar);
            // The turn starts at 1, so a first AppendValue for turn 1 adds to startValue, while
            // any other turn clears it.
            _currentTurn = 1;
            _currentValue = startValue;

            _container = new DisplayObjectContainer();
            addChild(_container);

            DmgNum = CreateBasicATK(style, size);
            _container.addChild(DmgNum);
            UpdateValue(_currentValue);

            // Clears IsDirty after the first UpdateValue; only AppendValue sets it again.
            IsDirty = false;
            alpha = 0;
            visible = false;
            Overlay2DCamera.AddToDisplayList(this, true, Layer.OVERLAY);
        }

        private readonly DisplayObjectContainer _container;

        private int _currentTurn = 0;

        private int _currentValue = 0;
        private int _previousValue = 0;

        /// <summary>
        /// Per-frame bounce terms: _increase grows positive (falling) speed, _decrease damps
        /// negative (rising) speed, _grav is added every frame, and _acc is the kick
        /// ShowCurrentValue subtracts from _up.
        /// </summary>
        private readonly float _increase = 1.4f;
        private readonly float _decrease = .97f;
        private readonly float _grav = 1.5f;
        private readonly float _acc = 15.0f;

        public BitmapFontDisplay DmgNum { get; protected set; }
        public bool IsDirty { get; protected set; }

        /// <summary>
        /// Seconds the total stays up before StartHideTimer hides it.
        /// </summary>
        private readonly float LIFE_TIME = 1.2f;
        private Routine2 _twn;
        private Routine2 _timer;
        private IEnumerator bounce;

        private string prefix;

        public void Destroy()
        {
            StopAnim();
            if (DmgNum != null)
            {
                DmgNum.Destroy();
                DmgNum = null;
            }
            UnityUtils.StopCoroutine(bounce);
            bounce = null;
        }

        public void ResetAnimation()
        {
            StopAnim();
            _container.y = 0;
        }

        public void ResetCurrentValue()
        {
            _previousValue = 0;
            _currentValue = 0;
            UpdateValue(_currentValue);
            IsDirty = false;
        }

        public void SetLocation(HpBar hpbar)
        {
            // Player bars use an offset of -77 on y and other bars +13, in the bar parent's space,
            // before converting to global coordinates.
            var posFix = hpbar.parent is PlayerUI ? (hpbar.y - 77) : (hpbar.y + 13);
            var globalLocation = hpbar.parent.localToGlobal(new Vector2(0, posFix));
            // Only y comes from the bar; x is always the screen centre.
            globalLocation.x = Screen.width / 2;
            x = globalLocation.x;
            y = globalLocation.y;
        }

        public IEnumerator Show()
        {
            return Routine2.Lazy
            (() => Routine2.Serial
                (
                Routine2.Func(()=>
                {
                    alpha = 1;
                    visible = true;
                    
                }),
                // 下から出てくる演出
                Routine2.Func(StartBounce),
                Routine2.Func(ResetAndStartHideTimer)
                ));
        }

        private void StartBounce()
        {
            // Only one bounce loop ever runs. Later shows reuse it, and Destroy is the only place
            // that stops it.
            if (bounce != null) return;
            bounce = Bounce();
            UnityUtils.StartCoroutine(bounce);
        }
        public IEnumerator Hide()
        {
            StopAnim();
            // When the display is not fully shown this returns an empty routine, so no fade runs
            // and the container's y is left as it is.
            if (alpha < 1) 
                return Routine2.Empty();
            _twn = Tween.Create(1f, 0f, 0.6f, 0, Easing.easeOutExpo)
                        .OnUpdate
                        (delegate(float v)
                            {
                                alpha = v;
                                // As alpha goes from 1 to 0 the container moves to -70; at v =
                                // 0.5, for example, y is -35.
                                _container.y = (1 - v) * -70;
                            })
                        .ToRoutine();
            return _twn;
        }

        public void ShowCurrentValue(float delay)
        {
            IsDirty = false;
            StopAnim();
            StopTimer();
            // After delay, _up drops by 15, an upward kick the bounce loop picks up. Then Show and
            // a 0.4-second count from _previousValue to _currentValue run in parallel, and the
            // count ends on the exact total.
            _twn = Routine2.Then(delay,
                                 Routine2.Func(() => { _up -= _acc; }),
                                 Routine2.Parallel
                                 (Show(),
                                  Tween.Create(_previousValue, _currentValue, 0.4f, 0, Easing.linear)
                                       .OnUpdate(delegate(float v) { UpdateValue((int)v); })
                                       .OnComplete(() => UpdateValue(_currentValue))
                                      .ToRoutine()
                                 ));
            UnityUtils.StartCoroutine(_twn);
        }

        public void AppendValue(int addValue, int turnCount)
        {
            // A new turn number clears the old total and animation first. For example, a total of
            // 300 at turn 2 followed by AppendValue(50, 3) leaves previous 0 and current 50.
            if (_currentTurn != turnCount)
            {
                ResetAnimation();
                ResetCurrentValue();
            }
            _currentTurn = turnCount;
            _previousValue = _currentValue;
            _currentValue += addValue;
            IsDirty = true;
        }

        public void ResetAndStartHideTimer()
        {
            // A total of 0 never starts the hide timer, so the display then stays in whatever
            // state it has.
            if (_currentValue == 0) return;
            StopTimer();
            _timer =  Routine2.FromEnumerator(StartHideTimer());
            UnityUtils.StartCoroutine(_timer);
        }

        private IEnumerator StartHideTimer()
        {
            // Hide is passed as a method rather than called, so its alpha check happens when the
            // sequence reaches it after the wait.
            return Routine2.Serial
                (
                    Routine2.Wait(LIFE_TIME), 
                    Routine2.Lazy(Hide), 
                    Routine2.Func(ResetAnimation)
                );
        }

        private void StopTimer()
        {
            if (_timer != null) _timer.Stop();
            _timer = null;
        }

        private void StopAnim()
        {
            if (_twn == null) return;
            _twn.Stop();
            _twn = null;
        }

        private void UpdateValue(int v)
        {
            // Does nothing after Destroy, when DmgNum is null.
            if (DmgNum == null) return;
            DmgNum.String = prefix + v;
        }

        private BitmapFontDisplay CreateBasicATK(NumberStyle style, int size)
        {
            var numDisp = BitmapFontDisplay.Create(LinkageSWF.BATTLE_HP_BAR, style, Align.CENTER, 0.9f);
            numDisp.Size = size;
            numDisp.name = string.Format("TOTAL_{0}", style);
            return numDisp;
        }


        
        /// <summary>
        /// ポヨポヨポヨン
        /// </summary>
        private IEnumerator Bounce()
        {
            while(true)
            {
                // An _up of 0 means at rest; the loop idles until ShowCurrentValue kicks it.
                if(_up != 0)
                {
                    _offset += _up;
                    // Trace from _up = -15 and _offset = 0: _offset becomes -15, and _up becomes
                    // -15 × 0.97 + 1.5 = -13.05. Rising speed shrinks each frame until _up turns
                    // positive; after that it grows by 1.4 times plus 1.5 each frame.
                    _up *= _up < 0 ? _decrease : _increase;
                    _up += _grav;
                    // Crossing the rest line at 0 clamps the offset to 0 and reverses _up at a
                    // tenth of its speed. A rebound weaker than 0.5 in either direction ends the
                    // motion.
                    if(_offset > 0)
                    {
                        _offset = 0;
                        _up *= -.1f;
                        if ((_up > 0 && _up < .5f) || (_up < 0 && _up > -.5f))
                        {
                            _up = 0;
                        }
                    }
                    else if (_offset < -70)
                    {
                        // Past -70 the offset jumps back to -50 while _up keeps its value.
                        _offset = -50;
                    }
                    _container.y = _offset;
                }
                yield return null;
            }
        }


        float _up;
        float _offset;
    }
}
