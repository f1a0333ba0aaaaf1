/*
 * Names provider error numbers for duplicate keys or unique-index violations.
 */
namespace SymeNix.FENLEVEL.Medici.CommonComponents.DataAccess
{
    public enum OracleDbException
    {
        DUPLICATE_KEY = 1
    }

    public enum SqlDbException
    {
        UNIQUE_INDEX_VIOLATION = 2601,
        DUPLICATE_KEY = 2627
    }
}
