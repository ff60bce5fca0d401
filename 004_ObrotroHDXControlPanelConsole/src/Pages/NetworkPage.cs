/*
 * Shows two live line graphs of a virtual channel's bandwidth, server-to-receiver (output) and
 * receiver-to-server (input), drawn with NPlot. Init builds a shared time axis and then each
 * graph, hiding a section whose history is null. It shows a single warning label when both
 * histories are null, or enlarges the remaining graph when only one is. On each timer tick
 * OnTimerImpl merges new data points into the channel, rescales each Y axis to the current maximum
 * plus headroom and redraws the graphs. PageName combines the type with the given name so several
 * instances can be registered side by side.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections.Generic;
using NPlot;
using Obrotro.HDX.ControlPanel.Configuration.VC;
using Obrotro.HDX.ControlPanel.Configuration;
using Obrotro.HDX.ControlPanel.Console.Properties;

namespace Obrotro.HDX.ControlPanel.Console.Pages
{
    public class NetworkPage : Page
    {
        private NPlot.LinePlot inputPlot;
        private NPlot.LinePlot outputPlot;
        private System.Collections.Generic.List<DateTime> timeAxis;
        private VirtualChannel vc;
        private System.Windows.Forms.Label outputLabel;
        private System.Windows.Forms.PictureBox outputImage;
        private Obrotro.HDX.ControlPanel.Console.Controls.Divider outputDivider;
        private NPlot.Windows.PlotSurface2D outputGraph;
        private System.Windows.Forms.Label inputLabel;
        private System.Windows.Forms.PictureBox inputImage;
        private Obrotro.HDX.ControlPanel.Console.Controls.Divider inputDivider;
        private NPlot.Windows.PlotSurface2D inputGraph;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The same title is used for both the link text and the page title, and vc supplies all
        /// plotted data.
        /// </summary>
        public NetworkPage(string name, string title, string description, VirtualChannel vc)
        {
            InitializeComponent();

            pageName = name;
            pageLinkName = pageTitle = title;
            pageDescription = description;

            this.vc = vc;
        }

        public override void Init(IPage parent, Navigator navigator, ConfigManager configManager)
        {
            base.Init(parent, navigator, configManager);
            // InitData must run before the graphs are built, because both plots take timeAxis as
            // their abscissa data.
            InitData();
            InitInputGraph();
            InitOutputGraph();

            //if no perfmon data, instead of showing 2 sets of object with "no data", only show one label
            if ((vc.OutputBandwidthUsageHistory == null) && (vc.InputBandwidthUsageHistory == null))
            {
                // With no data for either direction both sections are hidden by the graph setup
                // above, so one red label is inserted at the top of the panel instead.
                Label label = new Label();
                label.Text = Properties.Resources.PERFMON_MISSING;
                label.AutoSize = true;
                label.ForeColor = Color.Red;
                flowLayoutPanel1.Controls.Add(label);
                flowLayoutPanel1.Controls.SetChildIndex(label, 0);
            }
            else
            {
                if (vc.OutputBandwidthUsageHistory == null)
                {
                    // Only one section is visible here, so its graph is enlarged to 300 pixels
                    // from the designer's 150 to fill the space.
                    inputGraph.Height = 300;
                }
                else
                {
                    if (vc.InputBandwidthUsageHistory == null)
                    {
                        outputGraph.Height = 300;
                    }
                }
            }
        }

		/// <summary>
        /// time axis starts from 2 minutes ago
        /// </summary>
        private void InitData()
        {
            // Builds NumberOfPerformanceDataPoints times one second apart, starting two minutes
            // before now; with 120 points, for example, the axis runs from now minus 120 s to now
            // minus 1 s. It is built once and never shifted, and the tick text is hidden, so only
            // the spacing of the points matters.
            timeAxis = new List<DateTime>();

            DateTime dt = System.DateTime.Now;
            dt = dt.AddMinutes(-2);
            for (int i = 0; i < VirtualChannel.NumberOfPerformanceDataPoints; ++i)
            {
                timeAxis.Add(dt);
                dt = dt.AddSeconds(1);
            }
        }

        private void InitInputGraph()
        {
            if (vc.InputBandwidthUsageHistory == null)
            {
                inputGraph.Visible = inputDivider.Visible = inputLabel.Visible = inputImage.Visible = false;
            }
            else
            {
                //Create grid
                NPlot.Grid grid = new NPlot.Grid();
                grid.VerticalGridType = NPlot.Grid.GridType.Fine;
                grid.HorizontalGridType = NPlot.Grid.GridType.Fine;
                grid.MajorGridPen = new Pen(Color.LightGray, 1);
                inputGraph.Add(grid);

                //Create 2d graph, with X having time as unit.
                inputPlot = new NPlot.LinePlot();
                inputPlot.Pen = new Pen(Color.Blue, 1);
                inputPlot.Label = Properties.Resources.TOTAL_BANDWIDTH_USAGE;
                inputPlot.AbscissaData = timeAxis;
                inputPlot.DataSource = vc.InputBandwidthUsageHistory;
                inputGraph.Add(inputPlot);

                inputGraph.YAxis1.LabelOffsetAbsolute = true;
                inputGraph.YAxis1.WorldMin = 0;
                // Until the first timer tick the Y axis runs from 0 up to the first value in the
                // history.
                inputGraph.YAxis1.WorldMax = vc.InputBandwidthUsageHistory.First();
                UpdateYAxisScale(inputGraph, Properties.Resources.BANDWIDTH_USAGE);

                inputGraph.YAxis1.LabelOffset = 30;

                inputGraph.XAxis1.HideTickText = true;
                inputGraph.Padding = 5;
            }

        }

        private void InitOutputGraph()
        {
            if (vc.OutputBandwidthUsageHistory == null)
            {
                outputGraph.Visible = outputDivider.Visible = outputLabel.Visible = outputImage.Visible = false;
            }
            else
            {
                //Create grid
                NPlot.Grid grid = new NPlot.Grid();
                grid.VerticalGridType = NPlot.Grid.GridType.Fine;
                grid.HorizontalGridType = NPlot.Grid.GridType.Fine;
                grid.MajorGridPen = new Pen(Color.LightGray, 1);
                outputGraph.Add(grid);

                //Create 2d graph, with X having time as unit.
                outputPlot = new NPlot.LinePlot();
                outputPlot.Pen = new Pen(Color.Blue, 1);
                outputPlot.Label = Properties.Resources.TOTAL_BANDWIDTH_USAGE;
                outputPlot.AbscissaData = timeAxis;
                outputPlot.DataSource = vc.OutputBandwidthUsageHistory;
                outputGraph.Add(outputPlot);

                outputGraph.YAxis1.LabelOffsetAbsolute = true;
                outputGraph.YAxis1.WorldMin = 0;
                outputGraph.YAxis1.WorldMax = vc.OutputBandwidthUsageHistory.First();
                UpdateYAxisScale(outputGraph, Properties.Resources.BANDWIDTH_USAGE);

                outputGraph.YAxis1.LabelOffset = 30;

                outputGraph.XAxis1.HideTickText = true;
                outputGraph.Padding = 5;
            }
		}

		/// <summary>
		/// Work is skipped while the page has no parent control. Each tick sets the top of the Y
		/// axis to 5% above the largest value in the history, e.g. a peak of 200 gives 210, so the
		/// line never touches the upper edge. Errors are traced rather than raised, so one bad tick
		/// doesn't stop later refreshes.
		/// </summary>
		protected override void OnTimerImpl()
		{
            if (this.Parent != null)
            {
			    vc.MergeNewDataPoints();

			    try
			    {
                    if (vc.InputBandwidthUsageHistory != null)
                    {
                        inputGraph.YAxis1.WorldMax = vc.InputBandwidthUsageHistory.Max() * 1.05;
                        UpdateYAxisScale(inputGraph, Properties.Resources.BANDWIDTH_USAGE);
                        inputGraph.Refresh();
                    }

                    if (vc.OutputBandwidthUsageHistory != null)
                    {
                        outputGraph.YAxis1.WorldMax = vc.OutputBandwidthUsageHistory.Max() * 1.05;
                        UpdateYAxisScale(outputGraph, Properties.Resources.BANDWIDTH_USAGE);
                        outputGraph.Refresh();
                    }
			    }
			    catch (Exception ex)
			    {
				    Trace.WriteLine("Fail to refresh the performance graphs. " + ex.Message);
			    }
            }
		}

		/// <summary>
		/// Returns the runtime type's full name, a colon and the given name, so NetworkPage
		/// instances built with different names get distinct keys. This matters because the
		/// navigator's AddPage uses Dictionary.Add, which rejects a duplicate key.
		/// </summary>
		public override string PageName
		{
			get
			{
				return string.Format("{0}:{1}", GetType().ToString(), pageName);
			}
		}
		#region Windows Form Designer Generated Code


		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out the output section (label, image, divider, graph) above the input section in
		/// one flow panel, each graph 400 by 150 pixels.
		/// </summary>
		private void InitializeComponent()
		{
            this.outputLabel = new System.Windows.Forms.Label();
            this.outputImage = new System.Windows.Forms.PictureBox();
            this.outputDivider = new Obrotro.HDX.ControlPanel.Console.Controls.Divider();
            this.outputGraph = new NPlot.Windows.PlotSurface2D();
            this.inputLabel = new System.Windows.Forms.Label();
            this.inputImage = new System.Windows.Forms.PictureBox();
            this.inputDivider = new Obrotro.HDX.ControlPanel.Console.Controls.Divider();
            this.inputGraph = new NPlot.Windows.PlotSurface2D();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.outputImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.inputImage)).BeginInit();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // outputLabel
            // 
            this.outputLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.outputLabel.ForeColor = System.Drawing.SystemColors.Highlight;
            this.outputLabel.Location = new System.Drawing.Point(3, 3);
            this.outputLabel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.outputLabel.Name = "outputLabel";
            this.outputLabel.Size = new System.Drawing.Size(320, 17);
            this.outputLabel.TabIndex = 61;
            this.outputLabel.Text = "XenApp Server to Receiver";
            this.outputLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // outputImage
            // 
            this.outputImage.Image = Obrotro.HDX.ControlPanel.Console.Properties.Resources.server_to_client;
            this.outputImage.Location = new System.Drawing.Point(329, 3);
            this.outputImage.Name = "outputImage";
            this.outputImage.Size = new System.Drawing.Size(73, 17);
            this.outputImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.outputImage.TabIndex = 56;
            this.outputImage.TabStop = false;
            // 
            // outputDivider
            // 
            this.outputDivider.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.outputDivider.Location = new System.Drawing.Point(3, 26);
            this.outputDivider.Name = "outputDivider";
            this.outputDivider.Size = new System.Drawing.Size(400, 1);
            this.outputDivider.TabIndex = 62;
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
            // inputLabel
            // 
            this.inputLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.inputLabel.ForeColor = System.Drawing.SystemColors.Highlight;
            this.inputLabel.Location = new System.Drawing.Point(3, 196);
            this.inputLabel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.inputLabel.Name = "inputLabel";
            this.inputLabel.Size = new System.Drawing.Size(320, 17);
            this.inputLabel.TabIndex = 61;
            this.inputLabel.Text = "Receiver to XenApp Server";
            this.inputLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // inputImage
            // 
            this.inputImage.Image = Obrotro.HDX.ControlPanel.Console.Properties.Resources.client_to_server;
            this.inputImage.Location = new System.Drawing.Point(329, 196);
            this.inputImage.Name = "inputImage";
            this.inputImage.Size = new System.Drawing.Size(73, 17);
            this.inputImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.inputImage.TabIndex = 56;
            this.inputImage.TabStop = false;
            // 
            // inputDivider
            // 
            this.inputDivider.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.inputDivider.Location = new System.Drawing.Point(3, 219);
            this.inputDivider.Name = "inputDivider";
            this.inputDivider.Size = new System.Drawing.Size(400, 1);
            this.inputDivider.TabIndex = 62;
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
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.outputLabel);
            this.flowLayoutPanel1.Controls.Add(this.outputImage);
            this.flowLayoutPanel1.Controls.Add(this.outputDivider);
            this.flowLayoutPanel1.Controls.Add(this.outputGraph);
            this.flowLayoutPanel1.Controls.Add(this.inputLabel);
            this.flowLayoutPanel1.Controls.Add(this.inputImage);
            this.flowLayoutPanel1.Controls.Add(this.inputDivider);
            this.flowLayoutPanel1.Controls.Add(this.inputGraph);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(407, 460);
            this.flowLayoutPanel1.TabIndex = 63;
            // 
            // NetworkPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "NetworkPage";
            this.Size = new System.Drawing.Size(407, 460);
            ((System.ComponentModel.ISupportInitialize)(this.outputImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.inputImage)).EndInit();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion


	}
}
