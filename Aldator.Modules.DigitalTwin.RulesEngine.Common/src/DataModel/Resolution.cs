/*
 * Carries the outcome of resolving an expression or a function call. Type tells which typed field
 * holds the value, and the other fields keep their defaults. RulesEngineFunction fills one from a
 * function's return value and unpacks argument values by the same Type.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    using System.Collections.Generic;

    public class Resolution
    {
        /// <summary>
        /// Defaults are: Undefined type, not completed, false, 0, empty string, no property or
        /// action, no errors, and DateTimeOffset.MinValue in the universal "u" pattern, which is
        /// 0001-01-01 00:00:00Z.
        /// </summary>
        public Resolution()
        {
            this.Type = ResolutionType.Undefined;
            this.ActionResolution = null;
            this.BoolResolution = false;
            this.NumberResolution = 0;
            this.StringResolution = string.Empty;
            this.ErrorMessages = new List<string>();
            this.PropertyResolution = null;
            this.ResolutionCompletedSuccessfully = false;
            this.DateTimeResolution = System.DateTimeOffset.MinValue.ToString("u");
        }


        public ResolutionType Type { get; set; }

        public bool ResolutionCompletedSuccessfully { get; set; }

        public bool BoolResolution { get; set; }

        public double NumberResolution { get; set; }

        public string StringResolution { get; set; }

        public string DateTimeResolution { get; set; }

        public DslOperand PropertyResolution { get; set; }

        public object ActionResolution { get; set; }

        public List<string> ErrorMessages { get; set; }

        /// <summary>
        /// Returns null for Property, Action and Undefined, so callers that need those read
        /// PropertyResolution or ActionResolution directly.
        /// </summary>
        public object GetResolutionGenericValue()
        {
            switch (this.Type)
            {
                case ResolutionType.Boolean:
                    return this.BoolResolution;

                case ResolutionType.String:
                    return this.StringResolution;

                case ResolutionType.Number:
                    return this.NumberResolution;

                case ResolutionType.DateTimeString:
                    return this.DateTimeResolution;

                default:
                    return null;
            }
        }
    }
}
