namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti
{
    /// <summary>
    /// Tipo di login (modello di permessi).
    /// </summary>
    public class LoginTipo
    {
        public short IdTipoLogin { get; set; }
        public string Descrizione { get; set; }
        public int? IdCentro { get; set; }
    }
}
