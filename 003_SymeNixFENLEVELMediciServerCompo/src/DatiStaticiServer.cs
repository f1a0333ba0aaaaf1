/*
 * Process-wide cache of the database settings, loaded once on the first access to Instance.
 * LocalConnectionString must be set before that first access to have any effect, because the
 * constructor runs only once.
 */
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Common;
using System;

namespace SymeNix.FENLEVEL.Medici.ServerComponents.ServerInstances
{
    public sealed class DatiStaticiServer
    {
        //It is static variable because it needs to be accessed before initialization
        public static string LocalConnectionString;

        /// <summary>
        /// Lazy in its default thread-safe mode runs the constructor at most once. If the
        /// constructor throws, the exception is cached and rethrown on every later access.
        /// </summary>
        private static readonly Lazy<DatiStaticiServer> lazy =
            new Lazy<DatiStaticiServer>(() => new DatiStaticiServer());

        public static DatiStaticiServer Instance { get { return lazy.Value; } }

        public DbSettings Settings;

        private DatiStaticiServer()
        {
            try
            {
                ManagerServerInstances ManagerServerInstances = new ManagerServerInstances(LocalConnectionString);

                // GetSettingsInternal reports read failures through its status instead of
                // throwing, so Settings ends up null when the read fails.
                Settings = ManagerServerInstances.GetSettingsInternal().Result;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ThrownException("Errore nell'inizializzazione dei dati statici", ex);
            }
        }
    }
}
