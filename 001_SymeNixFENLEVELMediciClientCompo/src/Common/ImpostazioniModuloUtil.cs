/*
 * Looks up a module setting (ImpostazioneModulo) by function id in the shared list
 * Instances.Instance.ImpostazioniModulo. An entry with a non-zero IdCentro is preferred, and the
 * IdCentro 0 entry is the fallback. The class exposes the setting itself, whether it is enabled,
 * its Testo and its ValoreStr. It also parses Testo as pipe-separated key^value pairs. Each
 * FunzioneModulo overload casts the enum to short and calls the matching short overload.
 */
namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    using System;
    using System.Collections.Generic;
    using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox;
    using SymeNix.FENLEVEL.Medici.CommonComponents.Core;
    using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;
    using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Common;

    public abstract class ImpostazioniModuloUtil
    {
        /// <summary>
        /// A missing list, a missing entry or an IdScelta of 0 all give false. The lookup repeats
        /// the one in GetImpostazioneModulo.
        /// </summary>
        public static bool IsImpostazioneModuloEnabled(short idFunzione)
        {
            ImpostazioneModulo impostazioneModulo = null;
            List<ImpostazioneModulo> impostazioniModulo = Instances.Instance.ImpostazioniModulo;
            if (impostazioniModulo != null)
            {
                // List.Find returns the first match in list order. If several non-zero-centre
                // entries share the id, the earliest one wins.
                impostazioneModulo = impostazioniModulo.Find(l => l.IdFunzione == idFunzione && l.IdCentro != 0);
                if (impostazioneModulo == null)
                {
                    // Falls back to the entry whose IdCentro is 0.
                    impostazioneModulo = impostazioniModulo.Find(l => l.IdFunzione == idFunzione && l.IdCentro == 0);
                }
            }
            return impostazioneModulo != null && impostazioneModulo.IdScelta != 0;
        }

        /// <summary>
        /// Returns null when the list is not loaded or no entry matches the id.
        /// </summary>
        public static ImpostazioneModulo GetImpostazioneModulo(short idFunzione)
        {
            ImpostazioneModulo impostazioneModulo = null;
            List<ImpostazioneModulo> impostazioniModulo = Instances.Instance.ImpostazioniModulo;
            if (impostazioniModulo != null)
            {
                impostazioneModulo = impostazioniModulo.Find(l => l.IdFunzione == idFunzione && l.IdCentro != 0);
                if (impostazioneModulo == null)
                {
                    impostazioneModulo = impostazioniModulo.Find(l => l.IdFunzione == idFunzione && l.IdCentro == 0);
                }
            }
            return impostazioneModulo;
        }

        /// <summary>
        /// Returns null when there is no setting. A found setting may also carry a null Testo.
        /// </summary>
        public static string GetTestoImpostazioneModulo(short idFunzione)
        {
            ImpostazioneModulo impostazioneModulo = GetImpostazioneModulo(idFunzione);
            if (impostazioneModulo != null)
            {
                return impostazioneModulo.Testo;
            }
            return null;
        }

        public static string GetValoreStrImpostazioneModulo(short idFunzione)
        {
            ImpostazioneModulo impostazioneModulo = GetImpostazioneModulo(idFunzione);
            if (impostazioneModulo != null)
            {
                return impostazioneModulo.ValoreStr;
            }
            return null;
        }

        public static bool IsImpostazioneModuloEnabled(FunzioneModulo funzione)
        {
            return IsImpostazioneModuloEnabled((short)funzione);
        }

        public static ImpostazioneModulo GetImpostazioneModulo(FunzioneModulo funzione)
        {
            return GetImpostazioneModulo((short)funzione);
        }

        public static string GetTestoImpostazioneModulo(FunzioneModulo funzione)
        {
            return GetTestoImpostazioneModulo((short)funzione);
        }

        public static string GetValoreStrImpostazioneModulo(FunzioneModulo funzione)
        {
            return GetValoreStrImpostazioneModulo((short)funzione);
        }

        /// <summary>
        /// Empty segments are dropped, and each segment is trimmed before it is split on '^'. Both
        /// the key and the value must be non-blank, and the key must match chiave exactly, case
        /// included. Parts after the second are ignored, and the first match wins. For example,
        /// with chiave "B", the text "A^1|B^2^x" yields "2". The key and value are not trimmed
        /// separately: " B ^2" becomes key "B ", which does not match. Blank text or no match gives
        /// null.
        /// </summary>
        public static string GetValoreDaTesto(string testo, string chiave)
        {
            string retVal = null;

            if (!string.IsNullOrWhiteSpace(testo))
            {
                string[] chiaviEValori = testo.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                if (chiaviEValori != null && chiaviEValori.Length > 0)
                {
                    string[] chiaveValore = null;
                    for (int i = 0; i < chiaviEValori.Length; i++)
                    {
                        if (!string.IsNullOrWhiteSpace(chiaviEValori[i]))
                        {
                            chiaveValore = chiaviEValori[i].Trim().Split(new char[] { '^' }, StringSplitOptions.RemoveEmptyEntries);
                            if (chiaveValore != null && chiaveValore.Length > 1 && !string.IsNullOrWhiteSpace(chiaveValore[0]) && !string.IsNullOrWhiteSpace(chiaveValore[1]) && chiaveValore[0] == chiave)
                            {
                                retVal = chiaveValore[1];
                                break;
                            }
                        }
                    }
                }
            }
            return retVal;
        }

        public static string GetValoreDaTesto(FunzioneModulo funzione, string chiave)
        {
            return GetValoreDaTesto((short)funzione, chiave);
        }

        /// <summary>
        /// Reads the setting's Testo first, so an absent setting or a null Testo returns null.
        /// </summary>
        public static string GetValoreDaTesto(short idFunzione, string chiave)
        {
            string retVal = null;

            string testo = GetTestoImpostazioneModulo(idFunzione);
            retVal = GetValoreDaTesto(testo, chiave);

            return retVal;
        }
    }
}
