using System.Runtime.CompilerServices;

namespace SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses
{
    /// <summary>
    /// Base dei contenitori di valori condivisi: la classe derivata decide dove conservarli.
    /// La chiave è data dal chiamante o, se omessa, è il nome della proprietà che chiama.
    /// </summary>
    public abstract class PersistentInstances
    {
        protected abstract object ReadValue(string ObjectName);

        protected abstract void WriteValue(string ObjectName, object ObjectValue);

        public T GetValue<T>([CallerMemberName] string key = null)
        {
            object value = ReadValue(key);
            return value == null ? default(T) : (T)value;
        }

        public void SetValue<T>(string key, T value)
        {
            WriteValue(key, value);
        }

        // The key is typed object so that a two-argument call with a string value binds to SetValue(string, T).
        public void SetValue<T>(T value, [CallerMemberName] object key = null)
        {
            WriteValue((string)key, value);
        }
    }
}
