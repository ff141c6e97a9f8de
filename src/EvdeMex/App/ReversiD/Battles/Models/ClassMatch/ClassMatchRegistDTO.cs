/*
 * Packages the before and after state of one class match for display. The constructor copies class
 * point, tier bounds, class id and four skill gauges (beat down, combo, control, variety) from the
 * two registration records of a ClassMatchVO, and takes the gauge maxima from the after record
 * only. The derived properties compare the pairs: points gained, whether points went up, whether a
 * tier boundary was crossed, and whether a gauge reached its max in this match. PrevTierPoint and
 * NextTierPoint pick the tier bounds that apply to a point value lying between the before and
 * after points.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
namespace EvdeMex.App.ReversiD.Battles.Models.ClassMatch
{
    public class ClassMatchRegistDTO
    {
        /// <summary>
        /// Reads ClassMatchRegistBefore and ClassMatchRegistAfter with no null check, so both
        /// records must already be set on the VO.
        /// </summary>
        public ClassMatchRegistDTO (ClassMatchVO classmatchVO) {
            ClassPoint_Before = classmatchVO.ClassMatchRegistBefore.ClassPoint;
            ClassPoint_After = classmatchVO.ClassMatchRegistAfter.ClassPoint;
            ClassFromPoint_Before = classmatchVO.ClassMatchRegistBefore.ClassFromPoint;
            ClassFromPoint_After = classmatchVO.ClassMatchRegistAfter.ClassFromPoint;
            NextClassFromPoint_Before = classmatchVO.ClassMatchRegistBefore.NextClassFromPoint;
            NextClassFromPoint_After = classmatchVO.ClassMatchRegistAfter.NextClassFromPoint;
            ClassID_Before = classmatchVO.ClassMatchRegistBefore.ClassID;
            ClassID_After = classmatchVO.ClassMatchRegistAfter.ClassID;
            BeatDown_Before = classmatchVO.ClassMatchRegistBefore.BeatDown;
            Combo_Before = classmatchVO.ClassMatchRegistBefore.Combo;
            Control_Before = classmatchVO.ClassMatchRegistBefore.Control;
            Variety_Before = classmatchVO.ClassMatchRegistBefore.Variety;
            BeatDown_After = classmatchVO.ClassMatchRegistAfter.BeatDown;
            Combo_After = classmatchVO.ClassMatchRegistAfter.Combo;
            Control_After = classmatchVO.ClassMatchRegistAfter.Control;
            Variety_After = classmatchVO.ClassMatchRegistAfter.Variety;
            BeatDown_MAX = classmatchVO.ClassMatchRegistAfter.MaxBeatDown;
            Combo_MAX = classmatchVO.ClassMatchRegistAfter.MaxCombo;
            Control_MAX = classmatchVO.ClassMatchRegistAfter.MaxControl;
            Variety_MAX = classmatchVO.ClassMatchRegistAfter.MaxVariety;
        }

        public int ClassPoint_Before { get; private set; }
        public int ClassPoint_After { get; private set; }
        /// <summary>
        /// Negative after a loss: 120 before and 95 after gives -25.
        /// </summary>
        public int AquiredPoint { get { return (this.ClassPoint_After) - this.ClassPoint_Before; } }
        public int ClassFromPoint_Before { get; private set; }
        public int? NextClassFromPoint_Before { get; private set; }
        public int ClassFromPoint_After { get; private set; }
        public int? NextClassFromPoint_After { get; private set; }
        public int BeatDown_Before { get; private set; }
        public int Combo_Before { get; private set; }
        public int Control_Before { get; private set; }
        public int Variety_Before { get; private set; }

        public int BeatDown_After { get; private set; }
        public int Combo_After { get; private set; }
        public int Control_After { get; private set; }
        public int Variety_After { get; private set; }

        public int BeatDown_MAX { get; private set; }
        public int Combo_MAX { get; private set; }
        public int Control_MAX { get; private set; }
        public int Variety_MAX { get; private set; }

        public ClassMatchId ClassID_Before { get; private set; }
        public ClassMatchId ClassID_After { get; private set; }

        /// <summary>
        /// Uses &lt;=, so a match that leaves the points unchanged counts as an increase and takes
        /// the promotion branch of IsClassChange.
        /// </summary>
        public bool IsIncrease { get { return this.ClassPoint_Before <= this.ClassPoint_After; } }
        
        /// <summary>
        /// When rising, the class changes once the after point reaches the before class's next
        /// boundary; a null boundary (no higher tier) never changes. When falling, it changes once
        /// the after point drops below the before class's floor. Example: floor 100, next 200,
        /// after 210 gives true; after 90 from a lower start gives true only if 90 &lt; 100.
        /// </summary>
        public bool IsClassChange { 
            get {
                if (IsIncrease) {
                    return (this.NextClassFromPoint_Before != null) && this.ClassPoint_After >= this.NextClassFromPoint_Before;
                } else {
                    return this.ClassPoint_After < this.ClassFromPoint_Before;
                }
            } 
        }

        public bool PromotionBattle { get { return false; } }

        /// <summary>
        /// True when the after point lands exactly on either bound of the before class, for example
        /// 200 with a next boundary of 200.
        /// </summary>
        public bool IsEqualToAfterClassPoint { get { return this.ClassPoint_After == this.ClassFromPoint_Before || this.ClassPoint_After == this.NextClassFromPoint_Before ? true : false; } }

        /// <summary>
        /// Needs the gauge to have risen in this match as well as to equal the max, so a gauge that
        /// was already at max before gives false.
        /// </summary>
        public bool MasterVariety { get { return this.Variety_After > this.Variety_Before && this.Variety_After == this.Variety_MAX; } }
        public bool MasterCombo { get { return this.Combo_After > this.Combo_Before && this.Combo_After == this.Combo_MAX; } }
        public bool MasterControl { get { return this.Control_After > this.Control_Before && this.Control_After == this.Control_MAX; } }
        public bool MasterBeatDown { get { return this.BeatDown_After > this.BeatDown_Before && this.BeatDown_After == this.BeatDown_MAX; } }

        /// <summary>
        /// Returns the floor of the tier that point falls in. With no next boundary it uses the
        /// after floor. When rising, a point at or past the before class's next boundary belongs to
        /// the after tier. When falling, a point still at or above the before floor belongs to the
        /// before tier. Example: before floor 100, next 200, after floor 200; point 150 gives 100
        /// and point 205 gives 200.
        /// </summary>
        public int PrevTierPoint(int point)
        {
            if (this.NextClassFromPoint_Before == null) {
                return this.ClassFromPoint_After;
            }
            
            if (this.ClassPoint_Before <= this.ClassPoint_After) {
                return (this.NextClassFromPoint_Before != null) && point >= this.NextClassFromPoint_Before ? this.ClassFromPoint_After : this.ClassFromPoint_Before;
            } else {
                return point >= this.ClassFromPoint_Before ? this.ClassFromPoint_Before : this.ClassFromPoint_After;
            }
        }

        /// <summary>
        /// Mirrors PrevTierPoint but returns the upper bound of the tier that point falls in. It
        /// can be null when that tier has no next boundary. With the numbers from PrevTierPoint,
        /// point 150 gives 200.
        /// </summary>
        public int? NextTierPoint(int point)
        {
            if (this.NextClassFromPoint_Before == null ) {
                return this.NextClassFromPoint_After;
            }

            if (this.ClassPoint_Before <= this.ClassPoint_After) {
                return (this.NextClassFromPoint_Before != null) && point >= this.NextClassFromPoint_Before ? this.NextClassFromPoint_After : this.NextClassFromPoint_Before;
            } else {
                return point >= this.ClassFromPoint_Before ? this.NextClassFromPoint_Before : this.NextClassFromPoint_After;
            }
        }
    }
}
