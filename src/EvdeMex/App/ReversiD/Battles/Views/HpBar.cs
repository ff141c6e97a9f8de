namespace EvdeMex.App.ReversiD.Battles.Views
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Battles.Core.Skills;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using EvdeMex.App.ReversiD.Utils;
    using pumpkin.display;
    using pumpkin.text;
    using UnityEngine;

    /// <summary>
    /// HPバー
    /// The HP of a side: the value shown (Current) out of its max (Total), moved by the damages
    /// and heals that reach it, with the protections in force shown beside it.
    /// </summary>
    public class HpBar : DisplayObjectContainer
    {
        private readonly MovieClip _asset;
        private readonly List<ISkill> _keepProtections = new List<ISkill>();
        private readonly List<DisplayObject> _progressDmgDisps = new List<DisplayObject>();
        private float _totalDispTimer;

        public static HpBar Create()
        {
            return new HpBar();
        }

        private HpBar()
        {
            name = "hpBar";
            _asset = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_HP_BAR, "hpBar");
            _asset.name = "asset";
            addChild(_asset);
        }

        /// <summary>
        /// The HP shown.
        /// </summary>
        public int Current { get; private set; }

        /// <summary>
        /// The max HP shown (raised by an HP expansion).
        /// </summary>
        public int Total { get; private set; }

        public float Rate { get { return Total <= 0 ? 0f : Mathf.Clamp01((float)Current / Total); } }

        /// <summary>
        /// Where the damage numbers fly to.
        /// </summary>
        public Vector2 DamageDisplayDestination
        {
            get { return new Vector2(x + width * Rate, y); }
        }

        /// <summary>
        /// Where the damage numbers fly to when a protection lowers them.
        /// </summary>
        public Vector2 ProtectionDestination
        {
            get { return new Vector2(x + width, y); }
        }

        public List<ISkill> KeepProtections { get { return _keepProtections; } }

        public void SetPosition(float px, float py)
        {
            x = px;
            y = py;
        }

        private void Refresh()
        {
            var bar = _asset.getChildByName("bar");
            if (bar != null)
            {
                bar.scaleX = Rate;
            }
            var label = _asset.getChildByName("hp") as TextField;
            if (label != null)
            {
                label.text = Current.ToString();
            }
        }

        public void Update_WithoutAnim(int hp)
        {
            if (Total < hp)
            {
                Total = hp;
            }
            Current = Mathf.Max(0, hp);
            Refresh();
        }

        public void SetTotal(int total)
        {
            Total = total;
            Refresh();
        }

        /// <summary>
        /// A damage or heal reaches the bar.
        /// </summary>
        public IEnumerator Damaged(int turnCount, DisplayObject dmgDisp, HP_DamagePresentationVO damageVO)
        {
            var value = damageVO.ValueFinal_WithProtection;
            var isHeal = damageVO.Type == HP_ModifierType.HEAL;
            var from = Current;
            var to = Mathf.Clamp(isHeal ? Current + value : Current - value, 0, Total > 0 ? Total : int.MaxValue);
            ResetTotalDispTimer();
            return Tween.Create(0, 1, 0.3f, 0, Easing.easeOutExpo)
                .OnUpdate(t =>
                {
                    Current = Mathf.RoundToInt(Mathf.Lerp(from, to, t));
                    Refresh();
                })
                .OnComplete(() =>
                {
                    Current = to;
                    Refresh();
                })
                .ToRoutine();
        }

        /// <summary>
        /// The max HP grows by the amount.
        /// </summary>
        public IEnumerator ExpandTotalHP(int amount)
        {
            return Routine2.Func(() =>
            {
                Total += amount;
                Current += amount;
                Refresh();
            });
        }

        public IEnumerator TransitionToZero()
        {
            var from = Current;
            return Tween.Create(0, 1, 0.5f, 0, Easing.easeOutExpo)
                .OnUpdate(t =>
                {
                    Current = Mathf.RoundToInt(Mathf.Lerp(from, 0, t));
                    Refresh();
                })
                .ToRoutine();
        }

        public IEnumerator ShowDrainFX(int turnCount, HP_DamagePresentationVO dmgVO)
        {
            return Damaged(turnCount, null, dmgVO);
        }

        public void RegisterProgressDmgDisp(DisplayObject dmgDisp)
        {
            if (dmgDisp != null && !_progressDmgDisps.Contains(dmgDisp))
            {
                _progressDmgDisps.Add(dmgDisp);
            }
        }

        public void RemoveProgressDmgDisp(DisplayObject dmgDisp)
        {
            _progressDmgDisps.Remove(dmgDisp);
        }

        public void ResetTotalDispTimer()
        {
            _totalDispTimer = Time.time;
        }

        public void SyncTotalDmgDispPos()
        {
            foreach (var disp in _progressDmgDisps)
            {
                disp.y = y;
            }
        }

        public IEnumerator AddKeepProtection(ISkill skill)
        {
            return Routine2.Func(() =>
            {
                if (skill != null && !_keepProtections.Contains(skill))
                {
                    _keepProtections.Add(skill);
                }
            });
        }

        public IEnumerator RemoveKeepProtection(ISkill skill)
        {
            return Routine2.Func(() => _keepProtections.Remove(skill));
        }

        public IEnumerator RemoveDeadProtection()
        {
            return Routine2.Func(() => _keepProtections.RemoveAll(s => s.IsDead));
        }

        public void ClearProtection()
        {
            _keepProtections.Clear();
        }

        public IEnumerator AddProtectionEffect(ProtectionType type, bool isCounter)
        {
            return Routine2.Wait(0.1f);
        }

        public void Destroy()
        {
            _keepProtections.Clear();
            _progressDmgDisps.Clear();
            if (parent != null)
            {
                parent.removeChild(this);
            }
        }
    }
}
