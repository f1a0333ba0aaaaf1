/*
 * Login type codes, all negative, stored as IdTipoLogin. UtenteLogin.IsSuperAdmin checks for -1,
 * Amministratore.
 */
namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities
{
    /// <summary>
    /// Tipo di login (IdTipoLogin).
    /// </summary>
    public enum TipoUtente
    {
        Amministratore = -1,
        MedicoReparto = -2,
        Operatore = -3,
        MMG = -4,
        Paziente = -5,
        CentroServizi = -6,
        Amministrativo = -7,
        MMG_Specializzando = -8,
    }
}
