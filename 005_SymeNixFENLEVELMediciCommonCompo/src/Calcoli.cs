/*
 * Computes summary statistics over lists of doubles. Each method first copies the list without NaN
 * entries and returns null when nothing remains, so the caller's list is never filtered or sorted.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SymeNix.FENLEVEL.Medici.CommonComponents.Core.Utilities
{
    public static class Calcoli
    {
        public static double ?CalcolaDeviazioneStandard(List<double> valori)
        {
            valori = valori.Where(x => !double.IsNaN(x)).ToList();
            int numValori = valori.Count(x => !double.IsNaN(x));

            if (numValori == 0)
            {
                return null;
            }

            double average = valori.Any() ? valori.Average() : 0.0;
            double sumOfSquaresOfDifferences = valori.Select(x => (x - average) * (x - average)).Sum();
            // Divides by the count rather than count minus one, so this is the population standard
            // deviation: for 2 and 4 the mean is 3, the squares sum to 2, and the result is
            // sqrt(1) = 1.
            double sd = Math.Sqrt(sumOfSquaresOfDifferences / numValori);

            return sd;
        }

        public static double ?CalcolaPercentile(List<double> valori, double percentuale)
        {
            valori = valori.Where(x => !double.IsNaN(x)).ToList();
            int numValori = valori.Count(x => !double.IsNaN(x));

            if(numValori == 0)
            {
                return null;
            }

            valori.Sort();

            // This is a 1-based rank with linear interpolation: for 10, 20, 30, 40 at 0.5, n =
            // 2.5, k = 2, d = 0.5, giving 20 + 0.5 * 10 = 25.
            double n = (numValori - 1) * percentuale + 1;

            if(n == 1)
            {
              return valori[0];
            }
            else if(n == numValori)
            {
              return valori[numValori -1];
            }
            else
            {
               int k = (int)n;
               double d = n - k;
               return valori[k - 1] + d * (valori[k] - valori[k - 1]);
            }
        }
    }
}
