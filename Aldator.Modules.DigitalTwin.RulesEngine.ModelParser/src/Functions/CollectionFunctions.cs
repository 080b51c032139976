/*
 * Provides rule-engine functions that append timestamped events to a digital twin's event lists,
 * aggregate numeric event properties over a time window, and format whole-number durations as ISO
 * 8601 strings. Each event function receives a params array whose first element is a
 * ContextDescriptor holding the twin instance and the processing clock, followed by the function's
 * own script arguments. ADD_EVENT builds the event through GetNewEvent, then sorts, caps and
 * expires the list, so the lists read later by the aggregate functions stay ordered by timestamp.
 * The LAST_ and RANGE_ functions only work out a start and end time and pass the same parameter
 * array to Aggregate, which checks the list, property and type before computing a minimum,
 * maximum, average or count. The duration functions take no context and convert a single number.
 */
using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Aldator.Modules.DigitalTwin.RulesEngine.ModelParser.Functions
{
    /// <summary>
    /// A collection of functions to process events.
    /// </summary>
    public class CollectionFunctions
    {
        /// <summary>
        /// Counts the leading context argument that each event function receives ahead of its
        /// script arguments. The length checks add it to the script count, so ADD_EVENT with 2
        /// script arguments expects an array of 3 elements.
        /// </summary>
        private const int _numberOfDTVariables = 1;

        /// <summary>
        /// Add a new event to an event list in the digital twin.
        /// </summary>
        [Name("ADD_EVENT")]
        [ReturnType(ResolutionType.Boolean)]
        [Description("Add a new event to a given event list. The system will automatically populate the event with all properties defined for the collection associated with the event list.")]
        [Parameter("eventListName", ResolutionType.String, "The name of the list to add an event to.")]
        [Parameter("timestamp", ResolutionType.DateTimeString, "The time stamp of the event.")]
        [Category(FunctionCategory.Events)]
        [RequiresInstanceDetails]
        [Example("ADD_EVENT(\"MyEventList\", GET_CURRENT_TIME())", "Add a new event to MyEventList, using the current time as timestamp.")]
        [Example("ADD_EVENT(\"MyEventList\", \"2021-04-22T00:21:17Z\")", "Add a new event to MyEventList, using the specified time as timestamp.")]
        [Remarks("If the provided event list name does not exist or if the definition of the list is invalid, no event will be added.")]
        public static object AddToCollection(params object[] parameters)
        {
            var numberOfParameters = 2;

            // The array must hold exactly the context plus eventListName and timestamp. The error
            // text reports only the script-visible count of 2, not the 3 elements that are
            // checked.
            if (parameters.Length != numberOfParameters + _numberOfDTVariables)
            {
                throw new ArgumentException("The function takes " + numberOfParameters + " parameters");
            }

            // The context comes by position at index 0. The as cast turns any other object into
            // null, so a wrong first argument gets this explicit exception instead of an invalid
            // cast exception.
            ContextDescriptor context = parameters[0] as ContextDescriptor;
            if (context == null)
            {
                throw new Exception("Invalid parameters provided to function. Expected a context descriptor.");
            }

            // Wraps the instance's property dictionary so it can be passed to GetNewEvent as the
            // instance scope for resolving tracked properties.
            var instanceProperties = new ModelPropertyCollection() { Properties = context.DigitalTwinInstance.InstanceProperties };
            var incomingProperties = context.IncomingProperties;

            // All three lookups use the same event list name. The list definition gives the
            // retention policy and the data collection name, eventLists holds the stored events,
            // and the data collection definitions list the properties that each event captures.
            Dictionary<string, EventListDefinition> eventListDefinitions = context.DigitalTwinInstance.EventListDefinitions;
            Dictionary<string, List<RulesEngineEvent>> eventLists = context.DigitalTwinInstance.EventLists;
            Dictionary<string, DataCollectionDefinition> dataCollectionDefinitions = context.DigitalTwinInstance.DataCollectionDefinitions;

            // Arguments are read through ToString, so the timestamp can be a string or any object
            // whose text form DateTimeOffset can parse.
            string collectionName = parameters[1].ToString();
            string timeStampStr = parameters[2].ToString();
            // An unknown list name returns false without throwing, as the remark attribute states,
            // and no empty list is created for it.
            var collectionDefinition = eventListDefinitions.ContainsKey(collectionName) ? eventListDefinitions[collectionName] : null;
            if (collectionDefinition == null)
            {
                return false;
            }

            // A defined list that has never held an event gets an empty list here, so the indexer
            // calls below cannot miss. This runs before the timestamp is parsed, so a timestamp
            // that cannot be parsed can still leave an empty list behind.
            if (!eventLists.ContainsKey(collectionName))
            {
                eventLists.Add(collectionName, new List<RulesEngineEvent>());
            }

            // A timestamp that cannot be parsed makes the function return false. Text without an
            // offset, such as a plain date, is read with the local time zone offset before
            // GetNewEvent converts it to UTC.
            if (DateTimeOffset.TryParse(timeStampStr, out DateTimeOffset timestampDate))
            {
                try
                {
                    // Any exception while the event is built, such as a missing data collection
                    // definition, is reported as false. In that case nothing is added to the list.
                    eventLists[collectionName].Add(GetNewEvent(collectionName, timestampDate, instanceProperties, new ModelPropertyCollection(), incomingProperties, eventListDefinitions, eventLists, dataCollectionDefinitions));
                }
                catch (Exception)
                {
                    return false;
                }

                // A new event may be older than events already stored, so the list is sorted again
                // after each insert and the sorted copy replaces the stored list. OrderBy is
                // stable, so events with equal timestamps keep their insertion order. The trimming
                // below relies on the oldest event being at index 0.
                eventLists[collectionName] = eventLists[collectionName].OrderBy(e => e.EventTimeStamp).ToList();
                // Because the list is now in ascending order, removing index 0 drops the oldest
                // events until the count limit holds. With MaxCount 3 and 5 events, the two
                // earliest are removed. A MaxCount of zero or less empties the list, including the
                // event just added.
                while (eventLists[collectionName].Count > collectionDefinition.RetentionPolicy.MaxCount)
                {
                    eventLists[collectionName].RemoveAt(0);
                }

                // The loop runs from the end so that RemoveAt does not shift the indices still to
                // be visited. Each event's age is measured against the processing context's clock.
                for (int i = eventLists[collectionName].Count - 1; i >= 0; i--)
                {
                    var diff = context.ProcessingContext.GetCurrentTime().Subtract(eventLists[collectionName][i].EventTimeStamp);
                    // An event expires only when it is strictly older than ExpirationInDays. With
                    // 7 days, an event 7 days and 1 second old is removed, while one exactly 7
                    // days old is kept. An event stamped after the current time has a negative age
                    // and is never removed here.
                    if (diff > TimeSpan.FromDays(collectionDefinition.RetentionPolicy.ExpirationInDays))
                    {
                        // This event is now expired.
                        eventLists[collectionName].RemoveAt(i);
                    }
                }

                // True means the event was built and stored, even if the count or age limits then
                // removed it.
                return true;
            }

            return false;
        }

        #region Duration

        /// <summary>
        /// Convert a duration expressed in milliseconds into the ISO string format.
        /// </summary>
        [Name("GET_DURATION_FROM_MILLISEC")]
        [ReturnType(ResolutionType.String)]
        [Parameter("duration", ResolutionType.Number, "A number of milliseconds representing the desired duration.")]
        [Category(FunctionCategory.Events)]
        [Example("GET_DURATION_FROM_MILLISEC(500)", "\"PT0.5S\"")]
        [Example("GET_DURATION_FROM_MILLISEC(1500)", "\"PT1.5S\"")]
        [Example("GET_DURATION_FROM_MILLISEC(60500)", "\"PT1M0.5S\"")]
        [Description("Get an ISO 8601 string representation of the duration provided in milliseconds.")]
        [Remarks("This function can be useful when calling aggregating functions such as AVERAGE, MAX, MIN as it converts a simple duration into the ISO 8601 format.")]
        public static object GetISO8601DurationFromMilliseconds(params object[] parameters)
        {
            if (parameters.Length != 1)
            {
                throw new Exception("This function takes 1 parameter.");
            }

            // The argument is converted through its text, so both 1500 and "1500" work, but
            // fractional text such as "1.5" makes Convert.ToInt32 throw a FormatException.
            // XmlConvert.ToString writes the TimeSpan as an ISO 8601 duration, so 60500 ms becomes
            // 1 minute and 0.5 seconds, giving PT1M0.5S.
            int milliseconds = Convert.ToInt32(parameters[0].ToString());
            return XmlConvert.ToString(TimeSpan.FromMilliseconds(milliseconds));
        }

        /// <summary>
        /// Convert a duration expressed in seconds into the ISO string format.
        /// </summary>
        [Name("GET_DURATION_FROM_SEC")]
        [ReturnType(ResolutionType.String)]
        [Parameter("duration", ResolutionType.Number, "A number of seconds representing the desired duration.")]
        [Category(FunctionCategory.Events)]
        [Example("GET_DURATION_FROM_SEC(5)", "\"PT5S\"")]
        [Example("GET_DURATION_FROM_SEC(62)", "\"PT1M2S\"")]
        [Example("GET_DURATION_FROM_SEC(3610)", "\"PT1H10S\"")]
        [Description("Get an ISO 8601 string representation of the duration provided in seconds.")]
        [Remarks("This function can be useful when calling aggregating functions such as AVERAGE, MAX, MIN as it converts a simple duration into the ISO 8601 format.")]
        public static object GetISO8601DurationFromSeconds(params object[] parameters)
        {
            if (parameters.Length != 1)
            {
                throw new Exception("This function takes 1 parameter.");
            }

            // Uses the same text-based integer conversion, so only whole seconds are accepted.
            // 3610 seconds is 1 hour and 10 seconds, which gives PT1H10S.
            int seconds = Convert.ToInt32(parameters[0].ToString());
            return XmlConvert.ToString(TimeSpan.FromSeconds(seconds));
        }

        /// <summary>
        /// Convert a duration expressed in minutes into the ISO string format.
        /// </summary>
        [Name("GET_DURATION_FROM_MIN")]
        [ReturnType(ResolutionType.String)]
        [Parameter("duration", ResolutionType.Number, "A number of minutes representing the desired duration.")]
        [Category(FunctionCategory.Events)]
        [Example("GET_DURATION_FROM_MIN(36)", "\"PT36M\"")]
        [Example("GET_DURATION_FROM_MIN(68)", "\"PT1H8M\"")]
        [Example("GET_DURATION_FROM_MIN(3752)", "\"P2DT14H32M\"")]
        [Description("Get an ISO 8601 string representation of the duration provided in minutes.")]
        [Remarks("This function can be useful when calling aggregating functions such as AVERAGE, MAX, MIN as it converts a simple duration into the ISO 8601 format.")]
        public static object GetISO8601DurationFromMinutes(params object[] parameters)
        {
            if (parameters.Length != 1)
            {
                throw new Exception("This function takes 1 parameter.");
            }

            // 3752 minutes is 2 days, 14 hours and 32 minutes, which gives P2DT14H32M. A TimeSpan
            // has no months or years, so large values only grow the day part.
            int minutes = Convert.ToInt32(parameters[0].ToString());
            return XmlConvert.ToString(TimeSpan.FromMinutes(minutes));
        }

        /// <summary>
        /// Convert a duration expressed in hours into the ISO string format.
        /// </summary>
        [Name("GET_DURATION_FROM_HR")]
        [ReturnType(ResolutionType.String)]
        [Parameter("duration", ResolutionType.Number, "A number of hours representing the desired duration.")]
        [Category(FunctionCategory.Events)]
        [Example("GET_DURATION_FROM_HR(36)", "\"P1DT12H\"")]
        [Example("GET_DURATION_FROM_HR(16)", "\"PT16H\"")]
        [Example("GET_DURATION_FROM_HR(169)", "\"P7DT1H\"")]
        [Description("Get an ISO 8601 string representation of the duration provided in hours.")]
        [Remarks("This function can be useful when calling aggregating functions such as AVERAGE, MAX, MIN as it converts a simple duration into the ISO 8601 format.")]
        public static object GetISO8601DurationFromHours(params object[] parameters)
        {
            if (parameters.Length != 1)
            {
                throw new Exception("This function takes 1 parameter.");
            }

            // 169 hours is 7 days and 1 hour, which gives P7DT1H. An hour count beyond the range
            // of TimeSpan makes TimeSpan.FromHours throw an OverflowException.
            int hours = Convert.ToInt32(parameters[0].ToString());
            return XmlConvert.ToString(TimeSpan.FromHours(hours));
        }

        #endregion

        #region Aggregate Functions

        /// <summary>
        /// Compute the average for a given property in events of a collection.
        /// </summary>
        [Name("LAST_AVERAGE")]
        [ReturnType(ResolutionType.Number)]
        [Description("Compute the average for a given property within a time window between now and a date in the past determined by the provided duration.")]
        [Parameter("eventListName", ResolutionType.String, "The name of the event list containing the events to use.")]
        [Parameter("propertyName", ResolutionType.String, "The name of the property to get an average for. It needs to be a number property.")]
        [Parameter("duration", ResolutionType.String, "A string representing a duration (expressed in the ISO 8601 format) to determine when to stop the average.")]
        [Category(FunctionCategory.Events)]
        [RequiresInstanceDetails]
        [Example("LAST_AVERAGE(\"MyColl\", \"Temp\", \"P7D\")", "Average of Temp for events in MyColl fired in the past 7 days.")]
        [Example("LAST_AVERAGE(\"MyColl\", \"Temp\", \"GETDURATIONFROMSEC(60)\")", "Average of Temp for events in MyColl fired in the past 60 seconds.")]
        [Example("LAST_AVERAGE(\"MyColl\", \"Temp\", \"PT1H\")", "Average of Temp for events in MyColl fired in the past hour.")]
        [Remarks("If the provided collection name does not exist, or if no events were fired in the provided time window, the function will return 0.")]
        public static object LastAverage(params object[] parameters)
        {
            var numberOfParameters = 3;
            // Three script arguments plus the context: the list name, property name and duration
            // sit at indices 1, 2 and 3.
            if (parameters.Length != numberOfParameters + _numberOfDTVariables)
            {
                throw new ArgumentException("The function takes " + numberOfParameters + " parameters");
            }

            ContextDescriptor context = parameters[0] as ContextDescriptor;
            if (context == null)
            {
                throw new Exception("Invalid parameters provided to function. Expected a context descriptor.");
            }

            // The window ends at the processing context's current time, which may differ from the
            // system clock.
            DateTimeOffset endDate = context.ProcessingContext.GetCurrentTime();
            // The duration must be an ISO 8601 string that XmlConvert accepts, such as P7D or
            // PT1H; any other text throws a FormatException. With a current time of 12:00 and
            // PT1H, the window runs from 11:00 to 12:00, and Aggregate includes both ends.
            TimeSpan lastTimeSpan = XmlConvert.ToTimeSpan(parameters[3].ToString());
            DateTimeOffset startDate = endDate.Subtract(lastTimeSpan);
            // The whole array, context included, is passed on, and Aggregate reads the list and
            // property names from their fixed positions.
            return Aggregate(AggregatorType.Average, startDate, endDate, parameters);
        }

        /// <summary>
        /// Compute the minimum for a given property in events of a collection.
        /// </summary>
        [Name("LAST_MIN")]
        [ReturnType(ResolutionType.Number)]
        [Description("Compute the minimum value for a given property within a time window between now and a date in the past determined by the provided duration.")]
        [Parameter("eventListName", ResolutionType.String, "The name of the event list containing the events to use.")]
        [Parameter("propertyName", ResolutionType.String, "The name of the property to get an average for. It needs to be a number property.")]
        [Parameter("duration", ResolutionType.String, "A string representing a duration (expressed in the ISO 8601 format) to determine when to stop the average.")]
        [Category(FunctionCategory.Events)]
        [RequiresInstanceDetails]
        [Example("LAST_MIN(\"MyColl\", \"Temp\", \"P7D\")", "Minimum of Temp for events in MyColl fired in the past 7 days.")]
        [Example("LAST_MIN(\"MyColl\", \"Temp\", \"GETDURATIONFROMSEC(60)\")", "Minimum of Temp for events in MyColl fired in the past 60 seconds.")]
        [Example("LAST_MIN(\"MyColl\", \"Temp\", \"PT1H\")", "Minimum of Temp for events in MyColl fired in the past hour.")]
        [Remarks("If the provided collection name does not exist, or if no events were fired in the provided time window, the function will return 0.")]
        public static object LastMin(params object[] parameters)
        {
            var numberOfParameters = 3;
            if (parameters.Length != numberOfParameters + _numberOfDTVariables)
            {
                throw new ArgumentException("The function takes " + numberOfParameters + " parameters");
            }

            ContextDescriptor context = parameters[0] as ContextDescriptor;
            if (context == null)
            {
                throw new Exception("Invalid parameters provided to function. Expected a context descriptor.");
            }

            DateTimeOffset endDate = context.ProcessingContext.GetCurrentTime();
            TimeSpan lastTimeSpan = XmlConvert.ToTimeSpan(parameters[3].ToString());
            // The window is worked out as in LAST_AVERAGE. A zero duration such as PT0S keeps only
            // events stamped exactly at the current time.
            DateTimeOffset startDate = endDate.Subtract(lastTimeSpan);
            return Aggregate(AggregatorType.Min, startDate, endDate, parameters);
        }

        /// <summary>
        /// Compute the maximum for a given property in events of a collection.
        /// </summary>
        [Name("LAST_MAX")]
        [ReturnType(ResolutionType.Number)]
        [Description("Compute the minimum value for a given property within a time window between now and a date in the past determined by the provided duration.")]
        [Parameter("eventListName", ResolutionType.String, "The name of the event list containing the events to use.")]
        [Parameter("propertyName", ResolutionType.String, "The name of the property to get an average for. It needs to be a number property.")]
        [Parameter("duration", ResolutionType.String, "A string representing a duration (expressed in the ISO 8601 format) to determine when to stop the average.")]
        [Category(FunctionCategory.Events)]
        [RequiresInstanceDetails]
        [Example("LAST_MAX(\"MyColl\", \"Temp\", \"P7D\")", "Max of Temp for events in MyColl fired in the past 7 days.")]
        [Example("LAST_MAX(\"MyColl\", \"Temp\", \"GETDURATIONFROMSEC(60)\")", "Max of Temp for events in MyColl fired in the past 60 seconds.")]
        [Example("LAST_MAX(\"MyColl\", \"Temp\", \"PT1H\")", "Max of Temp for events in MyColl fired in the past hour.")]
        [Remarks("If the provided collection name does not exist, or if no events were fired in the provided time window, the function will return 0.")]
        public static object LastMax(params object[] parameters)
        {
            var numberOfParameters = 3;
            if (parameters.Length != numberOfParameters + _numberOfDTVariables)
            {
                throw new ArgumentException("The function takes " + numberOfParameters + " parameters");
            }

            ContextDescriptor context = parameters[0] as ContextDescriptor;
            if (context == null)
            {
                throw new Exception("Invalid parameters provided to function. Expected a context descriptor.");
            }

            DateTimeOffset endDate = context.ProcessingContext.GetCurrentTime();
            TimeSpan lastTimeSpan = XmlConvert.ToTimeSpan(parameters[3].ToString());
            DateTimeOffset startDate = endDate.Subtract(lastTimeSpan);
            // Returns the largest value as a double, or the integer 0 when the list is unknown or
            // the window holds no events.
            return Aggregate(AggregatorType.Max, startDate, endDate, parameters);
        }

        /// <summary>
        /// Count how many events have been collected over a period of time.
        /// </summary>
        [Name("LAST_COUNT_EVENTS")]
        [ReturnType(ResolutionType.Number)]
        [Description("Count how many events have been triggered within a time window between now and a date in the past determined by the provided duration.")]
        [Parameter("eventListName", ResolutionType.String, "The name of the collection to count events for.")]
        [Parameter("duration", ResolutionType.String, "A string representing a duration (expressed in the ISO 8601 format).")]
        [Category(FunctionCategory.Events)]
        [RequiresInstanceDetails]
        [Example("LAST_COUNT_EVENTS(\"MyColl\", \"P7D\")", "Count events in MyColl fired in the past 7 days.")]
        [Example("LAST_COUNT_EVENTS(\"MyColl\", \"GETDURATIONFROMSEC(60)\")", "Count events in MyColl fired in the past 60 seconds.")]
        [Example("LAST_COUNT_EVENTS(\"MyColl\", \"PT1H\")", "Count events in MyColl fired in the past hour.")]
        [Remarks("If the provided collection name does not exist, the function will return 0.")]
        public static object LastCount(params object[] parameters)
        {
            // This function has only two script arguments, so the duration sits at index 2, where
            // the other LAST_ functions keep the property name.
            var numberOfParameters = 2;
            if (parameters.Length != numberOfParameters + _numberOfDTVariables)
            {
                throw new ArgumentException("The function takes " + numberOfParameters + " parameters");
            }

            ContextDescriptor context = parameters[0] as ContextDescriptor;
            if (context == null)
            {
                throw new Exception("Invalid parameters provided to function. Expected a context descriptor.");
            }

            DateTimeOffset endDate = context.ProcessingContext.GetCurrentTime();
            // Parses the duration from index 2, because LAST_COUNT_EVENTS takes no property name.
            TimeSpan lastTimeSpan = XmlConvert.ToTimeSpan(parameters[2].ToString());
            DateTimeOffset startDate = endDate.Subtract(lastTimeSpan);
            // Aggregate does not read a property name for Count, so the duration text at index 2
            // is never treated as one.
            return Aggregate(AggregatorType.Count, startDate, endDate, parameters);
        }

        /// <summary>
        /// Count how many events have been collected over a period of time.
        /// </summary>
        [Name("RANGE_COUNT_EVENTS")]
        [ReturnType(ResolutionType.Number)]
        [Description("Count how many events have been triggered in a time window between startDate and endDate.")]
        [Parameter("eventListName", ResolutionType.String, "The name of the event list containing the events to use.")]
        [Parameter("startDate", ResolutionType.DateTimeString, "The date and time we should start counting events from.")]
        [Parameter("endDate", ResolutionType.DateTimeString, "The date and time we should stop counting events to.")]
        [Category(FunctionCategory.Events)]
        [RequiresInstanceDetails]
        [Example("RANGE_COUNT_EVENTS(\"MyColl\", \"2021-03-04\", \"2021-03-15\")", "Count events in MyColl fired between 3/4/21 and 3/15/21.")]
        [Example("RANGE_COUNT_EVENTS(\"MyColl\", \"2021-03-04\", GET_CURRENT_TIME())", "Count events in MyColl fired between 3/4/21 and now.")]
        [Remarks("If the provided collection name does not exist, the function will return 0.")]
        public static object RangeCount(params object[] parameters)
        {
            // The list name, start date and end date occupy indices 1 to 3. The context is checked
            // inside Aggregate rather than here.
            var numberOfParameters = 3;
            if (parameters.Length != numberOfParameters + _numberOfDTVariables)
            {
                throw new ArgumentException("The function takes " + numberOfParameters + " parameters");
            }

            // DateTimeOffset.Parse throws on unreadable text instead of returning false. A
            // date-only value parses as midnight, so an end date given as a plain date leaves out
            // events later on that day.
            DateTimeOffset startDate = DateTimeOffset.Parse(parameters[2].ToString());
            DateTimeOffset endDate = DateTimeOffset.Parse(parameters[3].ToString());

            // If the start is later than the end, no event can satisfy both bounds, so the result
            // is 0.
            return Aggregate(AggregatorType.Count, startDate, endDate, parameters);
        }

        /// <summary>
        /// Compute the average for a given property in events of a collection.
        /// </summary>
        [Name("RANGE_AVERAGE")]
        [ReturnType(ResolutionType.Number)]
        [Description("Compute the average for a given property within a time window defined by a start date and an end date.")]
        [Parameter("eventListName", ResolutionType.String, "The name of the event list containing the events to use.")]
        [Parameter("propertyName", ResolutionType.String, "The name of the property to get an average for. It needs to be a number property.")]
        [Parameter("startDate", ResolutionType.DateTimeString, "The date and time we should start computing the average from.")]
        [Parameter("endDate", ResolutionType.DateTimeString, "The date and time we should stop computing the average to.")]
        [Category(FunctionCategory.Events)]
        [RequiresInstanceDetails]
        [Example("RANGE_AVERAGE(\"MyColl\", \"Temp\", \"2021-03-04\", \"2021-03-15\")", "Average of Temp for events in MyColl fired between 3/4/21 and 3/15/21.")]
        [Example("RANGE_AVERAGE(\"MyColl\", \"Temp\", \"2021-03-04\", GET_CURRENT_TIME())", "Average of Temp values for events in MyColl fired between 3/4/21 and now.")]
        [Remarks("If the provided collection name does not exist, or if no events were fired in the provided time window, the function will return 0.")]
        public static object RangeAverage(params object[] parameters)
        {
            // Four script arguments: the list, property, start and end sit at indices 1 to 4.
            var numberOfParameters = 4;
            if (parameters.Length != numberOfParameters + _numberOfDTVariables)
            {
                throw new ArgumentException("The function takes " + numberOfParameters + " parameters");
            }

            // The dates begin at index 3 because the property name occupies index 2.
            DateTimeOffset startDate = DateTimeOffset.Parse(parameters[3].ToString());
            DateTimeOffset endDate = DateTimeOffset.Parse(parameters[4].ToString());

            return Aggregate(AggregatorType.Average, startDate, endDate, parameters);
        }

        /// <summary>
        /// Compute the maximum for a given property within a time range specified by a start date and an end date.
        /// </summary>
        [Name("RANGE_MAX")]
        [ReturnType(ResolutionType.Number)]
        [Description("Compute the maximum value for a given property within a time window defined by a start date and an end date.")]
        [Parameter("eventListName", ResolutionType.String, "The name of the event list containing the events to use.")]
        [Parameter("propertyName", ResolutionType.String, "The name of the property to get a maximum for. It needs to be a number property.")]
        [Parameter("startDate", ResolutionType.DateTimeString, "The date we should start computing the maximum from.")]
        [Parameter("endDate", ResolutionType.DateTimeString, "The date and time we should stop computing the maximum to.")]
        [Category(FunctionCategory.Events)]
        [RequiresInstanceDetails]
        [Example("RANGE_MAX(\"MyColl\", \"Temp\", \"2021-03-04\", \"2021-03-15\")", "Maximum of Temp for events in MyColl fired between 3/4/21 and 3/15/21.")]
        [Example("RANGE_MAX(\"MyColl\", \"Temp\", \"2021-03-04\", GET_CURRENT_TIME())", "Maximum of Temp values for events in MyColl fired between 3/4/21 and now.")]
        [Remarks("If the provided collection name does not exist, or if no events were fired in the provided time window, the function will return 0.")]
        public static object RangeMax(params object[] parameters)
        {
            var numberOfParameters = 4;
            if (parameters.Length != numberOfParameters + _numberOfDTVariables)
            {
                throw new ArgumentException("The function takes " + numberOfParameters + " parameters");
            }

            // Aggregate treats both bounds as inclusive, so an event stamped exactly at either
            // date is counted.
            DateTimeOffset startDate = DateTimeOffset.Parse(parameters[3].ToString());
            DateTimeOffset endDate = DateTimeOffset.Parse(parameters[4].ToString());

            return Aggregate(AggregatorType.Max, startDate, endDate, parameters);
        }

        /// <summary>
        /// Compute the minimum for a given property in events of a collection.
        /// </summary>
        [Name("RANGE_MIN")]
        [ReturnType(ResolutionType.Number)]
        [Description("Compute the minimum value for a given property within a time window defined by a start date and an end date.")]
        [Parameter("eventListName", ResolutionType.String, "The name of the event list containing the events to use.")]
        [Parameter("propertyName", ResolutionType.String, "The name of the property to get a minimum for. It needs to be a number property.")]
        [Parameter("startDate", ResolutionType.DateTimeString, "The date we should start computing the minimum from.")]
        [Parameter("endDate", ResolutionType.DateTimeString, "The date and time we should stop computing the minimum to.")]
        [Category(FunctionCategory.Events)]
        [RequiresInstanceDetails]
        [Example("RANGE_MIN(\"MyColl\", \"Temp\", \"2021-03-04\", \"2021-03-15\")", "Minimum of Temp for events in MyColl fired between 3/4/21 and 3/15/21.")]
        [Example("RANGE_MIN(\"MyColl\", \"Temp\", \"2021-03-04\", GET_CURRENT_TIME())", "Minimum of Temp values for events in MyColl fired between 3/4/21 and now.")]
        [Remarks("If the provided collection name does not exist, or if no events were fired in the provided time window, the function will return 0.")]
        public static object RangeMin(params object[] parameters)
        {
            var numberOfParameters = 4;
            if (parameters.Length != numberOfParameters + _numberOfDTVariables)
            {
                throw new ArgumentException("The function takes " + numberOfParameters + " parameters");
            }

            DateTimeOffset startDate = DateTimeOffset.Parse(parameters[3].ToString());
            DateTimeOffset endDate = DateTimeOffset.Parse(parameters[4].ToString());

            // Returns the smallest tracked value in the window as a double, or the integer 0 when
            // nothing matches.
            return Aggregate(AggregatorType.Min, startDate, endDate, parameters);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Selects the reduction that Aggregate applies. Count is the only one that needs no
        /// property name and skips the property checks.
        /// </summary>
        private enum AggregatorType
        {
            Min,
            Max,
            Average,
            Count
        }

        /// <summary>
        /// Shared core of the LAST_ and RANGE_ functions. The caller has already fixed the time
        /// window, and this method finds the list, checks the property for the numeric aggregators
        /// and reduces the matching events. parameters is the caller's whole array, with the
        /// context at 0, the list name at 1 and, for the numeric aggregators, the property name at
        /// 2.
        /// </summary>
        private static object Aggregate(AggregatorType aggregator, DateTimeOffset startTime, DateTimeOffset endTime, params object[] parameters)
        {
            // Requires at least the context, the list name and one more slot. The callers' own
            // exact-count checks are stricter.
            if (parameters.Length < 3)
            {
                throw new ArgumentException("Invalid parameters");
            }

            ContextDescriptor context = parameters[0] as ContextDescriptor;
            if (context == null)
            {
                throw new Exception("Invalid parameters provided to function. Expected a context descriptor.");
            }

            // The property type is looked up against these collections for the check below. The
            // values that are reduced come from the stored events.
            var instanceProperties = new ModelPropertyCollection() { Properties = context.DigitalTwinInstance.InstanceProperties };
            var incomingProperties = context.IncomingProperties;

            Dictionary<string, EventListDefinition> eventListDefinitions = context.DigitalTwinInstance.EventListDefinitions;
            Dictionary<string, List<RulesEngineEvent>> eventLists = context.DigitalTwinInstance.EventLists;
            Dictionary<string, DataCollectionDefinition> dataCollectionDefinitions = context.DigitalTwinInstance.DataCollectionDefinitions;

            string collectionName = parameters[1].ToString();
            string propertyName = string.Empty;
            // Count callers keep a duration or a date at index 2, so that slot is read as a
            // property name only for the other aggregators.
            if (aggregator != AggregatorType.Count)
            {
                propertyName = parameters[2].ToString();
            }

            // A name with no stored list yields 0 instead of an error. The exception below fires
            // only for a stored list that has no definition.
            if (!eventLists.ContainsKey(collectionName))
            {
                return 0;
            }

            if (!eventListDefinitions.ContainsKey(collectionName))
            {
                throw new Exception("This collection name does not exist.");
            }

            var collectionDefinition = eventListDefinitions[collectionName];
            if (aggregator != AggregatorType.Count)
            {
                // The list definition names a data collection, and a missing one is an argument
                // error for the numeric aggregators only.
                var definition = dataCollectionDefinitions.ContainsKey(collectionDefinition.DataCollectionName) ? dataCollectionDefinitions[collectionDefinition.DataCollectionName] : null;
                if (definition == null)
                {
                    throw new ArgumentException("The data collection named '" + collectionDefinition.DataCollectionName + "' could not be found");
                }

                // The property must be one that the data collection copies into each event.
                // Otherwise the e.Properties[propertyName] lookup in the reduction would have no
                // matching key.
                if (!definition.PropertiesToTrack.Contains(propertyName))
                {
                    throw new Exception("Collection does not track a property named '" + propertyName + "'.");
                }
                // The type comes from resolving the property against the current instance and
                // incoming values, not from the stored events. Anything other than Number is
                // rejected for Min, Max and Average alike, even though the message mentions
                // averages.
                var property = DataCollectionDefinition.GetProperty(propertyName, instanceProperties, new ModelPropertyCollection(), incomingProperties);
                if (property.Type != ModelPropertyType.Number)
                {
                    throw new Exception("Averages are only available for number properties");
                }
            }

            // Both bounds are inclusive. Where is evaluated lazily, so the filter runs again for
            // Count() and again for the chosen reduction.
            var events = eventLists[collectionName].Where(ev => ev.EventTimeStamp >= startTime && ev.EventTimeStamp <= endTime);
            // An empty window returns 0 here, because Min, Max and Average throw on an empty
            // sequence.
            if (events.Count() > 0)
            {
                switch (aggregator)
                {
                    case AggregatorType.Min:
                        return events.Select(e => Convert.ToDouble(e.Properties[propertyName].Value)).Min();
                    case AggregatorType.Max:
                        return events.Select(e => Convert.ToDouble(e.Properties[propertyName].Value)).Max();
                    case AggregatorType.Average:
                        return events.Select(e => Convert.ToDouble(e.Properties[propertyName].Value)).Average();
                    case AggregatorType.Count:
                        // Count returns an int, while the other aggregators return a double.
                        return events.Count();
                }
            }

            return 0;
        }

        /// <summary>
        /// Creates an event stamped with the UTC form of the timestamp and fills it with one
        /// resolved property for each name the list's data collection tracks. It throws
        /// ArgumentException when that data collection is not defined, and ADD_EVENT turns that
        /// into a false result.
        /// </summary>
        private static RulesEngineEvent GetNewEvent(string collectionName, DateTimeOffset timestamp, ModelPropertyCollection instance, ModelPropertyCollection overrides, ModelPropertyCollection incoming, Dictionary<string, EventListDefinition> eventListDefinitions, Dictionary<string, List<RulesEngineEvent>> eventLists, Dictionary<string, DataCollectionDefinition> dataCollectionDefinitions)
        {
            // Converting to UtcDateTime drops the offset, so a timestamp of 02:00 at offset +02:00
            // is stored as 00:00 UTC.
            var newEvent = new RulesEngineEvent(timestamp.UtcDateTime);

            // ADD_EVENT has already checked that the name exists, so this indexer does not miss
            // when called from there.
            var listDefinition = eventListDefinitions[collectionName];
            var dataCollectionDefinition = dataCollectionDefinitions.ContainsKey(listDefinition.DataCollectionName) ? dataCollectionDefinitions[listDefinition.DataCollectionName] : null;
            if (dataCollectionDefinition == null)
            {
                throw new ArgumentException("The data collection named '" + listDefinition.DataCollectionName + "' could not be found");
            }

            // Each tracked property is captured when the event is added, so later aggregates see
            // the values as they were at that moment. ADD_EVENT passes an empty overrides
            // collection.
            foreach (var key in dataCollectionDefinition.PropertiesToTrack)
            {
                newEvent.Properties.Add(key, DataCollectionDefinition.GetProperty(key, instance, overrides, incoming));
            }

            return newEvent;
        }
        /// <summary>
        /// Resolves a property name against two scopes. A bare name looks in the instance
        /// properties, and a two-part name must use the Incoming prefix to look in the incoming
        /// properties. A found property comes back as a new ModelPropertyObject built from its type
        /// and value, and every miss or unsupported form ends in an exception.
        /// </summary>
        private static ModelPropertyObject GetProperty(string propertyName, ModelPropertyCollection instance, ModelPropertyCollection incoming)
        {
            // Splitting on dots decides the scope: "temp" gives one part, "Incoming.temp" gives
            // two, and "a.b.c" gives three, which falls through to the invalid-name exception.
            var names = propertyName.Split('.');
            if (names.Length == 1)
            {
                // This property is on the instance. 
                if (instance.Properties.ContainsKey(propertyName))
                {
                    // A bare name missing from the instance is not rejected here; control falls
                    // through to the final throw.
                    return ModelPropertyObject.CreateNewPropertyObject(instance.Properties[propertyName].Type, instance.Properties[propertyName].Value);
                }
            }
            else if (names.Length == 2)
            {
                // This should be a namespace name followed by the property name (e.g. Incoming.temp)
                ModelPropertyCollection properties = null;
                // The prefix comparison is case-sensitive, so "incoming.temp" throws the namespace
                // exception.
                if (names[0] == "Incoming")
                {
                    properties = incoming;
                }
                else
                {
                    throw new Exception("Invalid property namespace: " + names[0]);
                }

                if (properties != null)
                {
                    if (properties.Properties.ContainsKey(names[1]))
                    {
                        return ModelPropertyObject.CreateNewPropertyObject(properties.Properties[names[1]].Type, properties.Properties[names[1]].Value);
                    }
                    // A known prefix with an unknown property reports the full dotted name in the
                    // message.
                    throw new Exception("Cannot find a property named " + propertyName);
                }
            }

            // Reached for a bare name missing from the instance and for names with more than two
            // dot-separated parts.
            throw new Exception("Invalid property name: " + propertyName);
        }

        #endregion
    }
}
