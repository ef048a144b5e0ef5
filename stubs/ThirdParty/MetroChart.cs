// Stand-in for De.TorstenMandelkow.MetroChart (Modern UI Charts), which no package registry here serves.
// Written from the program's own calls, not from the library's source.
using System.Collections.ObjectModel;
using System.Windows;

namespace De.TorstenMandelkow.MetroChart
{
    /// <summary>A chart palette: one ResourceDictionary (holding "Brush1") per series.</summary>
    public class ResourceDictionaryCollection : ObservableCollection<ResourceDictionary>
    {
    }
}
