/*
 * The quality score of one centre: the current value with its calculation date, the previous
 * year's value with that year, and who stored the score and when.
 */
namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti
{
    /// <summary>
    /// Score di qualità di un centro.
    /// </summary>
    public class ScoreQCentro
    {
        public int IdCentro { get; set; }
        public double? ScoreQAttuale { get; set; }
        public System.DateTime? DataCalcoloScoreQ { get; set; }
        public double? ScoreQAnnoPrec { get; set; }
        /// <summary>
        /// The year that ScoreQAnnoPrec refers to.
        /// </summary>
        public int? AnnoPrec { get; set; }
        public int? IdLoginInput { get; set; }
        public System.DateTime? DataInput { get; set; }
    }
}
