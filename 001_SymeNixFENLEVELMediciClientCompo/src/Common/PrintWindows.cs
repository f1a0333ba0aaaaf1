/*
 * Identifiers for twenty-seven printable windows, valued implicitly from 0 for WinImageViewer to
 * 26 for WinVisitaSpecialisticaTesticoli.
 */
namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    public enum PrintWindows
    {
        WinImageViewer,
        WinPaziente,
        WinTestDinamici,
        WinVisitaSpecialisticaTiroide,
        WinDensitometriaOssea,
        WinGestioneEventi,
        WinQuestionarioIpoglicemia,
        WinQuestionarioSonnolenza,
        WinQuestionarioIpercolesterolemia,
        WinAllergie,
        WinPrivacy,
        WinRischioPiede,
        WinQuestionarioSTOPBang,
        WinQuestionarioCAT,
        WinEcoCardio,
        WinCardioEcoSforzo,
        /// <summary>
        /// These two members have no Win prefix but still follow the same sequence:
        /// GestisciIntestazioneCentro is 16 and GestisciDocumentoPrivacy is 17.
        /// </summary>
        GestisciIntestazioneCentro,
        GestisciDocumentoPrivacy,
        WinControlloPaceMaker,
        WinCardioProvaSforzo,
        WinRischioCardioQuestionari,
        WinQuestionariPolmone,
        WinSpirometria,
        WinPolisonnografia,
        WinElettroCardiogramma,
        WinConsensoCloud,
        WinVisitaSpecialisticaTesticoli,
    }
}
