namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti
{
    /// <summary>
    /// Impostazioni della sessione del client.
    /// </summary>
    public class SessionSettings
    {
    }
}
