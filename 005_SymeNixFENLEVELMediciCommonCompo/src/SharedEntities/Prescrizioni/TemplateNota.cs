namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Prescrizioni
{
    /// <summary>
    /// Modello di nota di un modulo.
    /// </summary>
    public class TemplateNota
    {
    }
}
