namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Complicanze
{
    /// <summary>
    /// Voce di una classificazione (ICD9-CM).
    /// </summary>
    public class ClassificazioneGenerale
    {
    }
}
