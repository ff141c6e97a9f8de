/*
 * Uses the default Newtonsoft property list but drops any property whose JSON name starts or ends
 * with an underscore, so such members are neither written nor read through this resolver.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    public class KihuContractResolver : DefaultContractResolver
    {
        protected override IList<JsonProperty> CreateProperties(System.Type type, MemberSerialization memberSerialization)
        {
            var properties = base.CreateProperties(type, memberSerialization);
            properties = properties.Where(p => !p.PropertyName.StartsWith("_") && !p.PropertyName.EndsWith("_")).ToList();
            return properties;
        }
    }
}
