namespace SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses
{
    /// <summary>
    /// Base dei dati clinici mostrati con le loro proprietà (autore e data dell'ultima modifica).
    /// </summary>
    public class BaseModel
    {
    }
}
