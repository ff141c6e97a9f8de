/*
 * Provides turn-state variants that write battle records while a turn runs. GetRecordableState
 * swaps a TurnState for the RecordableTurnState_ class whose name has the same suffix, found by
 * reflection in the same namespace. When no such class can be built, it returns the given state.
 * Every variant overrides Clone so that copies keep the recordable type. The 2A, 3H, 4C and 4E
 * variants also override Exec: each runs the base step first, then, if mVisitor.IsRecording is
 * set, reads what that step left in the visitors and passes it to mVisitor.BattleRecords.
 */
#region
using System;
#endregion

namespace EvdeMex.App.ReversiD.Battles.Core.Models {
    public static class RecordableTurnState {
        /// <summary>
        /// The target name comes from the text after the first underscore of the runtime type name.
        /// For example, TurnState_3H in namespace N gives N.RecordableTurnState_3H, and a name like
        /// A_B_C uses only B. The result is a new default-constructed instance, not a copy, so
        /// fields of the given state are not carried over. A state that is already recordable maps
        /// to a fresh instance of its own type.
        /// </summary>
        public static TurnState GetRecordableState (TurnState state) {
            var t = state.GetType();
            var name = t.Name;
            var space = t.Namespace;

            try {
                // A type name with no underscore makes parts[1] throw, and the outer catch turns
                // that into returning the given state unchanged.
                var parts = name.Split ('_');
                var added = parts[1];

                var newName = "RecordableTurnState_" + added;
                // Type.GetType with a namespace-qualified name and no assembly name searches only
                // the calling assembly and the core library, and returns null when nothing
                // matches.
                var newType = Type.GetType (space + "." + newName);

                try {
                    // A null type makes CreateInstance throw; the inner catch swallows that and
                    // control falls through to returning the original state. The is check also
                    // stops a found type that is not a TurnState from being returned.
                    if (Activator.CreateInstance (newType) is TurnState newState) { return newState; }
                }
                catch (Exception) {
                    // ignored
                }

                return state;
            }
            catch (Exception) {
                return state;
            }
        }
    }

    internal class RecordableTurnState_Start : TurnState_Start {
        #region Methods

        /// <summary>
        /// Passing CloneInternal a new instance of this class gives the clone the recordable type,
        /// so a cloned state keeps recording. Each class below does the same with its own type.
        /// </summary>
        public override TurnState Clone() { return CloneInternal (new RecordableTurnState_Start()); }
        #endregion
    }

    internal class RecordableTurnState_End : TurnState_End {
        #region Methods

        public override TurnState Clone() { return CloneInternal (new RecordableTurnState_End()); }
        #endregion
    }

    internal class RecordableTurnState_2A : TurnState_2A {
        #region Methods

        /// <summary>
        /// Records the first new entry of the acting side as the drawn card, but only from turn
        /// count 3 on. With TurnCount 2 nothing is written; with TurnCount 3 and two entries in
        /// NewEntry_self, only entry 0 is recorded.
        /// </summary>
        internal override void Exec (RoutingVisitor visitor, Core.Models.ModelVisitor mVisitor,
                                     Core.Models.TurnStateMachine stateMachine, Interfaces.ITurnStatePresentation presentation,
                                     Interfaces.IPresentationVisitorFactory             pFactory) {
            // Base runs first, so everything read below is the state this step left behind. Moving
            // it after the recording would read values from before the step.
            base.Exec (visitor, mVisitor, stateMachine, presentation, pFactory);
            if (mVisitor.IsRecording) {
                int turnCount = mVisitor.TurnCount;
                if(turnCount >= 3) {
                    var entryList = visitor.NewEntry_self;
                    // A null or empty entry list records nothing.
                    if(entryList != null && entryList.Count > 0) {
                        mVisitor.BattleRecords.SetDrawnCard(entryList[0]);
                    }
                }
            }
        }
        #endregion
        #region Methods

        /// <summary>
        /// Because the clone is this recordable type, it also runs the recording Exec above.
        /// </summary>
        public override TurnState Clone() { return CloneInternal (new RecordableTurnState_2A()); }
        #endregion
    }

    internal class RecordableTurnState_2B : TurnState_2B {
        #region Methods

        public override TurnState Clone() { return CloneInternal (new RecordableTurnState_2B()); }
        #endregion
    }

    internal class RecordableTurnState_2C : TurnState_2C {
        #region Methods

        public override TurnState Clone() { return CloneInternal (new RecordableTurnState_2C()); }
        #endregion
    }

    internal class RecordableTurnState_2D : TurnState_2D {
        #region Methods

        public override TurnState Clone() { return CloneInternal (new RecordableTurnState_2D()); }
        #endregion
    }

    internal class RecordableTurnState_2E : TurnState_2E {
        #region Methods

        public override TurnState Clone() { return CloneInternal (new RecordableTurnState_2E()); }
        #endregion
    }

    internal class RecordableTurnState_2F : TurnState_2F {
        #region Methods

        public override TurnState Clone() { return CloneInternal (new RecordableTurnState_2F()); }
        #endregion
    }

    internal class RecordableTurnState_2G : TurnState_2G {
        #region Methods

        public override TurnState Clone() { return CloneInternal (new RecordableTurnState_2G()); }
        #endregion
    }

    internal class RecordableTurnState_2H : TurnState_2H {
        #region Methods

        public override TurnState Clone() { return CloneInternal (new RecordableTurnState_2H()); }
        #endregion
    }

    internal class RecordableTurnState_2L : TurnState_2L {
        #region Methods

        public override TurnState Clone() { return CloneInternal (new RecordableTurnState_2L()); }
        #endregion
    }

    internal class RecordableTurnState_2K : TurnState_2K {
        #region Methods

        public override TurnState Clone() { return CloneInternal (new RecordableTurnState_2K()); }
        #endregion
    }

    internal class RecordableTurnState_2M : TurnState_2M {
        #region Methods

        public override TurnState Clone() { return CloneInternal (new RecordableTurnState_2M()); }
        #endregion
    }

    internal class RecordableTurnState_2N : TurnState_2N {
        #region Methods

        public override TurnState Clone() { return CloneInternal (new RecordableTurnState_2N()); }
        #endregion
    }

    internal class RecordableTurnState_3A : TurnState_3A {
        #region Methods

        public override TurnState Clone() { return CloneInternal (new RecordableTurnState_3A()); }
        #endregion
    }

    internal class RecordableTurnState_3D : TurnState_3D {
        #region Methods

        public override TurnState Clone() { return CloneInternal (new RecordableTurnState_3D()); }
        #endregion
    }

    internal class RecordableTurnState_3F : TurnState_3F {
        #region Methods

        public override TurnState Clone() { return CloneInternal (new RecordableTurnState_3F()); }
        #endregion
    }

    internal class RecordableTurnState_3H : TurnState_3H {
        #region Methods

        internal override void Exec (RoutingVisitor visitor, Core.Models.ModelVisitor mVisitor,
                                     Core.Models.TurnStateMachine stateMachine, Interfaces.ITurnStatePresentation presentation,
                                     Interfaces.IPresentationVisitorFactory             pFactory) {
            base.Exec (visitor, mVisitor, stateMachine, presentation, pFactory);

            // Records a result only when the reason is positive. A zero or negative reason writes
            // nothing.
            if (mVisitor.IsRecording && visitor.Invoke_3H_Reason > 0) {
                var loc = mVisitor.FLines.Head.Location;
                // A null head location is skipped, and only a cell flagged as a question cell gets
                // a result. Any other cell at that location writes nothing.
                if(loc != null) {
                    var cell = mVisitor.Board.GetCellByLocation(loc);
                    if(cell.IsQuestionCell) {
                        mVisitor.BattleRecords.SetQuestionCellResult(loc, visitor.Invoke_3H_Reason);
                    }
                }
            }
        }
        #endregion
        #region Methods

        /// <summary>
        /// The clone keeps the question-cell recording of Exec above.
        /// </summary>
        public override TurnState Clone() { return CloneInternal (new RecordableTurnState_3H()); }
        #endregion
    }

    internal class RecordableTurnState_3I : TurnState_3I {
        #region Methods

        public override TurnState Clone() { return CloneInternal (new RecordableTurnState_3I()); }
        #endregion
    }

    internal class RecordableTurnState_4A : TurnState_4A {
        #region Methods

        public override TurnState Clone() { return CloneInternal (new RecordableTurnState_4A()); }
        #endregion
    }

    internal class RecordableTurnState_4B : TurnState_4B {
        #region Methods

        public override TurnState Clone() { return CloneInternal (new RecordableTurnState_4B()); }
        #endregion
    }

    internal class RecordableTurnState_4C : TurnState_4C {
        #region Methods

        internal override void Exec (RoutingVisitor visitor, Core.Models.ModelVisitor mVisitor,
                                     Core.Models.TurnStateMachine stateMachine, Interfaces.ITurnStatePresentation presentation,
                                     Interfaces.IPresentationVisitorFactory             pFactory) {
            base.Exec (visitor, mVisitor, stateMachine, presentation, pFactory);

            // Invoked_4C holds a single skill; null means nothing was invoked in this step and
            // nothing is recorded.
            if (mVisitor.IsRecording && visitor.Invoked_4C != null) {
                mVisitor.BattleRecords.SetInvokedSkill (visitor.Invoked_4C);
            }
        }
        #endregion
        #region Methods

        /// <summary>
        /// The clone keeps the single-skill recording of Exec above.
        /// </summary>
        public override TurnState Clone() { return CloneInternal (new RecordableTurnState_4C()); }
        #endregion
    }

    internal class RecordableTurnState_4D : TurnState_4D {
        #region Methods

        public override TurnState Clone() { return CloneInternal (new RecordableTurnState_4D()); }
        #endregion
    }

    internal class RecordableTurnState_4E : TurnState_4E {
        #region Methods

        internal override void Exec (RoutingVisitor visitor, Core.Models.ModelVisitor mVisitor,
                                     Core.Models.TurnStateMachine stateMachine, Interfaces.ITurnStatePresentation presentation,
                                     Interfaces.IPresentationVisitorFactory             pFactory) {
            base.Exec (visitor, mVisitor, stateMachine, presentation, pFactory);

            if (mVisitor.IsRecording && visitor.Invoked_4E != null) {
                // Invoked_4E is a list, recorded one skill at a time in list order; an empty list
                // writes nothing.
                visitor.Invoked_4E.ForEach (skill => {
                    mVisitor.BattleRecords.SetInvokedSkill (skill);
                });
            }
        }
        #endregion
        #region Methods

        /// <summary>
        /// The clone keeps the list recording of Exec above.
        /// </summary>
        public override TurnState Clone() { return CloneInternal (new RecordableTurnState_4E()); }
        #endregion
    }
}
