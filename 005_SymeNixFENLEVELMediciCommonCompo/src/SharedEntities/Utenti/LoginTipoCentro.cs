namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti
{
    /// <summary>
    /// Centro in cui un tipo di login è disponibile.
    /// </summary>
    public class LoginTipoCentro
    {
        public int IdCentro { get; set; }
        public string DescrCentro { get; set; }
        public short? IdTipoLogin { get; set; }
        public bool IsChecked { get; set; }
    }
}
