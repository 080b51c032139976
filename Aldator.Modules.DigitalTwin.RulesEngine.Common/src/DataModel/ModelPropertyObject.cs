/*
 * Holds a typed property value as text and converts input into that type's text form. The
 * factories build an object with either a default or a converted value. TryAssign changes an
 * existing object only when the input parses, and Equals compares two objects by parsing both
 * sides according to their type.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    using System;

    public class ModelPropertyObject : IEquatable<ModelPropertyObject>
    {
        public ModelPropertyType Type { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// Defaults by type: Number gets "0.0", Boolean gets "False" from false.ToString(), String
        /// and DateTimeString get empty text, and NotDefined gets null.
        /// </summary>
        public static ModelPropertyObject CreateNewPropertyObject(ModelPropertyType type)
        {
            var result = new ModelPropertyObject()
            {
                Type = type
            };

            switch (type)
            {
                case ModelPropertyType.NotDefined:
                    result.Value = null;
                    break;

                case ModelPropertyType.Number:
                    result.Value = "0.0";
                    break;

                case ModelPropertyType.String:
                    result.Value = string.Empty;
                    break;

                case ModelPropertyType.Boolean:
                    result.Value = false.ToString();
                    break;

                case ModelPropertyType.DateTimeString:
                    result.Value = string.Empty;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Unlike TryAssign, this method never reports failure: null or unparsable input falls back
        /// to the type's default. For example, Number with "abc" gives "0.0", while Number with
        /// "007" parses to 7 and is stored as "7". DateTimeString text is stored without any check.
        /// </summary>
        public static ModelPropertyObject CreateNewPropertyObject(ModelPropertyType type, object value)
        {
            var result = new ModelPropertyObject()
            {
                Type = type
            };

            switch (type)
            {
                case ModelPropertyType.NotDefined:
                    result.Value = value?.ToString();
                    break;

                case ModelPropertyType.Number:
                    result.Value = value != null && double.TryParse(value.ToString(), out double double_value) ? double_value.ToString() : "0.0";
                    break;

                case ModelPropertyType.String:
                    result.Value = value != null ? value.ToString() : string.Empty;
                    break;

                case ModelPropertyType.Boolean:
                    result.Value = value != null && bool.TryParse(value.ToString(), out bool bool_value) ? bool_value.ToString() : false.ToString();
                    break;

                case ModelPropertyType.DateTimeString:
                    result.Value = value != null ? value.ToString() : string.Empty;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Returns false and leaves Value unchanged when the input is null or doesn't parse;
        /// NotDefined accepts anything, even null. DateTimeString keeps the caller's own text once
        /// it parses as a DateTimeOffset. Number and Boolean store the reformatted parse instead,
        /// so "TRUE" is stored as "True".
        /// </summary>
        public bool TryAssign(object value)
        {
            var success = false;
            switch (this.Type)
            {
                case ModelPropertyType.NotDefined:
                    this.Value = value?.ToString();
                    success = true;
                    break;

                case ModelPropertyType.Number:
                    double dbl = 0.0;
                    success = value != null && double.TryParse(value.ToString(), out dbl);
                    if (success)
                    {
                        this.Value = dbl.ToString();
                    }

                    break;

                case ModelPropertyType.String:
                    success = value != null;
                    if (success)
                    {
                        this.Value = value.ToString();
                    }

                    break;

                case ModelPropertyType.Boolean:
                    bool boolean = false;
                    success = value != null && bool.TryParse(value.ToString(), out boolean);
                    if (success)
                    {
                        this.Value = boolean.ToString();
                    }

                    break;
                case ModelPropertyType.DateTimeString:
                    success = value != null && DateTimeOffset.TryParse(value.ToString(), out DateTimeOffset timestamp);
                    if (success)
                    {
                        this.Value = value.ToString();
                    }

                    break;
            }

            return success;
        }

        public bool Equals(ModelPropertyObject other)
        {
            if (other == null)
            {
                return false;
            }

            if (this.Type != other.Type)
            {
                return false;
            }

            // An empty or null value equals only another empty or null value of the same type, and
            // no parsing is tried.
            if (string.IsNullOrEmpty(this.Value))
            {
                return string.IsNullOrEmpty(other.Value);
            }

            switch (this.Type)
            {
                // A non-empty NotDefined value never compares equal, even to the same text.
                case ModelPropertyType.NotDefined:
                    return false;

                case ModelPropertyType.Number:
                    // Parse throws if this side's text isn't a valid number, while bad text on the
                    // other side only yields false through TryParse. For example, "1" equals "01"
                    // because both parse to 1.
                    double thisDouble = double.Parse(this.Value);
                    return double.TryParse(other.Value, out double otherDouble) && thisDouble == otherDouble;

                case ModelPropertyType.String:
                    // string.Compare with two arguments uses culture-sensitive comparison, not
                    // ordinal equality.
                    return string.Compare(this.Value, other.Value) == 0;

                case ModelPropertyType.Boolean:
                    bool thisBool = bool.Parse(this.Value);
                    return bool.TryParse(other.Value, out bool otherBool) && thisBool == otherBool;

                case ModelPropertyType.DateTimeString:
                    // DateTimeOffset equality compares instants and ignores the offset, so the
                    // same moment written in two time zones is equal.
                    DateTimeOffset thisDateTimeOffset = DateTimeOffset.Parse(this.Value);
                    return DateTimeOffset.TryParse(other.Value, out DateTimeOffset otherDateTimeOffset) && thisDateTimeOffset == otherDateTimeOffset;
            }

            // Reached only for a Type outside the listed enum members.
            return true;
        }
    }
}
