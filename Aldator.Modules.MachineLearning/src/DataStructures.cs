/*
 * Fixed-width input rows for binary classification, one class for each feature count: 2 to 9, 14
 * and 15 floats. Each class exposes float properties whose ColumnName attributes give ML.NET the
 * Prop1 to PropN names that BuildAndTrain concatenates into Features. A constructor records the
 * width in Count and the label, then passes the raw name-to-value dictionary and the column
 * mappings to the base InitializeData. The AssignProperty override handles one mapping, copying
 * one dictionary entry into the slot that the mapping's InternalIndex selects. Slots that no
 * mapping fills keep the float default of 0.
 */
using System;
using System.Collections.Generic;
using Microsoft.ML;
using Microsoft.ML.Data;
using Aldator.Modules.Common;

namespace Aldator.Modules.MachineLearning
{
    /// <summary>
    /// Fourteen feature slots; BuildAndTrain with numberOfColumns 15 builds exactly the Prop1 to
    /// Prop14 list that these attributes name.
    /// </summary>
    public class BinaryClassificationData14 : BinaryClassificationData
    {
        /// <summary>
        /// ML.NET takes the column name from this attribute, so the string must stay in step with
        /// the Prop{n} names that BuildAndTrain formats.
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
        [ColumnName("Prop12")]
        public float Prop12 { get; set; }
        [ColumnName("Prop13")]
        public float Prop13 { get; set; }
        [ColumnName("Prop14")]
        public float Prop14 { get; set; }

        /// <summary>
        /// Count is set to 14 before InitializeData runs, so it is already in place during that
        /// call; Label is stored as given.
        /// </summary>
        public BinaryClassificationData14(bool label, Dictionary<string, float> properties, List<MachineLearningColumnMapping> mappings)
        {
            Count = 14;
            Label = label;
            InitializeData(properties, mappings);
        }

        /// <summary>
        /// Copies properties[mapping.ColumnName] into the slot numbered by InternalIndex; for
        /// example, a mapping with InternalIndex 12 and ColumnName k sets Prop12 to the value
        /// stored under k. A second call with the same index overwrites the earlier value.
        /// </summary>
        protected override void AssignProperty(MachineLearningColumnMapping mapping, Dictionary<string, float> properties)
        {
            switch(mapping.InternalIndex)
            {
                case 1:
                    // The dictionary indexer throws KeyNotFoundException when ColumnName is not a
                    // key, and ArgumentNullException when it is null, so every mapped name must be
                    // present in properties.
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
                case 12:
                    Prop12 = properties[mapping.ColumnName];
                    break;
                case 13:
                    Prop13 = properties[mapping.ColumnName];
                    break;
                case 14:
                    Prop14 = properties[mapping.ColumnName];
                    break;
                // Any index outside 1 to 14, including 0 and negative values, ends here with an
                // Exception instead of being skipped.
                default:
                    throw new Exception("Invalid index for the mapping");
            }
        }
    }

    /// <summary>
    /// Same scheme as BinaryClassificationData14 plus Prop15; it lines up with a numberOfColumns of
    /// 16 in BuildAndTrain, which yields Prop1 to Prop15.
    /// </summary>
    public class BinaryClassificationData15 : BinaryClassificationData
    {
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
        [ColumnName("Prop12")]
        public float Prop12 { get; set; }
        [ColumnName("Prop13")]
        public float Prop13 { get; set; }
        [ColumnName("Prop14")]
        public float Prop14 { get; set; }
        /// <summary>
        /// The extra slot is the only difference from the fourteen-slot class, and its name must
        /// still follow the Prop{n} pattern for Concatenate to find it.
        /// </summary>
        [ColumnName("Prop15")]
        public float Prop15 { get; set; }
        /// <summary>
        /// Count 15 matches the fifteen ColumnName properties above; the label and the dictionary
        /// are handled as in the other widths.
        /// </summary>
        public BinaryClassificationData15(bool label, Dictionary<string, float> properties, List<MachineLearningColumnMapping> mappings)
        {
            Count = 15;
            Label = label;
            InitializeData(properties, mappings);
        }

        /// <summary>
        /// Accepts InternalIndex 1 to 15, so index 15, which the fourteen-slot class rejects, lands
        /// in Prop15 here.
        /// </summary>
        protected override void AssignProperty(MachineLearningColumnMapping mapping, Dictionary<string, float> properties)
        {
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
                case 12:
                    Prop12 = properties[mapping.ColumnName];
                    break;
                case 13:
                    Prop13 = properties[mapping.ColumnName];
                    break;
                case 14:
                    Prop14 = properties[mapping.ColumnName];
                    break;
                case 15:
                    Prop15 = properties[mapping.ColumnName];
                    break;
                // An index of 16 or more, or 0, throws here.
                default:
                    throw new Exception("Invalid index for the mapping");
            }
        }
    }

    /// <summary>
    /// Smallest width: two slots, matching the Prop1 and Prop2 list that BuildAndTrain builds when
    /// numberOfColumns is 3.
    /// </summary>
    public class BinaryClassificationData2 : BinaryClassificationData
    {
        [ColumnName("Prop1")]
        public float Prop1 { get; set; }
        [ColumnName("Prop2")]
        public float Prop2 { get; set; }
        /// <summary>
        /// Sets Count to 2; any mapping whose InternalIndex is not 1 or 2 makes AssignProperty
        /// throw.
        /// </summary>
        public BinaryClassificationData2(bool label, Dictionary<string, float> properties, List<MachineLearningColumnMapping> mappings)
        {
            Count = 2;
            Label = label;
            InitializeData(properties, mappings);
        }

        /// <summary>
        /// Example: a mapping with InternalIndex 2 copies its dictionary value into Prop2, and if
        /// no mapping uses index 1, Prop1 stays 0.
        /// </summary>
        protected override void AssignProperty(MachineLearningColumnMapping mapping, Dictionary<string, float> properties)
        {
            switch (mapping.InternalIndex)
            {
                case 1:
                    Prop1 = properties[mapping.ColumnName];
                    break;
                case 2:
                    Prop2 = properties[mapping.ColumnName];
                    break;
                // With only two slots, an InternalIndex of 3 already throws here.
                default:
                    throw new Exception("Invalid index for the mapping");
            }
        }
    }

    /// <summary>
    /// Three slots; pairs with numberOfColumns 4 in BuildAndTrain, whose loop then yields Prop1,
    /// Prop2 and Prop3.
    /// </summary>
    public class BinaryClassificationData3 : BinaryClassificationData
    {
        [ColumnName("Prop1")]
        public float Prop1 { get; set; }
        [ColumnName("Prop2")]
        public float Prop2 { get; set; }
        [ColumnName("Prop3")]
        public float Prop3 { get; set; }
        /// <summary>
        /// Count 3 is recorded before InitializeData, as in every width.
        /// </summary>
        public BinaryClassificationData3(bool label, Dictionary<string, float> properties, List<MachineLearningColumnMapping> mappings)
        {
            Count = 3;
            Label = label;
            InitializeData(properties, mappings);
        }

        /// <summary>
        /// Example: mappings with InternalIndex 1 and 3 fill Prop1 and Prop3, while Prop2 stays 0
        /// unless some mapping has index 2.
        /// </summary>
        protected override void AssignProperty(MachineLearningColumnMapping mapping, Dictionary<string, float> properties)
        {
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
                // Index 4 and above, or 0, throws.
                default:
                    throw new Exception("Invalid index for the mapping");
            }
        }
    }

    /// <summary>
    /// Four slots; pairs with numberOfColumns 5 in BuildAndTrain.
    /// </summary>
    public class BinaryClassificationData4 : BinaryClassificationData
    {
        [ColumnName("Prop1")]
        public float Prop1 { get; set; }
        [ColumnName("Prop2")]
        public float Prop2 { get; set; }
        [ColumnName("Prop3")]
        public float Prop3 { get; set; }
        [ColumnName("Prop4")]
        public float Prop4 { get; set; }
        /// <summary>
        /// Count 4 bounds the valid InternalIndex range to 1 through 4.
        /// </summary>
        public BinaryClassificationData4(bool label, Dictionary<string, float> properties, List<MachineLearningColumnMapping> mappings)
        {
            Count = 4;
            Label = label;
            InitializeData(properties, mappings);
        }

        /// <summary>
        /// Each case reads the dictionary by the mapping's ColumnName, not by the Prop name, so the
        /// source name and the target slot can differ; for example, index 4 with key k writes
        /// properties[k] into Prop4.
        /// </summary>
        protected override void AssignProperty(MachineLearningColumnMapping mapping, Dictionary<string, float> properties)
        {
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
                // Reached for any InternalIndex outside 1 to 4.
                default:
                    throw new Exception("Invalid index for the mapping");
            }
        }
    }

    /// <summary>
    /// Five slots; pairs with numberOfColumns 6, whose loop yields Prop1 to Prop5.
    /// </summary>
    public class BinaryClassificationData5 : BinaryClassificationData
    {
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
        /// <summary>
        /// Count is 5, and the valid InternalIndex values are 1 to 5.
        /// </summary>
        public BinaryClassificationData5(bool label, Dictionary<string, float> properties, List<MachineLearningColumnMapping> mappings)
        {
            Count = 5;
            Label = label;
            InitializeData(properties, mappings);
        }

        /// <summary>
        /// Two mappings that share an InternalIndex write the same slot, and whichever is handled
        /// last wins.
        /// </summary>
        protected override void AssignProperty(MachineLearningColumnMapping mapping, Dictionary<string, float> properties)
        {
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
                // An index of 6 or more, or 0, throws.
                default:
                    throw new Exception("Invalid index for the mapping");
            }
        }
    }

    /// <summary>
    /// Six slots; pairs with numberOfColumns 7 in BuildAndTrain.
    /// </summary>
    public class BinaryClassificationData6 : BinaryClassificationData
    {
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
        /// <summary>
        /// Count 6; mappings may use InternalIndex 1 through 6.
        /// </summary>
        public BinaryClassificationData6(bool label, Dictionary<string, float> properties, List<MachineLearningColumnMapping> mappings)
        {
            Count = 6;
            Label = label;
            InitializeData(properties, mappings);
        }

        /// <summary>
        /// Example: a mapping with InternalIndex 6 and ColumnName k sets Prop6 to properties[k],
        /// and the float value is copied into the slot.
        /// </summary>
        protected override void AssignProperty(MachineLearningColumnMapping mapping, Dictionary<string, float> properties)
        {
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
                // Any other index, including 7, throws.
                default:
                    throw new Exception("Invalid index for the mapping");
            }
        }
    }

    /// <summary>
    /// Seven slots; pairs with numberOfColumns 8, whose loop yields Prop1 to Prop7.
    /// </summary>
    public class BinaryClassificationData7 : BinaryClassificationData
    {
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
        /// <summary>
        /// Count 7; InternalIndex values 1 to 7 are valid.
        /// </summary>
        public BinaryClassificationData7(bool label, Dictionary<string, float> properties, List<MachineLearningColumnMapping> mappings)
        {
            Count = 7;
            Label = label;
            InitializeData(properties, mappings);
        }

        /// <summary>
        /// Each case reads properties[mapping.ColumnName], so a missing key throws from the indexer
        /// before any slot changes.
        /// </summary>
        protected override void AssignProperty(MachineLearningColumnMapping mapping, Dictionary<string, float> properties)
        {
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
                // An index of 8 or more, or 0, throws.
                default:
                    throw new Exception("Invalid index for the mapping");
            }
        }
    }

    /// <summary>
    /// Eight slots; pairs with numberOfColumns 9 in BuildAndTrain.
    /// </summary>
    public class BinaryClassificationData8 : BinaryClassificationData
    {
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
        /// <summary>
        /// Count 8; mappings may use InternalIndex 1 through 8.
        /// </summary>
        public BinaryClassificationData8(bool label, Dictionary<string, float> properties, List<MachineLearningColumnMapping> mappings)
        {
            Count = 8;
            Label = label;
            InitializeData(properties, mappings);
        }

        /// <summary>
        /// Example: InternalIndex 8 with key k writes properties[k] into Prop8, and no other slot
        /// is touched by that call.
        /// </summary>
        protected override void AssignProperty(MachineLearningColumnMapping mapping, Dictionary<string, float> properties)
        {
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
                // Reached for any index outside 1 to 8.
                default:
                    throw new Exception("Invalid index for the mapping");
            }
        }
    }

    /// <summary>
    /// Nine slots; pairs with numberOfColumns 10, whose loop yields Prop1 to Prop9.
    /// </summary>
    public class BinaryClassificationData9 : BinaryClassificationData
    {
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
        /// <summary>
        /// Count 9; valid InternalIndex values run from 1 to 9.
        /// </summary>
        public BinaryClassificationData9(bool label, Dictionary<string, float> properties, List<MachineLearningColumnMapping> mappings)
        {
            Count = 9;
            Label = label;
            InitializeData(properties, mappings);
        }

        /// <summary>
        /// Example: InternalIndex 9 with key k sets Prop9 to properties[k], and a repeated index 9
        /// overwrites that value.
        /// </summary>
        protected override void AssignProperty(MachineLearningColumnMapping mapping, Dictionary<string, float> properties)
        {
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
                // An index of 10 or more, or 0, throws here, which ends the set of widths with the
                // same guard as every other class.
                default:
                    throw new Exception("Invalid index for the mapping");
            }
        }
    }
}
