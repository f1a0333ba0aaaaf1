/*
 * A generic provider with a total count, a slice selected by start index and count, and a settable
 * collection.
 */
using System.Collections.ObjectModel;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    public interface IItemsProvider<T>
    {
        int FetchCount();
        ObservableCollection<T> FetchRange(int startIndex, int count);
        ObservableCollection<T> SourceCollection { get; set; }
    }
}
