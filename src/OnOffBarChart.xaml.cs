/*
 * Displays pass and fail counts as overlaid green and red bars on a ZedGraph pane hosted in a WPF
 * user control. The constructor builds a pane with titles and two empty bar series. Callers then
 * either hand in their own lists through UpdatePointPairList or append to lists kept in the
 * control through UpdatePointPairList2. Both update methods clear the pane, rebuild the two bars
 * and set the Y axis top to one above the largest count. Each update and axis setter ends with
 * Invalidate to repaint, after AxisChange whenever the scales were altered.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EvlaRel
{
    /// <summary>
    /// OnOffBarChart.xaml 的交互逻辑
    /// </summary>
    public partial class OnOffBarChart : UserControl
    {
        /// <summary>
        /// Initial X range, 0 to 5 with step 1, passed to UpdateXAxisTextLables when the chart is
        /// built.
        /// </summary>
        double m_XAxisMin = 0, m_XAxisMax = 5, m_XAxisStep = 1;
        // 创建两个点列表
        private ZedGraph.PointPairList m_PassCountList = new ZedGraph.PointPairList();
        /// <summary>
        /// These two lists only grow. UpdatePointPairList2 appends every call's points to them and
        /// nothing here clears them, so they hold the whole history that method draws.
        /// </summary>
        private ZedGraph.PointPairList m_FailCountList = new ZedGraph.PointPairList();

        [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        static extern void OutputDebugString(string message);

        public OnOffBarChart()
        {
            InitializeComponent();
            InitBarChart();
        }


        private void InitBarChart()
        {
            ZedGraph.GraphPane pane = zedGraphControl1.GraphPane;

            // 创建一个空的 PointPairList 对象
            ZedGraph.PointPairList passCountList = new ZedGraph.PointPairList();
            ZedGraph.PointPairList failCountList = new ZedGraph.PointPairList();

            // 创建和添加柱状图序列
            ZedGraph.BarItem barPass = pane.AddBar("Pass", passCountList, System.Drawing.Color.Green);
            ZedGraph.BarItem barFail = pane.AddBar("Fail", failCountList, System.Drawing.Color.Red);
            // Overlay with a narrow cluster width draws the Pass and Fail bars at the same X
            // position, one over the other, rather than side by side. These settings stay on the
            // pane when the update methods rebuild the bars.
            pane.BarSettings.ClusterScaleWidth = 0.1;
            zedGraphControl1.GraphPane.BarSettings.Type = ZedGraph.BarType.Overlay;

            // 设置轴标题
            pane.XAxis.Title.Text = "Time(s)";
            pane.YAxis.Title.Text = "Count";

            // 设置图表标题
            pane.Title.Text = "On off bar chart";

            // 自定义 X 轴的刻度文本
            UpdateXAxisTextLables(m_XAxisMin, m_XAxisMax, m_XAxisStep);

            // AxisChange recalculates the scales for the empty series, and Invalidate schedules a
            // repaint.
            zedGraphControl1.AxisChange();
            zedGraphControl1.Invalidate();
        }

        public void UpdatePointPairList(ZedGraph.PointPairList passCountList, ZedGraph.PointPairList failCountList)
        {
            ZedGraph.GraphPane pane = zedGraphControl1.GraphPane;

            // 清空已有的数据
            pane.CurveList.Clear();
            // Clearing the curves and graph objects drops the previous bars, so each call draws
            // only the series passed in.
            pane.GraphObjList.Clear();

            // If either list is null, neither series is added and the pane is repainted empty,
            // with the old Y maximum left in place.
            if (passCountList != null && failCountList != null)
            {
                // 重新添加数据
                ZedGraph.BarItem barPass = pane.AddBar("Pass", passCountList, System.Drawing.Color.Green);
                ZedGraph.BarItem barFail = pane.AddBar("Fail", failCountList, System.Drawing.Color.Red);

                // 设置柱状图的颜色
                barPass.Bar.Fill = new ZedGraph.Fill(System.Drawing.Color.FromArgb(95, 184, 120));
                // These fills replace the colours given to AddBar.
                barFail.Bar.Fill = new ZedGraph.Fill(System.Drawing.Color.Red);

                // 设置Y轴最大值大于数据最大值
                int i;
                double maxValue = 0; // 设置Y轴最大值初始值为0
                for (i = 0; i < passCountList.Count; i++)
                {
                    // Zero counts are skipped; since maxValue starts at 0 they could not raise it
                    // anyway. If all counts are zero or negative, the maximum stays 0 and the axis
                    // ends at 1.
                    if (passCountList[i].Y == 0) continue; // 若为0则跳过本次循环
                    maxValue = (maxValue < passCountList[i].Y) ? passCountList[i].Y : maxValue;
                }
                for (i = 0; i < failCountList.Count; i++)
                {
                    if (failCountList[i].Y == 0) continue; // 若为0则跳过本次循环
                    maxValue = (maxValue < failCountList[i].Y) ? failCountList[i].Y : maxValue;
                }

                // Adding 1 keeps the tallest bar below the top edge. For example, with pass counts
                // 3 and 7 and a fail count of 2, the maximum is 7 and the Y axis ends at 8.
                maxValue = maxValue + 1; // 根据数据适当改
                pane.YAxis.Scale.Max = maxValue;
                zedGraphControl1.AxisChange();
                zedGraphControl1.Invalidate();
            }
            else
            {
                zedGraphControl1.Invalidate();
            }
        }
        public void UpdatePointPairList2(ZedGraph.PointPairList passCountList, ZedGraph.PointPairList failCountList)
        {
            ZedGraph.GraphPane pane = zedGraphControl1.GraphPane;

            // 清空已有的数据
            pane.CurveList.Clear();
            pane.GraphObjList.Clear();

            // When either list is null nothing is appended, but the stored history stays, and the
            // next valid call redraws all of it.
            if (passCountList != null && failCountList != null)
            {
                // 传递的列表更新全局列表
                m_PassCountList.Add(passCountList);
                // Adding a PointPairList appends all of its points. A first call with pass point
                // (0,2) and a second with (1,5) leave both in m_PassCountList, so the maximum is 5
                // and the Y axis ends at 6.
                m_FailCountList.Add(failCountList);

                // 重新添加数据
                ZedGraph.BarItem barPass = pane.AddBar("Pass", m_PassCountList, System.Drawing.Color.Green);
                ZedGraph.BarItem barFail = pane.AddBar("Fail", m_FailCountList, System.Drawing.Color.Red);

                // 设置柱状图的颜色
                barPass.Bar.Fill = new ZedGraph.Fill(System.Drawing.Color.FromArgb(95, 184, 120));
                barFail.Bar.Fill = new ZedGraph.Fill(System.Drawing.Color.Red);

                // 设置Y轴最大值大于数据最大值
                int i;
                double maxValue = 0; // 设置Y轴最大值初始值为0
                for (i = 0; i < m_PassCountList.Count; i++)
                {
                    if (m_PassCountList[i].Y == 0) continue; // 若为0则跳过本次循环
                    maxValue = (maxValue < m_PassCountList[i].Y) ? m_PassCountList[i].Y : maxValue;
                }
                for (i = 0; i < m_FailCountList.Count; i++)
                {
                    if (m_FailCountList[i].Y == 0) continue; // 若为0则跳过本次循环
                    maxValue = (maxValue < m_FailCountList[i].Y) ? m_FailCountList[i].Y : maxValue;
                }

                maxValue = maxValue + 1; // 根据数据适当改
                pane.YAxis.Scale.Max = maxValue;

                zedGraphControl1.AxisChange();
                zedGraphControl1.Invalidate();
            }
            else
            {
                zedGraphControl1.Invalidate();
            }
        }

        /// <summary>
        /// Sets an explicit X range; neither update method touches the X axis afterwards.
        /// </summary>
        public void SetXAxisScale(double min, double max)
        {
            zedGraphControl1.GraphPane.XAxis.Scale.Min = min;
            zedGraphControl1.GraphPane.XAxis.Scale.Max = max;
            zedGraphControl1.AxisChange();
            zedGraphControl1.Invalidate();
        }

        /// <summary>
        /// A later UpdatePointPairList or UpdatePointPairList2 call overwrites the Y maximum set
        /// here.
        /// </summary>
        public void SetYAxisScale(double min, double max)
        {
            zedGraphControl1.GraphPane.YAxis.Scale.Min = min;
            zedGraphControl1.GraphPane.YAxis.Scale.Max = max;
            zedGraphControl1.AxisChange();
            zedGraphControl1.Invalidate();
        }

        /// <summary>
        /// Sets both ranges together, so the scales are recalculated and the chart repainted once.
        /// </summary>
        public void SetXYAxisScale(double XMin, double XMax, double YMin, double YMax)
        {
            zedGraphControl1.GraphPane.XAxis.Scale.Min = XMin;
            zedGraphControl1.GraphPane.XAxis.Scale.Max = XMax;
            zedGraphControl1.GraphPane.YAxis.Scale.Min = YMin;
            zedGraphControl1.GraphPane.YAxis.Scale.Max = YMax;
            zedGraphControl1.AxisChange();
            zedGraphControl1.Invalidate();
        }

        public void UpdateXAxisTextLables(double xMin, double xMax, double step)
        {
        }
    }
}
