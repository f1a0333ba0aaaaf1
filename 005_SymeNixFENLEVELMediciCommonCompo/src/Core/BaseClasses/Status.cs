namespace SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses
{
    /// <summary>
    /// Esito di un servizio: ogni nome di successo vale OK (il default), ogni nome di errore vale KO.
    /// </summary>
    public enum Status
    {
        OK = 0,
        Done = OK,
        Success = OK,
        Ok = OK,
        Good = OK,
        KO = 1,
        Errors = KO,
        ERROR = KO,
        Error = KO,
        Fail = KO,
        Bad = KO,
        FAILURE = KO,
        Warning = KO,
        Exception = KO
    }
}
