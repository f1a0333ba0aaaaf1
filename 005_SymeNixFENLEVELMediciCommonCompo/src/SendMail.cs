/*
 * Keeps one lazily created SmtpClient configured for smtp.gmail.com on port 587 with SSL, and
 * builds messages sent from and to the same account. Both the login and the address are decrypted
 * with Cryptography.DecryptData from ConstantEnvironmentVariables values, so those values must
 * hold EncryptData output.
 */
using System.Net.Mail;
using System.Net;


namespace SymeNix.FENLEVEL.Medici.CommonComponents.Core.Utilities
{
    public class SendMail
    {
        private static SendMail m_Instance;

        public static SendMail Instance
        {
            get 
            {
                // The instance is built on the first access and reused after that.
                if (m_Instance == null)
                {
                    m_Instance = CreateIntance();
                }
                return SendMail.m_Instance;
            }
        }

        public SmtpClient Client { get; set; }

        private static SendMail CreateIntance()
        {
            SendMail send = new SendMail();
                       
            send.Client = new SmtpClient();
            send.Client.Port = 587;
            send.Client.DeliveryMethod = SmtpDeliveryMethod.Network;
            send.Client.UseDefaultCredentials = false;
            send.Client.Credentials = new System.Net.NetworkCredential(Cryptography.DecryptData(ConstantEnvironmentVariables.SmtpMail),Cryptography.DecryptData(ConstantEnvironmentVariables.SmtpPassword));
            send.Client.EnableSsl = true;
            send.Client.Host = "smtp.gmail.com";
            return send;

        }
        

        public MailMessage CreateEmail(string subject)
        {
            // Sender and recipient are the same decrypted account address.
            MailMessage mess = new MailMessage(Cryptography.DecryptData(ConstantEnvironmentVariables.SmtpMail), Cryptography.DecryptData(ConstantEnvironmentVariables.SmtpMail));
            // Prefixes the subject, so "Report" becomes "MEDICI - Report".
            mess.Subject =string.Format("{0} - {1}", "MEDICI", subject);
            return mess;

        }
    }
}
