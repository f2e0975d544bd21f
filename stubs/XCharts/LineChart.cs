// Stand-in for XCharts' LineChart: holds its series data and axis ranges; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace XCharts
{
    public class Axis { public double min, max; }
    public class XAxis : Axis { }
    public class YAxis : Axis { }

    public class Series
    {
        internal readonly List<List<double>> data = new List<List<double>>();
        public void ClearData() { foreach (var s in data) s.Clear(); }
    }

    public class LineChart : MonoBehaviour
    {
        public Series series = new Series();
        public List<XAxis> xAxises = new List<XAxis> { new XAxis() };
        public List<YAxis> yAxises = new List<YAxis> { new YAxis() };

        /// <summary>
        /// Series lists up to the index are created here; XCharts adds nothing for an index that
        /// has no serie.
        /// </summary>
        public void AddData(int serieIndex, double value)
        {
            while (series.data.Count <= serieIndex) series.data.Add(new List<double>());
            series.data[serieIndex].Add(value);
        }
    }
}
