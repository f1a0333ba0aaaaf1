/*
 * A pair of dates that raises PropertyChanged whenever either bound is assigned, so bound views
 * refresh. The event fires even when the new value equals the old one.
 */
using System;
using System.ComponentModel;

namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Common
{
    /// <summary>
    /// Intervallo di date che notifica le modifiche dei suoi estremi.
    /// </summary>
    public class DateRange : INotifyPropertyChanged
    {
        private DateTime minimum;
        private DateTime maximum;

        public event PropertyChangedEventHandler PropertyChanged;

        public DateTime Minimum
        {
            get { return minimum; }
            // The field is written before the event is raised, so handlers that read Minimum see
            // the new value.
            set { minimum = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Minimum))); }
        }

        public DateTime Maximum
        {
            get { return maximum; }
            set { maximum = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Maximum))); }
        }
    }
}
