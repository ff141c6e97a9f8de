/*
 * Keeps a unit's current and total HP, storing each one XOR-ed with a random mask that is redrawn
 * on every write. Expansion, recovery and ratio helpers all work on the decoded values.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils.Essentials;
using Newtonsoft.Json;
using System;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
	public class EncryptedHPModel : IHPModel
	{
		/// <summary>
		/// Source of the masks; each instance has its own.
		/// </summary>
		System.Random ran = new System.Random ();

		[JsonProperty] int _currentHP = 0;

		[JsonProperty] int _hpMask = 0;

		[JsonProperty] int _totalHP = 0;

		[JsonProperty] int _totalHPMask = 0;

		#region IHPModel implementation

		public EncryptedHPModel (int initialHp)
		{
			OriginalTotalHP = TotalHP = CurrentHP = initialHp;
		}

        /// <summary>
        /// currentHP and hpMask are stored raw, so they must be the masked pair that decodes to the
        /// intended HP; Clone relies on this.
        /// </summary>
        [JsonConstructor]
        public EncryptedHPModel(int totalHP, int originalTotalHP, int currentHP, int hpMask)
        {
            TotalHP = totalHP;
            OriginalTotalHP = originalTotalHP;
            _currentHP = currentHP;
            _hpMask = hpMask;
        }

		[JsonIgnore]
		public int CurrentHP {
			get {
				return _currentHP ^ _hpMask;
			}
			set {
				// A fresh mask per write means the stored field changes even when the same HP is
				// written again.
				_hpMask = ran.Next ();
				_currentHP = (value ^ _hpMask);
			}
		}

		[JsonIgnore]
		public int TotalHP {
			get {
				return _totalHP ^ _totalHPMask;
			}
			set {
				_totalHPMask = ran.Next ();
				_totalHP = (value ^ _totalHPMask);
			}
		}

		public int OriginalTotalHP { get; set; }

		[JsonIgnore]
		public bool IsExpandedTotalHP {
			get {
				return OriginalTotalHP < TotalHP;
			}
		}

		/// <summary>
		/// Sets the total to the given value rather than adding to it; IsExpandedTotalHP turns true
		/// once it exceeds OriginalTotalHP.
		/// </summary>
		public void ExpandTotalHP (int affectedHp)
		{
			TotalHP = affectedHp;
		}

		public void ResetExpandedHP ()
		{
			// Restores the total first so the cap below uses the original value.
			TotalHP = OriginalTotalHP;
			//current hp is over total hp
			if (CurrentHP > TotalHP) {
				CurrentHP = TotalHP;
			}
		}

		[JsonIgnore]
		public float Per {
			get {
				// Clamped to 0..1, whereas HPPercent returns the raw ratio, e.g. 120 of 100 gives
				// 1.2.
				return STMath.Clamp01 (CurrentHP / (float)TotalHP);
			}
		}

		[JsonIgnore]
		public float HPPercent {
			get {
				return CurrentHP / (float)TotalHP;
			}
		}

		public int RecoverHP ()
		{
			//減った分の1/2回復。端数切り上げ
			var beforeRecovery = CurrentHP;
			// Total 100 and current 35 give ceil(32.5) = 33, so HP becomes 68 and 33 is returned.
			// When current exceeds total the value is negative and HP stays unchanged.
			var recovery = STMath.CeilToInt ((TotalHP - CurrentHP) * 0.5f);

			if (recovery > 0) {
				CurrentHP = STMath.Clamp (CurrentHP + recovery, 0, TotalHP);
			} 

			return CurrentHP - beforeRecovery;
		}

		public void SetOriginalTotalHP (int hp)
		{
			OriginalTotalHP = TotalHP = hp;
		}

		public void Append (int append)
		{
			// Raises current, original and total HP by the same amount.
			CurrentHP += append;
			OriginalTotalHP += append;
			TotalHP += append;
		}

		#endregion

		public IHPModel Clone ()
		{
            // Passes the raw masked current HP with its mask so the copy decodes to the same
            // value; total HP is re-masked by its setter.
            return new EncryptedHPModel (TotalHP, OriginalTotalHP, _currentHP, _hpMask);
		}

	}
}
