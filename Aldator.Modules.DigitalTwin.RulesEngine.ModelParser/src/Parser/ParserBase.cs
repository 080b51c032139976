/*
 * Turns DSL tokens into typed operands and action kinds, checking property names against a model
 * definition. InitializeProperties fills two name-to-type maps, one for instance properties and
 * one for incoming message properties. GetSimpleOperand and GetTypeOfMessageProperty read those
 * maps, so it must run before any parsing. The abstract Parse, ParseTimerRule and
 * ParseSimulationRule methods are implemented by concrete parsers, which use these helpers. Every
 * failure is raised as a ParsingException carrying the token position, the current rule name and
 * the offending value.
 */
using System;
using System.Collections.Generic;
using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;
using Aldator.Modules.DigitalTwin.RulesEngine.Common.Tokens;

namespace Aldator.Modules.DigitalTwin.RulesEngine.ModelParser.Parser;

/// <summary>
/// Base class for parsers that transform DSL tokens into a <see cref="ParsedRule"/>.
/// </summary>
public abstract class ParserBase
{
    /// <summary>
    /// Keyed by property name with the default case-sensitive comparer, so "Temp" and "temp" are
    /// different entries; it is empty until InitializeProperties runs.
    /// </summary>
    private Dictionary<string, ModelPropertyType> _modelProperties = new();
    private Dictionary<string, ModelPropertyType> _incomingProperties = new();
    /// <summary>
    /// Copied into each ParsingException thrown here so the error can name its rule; concrete
    /// parsers are expected to set it.
    /// </summary>
    protected string CurrentRuleName { get; set; } = string.Empty;

    /// <summary>
    /// Parses a set of tokens into a <see cref="ParsedRule"/> instance.
    /// </summary>
    public abstract ParsedRule Parse(string ruleName, List<DslToken> tokens);

    /// <summary>
    /// Parses tokens specific to the timer rule syntax.
    /// </summary>
    public abstract ParsedRule ParseTimerRule(string ruleName, List<DslToken> tokens);

    /// <summary>
    /// Parses tokens specific to the simulation rule syntax.
    /// </summary>
    public abstract ParsedRule ParseSimulationRule(string ruleName, List<DslToken> tokens);

    /// <summary>
    /// Returns the schema with supported operators, actions and keywords.
    /// </summary>
    public abstract SchemaDefinition? GetSchemaDefinition();

    /// <summary>
    /// Initializes internal dictionaries of model and message properties used by the parser.
    /// </summary>
    public void InitializeProperties(RuleBasedModelDefinition model)
    {
        // Both calls replace the maps entirely, so properties from a previously loaded model do
        // not carry over.
        _modelProperties = BuildDictionaryFromProperties(model.InstancePropertyDefinitions!);
        _incomingProperties = BuildDictionaryFromProperties(model.MessagePropertiesDefinition!.Incoming!);
    }

    private Dictionary<string, ModelPropertyType> BuildDictionaryFromProperties(List<ModelPropertyDefinition> propertyCollection)
    {
        var modelProperties = new Dictionary<string, ModelPropertyType>();
        foreach (var property in propertyCollection)
        {
            // Dictionary.Add throws on a duplicate or null name, so a model with two properties of
            // the same name fails here.
            modelProperties.Add(property.Name!, property.Type);
        }

        return modelProperties;
    }

    protected static DslAction GetActionType(DslToken? token)
    {
        if (token == null)
        {
            return DslAction.None;
        }

        // Lower-casing makes matching case-insensitive, so "SendToTwin" and "SENDTOTWIN" both map
        // to DslAction.SendToTwin; an unrecognised name gives None rather than an error.
        switch (token!.Value.ToLower())
        {
            case "sendtosource":
                return DslAction.SendToSource;
            case "sendtotwin":
                return DslAction.SendToTwin;
            case "logmessage":
                return DslAction.LogMessage;
            case "starttimer":
                return DslAction.StartTimer;
            case "stoptimer":
                return DslAction.StopTimer;
            default:
                return DslAction.None;
        }
    }

    /// <summary>
    /// Builds an operand from one token: instance and message property tokens fill PropertyName and
    /// a property type, and every other token becomes a literal. A null token yields null rather
    /// than an error.
    /// </summary>
    protected DslOperand? GetSimpleOperand(DslToken? token, RuleType ruleType)
    {
        if (token == null)
        {
            return null;
        }

        DslOperand operand = new();

        if (token.TokenType == TokenType.ModelPropertyIdentifier)
        {
            if (_modelProperties.ContainsKey(token.Value))
            {
                operand.PropertyName = token.Value;
                operand.Type = GetDslSupportedType(_modelProperties[token.Value], token.Position);
            }
            else
            {
                throw new ParsingException("Use a valid instance property name.")
                { Position = token.Position, RuleName = CurrentRuleName, TokenValue = token.Value };
            }
        }
        else if (token.TokenType == TokenType.MessagePropertyIdentifier)
        {
            // Message properties are accepted only for rule types other than Simulation and Timer,
            // so in practice only message rules can read them.
            if (ruleType == RuleType.Simulation || ruleType == RuleType.Timer)
            {
                throw new ParsingException($"{token.Value}: Message properties are not valid for Timer rules.");
            }

            // The lookup returns NotDefined when the message type is valid but the property name
            // is unknown, and the else branch turns that into an error.
            var (propertyType, _) = GetTypeOfMessageProperty(token);
            if (propertyType != DslSupportedType.NotDefined)
            {
                operand.PropertyName = token.Value;
                operand.Type = propertyType;
            }
            else
            {
                throw new ParsingException("Use a valid Message property name.")
                { Position = token.Position, RuleName = CurrentRuleName, TokenValue = token.Value };
            }
        }
        else
        {
            // An empty value is accepted only for a null literal token; any other empty token
            // means the operand is missing.
            if (string.IsNullOrEmpty(token.Value) && (token.TokenType != TokenType.NullLiteral))
            {
                throw new ParsingException("Missing operand. Use an instance or message property.")
                { Position = token.Position, RuleName = CurrentRuleName, TokenValue = string.Empty };
            }

            operand.LiteralValue = token.Value;
            operand.Type = GetDslSupportedType(token);
        }

        return operand;
    }

    /// <summary>
    /// Returns both the DSL type and the model's own property type, so callers can keep the
    /// original type as well.
    /// </summary>
    internal (DslSupportedType propertyType, ModelPropertyType originalType) GetTypeOfMessageProperty(DslToken token)
    {
        DslSupportedType propertyType = DslSupportedType.NotDefined;
        ModelPropertyType originalType = ModelPropertyType.NotDefined;
        // The value must have exactly two dot-separated parts: "incoming.Temperature" splits into
        // "incoming" and "Temperature", while "a.b.c" gives three parts and throws.
        var parts = token.Value.Split('.');
        if (parts.Length != 2)
        {
            throw new ParsingException("Use a valid Message property name. It should have the format <MessageType>.<PropertyName>")
            { Position = token.Position, RuleName = CurrentRuleName, TokenValue = token.Value };
        }

        var messageType = parts[0].ToLower();
        var propertyName = parts[1];
        // The message type is compared ignoring case, but the property name is then looked up
        // case-sensitively.
        if (string.Compare(messageType, MessageTypes.Incoming, StringComparison.InvariantCultureIgnoreCase) == 0)
        {
            if (_incomingProperties.ContainsKey(propertyName))
            {
                propertyType = GetDslSupportedType(_incomingProperties[propertyName], token.Position);
                originalType = _incomingProperties[propertyName];
            }
        }
        else
        {
            throw new ParsingException("Use a valid Message property name. It should match one of the message properties")
            { Position = token.Position, RuleName = CurrentRuleName, TokenValue = token.Value };
        }

        return (propertyType, originalType);
    }

    /// <summary>
    /// Maps a declared property type to its property form, with DateTimeString becoming
    /// DateProperty; any other type throws at the given position.
    /// </summary>
    internal DslSupportedType GetDslSupportedType(ModelPropertyType modelPropertyType, int position)
    {
        switch (modelPropertyType)
        {
            case ModelPropertyType.Number:
                return DslSupportedType.NumberProperty;
            case ModelPropertyType.Boolean:
                return DslSupportedType.BooleanProperty;
            case ModelPropertyType.String:
                return DslSupportedType.StringProperty;
            case ModelPropertyType.DateTimeString:
                return DslSupportedType.DateProperty;
            default:
                throw new ParsingException("Unsupported property type")
                { Position = position, RuleName = CurrentRuleName, TokenValue = modelPropertyType.ToString() };
        }
    }

    internal DslSupportedType GetDslSupportedType(DslToken token)
    {
        switch (token.TokenType)
        {
            case TokenType.NumberLiteral:
                return DslSupportedType.NumberLiteral;
            case TokenType.StringLiteral:
            // Date-time literals are typed as string literals, so they share the string literal
            // category with plain strings.
            case TokenType.DateTimeLiteral:
                return DslSupportedType.StringLiteral;
            case TokenType.BoolLiteral:
                return DslSupportedType.BooleanLiteral;
            case TokenType.NullLiteral:
                return DslSupportedType.NullLiteral;
            default:
                throw new ParsingException("Unexpected type")
                { Position = token.Position, RuleName = CurrentRuleName, TokenValue = token.TokenType.ToString() };
        }
    }
}
