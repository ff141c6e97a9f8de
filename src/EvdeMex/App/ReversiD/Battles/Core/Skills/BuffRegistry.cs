/*
 * Tracks the multipliers that skills apply to each card and multiplies them together for drawing,
 * putting, all values, boosts or weakenings. Register keeps one value per card and skill, and tags
 * that pair with its context flag. The getters multiply only the matching values and return 1 when
 * nothing applies. UnRegister removes a skill's value from every card but leaves its context tags
 * in place.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Models;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills {
    /// <summary>
    /// Per card unique id, keeps a multiplier per skill; the per card drawing and putting sets record
    /// which context each skill was registered under for that card, so the getters below can filter by context.
    /// </summary>
    public class BuffRegistry {
        /// <summary>
        /// Maps a card's unique id to a multiplier per skill. Every getter and dump reads from
        /// here.
        /// </summary>
        private Dictionary<string, Dictionary<ISkill, float>> cardUqIdToDic = new Dictionary<string, Dictionary<ISkill, float>> ();
        /// <summary>
        /// Skills registered under the DRAWING flag, appended once for each new card and skill
        /// pair.
        /// </summary>
        private List<ISkill> Drawing = new List<ISkill> ();
        private List<ISkill> Putting = new List<ISkill> ();
        /// <summary>
        /// Card id and skill pairs tagged DRAWING. KeyValuePair equality compares both parts, so a
        /// getter can look up a freshly built pair.
        /// </summary>
        private HashSet<KeyValuePair<string, ISkill>> drawingByCard = new HashSet<KeyValuePair<string, ISkill>> ();
        private HashSet<KeyValuePair<string, ISkill>> puttingByCard = new HashSet<KeyValuePair<string, ISkill>> ();

        /// <summary>
        /// Returns early for a null or empty id and for a skill already present on that card, so
        /// the first value stays. DRAWING wins when both flags are set. With neither flag, the
        /// value still counts in GetBuffTotal, GetBuff and GetDebuff but in neither context getter.
        /// </summary>
        public void Register(string cardUqId, ISkill skill, float value, bool isKeep, TraverseContext context) {
            if (string.IsNullOrEmpty(cardUqId)) { return; }
            // A new card gets a fresh dictionary, which is stored in the map only after the value
            // is added below.
            var skillToBuff = cardUqIdToDic.ContainsKey (cardUqId) ? 
                cardUqIdToDic [cardUqId] : new Dictionary<ISkill, float> ();
            if (skillToBuff.ContainsKey(skill)) { return; }

            if ((context & TraverseContext.DRAWING) == TraverseContext.DRAWING) { 
                Drawing.Add(skill);
                drawingByCard.Add(new KeyValuePair<string, ISkill> (cardUqId, skill));
            } else if ((context & TraverseContext.PUTTING) == TraverseContext.PUTTING) { 
                Putting.Add(skill);
                puttingByCard.Add(new KeyValuePair<string, ISkill> (cardUqId, skill));
            } else { 
                //nop
            }

            skillToBuff.Add (skill, value);
            if (!cardUqIdToDic.ContainsKey(cardUqId)) {
                cardUqIdToDic.Add (cardUqId, skillToBuff);
            }
        }

        /// <summary>
        /// Removes the skill from every card's dictionary. Card entries stay even when emptied, so
        /// the getters then return 1 for them.
        /// </summary>
        public void UnRegister(ISkill skill) {
            if (cardUqIdToDic == null) { return; }
            cardUqIdToDic.Values.ToList ().ForEach (skillToBuff => { 
                if (skillToBuff.ContainsKey(skill)) { skillToBuff.Remove (skill); }
            });
        }

        /// <summary>
        /// Multiplies the card's values whose skill was tagged DRAWING for this card. For example,
        /// 1.5 (drawing) and 0.5 (putting) give 1.5. An unknown id or no match gives 1.
        /// </summary>
        public float GetDrawingBuff(string cardUqId) {
            if (!cardUqIdToDic.ContainsKey (cardUqId)) { return 1.0f; }
            var buffs = from kvp in cardUqIdToDic [cardUqId]
                       where drawingByCard.Contains(new KeyValuePair<string, ISkill> (cardUqId, kvp.Key))
                       select kvp.Value;
            return buffs.Count () == 0 ? 1.0f : buffs.Aggregate ((a, b) => a * b);
        }

        /// <summary>
        /// Same as GetDrawingBuff but filtered by the PUTTING tags. With 1.5 (drawing) and 0.5
        /// (putting) it returns 0.5.
        /// </summary>
        public float GetPuttingBuff(string cardUqId) {
            if (!cardUqIdToDic.ContainsKey (cardUqId)) { return 1.0f; }
            var buffs = from kvp in cardUqIdToDic [cardUqId]
                       where puttingByCard.Contains(new KeyValuePair<string, ISkill> (cardUqId, kvp.Key))
                       select kvp.Value;
            return buffs.Count () == 0 ? 1.0f : buffs.Aggregate ((a, b) => a * b);
        }

        /// <summary>
        /// Multiplies every value on the card whatever its context, so 1.5 and 0.5 give 0.75.
        /// </summary>
        public float GetBuffTotal(string cardUqId) {
            if (!cardUqIdToDic.ContainsKey (cardUqId)) { return 1.0f; }
            var buffs = from kvp in cardUqIdToDic [cardUqId]
                       select kvp.Value;
            return buffs.Count () == 0 ? 1.0f : buffs.Aggregate ((a, b) => a * b);
        }

        /// <summary>
        /// Multiplies only values above 1, so 1.5, 2 and 0.5 give 3. A value of exactly 1 counts as
        /// neither buff nor debuff.
        /// </summary>
        public float GetBuff(string cardUqId) {
            if (string.IsNullOrEmpty (cardUqId)) { return 1.0f; }
            if (!cardUqIdToDic.ContainsKey (cardUqId)) { return 1.0f; }
            var buffs = from kvp in cardUqIdToDic [cardUqId] where kvp.Value > 1 select kvp.Value;
            return buffs.Count () == 0 ? 1.0f : buffs.Aggregate ((a, b) => a * b);
        }

        /// <summary>
        /// Multiplies only values below 1, so 0.5, 0.8 and 2 give 0.4.
        /// </summary>
        public float GetDebuff(string cardUqId) {
            if (string.IsNullOrEmpty (cardUqId)) { return 1.0f; }
            if (!cardUqIdToDic.ContainsKey (cardUqId)) { return 1.0f; }
            var buffs = from kvp in cardUqIdToDic [cardUqId] where kvp.Value < 1 select kvp.Value;
            return buffs.Count () == 0 ? 1.0f : buffs.Aggregate ((a, b) => a * b);
        }

        /// <summary>
        /// Returns the value stored for that skill on that card, matched with reference equality,
        /// or 1 when the card or skill is absent.
        /// </summary>
        public float GetBuffAt(string cardUqId, ISkill skill) {
            return cardUqIdToDic.ContainsKey (cardUqId) && 
                   cardUqIdToDic [cardUqId].Count (kvp => kvp.Key == skill) > 0 ?
                cardUqIdToDic [cardUqId].FirstOrDefault (kvp => kvp.Key == skill).Value : 1.0f;
        }

        /// <summary>
        /// Returns the registry's own dictionary for the card, not a copy, so changes to it alter
        /// later results. An unknown id gives null.
        /// </summary>
        public Dictionary<ISkill, float> GetBuffDic(string cardUqId) {
            return  cardUqIdToDic.ContainsKey (cardUqId) ? cardUqIdToDic [cardUqId] : null;
        }

        /// <summary>
        /// A single card prints without its id prefix. Several cards print one "id: dump" line
        /// each, joined by newlines.
        /// </summary>
        public string DumpAll () {
            if (cardUqIdToDic == null) { return string.Empty; }
            if (cardUqIdToDic.Count == 0) { return string.Empty; }
            if (cardUqIdToDic.Count == 1) { 
                return Dump (cardUqIdToDic.ElementAt (0).Key);
            }
            return cardUqIdToDic.Keys.Select (cardUqId => cardUqId + ": " + Dump (cardUqId))
                .Aggregate ((a, b) => a + "\n" + b);
        }

        /// <summary>
        /// Joins the card's values with " x " and appends their product, for example "1.5 x 2 = 3".
        /// An unknown or emptied card prints "1".
        /// </summary>
        public string Dump (string cardUqId) {
            var total = GetBuffTotal (cardUqId);
            var buffs = cardUqIdToDic.ContainsKey (cardUqId) && cardUqIdToDic [cardUqId].Count > 0 ? cardUqIdToDic [cardUqId].Values.Select (v => v.ToString()).Aggregate ((a, b) => a + " x " + b) : string.Empty;
            return string.IsNullOrEmpty (buffs) ? "1" : buffs + " = " + total;
        }
    }
}
