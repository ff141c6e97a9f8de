/*
 * Keeps a single panel, built on first use, that shows one card's details as text. Cache stores
 * each card's name, skills and levels under its unique id, RemoveCache drops that entry, and
 * InitializeWithCache formats the stored entry for one id. Show adds the panel to the overlay
 * layer once and then waits, while Hide and Destroy clear the static IsShow flag that reports
 * whether the panel is up.
 */
namespace EvdeMex.App.ReversiD.Battles.Views
{
    using System.Collections;
    using System.Collections.Generic;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using EvdeMex.App.ReversiD.Common.Interfaces;
    using EvdeMex.App.ReversiD.Utils;
    using pumpkin.display;
    using pumpkin.text;

    /// <summary>
    /// キャラ詳細
    /// The panel of a piece's card (name, type, tribe, both skills with their level and text, and
    /// what it summons), filled from what was cached when the card came into play.
    /// </summary>
    public class CharaDetail : DisplayObjectContainer
    {
        /// <summary>
        /// One card's values, exactly as they were passed to Cache.
        /// </summary>
        private class Entry
        {
            public string NameJP;
            public int CardType;
            public Tribe Tribe;
            public SkillType SkillType1;
            public string SkillID1;
            public int SkillLV1;
            public int SkillLVMax1;
            public string Description1;
            public SkillType SkillType2;
            public string SkillID2;
            public int SkillLV2;
            public int SkillLVMax2;
            public string Description2;
            public IBattleCard Summons;
        }

        private static CharaDetail _instance;
        private readonly Dictionary<string, Entry> _cache = new Dictionary<string, Entry>();
        private readonly TextField _text;

        /// <summary>
        /// Built lazily on first read. After Destroy, the next read builds a fresh panel with an
        /// empty cache.
        /// </summary>
        public static CharaDetail Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CharaDetail();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Static, so it outlives the instance; Destroy sets it to false itself.
        /// </summary>
        public static bool IsShow { get; private set; }

        private CharaDetail()
        {
            name = "charaDetail";
            _text = new TextField();
            _text.name = "detail";
            addChild(_text);
            visible = false;
        }

        public string CurrentUqId { get; private set; }

        public void Cache(string uqid, string nameJP, int cardType, Tribe tribe,
                          SkillType skillType1, string skillID1, int skillLV1, int skillLVMax1, string description1,
                          SkillType skillType2, string skillID2, int skillLV2, int skillLVMax2, string description2,
                          IBattleCard summons)
        {
            // Indexer assignment, so caching the same id again replaces the earlier entry instead
            // of throwing.
            _cache[uqid] = new Entry
            {
                NameJP = nameJP, CardType = cardType, Tribe = tribe,
                SkillType1 = skillType1, SkillID1 = skillID1, SkillLV1 = skillLV1, SkillLVMax1 = skillLVMax1, Description1 = description1,
                SkillType2 = skillType2, SkillID2 = skillID2, SkillLV2 = skillLV2, SkillLVMax2 = skillLVMax2, Description2 = description2,
                Summons = summons,
            };
        }

        public void RemoveCache(string uqid, bool isSummoned)
        {
            _cache.Remove(uqid);
        }

        /// <summary>
        /// CurrentUqId is set even when nothing is cached for the id, and the text is then empty.
        /// Example: a cached skill 1 "s1" at Lv 2 of 5 gives the line "s1 Lv2/5". The summoned
        /// card's Name_JP is added on its own last line only when summons is not null.
        /// </summary>
        public CharaDetail InitializeWithCache(string uqid, IBattleCard summons)
        {
            CurrentUqId = uqid;
            Entry e;
            if (_cache.TryGetValue(uqid, out e))
            {
                _text.text = string.Format("{0}\n{1} Lv{2}/{3}\n{4}\n{5} Lv{6}/{7}\n{8}{9}",
                    e.NameJP, e.SkillID1, e.SkillLV1, e.SkillLVMax1, e.Description1,
                    e.SkillID2, e.SkillLV2, e.SkillLVMax2, e.Description2,
                    summons == null ? string.Empty : "\n" + summons.Name_JP);
            }
            else
            {
                _text.text = string.Empty;
            }
            // Returns itself so the call can chain straight into Show.
            return this;
        }

        public IEnumerator Show(float duration)
        {
            // The routine ends only after duration seconds, so a caller that yields on it waits
            // that long.
            return Routine2.Serial(
                Routine2.Func(() =>
                {
                    // Added to the overlay layer only the first time; later runs just make it
                    // visible again.
                    if (parent == null)
                    {
                        UniSWFUtils.AddToDisplayList(this, true, Layer.OVERLAY);
                    }
                    visible = true;
                    IsShow = true;
                }),
                Routine2.Wait(duration));
        }

        public IEnumerator Hide()
        {
            return Routine2.Func(() =>
            {
                visible = false;
                IsShow = false;
            });
        }

        /// <summary>
        /// Clears the cache before dropping the instance, so cached cards do not carry over into
        /// the next panel.
        /// </summary>
        public static void Destroy()
        {
            if (_instance != null)
            {
                _instance._cache.Clear();
                UniSWFUtils.RemoveFromDisplayList(_instance);
            }
            _instance = null;
            IsShow = false;
        }
    }
}
