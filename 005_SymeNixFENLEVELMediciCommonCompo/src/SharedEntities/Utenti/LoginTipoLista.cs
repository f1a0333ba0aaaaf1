namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti
{
    /// <summary>
    /// Riga dell'elenco dei tipi di login.
    /// </summary>
    public class LoginTipoLista : LoginTipo
    {
        public string Centro { get; set; }
    }
}
