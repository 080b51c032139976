/*
 * Turns CSV rows or property dictionaries into typed rows for ML.NET binary classification and
 * loads them into an IDataView. A row with N feature values is stored in the subclass
 * BinaryClassificationDataN. That subclass's constructor sets Count to N and calls InitializeData,
 * which validates the mappings and hands each feature to the subclass's AssignProperty override. A
 * file goes through GetDataViewFromCsvFile, then GetDataPointsFromCsv, then GetDataModelFromTokens
 * once per row. GetDataViewFromDatapoints then casts the list back to the subclass that fits the
 * column count. Column counts here include the label, so numberOfColumns columns map to
 * BinaryClassificationData(numberOfColumns - 1), from 2 to 16 columns.
 */
using Microsoft.ML;
using Microsoft.ML.Data;
using Aldator.Modules.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Aldator.Modules.MachineLearning
{
    /// <summary>
    /// Holds data structure for binary classification.
    /// </summary>
    public class BinaryClassificationData : MachineLearningData
    {
        /// <summary>
        /// The label. This is the field that is being predicted.
        /// </summary>
        [ColumnName("Label")]
        public bool Label { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryClassificationData" /> class.
        /// </summary>
        protected BinaryClassificationData()
        {
            // Runs before each subclass constructor body, which then replaces Count with its own
            // feature count and sets Label before InitializeData reads them.
            Label = false;
            Count = 0;
        }


        /// <summary>
        /// Assign the property for a mapping. Must be implemented in inheriting class.
        /// </summary>
        /// <param name="mapping">Mapping metadata.</param>
        /// <param name="properties">Property dictionary.</param>
        protected virtual void AssignProperty(MachineLearningColumnMapping mapping, Dictionary<string, float> properties)
        {

        }

        /// <summary>
        /// Assign properties and label based on mappings.
        /// </summary>
        /// <param name="properties">Property dictionary.</param>
        /// <param name="mappings">Mapping metadata.</param>
        protected void InitializeData(Dictionary<string, float> properties, List<MachineLearningColumnMapping> mappings)
        {
            // Both null checks come before any use of Count or of the collections, so a caller
            // gets an ArgumentNullException naming the parameter.
            if (properties == null)
            {
                throw new ArgumentNullException(nameof(properties));
            }

            if (mappings == null)
            {
                throw new ArgumentNullException(nameof(mappings));
            }

            // One more mapping than features is required because the mapping list also carries the
            // label entry; for BinaryClassificationData3 that means four mappings. Only the total
            // is compared here; which entry is the label is decided by InternalIndex in the loop
            // below.
            if (mappings.Count != (Count + 1))
            {
                throw new ArgumentException($"Mappings count: {mappings.Count}. For {this.GetType().Name}, the mappings' count should be {Count + 1} (label and {Count} properties).");
            }

            // The dictionary must hold exactly Count entries. GetDataModelFromTokens fills it by
            // ColumnName, so two feature mappings sharing a name collapse into one key and end up
            // here as a count mismatch.
            if (properties.Count != Count)
            {
                throw new ArgumentException($"Property count: {properties.Count}. For {this.GetType().Name}, the properties count should be {Count}.");
            }

            // Mappings are visited in list order, and each feature mapping writes one property
            // through the subclass override. The label entry is skipped because the subclass
            // constructor has already set Label.
            foreach (var mapping in mappings)
            {
                if (mapping.InternalIndex != -1) // -1 is the Label.
                {
                    // A mapping whose ColumnName is absent from the dictionary is rejected here,
                    // before AssignProperty would index the dictionary with it and fail with a
                    // KeyNotFoundException.
                    if (!properties.ContainsKey(mapping.ColumnName))
                    {
                        throw new Exception("Missing property " + mapping.ColumnName + ".");
                    }

                    // Virtual call dispatched to the subclass, which picks the PropN property from
                    // InternalIndex and throws for an index outside 1..Count.
                    AssignProperty(mapping, properties);
                }
            }
        }

        /// <summary>
        /// Creates a new binary classification data, depending on the number of properties.
        /// </summary>
        /// <param name="properties"></param>
        /// <param name="label"></param>
        /// <param name="columnMappings"></param>
        /// <returns>BinaryClassificationData model.</returns>
        public static BinaryClassificationData GetData(Dictionary<string, float> properties, List<MachineLearningColumnMapping> columnMappings, bool label = false)
        {
            // The subclass is chosen from the dictionary size alone, so properties must already
            // hold one entry per feature and columnMappings one more. A null dictionary fails on
            // this line with a NullReferenceException.
            int numberOfProperties = properties.Count;

            switch (numberOfProperties)
            {
                // Each case N builds BinaryClassificationDataN. For example, three entries reach
                // case 3 and BinaryClassificationData3, whose constructor then demands four
                // mappings: three features plus the label.
                case 1:
                    return new BinaryClassificationData1(label, properties, columnMappings);
                case 2:
                    return new BinaryClassificationData2(label, properties, columnMappings);
                case 3:
                    return new BinaryClassificationData3(label, properties, columnMappings);
                case 4:
                    return new BinaryClassificationData4(label, properties, columnMappings);
                case 5:
                    return new BinaryClassificationData5(label, properties, columnMappings);
                case 6:
                    return new BinaryClassificationData6(label, properties, columnMappings);
                case 7:
                    return new BinaryClassificationData7(label, properties, columnMappings);
                case 8:
                    return new BinaryClassificationData8(label, properties, columnMappings);
                case 9:
                    return new BinaryClassificationData9(label, properties, columnMappings);
                case 10:
                    return new BinaryClassificationData10(label, properties, columnMappings);
                case 11:
                    return new BinaryClassificationData11(label, properties, columnMappings);
                case 12:
                    return new BinaryClassificationData12(label, properties, columnMappings);
                case 13:
                    return new BinaryClassificationData13(label, properties, columnMappings);
                case 14:
                    return new BinaryClassificationData14(label, properties, columnMappings);
                case 15:
                    return new BinaryClassificationData15(label, properties, columnMappings);
                // Zero entries, or more than fifteen, have no matching type, so the caller
                // receives null instead of an exception.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Gets IDataView from CSV file.
        /// </summary>
        /// <param name="mlContext">ML context</param>
        /// <param name="numberOfColumns">Number of columns in CSV file.</param>
        /// <param name="path">Path to CSV file.</param>
        /// <param name="columnMappings">Columns mapping for CSV file.</param>
        public static IDataView GetDataViewFromCsvFile(MLContext mlContext, uint numberOfColumns, string path, List<MachineLearningColumnMapping> columnMappings)
        {
            // The whole file is parsed into memory first. Every row must have numberOfColumns
            // fields, or parsing stops with an exception before any IDataView exists.
            var data = GetDataPointsFromCsv(path, numberOfColumns, columnMappings);

            // The same numberOfColumns picks the row type for the view, so it has to agree with
            // the token count that chose each row's subclass in GetDataModelFromTokens.
            return GetDataViewFromDatapoints(mlContext, numberOfColumns, data);
        }

        /// <summary>
        /// Gets IDataView from datapoints in a list.
        /// </summary>
        /// <param name="mlContext">ML context.</param>
        /// <param name="numberOfColumns">Number of available columns.</param>
        /// <param name="datapoints">Data points.</param>
        /// <returns></returns>
        public static IDataView GetDataViewFromList(MLContext mlContext, uint numberOfColumns, List<BinaryClassificationData> datapoints)
        {
            // Callers with prebuilt points, for example from GetData, must pass the column count
            // including the label, which is one more than the property count used to create them.
            return GetDataViewFromDatapoints(mlContext, numberOfColumns, datapoints);
        }

        /// <summary>
        /// Gets an IDataView from a list of datapoints.
        /// </summary>
        /// <param name="mlContext">ML context.</param>
        /// <param name="numberOfColumns">Number of available columns.</param>
        /// <param name="datapoints">Data points.</param>
        /// <exception cref="Exception">Not supported.</exception>
        private static IDataView GetDataViewFromDatapoints(MLContext mlContext, uint numberOfColumns, List<BinaryClassificationData> datapoints)
        {
            // The switch fixes the generic row type passed to LoadFromEnumerable, and the view
            // schema is built from that type's public properties and ColumnName attributes. For
            // example, numberOfColumns 4 casts each point to BinaryClassificationData3, giving
            // Label, Prop1, Prop2 and Prop3. The as-cast yields null for a point of a different
            // subclass, so the list is expected to hold only the one type matching
            // numberOfColumns.
            switch (numberOfColumns)
            {
                case 2:
                    return mlContext.Data.LoadFromEnumerable(
                        datapoints.Select(d => d as BinaryClassificationData1));
                case 3:
                    return mlContext.Data.LoadFromEnumerable(
                        datapoints.Select(d => d as BinaryClassificationData2));
                case 4:
                    return mlContext.Data.LoadFromEnumerable(
                        datapoints.Select(d => d as BinaryClassificationData3));
                case 5:
                    return mlContext.Data.LoadFromEnumerable(
                        datapoints.Select(d => d as BinaryClassificationData4));
                case 6:
                    return mlContext.Data.LoadFromEnumerable(
                        datapoints.Select(d => d as BinaryClassificationData5));
                case 7:
                    return mlContext.Data.LoadFromEnumerable(
                        datapoints.Select(d => d as BinaryClassificationData6));
                case 8:
                    return mlContext.Data.LoadFromEnumerable(
                        datapoints.Select(d => d as BinaryClassificationData7));
                case 9:
                    return mlContext.Data.LoadFromEnumerable(
                        datapoints.Select(d => d as BinaryClassificationData8));
                case 10:
                    return mlContext.Data.LoadFromEnumerable(
                        datapoints.Select(d => d as BinaryClassificationData9));
                case 11:
                    return mlContext.Data.LoadFromEnumerable(
                        datapoints.Select(d => d as BinaryClassificationData10));
                case 12:
                    return mlContext.Data.LoadFromEnumerable(
                        datapoints.Select(d => d as BinaryClassificationData11));
                case 13:
                    return mlContext.Data.LoadFromEnumerable(
                        datapoints.Select(d => d as BinaryClassificationData12));
                case 14:
                    return mlContext.Data.LoadFromEnumerable(
                        datapoints.Select(d => d as BinaryClassificationData13));
                case 15:
                    return mlContext.Data.LoadFromEnumerable(
                        datapoints.Select(d => d as BinaryClassificationData14));
                case 16:
                    return mlContext.Data.LoadFromEnumerable(
                        datapoints.Select(d => d as BinaryClassificationData15));
                // Column counts below 2 or above 16 have no row type and throw here. The row
                // reader returns null for them instead, so a 17-column file is read in full before
                // this throws.
                default:
                    throw new Exception("Not supported");
            }
        }

        /// <summary>
        /// Gets a list of data points from file according to the column mapping.
        /// </summary>
        /// <param name="path">Path to CSV file.</param>
        /// <param name="numberOfColumns">Number of columns in CSV file.</param>
        /// <param name="columnMappings">Columns mapping for CSV file.</param>
        /// <returns></returns>
        public static List<BinaryClassificationData> GetDataPointsFromCsv(string path, uint numberOfColumns, List<MachineLearningColumnMapping> columnMappings)
        {
            List<BinaryClassificationData> dataPoints = new List<BinaryClassificationData>();

            // The using block disposes the reader, closing the file, also when a row below throws.
            using (StreamReader reader = new StreamReader(path))
            {
                // The first line is read and discarded as the header. If the file is empty it is
                // null and the loop never runs, which gives an empty list.
                String line = reader.ReadLine();

                while (line != null)
                {
                    // The read happens at the top of each pass, so the header is never parsed, and
                    // the final null ends the loop after skipping the inner block.
                    line = reader.ReadLine();

                    if (line != null)
                    {
                        // Fields are split on every comma, so a comma inside a value counts as a
                        // separator. An empty line splits into one empty token and fails the next
                        // check unless numberOfColumns is 1.
                        var tokens = line.Split(',');

                        // Example: with numberOfColumns 3, the row 0.5,2,true gives three tokens
                        // and passes, while 0.5,2 throws with the row text in the message.
                        if (tokens.Length != numberOfColumns)
                        {
                            throw new Exception("Invalid data: '" + line + "'");
                        }

                        BinaryClassificationData dataPoint = GetDataModelFromTokens(tokens, columnMappings);

                        // Null comes back when the token count has no matching subclass (1, or
                        // more than 16); such rows are dropped rather than reported.
                        if (dataPoint != null)
                        {
                            dataPoints.Add(dataPoint);
                        }
                    }
                }

            }

            return dataPoints;
        }

        /// <summary>
        /// Gets data model from a number of CSV tokens.
        /// </summary>
        /// <param name="tokens">Tokens from a single row in a CSV file.</param>
        /// <param name="columnMappings">Column mapping for CSV file.</param>
        /// <returns>BinaryClassificationData model.</returns>
        /// <exception cref="Exception">Mismatching number of columns and tokens.</exception>
        private static BinaryClassificationData GetDataModelFromTokens(string[] tokens, List<MachineLearningColumnMapping> columnMappings)
        {
            // Each token needs exactly one mapping. For rows from GetDataPointsFromCsv this also
            // ties the mapping count to numberOfColumns.
            if (tokens.Length != columnMappings.Count)
            {
                throw new Exception("Mismatching number of columns and tokens.");
            }

            // label stays false if no mapping carries InternalIndex -1. In that case every mapping
            // becomes a property, and InitializeData throws because the properties exceed Count by
            // one.
            bool label = false;
            Dictionary<string, float> properties = new Dictionary<string, float>();

            // Mappings are walked in list order, but each reads its token by ColumnPositionInFile,
            // so list order need not follow file order. A position at or beyond the token count
            // throws IndexOutOfRangeException.
            for (int i = 0; i < columnMappings.Count; i++)
            {
                var mapping = columnMappings[i];

                if (mapping.InternalIndex == -1) // Label.
                {
                    // Convert.ToBoolean accepts only True or False in any letter case, with
                    // surrounding whitespace ignored; numeric labels such as 1 or 0 throw
                    // FormatException.
                    label = Convert.ToBoolean(tokens[mapping.ColumnPositionInFile]);
                }
                else
                {
                    // Parsed with the invariant culture, so a decimal point is read the same on
                    // every machine: 2.5 becomes 2.5f even where the system culture uses a decimal
                    // comma.
                    var value = Convert.ToSingle(tokens[mapping.ColumnPositionInFile], CultureInfo.InvariantCulture);
                    // The indexer overwrites on a repeated ColumnName, so duplicates shrink the
                    // dictionary, and the subclass constructor then rejects it on the property
                    // count.
                    properties[mapping.ColumnName] = value;
                }
            }

            // The type is chosen from the token count, which is one more than the features because
            // of the label column: 5 tokens give BinaryClassificationData4. Its constructor then
            // validates against the mappings and assigns each property.
            switch (tokens.Length)
            {
                case 2:
                    {
                        return new BinaryClassificationData1(label, properties, columnMappings);
                    }
                case 3:
                    {
                        return new BinaryClassificationData2(label, properties, columnMappings);
                    }
                case 4:
                    {
                        return new BinaryClassificationData3(label, properties, columnMappings);
                    }
                case 5:
                    {
                        return new BinaryClassificationData4(label, properties, columnMappings);
                    }
                case 6:
                    {
                        return new BinaryClassificationData5(label, properties, columnMappings);
                    }
                case 7:
                    {
                        return new BinaryClassificationData6(label, properties, columnMappings);
                    }
                case 8:
                    {
                        return new BinaryClassificationData7(label, properties, columnMappings);
                    }
                case 9:
                    {
                        return new BinaryClassificationData8(label, properties, columnMappings);
                    }
                case 10:
                    {
                        return new BinaryClassificationData9(label, properties, columnMappings);
                    }
                case 11:
                    {
                        return new BinaryClassificationData10(label, properties, columnMappings);
                    }
                case 12:
                    {
                        return new BinaryClassificationData11(label, properties, columnMappings);
                    }
                case 13:
                    {
                        return new BinaryClassificationData12(label, properties, columnMappings);
                    }
                case 14:
                    {
                        return new BinaryClassificationData13(label, properties, columnMappings);
                    }
                case 15:
                    {
                        return new BinaryClassificationData14(label, properties, columnMappings);
                    }
                case 16:
                    {
                        return new BinaryClassificationData15(label, properties, columnMappings);
                    }
                // One token, or more than 16, has no subclass, and null is returned for the caller
                // to skip.
                default:
                    {
                        return null;
                    }
            }
        }

    }
}
