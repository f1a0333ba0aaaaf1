using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json;

namespace SymeNix.FENLEVEL.Medici.CommonComponents.Core.Utilities
{
    public class IgnorableSerializerContractResolver : DefaultContractResolver
    {
        /// <summary>
        /// Dicionario contente le definizioni sotto forma Key -> Type (la classe a cui appliccare le regole di skip) e Value -> Nome Property da ignorare
        /// </summary>
        protected readonly Dictionary<Type, HashSet<string>> Ignores;

        /// <summary>
        /// Inizializza una nuova istanza della classe <see cref="IgnorableSerializerContractResolver"/>.
        /// </summary>
        public IgnorableSerializerContractResolver()
        {
            this.Ignores = new Dictionary<Type, HashSet<string>>();
        }

        /// <summary>
        /// Ignora (salta dalla serializzazione) l'elenco delle proprietà scritte dell'entity indicata.
        /// </summary>
        /// <param name="type">Tipo di Entity</param>
        /// <param name="propertyName">Elenco proprietà da ignorare</param>
        public void Ignore(Type type, params string[] propertyName)
        {
            if (!this.Ignores.ContainsKey(type))
            {
                this.Ignores[type] = new HashSet<String>();
            }

            foreach (string prop in propertyName)
            {
                this.Ignores[type].Add(prop);
            }
        }

        /// <summary>
        /// Determina se l'entity indicata debba ignorare (skip) la property indicata in fase di serializzazione
        /// </summary>
        /// <param name="type">Tipo di Entity</param>
        /// <param name="propertyName">Property da verificare</param>
        public bool IsIgnored(Type type, string propertyName)
        {
            if (!this.Ignores.ContainsKey(type))
            {
                return false;
            }

            // True if all
            if (this.Ignores[type].Count == 0)
                return true;

            return this.Ignores[type].Contains(propertyName);
        }

        /// <summary>
        /// Factory metodo di creazione di una property
        /// </summary>
        /// <returns>JsonProperty corrispondente</returns>
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            // Creazione property come da metodo base
            JsonProperty property = base.CreateProperty(member, memberSerialization);

            // Se la property deve essere skippata in quel tipo, creo nuove proprieta di tipo Predicate per indicare al serializer di Fare skip
            if (this.IsIgnored(property.DeclaringType, property.PropertyName) || IsIgnored(property.DeclaringType.BaseType, property.PropertyName))
            {
                property.ShouldSerialize = instance => { return false; };
            }

            // Ritorno property
            return property;
        }

    }
}
