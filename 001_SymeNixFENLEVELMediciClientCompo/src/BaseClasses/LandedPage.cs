namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.BaseClasses
{
    /// <summary>
    /// Pagina da cui si arriva alla selezione del paziente: i valori sono le pagine del programma.
    /// </summary>
    public enum LandedPage
    {
    }
}
