namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti
{
    /// <summary>
    /// Centro (struttura) dell'installazione.
    /// </summary>
    public class Centro
    {
        public int IdCentro { get; set; }

        public string Descrizione { get; set; }

        public bool ShowPinCodeLogin { get; set; }
    }
}
