using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;

namespace SymeNix.FENLEVEL.Medici.CommonComponents.Core
{
    /// <summary>
    /// Connessione e motore di database correnti del processo.
    /// </summary>
    public static class Constants
    {
        public static string CurrentConnectionName { get; set; }

        public static DBEngineType CurrentDBEngineType { get; set; }
    }
}
