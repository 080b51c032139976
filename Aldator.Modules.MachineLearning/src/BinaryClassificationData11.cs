/*
 * Holds one labelled row with eleven float features for ML.NET, which reads the Label column from
 * the base class and Prop1 through Prop11 by their ColumnName attributes. Construction fixes Count
 * at 11. InitializeData then checks the dictionary and mapping list against that count and hands
 * each non-label mapping to AssignProperty, which stores the dictionary value in the property
 * numbered by InternalIndex.
 */
using Microsoft.ML.Data;
using Aldator.Modules.Common;
using System;
using System.Collections.Generic;

namespace Aldator.Modules.MachineLearning
{
    /// <summary>
    /// Binary classification data with extended attributes.
    /// </summary>
    public class BinaryClassificationData11 : BinaryClassificationData
    {
        /// <summary>
        /// Filled from the mapping with InternalIndex 1, not from the mapping order or the file
        /// position, so Prop1 may come from any CSV column.
        /// </summary>
        [ColumnName("Prop1")]
        public float Prop1 { get; set; }

        [ColumnName("Prop2")]
        public float Prop2 { get; set; }

        [ColumnName("Prop3")]
        public float Prop3 { get; set; }

        [ColumnName("Prop4")]
        public float Prop4 { get; set; }

        [ColumnName("Prop5")]
        public float Prop5 { get; set; }

        [ColumnName("Prop6")]
        public float Prop6 { get; set; }

        [ColumnName("Prop7")]
        public float Prop7 { get; set; }

        [ColumnName("Prop8")]
        public float Prop8 { get; set; }

        [ColumnName("Prop9")]
        public float Prop9 { get; set; }

        [ColumnName("Prop10")]
        public float Prop10 { get; set; }

        [ColumnName("Prop11")]
        public float Prop11 { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryClassificationData11" /> class.
        /// </summary>
        /// <param name="label">Label.</param>
        /// <param name="properties">Property dictionary.</param>
        /// <param name="mappings">Mapping of columns.</param>
        public BinaryClassificationData11(bool label, Dictionary<string, float> properties, List<MachineLearningColumnMapping> mappings)
        {
            // Set first because InitializeData compares against it: the mapping list must hold
            // twelve entries and the dictionary eleven, otherwise an ArgumentException stops
            // construction.
            Count = 11;
            // The label is assigned here, not in AssignProperty, which never sees the label
            // mapping.
            Label = label;
            InitializeData(properties, mappings);

        }

        /// <summary>
        /// Assign the property for a mapping.
        /// </summary>
        /// <param name="mapping">Mapping metadata.</param>
        /// <param name="properties">Property dictionary.</param>
        protected override void AssignProperty(MachineLearningColumnMapping mapping, Dictionary<string, float> properties)
        {
            // Example: a mapping with ColumnName age and InternalIndex 4 stores properties["age"]
            // in Prop4. An index outside 1 to 11 throws, and the exception escapes the
            // constructor, so no instance is returned.
            switch (mapping.InternalIndex)
            {
                case 1:
                    Prop1 = properties[mapping.ColumnName];
                    break;
                case 2:
                    Prop2 = properties[mapping.ColumnName];
                    break;
                case 3:
                    Prop3 = properties[mapping.ColumnName];
                    break;
                case 4:
                    Prop4 = properties[mapping.ColumnName];
                    break;
                case 5:
                    Prop5 = properties[mapping.ColumnName];
                    break;
                case 6:
                    Prop6 = properties[mapping.ColumnName];
                    break;
                case 7:
                    Prop7 = properties[mapping.ColumnName];
                    break;
                case 8:
                    Prop8 = properties[mapping.ColumnName];
                    break;
                case 9:
                    Prop9 = properties[mapping.ColumnName];
                    break;
                case 10:
                    Prop10 = properties[mapping.ColumnName];
                    break;
                case 11:
                    Prop11 = properties[mapping.ColumnName];
                    break;
                default:
                    throw new Exception("Invalid index for the mapping");
            }

        }
    }
}
