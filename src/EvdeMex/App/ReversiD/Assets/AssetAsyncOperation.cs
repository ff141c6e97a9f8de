/*
 * Base class for asset steps that a coroutine can yield on and that AssetOperationManager advances
 * through Update. Each Update runs the subclass's OnUpdate hook. When an error is set or the
 * subclass reports completion, it runs OnUpdateEnd and sets keepWaiting to false, which releases
 * the coroutine.
 */
using UnityEngine;

namespace EvdeMex.App.ReversiD.Assets
{
    public abstract class AssetAsyncOperation : CustomYieldInstruction
    {
        protected abstract bool IsDone();
        private bool m_KeepWaiting = true;
        /// <summary>
        /// Assembly-wide write access lets ParallelOperation mark its children as failed. A
        /// non-null value ends the operation on its next Update.
        /// </summary>
        protected internal string m_Error = null;

        public AssetAsyncOperation()
        {
            // Registration runs in the base constructor, before any subclass constructor body has
            // set its fields.
            AssetOperationManager.AddOperation(this);
        }

        /// <summary>
        /// エラーメッセージ
        /// </summary>
        public string error { get { return m_Error; } }

        /// <summary>
        /// 待機コルーチンを動かすフラグ
        /// </summary>
        public override bool keepWaiting { get { return m_KeepWaiting; } }

        /// <summary>
        /// 更新
        /// </summary>
        /// <returns>動作中の場合は動作中のフラグを返す</returns>
        public bool Update()
        {
            OnUpdate();

            // An error ends the operation even when IsDone would still report false.
            if (m_Error != null || IsDone())
            {
                OnUpdateEnd();
                m_KeepWaiting = false;
            }
            return m_KeepWaiting;
        }

        /// <summary>
        /// 更新イベント
        /// </summary>
        protected virtual void OnUpdate()
        {

        }
        /// <summary>
        /// 終了イベント
        /// </summary>
        protected virtual void OnUpdateEnd()
        {
        }

        /// <summary>
        /// アセットバンドル、シーンなど処理のコンテンツ名
        /// </summary>
        public virtual string name { get { return null; } }
        /// <summary>
        /// 進捗率
        /// </summary>
        public virtual float progress { get { return -1f; } }
    }
}
