/*
 * Tracks a status per skill UqId so that armed trap skills can be told apart from fired or avoided
 * ones. Register marks new trap skills as TRAPPING, and InvokeTrap and AvoidTrap move primary trap
 * skills to FIRED or PRIMARY_IS_NO_TRAP. The two queries read that status and treat any
 * unregistered UqId as PRIMARY_IS_NO_TRAP.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
	/// <summary>
	/// 罠・コンボスキルの発動状態を管理する 
	/// </summary>
	public class TrapComboStatusManager
	{
        public TrapComboStatusManager()
        {

        }


        [JsonConstructor]
        public TrapComboStatusManager(Dictionary<string, TrapComboStatus> trapStatus)
        {
            _trapStatus = trapStatus;
        }

	    public enum TrapComboStatus
		{ PRIMARY_IS_NO_TRAP, TRAPPING, FIRED }

        [JsonProperty]
        private readonly Dictionary<string, TrapComboStatus> _trapStatus
            = new Dictionary<string, TrapComboStatus>();

        public TrapComboStatusManager Clone()
        {
            // Copies the dictionary, so status changes on the clone leave this manager unchanged.
            var trapStatus = new Dictionary<string, TrapComboStatus>(_trapStatus);
            return new TrapComboStatusManager(trapStatus);
        }

		/// <summary>
        /// コンボスキルの評価を行う.
        /// </summary>
        /// <returns>コンボスキルを発動できる</returns>
        public bool IsComboActive(ISkill primaryOrSecondary)
		{
			var status = GetComboStatus(primaryOrSecondary);
			// The exact opposite of IsActiveTrap: a combo counts as active for any status but
			// TRAPPING, including an unregistered skill.
			return status != TrapComboStatus.TRAPPING; 
		}

		/// <summary>
        /// ThisSKillOwnerTrapのStatusを返す.
        /// </summary>
        /// <returns>ThisSkillOwnerTrapのStatus</returns>
        public bool IsActiveTrap(ISkill primaryOrSecondary)
		{
			var status = GetComboStatus(primaryOrSecondary);
			return status == TrapComboStatus.TRAPPING; 
		}

		/// <summary>
		/// 罠スキルがいつ発動可能かどうかを登録する
		/// </summary>
		/// <param name="primary"></param>
		public void Register(ISkill primary)
		{
			if (!primary.IsTrap) return;
			// A known UqId keeps its status, so registering a fired trap again doesn't rearm it.
			if (_trapStatus.ContainsKey(primary.UqId)) return;
			_trapStatus.Add(primary.UqId, TrapComboStatus.TRAPPING);
		}
		
		private TrapComboStatus GetComboStatus(ISkill primaryOrSecondary)
		{
			var key = primaryOrSecondary.UqId;
			return _trapStatus.ContainsKey(key) ?
				_trapStatus[key] :
				TrapComboStatus.PRIMARY_IS_NO_TRAP;
		}

		public void InvokeTrap(ISkill primaryOrSecondary)
		{
			if (!primaryOrSecondary.IsTrap) return;
			if (!primaryOrSecondary.IsPrimary) return;

			var key = primaryOrSecondary.UqId;
			// Remove followed by Add overwrites the status, and it also works when the UqId was
			// never registered.
			_trapStatus.Remove(key);
			_trapStatus.Add(key, TrapComboStatus.FIRED);
		}

		public void AvoidTrap(ISkill primaryOrSecondary)
		{
			if (!primaryOrSecondary.IsTrap) return;
			if (!primaryOrSecondary.IsPrimary) return;

			var key = primaryOrSecondary.UqId;
			_trapStatus.Remove(key);
			_trapStatus.Add(key, TrapComboStatus.PRIMARY_IS_NO_TRAP);
		}
		
	}

}
