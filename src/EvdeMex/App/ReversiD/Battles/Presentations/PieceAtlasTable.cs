using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils;
using Newtonsoft.Json;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    /// <summary>
    /// Where a card's piece image sits: in which atlas and at which cell of it.
    /// </summary>
    public class PieceAtlasAddress
    {
        [JsonConstructor]
        public PieceAtlasAddress(AtlasName atlasName, int atlasCellIndex)
        {
            AtlasName = atlasName;
            AtlasCellIndex = atlasCellIndex;
        }

        public AtlasName AtlasName { get; private set; }
        public int AtlasCellIndex { get; private set; }
    }

    /// <summary>
    /// ピースアトラス表
    /// The address of each card's piece image: the player's cards in the first atlas, the
    /// opponent's in the second, the others (summoned cards) in the third, in the order they
    /// come. Kept with a snapshot so that a resumed battle finds its images where they were.
    /// </summary>
    public class PieceAtlasTable
    {
        private static PieceAtlasTable _instance;

        public static PieceAtlasTable Instance { get { return _instance ?? (_instance = new PieceAtlasTable()); } }

        [JsonProperty] private Dictionary<string, PieceAtlasAddress> _addresses = new Dictionary<string, PieceAtlasAddress>();

        public static void Recovery(PieceAtlasTable table)
        {
            _instance = table;
        }

        public static void Destroy()
        {
            _instance = null;
        }

        private int NextIndex(AtlasName name)
        {
            return _addresses.Values.Count(a => a.AtlasName == name);
        }

        public IEnumerator InitializeAtlasMap(PlayerType playerType, List<IBattleCard> cards, bool updateAtlas, bool isFirstPlay)
        {
            if (!PieceAtlas.IsPrepared)
            {
                // The atlases start blank: each card's image is baked into its cell when its piece is made.
                var size = PieceAtlasGenerator.CELL_SIZE * PieceAtlasGenerator.CELLS_PER_ROW;
                PieceAtlas.InitializeAtlases(new Texture2D(size, size), new Texture2D(size, size), new Texture2D(size, size), this);
            }
            var atlas = playerType == PlayerType.PLAYER ? AtlasName.ATLAS_1 : AtlasName.ATLAS_2;
            foreach (var card in cards)
            {
                if (card != null && !_addresses.ContainsKey(card.UqId))
                {
                    _addresses[card.UqId] = new PieceAtlasAddress(atlas, NextIndex(atlas));
                }
            }
            return Routine2.Empty();
        }

        public PieceAtlasAddress GetAtlasAddressByCardUqId(string cardUqId)
        {
            PieceAtlasAddress address;
            if (cardUqId == null)
            {
                return null;
            }
            if (!_addresses.TryGetValue(cardUqId, out address))
            {
                address = new PieceAtlasAddress(AtlasName.ATLAS_3, NextIndex(AtlasName.ATLAS_3));
                _addresses[cardUqId] = address;
            }
            return address;
        }
    }
}
