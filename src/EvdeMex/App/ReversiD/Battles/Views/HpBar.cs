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
        // The turn's totals beside the bar: the damages' and the heals'.
        private readonly Dictionary<bool, TotalDMGDisplay> _totalDisps = new Dictionary<bool, TotalDMGDisplay>();
        private DragonScaleDisplay _dragonScale;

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
            var label = _asset.getChildByName<TextField>("hp");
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

        private PlayerType Owner { get { return parent is PlayerUI ? PlayerType.PLAYER : PlayerType.OPPONENT; } }

        /// <summary>
        /// A damage or heal reaches the bar: a damage shows its own number, and both add to the
        /// turn's total beside the bar.
        /// </summary>
        public IEnumerator Damaged(int turnCount, DisplayObject dmgDisp, HP_DamagePresentationVO damageVO)
        {
            var value = damageVO.ValueFinal_WithProtection;
            var isHeal = damageVO.Type == HP_ModifierType.HEAL;
            var from = Current;
            var to = Mathf.Clamp(isHeal ? Current + value : Current - value, 0, Total > 0 ? Total : int.MaxValue);
            if (value > 0 && parent != null)
            {
                if (!isHeal)
                {
                    ActualDNGDisplay.Create(parent.localToGlobal(DamageDisplayDestination), this, value, Owner);
                }
                TotalDMGDisplay total;
                if (!_totalDisps.TryGetValue(isHeal, out total))
                {
                    total = new TotalDMGDisplay(0, isHeal ? NumberStyle.GREEN126 : NumberStyle.RED126, 100, Owner);
                    _totalDisps[isHeal] = total;
                }
                total.AppendValue(value, turnCount);
                total.ShowCurrentValue(0);
            }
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
                .OnComplete(() =>
                {
                    Current = 0;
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

        /// <summary>
        /// The turn's totals stay while hits keep coming: their hide timers start again.
        /// </summary>
        public void ResetTotalDispTimer()
        {
            foreach (var total in _totalDisps.Values)
            {
                total.ResetAndStartHideTimer();
            }
        }

        public void SyncTotalDmgDispPos()
        {
            foreach (var disp in _progressDmgDisps)
            {
                disp.y = y;
            }
            if (parent == null)
            {
                return;
            }
            foreach (var total in _totalDisps.Values)
            {
                total.SetLocation(this);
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
            return Routine2.Func(() => { _keepProtections.Remove(skill); HideDragonScale(); });
        }

        public IEnumerator RemoveDeadProtection()
        {
            return Routine2.Func(() => { _keepProtections.RemoveAll(s => s.IsDead); HideDragonScale(); });
        }

        public void ClearProtection()
        {
            _keepProtections.Clear();
            HideDragonScale();
        }

        /// <summary>
        /// A protection acts on the bar; a dragon scale covers it with its scales while a kept
        /// dragon scale lasts.
        /// </summary>
        public IEnumerator AddProtectionEffect(ProtectionType type, bool isCounter)
        {
            return Routine2.Serial(Routine2.Func(() =>
            {
                if (type != ProtectionType.DRAGON_SCALE)
                {
                    return;
                }
                if (_dragonScale == null)
                {
                    _dragonScale = new DragonScaleDisplay();
                    _dragonScale.name = "dragonScale";
                    addChild(_dragonScale);
                }
                _dragonScale.Show();
            }), Routine2.Wait(0.1f));
        }

        private void HideDragonScale()
        {
            if (_dragonScale != null && !_keepProtections.Any(s => s.Type == SkillType.DRAGON_SCALE))
            {
                _dragonScale.Hide();
            }
        }

        /// <summary>
        /// The wave's marks on the bar go; the bar stays on its side's UI, which the next wave keeps.
        /// </summary>
        public void Destroy()
        {
            _keepProtections.Clear();
            _progressDmgDisps.Clear();
            foreach (var total in _totalDisps.Values)
            {
                total.Destroy();
                total.RemoveFromDisplayList();
            }
            _totalDisps.Clear();
            if (_dragonScale != null)
            {
                _dragonScale.Hide();
            }
        }
    }
}
