/*
 * Tracks the trend of one named property's values and reports moments where that trend changes.
 * Each call to DetectTrendChange averages the property's data points from the model and adds the
 * average to a capped list. It fits a least-squares line over recent averages to get a slope, and
 * keeps each slope in a second capped list. When the slope crosses a threshold, or drops back
 * under it, earlier slopes are searched for the change's date, which is reported to the model
 * unless it repeats or crowds an earlier report. The lists, call counter, trend flags and reported
 * dates persist between calls, so results depend on every earlier call.
 */
using Aldator.Modules.DigitalTwin.RulesEngine.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Serialization;

namespace Aldator.Modules.DigitalTwin.RulesEngine.Common;

[Serializable]
public class AnomalyDetectionDataPoint
{
    /// <summary>
    /// Zero-offset origin for StatTimeStamp; only differences from it are used.
    /// </summary>
    private static DateTimeOffset _reference = new DateTimeOffset(2019, 12, 31, 01, 01, 01, TimeSpan.FromMinutes(0));


    /// <summary>
    /// A default point carries DateTime.MinValue as a UTC time, which DetectTrendChange leaves out
    /// when counting averages.
    /// </summary>
    public AnomalyDetectionDataPoint()
    {
        TimeStamp = DateTimeOffset.MinValue.UtcDateTime;
        AdjustedTimeStamp = 0;
        Data = 0;

    }

    public AnomalyDetectionDataPoint(DateTime date, float data)
    {
        TimeStamp = date;
        Data = data;
        AdjustedTimeStamp = 0;

    }

    public DateTime TimeStamp { get; set; }

    public float Data { get; set; }


    /// <summary>
    /// The DateTimeOffset constructor gives UTC timestamps a zero offset and local or unspecified
    /// ones the machine's offset, so the timestamp's kind changes the result.
    /// </summary>
    public double StatTimeStamp
    {
        get
        {
            DateTimeOffset newDate = new(TimeStamp);

            return Convert.ToDouble(newDate.ToUnixTimeMilliseconds() - _reference.ToUnixTimeMilliseconds());
        }
    }

    /// <summary>
    /// Time stamp normalized (new TS - first TS) 
    /// </summary>
    public double AdjustedTimeStamp { get; set; }
}

public class SpikePrediction
{
    public double[] Prediction { get; set; }
}

public class ChangePointPrediction
{
    public double[] Prediction { get; set; }
}

#pragma warning disable CS8618

public class AnomalyDetector
{
    private Dictionary<double, AnomalyDetectionDataPoint> _changePoints = new();
    /// <summary>
    /// Last reported change-point date, or MinValue before any report; every value it takes is also
    /// in _existingChangePoints.
    /// </summary>
    private DateTimeOffset _lastChangePointIndex = DateTimeOffset.MinValue;
    /// <summary>
    /// Every reported change-point date, never cleared; used to drop repeats and throttle new
    /// reports.
    /// </summary>
    private HashSet<DateTimeOffset> _existingChangePoints = new();
    private ManagedList<AnomalyDetectionDataPoint> _slopes;
    private ManagedList<AnomalyDetectionDataPoint> _movingAverages;
    /// <summary>
    /// Counts every call, including ones that return early, and gates reporting until warm-up ends.
    /// </summary>
    private int _iteration;
    private bool _testmode = false;
    private StringBuilder _fileLog = new();
    /// <summary>
    /// +1 rising, -1 falling, 0 under threshold; _previousTrend holds the value from the last call
    /// that reached the trend checks.
    /// </summary>
    private int _currentTrend;
    private int _previousTrend;

    public int DataPointsCount { get; set; }
    public double TrendSensitivity { get; set; }
    public int TrendTimeFrameInSeconds { get; set; }
    public string PropertyName { get; set; } = string.Empty;
    public int TrendThrottlingInSeconds { get; set; }
    /// <summary>
    /// Each switch to true appends the CSV header again, so toggling repeats it in the log.
    /// </summary>
    public bool TestMode
    {
        get
        {
            return _testmode;
        }
        set
        {
            _testmode = value;
            if (value)
            {
                _fileLog.AppendLine("ComputedSlope,maxSlope,average,adjustedTimeStamp,SlopeOverThreshold,FoundNewChangePoint");
            }
        }
    }

    /// <summary>
    /// The arguments only build the file name, for example "Slopes-caseA-5-60-100.csv", written in
    /// the current working directory.
    /// </summary>
    public void CreateTestLog(string testCase, double maxValueChangeInPercentage, int timeFrameInSeconds, int delayBetweenMessagesInMilliseconds)
    {
        File.WriteAllText($"Slopes-{testCase}-{maxValueChangeInPercentage}-{timeFrameInSeconds}-{delayBetweenMessagesInMilliseconds}.csv",
                                _fileLog.ToString());
    }



    /// <summary>
    /// Both lists are capped here, so changing DataPointsCount later alters the averaging and
    /// warm-up counts but not the list sizes.
    /// </summary>
    public AnomalyDetector()
    {
        DataPointsCount = 10;

        _slopes = new ManagedList<AnomalyDetectionDataPoint>(DataPointsCount);
        _movingAverages = new ManagedList<AnomalyDetectionDataPoint>(DataPointsCount);
    }

    public AnomalyDetector(string propertyName, int dataPointsCount, bool spikeDetection, bool changePointDetection, double trendSensitivity,
            int trendTimeFrameInSeconds)
    {
        PropertyName = propertyName;
        DataPointsCount = dataPointsCount;
        TrendSensitivity = trendSensitivity;
        TrendTimeFrameInSeconds = trendTimeFrameInSeconds;
        _slopes = new ManagedList<AnomalyDetectionDataPoint>(DataPointsCount);
        _movingAverages = new ManagedList<AnomalyDetectionDataPoint>(DataPointsCount);

    }

    /// <summary>
    /// Until the property has DataPointsCount points, each call only pads both lists with zero
    /// entries stamped with the latest time, which keeps them aligned call by call.
    /// </summary>
    public void DetectTrendChange(Object ruleBasedTwinModelAsObject)
    {
        _iteration++;
        if (ruleBasedTwinModelAsObject is RuleBasedDigitalTwinModel ruleBasedTwinModel)
        {

            ManagedList<AnomalyDetectionDataPoint> data = ruleBasedTwinModel.AnomalyDetectionDataPoints[PropertyName];

            if (data.Items.Count <= 0) return;

            AnomalyDetectionDataPoint latestDataPoint = data.Items[data.Items.Count - 1];

            if (data.Items.Count >= DataPointsCount)
            {

                // Averages every point in the model's list, not just the last DataPointsCount.
                float average = data.Items.Select(d => d.Data).Average();

                //Fixed slope to speed ratio, uses the average value to compute the fixed threshold
                var fixedSlopeSpeedRatio = Math.Abs(average) * TrendSensitivity;
                // The threshold is a slope per millisecond, a change of |average| ×
                // TrendSensitivity over the time frame: average 50, sensitivity 0.1 and 60 s give
                // 5 / 60000 ≈ 0.0000833.
                double maxSlope = TrendTimeFrameInSeconds * 1000;

                double slopeOverThreshold = fixedSlopeSpeedRatio / maxSlope;

                AnomalyDetectionDataPoint averagePoint = new AnomalyDetectionDataPoint(latestDataPoint.TimeStamp, average);
                // The first average sits at x = 0, and each later one adds the milliseconds since
                // the previous one: previous at 4000 and 1.5 s later gives 5500.
                AnomalyDetectionDataPoint latestMovingAverage = _movingAverages.Items.Count > 0 ? _movingAverages.Items[_movingAverages.Items.Count - 1] : null;

                if (latestMovingAverage == null)
                {
                    averagePoint.AdjustedTimeStamp = 0;
                }
                else
                {
                    averagePoint.AdjustedTimeStamp = latestMovingAverage.AdjustedTimeStamp + averagePoint.TimeStamp.Subtract(latestMovingAverage.TimeStamp).TotalMilliseconds;
                }

                double removedTimeRampInMilliseconds = 0;
                // When the list is full, AddItem drops the oldest average, and its x value is
                // subtracted from the rest so x values stay bounded: cap 3 with 1000, 2000, 3000,
                // adding 4000, leaves 1000, 2000, 3000.
                if (_movingAverages.Items.Count == _movingAverages.MaxSize)
                {
                    removedTimeRampInMilliseconds = _movingAverages.Items[0].AdjustedTimeStamp;
                }
                _movingAverages.AddItem(averagePoint);

                foreach (var dataPoint in _movingAverages.Items)
                {
                    dataPoint.AdjustedTimeStamp -= removedTimeRampInMilliseconds;
                }

                // Up to 40 averages per fit, e.g. 9 when DataPointsCount is 10.
                int slopePoints = Math.Min(40, DataPointsCount - 1);

                if (_movingAverages.Items.Where(a => (DateTimeOffset)a.TimeStamp != DateTimeOffset.MinValue).Count() > slopePoints)
                {

                    // The range takes slopePoints items ending just before the newest average:
                    // with 10 averages and slopePoints 9 it covers indexes 0 to 8.
                    var slope = GetSlope(_movingAverages.Items.GetRange(_movingAverages.Items.Count - 1 - slopePoints, slopePoints));

                    AnomalyDetectionDataPoint computedSlope = new AnomalyDetectionDataPoint(latestDataPoint.TimeStamp, Convert.ToSingle(slope));

                    _slopes.AddItem(computedSlope);

                    // Only the first five columns are written here; the sixth is appended at the
                    // end of this block so each row matches the header.
                    if (TestMode) _fileLog.Append($"{slope},{slopeOverThreshold},{average},{(int)averagePoint.AdjustedTimeStamp},{Math.Abs(slope) > slopeOverThreshold}");

                    bool foundNewChangePoint = false;

                    // No report before DataPointsCount + slopePoints calls, e.g. 19 when
                    // DataPointsCount is 10.
                    if (_iteration >= DataPointsCount + slopePoints)
                    {

                        if (Math.Abs(slope) > slopeOverThreshold)
                        {
                            DateTimeOffset dateOfChangePoint = DateTimeOffset.MinValue;
                            // Walks back to the newest adjacent pair of slopes whose signs differ
                            // or where either is under threshold; the older slope's time dates the
                            // start of the current steep run. If no pair qualifies the date stays
                            // MinValue and nothing is reported.
                            for (int i = _slopes.Items.Count - 2; i >= 0; i--)
                            {

                                if (_slopes.Items[i + 1].Data * _slopes.Items[i].Data < 0 || Math.Abs(_slopes.Items[i + 1].Data) < slopeOverThreshold ||
                                    Math.Abs(_slopes.Items[i].Data) < slopeOverThreshold)
                                {
                                    DateTime dateOfNewChangePoint = DateTime.SpecifyKind(_slopes.Items[i].TimeStamp, DateTimeKind.Utc);
                                    // Truncating to whole seconds at zero offset lets repeat
                                    // detections of the same second match in the set.
                                    dateOfChangePoint = new DateTimeOffset(dateOfNewChangePoint.Year, dateOfNewChangePoint.Month, dateOfNewChangePoint.Day, dateOfNewChangePoint.Hour
                                                            , dateOfNewChangePoint.Minute, dateOfNewChangePoint.Second, TimeSpan.FromMinutes(0));
                                    break;
                                }
                            }

                            string goingUpOrDown = slope > 0 ? "Up" : "Down";

                            _previousTrend = _currentTrend;
                            _currentTrend = slope > 0 ? 1 : -1;

                            // Contains catches an exact repeat even when throttling is 0, and Any
                            // rejects a recorded date less than TrendThrottlingInSeconds earlier,
                            // or any later one since its difference is negative.
                            if (dateOfChangePoint != DateTimeOffset.MinValue && !_existingChangePoints.Contains(dateOfChangePoint) &&
                                    !_existingChangePoints.Any(p => dateOfChangePoint.Subtract(p).TotalSeconds < TrendThrottlingInSeconds)
                            )
                            {
                                _existingChangePoints.Add(dateOfChangePoint);
                                _lastChangePointIndex = dateOfChangePoint;

                                ruleBasedTwinModel.ReportAnomaly(new AnomalyDetails
                                {
                                    PropertyName = PropertyName,
                                    Type = AnomalyType.ChangePoint,
                                    Timestamp = dateOfChangePoint,
                                    Value = 0,
                                    Details = $"Detected trend change: {dateOfChangePoint.ToString("G")}. The values appear to be going {goingUpOrDown}."
                                });

                                foundNewChangePoint = true;
                            }
                        }
                        else
                        {
                            DateTimeOffset foundChangePointIndex = DateTimeOffset.MinValue;

                            // when we reach a threshold : keep the top of the triangle or bottom 
                            _previousTrend = _currentTrend;
                            _currentTrend = 0;

                            double extremePoint = slope;

                            for (int i = data.Items.Count - 2; i >= 0; i--)
                            {
                                // After a flat trend the last reported date is reused, but that
                                // date is already in _existingChangePoints, so the check below
                                // drops it and this path reports nothing.
                                if (_previousTrend - _currentTrend == 0)
                                {
                                    if (_lastChangePointIndex > (DateTimeOffset)_slopes.Items[0].TimeStamp)
                                    {

                                        foundChangePointIndex = _lastChangePointIndex;
                                    }
                                }
                                else if (_previousTrend - _currentTrend > 0)
                                {
                                    // After a rise, the steepest earlier slope above the current
                                    // one marks the peak; after a fall, the branch below keeps the
                                    // lowest.
                                    if (_slopes.Items[i].Data > extremePoint)
                                    {
                                        extremePoint = _slopes.Items[i].Data;
                                        foundChangePointIndex = (DateTimeOffset)_slopes.Items[i].TimeStamp;
                                    }
                                }
                                else if (_slopes.Items[i].Data < extremePoint)
                                {
                                    extremePoint = _slopes.Items[i].Data;
                                    foundChangePointIndex = (DateTimeOffset)_slopes.Items[i].TimeStamp;
                                }
                            }

                            DateTimeOffset dateOfChangePoint = foundChangePointIndex;
                            // MinValue survives this truncation unchanged, so the check below
                            // still detects that no date was found.
                            dateOfChangePoint = new DateTimeOffset(dateOfChangePoint.Year, dateOfChangePoint.Month, dateOfChangePoint.Day, dateOfChangePoint.Hour
                                                    , dateOfChangePoint.Minute, dateOfChangePoint.Second, TimeSpan.FromMinutes(0));

                            string goingUpOrDown = slope > 0 ? "Up" : "Down";

                            if (dateOfChangePoint != DateTimeOffset.MinValue && !_existingChangePoints.Contains(dateOfChangePoint) &&
                                       !_existingChangePoints.Any(p => dateOfChangePoint.Subtract(p).TotalSeconds < TrendThrottlingInSeconds)
                            )
                            {
                                _existingChangePoints.Add(dateOfChangePoint);
                                _lastChangePointIndex = dateOfChangePoint;

                                ruleBasedTwinModel.ReportAnomaly(new AnomalyDetails
                                {
                                    PropertyName = PropertyName,
                                    Type = AnomalyType.ChangePoint,
                                    Timestamp = dateOfChangePoint,
                                    Value = 0,
                                    Details = $"Detected trend change: {dateOfChangePoint.ToString("G")}. The values appear to be going {goingUpOrDown}."
                                });

                                foundNewChangePoint = true;
                            }
                        }
                    }

                    if (TestMode) _fileLog.AppendLine($",{foundNewChangePoint}");

                }
                else
                {
                    // Too few averages to fit, so a zero slope keeps _slopes in step with the
                    // calls.
                    _slopes.AddItem(new AnomalyDetectionDataPoint(latestDataPoint.TimeStamp, 0));
                }
            }
            else
            {
                _movingAverages.AddItem(new AnomalyDetectionDataPoint(latestDataPoint.TimeStamp, 0));
                _slopes.AddItem(new AnomalyDetectionDataPoint(latestDataPoint.TimeStamp, 0));
            }

        }

    }

    /// <summary>
    /// Only the slope is used; the intercept and the value returned by the fit are discarded.
    /// </summary>
    private static double GetSlope(List<AnomalyDetectionDataPoint> datapoints)
    {

        double m;
        double b;
        FindLinearLeastSquaresFitWithDates(datapoints, out m, out b);
        return m;
    }

    /// <summary>
    /// Least squares with x = AdjustedTimeStamp in ms and y = Data: (0,10), (1000,12), (2000,14)
    /// give m = 0.002 per ms and b = 10.
    /// </summary>
    private static object FindLinearLeastSquaresFitWithDates(List<AnomalyDetectionDataPoint> points, out double m, out double b)
    {
        double n = points.Count;
        double sumX = 0;
        double sumY = 0;
        double sumXy = 0;
        double sumXx = 0;

        sumXy = points.Select(p => p.Data * p.AdjustedTimeStamp).Sum();
        sumX = points.Select(p => p.AdjustedTimeStamp).Sum();
        sumY = points.Select(p => p.Data).Sum();
        sumXx = points.Select(p => p.AdjustedTimeStamp * p.AdjustedTimeStamp).Sum();

        double denom1 = n * sumXx;
        double denom2 = (sumX * sumX);

        // Equal when all x values match, as with a single point, where the denominators are zero,
        // so a flat line at 0 is returned.
        if (denom1 == denom2)
        {
            m = 0;
            b = 0;
        }
        else
        {
            m = (n * sumXy - sumX * sumY) / (n * sumXx - sumX * sumX);
            b = (sumXy * sumX - sumY * sumXx) / (sumX * sumX - n * sumXx);
        }

        // The residuals use StatTimeStamp as x, not the AdjustedTimeStamp axis of the fit.
        return Math.Sqrt(ErrorSquaredWithDate(points, m, b));
    }

    private static double ErrorSquaredWithDate(List<AnomalyDetectionDataPoint> points, double m, double b)
    {
        double errorSquared = 0;

        foreach (AnomalyDetectionDataPoint p in points)
        {
            double err = p.Data - (m * p.StatTimeStamp + b);

            errorSquared += err * err;
        }

        return errorSquared;
    }
}

/// <summary>
/// A list that drops its oldest items to stay at MaxSize: cap 3 holding a, b, c, adding d, gives b,
/// c, d.
/// </summary>
public class ManagedList<T>
{
    private List<T> _list = new List<T>();

    public ManagedList()
    {
        MaxSize = 50;
    }

    public ManagedList(int maxSize)
    {
        MaxSize = maxSize;
    }

    public void AddItem(T item)
    {
        if (_list.Count >= MaxSize)
        {
            // A loop rather than one removal, so a MaxSize lowered after filling trims several
            // items at once.
            while (_list.Count >= MaxSize)
            {
                _list.RemoveAt(0);
            }
        }
        _list.Add(item);
    }

    // JSON fills the list in place, since it has no setter.
    [JsonObjectCreationHandling(JsonObjectCreationHandling.Populate)]
    public List<T> Items
    {
        // Returns the live list, so additions made through it skip the cap until the next AddItem.
        get
        {
            return _list;
        }
    }

    public int MaxSize { get; set; }
}
