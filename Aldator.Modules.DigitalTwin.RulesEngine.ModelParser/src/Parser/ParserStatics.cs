/*
 * Entry points for tokenizing and parsing rule text for a given language version. ParseRule checks
 * that the model carries a version and builds a tokenizer for that version. It picks a parser,
 * loads the model's properties into it, tokenizes the rule text, and calls the parse method that
 * matches the rule type. The original rule text is then copied onto the result. GetTokens and
 * GetSchemaDefinition expose the tokenizing and schema steps on their own.
 */
using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;
using Aldator.Modules.DigitalTwin.RulesEngine.Common.Tokens;
using System;
using System.Collections.Generic;

namespace Aldator.Modules.DigitalTwin.RulesEngine.ModelParser.Parser;

public class ParserStatics
{
    /// <summary>
    /// Highest accepted language version; GetParser accepts any integer version at or below this
    /// value.
    /// </summary>
    public static int CurrentLanguageVersion = 2;

    public static ParsedRule Parse(ModelRule rule, RuleBasedModelDefinition modelDefinition,
        RuleType ruleType)
    {
        // ParseRule returns null when ruleType matches none of its three cases; the ! operator
        // only silences the compiler warning, so callers can still receive null.
        return ParseRule(rule, modelDefinition, ruleType)!;
    }


    /// <summary>
    /// Tokenizes the given input text. This returns a list of tokens that can be used to create a Rule.
    /// The list of tokens is created based on the language version provided.
    /// </summary>
    public static List<DslToken>? GetTokens(string text, string languageVersion)
    {
        if (string.IsNullOrEmpty(languageVersion))
        {
            throw new ArgumentNullException("Language Version is required to parse the rule");
        }

        var tokenizer = new Tokenizer();
        // The token definitions depend on the version, so the same text can tokenize differently
        // under different versions.
        tokenizer.InitializeTokenDefinitions(TokenDefinitionProvider.GetTokenDefinitions(languageVersion!));
        return tokenizer.Tokenize(text);
    }

    public static SchemaDefinition? GetSchemaDefinition(string languageVersion)
    {
        return GetParser(languageVersion!).GetSchemaDefinition();
    }

    #region internal functions
    private static ParsedRule? ParseRule(ModelRule rule, RuleBasedModelDefinition modelDefinition,
        RuleType ruleType)
    {
        if (string.IsNullOrEmpty(modelDefinition.LanguageVersion))
        {
            throw new ArgumentNullException("Language Version is required to parse the rule");
        }

        var tokenizer = new Tokenizer();
        tokenizer.InitializeTokenDefinitions(TokenDefinitionProvider.GetTokenDefinitions(modelDefinition.LanguageVersion!));

        var parser = GetParser(modelDefinition.LanguageVersion!);
        // Must run before any Parse call, because operand checks read the property maps filled
        // here.
        parser.InitializeProperties(modelDefinition);

        var tokens = tokenizer.Tokenize(rule.Text!);

        // only calling the relevant Parse method depending on the type of rule
        ParsedRule? parsedRule = null;
        // A rule type outside these three cases leaves parsedRule null, so no text is copied and
        // null is returned.
        switch (ruleType)
        {
            case RuleType.MessageRule:
                {
                    parsedRule = parser.Parse(rule.Name!, tokens);
                    break;
                }
            case RuleType.Timer:
                {
                    parsedRule = parser.ParseTimerRule(rule.Name!, tokens);
                    break;
                }
            case RuleType.Simulation:
                {
                    parsedRule = parser.ParseSimulationRule(rule.Name!, tokens);
                    break;
                }
        }

        // copy the original text to parserule
        if (parsedRule != null)
        {
            // Copied after parsing, so the parsers do not set this field themselves.
            parsedRule.OriginalRuleText = rule.Text;
        }

        return parsedRule;
    }

    private static ParserBase GetParser(string languageVersion)
    {
        if (string.IsNullOrEmpty(languageVersion))
        {
            throw new ArgumentNullException("Language Version is required to parse the rule");
        }

        ParserBase? parser = null;

        // Any integer version up to CurrentLanguageVersion, for example "1" or "2", gets
        // Parser_V2; a non-numeric value such as "v2", or a higher number such as "3", falls
        // through and throws.
        if (int.TryParse(languageVersion!, out var parsedVersion) && (parsedVersion <= CurrentLanguageVersion))
        {
            parser = new Parser_V2();
        }

        if (parser == null)
        {
            throw new ArgumentException("We do not support the provided language version");
        }

        return parser;
    }
    #endregion
}
