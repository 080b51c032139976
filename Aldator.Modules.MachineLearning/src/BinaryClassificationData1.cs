using Microsoft.ML.Data;
using Aldator.Modules.Common;
using System;
using System.Collections.Generic;

namespace Aldator.Modules.MachineLearning
{
    /// <summary>
    /// Binary classification data with extended attributes.
    /// </summary>
    public class BinaryClassificationData1 : BinaryClassificationData
    {
        [ColumnName("Prop1")]
        public float Prop1 { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryClassificationData1" /> class.
        /// </summary>
        /// <param name="label">Label.</param>
        /// <param name="properties">Property dictionary.</param>
        /// <param name="mappings">Mapping of columns.</param>
        public BinaryClassificationData1(bool label, Dictionary<string, float> properties, List<MachineLearningColumnMapping> mappings)
        {
            Count = 1;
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
            if (mapping.InternalIndex == 1)
            {
                Prop1 = properties[mapping.ColumnName];
            }
            else
            {
                throw new Exception("Invalid index for the mapping");
            }
        }
    }
}
