/*
 * Adds chart series to a monitor item. Each call builds one Series bound to the named data column,
 * with DateTime X values, a width-2 border, value tooltips and a random known color, then appends
 * it to the item's Series collection. The short overload uses a line chart.
 */
using System;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using Cymevio.Database.Monitor;
using Cymevio.Database.Provider;
using Cymevio.Database.Logic.Win;
using AnimatorNS;

namespace Cymevio.Database.Monitoring
{
    public class ChartHelper
    {
        public static void AddSerie(string yValueMember, Cymevio.Database.Monitor.MonitorItem mi)
        {
           AddSerie(yValueMember, mi, SeriesChartType.Line);
        }

        public static void AddSerie(string yValueMember, Cymevio.Database.Monitor.MonitorItem mi, SeriesChartType chartType)
        {
            Series series1 = new Series();
            series1.YValueMembers = yValueMember;
            series1.XValueType = ChartValueType.DateTime;

            series1.IsValueShownAsLabel = false;
            
            series1.ChartType = chartType;

            series1.BorderWidth = 2;

            series1.Color = GetRandomColor();
            

            // #VAL is a chart keyword that is replaced by the point's Y value.
            series1.ToolTip = "Value:#VAL";

            series1.LegendToolTip = "Value:#VAL";
            // This later assignment is the one that holds, so values are shown as labels.
            series1.IsValueShownAsLabel = true;


            mi.Series.Add(series1);
        }

        private static System.Random random = new System.Random();

        private static Color GetRandomColor()
        {
            Array values = Enum.GetValues(typeof(KnownColor));
            KnownColor randomColor = (KnownColor)values.GetValue(random.Next(values.Length));
            Color result = System.Drawing.Color.FromKnownColor(randomColor);

            // Redraws until the color is neither White nor WhiteSmoke. Other pale known colors can
            // still be chosen.
            while (result == Color.White || result == Color.WhiteSmoke)
            {
                randomColor = (KnownColor)values.GetValue(random.Next(values.Length));
                result = System.Drawing.Color.FromKnownColor(randomColor);
            }

            return result;
        }
    }
}
