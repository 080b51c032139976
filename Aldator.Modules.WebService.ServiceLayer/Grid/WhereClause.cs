/*
 * Compiles a where-clause text into a predicate over JSON objects. The constructor first splits
 * the text into tokens with one regular expression. A recursive-descent parser then turns the
 * tokens into nested delegates: ParseOr calls ParseAnd, which calls ParseNot, which calls
 * ParseComparison, so OR binds loosest and NOT tightest. Each comparison reads its property
 * case-insensitively, turns it into a plain value and compares it with the literal. The token list
 * and position are used only during construction; Matches afterwards just runs the built
 * predicate, and PropertyNames collects every compared name.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Aldator.Modules.WebService.ServiceLayer.Grid
{
    /// <summary>
    /// The where clause of a query or widget: comparisons <c>Property op value</c> (op one of
    /// = == != &lt;&gt; &lt; &lt;= &gt; &gt;=; value a number, a quoted text, true, false or null),
    /// joined by AND / OR (AND first), with NOT and parentheses. Names are case-insensitive.
    /// </summary>
    internal sealed class WhereClause
    {
        /// <summary>
        /// The groups are: s, a quoted text (single quotes with '' for a quote, or double quotes
        /// with no escape); op, a comparison, with the two-character operators tried first so
        /// '&lt;=' is not read as '&lt;'; p, a parenthesis; and w, any other run such as a name,
        /// number or keyword. Leading whitespace belongs to each match.
        /// </summary>
        private static readonly Regex _token = new(
            @"\s*(?:(?<s>'(?:[^']|'')*'|""[^""]*"")|(?<op><=|>=|<>|!=|==|=|<|>)|(?<p>[()])|(?<w>[^\s()<>=!'""]+))",
            RegexOptions.Compiled);

        private readonly List<string> _tokens = new();
        /// <summary>
        /// Index of the next token the parser reads.
        /// </summary>
        private int _pos;
        private readonly Func<JsonElement, bool> _predicate;

        /// <summary>The property names the clause compares.</summary>
        public HashSet<string> PropertyNames { get; } = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>Parses the clause; a FormatException tells what is wrong with it.</summary>
        public WhereClause(string? text)
        {
            text ??= string.Empty;
            int at = 0;
            // Stops once only whitespace is left, so trailing blanks produce no token.
            while (at < text.Length && !string.IsNullOrWhiteSpace(text.Substring(at)))
            {
                var m = _token.Match(text, at);
                // A match found further along means some text was skipped. For example, 'a = 1 !'
                // fails at '!', since no alternative takes a lone '!'.
                if (!m.Success || m.Index != at)
                {
                    throw new FormatException($"The where clause cannot be read at '{text.Substring(at).Trim()}'.");
                }
                _tokens.Add(m.Value.Trim());
                at += m.Length;
            }
            // An empty or blank clause matches every object.
            if (_tokens.Count == 0)
            {
                _predicate = _ => true;
                return;
            }
            _predicate = ParseOr();
            // ParseOr stops at a token it cannot use, such as a stray ')'. Any tokens left over
            // mean the clause goes on past where the grammar ends.
            if (_pos < _tokens.Count)
            {
                throw new FormatException($"The where clause has an unexpected '{_tokens[_pos]}'.");
            }
        }

        public bool Matches(JsonElement obj) => _predicate(obj);

        private string? Peek => _pos < _tokens.Count ? _tokens[_pos] : null;

        /// <summary>
        /// Throws when a comparison runs out of tokens, e.g. 'a =' ends right after the operator.
        /// </summary>
        private string Next() => _pos < _tokens.Count ? _tokens[_pos++] : throw new FormatException("The where clause ends too early.");

        private bool Accept(string word)
        {
            if (string.Equals(Peek, word, StringComparison.OrdinalIgnoreCase)) { _pos++; return true; }
            return false;
        }

        private Func<JsonElement, bool> ParseOr()
        {
            var left = ParseAnd();
            // Copying left into l before reassigning binds each lambda to the earlier predicate;
            // capturing left itself would make the delegate call itself. The chain is
            // left-associative and short-circuits.
            while (Accept("OR")) { var l = left; var r = ParseAnd(); left = o => l(o) || r(o); }
            return left;
        }

        private Func<JsonElement, bool> ParseAnd()
        {
            var left = ParseNot();
            while (Accept("AND")) { var l = left; var r = ParseNot(); left = o => l(o) && r(o); }
            return left;
        }

        private Func<JsonElement, bool> ParseNot()
        {
            // NOT takes only the next comparison or parenthesised group, so 'NOT a = 1 AND b = 2'
            // means '(NOT a = 1) AND b = 2'.
            if (Accept("NOT")) { var inner = ParseNot(); return o => !inner(o); }
            if (Accept("("))
            {
                var inner = ParseOr();
                if (!Accept(")")) throw new FormatException("The where clause misses a ')'.");
                return inner;
            }
            return ParseComparison();
        }

        private Func<JsonElement, bool> ParseComparison()
        {
            string property = Next();
            // A name starts with a letter or underscore, then may hold letters, digits,
            // underscores and dots. A dotted name is looked up as one property name, not as a
            // path.
            if (!Regex.IsMatch(property, @"^[A-Za-z_][\w.]*$"))
            {
                throw new FormatException($"'{property}' is not a property name.");
            }
            string op = Next();
            if (!Regex.IsMatch(op, "^(<=|>=|<>|!=|==|=|<|>)$"))
            {
                throw new FormatException($"'{op}' is not a comparison.");
            }
            // The literal is parsed once, at construction, and the predicate captures it.
            object? literal = ParseLiteral(Next());
            PropertyNames.Add(property);
            return o =>
            {
                // A missing property, or an object that is not a JSON object, compares as null.
                object? value = DeploymentGrid.TryGetProperty(o, property, out JsonElement v) ? DeploymentGrid.ToPlainValue(v) : null;
                int? cmp = Compare(value, literal);
                // When the values do not compare, cmp is null, so every operator yields false
                // except != and <>, which yield true.
                return op switch
                {
                    "=" or "==" => cmp == 0,
                    "!=" or "<>" => cmp != 0,
                    "<" => cmp < 0,
                    "<=" => cmp <= 0,
                    ">" => cmp > 0,
                    _ => cmp >= 0
                };
            };
        }

        private static object? ParseLiteral(string token)
        {
            // The tokenizer guarantees both quotes are present, so dropping the first and last
            // character leaves the text. For example, 'it''s' gives it's.
            if (token.StartsWith('\'')) return token.Substring(1, token.Length - 2).Replace("''", "'");
            if (token.StartsWith('"')) return token.Substring(1, token.Length - 2);
            if (string.Equals(token, "true", StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(token, "false", StringComparison.OrdinalIgnoreCase)) return false;
            if (string.Equals(token, "null", StringComparison.OrdinalIgnoreCase)) return null;
            // Uses the invariant culture with Float style, so '1.5' and '-2e3' parse, while '1,5'
            // fails and is reported as an unquoted value.
            if (decimal.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal d)) return d;
            throw new FormatException($"'{token}' is not a value; quote text values.");
        }

        /// <summary>Compares like with like; null only equals null, and values of other kinds do not compare.</summary>
        private static int? Compare(object? value, object? literal)
        {
            // Two nulls are equal (0). Null against a value gives null, so 'x = null' finds
            // objects without x.
            if (value == null || literal == null) return value == literal ? 0 : null;
            if (value is decimal a && literal is decimal b) return a.CompareTo(b);
            if (value is bool x && literal is bool y) return x.CompareTo(y);
            if (value is string s && literal is string t) return string.Compare(s, t, StringComparison.OrdinalIgnoreCase);
            // A text property holding a number compares numerically with a number literal, e.g.
            // "10" > 9 holds. A number property against a quoted literal does not compare.
            if (value is string n && literal is decimal m && decimal.TryParse(n, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal nv)) return nv.CompareTo(m);
            return null;
        }
    }
}
