using System;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls
{

    /// <summary>
    /// Passage di un Boolean
    /// </summary>
    public class BooleanEventArgs : EventArgs
    {
        /// <summary>
        /// Result
        /// </summary>
        public bool Result { get; set; }
    }
}
