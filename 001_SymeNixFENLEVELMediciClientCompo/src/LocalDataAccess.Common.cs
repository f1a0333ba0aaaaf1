/*
 * Shared service calls that run either in process or over REST, depending on the inherited Local
 * flag.
 */
using System;
using Newtonsoft.Json.Linq;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Common;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls
{
    public class CommonControlsDataAccess : BaseClasses.LocalDataAccess
    {
        public static DbSettings GetSettings()
        {
            // In local mode the settings come straight from the server component using the
            // connection string built at type initialization, and an Error status becomes a
            // ThrownException; otherwise the remote call is made without authentication.
            if (Local)
            {
                ServerComponents.ServerInstances.ManagerServerInstances MSI = new SymeNix.FENLEVEL.Medici.ServerComponents.ServerInstances.ManagerServerInstances(ConnectionString);
                CommonComponents.Core.BaseClasses.ServiceResult<DbSettings> _result = MSI.GetSettings(ConnectionString);
                if (_result.Status == CommonComponents.Core.BaseClasses.Status.Error)
                    throw new CommonComponents.Core.Exceptions.ThrownException(_result.StatusMessage, _result.ThrownException, new { Controller = "ManagerServerInstances", Method = "GetSettings" });
                return _result.Result;
            }
            return CallService<DbSettings>("ModuliComuni", "GetSettings", true);
        }

        public static bool SendError(JObject Trace)
        {
            // Local mode hands the trace to Utils.SendError and reports true regardless; remotely
            // the service's boolean is returned.
            if (Local)
            {
                CommonComponents.Core.Utilities.Utils.SendError(Trace);
                return true;
            }
            return CallService<JObject, bool>("Access", "SendError", Trace);
        }

        public static bool Ping()
        {
            if (Local)
                return true;
            // Any failure of the remote call, including a ThrownException, is reported as false
            // rather than thrown.
            try
            {
                return CallService<bool>("ModuliComuni", "Ping");
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
