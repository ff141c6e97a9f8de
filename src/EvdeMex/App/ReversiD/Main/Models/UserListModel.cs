/*
 * Builds a read-only list of user models from one JSON array under a key the caller chooses, with
 * each array element becoming one T. Items are reached by index and Count, and nothing is added
 * after construction.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// UserModelのListモデル
    /// </summary>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public class UserListModel<T> : AppModel where T : UserModel, new()
    {
        /// <summary>
        /// ユーザーリスト
        /// </summary>
        protected List<T> mList = new List<T>();

        /// <summary>
        /// パース処理
        /// </summary>
        /// <param name="node"></param>
        /// <param name="nodeName">JSONのノード名</param>
        public UserListModel(JSONNode node, string nodeName)
        {
            Parse(node, nodeName);
        }

        /// <summary>
        /// ユーザーの数
        /// </summary>
        public int Count { get { return mList.Count; } }

        /// <summary>
        /// モデルの取得
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public T this[int index] { get { return mList[index]; } }

        private void Parse(JSONNode node, string keyname)
        {
            // A missing or invalid key leaves the list empty, so Count is 0.
            if (!ValidateJSONValue(node, keyname))
            {
                return;
            }

            var friendNode = node[keyname].AsArray;

            foreach (JSONNode itemNode in friendNode)
            {
                // Activator needs a public T constructor that takes the element node. The new()
                // constraint only promises a parameterless one, so a T without the node
                // constructor fails at runtime with MissingMethodException.
                T model = (T) Activator.CreateInstance(typeof(T), new object[] { itemNode });
                mList.Add(model);
            }
        }
    }
}
