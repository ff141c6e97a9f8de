/*
 * Builds the coroutines that stage a battle turn's attack and skill effects, using Routine2 to
 * chain parts in series, in parallel, after delays or lazily when they start. CreateSkillDisplay
 * runs the normal attack alongside a skill sequence that shows damage displays, plays board
 * effects, runs the visitor's protection, counter-trap and counter-damage tasks, and then moves
 * values into the HP bars. ProtectionTrap, Protection and CounterTrap mostly register work on the
 * presentation visitor through its Add…Task methods instead of playing it themselves. The
 * visitor's ATK_SKILL_Delay links the parts: LetAtkGoToHPBar sets it, WaitATKFix waits for it, and
 * the skill sequence uses it to time the HP-bar moves.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
	public static partial class BattlePresentation
	{
		/// <summary>
		/// Runs the attack task and a lazily built skill task in parallel. The displays in sv are
		/// split so that drain displays are held back and shown only after counter damage. Each
		/// later step is skipped when its condition fails or its visitor task is null.
		/// </summary>
		public static IEnumerator CreateSkillDisplay(ModelVisitor modelVisitor, IPresentationVisitor visitor, RoutingVisitor rVisitor, IEnumerable<ISkillDisplay> sv)
		{
			var isPassTraverse = modelVisitor.IsPassTraverse;
			var isClockBombTraverse = modelVisitor.IsClockBombTraverse;
			var displays = new List<ISkillDisplay>();
			var drainDisplays = new List<ISkillDisplay>();
			// A pass traversal has no normal attack, so only the skill sequence runs.
			var atkTask = isPassTraverse ? Routine2.Empty() : NormalATKTask(visitor, rVisitor, modelVisitor);
			IEnumerator clockBomb_trapTask = null;
			// With a clock-bomb visitor the attack does not run at the start. It is moved into the
			// skill sequence and plays after the board effects, before the protection tasks.
			if (visitor is ClockBombPresentationVisitor)
			{
				clockBomb_trapTask = atkTask;
				atkTask = Routine2.Empty();
			}
			var skillTask = Routine2.Lazy(() => {
				// The HP check is made when the skill task starts. Clock-bomb traversals use their
				// own calculation contexts. A result above zero turns on the counter and HP-bar
				// steps below.
				var skillCounterDamageOccurrence = isClockBombTraverse ?
					modelVisitor.CalculateHP(SkillTarget.SELF, DamageCalculationContext.AFTER_PHYSICAL_COUNTER_IN_CLOCKBOMB_TRAVERSE) :
					modelVisitor.CalculateHP(SkillTarget.SELF, DamageCalculationContext.AFTER_PHYSICAL_COUNTER);
				var undeadSkillOccurrence = isClockBombTraverse ? modelVisitor.CalculateHP(SkillTarget.SELF, DamageCalculationContext.AFTER_SKILL_COUNTER_IN_CLOCKBOMB_TRAVERSE) :
					modelVisitor.CalculateHP(SkillTarget.SELF, DamageCalculationContext.AFTER_SKILL_COUNTER);
				return Routine2.Serial(
					isPassTraverse ? Routine2.Empty() : WaitATKFix(visitor),
					Routine2.Parallel(sv.Select(skillDisp => {
						// Each display is read as a DamageDisplay to learn its type. DRAIN
						// displays are set aside and yield an empty step here, and all others are
						// shown at once.
						var type = (skillDisp as DamageDisplay).Type;
						if (type == HP_ModifierType.DRAIN)
						{
							drainDisplays.Add(skillDisp);
							return Routine2.Empty();
						}
						displays.Add(skillDisp);
						return skillDisp.Show();
					})),
					Routine2.Parallel(displays.Select(disp => disp.EnhanceExpressions)),
					Routine2.Parallel(
						displays.Count(disp => disp.HasOnBoardEffect) > 0 ? BoardFx(displays) : Routine2.Empty()
					),
					clockBomb_trapTask ?? Routine2.Empty(),
					visitor.SkillProtectionTask ?? Routine2.Empty(),
					visitor.SkillCounterTrapTask ?? Routine2.Empty(),
					skillCounterDamageOccurrence > 0 ?
						Routine2.Serial(
							Routine2.Lazy(() => {
								// Clock-bomb presentations have no attack delay, so they move on
								// at once.
								if (visitor is ClockBombPresentationVisitor) return Routine2.Empty();
								// ATK_SKILL_Delay is compared with Time.time as an absolute time.
								// For example, a delay of 12.5 at a time of 12.1 waits 0.4
								// seconds, and a time already past the delay waits nothing.
								var current = Time.time;
								return (current < visitor.ATK_SKILL_Delay ? Routine2.Wait(visitor.ATK_SKILL_Delay - current) : Routine2.Empty());
							}),
							Routine2.Parallel(displays.Select(skillDisp => ((IHpBarEffector)skillDisp).GoToHPBar(modelVisitor.TurnCount))),
							visitor.SkillCounterDamageTask ?? Routine2.Empty(),
							undeadSkillOccurrence > 0 ?
								Routine2.Serial(
									Routine2.Parallel(drainDisplays.Select(disp => disp.Show())),
									Routine2.Parallel(drainDisplays.Count(disp => disp.HasOnBoardEffect) > 0 ? BoardFx(drainDisplays) : Routine2.Empty()),
									modelVisitor.IsUndeadTurn ? Routine2.Lazy(()=>{
										// On an undead turn the drain heal is first turned into
										// poison before it moves to the HP bar.
										return Routine2.Parallel(drainDisplays.Select(skillDisp => skillDisp.HealToPoison()));
									}) : Routine2.Empty(),
									Routine2.Parallel(drainDisplays.Select(skillDisp => ((IHpBarEffector)skillDisp).GoToHPBar(modelVisitor.TurnCount)))
								) : Routine2.Empty()
						) : Routine2.Empty()
				);
			});
			// The outer Lazy keeps both tasks from being combined until the returned routine is
			// first run.
			return Routine2.Lazy(() => Routine2.Parallel(atkTask, skillTask));
		}


		/// <summary>
		/// The delay is set before the attack display moves, so skill steps waiting in WaitATKFix
		/// are released. A penetrating attack also plays the shock-wave change at the same time.
		/// </summary>
		private static IEnumerator LetAtkGoToHPBar(IPresentationVisitor pVisitor, RoutingVisitor rVisitor, ModelVisitor mVisitor)
		{
			return Routine2.Serial(Routine2.Func(() => pVisitor.SetATK_SKILL_Delay(rVisitor)), Routine2.Parallel
				(pVisitor.ATKDisp.GoToHPBar(mVisitor.TurnCount), mVisitor.IsPenetrating ? PenetrateEffect.ChangeToShockWave() : Routine2.Empty()));
		}

		private static IEnumerator WaitATKFix(IPresentationVisitor pVisitor)
		{
			// Polls once per frame until ATK_SKILL_Delay is non-zero, so skill displays stay
			// behind the attack. Clock-bomb visitors skip the wait.
			if (pVisitor is ClockBombPresentationVisitor) yield break;
			while (pVisitor.ATK_SKILL_Delay == 0f) yield return null;
		}

		private static IEnumerator BoardFx(IEnumerable<ISkillDisplay> displays)
		{
			// First every display plays its board effect with the value from its own Calc. Then
			// Calc runs again for each display cast as ICalculatable, and null entries are
			// skipped.
			return Routine2.Lazy(() => Routine2.Parallel(
				Routine2.Serial(
					Routine2.Parallel(displays.Select(skillDisp => skillDisp.FxOnBoard(((DamageDisplay)skillDisp).Calc()))),
					Routine2.Parallel(displays.Cast<ICalculatable>().Select(calculatable => calculatable == null ? Routine2.Empty() : calculatable.Calc()))
				)
			));
		}

		public static IEnumerator ProtectionTrap(IPresentationVisitor visitor, ModelVisitor modelVisitor, ISkill skill)
		{
			var ui = modelVisitor.IsPlayersTurn ? EnemyUI.Instance : (IBattleUI)PlayerUI.Instance;
			// Checks run in order, so a skill with ByTotalDamaged counts as BOTH even if it also
			// has the other methods. A skill with none of them is UNKNOWN and registers nothing.
			var protectionType = skill.GetSkillCalcMethod<ByTotalDamaged>() != null ? ProtectionType.BOTH :
								 skill.GetSkillCalcMethod<BySkillDamaged>() != null ? ProtectionType.SKILL :
								 skill.GetSkillCalcMethod<ByPhysicalDamaged>() != null ? ProtectionType.ATK : ProtectionType.UNKNOWN;

			// The trap animation task is only built here. It runs later from whichever list it is
			// added to.
			var task = Routine2.Parallel(ui.AddProtectionEffect(protectionType, false), InvokeTrap(visitor, skill, modelVisitor, false));
			if (protectionType == ProtectionType.BOTH || protectionType == ProtectionType.SKILL)
			{
				// Skill protection is added through a deferred Func. Physical protection below is
				// applied at once.
				visitor.AddSkillProtectionTask(Routine2.Func(() => SkillDisplayPresentation.AddSkillProtection(modelVisitor.GetProtectionOrCounterValue(skill))));
			}
			if (protectionType == ProtectionType.BOTH || protectionType == ProtectionType.ATK)
			{
				SkillDisplayPresentation.AddPhysicalProtection(modelVisitor.GetProtectionOrCounterValue(skill));
			}
			if (protectionType == ProtectionType.SKILL)
			{
				visitor.AddSkillProtectionTask(task);
			}			
			if (protectionType == ProtectionType.BOTH || protectionType == ProtectionType.ATK)
			{
				visitor.AddPhysicalProtectionTrapTask(task);
			}

			// All real work is in the registered tasks, so the caller gets an empty routine.
			return Routine2.Empty();
		}

		/// <summary>
		/// The trap display is created at once. Its cleanup is added to TearDownTask when
		/// cleanAtEndOfPresentation is true, and otherwise runs in the 1.2-second branch.
		/// </summary>
		private static IEnumerator InvokeTrap(IPresentationVisitor visitor, ISkill trap, ModelVisitor modelVisitor, bool cleanAtEndOfPresentation)
		{
			var disp = SkillDisplayPresentation.CreateTrapDisplay(trap, modelVisitor);

			var cell = GameBoardView.Instance.GetCellByLocation(trap.Location);

			if (cleanAtEndOfPresentation)
			{
				visitor.TearDownTask.Add(CleanInvokeTrap(trap, disp));
			}

			// Timeline: the scene darkens and the bite particle loads at once. Sound and the skill
			// effect play at 0.8 s, the status icon appears at 0.3 s on the player's turn only,
			// and trap status is cleared at 1.2 s. EndTime(2) is applied to the whole group.
			return Routine2.Parallel
			(
				Routine2.Parallel(
					Routine2.Lazy(LightsManager.ToDark),
					LoadBiteParticle(),
					Routine2.Then(0.8f, Routine2.Parallel(
						Routine2.Func(() => AudioManager.PlayAudioEvent("sfx_btl023")),
						SkillPresentation.ShowSkillEffectDisplay(trap.SkillDef)
					))
				),
				Routine2.Parallel(
					disp.Show(),
					BattlePresentation.CharaSubstantialTask(cell.Piece, cell.Chara, new Location(cell.Col, cell.Row), SubstanceMode.WITHOUT_CAMERAZOOM),
					Routine2.Func(() => ParticleManager.Instance.DestroyBoardParticle(trap.UqId)),
					Routine2.Then(0.3f, modelVisitor.IsPlayersTurn ? StatusIconPresentation.AddStatusIcon(trap, modelVisitor.PlayersRegion, true) : Routine2.Empty()),
					Routine2.Then(1.2f, Routine2.Parallel(
						Routine2.Serial(
							Routine2.Func(() =>
							{
								cell.Piece.SetTrapStatus(false, true);
							}),
							RevertCharaSubstantial(cell.Piece, cell.Chara, SubstanceMode.WITHOUT_CAMERAZOOM, true)
						),
						SkillIconLv.ShowAll(),
						cleanAtEndOfPresentation ? Routine2.Empty() : CleanInvokeTrap(trap, disp)
					))
				)
			).EndTime(2);
		}

		/// <summary>
		/// Removes the status icon, hides the display and destroys it, all in parallel.
		/// </summary>
		private static IEnumerator CleanInvokeTrap(ISkill trap, IDisplay skillDisp)
		{
			return Routine2.Parallel(StatusIconPresentation.RemoveStatusIcon(trap), skillDisp.Hide(), Routine2.Func(skillDisp.Destroy));
		}

		private static IEnumerator LoadBiteParticle()
		{
			// Waits frame by frame for the asset bundle request, then places the particle at the
			// screen centre in the overlay camera.
			var request = AssetBundleUtils.LoadBattleParticle("T2");
			while (request.keepWaiting) yield return null;
			var go = UnityUtils.CreateParticle(request.GetAsset<GameObject>(), 16);
			OverlayParticlesCamera.AddGameObject(go, new Vector2(Screen.width / 2, Screen.height / 2));
		}

		public static IEnumerator Protection(IPresentationVisitor visitor, ModelVisitor modelVisitor, ISkill skill)
		{
			var protectionType = skill.GetSkillCalcMethod<ByTotalDamaged>() != null ? ProtectionType.BOTH :
								 skill.GetSkillCalcMethod<BySkillDamaged>() != null ? ProtectionType.SKILL :
								 skill.GetSkillCalcMethod<ByPhysicalDamaged>() != null ? ProtectionType.ATK : ProtectionType.UNKNOWN;
			if (protectionType == ProtectionType.BOTH || protectionType == ProtectionType.SKILL)
			{
				visitor.AddSkillProtectionTask(Routine2.Func(() => SkillDisplayPresentation.AddSkillProtection(modelVisitor.GetProtectionOrCounterValue(skill))));
			}
			// A penetrating attack gets no physical protection, and HasPhysicalProtection is set
			// only when physical protection is added. No trap animation is registered here.
			if (!modelVisitor.IsPenetrating && (protectionType == ProtectionType.BOTH || protectionType == ProtectionType.ATK))
			{
				SkillDisplayPresentation.AddPhysicalProtection(modelVisitor.GetProtectionOrCounterValue(skill));
				visitor.HasPhysicalProtection = true;
			}
			return Routine2.Empty();
		}

		public static IEnumerator ClockbombProtection(ModelVisitor mVisitor, ISkill skill)
		{
			// Dead skills, and skills whose display is not a SkillDisplay, produce nothing.
			if (skill.IsDead) return Routine2.Empty();
			var skillDisp = SkillDisplayPresentation.CreateSkillDisplay(SkillDisplayType.NO_VALUE, skill, mVisitor) as SkillDisplay;
			if (skillDisp == null) return Routine2.Empty();
			UniSWFUtils.AddToDisplayList(skillDisp, true, Layer.OVERLAY);
			var cellView = GameBoardView.Instance.GetCellByLocation(skill.Location);
			var fxId = ParticleManager.GetFxIdBySkill(skill, mVisitor.TrapComboStatusManager, mVisitor.PlayersRegion);
			// The clock view is destroyed only after the display flash (shown for 0.1 s),
			// keep-protection effects, board effect and status icon have all finished.
			return Routine2.Serial(
				Routine2.Parallel(
					cellView.FireClockView(),
					Routine2.Serial(
						skillDisp.Show(),
						Routine2.Wait(0.1f),
						skillDisp.Hide(),
						Routine2.Func(skillDisp.Destroy)
					),
					ShowKeepProtectionEffects(mVisitor, skill),
					ParticleManager.Instance.ShowOnBoardFX(fxId, cellView, UnityEngine.Vector3.zero, UnityEngine.Vector3.one, UnityEngine.Quaternion.identity, skill.UqId),
					StatusIconPresentation.AddStatusIcon(skill, mVisitor.PlayersRegion, true)
				),
				Routine2.Func(cellView.DestroyClockView)
			);
		}

		/// <summary>
		/// counter trap
		/// </summary>
		public static void CounterTrap(IPresentationVisitor visitor, ModelVisitor modelVisitor, ISkill skill, ProtectionType protectionType)
		{
			// On the player's turn the effect is shown on the enemy UI, and otherwise on the
			// player UI.
			var ui = modelVisitor.IsPlayersTurn ? EnemyUI.Instance : (IBattleUI)PlayerUI.Instance;

			// The flag is true when the visitor asked for a counter of neither BOTH nor this
			// protection type.
			bool isNotAddAtk = visitor.ReqCounterPresentation != ProtectionType.BOTH && visitor.ReqCounterPresentation != protectionType;
			AddCounterDMGEffect(visitor, modelVisitor, skill, protectionType, isNotAddAtk);

			// Only ATK counters are recorded, so a skill already used as an ATK counter skips its
			// trap animation on any later counter. Types other than ATK and SKILL build the task
			// but never register it.
			var isAlreadyInvoked = visitor.InvokedATKCounter.Contains(skill.UqId);
			var task = Routine2.Parallel(ui.AddProtectionEffect(protectionType, true), isAlreadyInvoked ? Routine2.Empty() : InvokeTrap(visitor, skill, modelVisitor, false));
			if (protectionType == ProtectionType.ATK)
			{
				visitor.AddPhysicalCounterTrapTask(task);
			}
			else if (protectionType == ProtectionType.SKILL)
			{
				visitor.AddSkillCounterTrapTask(task);
			}

			if (protectionType == ProtectionType.ATK)
			{
				visitor.InvokedATKCounter.Add(skill.UqId);
			}
		}

		/// <summary>
		/// The dragon scale covers its side's HP bar while it is kept.
		/// </summary>
		public static IEnumerator DragonScale(IPresentationVisitor visitor, ModelVisitor modelVisitor, ISkill skill)
		{
			// Picks the UI of the skill's own region. If that UI instance is null, nothing is
			// shown.
			var ui = skill.Region == modelVisitor.PlayersRegion ? (IBattleUI)PlayerUI.Instance : EnemyUI.Instance;
			return ui == null ? Routine2.Empty() : Routine2.Serial(ui.AddKeepProtection(skill), ui.AddProtectionEffect(ProtectionType.DRAGON_SCALE, false));
		}

		public static IEnumerator OpponentDMGByATK(IPresentationVisitor pVisitor, RoutingVisitor rVisitor, ModelVisitor mVisitor)
		{
			// Slides in the UI first. The normal attack plays only when Invoked_5F is empty. The
			// routine then waits until summoning has finished.
			return Routine2.Serial(ShowUI(),
				rVisitor.Invoked_5F.Count == 0 ? Routine2.Lazy(() => NormalATKTask(pVisitor, rVisitor, mVisitor)) : Routine2.Empty(),
				WaitSummonEffects(pVisitor)
				);
		}

		public static IEnumerator ShowUI()
		{
			// Slides in both the player and opponent UI. EndTime(0.01f) is applied to the slide.
			return UIPresentation.SlideIn(PlayerType.PLAYER_AND_OPPONENT).EndTime(0.01f);
		}

		private static IEnumerator WaitSummonEffects(IPresentationVisitor pVisitor)
		{
			// Checks IsSummoning once per frame.
			while (pVisitor.IsSummoning)
			{
				yield return null;
			}
		}
	}
}
