/*
 * Builds the property list member by member, renames some BattleDeckRecord members to short keys,
 * and sorts the properties by Order. Like KihuContractResolver, it drops names that start or end
 * with an underscore.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    public class PvEContractResolver : DefaultContractResolver
    {
        protected override IList<JsonProperty> CreateProperties(System.Type type, MemberSerialization memberSerialization)
        {
            // Throws instead of building an empty contract when no member list comes back.
            var members = GetSerializableMembers(type);

            if (members == null)
            {
                throw new JsonSerializationException("Null collection of seralizable members returned.");
            }

            JsonPropertyCollection properties = new JsonPropertyCollection(type);

            foreach (MemberInfo member in members)
            {
                JsonProperty property = this.CreateProperty(member, memberSerialization);

                // The declaring type is matched by its full name string, so renaming or moving
                // BattleDeckRecord turns these renames off without any error.
                if (member.DeclaringType.ToString() == "EvdeMex.App.ReversiD.Battles.Core.Models.BattleDeckRecord")
                {
                    if (property.UnderlyingName == "Host")
                    {
                        property.PropertyName = "u";
                    }
                    else if (property.UnderlyingName == "HostSummon")
                    {
                        property.PropertyName = "us";
                    }
                    else if (property.UnderlyingName == "Guest")
                    {
                        property.PropertyName = "e";
                    }
                    else if (property.UnderlyingName == "GuestSummon")
                    {
                        property.PropertyName = "es";
                    }
                    else if (property.UnderlyingName == "Helper")
                    {
                        property.PropertyName = "h";
                    }
                }

                if (property != null)
                {
                    properties.AddProperty(property);
                }
            }

            // Properties with no explicit Order count as -1 and sort first, and OrderBy keeps
            // member order among ties. Example: orders null, 2, 0 come out as null, 0, 2.
            IList<JsonProperty> orderedProperties = properties.OrderBy(p => p.Order ?? -1).ToList<JsonProperty>();

            // The underscore filter runs after renaming, so it checks the final JSON name.
            orderedProperties = orderedProperties.Where(p => !p.PropertyName.StartsWith("_") && !p.PropertyName.EndsWith("_")).ToList();

            return orderedProperties;
        }
    }
}
