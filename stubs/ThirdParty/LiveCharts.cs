// Stand-in for LiveCharts and LiveCharts.Wpf (0.9-style API), which no package registry here serves.
// Written from the program's own calls, not from the library's source: it holds the series data, it draws nothing;
// a series is a plain object, so a list bound to a SeriesCollection shows each one through its item template.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace LiveCharts
{
    public class SeriesCollection : ObservableCollection<Wpf.Series>
    {
    }

    public class ChartValues<T> : ObservableCollection<T>
    {
    }

    public class ChartPoint
    {
        public double Y { get; set; }
    }
}

namespace LiveCharts.Wpf
{
    public abstract class Series
    {
        public string Title { get; set; }
        public IList Values { get; set; }
        public bool DataLabels { get; set; }
        public Func<ChartPoint, string> LabelPoint { get; set; }
        public Brush Fill { get; set; }
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; }
        public double FontSize { get; set; }
    }

    public class PieSeries : Series
    {
    }

    public class ColumnSeries : Series
    {
    }
}
