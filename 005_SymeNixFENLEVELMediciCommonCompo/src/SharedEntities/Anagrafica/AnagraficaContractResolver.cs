/*
 * Json.NET contract resolver that keeps only the properties whose names are in a given list. An
 * anagrafica object is then written or read with just the chosen fields.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anagrafica
{
    /// <summary>
    /// Legge e scrive in JSON solo le proprietà anagrafiche indicate.
    /// </summary>
    public class AnagraficaContractResolver : DefaultContractResolver
    {
        private readonly HashSet<string> propertyNames;

        public AnagraficaContractResolver(List<string> propertyNames)
        {
            // The names are copied into a HashSet so lookups are fast. Duplicate names collapse
            // into one, and a null list throws ArgumentNullException.
            this.propertyNames = new HashSet<string>(propertyNames);
        }

        protected override IList<JsonProperty> CreateProperties(System.Type type, MemberSerialization memberSerialization)
        {
            // The filter matches on the JSON property name, and the match is case-sensitive.
            return base.CreateProperties(type, memberSerialization).Where(p => propertyNames.Contains(p.PropertyName)).ToList();
        }
    }
}
