/*
 * Wraps a Unity AsyncOperation under a content name so it fits the asset operation base class.
 * Both completion and progress are read from the wrapped operation.
 */
using UnityEngine;

namespace EvdeMex.App.ReversiD.Assets
{
    public class NamedAsyncOperation : AssetAsyncOperation
    {
        private string m_Name;
        private AsyncOperation m_AsyncOperation;

        public NamedAsyncOperation(string name, AsyncOperation asyncOperation)
        {
            m_Name = name;
            // If asyncOperation is null, progress reports the base value of -1 instead of a ratio.
            m_AsyncOperation = asyncOperation;
        }

        /// <summary>
        /// 終了フラグ
        /// </summary>
        protected override bool IsDone()
        {
            return m_AsyncOperation.isDone;
        }

        /// <summary>
        /// アセットバンドル、シーンなど処理のコンテンツ名
        /// </summary>
        public override string name { get { return m_Name; } }
        /// <summary>
        /// 進捗率
        /// </summary>
        public override float progress { get { return m_AsyncOperation == null ? base.progress : m_AsyncOperation.progress; } }
    }
}
