namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti
{
    /// <summary>
    /// Abilitazione di un login in un centro, come la modifica l'interfaccia.
    /// </summary>
    public class LoginCentroExt : LoginCentro
    {
    }
}
