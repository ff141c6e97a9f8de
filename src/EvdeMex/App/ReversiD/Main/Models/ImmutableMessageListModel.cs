/*
 * Parses the storage period and the "message" array into a list that can be enumerated and
 * indexed, keeping only messages whose type is not UNKNOWN. The list is created on every parse, so
 * it is non-null even when the node or its "message" entry is missing.
 */
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	/// <summary>
	/// メッセージのリスト
	/// </summary>
	public class ImmutableMessageListModel : AppModel, IEnumerable
	{
        /// <summary>
        /// メッセージの保存期間
        /// </summary>
        /// <value>メッセージを表示するまでの期限(Day)</value>
        public int StoragePeriodDay { get; private set; }

        protected List<ImmutableMessageModel> mMessages;

		public ImmutableMessageListModel(JSONNode node)
		{
			Parse (node);
		}

		/// <summary>
		/// メッセージのリストの数を返す
		/// </summary>
		/// <value>The count.</value>
		public int Count { get { return this.mMessages.Count; } }

		public ImmutableMessageModel this[int index] { get { return mMessages[index]; } }

		/// <summary>
		/// Gets the enumerator.
		/// </summary>
		/// <returns>The enumerator.</returns>
		public IEnumerator GetEnumerator()
		{
			return new ListEnumerator<ImmutableMessageModel>(mMessages);
		}

		public override string ToString ()
		{
            return string.Format("[ImmutableMessageListModel: NumOfMessages={0}]", this.Count);
		}

        private void Parse(JSONNode node)
        {
			StoragePeriodDay = ParseJSONValue<int>(node, "storage_period_day");
            // Checks for a null node before indexing, so a null node yields an empty list.
            ParseMessages(node == null ? null : node["message"]);
		}

		private void ParseMessages(JSONNode node)
 		{
			this.mMessages = new List<ImmutableMessageModel>();
			if (node != null)
            {
                var items = node.AsArray;
                foreach(JSONNode i in items)
                {
					var msg = new ImmutableMessageModel( i );
					// Dropped entries never reach the list, so Count and the indexer cover only
					// messages of a known type.
					if(msg.MessageType == AppMessageType.UNKNOWN){
						continue;
					}
					this.mMessages.Add( msg );
				}
			}
 		}
   }
}
