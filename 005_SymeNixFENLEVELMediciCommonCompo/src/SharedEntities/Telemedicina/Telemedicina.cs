namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Telemedicina
{
    /// <summary>
    /// Configurazione della telemedicina dell'installazione.
    /// </summary>
    public class Telemedicina
    {
    }
}
