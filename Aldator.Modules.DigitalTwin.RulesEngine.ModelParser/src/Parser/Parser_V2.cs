/*
 * Parses a tokenized rule of the version 2 rules language into a ParsedRule, which holds an
 * optional condition expression and a list of action expressions, and describes that language's
 * operators, keywords, actions and built-in properties. The three public parse methods differ only
 * in the RuleType they pass to ParseRule. ParseRule drops everything after a comment token and a
 * trailing None token, then splits the rule at a leading DO or at IF…THEN. The tokens are wrapped
 * in ParsingBlocks, and parenthesized groups and function calls are collapsed right to left into
 * single blocks that carry a built Expression. The remaining flat list is then split recursively:
 * first at a logical operator, then at a comparison, then at an arithmetic operator, with
 * multiplication and division grouped before addition and subtraction. The helpers change the
 * block lists they receive in place, and they read CurrentRuleName, which is set at the start of
 * each parse, to tag the ParsingExceptions they throw.
 */
using Newtonsoft.Json.Linq;
using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;
using Aldator.Modules.DigitalTwin.RulesEngine.ModelParser.Functions;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;

namespace Aldator.Modules.DigitalTwin.RulesEngine.ModelParser.Parser
{
    /// <summary>
    /// Builds Expression trees for the version 2 language on top of the ParserBase helpers
    /// GetActionType and GetSimpleOperand.
    /// </summary>
    public class Parser_V2 : ParserBase
    {
        #region Public methods
        /// <summary>
        /// Builds a new SchemaDefinition on each call, so a caller may change the returned lists
        /// without affecting later calls.
        /// </summary>
        public override SchemaDefinition GetSchemaDefinition()
        {
            SchemaDefinition schemaDefinition = new SchemaDefinition
            {
                LanguageVersion = "2",
            };

            schemaDefinition.ComparisonOperators = new List<string>() { "=", "<", "<=", ">", ">=", "!=" };

            schemaDefinition.ArithmeticOperators = new List<string>() { "+", "-", "*", "/" };

            schemaDefinition.Keywords = new List<string>() { "do", "if", "then", "done", "and", "or" };

            // The actions a rule may invoke are exactly these three message types; any other
            // action token is left to ParserBase.GetActionType to classify.
            schemaDefinition.Actions = new List<string>() { MessageTypes.SendToSource, MessageTypes.LogMessage, MessageTypes.SendToTwin };

            // Instance rules can read the twin's instance id and model name as strings. No
            // incoming properties are predeclared.
            schemaDefinition.BuiltInProperties = new BuiltInProperties()
            {
                InstanceProperties = new List<ModelPropertyDefinition>()
                {
                     new ModelPropertyDefinition()
                     {
                          Name = BuiltInPropertyNames.InstanceId,
                          Type = ModelPropertyType.String
                     },
                     new ModelPropertyDefinition()
                     {
                          Name = BuiltInPropertyNames.ModelName,
                          Type = ModelPropertyType.String
                     }
                },
                IncomingProperties = new List<ModelPropertyDefinition>()
                {
                }
            };

            return schemaDefinition;
        }

        /// <summary>
        /// Timer, simulation and message rules share one parser. The RuleType only matters where it
        /// reaches GetSimpleOperand and where a function tagged DisableOutsideOfSimulation is
        /// rejected for any rule that is not a simulation rule.
        /// </summary>
        public override ParsedRule ParseTimerRule(string ruleName, List<DslToken> tokens)
        {
            return ParseRule(ruleName, tokens, RuleType.Timer);
        }

        public override ParsedRule ParseSimulationRule(string ruleName, List<DslToken> tokens)
        {
            return ParseRule(ruleName, tokens, RuleType.Simulation);
        }

        public override ParsedRule Parse(string ruleName, List<DslToken> tokens)
        {
            return ParseRule(ruleName, tokens, RuleType.MessageRule);
        }

        /// <summary>
        /// Returns null for empty input, returns a ParsedRule with a null Condition for DO rules
        /// and a condition plus actions for IF…THEN rules, and throws ParsingException for any
        /// other shape.
        /// </summary>
        private ParsedRule ParseRule(string ruleName, List<DslToken> tokens, RuleType ruleType)
        {
            // Set before anything else, because the helpers below put this name into the
            // exceptions they throw.
            CurrentRuleName = ruleName;

            if (tokens == null || tokens.Count == 0)
            {
                return null;
            }

            List<DslToken> tokensToParse = null;
            // Tokens from the first Comment token onward are dropped; GetRange returns a new list
            // that holds only the tokens before it.
            for (int i = 0; i < tokens.Count; i++)
            {
                if (tokens[i].TokenType == TokenType.Comment)
                {
                    tokensToParse = tokens.GetRange(0, i);
                    break;
                }
            }

            // When there is no comment the caller's own list is used, so the RemoveAt below
            // shortens the list the caller passed in.
            if (tokensToParse == null)
            {
                tokensToParse = tokens;
            }

            // A trailing token of type None is removed so that it does not end up inside the last
            // action. Only one such token is removed.
            if (tokensToParse.Count > 0 && tokensToParse[tokensToParse.Count - 1].TokenType == TokenType.None)
                tokensToParse.RemoveAt(tokensToParse.Count - 1);

            // A rule that holds only a comment, or only a None token, yields null instead of an
            // error.
            if (tokensToParse.Count == 0)
            {
                return null;
            }

            // A bare DO gives an empty range, which produces an empty action list and the "add at
            // least one action" exception.
            if (tokensToParse[0].TokenType == TokenType.Do)
            {
                //This is a rule that does not have a condition.
                //E.g. DO p1 = p2 + 1
                List<Expression> actions = BuildActionExpressionsFromTokens(tokensToParse.GetRange(1, tokensToParse.Count - 1), ruleType);

                if (actions == null || actions.Count == 0)
                {
                    throw new ParsingException("Please add at least one action to this rule.");
                }

                return new ParsedRule()
                {
                    Name = ruleName,
                    Actions = actions,
                    Condition = null
                };
            }
            else if (tokensToParse[0].TokenType == TokenType.If)
            {
                int indexThen = -1;
                // Only the first THEN splits the rule; any later THEN token becomes part of the
                // action tokens.
                for (int i = 1; i < tokensToParse.Count && indexThen == -1; i++)
                {
                    if (tokensToParse[i].TokenType == TokenType.Then)
                        indexThen = i;
                }

                if (indexThen == -1)
                {
                    throw new ParsingException("A conditional rule must include a THEN section with actions to take when the condition is met. E.g. \"IF condition THEN action\"" )
                    {
                        Position = 0,
                        TokenValue = "THEN",
                        RuleName = ruleName
                    };
                }

                // For IF p1 > 5 THEN p2 = 1, indexThen is 4, so the condition uses tokens 1..3 and
                // the actions use tokens 5..6. If THEN directly follows IF, the condition range is
                // empty and BuildSimpleExpression throws "Please enter an expression."
                Expression ruleCondition = BuildConditionExpressionFromTokens(ExpressionContext.ConditionExpression, tokensToParse.GetRange(1, indexThen - 1), ruleType);
                List<Expression> ruleActions = BuildActionExpressionsFromTokens(tokensToParse.GetRange(indexThen + 1, tokensToParse.Count - indexThen - 1), ruleType);

                // THEN with nothing after it gives an empty action list, because the action
                // builder returns an empty list for no tokens.
                if (ruleActions == null || ruleActions.Count == 0)
                {
                    if (ruleCondition != null)
                    {
                        throw new ParsingException("Rules need at least one action to be valid. Make sure you have some action after the THEN keyword.");
                    }
                    else
                    {
                        throw new ParsingException("Rules need at least one action to be valid.");
                    }
                }

                return new ParsedRule
                {
                    Name = ruleName,
                    Actions = ruleActions,
                    Condition = ruleCondition
                };
            }
            else
            {
                //The tokens do not match what we expect, therefore it is invalid.
                throw new ParsingException("Rules start with either IF or DO")
                {
                    Position = tokensToParse[0].Position,
                    RuleName = ruleName,
                    TokenValue = tokensToParse[0].Value
                };
            }
        }

        /// <summary>
        /// Splits the action tokens at AND/OR into separate actions and builds each one. For p1 = 1
        /// and p2 = 2, this yields two assignment expressions.
        /// </summary>
        private List<Expression> BuildActionExpressionsFromTokens(List<DslToken> tokens, RuleType ruleType)
        {
            List<Expression> actionsList = new List<Expression>();
            List<ParsingBlock> parsingBlocks = tokens.Select(t => new ParsingBlock() { DslToken = t, Expression = null }).ToList();
            // Grouping changes and returns the same list instance, so parsingBlocks and
            // groupedParsingBlock are one list, and parsingBlocks.Count below is the count after
            // grouping.
            List<ParsingBlock> groupedParsingBlock = GroupParsingBlocksByParentheses(ExpressionContext.ActionOrComparison, parsingBlocks, ruleType);

            int index = 0;
            while (index < parsingBlocks.Count)
            {
                // Blocks that hold a collapsed group have no token, so an AND/OR inside
                // parentheses or function arguments never splits actions here.
                int indexOfSeparator = FindIndexOfFirstOperator(OperatorType.Logical, groupedParsingBlock, index);
                if (indexOfSeparator == -1)
                {
                    //This is the last action remaining.
                    Expression action = new Expression()
                    {
                        Position = parsingBlocks[0].Position,
                        ExpressionType = ExpressionType.Action
                    };
                    // The segment runs from index to the end of the list. A single block that
                    // already holds an Action or Function expression is reused as is.
                    action = BuildActionExpression(ExpressionContext.ActionOrComparison, groupedParsingBlock.GetRange(index, groupedParsingBlock.Count - index), ref action, ruleType);

                    // The final segment must resolve to an action or a function call; a bare
                    // property or literal built for it is rejected here.
                    if (action.ExpressionType != ExpressionType.Action && action.ExpressionType != ExpressionType.Function)
                    {
                        throw new ParsingException($"At position {parsingBlocks[0].Position}: the expression is not a valid action");
                    }

                    index = parsingBlocks.Count; //step outside of the loop
                    actionsList.Add(action);
                }
                else
                {
                    Expression action = new Expression();
                    // The segment excludes the separator; the slice from index to indexOfSeparator
                    // holds only this action's blocks.
                    action = BuildActionExpression(ExpressionContext.ActionOrComparison, groupedParsingBlock.GetRange(index, indexOfSeparator - index), ref action, ruleType);
                    // Skips past the AND/OR so the next action starts right after it; a separator
                    // at the very end leaves an empty final segment, which BuildActionExpression
                    // rejects.
                    index = indexOfSeparator + 1;
                    actionsList.Add(action);
                }
            }
            return actionsList;
        }

        /// <summary>
        /// Builds one action from its blocks: a single block becomes a reused expression, an
        /// operand or a predefined action; several blocks become an assignment or an arithmetic
        /// expression. Anything else throws.
        /// </summary>
        private Expression BuildActionExpression(ExpressionContext context, List<ParsingBlock> parsingBlocks, ref Expression newAction, RuleType ruleType)
        {
            if (parsingBlocks.Count == 0)
            {
                throw new ParsingException("The action cannot be derived from an empty list of tokens")
                {
                    RuleName = CurrentRuleName
                };
            }

            if (parsingBlocks.Count == 1)
            {
                // A collapsed function call or action keeps its built expression and takes the
                // negation flag of the block that wraps it.
                if(parsingBlocks[0].Expression != null)
                {
                    if((parsingBlocks[0].Expression.ExpressionType == ExpressionType.Action) ||
                       (parsingBlocks[0].Expression.ExpressionType == ExpressionType.Function))
                    {
                        newAction = parsingBlocks[0].Expression;
                        newAction.NegativeModifier = parsingBlocks[0].NegativeModifier;
                        return newAction;
                    }
                }

                // A token that names no action is read as an operand. If GetSimpleOperand finds
                // none, no expression type is set here, and the caller's type check decides what
                // happens.
                if (ParserBase.GetActionType(parsingBlocks[0].DslToken) == DslAction.None)
                {
                    newAction.Action = DslAction.None;
                    DslOperand simpleOperand = GetSimpleOperand(parsingBlocks[0].DslToken, ruleType);

                    if (simpleOperand != null)
                    {
                        newAction.SimpleOperand = simpleOperand;

                        if (simpleOperand.IsLiteral())
                        {
                            newAction.ExpressionType = ExpressionType.Literal;
                            newAction.ResolutionType = GetResolutionType(simpleOperand.Type);
                        }
                        else if (simpleOperand.IsProperty())
                        {
                            newAction.ExpressionType = ExpressionType.Property;
                            newAction.ResolutionType = GetResolutionType(simpleOperand.Type);
                            newAction.NegativeModifier = parsingBlocks[0].NegativeModifier;
                        }
                    }
                }
                else
                {
                    //We are within a predefined action, e.g. sendToSource
                    newAction = BuildDslActionExpression(parsingBlocks, ref newAction);
                }

                return newAction;
            }

            //this is an assignment or an arithmetic operation
            int indexOfOperator = FindIndexOfFirstOperator(OperatorType.Assignment, parsingBlocks);
            // The split happens at the first assignment operator. For p1 = p2 + 1 the left side is
            // [p1] and the right side is [p2, +, 1], which goes through BuildSimpleExpression and
            // then becomes an arithmetic expression.
            if (indexOfOperator != -1)
            {
                newAction.ResolutionType = ResolutionType.Action;
                newAction.ExpressionType = ExpressionType.Action;
                newAction.AssignmentOperator = DslComparisonOperator.Assigns;
                newAction.LeftExpression = BuildSimpleExpression(context, parsingBlocks.GetRange(0, indexOfOperator), ruleType);
                newAction.OperatorType = OperatorType.Assignment;
                newAction.RightExpression = BuildSimpleExpression(context, parsingBlocks.GetRange(indexOfOperator + 1, parsingBlocks.Count - indexOfOperator - 1), ruleType);
         
                // The Expression itself checks whether the resolution types of both sides fit the
                // assignment, for example a number property assigned from a string literal.
                if (!newAction.HasCompatibleTypesAndOperators())
                {
                    throw new ParsingException($"In the assigment block that starts at position {parsingBlocks[0].Position}, the types are incompatible")
                    {
                        Position = parsingBlocks[0].Position,
                        RuleName = CurrentRuleName
                    };
                }
                else
                {
                    return newAction;
                }
            }
            else if (FindIndexOfFirstOperator(OperatorType.Arithmetic, parsingBlocks) != -1)
            {
                // Without an assignment, an arithmetic sequence such as p1 + 1 is returned as a
                // value expression, not as an action.
                return BuildArithmeticExpression(context, parsingBlocks, newAction, ruleType);
            }

            // Reached when several blocks hold no assignment and no arithmetic operator, for
            // example two operands side by side.
            throw new ParsingException($"At position {parsingBlocks[0].Position}, the expression is neither a valid assignment, nor a valid arithmetic operation")
            {
                Position = parsingBlocks[0].Position,
                RuleName = CurrentRuleName
            };
        }

        /// <summary>
        /// Collapses parentheses and function calls first, so that the remaining operators found at
        /// the top level belong to this condition and not to a nested group.
        /// </summary>
        private Expression BuildConditionExpressionFromTokens(ExpressionContext context, List<DslToken> tokens, RuleType ruleType)
        {
            //At this point we can already know what type of expression we have by looking inside the list of tokens.
            List<ParsingBlock> parsingBlocks = tokens.Select(t => new ParsingBlock() { DslToken = t, Expression = null }).ToList();
            List<ParsingBlock> groupedParsingBlocks = GroupParsingBlocksByParentheses(context, parsingBlocks, ruleType);

            // A condition made entirely of one parenthesized group or one function call returns
            // that group's expression directly, without applying the block's negation flag.
            if (groupedParsingBlocks.Count == 1 && groupedParsingBlocks[0].Expression != null)
            {
                return groupedParsingBlocks[0].Expression;
            }

            return BuildSimpleExpression(context, groupedParsingBlocks, ruleType);
        }

        /// <summary>
        /// Collapses each multiplication or division together with its two neighbours into one
        /// block, left to right, so that * and / bind tighter than + and -. The list passed in is
        /// changed in place and also returned.
        /// </summary>
        private List<ParsingBlock> GroupParsingBlocksForArithmeticOperations(ExpressionContext context, List<ParsingBlock> parsingBlocks, RuleType ruleType)
        {
            List<ParsingBlock> result = parsingBlocks;

            for (int i = 0; i < result.Count; i++)
            {
                ParsingBlock block = result[i];
                if (block.DslToken != null)
                {
                    // For [a, *, b, /, c]: the operator at index 1 collapses a*b into X, giving
                    // [X, /, c]; the loop then reaches index 1 again and collapses it into
                    // (a*b)/c, which keeps these operators left-associative.
                    if (block.DslToken.TokenType == TokenType.Multiply || block.DslToken.TokenType == TokenType.Division)
                    {
                        if (i + 1 < result.Count && i - 1 >= 0)
                        {
                            Expression leftAndRight = new Expression();
                            leftAndRight = BuildArithmeticExpression(context, result.GetRange(i - 1, 3), leftAndRight, ruleType);
                            leftAndRight.Position = result[i - 1].Position;
                            result.RemoveRange(i - 1, 3);
                            result.Insert(i - 1, new ParsingBlock
                            {
                                Expression = leftAndRight,
                            });
                            // Together with the loop's increment, this leaves i on the element
                            // that follows the new block, which is the next operator if there is
                            // one.
                            i--;
                        }
                        else
                        {
                            // An operator at the first or last position has no operand on one
                            // side.
                            throw new ParsingException($"The expression at {block.Position} is incomplete.");
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Replaces each function call and parenthesized group with a single block that has no
        /// token and holds the built expression. The list passed in is changed in place and
        /// returned.
        /// </summary>
        private List<ParsingBlock> GroupParsingBlocksByParentheses(ExpressionContext context, List<ParsingBlock> parsingBlocks, RuleType ruleType)
        {
            //Convert the parenthesis into one or more expressions.
            //E.g. if we have: if (p1 > 60 and p2 < 20), then we need to convert the content between parentheses
            //first into a single expression, and only then with that similar single expression we can build the correct logical operator expression
            //at the top.

            if (!ValidateParenthesesMatching(parsingBlocks))
            {
                // The reported position is that of the last block. Validation passes for an empty
                // list, so this index is only read when there is at least one block.
                throw new ParsingException($"Please make sure your parentheses are matched (position: {parsingBlocks[parsingBlocks.Count - 1].Position})")
                {
                    Position = parsingBlocks[parsingBlocks.Count - 1].Position,
                    RuleName = CurrentRuleName,
                };
            }

            List<ParsingBlock> result = parsingBlocks;
            // Scanning from the end means every opener to the right of i has already been
            // collapsed, so the span from i to its match holds no unprocessed groups and inner
            // groups are built before outer ones.
            for (int i = result.Count - 1; i >= 0; i--)
            {
                ParsingBlock block = result[i];
                if (block.DslToken != null && block.DslToken.TokenType == TokenType.Function)
                {
                    //Start with the function
                    int indexOfClosingParenthesis = GetIndexOfMatchingParenthesis(result, i);
                    if (indexOfClosingParenthesis != -1)
                    {
                        // A function token counts as its own opening parenthesis. The range passes
                        // the function token and its arguments but not the closing parenthesis.
                        Expression functionExpression = BuildFunctionExpression(context, result.GetRange(i, indexOfClosingParenthesis - i), ruleType);

                        functionExpression.Position = result[i].Position;
                        // This changes the type on the shared DslToken object, which can also be
                        // the token in the caller's list, before the block is removed from this
                        // list.
                        result[indexOfClosingParenthesis].DslToken.TokenType = TokenType.ClosingFunction;

                        result.RemoveRange(i, indexOfClosingParenthesis - i + 1);
                        result.Insert(i,
                            new ParsingBlock
                            {
                                DslToken = null,
                                Expression = functionExpression,
                            });
                    }
                }
                else if (block.DslToken != null && block.DslToken.TokenType == TokenType.OpenParenthesis)
                {
                    int indexOfClosingParenthesis = GetIndexOfMatchingParenthesis(result, i);
                    if (indexOfClosingParenthesis != -1)
                    {
                        // Only the content between the parentheses is parsed. Empty parentheses
                        // give an empty range, and BuildSimpleExpression throws "Please enter an
                        // expression."
                        Expression parenthesisResult = BuildSimpleExpression(context, result.GetRange(i + 1, indexOfClosingParenthesis - 1 - i), ruleType);

                        parenthesisResult.Position = result[i].Position;
                        result.RemoveRange(i, indexOfClosingParenthesis - i + 1);
                        result.Insert(i,
                            new ParsingBlock
                            {
                                DslToken = null,
                                Expression = parenthesisResult,
                            });
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Expects the function token followed by its argument blocks, without the closing
        /// parenthesis, and resolves the function through FunctionManager by name and arguments.
        /// </summary>
        private Expression BuildFunctionExpression(ExpressionContext context, List<ParsingBlock> parsingBlocks, RuleType ruleType)
        {
            if (parsingBlocks.Count == 0 || parsingBlocks[0].DslToken?.TokenType != TokenType.Function || string.IsNullOrEmpty(parsingBlocks[0].DslToken.Value))
            {
                throw new ParsingException("Expected a function name.");
            }

            FunctionManager functionManager = new FunctionManager();

            Expression functionExpression = new Expression
            {
                ExpressionType = ExpressionType.Function,
                Position = parsingBlocks[0].Position
            };

            var functionFullName = parsingBlocks[0].DslToken.Value;
            // The function token's value includes the opening parenthesis; the name is the trimmed
            // text before it.
            var firstParenthesisPosition = functionFullName.IndexOf('(');
            if (firstParenthesisPosition == -1)
            {
                throw new ParsingException("Invalid function " + functionFullName)
                {
                    Position = parsingBlocks[0].Position
                };
            }

            string functionName = functionFullName.Substring(0, firstParenthesisPosition).Trim();
            List<Expression> functionParameters = new List<Expression>();

            if(parsingBlocks.Count > 0)
            {
                int parameterStart = 1; //Skip the function name and the open parenthesis
                // Arguments are split at separators, and the last block belongs to the final
                // argument. For [f(, a, sep, b], i=2 gives [a] and i=3 gives [b]. A call with no
                // arguments has one block, so the loop does not run and no parameters are added.
                for (int i = 1; i < parsingBlocks.Count; i++)
                {
                    if ((parsingBlocks[i].DslToken != null && parsingBlocks[i].DslToken.TokenType == TokenType.ParameterSeparator) || (i == parsingBlocks.Count - 1))
                    {
                        // A trailing separator, as in f(a,), throws the function's usage text. An
                        // empty argument between two separators, or at the start, gives an empty
                        // range, which BuildSimpleExpression rejects.
                        if (parsingBlocks[i].DslToken?.TokenType == TokenType.ParameterSeparator && i == parsingBlocks.Count - 1)
                        {
                            throw new ParsingException(functionManager.GetFunctionUsage(functionName))
                            {
                                Position = parsingBlocks[0].Position
                            };
                        }

                        // At a separator the argument ends just before it; at the last block the
                        // argument includes that block.
                        int subListCount = (i == parsingBlocks.Count - 1) ? i + 1 - parameterStart : i - parameterStart;
                        Expression parameterExpression = BuildSimpleExpression(context, parsingBlocks.GetRange(parameterStart, subListCount), ruleType);

                        functionParameters.Add(parameterExpression);
                        parameterStart = i + 1; //i is on the parameter separator, and we need to move to the next position
                    }
                }
            }

            try
            {
                // If GetFunction returns null, Function and ResolutionType stay unset and the bare
                // Function expression is returned.
                RulesEngineFunction function = functionManager.GetFunction(functionName, functionParameters);

                if (function != null)
                {
                    functionExpression.ResolutionType = function.ReturnType;
                    functionExpression.Function = function;
                    functionExpression.FunctionParameters = functionParameters;
                    functionExpression.Action = function.Action;

                    // Functions tagged DisableOutsideOfSimulation are refused in timer and message
                    // rules.
                    if (function.Tags.Contains("DisableOutsideOfSimulation") && ruleType != RuleType.Simulation)
                    {
                        throw new ParsingException($"Function '{function.Name}' can only be used in the context of a simulation rule.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure during lookup, including the simulation-only error above, is
                // rethrown as a ParsingException that carries the function's position.
                throw new ParsingException(ex.Message)
                {
                    Position = functionExpression.Position
                };
            }

            return functionExpression;
        }

        /// <summary>
        /// Builds a condition by precedence: it splits at the first logical operator, else at the
        /// first comparison, else treats the blocks as arithmetic, and else as a single operand. An
        /// empty list throws ArgumentException, not ParsingException.
        /// </summary>
        private Expression BuildConditionExpression(List<ParsingBlock> blocks, RuleType ruleType)
        {
            ExpressionContext context = ExpressionContext.ConditionExpression;
            if (blocks.Count == 0)
            {
                throw new ArgumentException("The list of blocks to build an expression cannot be empty");
            }

            Expression expression = new Expression
            {
                Position = blocks[0].Position
            };

            //We start with the logical statements
            int indexOfLogicalStatement = FindIndexOfFirstOperator(OperatorType.Logical, blocks);
            // Splitting at the first AND/OR makes the chain right-nested: a and b or c is built as
            // a and (b or c).
            if (indexOfLogicalStatement != -1)
            {
                return BuildLogicalExpression(context, blocks, ref expression, indexOfLogicalStatement, ruleType);
            }

            //Then the comparison
            int indexOfComparisonStatement = FindIndexOfFirstOperator(OperatorType.Comparison, blocks);
            // For p1 + 1 > 5 the comparison is at index 3, so the left side [p1, +, 1] becomes
            // arithmetic and the right side [5] becomes a literal.
            if (indexOfComparisonStatement != -1)
            {
                return BuildComparisonExpression(context, blocks, ref expression, indexOfComparisonStatement, ruleType);
            }

            //Then arithmetic operators
            int indexOfArithmeticStatement = FindIndexOfFirstOperator(OperatorType.Arithmetic, blocks);
            if (indexOfArithmeticStatement != -1)
            {
                return BuildArithmeticExpression(context, blocks, expression, ruleType);
            }

            // By this point the blocks hold no operator, so they must be exactly one operand
            // token.
            return BuildPropertyOrLiteralExpression(blocks, ref expression, ruleType);
        }

        /// <summary>
        /// This is the recursion point for every sub-range: a single built block is returned as is,
        /// and otherwise the context selects the condition builder or the action builder.
        /// </summary>
        private Expression BuildSimpleExpression(ExpressionContext context, List<ParsingBlock> blocks, RuleType ruleType)
        {
            if (blocks.Count == 0)
            {
                throw new ParsingException("Please enter an expression.")
                {
                    RuleName = CurrentRuleName
                };
            }

            if (blocks.Count == 1 && blocks[0].Expression != null)
            {
                // The block's negation flag is copied onto the built expression, for example when
                // a subtraction has marked the group on its right side as negative.
                blocks[0].Expression.NegativeModifier = blocks[0].NegativeModifier;
                return blocks[0].Expression;
            }

            // Action context sends sub-ranges through BuildActionExpression, so assignment sides
            // and function arguments in actions are built by the action rules and cannot hold
            // comparisons.
            if (context == ExpressionContext.ConditionExpression)
            {
                return BuildConditionExpression(blocks, ruleType);
            }
            else
            {
                Expression expression = new Expression()
                {
                    Position = blocks[0].Position
                };

                return BuildActionExpression(context, blocks, ref expression, ruleType);
            }
        }

        /// <summary>
        /// Turns exactly one action token into an Action expression whose DslAction comes from
        /// ParserBase.GetActionType.
        /// </summary>
        private Expression BuildDslActionExpression(List<ParsingBlock> blocks, ref Expression expression)
        {
            if (blocks.Count == 0)
            {
                throw new ParsingException("We expected an action but received nothing.")
                {
                    RuleName = CurrentRuleName
                };
            }

            if (blocks.Count > 1)
            {
                throw new ParsingException($"We expected an action at position {blocks[0].Position}, but received more tokens.")
                {
                    RuleName = CurrentRuleName,
                    Position = blocks[0].Position
                };
            }

            DslToken action = blocks[0].DslToken;
            if (action == null)
            {
                throw new ParsingException($"We expected an action at position {blocks[0].Position}, but received no token.")
                {
                    RuleName = CurrentRuleName,
                    Position = blocks[0].Position
                };
            }

            expression.ExpressionType = ExpressionType.Action;
            expression.Action = ParserBase.GetActionType(action);
            expression.ResolutionType = ResolutionType.Action;
            expression.OperatorType = OperatorType.None;
            return expression;
        }

        /// <summary>
        /// Turns exactly one token block into a Literal or Property expression. Its resolution type
        /// follows the operand's DslSupportedType through GetResolutionType.
        /// </summary>
        private Expression BuildPropertyOrLiteralExpression(List<ParsingBlock> blocks, ref Expression expression, RuleType ruleType)
        {
            if (blocks.Count == 0)
            {
                throw new ParsingException("We expected a property or literal value but received nothing.")
                {
                    RuleName = CurrentRuleName
                };
            }

            if (blocks.Count > 1)
            {
                throw new ParsingException($"We expected a property or literal value at position {blocks[0].Position}, but received more tokens.")
                {
                    RuleName = CurrentRuleName,
                    Position = blocks[0].Position
                };
            }

            DslToken operand = blocks[0].DslToken;
            if (operand == null)
            {
                throw new ParsingException($"We expected a property or literal value at position {blocks[0].Position}, but received no token.")
                {
                    RuleName = CurrentRuleName,
                    Position = blocks[0].Position
                };
            }

            // The block's negation flag is kept, so the right side of a subtraction is negated
            // even when it is a plain operand.
            expression.NegativeModifier = blocks[0].NegativeModifier;
            expression.SimpleOperand = GetSimpleOperand(operand, ruleType);
            expression.ResolutionType = GetResolutionType(expression.SimpleOperand.Type);

            if (expression.SimpleOperand.IsLiteral())
            {
                expression.ExpressionType = ExpressionType.Literal;
                expression.ResolutionType = GetResolutionType(expression.SimpleOperand.Type);
            }
            else
            {
                expression.ExpressionType = ExpressionType.Property;
            }

            expression.ResolutionType = GetResolutionType(expression.SimpleOperand.Type);
            expression.OperatorType = OperatorType.None;
            return expression;
        }

        /// <summary>
        /// Builds a right-nested chain: the left side is the first block and the right side is a
        /// recursive call on the rest. The resolution type is taken from the left operand.
        /// </summary>
        private Expression BuildArithmeticExpression(ExpressionContext context, List<ParsingBlock> blocks, Expression expression, RuleType ruleType)
        {
            var blocksParam = blocks;
            expression.ExpressionType = ExpressionType.Arithmetic;

            if (blocks.Count == 0)
            {
                throw new ParsingException("The arithmetic expression is empty.");
            }

            // Three or fewer blocks need no grouping, because [a, *, b] is already a single
            // operation. Grouping changes the caller's list.
            if (blocks.Count > 3)
            {
                blocksParam = GroupParsingBlocksForArithmeticOperations(context, blocks, ruleType);
            }

            // After grouping, the blocks may have collapsed into one, for example a*b*c, or the
            // recursion may have reached the last operand.
            if (blocksParam.Count == 1)
            {
                if (blocksParam[0].Expression != null)
                {
                    blocksParam[0].Expression.NegativeModifier = blocksParam[0].NegativeModifier;
                    return blocksParam[0].Expression;
                }

                return BuildPropertyOrLiteralExpression(blocksParam, ref expression, ruleType);
            }

            // Two blocks, such as an operand followed by a dangling operator, cannot form an
            // operation.
            if (blocksParam.Count < 3)
            {
                throw new ParsingException($"The expression starting at position {blocksParam[0].Position} is incomplete.");
            }

            // The left side is always one block, because * and / have already been grouped and +
            // and - chain to the right.
            expression.LeftExpression = BuildSimpleExpression(context, blocksParam.GetRange(0, 1), ruleType);
            expression.ResolutionType = expression.LeftExpression.ResolutionType;

            var arithmeticOp = ParseArithmeticOperator(blocksParam[1]);
            // For a - b - c: the first step gives a + (-b, rest), and the rest [b, -, c] gives -b
            // + (-c), so the result is a + (-b + -c), which equals a - b - c. Setting the flag on
            // blocksParam[2] is what makes the recursion negate b.
            if (arithmeticOp == DslArithmeticOperator.Subtract)
            {
                //If we have an expression a - b, it is identical to a + (-1) * b, hence we marked the right side as negative.
                arithmeticOp = DslArithmeticOperator.Add;
                blocksParam[2].NegativeModifier = true;
            }

            expression.ArithmeticOperator = arithmeticOp;

            //Recursively process the rest for the right side of the expression
            Expression rightSide = new Expression();
            // The right side starts at the operand after the operator, so for a + b * c the
            // grouped list [a, +, X] recurses on [X].
            expression.RightExpression = BuildArithmeticExpression(context, blocksParam.GetRange(2, blocksParam.Count - 2), rightSide, ruleType);

            return expression;
        }

        /// <summary>
        /// Splits at the given comparison operator, builds both sides with the same context, and
        /// rejects sides whose types do not fit the operator.
        /// </summary>
        private Expression BuildComparisonExpression(ExpressionContext context, List<ParsingBlock> blocks, ref Expression expression, int indexOfOperator, RuleType ruleType)
        {
            expression.ExpressionType = ExpressionType.Comparison;
            expression.OperatorType = OperatorType.Comparison;
            expression.ComparisonOperator = ParseComparisonOperator(blocks[indexOfOperator]);

            expression.LeftExpression = BuildSimpleExpression(context, blocks.GetRange(0, indexOfOperator), ruleType);
            expression.RightExpression = BuildSimpleExpression(context, blocks.GetRange(indexOfOperator + 1, blocks.Count - indexOfOperator - 1), ruleType);
            expression.ResolutionType = ResolutionType.Boolean;

            if (!expression.HasCompatibleTypesAndOperators())
            {
                throw new ParsingException("The expression has incompatible types/operators")
                {
                    Position = expression.Position
                };
            }

            return expression;
        }

        /// <summary>
        /// Builds both sides around the AND/OR; the right side may hold further logical operators,
        /// which nest to the right.
        /// </summary>
        private Expression BuildLogicalExpression(ExpressionContext context, List<ParsingBlock> blocks, ref Expression expression, int indexOfOperator, RuleType ruleType)
        {
            expression.ExpressionType = ExpressionType.Logical;
            expression.ResolutionType = ResolutionType.Boolean;

            expression.LeftExpression = BuildSimpleExpression(context, blocks.GetRange(0, indexOfOperator), ruleType);
            expression.RightExpression = BuildSimpleExpression(context, blocks.GetRange(indexOfOperator + 1, blocks.Count - indexOfOperator - 1), ruleType);
            expression.OperatorType = OperatorType.Logical;
            expression.LogicalOperator = ParseLogicalOperator(blocks[indexOfOperator]);

            if (!expression.HasCompatibleTypesAndOperators())
            {
                throw new ParsingException("The expression has incompatible types/operators")
                {
                    Position = expression.Position
                };
            }

            return expression;
        }

        /// <summary>
        /// Maps the And and Or token types to their operators. A null block or token, or any other
        /// token type, throws.
        /// </summary>
        private DslLogicalOperator ParseLogicalOperator(ParsingBlock parsingBlock)
        {
            if (parsingBlock?.DslToken == null)
            {
                // When the block itself is null, the position in the message is empty.
                throw new ParsingException($"We expected a logical operator (AND/OR) at position {parsingBlock?.Position}");
            }

            switch (parsingBlock.DslToken.TokenType)
            {
                case TokenType.And:
                    return DslLogicalOperator.And;
                case TokenType.Or:
                    return DslLogicalOperator.Or;
                default:
                    throw new ParsingException($"We expected a logical operator (AND/OR) at position {parsingBlock?.Position}");
            }
        }

        /// <summary>
        /// Maps each comparison token type to its operator. The Different token type becomes
        /// NotEquals, and any other token type throws.
        /// </summary>
        private DslComparisonOperator ParseComparisonOperator(ParsingBlock parsingBlock)
        {
            if (parsingBlock?.DslToken == null)
            {
                throw new ParsingException($"We expected a comparison operator (=, !=, >, <, >=, <=) at position {parsingBlock?.Position}");
            }

            switch (parsingBlock.DslToken.TokenType)
            {
                case TokenType.Different:
                    return DslComparisonOperator.NotEquals;
                case TokenType.Greater:
                    return DslComparisonOperator.GreaterThan;
                case TokenType.GreaterOrEqual:
                    return DslComparisonOperator.GreaterOrEqualTo;
                case TokenType.Less:
                    return DslComparisonOperator.LowerThan;
                case TokenType.LessOrEqual:
                    return DslComparisonOperator.LowerOrEqualTo;
                case TokenType.Equal:
                    return DslComparisonOperator.Equals;
                default:
                    throw new ParsingException($"We expected a comparison operator (=, !=, >, <, >=, <=) at position {parsingBlock?.Position}");
            }
        }

        /// <summary>
        /// Maps Add, Minus, Multiply and Division tokens to their operators.
        /// BuildArithmeticExpression then turns Subtract into Add with a negated right side.
        /// </summary>
        private DslArithmeticOperator ParseArithmeticOperator(ParsingBlock parsingBlock)
        {
            if (parsingBlock?.DslToken == null)
            {
                throw new ParsingException($"We expected an arithmetic operator (+, -, *, /) at position {parsingBlock?.Position}");
            }

            switch (parsingBlock.DslToken.TokenType)
            {
                case TokenType.Add:
                    return DslArithmeticOperator.Add;
                case TokenType.Minus:
                    return DslArithmeticOperator.Subtract;
                case TokenType.Multiply:
                    return DslArithmeticOperator.Multiply;
                case TokenType.Division:
                    return DslArithmeticOperator.Divide;
                default:
                    throw new ParsingException($"We expected an arithmetic operator (+, -, *, /) at position {parsingBlock?.Position}");
            }
        }

        /// <summary>
        /// Maps an operand's DslSupportedType to the type the expression resolves to. A null
        /// literal resolves as Number, and a date property resolves as DateTimeString.
        /// </summary>
        private ResolutionType GetResolutionType(DslSupportedType type)
        {
            switch (type)
            {
                case DslSupportedType.NumberProperty:
                case DslSupportedType.NumberLiteral:
                case DslSupportedType.NullLiteral:
                    return ResolutionType.Number;
                case DslSupportedType.StringProperty:
                case DslSupportedType.StringLiteral:
                    return ResolutionType.String;
                case DslSupportedType.DateProperty:
                    return ResolutionType.DateTimeString;
                case DslSupportedType.BooleanProperty:
                case DslSupportedType.BooleanLiteral:
                    return ResolutionType.Boolean;
                default:
                    // Any other operand type throws a plain Exception, not a ParsingException.
                    throw new Exception($"The provided type ({type}) cannot be converted into a Resolutiontype");
            }
        }

        /// <summary>
        /// Returns the index of the first block at or after startingIndex whose token is an
        /// operator of the given kind, or -1. A startingIndex beyond the end also gives -1.
        /// </summary>
        private int FindIndexOfFirstOperator(OperatorType operatorType, List<ParsingBlock> blocks, int startingIndex = 0)
        {
            if (startingIndex >= blocks.Count)
            {
                return -1;
            }

            for (int i = startingIndex; i < blocks.Count; i++)
            {
                DslToken token = blocks[i].DslToken;

                // Blocks without a token hold collapsed groups, so operators inside parentheses or
                // function calls are never found at this level.
                if (token != null && token.IsOperator(operatorType))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Checks that the openers and closing parentheses balance. A function token counts as an
        /// opener because its value already contains the opening parenthesis.
        /// </summary>
        internal bool ValidateParenthesesMatching(List<ParsingBlock> parsingBlocks)
        {
            Stack<DslToken> parentheses = new Stack<DslToken>();
            // A list with no parenthesis or function token passes with an empty stack, and so does
            // an empty list.
            if (parsingBlocks.Any(pb => pb.DslToken != null && (pb.DslToken.TokenType == TokenType.OpenParenthesis || pb.DslToken.TokenType == TokenType.ClosedParenthesis || pb.DslToken.TokenType == TokenType.Function)))
            {
                for (int i = 0; i < parsingBlocks.Count; i++)
                {
                    if (parsingBlocks[i].DslToken != null)
                    {
                        if (parsingBlocks[i].DslToken.TokenType == TokenType.OpenParenthesis || parsingBlocks[i].DslToken.TokenType == TokenType.Function)
                        {
                            parentheses.Push(parsingBlocks[i].DslToken);
                        }
                        else if (parsingBlocks[i].DslToken.TokenType == TokenType.ClosedParenthesis)
                        {
                            // A closing parenthesis with nothing open fails at once, so a list
                            // such as ") (" is rejected even though the counts are equal.
                            if (parentheses.Count > 0 && (parentheses.Peek().TokenType == TokenType.OpenParenthesis || parentheses.Peek().TokenType == TokenType.Function))
                            {
                                parentheses.Pop();
                                continue;
                            }
                            else
                            {
                                //This is an error we found a closed parenthesis with no matching open
                                return false;
                            }
                        }
                    }
                }
            }

            // Any opener left on the stack means a parenthesis that was never closed.
            return parentheses.Count == 0;
        }

        /// <summary>
        /// Returns the index of the closing parenthesis that matches the opener at indexStart, -1
        /// only when indexStart is out of range, and throws when no match exists.
        /// </summary>
        internal int GetIndexOfMatchingParenthesis(List<ParsingBlock> parsingBlocks, int indexStart)
        {
            //This method should be called when we need to find a matching paranthesis for a starting set of paranthesis.
            //e.g. call this method when "(" is present in parsingBlocks[1]

            if (indexStart < 0 || indexStart >= parsingBlocks.Count)
            {
                return -1;
            }

            Stack<DslToken> parentheses = new Stack<DslToken>();
            // The starting block must be an opening parenthesis or a function token; anything else
            // throws a plain Exception.
            if (parsingBlocks[indexStart].DslToken == null ||
                (parsingBlocks[indexStart].DslToken.TokenType != TokenType.OpenParenthesis && parsingBlocks[indexStart].DslToken.TokenType != TokenType.Function))
            {
                throw new Exception("This method only finds a potential match (closing parenthesis) to an opening parenthesis. You provided instead the token " + parsingBlocks[indexStart].DslToken.Value);
            }

            int index = -1;
            // The starting opener is pushed first, so one item on the stack at a closing
            // parenthesis marks the match. For (, (, a, ), ) from index 0, the first closing
            // parenthesis pops down to one item and the second returns index 4.
            for (int i = indexStart; i < parsingBlocks.Count && index == -1; i++)
            {
                if (parsingBlocks[i].DslToken != null)
                {
                    if (parsingBlocks[i].DslToken.TokenType == TokenType.OpenParenthesis || parsingBlocks[i].DslToken.TokenType == TokenType.Function)
                    {
                        parentheses.Push(parsingBlocks[i].DslToken);
                        continue;
                    }
                }

                if (parsingBlocks[i].DslToken != null && parsingBlocks[i].DslToken.TokenType == TokenType.ClosedParenthesis)
                {
                    if (parentheses.Count == 0)
                    {
                        throw new ParsingException($"The closing parenthesis at position {parsingBlocks[i].DslToken.Position} does not match any opening parenthesis. The rule syntax is invalid.")
                        {
                            RuleName = CurrentRuleName,
                            Position = parsingBlocks[i].DslToken.Position,
                            TokenValue = ")"
                        };
                    }

                    // Closing an inner pair pops it; the outer opener is never popped, and the
                    // loop stops once index is set.
                    if (parentheses.Count == 1)
                    {
                        index = i;
                    }
                    else
                    {
                        parentheses.Pop();
                    }
                }
            }

            if (index != -1)
            {
                return index;
            }

            // Reached when the list ends before the opener is closed.
            throw new ParsingException($"The opening parenthesis at position {parsingBlocks[indexStart].DslToken.Position} does not match any closing parenthesis.")
            {
                RuleName = CurrentRuleName,
                Position = parsingBlocks[indexStart].DslToken.Position,
                TokenValue = "("
            };
        }
    }
    #endregion
}
