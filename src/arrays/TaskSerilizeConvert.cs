using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace DirCleaner.arrays
{
    /// <summary>
    /// Shapes an exported rule: Path, match and iconPath only hold on this machine, so they are left
    /// out, and a pasted rule is located anew.
    /// </summary>
    public class TaskSerilizeConvert : DefaultContractResolver
    {
        private static readonly string[] localMembers = { "Path", "match", "iconPath" };

        protected override IList<JsonProperty> CreateProperties(System.Type type, MemberSerialization memberSerialization)
        {
            return base.CreateProperties(type, memberSerialization)
                .Where(p => !localMembers.Contains(p.PropertyName)).ToList();
        }
    }
}
