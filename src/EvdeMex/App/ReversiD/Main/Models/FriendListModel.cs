using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// フレンドリストモデル
    /// </summary>
    public class FriendListModel : AppModel, IEnumerable
    {
        /// <summary>
        /// フレンドリストモデルのリスト
        /// </summary>
        protected List<FriendModel> mList = new List<FriendModel>();

        /// <summary>
        /// パース処理
        /// </summary>
        /// <param name="node"></param>
        public FriendListModel(JSONNode node)
        {
            Parse(node, "friend");
        }

        /// <summary>
        /// パース処理
        /// </summary>
        /// <param name="node"></param>
        /// <param name="nodename">JSONのノード名</param>
        public FriendListModel(JSONNode node, string nodename)
        {
            Parse(node, nodename);
        }

        /// <summary>
        /// アイテムの数
        /// </summary>
        public int Count { get { return mList.Count; } }

        /// <summary>
        /// FriendModelを返却します
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public FriendModel this[int index] { get { return mList[index]; } }

        /// <summary>
        /// モデルがリストに含まれていた場合は削除する
        /// </summary>
        /// <param name="userId">User id.</param>
        public void Remove(ulong userId)
        {
            foreach (FriendModel userModel in mList)
            {
                if (userModel.UserId == userId)
                {
                    // Removing inside foreach is allowed only because the break follows at once.
                    // Continuing the loop after a Remove would throw. Only the first matching user
                    // is removed.
                    mList.Remove(userModel);
                    break;
                }
            }
        }

        /// <summary>
        /// すべてのフレンドを変更を行う
        /// </summary>
        /// <param name="isFriend">If set to <c>true</c> is friend.</param>
        public void ChangeIsFriend(bool isFriend)
        {
            // すべて変えてしまう
            foreach (FriendModel friend in mList)
            {
                friend.ChangeIsFriend(isFriend);
            }
        }

        /// <summary>
        /// イテレーター
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator()
        {
            return new ListEnumerator<FriendModel>(mList);
        }

        /// <summary>
        /// フレンドモデルを作成する
        /// </summary>
        /// <returns></returns>
        protected FriendModel CreateFriendModel(JSONNode itemNode)
        {
            return new FriendModel(itemNode);
        }

        /// <summary>
        /// パース処理
        /// </summary>
        /// <param name="node"></param>
        /// <param name="keyname">JSONのノード名</param>
        private void Parse(JSONNode node, string keyname = "friend")
        {
            // A missing key leaves the list empty instead of throwing.
            if (!ValidateJSONValue(node, keyname))
            {
                return;
            }

            var friendNode = node[keyname].AsArray;

            foreach (JSONNode itemNode in friendNode)
            {
                mList.Add(CreateFriendModel(itemNode));
            }
        }
    }
}
