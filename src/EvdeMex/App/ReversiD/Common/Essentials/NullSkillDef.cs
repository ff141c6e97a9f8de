/*
 * A null-object skill: Instance lazily builds one shared object with the id "NullSkillDef", which
 * SkillIdToSkillType maps to UNKNOWN, empty lifetime strings and no invoke timings. Clone returns
 * that shared object, and the override methods change nothing.
 */
using EvdeMex.App.ReversiD.Common.Interfaces;
using Newtonsoft.Json;
using SimpleJSON;
using System;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Common.Essentials
{
    public class NullSkillDef : ImmutableSkillModel
    {
        private static NullSkillDef _instance;

        private NullSkillDef()
        {
            Id = "NullSkillDef";
            UqId = "NullSkillDef";
            LifeTime_Begin = "";
            InvokeTiming = new List<String>();
            LifeTime_End = "";
            Guid = Guid.NewGuid();
        }

        /// <summary>
        /// Json.NET uses this constructor, so each deserialized copy is a separate object with its
        /// own fresh Guid, unlike Instance.
        /// </summary>
        [JsonConstructor]
        public NullSkillDef(string id, string uqid, string lifeTime_Begin, List<String> invokeTiming, string lifeTime_End)
        {
            Id = id;
            UqId = uqid;
            LifeTime_Begin = lifeTime_Begin;
            InvokeTiming = invokeTiming;
            LifeTime_End = lifeTime_End;
            Guid = Guid.NewGuid();
        }

        public static NullSkillDef Instance { get { return _instance = _instance ?? new NullSkillDef(); } }

        public override ISkillDef Clone()
        {
            return Instance;
        }
        public override void Override_UqId(string newUqId)
        {
        }
        public override void Override_Param(JSONNode newVariable)
        {
        }
    }
}
