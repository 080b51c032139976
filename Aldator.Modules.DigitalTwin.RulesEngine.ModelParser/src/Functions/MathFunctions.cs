using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;

namespace Aldator.Modules.DigitalTwin.RulesEngine.ModelParser.Functions;

/// <summary>
/// Mathematical functions for use in Digital Twins.
/// </summary>
public class MathFunctions
{
    /// <summary>
    /// Calculates the square root of the given parameter.
    /// </summary>
    [Name("SQRT")]
    [ReturnType(ResolutionType.Number)]
    [Description("Returns the square root of a specified number.")]
    [Parameter("number", ResolutionType.Number, "The number to get a square root for")]
    [Category(FunctionCategory.Math)]
    [Example("SQRT(9)", "3")]
    [Remarks("If a positive number (or zero) is provided, the function returns the square root of that number. If a negative number is provided, NaN will be returned.")]
    public static object Sqrt(params object[] parameters)
    {
        if (parameters.Length != 1)
        {
            throw new ArgumentException("The function takes a parameter");
        }

        // Negative input is not rejected: Math.Sqrt(-4) yields NaN, while SQRT(9) gives 3.0 boxed
        // as a double.
        return Math.Sqrt(Convert.ToDouble(parameters[0]));
    }

    /// <summary>
    /// Finds the larger of two given parameters.
    /// </summary>
    [Name("MAX")]
    [ReturnType(ResolutionType.Number)]
    [Description("Returns the larger of two specified numbers.")]
    [Parameter("number1", ResolutionType.Number, "First number to compare.")]
    [Parameter("number2", ResolutionType.Number, "Second number to compare.")]
    [Category(FunctionCategory.Math)]
    [Example("MAX(14, 17.2)", "17.2")]
    [Example("MAX(-5, -6)", "-5")]
    public static object Max(params object[] parameters)
    {
        if (parameters.Length != 2)
        {
            throw new ArgumentException("The function takes 2 parameters");
        }
        // Both arguments become doubles before comparing, so MAX(14, 17.2) compares 14.0 with 17.2
        // and returns 17.2, and an integer input comes back as a double.
        double val1 = Convert.ToDouble(parameters[0]);
        double val2 = Convert.ToDouble(parameters[1]);
        // If either value is NaN, Math.Max returns NaN rather than the other number.
        return Math.Max(val1, val2);
    }

    /// <summary>
    /// Finds the smaller of two given parameters.
    /// </summary>
    [Name("MIN")]
    [ReturnType(ResolutionType.Number)]
    [Description("Returns the smaller of two specified numbers.")]
    [Parameter("number1", ResolutionType.Number, "First number to compare.")]
    [Parameter("number", ResolutionType.Number, "Second number to compare.")]
    [Category(FunctionCategory.Math)]
    [Example("MIN(89, 88)", "88")]
    [Example("MIN(-2, 3)", "-2")]
    public static object Min(params object[] parameters)
    {
        if (parameters.Length != 2)
        {
            throw new ArgumentException("The function takes 2 parameters");
        }
        double val1 = Convert.ToDouble(parameters[0]);
        double val2 = Convert.ToDouble(parameters[1]);
        // As in Max, a NaN argument makes the result NaN; MIN(-2, 3) gives -2.0.
        return Math.Min(val1, val2);
    }

    /// <summary>
    /// Round a number to the nearest digit given.
    /// </summary>
    [Name("ROUND")]
    [ReturnType(ResolutionType.Number)]
    [Description("Rounds a number to a specified number of fractional digits, and rounds midpoint values to the nearest even number.")]
    [Parameter("number1", ResolutionType.Number, "Number to be rounded.")]
    [Parameter("number2", ResolutionType.Number, "Number of fractional digits in the return value.")]
    [Category(FunctionCategory.Math)]
    [Example("ROUND(1.6278, 2)", "1.63")]
    [Example("ROUND(1.6278, 0)", "2")]
    [Remarks("The value of the digits argument can range from 0 to 15. The function will fail if a number outside of that range is provided.")]
    public static object Round(params object[] parameters)
    {
        if (parameters.Length != 2)
        {
            throw new ArgumentException("The function takes 2 parameters");
        }

        // Only FormatException is translated below. An argument of an unconvertible type still
        // throws InvalidCastException, and a digits value outside 0 to 15 makes Math.Round throw
        // ArgumentOutOfRangeException, both unchanged.
        try
        {
            double value = Convert.ToDouble(parameters[0]);
            // Convert.ToInt32 rounds a fractional digits value to the nearest even integer instead
            // of failing, so 2.5 becomes 2 and 3.5 becomes 4.
            int digits = Convert.ToInt32(parameters[1]);

            // Math.Round with a digit count rounds midpoints to even, so ROUND(2.5, 0) gives 2 and
            // ROUND(3.5, 0) gives 4, while ROUND(1.6278, 2) gives 1.63.
            return Math.Round(value, digits);
        }
        catch (FormatException)
        {
            // A string argument that cannot be parsed as a number, such as "abc" in either
            // position, ends up here and is reported as a plain Exception carrying usage text.
            throw new Exception("The first parameter is any number, and the second parameter needs to be an integer number.");
        }
    }

    /// <summary>
    /// Given a number, determine the largest integral value less than or equal to the given parameter.
    /// </summary>
    [Name("FLOOR")]
    [ReturnType(ResolutionType.Number)]
    [Description("Returns the largest integral value less than or equal to the specified number.")]
    [Parameter("number", ResolutionType.Number, "Number to be rounded down.")]
    [Category(FunctionCategory.Math)]
    [Example("FLOOR(7.03)", "7")]
    [Example("FLOOR(7.64)", "7")]
    [Example("FLOOR(-1.12)", "-2")]
    public static object Floor(params object[] parameters)
    {
        if (parameters.Length != 1)
        {
            throw new ArgumentException("The function takes 1 parameter");
        }

        // Floor moves toward negative infinity, so -1.12 becomes -2, not -1; the result stays a
        // double.
        return Math.Floor(Convert.ToDouble(parameters[0]));
    }

    /// <summary>
    /// Given a number, determine the smallest integral value greater than or equal to the given parameter.
    /// </summary>
    [Name("CEILING")]
    [ReturnType(ResolutionType.Number)]
    [Description("Returns the smallest integral value greater than or equal to the specified number.")]
    [Parameter("number", ResolutionType.Number, "Number to be rounded up.")]
    [Category(FunctionCategory.Math)]
    [Example("CEILING(7.03)", "8")]
    [Example("CEILING(7.64)", "8")]
    [Example("CEILING(-1.12)", "-1")]
    public static object Ceiling(params object[] parameters)
    {
        if (parameters.Length != 1)
        {
            throw new ArgumentException("The function takes 1 parameter");
        }

        // Ceiling moves toward positive infinity, so -1.12 becomes -1 and 7.03 becomes 8.
        return Math.Ceiling(Convert.ToDouble(parameters[0]));
    }

    /// <summary>
    /// Get the absolute value of the given parameter.
    /// </summary>
    [Name("ABS")]
    [ReturnType(ResolutionType.Number)]
    [Description("Returns the absolute value of the specified number.")]
    [Parameter("number", ResolutionType.Number, "Number to get the absolute value for.")]
    [Category(FunctionCategory.Math)]
    [Example("ABS(0)", "0")]
    [Example("ABS(7.64)", "7.64")]
    [Example("ABS(-1.12)", "1.12")]
    public static object Abs(params object[] parameters)
    {
        if (parameters.Length != 1)
        {
            throw new ArgumentException("The function takes 1 parameter");
        }

        // On doubles Math.Abs only clears the sign, so -1.12 gives 1.12 and negative infinity
        // gives positive infinity.
        return Math.Abs(Convert.ToDouble(parameters[0]));
    }

    /// <summary>
    /// Get the natural log (base e) of the given parameter.
    /// </summary>
    [Name("LN")]
    [ReturnType(ResolutionType.Number)]
    [Description("Returns the natural logarithm (base e) of a specified number.")]
    [Parameter("number", ResolutionType.Number, "Number to get the logarithm for.")]
    [Category(FunctionCategory.Math)]
    [Example("LN(10)", "2.3025850929940459")]
    [Example("LN(1)", "0")]
    [Example("LN(14)", "2.6390573296152584")]
    public static object Log(params object[] parameters)
    {
        if (parameters.Length != 1)
        {
            throw new ArgumentException("The function takes 1 parameter");
        }

        // Math.Log is the natural logarithm: an input of 1 gives 0, 0 gives negative infinity, and
        // a negative input gives NaN.
        return Math.Log(Convert.ToDouble(parameters[0]));
    }

    /// <summary>
    /// Calculate e raised to the given power.
    /// </summary>
    [Name("EXP")]
    [ReturnType(ResolutionType.Number)]
    [Description("Returns e raised to the specified power.")]
    [Parameter("number", ResolutionType.Number, "Number representing the power to raise e.")]
    [Category(FunctionCategory.Math)]
    [Example("EXP(10)", "22026.465794806718")]
    [Example("EXP(0)", "1")]
    [Example("EXP(14)", "1202604.2841647768")]
    public static object Exp(params object[] parameters)
    {
        if (parameters.Length != 1)
        {
            throw new ArgumentException("The function takes 1 parameter");
        }

        // Results beyond the double range become positive infinity, which happens for inputs above
        // about 709.78; large negative inputs approach 0.
        return Math.Exp(Convert.ToDouble(parameters[0]));
    }

    /// <summary>
    /// Determines whether or not the given parameter is an even number.
    /// </summary>
    [Name("EVEN")]
    [ReturnType(ResolutionType.Boolean)]
    [Description("Returns true if the provided number is an even number (divisible by 2).")]
    [Parameter("number", ResolutionType.Number, "Number to be checked.")]
    [Category(FunctionCategory.Math)]
    [Example("EVEN(12)", "true")]
    [Example("EVEN(13)", "false")]
    [Example("EVEN(12.2)", "false")]
    public static object Even(params object[] parameters)
    {
        if (parameters.Length != 1)
        {
            throw new ArgumentException("The function takes 1 parameter");
        }

        double number = Convert.ToDouble(parameters[0]);
        // The double remainder keeps any fraction, so 12.2 % 2 is 0.2 and EVEN(12.2) is false. For
        // -4 the remainder is -0, which still equals 0, so -4 counts as even.
        return number % 2 == 0;
    }

    /// <summary>
    /// Determines whether or not the given parameter is an odd number.
    /// </summary>
    [Name("ODD")]
    [ReturnType(ResolutionType.Boolean)]
    [Description("Returns true if the provided number is an odd number (not divisible by 2).")]
    [Parameter("number", ResolutionType.Number, "Number to be checked.")]
    [Category(FunctionCategory.Math)]
    [Example("ODD(12)", "false")]
    [Example("ODD(13)", "true")]
    [Example("ODD(12.2)", "false")]
    public static object Odd(params object[] parameters)
    {
        if (parameters.Length != 1)
        {
            throw new ArgumentException("The function takes 1 parameter");
        }

        double evenNumber = Convert.ToDouble(parameters[0]);

        // A non-zero remainder after dividing by 1 filters out fractions: 12.2 % 1 is 0.2, so
        // false is returned. Infinity and NaN give a NaN remainder and also return false.
        if (evenNumber % 1 != 0)
        {
            return false;
        }

        // The remainder keeps the dividend's sign, so -3 % 2 is -1, which is not 0, and ODD(-3) is
        // true.
        return !(evenNumber % 2 == 0);
    }

    /// <summary>
    /// Gets the modulo of 2 given parameters.
    /// </summary>
    [Name("MODULO")]
    [ReturnType(ResolutionType.Number)]
    [Description("Returns the remainder after dividing the first number by the second one.")]
    [Parameter("number1", ResolutionType.Number, "Number to divide.")]
    [Parameter("number2", ResolutionType.Number, "Divisor.")]
    [Category(FunctionCategory.Math)]
    [Example("MODULO(152, 50)", "2")]
    [Example("MODULO(58, 3)", "1")]
    public static object Modulo(params object[] parameters)
    {
        if (parameters.Length != 2)
        {
            throw new ArgumentException("The function takes 2 parameters");
        }
        double dividend = Convert.ToDouble(parameters[0]);
        double divisor = Convert.ToDouble(parameters[1]);

        // The C# remainder takes the dividend's sign, not the divisor's: MODULO(152, 50) is 2 and
        // MODULO(-7, 3) is -1. A zero divisor gives NaN instead of throwing.
        return dividend % divisor;
    }

    /// <summary>
    /// Raises a number by a given power.
    /// </summary>
    [Name("POWER")]
    [ReturnType(ResolutionType.Number)]
    [Description("Returns the specified number raised to the specified power.")]
    [Parameter("number1", ResolutionType.Number, "Number to be raised to a power.")]
    [Parameter("number2", ResolutionType.Number, "Number that specifies a power.")]
    [Category(FunctionCategory.Math)]
    [Example("POWER(2, 8)", "256")]
    [Example("POWER(2, 10)", "1024")]
    [Example("POWER(3, 5)", "243")]
    public static object Power(params object[] parameters)
    {
        if (parameters.Length != 2)
        {
            throw new ArgumentException("The function takes 2 parameters");
        }
        double number = Convert.ToDouble(parameters[0]);
        double power = Convert.ToDouble(parameters[1]);

        // Math.Pow follows IEEE rules: POWER(2, 10) is 1024 and POWER(0, 0) is 1, while a negative
        // base with a fractional power, such as POWER(-8, 0.5), gives NaN.
        return Math.Pow(number, power);
    }
}
