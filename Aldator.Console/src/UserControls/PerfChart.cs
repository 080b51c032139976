using System;
using System.Collections.Generic;
using DevExpress.XtraCharts;
using System.Data;
using System.Windows.Forms;

namespace Aldator.Console.UserControls
{
  public class PerfChart : DevExpress.XtraEditors.XtraUserControl
  {
    public class DataSeriesConfig
    {
      public DataSeriesConfig(string name, System.Drawing.Color lineColor, bool initiallyVisible, Control sourceControl)
      {
        Name = name;
        LineColor = lineColor;
        InitiallyVisible = initiallyVisible;
        SourceControl = sourceControl;
      }

      public string Name { get; set; }
      public System.Drawing.Color LineColor { get; set; }
      public bool InitiallyVisible { get; set; }
      public Control SourceControl { get; set; }
    }

    /// <summary>
    /// Collection of DataSeriesConfig objects, indexed by each config's name.
    /// </summary>
    Dictionary<string, DataSeriesConfig> _dataSeriesDict = new Dictionary<string,DataSeriesConfig>(10);

    /// <summary>
    /// Data structure that supplies the data rendered by the chart control.
    /// </summary>
    DataTable _chartDataSource;

    /// <summary>
    /// Counter incremented for each time slice that we add to the end of the chart's history.
    /// </summary>
    long _nextTimeSlice;

    /// <summary>
    /// Number of points initially in the chart's history and which will be retained as new points
    /// are added.
    /// </summary>
    int _lengthOfRecordHistory = 100;

    private System.ComponentModel.IContainer components;
    private ChartControl chart;

    /// <summary>
    /// Gets or sets the number of points initially in the chart's history and which will be retained
    // as new points are added.
    /// </summary>
    public int LengthOfRecordHistory
    {
      get
      {
        return _lengthOfRecordHistory;
      }

      set
      {
        _lengthOfRecordHistory = value;
      }
    }

    public PerfChart()
    {
      InitializeComponent();
    }

    public void AddSeries(string name, System.Drawing.Color lineColor, bool initiallyVisible, Control sourceControl)
    {
      if (_chartDataSource != null)
        throw new InvalidOperationException("New series cannot be added after BindData() is called.");

      _dataSeriesDict.Add(name, new DataSeriesConfig(name, lineColor, initiallyVisible, sourceControl));
    }

    // This method must be called after all series configurations were added by calls to AddSeries().
    public void CompleteConfiguration()
    {
      _chartDataSource = new DataTable("ChartData");
      chart.DataSource = _chartDataSource;

      // Add a column for the time slice.
      _chartDataSource.Columns.Add("Time Slice", typeof(int));

      // Add a column data plus a Series for each perf counter.
      foreach (string colName in _dataSeriesDict.Keys)
      {
        _chartDataSource.Columns.Add(colName, typeof(long));

        Series series = new Series(colName, ViewType.SwiftPlot);
        series.ArgumentDataMember = "Time Slice";
        series.ValueDataMembers.AddRange(new string[] { colName });
        series.ArgumentScaleType = ScaleType.Numerical;
        series.ValueScaleType = ScaleType.Numerical;
        series.CheckedInLegend = _dataSeriesDict[colName].InitiallyVisible;
        chart.Series.Add(series);

        SwiftPlotSeriesView view =
          (SwiftPlotSeriesView)series.View;
        view.Color = _dataSeriesDict[colName].LineColor;
        view.AxisX.Label.Visible = false;
        view.AxisX.WholeRange.AutoSideMargins = false;
        view.AxisX.WholeRange.AlwaysShowZeroLevel = true;
        view.LineStyle.Thickness = 2;
      }

      InitializeChartData();
    }

    public void UpdateDisplay()
    {
      chart.RefreshData();
      SetChartRange();
    }

    // This method is called to initialize (or re-initialize) the chart to the starting length of
    // history and all zeroes.
    void InitializeChartData()
    {
      _chartDataSource.Clear();

      for (int i = 0; i < LengthOfRecordHistory; ++i)
      {
        DataRow row = _chartDataSource.NewRow();
        row["Time Slice"] = i;

        foreach (string counterName in _dataSeriesDict.Keys)
          row[counterName] = 0;

        _chartDataSource.Rows.Add(row);
      }

      _nextTimeSlice = LengthOfRecordHistory;
    }

    // This method updates the history with the current Text value of each of the source
    // controls. It retains the current history length by removing the oldest
    // time slice before adding the newest one.
    public void UpdateHistory()
    {
      // Delete the time slice with the lowest time.
      _chartDataSource.Rows.RemoveAt(0);

      // Render new chart data point.
      DataRow row = _chartDataSource.NewRow();
      row["Time Slice"] = _nextTimeSlice;

      foreach (string counterName in _dataSeriesDict.Keys)
      {
        double data = 0;
        Double.TryParse(_dataSeriesDict[counterName].SourceControl.Text, out data);
        row[counterName] = data;
      }

      _chartDataSource.Rows.Add(row);

      ++_nextTimeSlice;
    }

    // Empties the point of its plots and restarts the time index at 0.
    public void Clear()
    {
      InitializeChartData();
      UpdateDisplay();
    }

    // Update the scale of the Y axis to fit the data as appropriate.
    public void SetChartRange()
    {
      // See if any of the data is nonzero.
      bool isNonzeroData = false;

      foreach (DataRow row in _chartDataSource.Rows)
      {
        for (int i = 1; i <= _dataSeriesDict.Count; ++i)
        {
          if (((long)row[i] != 0) && 
              (chart.Series[_chartDataSource.Columns[i].ColumnName].Visible))
          {
            isNonzeroData = true;
            break;
          }
        }

        if (isNonzeroData)
          break;
      }

      // All series in the same chart must have the same scale for the range to work correctly.

      foreach (Series thisSeries in chart.Series)
      {
        SwiftPlotSeriesView thisView = (SwiftPlotSeriesView)thisSeries.View;

        if (isNonzeroData)
          thisView.AxisY.WholeRange.Auto = true;
        else
          thisView.AxisY.WholeRange.MaxValue = 100;
      }
    }

    public bool HasVisibleSeries
    {
      get
      {
        foreach (Series series in chart.Series)
          if (series.Visible)
            return true;

        return false;
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
        components.Dispose();

      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.chart = new ChartControl();
      ((System.ComponentModel.ISupportInitialize)(this.chart)).BeginInit();
      this.SuspendLayout();
      // 
      // chart
      // 
      this.chart.CrosshairOptions.GroupHeaderPattern = "Counters";
      this.chart.Dock = DockStyle.Fill;
      this.chart.Legend.MarkerMode = LegendMarkerMode.MarkerAndCheckBox;
      this.chart.Location = new System.Drawing.Point(0, 0);
      this.chart.Name = "chart";
      this.chart.SeriesSerializable = new Series[0];
      this.chart.Size = new System.Drawing.Size(618, 543);
      this.chart.TabIndex = 0;
      // 
      // PerfChart
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add(this.chart);
      this.Name = "PerfChart";
      this.Size = new System.Drawing.Size(618, 543);
      ((System.ComponentModel.ISupportInitialize)(this.chart)).EndInit();
      this.ResumeLayout(false);
    }
  }
}
