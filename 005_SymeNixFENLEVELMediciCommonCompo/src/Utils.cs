/*
 * Mails an error trace: SendError takes a message from the shared SendMail instance, sets its body
 * to the trace's indented JSON, sends it through that instance's client, then disposes the
 * message.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SymeNix.FENLEVEL.Medici.CommonComponents.Core.Utilities
{
    public static class Utils
    {
        /// <summary>
        /// Invia per posta la traccia di un errore.
        /// </summary>
        public static void SendError(JObject trace)
        {
            using (var message = SendMail.Instance.CreateEmail("Errore"))
            {
                message.Body = trace.ToString(Formatting.Indented);
                SendMail.Instance.Client.Send(message);
            }
        }
    }
}
