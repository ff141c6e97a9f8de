/*
 * Runs a stream of child operations, pulled one at a time from GetNext, with at most a set number
 * in flight, and reports their combined weighted progress. An Update that finds nothing in flight
 * fills up to the maximum. After that, each child that stops waiting goes to OnOperationFinished,
 * its weight is added to the completed total, and one new child takes its place. The operation
 * ends when nothing is left in flight, or fails when a finished child carries an error.
 */
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Assets
{
    public abstract class ParallelOperation : AssetAsyncOperation
    {
        /// <summary>
        /// Returns the next child to start, with its progress weight in rate, or null when nothing
        /// is left.
        /// </summary>
        protected abstract AssetAsyncOperation GetNext(out int rate);

        protected int m_MaxCount { get; private set; }
        /// <summary>
        /// Denominator of progress. It stays 1 unless a subclass changes it, and progress only
        /// spans 0 to 1 when it equals the summed weights of all children; for example, three
        /// children of weight 2 need 6.
        /// </summary>
        protected int m_ProgressTotal = 1;
        /// <summary>
        /// Sum of the weights of children that finished without error.
        /// </summary>
        protected int m_Completed = 0;

        private List<AssetAsyncOperation> m_InProgressOperations;
        private Dictionary<AssetAsyncOperation, int> m_OperationRates;

        public ParallelOperation(int maxCount)
        {
            m_MaxCount = maxCount;
            m_InProgressOperations = new List<AssetAsyncOperation>();
            m_OperationRates = new Dictionary<AssetAsyncOperation, int>();
        }

        /// <summary>
        /// 終了フラグ
        /// </summary>
        protected override bool IsDone()
        {
            // 処理中の項目が無くなったら終了
            return m_InProgressOperations.Count == 0;
        }

        /// <summary>
        /// 更新イベント
        /// </summary>
        protected override void OnUpdate()
        {
            // An empty list means either the first Update or that every child has been consumed.
            // Refilling tells the two apart, because IsDone is checked right after this hook.
            if (m_InProgressOperations.Count > 0)
            {
                // The index advances only past a child that is still waiting. Removing a finished
                // child shifts the next one into slot i, and its replacement is appended, so it is
                // checked later in this same pass.
                for (int i = 0; i < m_InProgressOperations.Count;)
                {
                    AssetAsyncOperation operation = m_InProgressOperations[i];
                    // キープフラグを保持しているか
                    if (operation.keepWaiting)
                    {
                        i++;
                        // 待機しているのでスキップ
                        continue;
                    }

                    // 終了イベント
                    OnOperationFinished(operation);

                    // 処理が中断されている場合はここで終了
                    // Error発生で追加処理をしない場合もあるのでエラーチェック
                    if (operation.error != null)
                    {
                        m_Error = "One of in progress operations has error: " + operation.error;
                        // The failed child and any unchecked ones stay in the list; the base
                        // Update then sees m_Error and calls OnUpdateEnd.
                        break;
                    }

                    // 終了項目に進捗率と終了項目数を加算
                    m_Completed += m_OperationRates[operation];

                    // 終了済み項目から削除
                    m_InProgressOperations.RemoveAt(i);
                    m_OperationRates.Remove(operation);

                    // 終了の為1つ項目を入れる
                    // 最大処理数が3つの場合で、処理内容が残り5つある場合、
                    // 1つ終わる事に新しい処理を入れていく為、処理数が最大数を超える事がない
                    FillProgressOperations(1);
                }
            }
            else
            {
                // 並行して処理したい数を追加
                FillProgressOperations(m_MaxCount);
            }
        }

        /// <summary>
        /// 次処理項目を取得して、並行処理中アセットに追加する
        /// </summary>
        private bool FillProgressOperations(int num)
        {
            bool available = true;
            for (int i = 0; i < num; i++)
            {
                int rate = 1;
                // The child's base constructor has already registered it with
                // AssetOperationManager; this class only polls its keepWaiting.
                AssetAsyncOperation operation = GetNext(out rate);

                // Operation情報が取得できなかった場合は処理は終了
                if (operation == null)
                {
                    available = false;
                    break;
                }

                // 処理中アセット追加
                m_InProgressOperations.Add(operation);
                // 進捗率を保持
                m_OperationRates[operation] = rate;
            }

            return available;
        }

        /// <summary>
        /// 終了イベント
        /// </summary>
        protected override void OnUpdateEnd()
        {
            for (int i = 0, cnt = m_InProgressOperations.Count; i < cnt; i++)
            {
                // Children still in flight get an error string. After a normal finish the list is
                // already empty, so nothing is marked.
                m_InProgressOperations[i].m_Error = "Other Operation has an Error.";
            }
            // With the collections gone, progress skips the in-flight sum and reports only the
            // completed weight.
            m_InProgressOperations = null;
            m_OperationRates = null;
        }

        /// <summary>
        /// 処理終了イベント
        /// </summary>
        protected virtual void OnOperationFinished(AssetAsyncOperation operation) { }

        /// <summary>
        /// 進捗率
        /// </summary>
        public override float progress
        {
            get
            {
                // Example: m_Completed is 2 and one in-flight child of weight 3 is at 0.5; with a
                // total of 6 this gives (2 + 1.5) / 6 ≈ 0.58.
                float currentProgress = 0f;
                if (m_InProgressOperations != null)
                {
                    // 並行して処理している進捗率を計算
                    for (int i = 0, cnt = m_InProgressOperations.Count; i < cnt; i++)
                    {
                        AssetAsyncOperation op = m_InProgressOperations[i];
                        // A child without a progress value (the base -1) adds nothing until it
                        // finishes and its full weight moves into m_Completed.
                        if (op.progress >= 0)
                        {
                            currentProgress += op.progress * m_OperationRates[op];
                        }
                    }
                }

                // 終了した処理の全体から算出した進捗率と並行して処理している進捗率から
                // 全体の進捗を求める
                float totalProgress = (m_Completed + currentProgress) / m_ProgressTotal;

                return totalProgress;
            }
        }
    }
}
