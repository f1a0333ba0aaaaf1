/*
 * Turns dashboard figures into TileStatus ratings and computes the per-day and per-month rates
 * that some ratings take as input. GetStatoAverageInsulin combines the ratings from GetStatoHypo
 * and GetStatoHyper, so those are computed first. A null input yields NOSTATUS, except a null
 * EventsPerMonth, which fails every comparison and falls through to NEUTRAL.
 */
using System;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;

namespace SymeNix.FENLEVEL.Medici.CommonComponents.Core.Utilities
{
    /// <summary>
    /// Classe di utilty con i metodi di calolo per la dashboard
    /// </summary>
    public class DashboardUtil
    {
        public static TileStatus GetStatoBGMeasurements(short? BGNumPerDay, double? ValuePerDay)
        {
            double BGNumDay;              
            if (BGNumPerDay == null || ValuePerDay == null)
                return TileStatus.NOSTATUS;
            else
            {
                // NEUTRAL starts at 75% of the daily target, rounded to one decimal: a target of 4
                // gives 3.0, so 4 or more readings a day is POSITIVE, 3.0 up to 4 is NEUTRAL, and
                // below 3.0 is NEGATIVE.
                BGNumDay = Math.Round(Convert.ToInt32(BGNumPerDay) * 0.75, 1);
                if (ValuePerDay >= BGNumPerDay && ValuePerDay != null && BGNumPerDay != null)
                    return TileStatus.POSITIVE;
                else if (ValuePerDay >= BGNumDay && ValuePerDay != null && ValuePerDay < BGNumPerDay && BGNumPerDay != null)
                    return TileStatus.NEUTRAL;
                else
                    return TileStatus.NEGATIVE;
            }
        }


        public static TileStatus GetStatoHypo(double? SevereNum, short? HypoEvents, double? EventsPerMonth)
        {
            if (SevereNum != null && HypoEvents != null)
            {
                // Any severe event decides NEGATIVE. Otherwise, with an allowed count of 2, up to
                // 2 events a month is POSITIVE, more than 4 is NEGATIVE, and above 2 up to 4 is
                // NEUTRAL.
                if (SevereNum > 0)
                    return TileStatus.NEGATIVE;
                else if (EventsPerMonth <= HypoEvents)
                    return TileStatus.POSITIVE;
                else if (EventsPerMonth > (HypoEvents * 2))
                    return TileStatus.NEGATIVE;
                else
                    return TileStatus.NEUTRAL;

            }
            else
                return TileStatus.NOSTATUS;
        }

        public static TileStatus GetStatoHyper(double? SevereNum, short? HyperEvents, double? EventsPerMonth)
        {
            if (SevereNum != null && HyperEvents != null)
            {
                // Applies the same rule as GetStatoHypo to the hyper counts.
                if (SevereNum > 0)
                    return TileStatus.NEGATIVE;
                else if (EventsPerMonth <= HyperEvents)
                    return TileStatus.POSITIVE;
                else if (EventsPerMonth > (HyperEvents * 2))
                    return TileStatus.NEGATIVE;
                else
                    return TileStatus.NEUTRAL;
            }
            else
                return TileStatus.NOSTATUS;
        }

        public static TileStatus GetStatoAverageInsulin(double? UnitsPerDay, TileStatus StatoHypo, TileStatus StatoHyper)
        {
            TileStatus StatoAverageInk = TileStatus.NOSTATUS;
            // Rates of 0.01 or less count as no data and keep NOSTATUS.
            if (UnitsPerDay != null && UnitsPerDay > 0.01)
            {
                // Either NEGATIVE rating wins, and two NEUTRALs also give NEGATIVE; a single
                // NEUTRAL gives NEUTRAL; everything else gives POSITIVE, including a NOSTATUS
                // input.
                if (StatoHypo == TileStatus.NEGATIVE || StatoHyper == TileStatus.NEGATIVE)
                    StatoAverageInk = TileStatus.NEGATIVE;
                else if (StatoHypo == TileStatus.NEUTRAL && StatoHyper == TileStatus.NEUTRAL)
                    StatoAverageInk = TileStatus.NEGATIVE;
                else if (StatoHypo == TileStatus.NEUTRAL || StatoHyper == TileStatus.NEUTRAL)
                    StatoAverageInk = TileStatus.NEUTRAL;
                else
                    StatoAverageInk = TileStatus.POSITIVE;
            }
            return StatoAverageInk;
        }

        public static TileStatus GetStatoAverageBG(double? AverageBG, int NormalDown, int NormalUp, int Hypo, int Hyper)
        {
            TileStatus StatoAverageBG = TileStatus.NOSTATUS;
            if (AverageBG != null && AverageBG > 0.01)
            {
                // Bounds are inclusive. The normal band is tested before the wider Hypo to Hyper
                // band, and values outside both are NEGATIVE.
                if (AverageBG >= NormalDown && AverageBG <= NormalUp)
                    return TileStatus.POSITIVE;
                else if (AverageBG >= Hypo && AverageBG <= Hyper)
                    return TileStatus.NEUTRAL;
                else
                    return TileStatus.NEGATIVE;
            }
            return StatoAverageBG;
        }
        public static double GetMonthsNumber(DateTime dataDa, DateTime dataA)
        {
            // Both end dates count, so equal dates give 1 day; only a dataA one day before dataDa
            // gives 0, which is raised to 1 so the result is not zero.
            int days = dataA.Subtract(dataDa).Days + 1;
            if (days == 0) 
                days = 1;

            // 30.4375 is 365.25 / 12, the mean month length, so 61 days gives about 2.0 months.
            double month = days / 30.4375;

            return month;
        }

        public static TileStatus GetStatoGlucoseRange(int? NormalGlicemy)
        {
            if (NormalGlicemy != null)
            {
                // 80 or more is POSITIVE, 50 to under 80 is NEUTRAL, and below 50 is NEGATIVE.
                if (NormalGlicemy >= 80)
                    return TileStatus.POSITIVE;               
                else if (NormalGlicemy < 80 && NormalGlicemy >= 50)
                    return TileStatus.NEUTRAL;
                else
                    return TileStatus.NEGATIVE;             
            }
            return TileStatus.NOSTATUS;
        }


        public static Nullable<double> CalcolaBGMeasurements(int numGlicemie, DateTime dataA, DateTime dataDa)
        {
            Nullable<double> glicemiePerGiorno = null;
            if (numGlicemie > 0)
            {
                // Compares dates only, so time of day is ignored, and a reversed range is treated
                // as 1 day. For example, 28 readings over 14 days gives 2.0 a day, while zero
                // readings give null.
                int days = (dataA.Date - dataDa.Date).Days + 1;
                if (days <= 0)
                    days = 1;
                glicemiePerGiorno = Math.Round((double)numGlicemie / (double)days, 1);
            }
            return glicemiePerGiorno;
        }        
        
    }   
}
