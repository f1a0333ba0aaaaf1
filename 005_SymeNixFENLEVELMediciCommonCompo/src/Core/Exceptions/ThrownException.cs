using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions
{
    /// <summary>
    /// Eccezione applicativa: un messaggio, la causa e i dati che l'hanno prodotta.
    /// </summary>
    [Serializable]
    public class ThrownException : Exception
    {
        public ThrownException(string message) : base(message) { }

        public ThrownException(string message, Exception innerException) : base(message, innerException) { }

        public ThrownException(string message, object data) : this(message, null, data) { }

        public ThrownException(string message, Exception innerException, object data) : base(message, innerException)
        {
            ErrorData = data;
        }

        protected ThrownException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public object ErrorData { get; }

        /// <summary>
        /// Il messaggio e quelli delle cause, dalla più esterna alla più interna.
        /// </summary>
        public List<string> Messages
        {
            get
            {
                List<string> messages = new List<string>();
                for (Exception ex = this; ex != null; ex = ex.InnerException)
                {
                    messages.Add(ex.Message);
                }
                return messages;
            }
        }

        public string ErrorMessage => string.Join(Environment.NewLine, Messages);
    }
}
