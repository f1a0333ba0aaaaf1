namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti
{
    /// <summary>
    /// Abilitazione di un login in un centro diverso dal suo.
    /// </summary>
    public class LoginCentro
    {
        public int IdLogin { get; set; }
        public int? IdCentro { get; set; }
        public bool Amministratore { get; set; }
        public bool Disabilitato { get; set; }
        public short IdPermessiUtente { get; set; }
        public bool AmmDisCreaUtenti { get; set; }
        public int IdLoginInput { get; set; }
        public System.DateTime DataInput { get; set; }
    }
}
