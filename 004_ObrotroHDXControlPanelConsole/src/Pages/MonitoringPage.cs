/*
 * Shows network performance as two NPlot line graphs, one per traffic direction, plus a three-line
 * summary and two estimate labels. Init fills the summary with three placeholder entries, builds a
 * shared time axis and then both graphs, which plot the bandwidth history lists held by
 * configManager.Network. Each timer tick rewrites those three summary entries. When the page has a
 * parent, the tick also merges new data points into the histories, rescales both Y axes to 5%
 * above the largest value and redraws. InitData has to run before either graph is built, since
 * both plots take timeAxis as their X data.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obrotro.HDX.ControlPanel.Configuration;
using Obrotro.HDX.ControlPanel.Configuration.Helper;
using Obrotro.HDX.ControlPanel.Configuration.VC;
using Obrotro.HDX.ControlPanel.Console.Properties;
using NPlot;

namespace Obrotro.HDX.ControlPanel.Console.Pages
{
    /// <summary>
    /// Monitor Performance summary
    /// </summary>
    public class MonitoringPage : Page
    {
        /// <summary>
        ///     Construct Method
        /// </summary>
        public MonitoringPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// overriden to initialize page specfic information
        /// </summary>
        /// <param name="parent">owner IPage</param>
        /// <param name="navigator">Navigator obj</param>
        /// <param name="configManager">ConfigManager obj</param>
        public override void Init(IPage parent, Navigator navigator, ConfigManager configManager)
        {
            base.Init(parent, navigator, configManager);

            this.icon = Resources.performance;
            this.pageLinkName = Resources.MONITORINGPAGE_LINKNAME;
            this.pageTitle = Resources.MONITORINGPAGE_TITLE;
            this.pageDescription = Resources.MONITORINGPAGE_DESCRIPTION;
            // OnTimerImpl assigns summary entries 0, 1 and 2 by index, so it relies on these three
            // placeholders already being present.
            this.summary.Add("\n");
            this.summary.Add("\n");
            this.summary.Add("\n");

            // The time axis must exist before the graphs are built, because both plots take it as
            // their X data.
            this.InitData();
            this.InitInputGraph();
            this.InitOutputGraph();
        }


        /// <summary>
        /// Builds one timestamp per performance data point, one second apart, starting two minutes
        /// before now; for example three points built at 12:00:00 give 11:58:00, 11:58:01 and
        /// 11:58:02. The axis is not moved later and its tick text is hidden, so only the spacing
        /// shows.
        /// </summary>
        private void InitData()
        {
            timeAxis = new List<DateTime>();
            DateTime firstDate = DateTime.Now;
            firstDate = firstDate.AddMinutes(-2);
            for (int i = 0; i < VirtualChannel.NumberOfPerformanceDataPoints; i++)
            {
                timeAxis.Add(firstDate);
                firstDate = firstDate.AddSeconds(1);
            }
        }

        /// <summary>
        /// Builds the graph under the Receiver to Virtual Desktop heading: a fine light grey grid
        /// under a blue line plotting InputSessionBandwidthHistory against timeAxis.
        /// </summary>
        private void InitInputGraph()
        {
            Grid g = new Grid();
            g.VerticalGridType = NPlot.Grid.GridType.Fine;
            g.HorizontalGridType = NPlot.Grid.GridType.Fine;
            g.MajorGridPen = new Pen(Color.LightGray, 1f);
            inputGraph.Add(g);

            this.inputPlot = new LinePlot();
            this.inputPlot.Pen = new Pen(Color.Blue, 1f);
            this.inputPlot.Label = Resources.TOTAL_BANDWIDTH_USAGE;
            this.inputPlot.AbscissaData = this.timeAxis;
            this.inputPlot.DataSource = configManager.Network.InputSessionBandwidthHistory;
            inputGraph.Add(this.inputPlot);
            inputGraph.YAxis1.LabelOffsetAbsolute = true;

            inputGraph.YAxis1.WorldMin = 0;
            // The first Y axis top is the first history value, not the largest; the first timer
            // tick with a parent replaces it with the maximum plus 5%. First() needs the history
            // to hold at least one value.
            inputGraph.YAxis1.WorldMax = (float)configManager.Network.InputSessionBandwidthHistory.First();
            this.UpdateYAxisScale(inputGraph, Resources.BANDWIDTH_USAGE);
            inputGraph.YAxis1.LabelOffset = 30.0f;
            inputGraph.XAxis1.HideTickText = true;

            inputGraph.Padding = 5;
        }

        /// <summary>
        /// Same construction as InitInputGraph for the graph under the Virtual Desktop to Receiver
        /// heading, plotting OutputSessionBandwidthHistory; keep the two methods in step when
        /// changing either.
        /// </summary>
        private void InitOutputGraph()
        {
            Grid g = new Grid();
            g.VerticalGridType = NPlot.Grid.GridType.Fine;
            g.HorizontalGridType = NPlot.Grid.GridType.Fine;
            g.MajorGridPen = new Pen(Color.LightGray, 1f);
            outputGraph.Add(g);

            this.outputPlot = new LinePlot();
            this.outputPlot.Pen = new Pen(Color.Blue, 1f);
            this.outputPlot.Label = Resources.TOTAL_BANDWIDTH_USAGE;
            this.outputPlot.AbscissaData = this.timeAxis;
            this.outputPlot.DataSource = configManager.Network.OutputSessionBandwidthHistory;
            outputGraph.Add(this.outputPlot);
            outputGraph.YAxis1.LabelOffsetAbsolute = true;

            outputGraph.YAxis1.WorldMin = 0;
            outputGraph.YAxis1.WorldMax = (float)configManager.Network.OutputSessionBandwidthHistory.First();
            this.UpdateYAxisScale(outputGraph, Resources.BANDWIDTH_USAGE);
            outputGraph.YAxis1.LabelOffset = 30.0f;
            outputGraph.XAxis1.HideTickText = true;

            outputGraph.Padding = 5;
        }
        
        /// <summary>
        /// Method to Handle Timer onTimer event. On receive of this event this method updates the network conditions summary,
        /// the bandwidth graphs and the estimated bandwidth and latency on the GUI.
        /// </summary>
        protected override void OnTimerImpl()
        {
            float est_bandwidth = this.configManager.Network.EstimatedBandwidth;
            float latency = this.configManager.Network.EstimatedLatency;
            float bandwidth_usage = configManager.Network.OutputBandwidthUsage;
            // The order of tests decides the class: only the LAN test can win over latency above
            // 30. For example 2,000,000 with latency 20 fails LAN, is not WAN by latency, and
            // lands on DSL; 20,000,000 with latency 40 is WAN; latency exactly 30 counts as low.
            if (est_bandwidth > 10000000f && latency <= 30)
            {
                summary[0] = Resources.LAN_CONDITIONS;
            }
            else if (latency > 30)
            {
                summary[0] = Resources.WAN_CONDITIONS;
            }
            else if (est_bandwidth > 1500000)
            {
                summary[0] = Resources.DSL_CONDITIONS;
            }
            else if (est_bandwidth > 256000)
            {
                summary[0] = Resources.WAN_CONDITIONS;
            }
            else
            {
                summary[0] = Resources.DIALUP_CONDITIONS;
            }

            summary[1] = String.Format(Resources.LATENCY_SUMMARY, latency);
            // The usage ratio is capped at 1 when usage exceeds the estimate. With both values
            // zero, the usage is 0 rather than the NaN of 0/0.
            if (bandwidth_usage > est_bandwidth)
            {
                summary[2] = String.Format(Resources.BANDWIDTH_USAGE_SUMMARY, 1);
            }
            else
            {
                // For example a usage of 500,000 against an estimate of 2,000,000 formats 0.25.
                summary[2] = String.Format(Resources.BANDWIDTH_USAGE_SUMMARY, est_bandwidth > 0 ? bandwidth_usage / est_bandwidth : 0f);
            }
            // Without a parent only the summary text changes; the histories are neither merged nor
            // drawn.
            if (Parent != null)
            {
                // Merging comes first so that Max() and the redraw both see the newest points. The
                // 5% margin keeps the peak below the top edge, e.g. a peak of 2,000,000 gives an
                // axis top of 2,100,000.
                configManager.Network.MergeNewDataPoints();
                this.inputGraph.YAxis1.WorldMax = this.configManager.Network.InputSessionBandwidthHistory.Max() * 1.05;
                this.outputGraph.YAxis1.WorldMax = this.configManager.Network.OutputSessionBandwidthHistory.Max() * 1.05;
                this.UpdateYAxisScale(inputGraph, Resources.BANDWIDTH_USAGE);
                this.UpdateYAxisScale(outputGraph, Resources.BANDWIDTH_USAGE);
                estimatedBandwidth.Text = String.Format(Resources.CURRENT_ESTIMTED_BANDWIDTH, new BandwidthNumber(configManager.Network.EstimatedBandwidth));
                estimatedLatency.Text = String.Format(Resources.CURRENT_ESTIMTED_LATENCY, configManager.Network.EstimatedLatency);
                // A failed redraw is written to the trace and swallowed, so the next tick simply
                // tries again.
                try
                {
                    this.inputGraph.Refresh();
                    this.outputGraph.Refresh();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Fail to refresh the performance graphs. " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out one fill-docked flow panel holding, in order, the Virtual Desktop to Receiver
        /// heading with outputGraph, the Receiver to Virtual Desktop heading with inputGraph, then
        /// the network conditions heading and the two estimate labels. Both graphs start with no
        /// axes and no legend.
        /// </summary>
        private void InitializeComponent()
        {
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.networkLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.divider1 = new Obrotro.HDX.ControlPanel.Console.Controls.Divider();
            this.outputGraph = new NPlot.Windows.PlotSurface2D();
            this.divider2 = new Obrotro.HDX.ControlPanel.Console.Controls.Divider();
            this.inputGraph = new NPlot.Windows.PlotSurface2D();
            this.label2 = new System.Windows.Forms.Label();
            this.divider3 = new Obrotro.HDX.ControlPanel.Console.Controls.Divider();
            this.estimatedBandwidth = new System.Windows.Forms.Label();
            this.estimatedLatency = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = Resources.client_to_server;
            this.pictureBox2.Location = new System.Drawing.Point(329, 196);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(73, 17);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox2.TabIndex = 56;
            this.pictureBox2.TabStop = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Resources.server_to_client;
            this.pictureBox1.Location = new System.Drawing.Point(329, 3);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(73, 17);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 56;
            this.pictureBox1.TabStop = false;
            // 
            // networkLabel
            // 
            this.networkLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.networkLabel.ForeColor = System.Drawing.SystemColors.Highlight;
            this.networkLabel.Location = new System.Drawing.Point(3, 3);
            this.networkLabel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.networkLabel.Name = "networkLabel";
            this.networkLabel.Size = new System.Drawing.Size(320, 17);
            this.networkLabel.TabIndex = 61;
            this.networkLabel.Text = "Virtual Desktop to Receiver";
            this.networkLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.Highlight;
            this.label1.Location = new System.Drawing.Point(3, 196);
            this.label1.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(320, 17);
            this.label1.TabIndex = 61;
            this.label1.Text = "Receiver to Virtual Desktop";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.networkLabel);
            this.flowLayoutPanel1.Controls.Add(this.pictureBox1);
            this.flowLayoutPanel1.Controls.Add(this.divider1);
            this.flowLayoutPanel1.Controls.Add(this.outputGraph);
            this.flowLayoutPanel1.Controls.Add(this.label1);
            this.flowLayoutPanel1.Controls.Add(this.pictureBox2);
            this.flowLayoutPanel1.Controls.Add(this.divider2);
            this.flowLayoutPanel1.Controls.Add(this.inputGraph);
            this.flowLayoutPanel1.Controls.Add(this.label2);
            this.flowLayoutPanel1.Controls.Add(this.divider3);
            this.flowLayoutPanel1.Controls.Add(this.estimatedBandwidth);
            this.flowLayoutPanel1.Controls.Add(this.estimatedLatency);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(408, 456);
            this.flowLayoutPanel1.TabIndex = 62;
            // 
            // divider1
            // 
            this.divider1.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.divider1.Location = new System.Drawing.Point(3, 26);
            this.divider1.Name = "divider1";
            this.divider1.Size = new System.Drawing.Size(400, 1);
            this.divider1.TabIndex = 62;
            // 
            // outputGraph
            // 
            this.outputGraph.AutoScaleAutoGeneratedAxes = false;
            this.outputGraph.AutoScaleTitle = false;
            this.outputGraph.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.outputGraph.DateTimeToolTip = false;
            this.outputGraph.Legend = null;
            this.outputGraph.LegendZOrder = -1;
            this.outputGraph.Location = new System.Drawing.Point(3, 33);
            this.outputGraph.Margin = new System.Windows.Forms.Padding(3, 3, 3, 10);
            this.outputGraph.Name = "outputGraph";
            this.outputGraph.RightMenu = null;
            this.outputGraph.ShowCoordinates = false;
            this.outputGraph.Size = new System.Drawing.Size(400, 150);
            this.outputGraph.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            this.outputGraph.TabIndex = 63;
            this.outputGraph.Text = "plotSurface2D1";
            this.outputGraph.Title = "";
            this.outputGraph.TitleFont = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.outputGraph.XAxis1 = null;
            this.outputGraph.XAxis2 = null;
            this.outputGraph.YAxis1 = null;
            this.outputGraph.YAxis2 = null;
            // 
            // divider2
            // 
            this.divider2.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.divider2.Location = new System.Drawing.Point(3, 219);
            this.divider2.Name = "divider2";
            this.divider2.Size = new System.Drawing.Size(400, 1);
            this.divider2.TabIndex = 62;
            // 
            // inputGraph
            // 
            this.inputGraph.AutoScaleAutoGeneratedAxes = false;
            this.inputGraph.AutoScaleTitle = false;
            this.inputGraph.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.inputGraph.DateTimeToolTip = false;
            this.inputGraph.Legend = null;
            this.inputGraph.LegendZOrder = -1;
            this.inputGraph.Location = new System.Drawing.Point(3, 226);
            this.inputGraph.Margin = new System.Windows.Forms.Padding(3, 3, 3, 10);
            this.inputGraph.Name = "inputGraph";
            this.inputGraph.RightMenu = null;
            this.inputGraph.ShowCoordinates = false;
            this.inputGraph.Size = new System.Drawing.Size(400, 150);
            this.inputGraph.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            this.inputGraph.TabIndex = 63;
            this.inputGraph.Text = "plotSurface2D1";
            this.inputGraph.Title = "";
            this.inputGraph.TitleFont = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.inputGraph.XAxis1 = null;
            this.inputGraph.XAxis2 = null;
            this.inputGraph.YAxis1 = null;
            this.inputGraph.YAxis2 = null;
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.SystemColors.Highlight;
            this.label2.Location = new System.Drawing.Point(3, 389);
            this.label2.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(176, 17);
            this.label2.TabIndex = 61;
            this.label2.Text = "Network conditions";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // divider3
            // 
            this.divider3.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.divider3.Location = new System.Drawing.Point(3, 409);
            this.divider3.Name = "divider3";
            this.divider3.Size = new System.Drawing.Size(400, 1);
            this.divider3.TabIndex = 62;
            // 
            // estimatedBandwidth
            // 
            this.estimatedBandwidth.AutoSize = true;
            this.flowLayoutPanel1.SetFlowBreak(this.estimatedBandwidth, true);
            this.estimatedBandwidth.Location = new System.Drawing.Point(3, 416);
            this.estimatedBandwidth.Margin = new System.Windows.Forms.Padding(3);
            this.estimatedBandwidth.Name = "estimatedBandwidth";
            this.estimatedBandwidth.Size = new System.Drawing.Size(105, 13);
            this.estimatedBandwidth.TabIndex = 64;
            this.estimatedBandwidth.Text = "Estimated bandwidth";
            // 
            // estimatedLatency
            // 
            this.estimatedLatency.AutoSize = true;
            this.estimatedLatency.Location = new System.Drawing.Point(3, 435);
            this.estimatedLatency.Margin = new System.Windows.Forms.Padding(3);
            this.estimatedLatency.Name = "estimatedLatency";
            this.estimatedLatency.Size = new System.Drawing.Size(90, 13);
            this.estimatedLatency.TabIndex = 64;
            this.estimatedLatency.Text = "Estimated latency";
            // 
            // MonitoringPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "MonitoringPage";
            this.Size = new System.Drawing.Size(408, 456);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// One timestamp list, shared as X data by both plots.
        /// </summary>
        private List<DateTime> timeAxis;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label networkLabel;
        private System.Windows.Forms.Label label1;
        private FlowLayoutPanel flowLayoutPanel1;
        private Controls.Divider divider1;
        private NPlot.Windows.PlotSurface2D outputGraph;
        private Controls.Divider divider2;
        private NPlot.Windows.PlotSurface2D inputGraph;
        private System.Windows.Forms.Label label2;
        private Controls.Divider divider3;
        private System.Windows.Forms.Label estimatedBandwidth;
        private System.Windows.Forms.Label estimatedLatency;
        private LinePlot inputPlot;
        private LinePlot outputPlot;
        private System.ComponentModel.IContainer components = null;
    }
}
