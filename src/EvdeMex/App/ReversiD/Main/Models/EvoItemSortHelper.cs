/*
 * Holds the evolution-item sort options, their display strings, and the cached current sort
 * choice. Titles and labels are looked up per sort value, logging an error on a miss. The chosen
 * sort is saved under one cache key as the enum name and parsed back, falling back to RARITY.
 */
using EvdeMex.App.ReversiD.Caches;
using System.Collections.Generic;
using UnityEngine;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public static class EvoItemSortHelper
    {
        /// <summary>
        /// Order in which the sort options are offered.
        /// </summary>
        public static readonly List<EvolutionItemSort> SORT_LIST =
        new List<EvolutionItemSort>{
            EvolutionItemSort.RARITY, EvolutionItemSort.TYPE, EvolutionItemSort.NEW};
        /// <summary>
        /// SORT_TITLES and SORT_LABELS currently hold the same three strings.
        /// </summary>
        private static readonly Dictionary<EvolutionItemSort, string> SORT_TITLES =
        new Dictionary<EvolutionItemSort, string>{
            {EvolutionItemSort.RARITY, "稀有度"},
            {EvolutionItemSort.TYPE, "類型"},
            {EvolutionItemSort.NEW, "新舊"}};
        private static readonly Dictionary<EvolutionItemSort, string> SORT_LABELS =
        new Dictionary<EvolutionItemSort, string>{
            {EvolutionItemSort.RARITY, "稀有度"},
            {EvolutionItemSort.TYPE, "類型"},
            {EvolutionItemSort.NEW, "新舊"}};

        public static string GetSortTitle(EvolutionItemSort sort)
        {
            string title = string.Empty;
            // On a miss TryGetValue sets title to null, so the method returns null, not the empty
            // string it started with.
            if (!SORT_TITLES.TryGetValue(sort, out title))
            {
                Debug.LogError(sort + "に対応するTitleがありません");
            }
            return title;
        }

        public static string GetSortLabel(EvolutionItemSort sort)
        {
            string label = string.Empty;
            // On a miss TryGetValue sets label to null, so null is returned after the error is
            // logged.
            if (!SORT_LABELS.TryGetValue(sort, out label))
            {
                Debug.LogError(sort + "に対応するLabelがありません");
            }
            return label;
        }

        private const string SORT_CACHE_KEY = "evoitem";

        public static EvolutionItemSort GetSortCache()
        {
            string cached = SortCache.Get(SORT_CACHE_KEY);
            // RARITY is passed as the fallback value for when the cached string is absent or
            // cannot be parsed.
            return AppModel.ParseEnum(cached, EvolutionItemSort.RARITY);

        }

        public static void SetSortCache(EvolutionItemSort sort)
        {
            // Saved as the enum name, which is the form GetSortCache parses back.
            SortCache.Set(SORT_CACHE_KEY, sort.ToString());
        }
    }

}
