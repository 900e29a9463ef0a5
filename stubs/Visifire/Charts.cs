// Stand-in for Visifire's chart classes: the members 031 calls, kept as plain data; nothing is drawn.
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace Visifire.Charts
{
    public enum RenderAs { Column, Bar, Line, Pie }

    public enum AxisTypes { Primary, Secondary }

    public class Chart : Control
    {
        public ObservableCollection<DataSeries> Series { get; } = new ObservableCollection<DataSeries>();
        public ObservableCollection<Axis> AxesX { get; } = new ObservableCollection<Axis>();
        public ObservableCollection<Axis> AxesY { get; } = new ObservableCollection<Axis>();
    }

    public class Axis
    {
        public bool? Enabled { get; set; }
        public string Title { get; set; }
        public double? AxisMaximum { get; set; }
        public double? Interval { get; set; }
    }

    public class DataSeries
    {
        public RenderAs RenderAs { get; set; }
        public AxisTypes AxisXType { get; set; }
        public ObservableCollection<DataPoint> DataPoints { get; } = new ObservableCollection<DataPoint>();
    }

    public class DataPoint
    {
        public string AxisXLabel { get; set; }
        public double YValue { get; set; }
    }
}
