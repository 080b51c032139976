using System.Text.RegularExpressions;

namespace Aldator.Azure
{
    public class VMAdminUserPasswordValidator
    {
        private static readonly Regex UppercaseRegex = new Regex("[A-Z]");
        private static readonly Regex LowercaseRegex = new Regex("[a-z]");
        private static readonly Regex DigitRegex = new Regex("[0-9]");
        private static readonly Regex SpecialRegex = new Regex(@"[^a-zA-Z0-9\s]", RegexOptions.Compiled);
        private static readonly Regex ValidCharsRegex = new Regex("^[\x20-\x7E]{8,123}$", RegexOptions.Compiled);

        /// <summary>
        /// Validates whether the supplied string is in the format of a suitable VM password. The
        /// following rules must be met:
        ///   Has to be between 8 and 123 characters long
        ///   Must use only ASCII printable characters (U+0020 to U+007E)
        /// and contain three of the following requirements:
        ///   Have lower characters;
        ///   Have upper characters;
        ///   Have a digit;
        ///   Have a special character. Special character is defined as any character that is not a
        ///   digit, letter, or space character.
        /// </summary>
        /// <param name="password">Password to check</param>
        /// <returns>True is password passes the above conditions, False otherwise</returns>
        public static bool Validate(string password)
        {
            if (string.IsNullOrEmpty(password))
                return false;

            if (!ValidCharsRegex.IsMatch(password))
                return false;

            var score = 0;
            if (UppercaseRegex.IsMatch(password))
                score++;

            if (LowercaseRegex.IsMatch(password))
                score++;

            if (DigitRegex.IsMatch(password))
                score++;

            if (SpecialRegex.IsMatch(password))
                score++;

            return score >= 3;
        }
    }
}
