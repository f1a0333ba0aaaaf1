using System;
using System.Collections;

namespace SymeNix.FENLEVEL.Medici.CommonComponents.Core.Utilities
{
    /// <summary>
    ///     Classe che gestisce operazioni con i bit
    /// </summary>
    public static class BitUtil
    {
        /// <summary>
        ///     Setta un determinato bit in una posizione
        /// </summary>
        /// <param name="value">valore su cui attuare l'operazione</param>
        /// <param name="index">indice del bit da impostare [0-31]</param>
        public static void SetBit(ref int value, int index)
        {
            if (index < 0 || index >= 32)
            {
                throw new ArgumentOutOfRangeException();
            }

            value = (value | (1 << index));
        }

        /// <summary>
        ///     Azzera un determinato bit in una posizione
        /// </summary>
        /// <param name="value">valore su cui attuare l'operazione</param>
        /// <param name="index">indice del bit da azzerare [0-31]</param>
        public static void UnsetBit(ref int value, int index)
        {
            if (index < 0 || index >= 32)
            {
                throw new ArgumentOutOfRangeException();
            }

            value = (value & (~(1 << index)));
        }

        /// <summary>
        ///     Verifica se un determinato bit è impostato oppure no
        /// </summary>
        /// <param name="value">valore di cui controllare il bit</param>
        /// <param name="index">indice del bit da controllare [0-31]</param>
        /// <returns>vero: bit impostato, falso: altrimenti</returns>
        public static bool IsBitSet(int value, int index)
        {
            if (index < 0 || index >= 32)
            {
                throw new ArgumentOutOfRangeException();
            }

            int[] val = new int[1];
            val[0] = value;
            BitArray bitArray = new BitArray(val);
            return (bitArray.Get(index));
        }

        /// <summary>
        ///     Permette di impostare tutti i bit bassi di un intero.
        /// </summary>
        /// <param name="value">il valore da impostare</param>
        /// <param name="lowWord">Valore del LOW WORD</param>
        public static int setLowWord(ref int value, int lowWord)
        {
            return value = (value & ~0xFFFF) | (lowWord & 0xFFFF);
        }

        /// <summary>
        ///     Permette di ottenere tutti i bit bassi di un intero.
        /// </summary>
        /// <param name="value">il valore da cui leggere</param>
        /// <param name="index">bit di partenza</param>
        public static int getLowWord(int value, int index)
        {
            return ((int)(value & 0xFFFFL));
        }
    }
}
