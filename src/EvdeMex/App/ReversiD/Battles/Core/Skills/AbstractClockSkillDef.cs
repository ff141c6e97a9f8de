/*
 * Wraps another skill definition to give it a clock type and a turn count, and keeps a reference
 * to that definition in OriginDef. Nearly every ISkillDef member reads through to the origin, and
 * the Override_ methods write through to it, so the wrapper and the origin share one set of
 * values. Besides that reference, only ClockType and Duration belong to the wrapper. Summon and
 * MaxSummon always return null, and the two condition overrides do nothing. Duration is counted
 * down by DecrementDuration and moved within MIN_DURATION and MAX_DURATION by AddDuration.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using SimpleJSON;
using UnityEngine;
using EvdeMex.App.ReversiD.Battles.Core.Skills.Effects;
using EvdeMex.App.ReversiD.Common;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    /// <summary>
    /// 継続時間を持つスキルの定義
    /// </summary>
    public class AbstractClockSkillDef : ISkillDef, IClockSkillDef
    {
        /// <summary>
        /// Only AddDuration applies these bounds; the parsing constructor and DecrementDuration do
        /// not.
        /// </summary>
        public static readonly int MAX_DURATION = 9;
        public static readonly int MIN_DURATION = 1;
        /// <summary>
        /// スキル効果としての時間型を取得する
        /// </summary>
        /// <value>The type of the effect.</value>
        public ClockType ClockType { get; protected set; }
        
        /// <summary>
        /// ターン継続時間を取得する
        /// </summary>
        /// <value>The duration.</value>
        public int Duration { get; protected set; }
        
        /// <summary>
        /// このスキルの元の型
        /// </summary>
        [JsonProperty (IsReference = true)]
        public ISkillDef OriginDef { get; protected  set; }
        
        /// <summary>
        /// 元のスキル定義のパラメータから継続時間を読み込むコンストラクタ
        /// </summary>
        /// <param name="def">Def.</param>
        public AbstractClockSkillDef (ISkillDef def)
        {
            OriginDef = def;
            try {
                // clock.type must be present. Its absence and any other parse failure are both
                // rethrown as an ArgumentException that carries the inner exception's text.
                var clockType = SkillParamParser.Parse<string> ("clock.type", def.Param);
                if (clockType == null) {
                    throw new ArgumentException (string.Format ("there's not clock parameter.:{0}", def.Param));
                }
                // The turn count is read from clock.turn, with int.MaxValue as the third argument,
                // and stored as parsed, without clamping to MIN_DURATION or MAX_DURATION.
                var duration = SkillParamParser.Parse<int> ("clock.turn", def.Param, int.MaxValue);
                Duration = duration;
            } catch (Exception e) {
                throw new ArgumentException (string.Format ("failed parsing parameter.\n{0}", e));
            }
        }
        /// <summary>
        /// JSON高速インスタンス化用のコンストラクタ
        /// </summary>
        public AbstractClockSkillDef ()
        {
        }
        
        /// <summary>
        /// JSON のデシリアライズ的高速化対応
        /// </summary>
        /// <param name="clockType">Clock type.</param>
        /// <param name="duration">Duration.</param>
        /// <param name="originDef">Origin def.</param>
        [JsonConstructor]
        public AbstractClockSkillDef (ClockType clockType,
                                      int duration,
                                      ISkillDef originDef)
        {
            // Lets Json.NET restore the clock fields and the origin directly, without parsing the
            // parameters again.
            ClockType = clockType;
            Duration = duration;
            OriginDef = originDef;
        }
        
        /// <summary>
        /// The forwarding properties carry JsonIgnore so they are not written out; after
        /// deserialization they read from the restored OriginDef.
        /// </summary>
        [JsonIgnore]
        public virtual List<string> InvokeTiming {
            get { return OriginDef.InvokeTiming; }
        }
        
        [JsonIgnore]
        public virtual string LifeTime_Begin {
            get { return OriginDef.LifeTime_Begin; }
        }
        
        [JsonIgnore]
        public virtual string LifeTime_End {
            get { return OriginDef.LifeTime_End; }
        }
        
        [JsonIgnore]
        public virtual string Id {
            get { return OriginDef.Id; }
        }
        
        [JsonIgnore]
        public virtual string Condition_Start {
            get { return OriginDef.Condition_Start; }
        }
        
        [JsonIgnore]
        public virtual string Condition {
            get { return OriginDef.Condition; }
        }
        
        [JsonIgnore]
        public virtual bool Keep {
            get { return OriginDef.Keep; }
        }
        
        [JsonIgnore]
        public string UqId {
            get { return OriginDef.UqId; }
        }
        
        [JsonIgnore]
        public string Name {
            get { return OriginDef.Name; }
        }
        
        [JsonIgnore]
        public string Description {
            get { return OriginDef.Description; }
        }
        
        [JsonIgnore]
        public bool Comboable {
            get { return OriginDef.Comboable; }
        }
        
        [JsonIgnore]
        public bool IsTrap {
            get { return OriginDef.IsTrap; }
        }
        
        [JsonIgnore]
        public bool IsAura {
            get { return OriginDef.IsAura; }
        }
        
        [JsonIgnore]
        public string Effect {
            get { return OriginDef.Effect; }
        }
        
        [JsonIgnore]
        public string Method {
            get { return OriginDef.Method; }
        }
        
        [JsonIgnore]
        public int Level {
            get { return OriginDef.Level; }
        }
        
        [JsonIgnore]
        public int MaxLevel {
            get { return OriginDef.MaxLevel; }
        }
        
        [JsonIgnore]
        public JSONNode MaxParam {
            get { return OriginDef.MaxParam; }
        }
        
        [JsonIgnore]
        public JSONNode Param {
            get { return OriginDef.Param; }
        }
        
        [JsonIgnore]
        public string ParamStr {
            get { return OriginDef.ParamStr; }
        }
        
        [JsonIgnore]
        public bool IsPrimary {
            get { return OriginDef.IsPrimary; }
        }
        
        [JsonIgnore]
        public SkillType Type {
            get { return OriginDef.Type; }
        }
        
        [JsonIgnore]
        public bool IsMaxLevel {
            get { return OriginDef.IsMaxLevel; }
        }
        
        [JsonIgnore]
        public int SortNo {
            get { return OriginDef.SortNo; }
        }

        [JsonIgnore]
        public bool Icon {
            get { return OriginDef.Icon; }
        }
        
        [JsonIgnore]
        public ILocation Location {
            get { return OriginDef.Location; }
        }
        
        [JsonIgnore]
        public bool HasLocation {
            get { return OriginDef.HasLocation; }
        }
        
        /// <summary>
        /// A clock wrapper never reports a summoned card, whatever the origin holds.
        /// </summary>
        [JsonIgnore]
        public ICard Summon {
            get {
                return null;
            }
        }

        [JsonIgnore]
        public ICard MaxSummon {
            get {
                return null;
            }
        }
        
        [JsonIgnore]
        public bool HasSacrifice {
            get { return OriginDef.HasSacrifice; }
        }

        public bool IsComposite {
            get { return OriginDef.IsComposite; }
        }

        public string SilverBulletType {
            get { return OriginDef.SilverBulletType; }
        }

        /// <summary>
        /// Setting Region changes the origin itself, so the region check in RegisterSkill sees the
        /// same value through either object.
        /// </summary>
        [JsonIgnore]
        public Region Region {
            get { return OriginDef.Region; }
            set { OriginDef.Region = value; }
        }

        public virtual ISkillDef Clone ()
        {
            // Returns a clone of the origin rather than a new wrapper, so the copy carries no
            // clock type or duration.
            return OriginDef.Clone ();
        }
        
        public void Reset ()
        {
            OriginDef.Reset ();
        }
        
        public void SetLocation (ILocation loc)
        {
            OriginDef.SetLocation (loc);
        }
        
        public override string ToString ()
        {
            // Both parts come from the origin: its UqId followed by its Id in angle brackets.
            return string.Format ("{0}<{1}>", UqId, Id);
        }
        
        /// <summary>
        /// デクリメントします
        /// </summary>
        public void DecrementDuration ()
        {
            // Has no lower bound, so repeated calls go to zero and below, unlike AddDuration.
            Duration--;
        }
        
        /// <summary>
        /// アドインデュレーション
        /// </summary>
        /// <param name="add">Add.</param>
        public void AddDuration (int add)
        {
            // Clamps the new sum to the range 1 to 9. For example, a duration of 8 plus 3 gives
            // 11, which is cut to 9, and 2 plus -5 gives -3, which is raised to 1.
            Duration = Math.Min(MAX_DURATION, Math.Max (MIN_DURATION, Duration + add));
        }
        
        /// <summary>
        /// Overrides the condition (no-op).
        /// </summary>
        /// <param name="cond">Cond.</param>
        public void Override_Condition (string cond)
        {
        }
        
        /// <summary>
        /// Overrides the start condition (no-op).
        /// </summary>
        /// <param name="cond">Cond.</param>
        public void Override_Condition_Start (string cond)
        {
        }
        
        /// <summary>
        /// Overrides the uq identifier.
        /// </summary>
        /// <param name="newUqId">New uq identifier.</param>
        public void Override_UqId (string newUqId)
        {
            // Changes the origin's UqId, which this wrapper's UqId and ToString then report as
            // well. The other Override_ calls below also write through to the origin.
            OriginDef.Override_UqId (newUqId);
        }
        
        public void Override_Primary (bool primary)
        {
            OriginDef.Override_Primary (primary);
        }
        
        public void Override_Keep (bool keep)
        {
            OriginDef.Override_Keep (keep);
        }
        
        public void Override_Param (JSONNode newVariable)
        {
            OriginDef.Override_Param (newVariable);
        }
        
        public void Override_Method (string method)
        {
            OriginDef.Override_Method (method);
        }

        /// <summary>
        /// The origin's summon changes, but Summon on this wrapper still returns null.
        /// </summary>
        public void Override_Summon (ICard iCard) {
            OriginDef.Override_Summon (iCard);
        }
    }
}
