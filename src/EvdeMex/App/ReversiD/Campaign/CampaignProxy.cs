/*
 * Turns a JSON campaign list into a process-wide CampaignProxy singleton holding one
 * CamaignDataObject per entry. CampaignProxyFactory.Create returns null for null input; otherwise
 * it gets the singleton and initializes it. Initialize fills the list only while it is empty, so
 * repeated calls keep the first data until Dispose drops the list and the instance. Each data
 * object reads its fields from the JSON with empty or zero fallbacks.
 */
using System;
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Campaign
{
    /// <summary>
    /// CampaignProxy生成クラス
    /// キャンペーンを追加したらここから追加を行う
    /// </summary>
    public class CampaignProxyFactory
    {
        /// <summary>
        /// CampaignProxyのgeneroator
        /// </summary>
        /// <param name="campaign">Campaign.</param>
        public static CampaignProxy Create(JSONNode campaign)
        {
            if (campaign == null)
            {
                return null;
            }

            var proxy = CampaignProxy.GetInstance();
            proxy.Initialize(campaign);

            return proxy;
        }

    }
    /// <summary>
    /// キャンペーンポップアップの引数のオブジェクト
    /// </summary>
    public class CamaignDataObject
    {
        /// <summary>Campaign Type.</summary>
        public string CampaignType { get; private set; }

		/// <summary>Campaign Title.</summary>
		public string CampaignTitle { get; private set; }

        /// <summary>Campaign Text.</summary>
        public string CampaignText { get; private set; }

        /// <summary>Campaign SubText.</summary>
        public string CampaignSubText { get; private set; }

        /// <summary>Campaign Point.</summary>
        public int CampaignPoint { get; private set; }

        /// <summary>Campaign MaxPoint.</summary>
        public int CampaignMaxPoint { get; private set; }

        /// <summary>リストの中の最後の絵かどうか</summary>
        public bool IsLastData { get; private set; }

        /// <summary>生JsonNode</summary>
        public JSONNode RawJsonNode { get; private set; }

        /// <summary>キャンペーンがリリアかどうか</summary>
        public bool IsLilliaCampaign
        {
            // Matches types that start with "lilia_" followed by at least one digit. The pattern
            // is anchored only at the start, so both "lilia_3" and "lilia_12x" match. A new Regex
            // is built on every read.
            get
            {
                var reg = new System.Text.RegularExpressions.Regex(@"^lilia_[0-9]+");

                return reg.IsMatch(this.CampaignType);
            }
        }

        /// <summary>
        /// キャンペーンオブジェクトコンストラクター
        /// </summary>
        /// <param name="json">JSON.</param>
        public CamaignDataObject(JSONNode json)
        {
            this.RawJsonNode = json;

            // Each field falls back to an empty string or 0 when its key's node compares equal to
            // null.
            this.CampaignType = json["type"] == null ? string.Empty : json["type"].Value;

			this.CampaignTitle = json["title"] == null ? string.Empty : json["title"].Value;

            this.CampaignText = json["text"] == null ? string.Empty : json["text"].Value;

            this.CampaignSubText = json["subtext"] == null ? string.Empty : json["subtext"].Value;

            this.CampaignPoint = json["point"] == null ? 0 : json["point"].AsInt;

            this.CampaignMaxPoint = json["max_point"] == null ? 0 : json["max_point"].AsInt;
        }

        public void SetLastFlag(bool flg)
        {
            this.IsLastData = flg;
        }

        /// <summary>
        /// デバッグ用toString()
        /// </summary>
        /// <returns>The string.</returns>
        public override string ToString()
        {
            return string.Format("[CamaignDataObject: CampaignType={0}, CampaignTitle={1}, CampaignText={2}, CampaignSubText={3}, CampaignPoint={4}, CampaignMaxPoint={5}, IsLastData={6}, RawJsonNode={7}, IsLilliaCampaign={8}]", CampaignType, CampaignTitle, CampaignText, CampaignSubText, CampaignPoint, CampaignMaxPoint, IsLastData, RawJsonNode, IsLilliaCampaign);
        }
    }

    /// <summary>
    /// キャンペーンリストのプロキシー
    /// </summary>
    public class CampaignProxy : IProxy
    {
        /// <summary>キャンペーンリスト</summary>
        public List<CamaignDataObject> CampaignList { get; private set; }

        /// <summary>シングルトンインスタンス</summary>
        static CampaignProxy instance = null;

        /// <summary>シングルトン</summary>
        private CampaignProxy()
        {
            // Starting with an empty list is what lets Initialize fill it the first time.
            this.CampaignList = new List<CamaignDataObject>();
        }

        /// <summary>シングルトンのゲッタ</summary>
        public static CampaignProxy GetInstance()
        {
            if (instance == null)
            {
                instance = new CampaignProxy();
            }

            return instance;
        }

        /// <summary>
        /// キャンペーンプロキシーの初期化
        /// </summary>
        /// <param name="campaign">Campaign.</param>
        public void Initialize(JSONNode campaign)
        {
            // Returns early on null input or when entries already exist. An empty JSON array
            // leaves the list empty, so a later call can still fill it.
            if (campaign == null || campaign.Childs == null || this.CampaignList.Count != 0)
            {
                return;
            }

            var isComplete = false;
            // Index of the last child; for 3 children this is 2.
            var count = campaign.Childs.Count() - 1;
            campaign.Childs.Select((child, index) => new {Child = child, Index = index})
            .ToList().ForEach(child =>
            {
                var proxyChild = new CamaignDataObject(child.Child);
                // Becomes true at the first entry with both a non-zero point and a non-zero max
                // point, and only the last entry gets the flag. For entries (0,0), (5,10), (0,0),
                // the last one is marked true even though its own values are 0.
                if (proxyChild.CampaignPoint != 0 && proxyChild.CampaignMaxPoint != 0 && !isComplete)
                {
                    isComplete = true;
                }

                if (child.Index == count)
                {
                    proxyChild.SetLastFlag(isComplete);
                }

                this.CampaignList.Add(proxyChild);
            });
        }

        /// <summary>
        /// マスタにタイプが存在するかどうかをチェック
        /// </summary>
        /// <returns><c>true</c>, if type was hased, <c>false</c> otherwise.</returns>
        /// <param name="type">Type.</param>
        public bool HasType(string type)
        {
            // Uses plain string equality, so the match is exact and case-sensitive.
            var hasType = this.CampaignList.Any(x => x.CampaignType == type);
            return hasType;
        }

        public void Dispose()
        { 
            // Clearing the static instance makes the next GetInstance build a fresh, empty proxy.
            this.CampaignList = null;
            instance = null;
        }

    }
}
