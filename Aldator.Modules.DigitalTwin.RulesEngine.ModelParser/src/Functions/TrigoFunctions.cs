using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;
using System;

namespace Aldator.Modules.DigitalTwin.RulesEngine.ModelParser.Functions
{
    /// <summary>
    /// The trigonometry functions class.
    /// </summary>
    public class TrigoFunctions
    {
        /// <summary>
        /// Returns the cosine of the given angle.
        /// </summary>
        /// <param name="parameters">P1: an angle</param>
        /// <exception cref="ArgumentException"></exception>
        [Name("COS")]
        [ReturnType(ResolutionType.Number)]
        [Description("Returns the cosine of the provided angle.")]
        [Parameter("angle", ResolutionType.Number, "An angle, measured in radians.")]
        [Category(FunctionCategory.Math)]
        [Example("COS(1)", "0.54030230586813977")]
        public static Object Cos(params object[] parameters)
        {
            if (parameters.Length != 1)
            {
                throw new ArgumentException("The function takes a parameter");
            }

            return Math.Cos(Convert.ToDouble(parameters[0]));
        }

        /// <summary>
        /// Returns the sine of the given angle.
        /// </summary>
        /// <param name="parameters">P1: an angle</param>
        /// <exception cref="ArgumentException"></exception>
        [Name("SIN")]
        [ReturnType(ResolutionType.Number)]
        [Description("Returns the sine of the provided angle.")]
        [Parameter("angle", ResolutionType.Number, "An angle, measured in radians.")]
        [Category(FunctionCategory.Math)]
        [Example("SIN(1)", "0.8414709848078965")]
        public static Object Sin(params object[] parameters)
        {
            if (parameters.Length != 1)
            {
                throw new ArgumentException("The function takes a parameter");
            }

            return Math.Sin(Convert.ToDouble(parameters[0]));
        }
        /// <summary>
        /// Returns the tangent of the given angle.
        /// </summary>
        /// <param name="parameters">P1: an angle</param>
        /// <exception cref="ArgumentException"></exception>
        [Name("TAN")]
        [ReturnType(ResolutionType.Number)]
        [Description("Returns the tangent of the provided angle.")]
        [Parameter("angle", ResolutionType.Number, "An angle, measured in radians.")]
        [Category(FunctionCategory.Math)]
        [Example("TAN(1)", "1.5574077246549023")]
        public static Object Tan(params object[] parameters)
        {
            if (parameters.Length != 1)
            {
                throw new ArgumentException("The function takes a parameter");
            }

            return Math.Tan(Convert.ToDouble(parameters[0]));
        }
    }
}
