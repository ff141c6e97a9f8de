/*
 * Keeps one pooled ChargeView per charge-type skill, keyed by the skill's unique id, in static
 * state shared by all the methods. Initialize must run first: it clears old views and sets the
 * registry, and while the registry is null AddChargeEffect and GetFlashPresentation yield empty
 * routines. Add and Remove return routines that change the dictionary only when they run, while
 * ClearChargeEffect and the show, hide and clear helpers act at once. FlashAll, at the start of
 * the player's turn, updates each view's charged value from the registry and plays its flash.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Views;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    public static class ChargePresentation
    {
        private static ChargedValueRegistry _chargedValueRegistry;
        private static Dictionary<string, ChargeView> _chargeViews = new Dictionary<string, ChargeView>();

        public static void Initialize(ChargedValueRegistry chargedValueRegistry)
        {
            ClearChargeEffect();
            _chargedValueRegistry = chargedValueRegistry;
        }

        public static IEnumerator AddChargeEffect(ISkillDef skillDef)
        {
            if (_chargedValueRegistry == null) return Routine2.Empty();

            string skillUqId = skillDef.UqId;
            if (!_chargedValueRegistry.HasChargedValue(skillUqId)) return Routine2.Empty();
            // A skill that already has a view is skipped, so repeated calls for the same card
            // don't add a second view.
            if (_chargeViews.ContainsKey(skillUqId)) return Routine2.Empty();

            return Routine2.Func(() =>
            {
                ChargeView chargeView = BattleObjectPool.ChargeViewPool.New();
                var container = GetChargeViewContainer(skillDef);
                // If the backstage piece for this skill is missing or isn't a container, the view
                // just taken from the pool is handed back and nothing is registered.
                if (container == null)
                {
                    BattleObjectPool.ChargeViewPool.Return(chargeView);
                    return;
                }
                chargeView.Initialize(skillDef.UqId, skillDef.Id, container);
                _chargeViews.Add(skillUqId, chargeView);
            });
        }

        private static pumpkin.display.DisplayObjectContainer GetChargeViewContainer(ISkillDef skillDef)
        {
            var skillUqId = skillDef.UqId;
            var bs = BackstagePresentation.PlayerBS.BattleUI.GetBackStagePieceByUqID(skillUqId);
            // The as cast yields null when the piece isn't a DisplayObjectContainer, which the
            // caller treats as no container.
            return bs as pumpkin.display.DisplayObjectContainer;
        }

        public static IEnumerator AddChargeEffect(List<IBattleCard> entry)
        {
            if (entry == null) return Routine2.Empty();
            // Only cards whose primary skill is charge-type get an effect, and the routines for
            // those cards run in parallel.
            return Routine2.Parallel(entry.Where(card => SkillUtils.IsChargeType(card.Skill_Primary)).ToList()
                .Select(
                card => AddChargeEffect(card.Skill_Primary)));
        }

        public static IEnumerator RemoveChargeEffect(string skillUqId)
        {
            if (!_chargeViews.ContainsKey(skillUqId)) return Routine2.Empty();
            return Routine2.Func(() =>
            {
                // The view is hidden before it goes back to the pool, and its key is then dropped
                // so later calls for this skill do nothing.
                _chargeViews[skillUqId].HideValue_Immediately();
                BattleObjectPool.ChargeViewPool.Return(_chargeViews[skillUqId]);
                _chargeViews.Remove(skillUqId);
            });
        }

        public static void ClearChargeEffect()
        {
            if (_chargeViews.Count == 0) return;
            // Views go back to the pool only when the pool is initialized; the dictionary is
            // emptied either way.
            if (BattleObjectPool.IsInitialized)
            {
                _chargeViews.Keys.ToList().ForEach(key =>
                {
                    BattleObjectPool.ChargeViewPool.Return(_chargeViews[key]);
                });
            }

            _chargeViews.Clear();
        }

        public static IEnumerator FlashAll(int turnCount, bool isPlayersTurn)
        {
            if (!isPlayersTurn) return Routine2.Empty(); // 自分のターン開始時のみ
            // Lazy defers reading the keys and the count until the routine runs, so views added
            // after FlashAll is called are included; EndTime gets 0.8 when any view exists and 0
            // otherwise.
            return Routine2.Lazy(() => Routine2.Parallel(_chargeViews.Keys.Select(key => GetFlashPresentation(key, turnCount))).EndTime(_chargeViews.Count > 0 ? 0.8f : 0f));
        }

        public static IEnumerator GetFlashPresentation(string skillUqId, int turnCount)
        {
            if (!_chargeViews.ContainsKey(skillUqId)) return Routine2.Empty();
            if (_chargedValueRegistry == null) return Routine2.Empty();
            var view = _chargeViews[skillUqId];
            // The registry gives the value for this turn count; once it counts as max, the view
            // plays FlashMax instead of Flash, in parallel with showing the value.
            var value = _chargedValueRegistry.GetChargedValue(skillUqId, turnCount);
            var isMax = _chargedValueRegistry.IsMax(skillUqId, value);
            view.ChargedValue = value;
            view.IsMax = isMax;
            return Routine2.Parallel(isMax ? view.FlashMax() : view.Flash(), Routine2.Func(view.ShowValue_OnCharge));
        }

        public static void ShowValue(string skillUqId)
        {
            if (!_chargeViews.ContainsKey(skillUqId)) return;
            ChargeView view = _chargeViews[skillUqId];
            // Plays the flash that matches the max state stored by the last GetFlashPresentation
            // for this skill.
            UnityUtils.StartCoroutine(view.IsMax ? view.FlashMax() : view.Flash());
            view.ShowValue(); // Always On Charging.
        }

        public static void HideValue(string skillUqId)
        {
            if (!_chargeViews.ContainsKey(skillUqId)) return;
            ChargeView view = _chargeViews[skillUqId];
            view.HideValue();
        }

        public static void ClearValue()
        {
            _chargeViews.Keys.ToList().ForEach(key =>
            {
                ChargeView view = _chargeViews[key];
                // Views are only hidden here; they stay registered and are not returned to the
                // pool.
                view.HideValue_Immediately();
            });
        }
    }
}
