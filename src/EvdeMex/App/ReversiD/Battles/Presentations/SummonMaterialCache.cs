/*
 * Holds the materials of one summonable card, keyed by asset type. The code that loads them checks
 * HasMaterial and stores the result with AddMaterial, and readers take them through Material_Piece
 * and Material_Chara.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Common.Interfaces;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    /// <summary>
    /// The materials of a card that may be summoned (its piece and its character), made once.
    /// </summary>
    public class SummonMaterialCache
    {
        /// <summary>
        /// Holds at most one material per asset type.
        /// </summary>
        private readonly Dictionary<AssetType, Material> _materials = new Dictionary<AssetType, Material>();

        public SummonMaterialCache(IBattleCard summoned)
        {
            Summoned = summoned;
        }

        public IBattleCard Summoned { get; private set; }

        public Material Material_Piece { get { return Get(AssetType.PIECE); } }

        public Material Material_Chara { get { return Get(AssetType.CHARA); } }

        private Material Get(AssetType type)
        {
            Material material;
            // A type that has not been added yet reads as null instead of throwing.
            return _materials.TryGetValue(type, out material) ? material : null;
        }

        public bool HasMaterial(AssetType type)
        {
            return _materials.ContainsKey(type);
        }

        public void AddMaterial(AssetType type, Material material)
        {
            // Adding the same type twice replaces the first material.
            _materials[type] = material;
        }
    }
}
