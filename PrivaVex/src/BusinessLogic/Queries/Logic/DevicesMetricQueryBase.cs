/*
 * Turns every returned metric sample into one DeviceResult, pairing the device name and the value
 * that subclasses extract. Samples are neither merged nor reordered, so two samples for one device
 * yield two entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrivaVex.Dto;

namespace PrivaVex.BusinessLogic.Queries.Logic
{
    internal abstract class DevicesMetricQueryBase : MetricsQueryBase
    {
        protected DevicesMetricQueryBase(ConnectionProperties connectionProperties) : base(connectionProperties)
        {
        }

        protected abstract string GetDeviceName(Metric metric);
        protected abstract double GetValue(Metric metric);


        protected override Array GetData(List<Metric> metrics)
        {
            return metrics.Select(m => new DeviceResult{ Name = GetDeviceName(m), ParamValue = GetValue(m)}).Cast<object>().ToArray();
        }
    }
}
