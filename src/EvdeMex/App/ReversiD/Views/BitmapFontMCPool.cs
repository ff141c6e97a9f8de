/*
 * Keeps a process-wide pool of bitmap font movie clips, grouped by a key built from two number
 * styles and a string. CheckOut pops a pooled clip or creates one, and records which key it came
 * under. CheckIn uses that record to push the clip back onto the matching stack. Clips are not
 * destroyed here, only reused, or forgotten by ClearAll.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Views
{
    public class BitmapFontMCPool
    {
        static BitmapFontMCPool()
        {
            Instance = new BitmapFontMCPool();
        }
        private BitmapFontMCPool() { }

        private readonly Dictionary<int, Stack<MovieClip>> pool = new Dictionary<int, Stack<MovieClip>>();
        /// <summary>
        /// Maps each checked-out clip to its key; a clip must be checked in before it can be
        /// checked out again, since Dictionary.Add throws on a duplicate key.
        /// </summary>
        private readonly Dictionary<MovieClip, int> record = new Dictionary<MovieClip, int>();

        public static BitmapFontMCPool Instance { get; private set; }

        /// <summary>
        /// 将3组不同的Index转换为1个Int型的key
        /// </summary>
        public int CalcIndex(NumberStyle index, NumberStyle index2, string key)
        {
            // Example: styles with values 1 and 2 and a null key give (1 << 20) + (2 << 10) =
            // 1050624; a non-empty key adds its hash code.
            return ((int)index << 20) + ((int)index2 << 10) + (string.IsNullOrEmpty(key) ? 0 : key.GetHashCode());
        }

        public void ClearAll()
        {
            pool.Clear();
            record.Clear();
        }

        internal MovieClip CheckOut(NumberStyle baseStyle, NumberStyle style, string key, string[] pathAndSwfName)
        {
            int index = CalcIndex(baseStyle, style, key);

            if (!pool.ContainsKey(index))
            {
                pool[index] = new Stack<MovieClip>();
            }
            var stack = pool[index];

            MovieClip mc = null;
            if (stack.Count == 0)
            {
                // Only baseStyle picks the clip's asset, by its lowercased name; style and key
                // only separate the pools.
                mc = LinkageSWF.CreateMovieClip(pathAndSwfName, baseStyle.ToString().ToLowerInvariant());
            }
            else
            {
                mc = stack.Pop();
            }
            record.Add(mc, index);

            // Reused clips keep whatever scale, alpha and visibility they were left with, so these
            // are reset on every checkout.
            mc.scaleX = mc.scaleY = 1;
            mc.alpha = 1;
            mc.visible = true;

            return mc;
        }

        internal void CheckIn(MovieClip mc)
        {
            if (mc == null)
                return;
            // Clips not checked out through this pool, clips already checked in, and clips checked
            // out before ClearAll are all ignored.
            if (!record.ContainsKey(mc))
                return;

            int index = record[mc];
            record.Remove(mc);

            if (!pool.ContainsKey(index))
                return;
            var stack = pool[index];
            if (stack == null)
                return;

            stack.Push(mc);
        }
    }
}
