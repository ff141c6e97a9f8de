using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models {
	/// <summary>
	/// VS Model.
    /// 存储对战的数据和对战的房间列表，暂且称为对战模型
    /// </summary>
    public abstract class VsModel : AppModel, IVsModel
    {
        /// <summary>
        /// 活动的单元集
        /// </summary>
		protected BattleAreaListModel mAllEventList;
	
		/// <summary>
		/// The constructor calls the virtual Parse, so a subclass override runs before the subclass
		/// constructor body.
		/// </summary>
		public VsModel(JSONNode node)
		{
			Parse(node);
		}

		public void UpdateAll()
		{ 
			foreach (BattleAreaModel model in mAllEventList) {
				model.UpdateAll();
			}
        }

		/// <summary>
		/// 当前活动
        /// </summary>
		/// <returns>The event list in session.</returns>
		public List<T> GetEventListInSession<T>() where T : BattleAreaModel
		{
			List<T> result = new List<T>();
			// The foreach casts each element to T. Elements that are not T would throw, so T must
			// match what the list holds.
			foreach (T model in mAllEventList) {
				if (BattleAreaHelper.IsInSessionNow(model)) {
					result.Add(model);
				}
			}
			
			return result;
        }

		/// <summary>
		/// Provides a way to update battle area model list with given one.
        /// If battle area model list has given battle area model, update with given one.
        /// </summary>
		/// <param name="battleArea">Battle area.</param>
		public void UpdateBattleArea(BattleAreaModel battleArea)
		{
			if (mAllEventList == null || battleArea == null) {
				return;
			}
			
			// The list itself decides whether it holds the given area. This method does nothing
			// when the list is missing or the argument is null.
			mAllEventList.UpdateBattleArea(battleArea);
        }

		protected virtual void Parse(JSONNode node)
		{
		}
		
    }

}
