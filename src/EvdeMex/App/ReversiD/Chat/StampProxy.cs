/*
 * Builds stamp lists from a SimpleJSON node holding "owner" and "opponent" arrays of pages, each
 * page having a "set_no" and a "stamp" array. InjectStampTo is the entry point: it keeps the node,
 * fills OwnerStampList from one side and records per-page stamp counts for PageNum and
 * MaxStampNum. It also rebuilds AvailableStampList from both sides. StampJsonVO turns each stamp
 * entry into an IStamp with its Id, action and zero-based page and position. StampComparer
 * deduplicates stamps by Id, and GetStamp looks stamps up in the combined list.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using Newtonsoft.Json;
using SimpleJSON;
using UnityEngine;
using System.Linq;

namespace EvdeMex.App.ReversiD.Chat
{
    public class StampProxy
    {
        /// <summary>
        /// Entry count per page for the side chosen in InjectStampTo, counting entries without a
        /// stamp_id too; null until InjectStampTo runs and again after Dispose.
        /// </summary>
        int[] setCount;

        public StampProxy()
        {
            OwnerStampList = new List<IStamp>();
            AvailableStampList = new List<IStamp>();
        }

        [JsonConstructor]
        public StampProxy(List<IStamp> ownerStampList, List<IStamp> availableStampList, JSONNode stampNode)
        {
            this.OwnerStampList = ownerStampList;
            this.AvailableStampList = availableStampList;
            this.StampNode = stampNode;
        }

        public List<IStamp> OwnerStampList { get; private set; }

        [JsonIgnore]
        public JSONNode StampNode { get; private set; }

        public List<IStamp> AvailableStampList { get; private set; }

        [JsonIgnore]
        public int PageNum
        {
            get { return setCount.Length; }
        }

        [JsonIgnore]
        public int MaxStampNum
        {
            // Largest page size: counts [3, 5, 2] give 5, and with no pages the result stays 0.
            get
            {
                int max = 0;
                for (var i = 0; i < PageNum; i++)
                {
                    max = Mathf.Max(max, setCount[i]);
                }
                return max;
            }
        }

        public void InjectStampTo(JSONNode node, bool owner = true)
        {
            StampNode = node;
            // The owner flag picks which side fills OwnerStampList and setCount; the available
            // list below always draws on both sides.
            var list = owner ? node["owner"] : node["opponent"];
			// SetStampList appends, so stamps added by an earlier call stay in OwnerStampList.
			SetStampList(OwnerStampList, list);
			SetCount(list);
            SetAvailableStampList(node);
        }

        public void SetStampList(List<IStamp> list, JSONNode node)
        {
            int max = node.AsArray.Count;
            for (var i = 0; i < max; i++)
            {
                var page_json = node[i];
                int maxj = page_json["stamp"].AsArray.Count;
                for (var j = 0; j < maxj; j++)
                {
                    // Entries with a missing or empty stamp_id are skipped, but j still passes the
                    // entry's true position within its page.
                    if (!string.IsNullOrEmpty(page_json["stamp"][j]["stamp_id"]))
                        list.Add(new StampJsonVO(page_json["stamp"][j], (int)page_json["set_no"].AsFloat, j));
                }
            }
        }

        void SetAvailableStampList(JSONNode node)
        {
            var ownerBase = new List<IStamp>();
            var opponentsBase = new List<IStamp>();
            SetStampList(ownerBase, node["owner"]);
            SetStampList(opponentsBase, node["opponent"]);
            // Concat puts owner stamps first, so Distinct keeps the owner copy when both sides
            // share an Id; the Id comparison here is case-sensitive.
            AvailableStampList = ownerBase.Concat(opponentsBase).Distinct(new StampComparer()).Where(x => !string.IsNullOrEmpty(x.Id)).ToList();
        }

        void SetCount(JSONNode node)
        {
            int max = node.AsArray.Count;
            setCount = new int[max];
            for (var i = 0; i < max; i++)
            {
                var page_json = node[i];
                setCount[i] = page_json["stamp"].AsArray.Count;
            }
        }

        public IStamp GetStamp(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;

            // Matching here ignores case, unlike the deduplication above, so with Ids that differ
            // only in case the first one in list order wins.
            return AvailableStampList.FirstOrDefault(x => x.Id.Equals(id, StringComparison.OrdinalIgnoreCase));
        }

        public void Dispose()
        {
            if (OwnerStampList != null)
            {
                OwnerStampList.Clear();
                OwnerStampList = null;
            }
            if (AvailableStampList != null)
            {
                AvailableStampList.Clear();
                AvailableStampList = null;
            }

            setCount = null;
            StampNode = null;
        }
    }

    public class StampJsonVO : IStamp
    {
        public StampJsonVO(SimpleJSON.JSONNode json, int page, int index)
        {
            // The behaviour text is upper-cased before it is matched against enum names; an empty
            // or unknown value leaves Action at its default.
            if (!string.IsNullOrEmpty(json["behaviour"]) && Enum.IsDefined(typeof(BattleUIAction), json["behaviour"].Value.ToUpperInvariant()))
            {
                Action = (BattleUIAction)Enum.Parse(typeof(BattleUIAction), json["behaviour"].Value.ToUpperInvariant());
            }

            if (!string.IsNullOrEmpty(json["stamp_id"]))
                Id = json["stamp_id"].Value;

            // set_no is decremented to a zero-based page: set_no 2 at position 3 gives [1, 3].
            SetIndex = new int[] { --page, index };
        }

        [JsonConstructor]
        public StampJsonVO(int stampPage, string id, int[] setIndex, BattleUIAction action)
        {
            this.Id = id;
            this.SetIndex = setIndex;
            this.Action = action;
        }

        public string Id { get; private set; }

        public BattleUIAction Action { get; private set; }

        public int[] SetIndex { get; private set; }

        public override string ToString()
        {
            return string.Format("[StampJsonVO: Id={0}, Action={1}, SetIndex=[{2},{3}]]", Id, Action, SetIndex[0], SetIndex[1]);
        }
    }

    class StampComparer : EqualityComparer<IStamp>
    {
        public StampComparer()
        {
        }

        public override bool Equals(IStamp x, IStamp y)
        {
            // A null on either side counts as unequal, even when both are null.
            if (x == null || y == null) return false;
            if (object.Equals(x, y)) return true;
            return x.Id == y.Id;
        }

        public override int GetHashCode(IStamp obj)
        {
            // A null Id hashes to 0, which agrees with Equals treating two stamps with null Ids as
            // equal.
            return obj.Id == null ? 0 : obj.Id.GetHashCode();
        }
    }

}
