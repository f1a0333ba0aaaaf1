namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Eventi
{
    /// <summary>
    /// Evento del paziente (ricovero, episodio) con il suo periodo.
    /// </summary>
    public class EventoClient
    {
        public int? IdED { get; set; }
        public System.DateTime? DataInizio { get; set; }
        public System.DateTime? DataInizio2 { get; set; }
        public System.DateTime? DataFine { get; set; }
    }
}
