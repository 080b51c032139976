/*
 * Implements the string functions of the rules language as static methods that each take a params
 * object array and return a boxed result. Every method follows the same steps. It rejects a wrong
 * argument count with an ArgumentException, turns each text argument into a string through
 * ToString, and rejects a null text with an ArgumentException. Only then does it run one .NET
 * string or Regex operation. The attributes above each method hold its function name, return type,
 * parameter list, category and examples. The methods share no state, so they can be called in any
 * order.
 */
using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;
using System;
using System.Text.RegularExpressions;

namespace Aldator.Modules.DigitalTwin.RulesEngine.ModelParser.Functions
{
    /// <summary>
    /// The string functions class.
    /// </summary>
    internal class StringFunctions
    {
        /// <summary>
        /// Verifies if a string contains another.
        /// </summary>
        /// <param name="parameters">Three parameters: string to match, string to seek and whether the case should be ignored.</param>
        /// <returns>A boolean indicating the result of the operation.</returns>
        /// <exception cref="ArgumentException"></exception>
        [Name("CONTAINS")]
        [ReturnType(ResolutionType.Boolean)]
        [Description("Returns true if the first string contains the second string.")]
        [Parameter("text", ResolutionType.String, "The string that may contain the string to seek.")]
        [Parameter("match", ResolutionType.String, "The string to seek.")]
        [Parameter("ignoreCase", ResolutionType.Boolean, "True if search ignores the case.")]
        [Category(FunctionCategory.Strings)]
        [Example("CONTAINS(\"HELLO Everyone\", \"he\", false)", "false")]
        [Example("CONTAINS(\"HELLO Everyone\", \"hE\", true)", "true")]
        [Example("CONTAINS(\"HELLO Everyone\", \"HE\", false)", "true")]
        [Example("CONTAINS(\"HELLO Everyone\", \"HE\", true)", "true")]
        public static object StrContains(params object[] parameters)
        {
            // The count must match exactly and no argument is optional, so CONTAINS with two
            // values throws even though the third only picks the kind of comparison.
            if (parameters.Length != 3)
            {
                throw new ArgumentException("The function takes 3 parameters");
            }

            // The null-conditional ToString lets a non-string value be searched as text, so the
            // integer 123 becomes "123". A null argument stays null and is rejected below.
            var target = parameters[0]?.ToString();
            var search = parameters[1]?.ToString();
            // This conversion runs before the null checks. Convert.ToBoolean maps null to false
            // and any nonzero number to true. It parses "true" and "false" ignoring case, and any
            // other string throws FormatException rather than ArgumentException.
            var ignoreCase = Convert.ToBoolean(parameters[2]);

            if (target == null)
            {
                throw new ArgumentException("The string to search cannot be null.");
            }

            if (search == null)
            {
                throw new ArgumentException("The match pattern to seek cannot be null.");
            }

            if (ignoreCase)
            {
                // The ignore-case path uses invariant culture rules, while the path below is
                // ordinal, so the two can differ beyond letter case for characters that culture
                // rules treat as equal. An empty search string is found at index 0, which gives
                // true.
                return target.IndexOf(search, StringComparison.InvariantCultureIgnoreCase) != -1;
            }

            // This comparison is ordinal and case-sensitive. CONTAINS("HELLO Everyone", "he",
            // false) is false because only "HE" appears. An empty search string also yields true
            // here.
            return target.Contains(search);
        }

        /// <summary>
        /// Returns the length of a string.
        /// </summary>
        /// <param name="parameters">Only parameter: string to get the length of.</param>
        /// <returns>A number indicating the length.</returns>
        /// <exception cref="ArgumentException"></exception>
        [Name("LEN")]
        [ReturnType(ResolutionType.Number)]
        [Description("Returns the number of characters in the provided string.")]
        [Parameter("text", ResolutionType.String, "The string to get the length of.")]
        [Category(FunctionCategory.Strings)]
        [Example("LEN(\"This is great\")", "13")]
        [Example("LEN(\"This is great!!\")", "15")]
        public static object StrLength(params object[] parameters)
        {
            if (parameters.Length != 1)
            {
                throw new ArgumentException("The function takes 1 parameter");
            }

            // A non-string value is measured by its ToString text, so an integer argument 12345
            // gives 5.
            var target = parameters[0]?.ToString();
            if (target == null)
            {
                throw new ArgumentException("The provided string cannot be null");
            }

            // Length counts UTF-16 code units, so a character outside the Basic Multilingual
            // Plane, such as many emoji, counts as 2. The result is a boxed int, not a double.
            return target.Length;
        }

        /// <summary>
        /// Returns a string converted to uppercase.
        /// </summary>
        /// <param name="parameters">Only parameter: string to convert to uppercase.</param>
        /// <returns>A string in upper case.</returns>
        /// <exception cref="ArgumentException"></exception>
        [Name("UPPER")]
        [ReturnType(ResolutionType.String)]
        [Description("Returns the provided string converted to uppercase.")]
        [Parameter("text", ResolutionType.String, "The string to convert to uppercase.")]
        [Category(FunctionCategory.Strings)]
        [Example("UPPER(\"Hello\")", "HELLO")]
        [Example("UPPER(\"GREAT JOB!\")", "GREAT JOB!")]
        [Example("UPPER(\"Great job!!!\")", "GREAT JOB!!!")]
        public static object ToUpper(params object[] parameters)
        {
            if (parameters.Length != 1)
            {
                throw new ArgumentException("The function takes 1 parameter");
            }

            var target = parameters[0]?.ToString();
            if (target == null)
            {
                throw new ArgumentException("The string to convert to upper case cannot be null");
            }

            return target.ToUpper();
        }

        /// <summary>
        /// Returns a string converted to lowercase.
        /// </summary>
        /// <param name="parameters">Only parameter: string to convert to lowercase.</param>
        /// <returns>A string in lower case.</returns>
        /// <exception cref="ArgumentException"></exception>
        [Name("LOWER")]
        [ReturnType(ResolutionType.String)]
        [Description("Returns the provided string converted to lowercase.")]
        [Parameter("text", ResolutionType.String, "The string to convert to lowercase.")]
        [Category(FunctionCategory.Strings)]
        [Example("LOWER(\"Hello!\")", "hello!")]
        [Example("LOWER(\"this is great\")", "this is great")]
        [Example("LOWER(\"HelLO EVERyone\")", "hello everyone")]
        public static object ToLower(params object[] parameters)
        {
            if (parameters.Length != 1)
            {
                throw new ArgumentException("The function takes 1 parameter");
            }

            var target = parameters[0]?.ToString();
            if (target == null)
            {
                throw new ArgumentException("The string to convert to lower case cannot be null");
            }

            // Like ToUpper above, this lowering follows the current culture's casing rules.
            return target.ToLower();
        }

        /// <summary>
        /// Returns the substring after a match in a string.
        /// </summary>
        /// <param name="parameters">Two parameters: source string and match string.</param>
        /// <returns>A string resulting from the operation.</returns>
        /// <exception cref="ArgumentException"></exception>
        [Name("SUBSTRING_AFTER")]
        [ReturnType(ResolutionType.String)]
        [Description("Returns the substring of the provided string after the match of the string to match (see Remarks).")]
        [Parameter("source", ResolutionType.String, "The string to get a substring of.")]
        [Parameter("match", ResolutionType.String, "The string to match.")]
        [Category(FunctionCategory.Strings)]
        [Example("SUBSTRING_AFTER(\"Hello everyone\", \"ever\")", "yone")]
        [Example("SUBSTRING_AFTER(\"Hello everyone\", \"sam\")", "Hello everyone")]
        [Remarks("If there's no match in the source, the function returns the original string.")]
        public static object SubstringAfter(params object[] parameters)
        {
            if (parameters.Length != 2)
            {
                throw new ArgumentException("The function takes 2 parameters");
            }

            var source = parameters[0]?.ToString();
            var match = parameters[1]?.ToString();

            if (source == null)
            {
                throw new ArgumentException("The string to get a substring of cannot be null");
            }

            if (match == null)
            {
                throw new ArgumentException("The string to seek cannot be null");
            }

            // This IndexOf overload uses current-culture comparison and finds only the first
            // occurrence. For source "Hello everyone" and match "ever", the position is 6, and 6 +
            // 4 = 10 leaves "yone".
            var position = source.IndexOf(match);
            if (position != -1)
            {
                // An empty match is found at position 0, so the whole source is returned. A match
                // that ends the source yields an empty string.
                return source.Substring(position + match.Length);
            }

            // With no match, the source is returned unchanged, not an empty string.
            return source;
        }

        /// <summary>
        /// Returns the substring before a match in a string.
        /// </summary>
        /// <param name="parameters">Two parameters: source string and match string.</param>
        /// <returns>A string resulting from the operation.</returns>
        /// <exception cref="ArgumentException"></exception>
        [Name("SUBSTRING_BEFORE")]
        [ReturnType(ResolutionType.String)]
        [Description("Returns the substring of the provided string before the match of the string to match (see Remarks).")]
        [Parameter("source", ResolutionType.String, "The string to get a substring of.")]
        [Parameter("match", ResolutionType.String, "The string to match.")]
        [Category(FunctionCategory.Strings)]
        [Example("SUBSTRING_BEFORE(\"Hello everyone\", \"ever\")", "Hello")]
        [Example("SUBSTRING_BEFORE(\"Hello everyone\", \"joe\")", "Hello everyone")]
        [Remarks("If there's no match in the source, the function returns the original string.")]
        public static object SubstringBefore(params object[] parameters)
        {
            if (parameters.Length != 2)
            {
                throw new ArgumentException("The function takes 2 parameters");
            }

            var source = parameters[0]?.ToString();
            var match = parameters[1]?.ToString();

            if (source == null)
            {
                throw new ArgumentException("The string to get a substring of cannot be null");
            }

            if (match == null)
            {
                throw new ArgumentException("The string to seek cannot be null");
            }

            // This finds the first occurrence only, using current-culture comparison. For "Hello
            // everyone" and "ever", the position is 6, so Substring(0, 6) keeps the six characters
            // "Hello ", including the space before the match.
            var position = source.IndexOf(match);
            if (position != -1)
            {
                // An empty match sits at position 0 and so produces an empty string, whereas
                // SUBSTRING_AFTER returns the whole source for the same input.
                return source.Substring(0, position);
            }

            return source;
        }

        /// <summary>
        /// Returns a new string in which all of the occurrences of a match are replaced with a new string.
        /// </summary>
        /// <param name="parameters">Three parameters: source string, match string and replacement string.</param>
        /// <returns>A string resulting from the operation.</returns>
        /// <exception cref="ArgumentException"></exception>
        [Name("REPLACE")]
        [ReturnType(ResolutionType.String)]
        [Description("Returns a new string in which all occurrences of the provided pattern in the provided string are replaced with the provided replacement.")]
        [Parameter("source", ResolutionType.String, "The string to search.")]
        [Parameter("match", ResolutionType.String, "The string to replace.")]
        [Parameter("replacement", ResolutionType.String, "The string to replace with.")]
        [Category(FunctionCategory.Strings)]
        [Example("REPLACE(\"Hello Thomas\", \"Thomas\", \"Emilie\")", "Hello Emilie")]
        public static object Replace(params object[] parameters)
        {
            if (parameters.Length != 3)
            {
                throw new ArgumentException("The function takes 3 parameters");
            }

            var source = parameters[0]?.ToString();
            var match = parameters[1]?.ToString();
            var replacement = parameters[2]?.ToString();

            if (source == null)
            {
                throw new ArgumentException("The string to get a substring of cannot be null");
            }

            if (match == null)
            {
                throw new ArgumentException("The pattern to match cannot be null");
            }

            if (replacement == null)
            {
                throw new ArgumentException("The replacement string cannot be null");
            }

            // string.Replace is ordinal and case-sensitive. It replaces every occurrence, scanning
            // left to right without overlap, so replacing "aa" with "b" in "aaa" gives "ba". An
            // empty match throws ArgumentException from .NET, and an empty replacement deletes the
            // occurrences.
            return source.Replace(match, replacement);
        }

        /// <summary>
        /// Returns true if a string starts with another.
        /// </summary>
        /// <param name="parameters">Three parameters: source string, match string and ignoreCase boolean.</param>
        /// <returns>A boolean indicating the operation result.</returns>
        /// <exception cref="ArgumentException"></exception>
        [Name("STARTS_WITH")]
        [ReturnType(ResolutionType.Boolean)]
        [Description("Returns true if the first string starts with all the characters of the second string.")]
        [Parameter("source", ResolutionType.String, "The string to search.")]
        [Parameter("match", ResolutionType.String, "The string to match.")]
        [Parameter("ignoreCase", ResolutionType.Boolean, "Pass true if the case doesn't matter, false otherwise.")]
        [Category(FunctionCategory.Strings)]
        [Example("STARTS_WITH(\"Hello\", \"he\", true)", "true")]
        [Example("STARTS_WITH(\"Hello\", \"he\", false)", "false")]
        [Remarks("STARTS_WITH(\"Hello\", \"he\", true) returns true because the different case is ignored, but STARTS_WITH(\"Hello\", \"he\", false) returns false.")]
        public static object StartsWith(params object[] parameters)
        {
            if (parameters.Length != 3)
            {
                throw new ArgumentException("The function takes 3 parameters");
            }

            var source = parameters[0]?.ToString();
            var match = parameters[1]?.ToString();
            // This uses the same conversion as CONTAINS: null becomes false, and an unparsable
            // string throws FormatException.
            var ignoreCase = Convert.ToBoolean(parameters[2]);

            if (source == null)
            {
                throw new ArgumentException("The string to search cannot be null");
            }

            if (match == null)
            {
                throw new ArgumentException("The string to match cannot be null");
            }

            if (ignoreCase == true)
            {
                // The comparison uses invariant culture and ignores case, so STARTS_WITH("Hello",
                // "he", true) is true. An empty match returns true.
                return source.StartsWith(match, StringComparison.InvariantCultureIgnoreCase);
            }

            // This overload compares with the current culture and is case-sensitive, so "he" does
            // not start "Hello". Unlike the case-sensitive CONTAINS path, it is not ordinal.
            return source.StartsWith(match);
        }

        /// <summary>
        /// Returns true if a string ends with another.
        /// </summary>
        /// <param name="parameters">Three parameters: source string, match string and ignoreCase boolean.</param>
        /// <returns>A boolean indicating the operation result.</returns>
        /// <exception cref="ArgumentException"></exception>
        [Name("ENDS_WITH")]
        [ReturnType(ResolutionType.Boolean)]
        [Description("Returns true if the first string ends with all the characters of the second string.")]
        [Parameter("source", ResolutionType.String, "The string to search.")]
        [Parameter("match", ResolutionType.String, "The string to match.")]
        [Parameter("ignoreCase", ResolutionType.Boolean, "Pass true if the case doesn't matter, false otherwise.")]
        [Category(FunctionCategory.Strings)]
        [Example("ENDS_WITH(\"Hello\", \"lo\", true)", "true")]
        [Example("ENDS_WITH(\"Hello\", \"LO\", true)", "true")]
        [Example("ENDS_WITH(\"Hello\", \"great\", true)", "false")]
        [Remarks("ENDS_WITH(\"Hello\", \"LO\", true) returns trye because the different case is ignored. ENDS_WITH(\"Hello\", \"LO\", false) would return false.")]
        public static object EndsWith(params object[] parameters)
        {
            if (parameters.Length != 3)
            {
                throw new ArgumentException("The function takes 3 parameters");
            }

            var source = parameters[0]?.ToString();
            var match = parameters[1]?.ToString();
            var ignoreCase = Convert.ToBoolean(parameters[2]);

            if (source == null)
            {
                throw new ArgumentException("The string to search cannot be null");
            }

            if (match == null)
            {
                throw new ArgumentException("The string to match cannot be null");
            }

            if (ignoreCase == true)
            {
                // This mirrors STARTS_WITH. ENDS_WITH("Hello", "LO", true) compares the last two
                // characters "lo" with "LO" ignoring case and returns true.
                return source.EndsWith(match, StringComparison.InvariantCultureIgnoreCase);
            }

            // The comparison is current-culture and case-sensitive, and an empty match returns
            // true.
            return source.EndsWith(match);
        }

        /// <summary>
        /// Returns true if a string matches a given pattern.
        /// </summary>
        /// <param name="parameters">Two parameters: the source string and the matching pattern.</param>
        /// <returns>A boolean indicating whether the string matches the pattern.</returns>
        /// <exception cref="ArgumentException"></exception>
        [Name("MATCHES")]
        [ReturnType(ResolutionType.Boolean)]
        [Description("Returns true if the string matches the provided regex pattern.")]
        [Parameter("source", ResolutionType.String, "The string to search.")]
        [Parameter("pattern", ResolutionType.String, "The regex pattern to match.")]
        [Category(FunctionCategory.Strings)]
        [Example("MATCHES(\"Version 1.2\", \"\\d.\\d\")", "true")]
        [Example("MATCHES(\"Version 2\", \"\\d.\\d\")", "false")]
        public static object Matches(params object[] parameters)
        {
            if (parameters.Length != 2)
            {
                throw new ArgumentException("The function takes 2 parameters");
            }

            var source = parameters[0]?.ToString();
            var pattern = parameters[1]?.ToString();

            if (source == null)
            {
                throw new ArgumentException("The string to search cannot be null");
            }

            if (pattern == null)
            {
                throw new ArgumentException("The pattern to match cannot be null");
            }

            // The pattern is built anew on every call with default options and no explicit
            // timeout. Matching is therefore case-sensitive, and its duration depends on both the
            // pattern and the input. An invalid pattern throws an ArgumentException from the Regex
            // constructor.
            var regex = new Regex(pattern);
            // IsMatch searches anywhere in the source rather than requiring the whole string to
            // match. "Version 1.2" matches \d.\d through "1.2", and because the unescaped dot
            // matches any character, "1x2" would match too.
            return regex.IsMatch(source);
        }
    }
}
