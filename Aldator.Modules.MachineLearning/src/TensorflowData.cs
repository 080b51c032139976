/*
 * Turns a dictionary of named property values into a fixed-length float row for an imported ONNX
 * model, and gives ML.NET an empty typed view to fit that model against. GetData picks the row
 * class by the number of properties through Create, then copies each mapped value into the slot
 * named by its mapping's internal index. GetDataView and Create switch over the same ten sizes, so
 * the row filled for prediction matches the fitted schema only when the property count equals the
 * size used to build the view.
 */
using System;
using System.Collections.Generic;
using Aldator.Modules.Common;
using Microsoft.ML;
using Microsoft.ML.Data;

namespace Aldator.Modules.MachineLearning
{
    /// <summary>
    /// A row for an imported ONNX model: the property values in one "input_vector" column, in the
    /// order of the column mappings' internal indexes. One class per vector size (1 to 10).
    /// </summary>
    public abstract class TensorflowData : MachineLearningData
    {
        /// <summary>
        /// Returns the subclass's own input_vector array, not a copy, so GetData fills the row by
        /// writing through it without knowing the concrete type.
        /// </summary>
        internal abstract float[] Vector { get; }

        /// <summary>
        /// Throws if a mapped column is missing from properties, or (through Create) if properties
        /// holds fewer than 1 or more than 10 values. Mappings with InternalIndex -1 are skipped,
        /// and properties that no mapping names are not copied but still count toward the vector
        /// size.
        /// </summary>
        public static TensorflowData GetData(Dictionary<string, float> properties, List<MachineLearningColumnMapping> mappings)
        {
            // The row size comes from the dictionary's count, not from the mappings, so every
            // mapped InternalIndex must lie between 1 and properties.Count.
            var data = Create(properties.Count);
            foreach (var mapping in mappings)
            {
                if (mapping.InternalIndex != -1)
                {
                    if (!properties.TryGetValue(mapping.ColumnName, out var value))
                    {
                        throw new Exception("Missing property " + mapping.ColumnName + ".");
                    }

                    // Internal indexes are 1-based: with three properties, a mapping with
                    // InternalIndex 3 writes slot 2 of the three-slot vector.
                    data.Vector[mapping.InternalIndex - 1] = value;
                }
            }

            return data;
        }

        /// <summary>An empty view with the input schema of the given vector size, to fit the ONNX transform.</summary>
        public static IDataView GetDataView(MLContext mlContext, int size)
        {
            // Each case loads an empty list of the matching row class, so the view carries only
            // the schema: one input_vector column of that fixed length.
            switch (size)
            {
                case 1: return mlContext.Data.LoadFromEnumerable(new List<TensorflowData1>());
                case 2: return mlContext.Data.LoadFromEnumerable(new List<TensorflowData2>());
                case 3: return mlContext.Data.LoadFromEnumerable(new List<TensorflowData3>());
                case 4: return mlContext.Data.LoadFromEnumerable(new List<TensorflowData4>());
                case 5: return mlContext.Data.LoadFromEnumerable(new List<TensorflowData5>());
                case 6: return mlContext.Data.LoadFromEnumerable(new List<TensorflowData6>());
                case 7: return mlContext.Data.LoadFromEnumerable(new List<TensorflowData7>());
                case 8: return mlContext.Data.LoadFromEnumerable(new List<TensorflowData8>());
                case 9: return mlContext.Data.LoadFromEnumerable(new List<TensorflowData9>());
                case 10: return mlContext.Data.LoadFromEnumerable(new List<TensorflowData10>());
                default: throw new Exception("Unsupported number of input variables in Tensorflow model.");
            }
        }

        /// <summary>
        /// Each subclass constructor sets Count to the length of its vector, so Count always equals
        /// the size chosen here.
        /// </summary>
        private static TensorflowData Create(int size)
        {
            switch (size)
            {
                case 1: return new TensorflowData1();
                case 2: return new TensorflowData2();
                case 3: return new TensorflowData3();
                case 4: return new TensorflowData4();
                case 5: return new TensorflowData5();
                case 6: return new TensorflowData6();
                case 7: return new TensorflowData7();
                case 8: return new TensorflowData8();
                case 9: return new TensorflowData9();
                case 10: return new TensorflowData10();
                default: throw new Exception("The number of properties is not supported.");
            }
        }
    }

    /// <summary>
    /// The ten subclasses differ only in their length, so supporting another size needs a new class
    /// here and a new case in both switches.
    /// </summary>
    public class TensorflowData1 : TensorflowData
    {
        public TensorflowData1() { Count = 1; }

        /// <summary>
        /// VectorType fixes the column length in the schema ML.NET derives from the class; it has
        /// to equal the array length and the Count set in the constructor.
        /// </summary>
        [VectorType(1)]
        public float[] input_vector { get; set; } = new float[1];

        internal override float[] Vector => input_vector;
    }

    public class TensorflowData2 : TensorflowData
    {
        public TensorflowData2() { Count = 2; }

        [VectorType(2)]
        public float[] input_vector { get; set; } = new float[2];

        internal override float[] Vector => input_vector;
    }

    public class TensorflowData3 : TensorflowData
    {
        public TensorflowData3() { Count = 3; }

        [VectorType(3)]
        public float[] input_vector { get; set; } = new float[3];

        internal override float[] Vector => input_vector;
    }

    public class TensorflowData4 : TensorflowData
    {
        public TensorflowData4() { Count = 4; }

        [VectorType(4)]
        public float[] input_vector { get; set; } = new float[4];

        internal override float[] Vector => input_vector;
    }

    public class TensorflowData5 : TensorflowData
    {
        public TensorflowData5() { Count = 5; }

        [VectorType(5)]
        public float[] input_vector { get; set; } = new float[5];

        internal override float[] Vector => input_vector;
    }

    public class TensorflowData6 : TensorflowData
    {
        public TensorflowData6() { Count = 6; }

        [VectorType(6)]
        public float[] input_vector { get; set; } = new float[6];

        internal override float[] Vector => input_vector;
    }

    public class TensorflowData7 : TensorflowData
    {
        public TensorflowData7() { Count = 7; }

        [VectorType(7)]
        public float[] input_vector { get; set; } = new float[7];

        internal override float[] Vector => input_vector;
    }

    public class TensorflowData8 : TensorflowData
    {
        public TensorflowData8() { Count = 8; }

        [VectorType(8)]
        public float[] input_vector { get; set; } = new float[8];

        internal override float[] Vector => input_vector;
    }

    public class TensorflowData9 : TensorflowData
    {
        public TensorflowData9() { Count = 9; }

        [VectorType(9)]
        public float[] input_vector { get; set; } = new float[9];

        internal override float[] Vector => input_vector;
    }

    public class TensorflowData10 : TensorflowData
    {
        public TensorflowData10() { Count = 10; }

        [VectorType(10)]
        public float[] input_vector { get; set; } = new float[10];

        internal override float[] Vector => input_vector;
    }

    /// <summary>The output of an imported ONNX model: the anomaly probability.</summary>
    public class TensorflowDataOutput
    {
        /// <summary>
        /// Starts as an empty array rather than null, so a row the model has not filled reads as
        /// having no values.
        /// </summary>
        public float[] output_0 { get; set; } = Array.Empty<float>();
    }
}
