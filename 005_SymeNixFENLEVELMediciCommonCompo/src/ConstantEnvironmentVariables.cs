using System;

namespace SymeNix.FENLEVEL.Medici.CommonComponents.Core.Utilities
{
    /// <summary>
    /// Valori presi dalle variabili d'ambiente del processo, cifrati con Cryptography.EncryptData.
    /// </summary>
    public static class ConstantEnvironmentVariables
    {
        public static string SmtpMail => Environment.GetEnvironmentVariable("SmtpMail");

        public static string SmtpPassword => Environment.GetEnvironmentVariable("SmtpPassword");
    }
}
