/*
 * Provides the data calls for the cardiovascular risk plugin, each either running in-process
 * through a ServerManager when Local is set or going to the remote "DLLExecutor" service. On the
 * remote side, LoadDLL obtains an instance id and stores it in Instance.INSTANCEID and in the
 * configuration. The ExecuteMethod-based calls send that id with every request, and UnloadDLL
 * clears it again. Parameters travel as JSON, encoded to UTF-8 and then Base64, inside an envelope
 * with instanceId, methodName and base64ParmObj, and replies are decoded the same way into
 * EsitoOperazione results. CheckPlugin, UpdatePlugin and LoadDLL have no local branch and always
 * call the service.
 */
using SymeNix.StratificazioneRischioCV.Common;
using SymeNix.StratificazioneRischioCV.ServerManager;
using SymeNix.StratificazioneRischioCV.ServerManager.Componenti;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.BaseClasses;
using static SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Instances;
using SymeNix.FENLEVEL.Medici.ClientComponents.Impostazioni;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anagrafica;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Text;
using System.Windows;

namespace SymeNix.StratificazioneRischioCV
{
    public class StratificazioneRischioCVDataAccess : LocalDataAccess
    {
        #region DLL

        /// <summary>
        /// In local mode this reports 1 without any network call; otherwise it returns the integer
        /// answered by the service's GET endpoint.
        /// </summary>
        internal static int CheckServizio()
        {
            if (Local)
                return 1;
            return CallService<int>("DLLExecutor", "CheckServizio", true, "GET");
        }

        internal static string UnloadDLL()
        {
            // Local mode does nothing and returns the empty string; the remote path returns the
            // service's reply, or "KO" on an exception.
            string ret = "";
            if (Local)
                ret = "";
            else
            {
                // The payload carries only the current instance id, so it identifies which loaded
                // instance to release.
                var obj = JObject.FromObject(new
                {
                    instanceId = Instance.INSTANCEID
                });

                try
                {
                    ret = CallService<JObject, string>("DLLExecutor", "UnloadDLL", obj, false, "POST");
                    // The flag is set only after the service call returns without throwing.
                    Instance.unloaded = true;
                }
                catch (Exception e)
                {
                    // Returning "KO" here skips the configuration write below, so on failure the
                    // stored instance id stays as it was.
                    MessageBox.Show("Errore nella procedura di UnloadDLL:" + Environment.NewLine + e.ToString(), "Errore", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return "KO";
                }


                // Clears the id both in memory and in the persisted configuration key, so the two
                // stay consistent after an unload.
                ConfigurationSettings cs = new ConfigurationSettings();
                cs.openConfiguration();
                Instance.INSTANCEID = "";
                cs.writeCustomKey("INSTANCEID", "INSTANCEID", "");
                cs.SaveConfiguration();
            }

            return ret;
        }

        /// <summary>
        /// Sends program id, version, DLL name and lock id, and returns the service's string answer
        /// unchanged, with no interpretation.
        /// </summary>
        internal static string CheckPlugin(ConfigRemoteRun configRemoteRun)
        {
            var obj = JObject.FromObject(new
            {
                progId = configRemoteRun.ProgId,
                version = configRemoteRun.ProgVersion,
                DLLName = configRemoteRun.DLLName,
                lockId = configRemoteRun.LockID
            });

            var res = CallService<JObject, string>("DLLExecutor", "InviaComandoCHK_PLUGIN", obj, false, "POST");

            return res;
        }

        /// <summary>
        /// Returns "1" on success or "errore" with a message in errore; the initial "0" is
        /// overwritten on every path, since the service reply is kept only when it is exactly "1".
        /// </summary>
        internal static string UpdatePlugin(ConfigRemoteRun configRemoteRun, out string errore)
        {
            string ret = "0";
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            errore = "";

            // Adds a trailing backslash so the concatenation below lands inside the base directory
            // rather than gluing the file name onto the folder name.
            if (!baseDir.EndsWith(@"\"))
                baseDir = baseDir + @"\";

            string fileName = baseDir + "stratrischiocvpackupdate.zip";

            if (System.IO.File.Exists(fileName))
            {
                // The whole zip is read into memory and sent as a Base64 string in the JSON body,
                // so request size grows with the file.
                var file = System.IO.File.ReadAllBytes(fileName);
                var res64 = Convert.ToBase64String(file);

                var obj = JObject.FromObject(new
                {
                    progId = configRemoteRun.ProgId,
                    version = configRemoteRun.ProgVersion,
                    DLLName = configRemoteRun.DLLName,
                    fileContent = res64
                });

                ret = CallService<JObject, string>("DLLExecutor", "InviaComandoUPDATE_PLUGIN", obj, false, "POST");

                // Any reply other than "1", including null or "0", is treated as a failed update.
                if (ret != "1")
                {
                    errore = "Aggiornamento plugin non eseguito";
                    ret = "errore";
                }

            }
            else
            {
                // A missing package file fails before any service call is made.
                errore = "Il file " + fileName + " non esiste";
                ret = "errore";
            }

            return ret;
        }

        /// <summary>
        /// Returns "1" when the service answers with a non-empty instance id, or "errore" with a
        /// message otherwise; "0" is never returned.
        /// </summary>
        internal static string LoadDLL(ConfigRemoteRun configRemoteRun, out string errore)
        {
            string ret = "0";
            var obj = JObject.FromObject(new
            {
                progId = configRemoteRun.ProgId,
                version = configRemoteRun.ProgVersion,
                DLLName = configRemoteRun.DLLName,
                lockId = configRemoteRun.LockID,
                typeName = configRemoteRun.TypeName
            });


            var instanceId = CallService<JObject, string>("DLLExecutor", "InviaComandoLOAD_DLL", obj, false, "POST");
            errore = "";
            // A null or empty answer counts as failure, and in that case nothing is written to
            // Instance or the configuration.
            if (!string.IsNullOrEmpty(instanceId))
            {
                ConfigurationSettings cs = new ConfigurationSettings();
                cs.openConfiguration();
                // Marks the instance as loaded and persists its id, which the ExecuteMethod calls
                // in this class send as instanceId.
                Instance.unloaded = false;
                Instance.INSTANCEID = instanceId;
                cs.writeCustomKey("INSTANCEID", "INSTANCEID", Instance.INSTANCEID);
                cs.SaveConfiguration();

                ret = "1";
            }
            else
            {
                errore = "Il comando InviaComandoLOAD_DLL non ha restituito alcun INSTANCEID";
                ret = "errore";
            }

            return ret;
        }

        #endregion DLL

        #region AggiornaDatabase

        /// <summary>
        /// Both branches yield a Base64 string of UTF-8 JSON, so the decoding after the branch
        /// handles local and remote results the same way.
        /// </summary>
        internal static EsitoOperazione<bool> AggiornaDatabase()
        {
            string res64;

            if (Local)
            {
                // The local ServerManager is built from the connection string, database type,
                // application base directory and the "LOCAL" marker.
                ServerManager.ServerManager sm = new ServerManager.ServerManager(LocalDataAccess.ConnectionString, LocalDataAccess.TipoDb, AppDomain.CurrentDomain.BaseDirectory, "LOCAL");
                res64 = sm.AggiornaDatabase("");
            }
            else
            {
                // The string "NULLA" is serialized as a JSON string, then UTF-8 encoded and Base64
                // encoded, to fill base64ParmObj for a method that takes no input.
                var reqJson = JsonConvert.SerializeObject("NULLA");
                var reqBytes = System.Text.Encoding.UTF8.GetBytes(reqJson);
                var req64 = System.Convert.ToBase64String(reqBytes);

                // instanceId selects the instance loaded by LoadDLL, methodName selects the remote
                // method, and base64ParmObj carries the encoded argument.
                var obj = JObject.FromObject(new
                {
                    instanceId = Instance.INSTANCEID,
                    methodName = "AggiornaDatabase",
                    base64ParmObj = req64
                });

                res64 = CallService<JObject, string>("DLLExecutor", "ExecuteMethod", obj, false, "POST");
            }

            // This reverses the request encoding; Convert.FromBase64String throws on a null or
            // malformed reply, and that exception reaches the caller.
            var resBytes = System.Convert.FromBase64String(res64);
            var resJson = System.Text.Encoding.UTF8.GetString(resBytes);

            var ret = JsonConvert.DeserializeObject<EsitoOperazione<bool>>(resJson);
            return ret;

        }

        #endregion AggiornaDatabase
        #region GetImpostazioni

        /// <summary>
        /// Local mode returns a successful empty list without touching the database; only the
        /// remote path asks the service.
        /// </summary>
        internal static EsitoOperazione<List<ImpostazioniAnagrafica>> GetImpostazioniAnagrafica()
        {
            if (Local)
            {
                return new EsitoOperazione<List<ImpostazioniAnagrafica>>()
                {
                    IsOK = true,
                    Result = new List<ImpostazioniAnagrafica>()
                };
            }

            var reqJson = JsonConvert.SerializeObject("NULLA");
            var reqBytes = System.Text.Encoding.UTF8.GetBytes(reqJson);
            var req64 = System.Convert.ToBase64String(reqBytes);

            var obj = JObject.FromObject(new
            {
                instanceId = Instance.INSTANCEID,
                methodName = "GetImpostazioniAnagrafica",
                base64ParmObj = req64
            });

            // This follows the same ExecuteMethod round trip as AggiornaDatabase, with the reply
            // decoded from Base64 and then deserialized from JSON.
            var res64 = CallService<JObject, string>("DLLExecutor", "ExecuteMethod", obj, false, "POST");

            var resBytes = System.Convert.FromBase64String(res64);
            var resJson = System.Text.Encoding.UTF8.GetString(resBytes);

            var ret = JsonConvert.DeserializeObject<EsitoOperazione<List<ImpostazioniAnagrafica>>>(resJson);
            return ret;
        }

        #endregion GetImpostazioni
        #region GetListaAnagrafica

        /// <summary>
        /// Local mode delegates to GetListaAnagraficaLocal; the remote path sends the filters
        /// object itself as the JSON argument.
        /// </summary>
        internal static EsitoOperazione<List<Anagrafica>> GetListaAnagrafica(FiltriRicerca filtriRicerca)
        {
            if (Local)
            {
                ServerManager.ServerManager sm = new ServerManager.ServerManager(LocalDataAccess.ConnectionString, LocalDataAccess.TipoDb, AppDomain.CurrentDomain.BaseDirectory, "LOCAL");
                EsitoOperazione<List<Anagrafica>> res = sm.GetListaAnagraficaLocal(filtriRicerca);
                return res;
            }

            var reqJson = JsonConvert.SerializeObject(filtriRicerca);
            var reqBytes = System.Text.Encoding.UTF8.GetBytes(reqJson);
            var req64 = System.Convert.ToBase64String(reqBytes);

            var obj = JObject.FromObject(new
            {
                instanceId = Instance.INSTANCEID,
                methodName = "GetListaAnagrafica",
                base64ParmObj = req64
            });

            string res64 = CallService<JObject, string>("DLLExecutor", "ExecuteMethod", obj, false, "POST");
            var resBytes = System.Convert.FromBase64String(res64);
            var resJson = System.Text.Encoding.UTF8.GetString(resBytes);

            var ret = JsonConvert.DeserializeObject<EsitoOperazione<List<Anagrafica>>>(resJson);

            return ret;

        }

        #endregion
        #region GetListaRischiPaziente

        /// <summary>
        /// The local path passes the three arguments directly, while the remote path must bundle
        /// them into one object because ExecuteMethod carries a single parameter.
        /// </summary>
        internal static EsitoOperazione<List<SDRCValutazioni>> GetListaRischiPaziente(Anagrafica anagrafica, UtenteLogin login, bool nuovoRischio)
        {
            if (Local)
            {
                ServerManager.ServerManager sm = new ServerManager.ServerManager(LocalDataAccess.ConnectionString, LocalDataAccess.TipoDb, AppDomain.CurrentDomain.BaseDirectory, "LOCAL");
                EsitoOperazione<List<SDRCValutazioni>> res = sm.GetListaRischiPazienteLocal(anagrafica, login, nuovoRischio);
                return res;
            }


            // The anonymous object's property names anagrafica, login and nuovoRischio become the
            // JSON keys of the argument.
            var reqJson = JsonConvert.SerializeObject(new
            {
                anagrafica = anagrafica,
                login = login,
                nuovoRischio = nuovoRischio
            });

            var reqBytes = System.Text.Encoding.UTF8.GetBytes(reqJson);
            var req64 = System.Convert.ToBase64String(reqBytes);

            var obj = JObject.FromObject(new
            {
                instanceId = Instance.INSTANCEID,
                methodName = "GetListaRischiPaziente",
                base64ParmObj = req64
            });

            string res64 = CallService<JObject, string>("DLLExecutor", "ExecuteMethod", obj, false, "POST");
            var resBytes = System.Convert.FromBase64String(res64);
            var resJson = System.Text.Encoding.UTF8.GetString(resBytes);

            EsitoOperazione<List<SDRCValutazioni>> ret = JsonConvert.DeserializeObject<EsitoOperazione<List<SDRCValutazioni>>>(resJson);

            return ret;
        }


        #endregion
        #region GetTipoDiabete

        /// <summary>
        /// The id is serialized as a bare JSON number, so 42 becomes the text 42 before UTF-8 and
        /// Base64 encoding.
        /// </summary>
        internal static EsitoOperazione<AnamnesiDiabetologica> GetTipoDiabete(int idAna)
        {
            if (Local)
            {
                ServerManager.ServerManager sm = new ServerManager.ServerManager(LocalDataAccess.ConnectionString, LocalDataAccess.TipoDb, AppDomain.CurrentDomain.BaseDirectory, "LOCAL");
                EsitoOperazione<AnamnesiDiabetologica> res = sm.GetTipoDiabeteLocal(idAna);
                return res;
            }


            var reqJson = JsonConvert.SerializeObject(idAna);

            var reqBytes = System.Text.Encoding.UTF8.GetBytes(reqJson);
            var req64 = System.Convert.ToBase64String(reqBytes);

            var obj = JObject.FromObject(new
            {
                instanceId = Instance.INSTANCEID,
                methodName = "GetTipoDiabete",
                base64ParmObj = req64
            });

            string res64 = CallService<JObject, string>("DLLExecutor", "ExecuteMethod", obj, false, "POST");
            var resBytes = System.Convert.FromBase64String(res64);
            var resJson = System.Text.Encoding.UTF8.GetString(resBytes);

            EsitoOperazione<AnamnesiDiabetologica> ret = JsonConvert.DeserializeObject<EsitoOperazione<AnamnesiDiabetologica>>(resJson);

            return ret;
        }


        #endregion
    }



}
