/*
 * Describes one deployment parameter with its constraints, default and entered value.
 * ValidateValue checks StringValue against the constraints that match Type. The deployment
 * configuration turns each failing property into an error message built from its Name, StringValue
 * and ConstraintDescription. It also writes each property into terraform.tfvars, quoted unless
 * Type is Number.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Aldator.GoogleCloud
{
    public class GoogleDeploymentProperty
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string AllowedPattern { get; set; } = string.Empty;
        public int? MaxLength { get; set; }
        public int? MinValue { get; set; }
        public int? MaxValue { get; set; }
        public string ConstraintDescription { get; set; }
        public string DefaultValue { get; set; }
        /// <summary>
        /// Starts empty, so an unset Number, String or Boolean property fails validation, while the
        /// tfvars writer substitutes DefaultValue for an empty value.
        /// </summary>
        public string StringValue { get; set; } = string.Empty;
        public PropertyType Type { get; set; }
        public List<string> AllowedValues { get; set; }

        /// <summary>
        /// Evaluates the validity of the current value based on its type and constraints defined in the object.
        /// </summary>
        /// <returns>Returns true if the value is valid according to the specified type and constraints; otherwise, returns false.</returns>
        public bool ValidateValue()
        {
            switch (Type)
            {
                case PropertyType.Number:
                    if (string.IsNullOrEmpty(StringValue))
                        return false;
                    int val = 0;
                    // Non-numeric text or a number outside the Int32 range fails here; for example
                    // "42" with MinValue 1 and MaxValue 100 passes both bounds checks.
                    if (!Int32.TryParse(StringValue, out val))
                        return false;
                    if (MinValue != null && val < MinValue)
                        return false;
                    if (MaxValue != null && val > MaxValue)
                        return false;
                    return true;
                case PropertyType.MultipleChoiceString:
                    if (!AllowedValues.Contains(StringValue))
                        return false;
                    return true;
                case PropertyType.String:
                    if (!string.IsNullOrEmpty(AllowedPattern))
                    {
                        // IsMatch is unanchored, so the pattern may match anywhere in the value
                        // unless it includes ^ and $.
                        var regex = new Regex(AllowedPattern);
                        if (!regex.IsMatch(StringValue ?? string.Empty))
                            return false;
                    }
                    if (MaxLength != null && StringValue != null && StringValue.Length > MaxLength)
                        return false;
                    // An empty value fails even when no pattern or length limit applies.
                    return !string.IsNullOrEmpty(StringValue);
                case PropertyType.Boolean:
                    // TryParse accepts "true" or "false" in any letter case; any other text fails.
                    return Boolean.TryParse(StringValue, out bool b);
                default:
                    return true;
            }
        }
    }
}
