/*
 * Module codes with explicit, non-contiguous integer values, so each member's number is fixed
 * regardless of its position in the list. Only six members carry a System.ComponentModel
 * Description attribute, and code reading that attribute finds none on the rest.
 */
using System.ComponentModel;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    public enum FunzioneModulo
    {
        /// <summary>
        /// The description text differs from the member name: GLICEMICO is 50 but is described as
        /// Follow-Up.
        /// </summary>
        [Description("Follow-Up")]
        GLICEMICO = 50,
        [Description("Piano Terapeutico")]
        INTEGRAZIONE_WEB_CARE_PIANO_TERAPEUTICO = 102,
        [Description("Terapia In Atto")]
        TERAPIA_IN_ATTO = 122,
        /// <summary>
        /// The description is a version-like string and has no relation to the value 155.
        /// </summary>
        [Description("9.0")]
        DID_PLUS = 155,
        /// <summary>
        /// From here the values rise with gaps, such as 178, 183 to 186 and 188, so a new member
        /// needs a number not already taken.
        /// </summary>
        INTEGRAZIONE_ANAG_AZIENDALE = 177,
        INTEGRAZIONE_GESTIONE_RICHIESTE_CUP = 179,
        INTEGRAZIONE_RPSY = 180,
        MULTI_ANAGRAFICA_CAMBIO_CENTRO = 181,
        INTEGRAZIONE_RPSY_ALTRO_CENTRO = 182,
        SOTTOSCRIZIONE_HL7_LIS = 187,
        MODULO_RICETTA_DEMA = 189,
        ALERT_TRASVERSALE_CENTRI = 195,
        ALERT_INCREMENTO_GLICATA = 196,
        CENTRO_PNEUMOLOGIA = 197,
        DENSITOMETRIA_OSSEA = 198,
        FARMACI_PERSONALIZZATI_OBBLIGATORI = 199,
        QUESTIONARIO_IPERCOLESTEROLEMIA_FAMILIARE = 200,
        QUESTIONARIO_SONNOLENZA = 201,
        [Description("Terapia In Atto terzi")]
        INTEGRAZIONE_MODULO_PRESCRITTIVO_EXT = 202,
        INTEGRAZIONE_LDAP = 203,
        GESTIONEMULTICENTROATTIVA = 204,
        INTEGRAZIONE_IMPORT_ESAMI_LAB = 205,
        QUESTIONARIO_STOP_BANG = 207,
        INTERAZIONE_FARMACI = 208,
        INTEGRAZIONE_CENSIMENTO_ANAG_AZIENDALE = 215,
        CERCA_OMONIMI_NEL_CENTRO = 217,
        GRUPPI_EQUIVALENZA = 218,
        INTEGRAZIONE_SISS = 219,
        MONITORAGGIO_DOMICILIARE = 220,
        DIAWATCH = 224,
        MYSUGR = 225,
        /// <summary>
        /// 229 is the highest value, and the trailing comma after this member is legal in C#.
        /// </summary>
        [Description("Sincronizzatore")]
        SINCRONIZZATORE_DATI = 229,
    }
}
