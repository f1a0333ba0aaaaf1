namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    /// <summary>
    /// Represents the current state of the DragAdorner
    /// </summary>
    public enum DropState
    {
        /// <summary>
        /// Starts at one, so CannotDrop is two and the default zero matches neither member.
        /// </summary>
        CanDrop = 1,
        CannotDrop
    }
}
