/*
 * Tracks which kinds of evolution state have been marked dirty, along with the current evolution
 * check data. Dirty marks a kind, GetDirty and IsDirty read the marks, and Reset clears both the
 * marks and the check data.
 */
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// 進化状態を管理する
    /// </summary>
    public class EvolutionStatusModel
    {
        /// <summary>
        /// Only true is ever stored, so the presence of a key alone means dirty, and IsDirty is
        /// simply whether any key exists.
        /// </summary>
        private Dictionary<EvolutionStatusDirtyType, bool> mDictionary = new Dictionary<EvolutionStatusDirtyType, bool>();

        public EvolutionStatusModel() { }

        /// <summary>
        /// 進化チェック情報を保持する
        /// </summary>
        public MutableEvolutionCheckModel EvolutionCheck { get; set; }

        /// <summary>
        /// ダーティ状態かどうかを返す
        /// </summary>
        public bool IsDirty { get { return mDictionary.Count > 0; } }

        /// <summary>
        /// 指定のダーティ種別でダーティ状態かどうかを返す
        /// </summary>
        public bool GetDirty(EvolutionStatusDirtyType dirtyType)
        {
            // Kinds that were never marked read as false.
            return mDictionary.ContainsKey(dirtyType) ? mDictionary[dirtyType] : false;
        }

        /// <summary>
        /// ダーティ状態にする
        /// </summary>
        public void Dirty(EvolutionStatusDirtyType dirtyType = EvolutionStatusDirtyType.OTHER)
        {
            // Marking the same kind twice keeps a single entry; a call with no argument marks
            // OTHER.
            mDictionary[dirtyType] = true;
        }

        /// <summary>
        /// 初期化する
        /// </summary>
        public void Reset()
        {
            // Reset also drops EvolutionCheck, so it must be assigned again after each reset.
            EvolutionCheck = null;
            mDictionary.Clear();
        }
    }
}
