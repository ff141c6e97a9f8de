/*
 * Recordable variants of numbered turn states, each subclassing its matching TurnState_ base. Each
 * Clone override passes a new instance of the same recordable type into CloneInternal, so a cloned
 * state keeps the recordable subtype. Two variants, 6A and 7A, also extend Exec: they let the base
 * state run first and then, only while the model visitor is recording, write extra entries into
 * its BattleRecords. 5H and 5I add nothing beyond a constructor.
 */
namespace EvdeMex.App.ReversiD.Battles.Core.Models {
	/// <summary>
	/// Clone hands CloneInternal a fresh RecordableTurnState_4F as its target, and the other
	/// overrides repeat this with their own type. A new recordable state needs the same override
	/// with its own type name; otherwise its clone is whatever the base Clone builds.
	/// </summary>
	class RecordableTurnState_4F : TurnState_4F {
		public RecordableTurnState_4F () { }
		public override TurnState Clone () {
			return CloneInternal (new RecordableTurnState_4F ());
		}
	}
	class RecordableTurnState_4G : TurnState_4G {
		public RecordableTurnState_4G () { }
		public override TurnState Clone () {
			return CloneInternal (new RecordableTurnState_4G ());
		}
	}
	class RecordableTurnState_4H : TurnState_4H {
		public RecordableTurnState_4H () { }
		public override TurnState Clone () {
			return CloneInternal (new RecordableTurnState_4H ());
		}
	}

	class RecordableTurnState_4J : TurnState_4J {
		public RecordableTurnState_4J () { }
		public override TurnState Clone () {
			return CloneInternal (new RecordableTurnState_4J ());
		}
	}

	class RecordableTurnState_5A : TurnState_5A {
		public RecordableTurnState_5A () { }
		public override TurnState Clone () {
			return CloneInternal (new RecordableTurnState_5A ());
		}
	}

	class RecordableTurnState_5B : TurnState_5B {
		public RecordableTurnState_5B () { }
		public override TurnState Clone () {
			return CloneInternal (new RecordableTurnState_5B ());
		}
	}

	class RecordableTurnState_5C : TurnState_5C {
		public RecordableTurnState_5C () { }
		public override TurnState Clone () {
			return CloneInternal (new RecordableTurnState_5C ());
		}
	}

	class RecordableTurnState_5D : TurnState_5D {
		public RecordableTurnState_5D () { }
		public override TurnState Clone () {
			return CloneInternal (new RecordableTurnState_5D ());
		}
	}

	class RecordableTurnState_5E : TurnState_5E {
		public RecordableTurnState_5E () { }
		public override TurnState Clone () {
			return CloneInternal (new RecordableTurnState_5E ());
		}
	}

	class RecordableTurnState_5F : TurnState_5F {
		public RecordableTurnState_5F () { }
		public override TurnState Clone () {
			return CloneInternal (new RecordableTurnState_5F ());
		}
	}

	class RecordableTurnState_5G : TurnState_5G {
		public RecordableTurnState_5G () { }
		public override TurnState Clone () {
			return CloneInternal (new RecordableTurnState_5G ());
		}
	}

	/// <summary>
	/// Declares no Clone override, so cloning this state uses whatever TurnState_5H's Clone
	/// returns.
	/// </summary>
	class RecordableTurnState_5H : TurnState_5H {
		public RecordableTurnState_5H () { }
	}

	/// <summary>
	/// Also has no Clone override, so cloning goes through TurnState_5I's Clone.
	/// </summary>
	class RecordableTurnState_5I : TurnState_5I {
		public RecordableTurnState_5I () { }
	}

	class RecordableTurnState_5J : TurnState_5J {
		public RecordableTurnState_5J () { }
		public override TurnState Clone () {
			return CloneInternal (new RecordableTurnState_5J ());
		}
	}

	class RecordableTurnState_6A : TurnState_6A {
		public RecordableTurnState_6A () { }
		/// <summary>
		/// base.Exec runs before the records are touched, so the conversion sees the state after
		/// the base turn logic. Nothing is recorded unless IsRecording is set, and
		/// ConvertDrainSkillByUndead runs only when IsUndeadTurn is also true.
		/// </summary>
		internal override void Exec (RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, Battles.Interfaces.ITurnStatePresentation presentation, Battles.Interfaces.IPresentationVisitorFactory pFactory) {
			base.Exec (visitor, mVisitor, stateMachine, presentation, pFactory);
			if (mVisitor.IsRecording) {
				if (mVisitor.IsUndeadTurn) {
					mVisitor.BattleRecords.ConvertDrainSkillByUndead ();
				}
			}
		}
		public override TurnState Clone () {
			return CloneInternal (new RecordableTurnState_6A ());
		}
	}

	class RecordableTurnState_6B : TurnState_6B {
		public RecordableTurnState_6B () { }
		public override TurnState Clone () {
			return CloneInternal (new RecordableTurnState_6B ());
		}
	}

	class RecordableTurnState_7A : TurnState_7A {
		public RecordableTurnState_7A () { }
		/// <summary>
		/// base.Exec runs first. Then, only while recording, each skill in visitor.Invoked_7A gets
		/// one SetInvokedClockBombProtectionSkill call, and an empty collection records nothing.
		/// </summary>
		internal override void Exec (RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, Battles.Interfaces.ITurnStatePresentation presentation, Battles.Interfaces.IPresentationVisitorFactory pFactory) {
			base.Exec (visitor, mVisitor, stateMachine, presentation, pFactory);
			if (mVisitor.IsRecording) {
				visitor.Invoked_7A.ForEach ((Core.Skills.ISkill skill) => {
					mVisitor.BattleRecords.SetInvokedClockBombProtectionSkill (skill);
				});
			}
		}
		public override TurnState Clone () {
			return CloneInternal (new RecordableTurnState_7A ());
		}
	}

	class RecordableTurnState_7D : TurnState_7D {
		public RecordableTurnState_7D () { }
		public override TurnState Clone () {
			return CloneInternal (new RecordableTurnState_7D ());
		}
	}

	class RecordableTurnState_7E : TurnState_7E {
		public RecordableTurnState_7E () { }
		public override TurnState Clone () {
			return CloneInternal (new RecordableTurnState_7E ());
		}
	}

	class RecordableTurnState_8F : TurnState_8F {
		public RecordableTurnState_8F () { }
		public override TurnState Clone () {
			return CloneInternal (new RecordableTurnState_8F ());
		}
	}

	class RecordableTurnState_9A : TurnState_9A {
		public RecordableTurnState_9A () { }
		public override TurnState Clone () {
			return CloneInternal (new RecordableTurnState_9A ());
		}
	}

	class RecordableTurnState_9B : TurnState_9B {
		public RecordableTurnState_9B () { }
		public override TurnState Clone () {
			return CloneInternal (new RecordableTurnState_9B ());
		}
	}

	class RecordableTurnState_9C : TurnState_9C {
		public RecordableTurnState_9C () { }
		public override TurnState Clone () {
			return CloneInternal (new RecordableTurnState_9C ());
		}
	}

	class RecordableTurnState_9D : TurnState_9D {
		public RecordableTurnState_9D () { }
		public override TurnState Clone () {
			return CloneInternal (new RecordableTurnState_9D ());
		}
	}

	class RecordableTurnState_10A : TurnState_10A {
		public RecordableTurnState_10A () { }
		public override TurnState Clone () {
			return CloneInternal (new RecordableTurnState_10A ());
		}
	}

	class RecordableTurnState_10B : TurnState_10B {
		public RecordableTurnState_10B () { }
		public override TurnState Clone () {
			return CloneInternal (new RecordableTurnState_10B ());
		}
	}

	class RecordableTurnState_10D : TurnState_10D {
		public RecordableTurnState_10D () { }
		public override TurnState Clone () {
			return CloneInternal (new RecordableTurnState_10D ());
		}
	}
}
