/*
 * Evaluates one node of a parsed rule tree against a twin instance and the incoming message,
 * producing a Resolution that carries a typed value (number, string, boolean or date/time string),
 * a success flag and a list of error messages. ResolveExpressionAsync dispatches on
 * ExpressionType, and binary nodes resolve LeftExpression and RightExpression to values
 * recursively before combining them with their comparison, arithmetic or logical operator. Leaf
 * nodes turn their DslOperand into a value by parsing a literal, an instance property's stored
 * string or an incoming message property. Assignments write the right side's value back as text
 * into the twin's instance properties, while other actions are left to the processor. Most
 * failures are reported through the flag and the error messages, though some paths throw.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    /// <summary>
    /// A node of a rule's expression tree, and ExpressionType decides which members matter:
    /// SimpleOperand for Literal and Property nodes, LeftExpression and RightExpression for the
    /// binary kinds and assignments, and Function with FunctionParameters for calls.
    /// </summary>
    public class Expression
    {
        /// <summary>
        /// Sets every operator to Undefined or None and the action to None, so a node only needs
        /// the fields of its own kind. ResolutionType keeps its enum default.
        /// </summary>
        public Expression()
        {
            ExpressionType = ExpressionType.Undefined;
            OperatorType = OperatorType.None;
            LogicalOperator = DslLogicalOperator.Undefined;
            ComparisonOperator = DslComparisonOperator.Undefined;
            ArithmeticOperator = DslArithmeticOperator.Undefined;
            AssignmentOperator = DslComparisonOperator.Undefined;
            Action = DslAction.None;
            NegativeModifier = false;
            // Starts as an empty list, so a function with no parameters resolves nothing before it
            // runs.
            FunctionParameters = new List<Expression>();
        }

        public ExpressionType ExpressionType { get; set; }
        /// <summary>
        /// The type the node is declared to resolve to. HasCompatibleTypesAndOperators checks these
        /// declared types before any value exists, while PerformComparison and
        /// PerformArithmeticOperation check the Type of the actual resolutions.
        /// </summary>
        public ResolutionType ResolutionType { get; set; }
        public Expression LeftExpression { get; set; }
        public Expression RightExpression { get; set; }

        /// <summary>
        /// Set for Literal and Property nodes. Its DslSupportedType, not the node's ResolutionType,
        /// chooses how the operand's text is parsed.
        /// </summary>
        public DslOperand SimpleOperand { get; set; }

        /// <summary>
        /// Any value other than None marks a named action that the processor runs.
        /// ResolveActionAsync itself only executes None combined with an AssignmentOperator.
        /// </summary>
        public DslAction Action { get; set; }

        public int Position { get; set; }
        public OperatorType OperatorType { get; set; }

        public DslArithmeticOperator ArithmeticOperator { get; set; }
        public DslComparisonOperator ComparisonOperator { get; set; }
        public DslLogicalOperator LogicalOperator { get; set; }
        /// <summary>
        /// Typed as a comparison operator but only ever tested against Undefined. Any other value
        /// makes an Action node an assignment.
        /// </summary>
        public DslComparisonOperator AssignmentOperator { get; set; }

        /// <summary>
        /// When set, a Number result of a property, literal, arithmetic or function node is
        /// negated. Comparison and logical nodes never look at it.
        /// </summary>
        public bool NegativeModifier { get; set; }

        /// <summary>
        /// Each entry is resolved to a value and handed to Function in the same order, see
        /// ResolveFunctionAsync.
        /// </summary>
        public List<Expression> FunctionParameters { get; set; }
        public RulesEngineFunction Function { get; set; }

        /// <summary>
        /// Entry point for every node: each ExpressionType has its own resolver, and children are
        /// resolved recursively through this same method. Depth only matters for Property nodes,
        /// and the resolvers call children with ToValue.
        /// </summary>
        public async Task<Resolution> ResolveExpressionAsync(ResolutionDepth depth, ContextDescriptor contextDescriptor)
        {
            // A fresh Resolution for each call, which the chosen resolver fills in and usually
            // returns.
            var res = new Resolution();
            switch (ExpressionType)
            {
                case ExpressionType.Arithmetic:
                    return await ResolveArithmeticAsync(contextDescriptor, res);

                case ExpressionType.Comparison:
                    return await ResolveComparisonAsync(contextDescriptor, res);

                case ExpressionType.Logical:
                    return await ResolveLogicalAsync(contextDescriptor, res);

                case ExpressionType.Literal:
                    return ResolveLiteral(contextDescriptor, res);

                case ExpressionType.Property:
                    return ResolveProperty(depth, contextDescriptor, res);

                case ExpressionType.Action:
                    return await ResolveActionAsync(contextDescriptor, res);

                case ExpressionType.Function:
                    return await ResolveFunctionAsync(contextDescriptor, res);

                // An Undefined or unlisted kind returns the fresh Resolution as constructed,
                // without any field set here.
                default:
                    break;
            }

            return res;
        }

        /// <summary>
        /// Only a Number result is negated, for example 4 becomes -4. String, boolean and date
        /// results pass through unchanged.
        /// </summary>
        private void ApplyNegativeModifier(Resolution resolution)
        {
            if (resolution.Type == ResolutionType.Number) {
                resolution.NumberResolution = -resolution.NumberResolution;
            }
        }

        /// <summary>
        /// At ToExpression depth the operand itself is returned, typed Property, for the caller to
        /// resolve later. At ToValue depth the value is read from the instance properties, or from
        /// the incoming message when the name is not an instance property.
        /// </summary>
        private Resolution ResolveProperty(ResolutionDepth depth, ContextDescriptor contextDescriptor, Resolution resolution)
        {
            resolution.ResolutionCompletedSuccessfully = false;
            // If we need to resolve at least to expression, and the expression is a property
            // Then return itself, as the property will need to be resolved by the caller if needed.
            if (depth == ResolutionDepth.ToExpression)
            {
                resolution.PropertyResolution = SimpleOperand;
                resolution.Type = ResolutionType.Property;
                resolution.ResolutionCompletedSuccessfully = true;
                return resolution;
            }

            // Try to resolve the value of the expression back
            else if (depth == ResolutionDepth.ToValue)
            {
                // Example: a NumberProperty whose stored text is 21.5 resolves to Number 21.5.
                // With NegativeModifier set, it resolves to -21.5.
                DslOperand operand = SimpleOperand;
                resolution = ResolveOperand(operand, 
                    new ModelPropertyCollection { Properties = contextDescriptor.DigitalTwinInstance.InstanceProperties },
                    contextDescriptor.IncomingProperties,
                    resolution);
                if(NegativeModifier) {
                    ApplyNegativeModifier(resolution);
                }
                return resolution;
            }
            // Any other depth leaves the flag false and adds no error message.
            return resolution;
        }

        /// <summary>
        /// Rejects a Literal node whose operand actually names a property. Otherwise the literal
        /// text is parsed by the operand's declared type, so a NumberLiteral 5 with
        /// NegativeModifier resolves to -5.
        /// </summary>
        private Resolution ResolveLiteral(ContextDescriptor contextDescriptor, Resolution resolution)
        {
            if (SimpleOperand.IsLiteral() == false)
            {
                resolution.ErrorMessages.Add("The operand was expected to be a literal value, but was not.");
                resolution.ResolutionCompletedSuccessfully = false;
                return resolution;
            }

            DslOperand operand = SimpleOperand;
            // The instance and incoming collections are passed only because ResolveOperand takes
            // them; ResolveSimpleOperand reads a literal operand's own text and never looks them
            // up.
            resolution = ResolveOperand(operand,
                new ModelPropertyCollection { Properties = contextDescriptor.DigitalTwinInstance.InstanceProperties },
                contextDescriptor.IncomingProperties,
                resolution);
            if (NegativeModifier) {
                ApplyNegativeModifier(resolution);
            }

            return resolution;
        }

        /// <summary>
        /// Executes only assignments. The right side is resolved to a value, checked against the
        /// declared type of the left property, and written into the instance properties; the
        /// written value is returned in ActionResolution.
        /// </summary>
        private async Task<Resolution> ResolveActionAsync(ContextDescriptor contextDescriptor, Resolution resolution)
        {
            // Preset to a failed Action result with a null ActionResolution, so every early return
            // below reports failure.
            resolution.Type = ResolutionType.Action;
            resolution.ActionResolution = null;
            resolution.ResolutionCompletedSuccessfully = false;

            // Any action other than an assignment is expected to be done
            // in the processor, so we flag it for the caller
            // to execute outside of here.
            if (Action != DslAction.None)
            {
                // A named action is not run here. The caller sees the cleared flag and this
                // message, and executes the action itself.
                resolution.ErrorMessages.Add("This type of action should be executed on the Processor side.");
                return resolution;
            }

            // Assignments are expected to be executed here by
            // Updating the current context and having it sent
            // back to the caller. 
            // This operation assumes there's a property to be
            // updated, so it needs to be resolved against the context.

            // But only if the assignment-operator is defined.
            if (AssignmentOperator == DslComparisonOperator.Undefined)
            {
                // An action node that has neither a named action nor an assignment operator cannot
                // be executed.
                resolution.ErrorMessages.Add("The rule has an action definition that is invalid. If it is not a DslAction, it should be an assignment operation.");
                return resolution;
            }

            // The target must be a Property node. Its operand's declared type later decides which
            // value types the assignment accepts.
            if (LeftExpression.ExpressionType == ExpressionType.Property)
            {
                // Get the left operand
                DslOperand propertyToUpdate = LeftExpression.SimpleOperand;
                // Now resolve the right side to it's value.
                var res = await RightExpression.ResolveExpressionAsync(ResolutionDepth.ToValue, contextDescriptor);

                // If the right side fails, its own Resolution is returned instead of this node's,
                // so the caller receives the right side's type and messages. The failure is also
                // logged at Error severity.
                if (!res.ResolutionCompletedSuccessfully)
                {
                    await contextDescriptor.ProcessingContext.LogMessageAsync(
                        Aldator.Modules.DigitalTwin.Abstractions.LogSeverity.Error,
                        "Failed to resolve Right expression before assignment: " + RightExpression.ToString());
                    return res;
                }

                // Assignment is the only place where we will allow undoing a property.
                // Else it would be to difficult to determine if because of a property change
                // Or of undoing a previous operation
                var assignmentExpressionResolution = PerformAssignment(
                    propertyToUpdate,
                    res,
                    new ModelPropertyCollection { Properties = contextDescriptor.DigitalTwinInstance.InstanceProperties },
                    resolution);
                // Example: for Level = Level + 1 with Level declared as NumberProperty and stored
                // as 4, the right side resolves to Number 5. That value is written back to Level
                // through ToString and returned in ActionResolution.
                return assignmentExpressionResolution;
            }
            else
            {
                resolution.ActionResolution = null;
                // Assigning to a literal, a function result or a compound expression is refused
                // before the right side is resolved.
                resolution.ErrorMessages.Add("Only a property can be assigned.");
                return resolution;
            }
        }

        /// <summary>
        /// Resolves the left side and then the right side to values. If either fails, a left or
        /// right marker and that side's messages are collected, the joined text is logged at Error
        /// severity, and the result is a false Boolean with the flag cleared.
        /// </summary>
        private async Task<Resolution> ResolveComparisonAsync(ContextDescriptor contextDescriptor, Resolution resolution)
        {
            resolution.ResolutionCompletedSuccessfully = false;
            resolution.Type = ResolutionType.Boolean;
            resolution.BoolResolution = false;

            var resLeft = await LeftExpression.ResolveExpressionAsync(ResolutionDepth.ToValue, contextDescriptor);
            if (!resLeft.ResolutionCompletedSuccessfully)
            {
                resolution.ErrorMessages.Add("Left expression could not be resolved.");
                if (resLeft.ErrorMessages.Count > 0) { resolution.ErrorMessages.AddRange(resLeft.ErrorMessages); }
                await contextDescriptor.ProcessingContext.LogMessageAsync(Aldator.Modules.DigitalTwin.Abstractions.LogSeverity.Error, string.Join(" ", resolution.ErrorMessages));
                return resolution;
            }

            var resRight = await RightExpression.ResolveExpressionAsync(ResolutionDepth.ToValue, contextDescriptor);
            if (!resRight.ResolutionCompletedSuccessfully)
            {
                resolution.ErrorMessages.Add("Right expression could not be resolved.");
                if (resRight.ErrorMessages.Count > 0) { resolution.ErrorMessages.AddRange(resRight.ErrorMessages); }
                await contextDescriptor.ProcessingContext.LogMessageAsync(Aldator.Modules.DigitalTwin.Abstractions.LogSeverity.Error, string.Join(" ", resolution.ErrorMessages));
                return resolution;
            }

            // Whether the two resolved types are compatible is decided inside PerformComparison,
            // not here.
            return PerformComparison(resLeft, resRight, ComparisonOperator, resolution);
        }

        /// <summary>
        /// Follows the same steps as ResolveComparisonAsync, but failures are only collected in
        /// ErrorMessages and not logged. The result starts as a failed Boolean, and
        /// PerformArithmeticOperation then takes its type from the left operand.
        /// </summary>
        private async Task<Resolution> ResolveArithmeticAsync(ContextDescriptor contextDescriptor, Resolution resolution)
        {
            resolution.ResolutionCompletedSuccessfully = false;
            resolution.Type = ResolutionType.Boolean;
            resolution.BoolResolution = false;

            var resLeft = await LeftExpression.ResolveExpressionAsync(ResolutionDepth.ToValue, contextDescriptor);
            if (!resLeft.ResolutionCompletedSuccessfully)
            {
                resolution.ErrorMessages.Add("Left expression could not be resolved.");
                if (resLeft.ErrorMessages.Count > 0) { resolution.ErrorMessages.AddRange(resLeft.ErrorMessages); }
                return resolution;
            }

            var resRight = await RightExpression.ResolveExpressionAsync(ResolutionDepth.ToValue, contextDescriptor);
            if (!resRight.ResolutionCompletedSuccessfully)
            {
                resolution.ErrorMessages.Add("Right expression could not be resolved.");
                if (resRight.ErrorMessages.Count > 0) { resolution.ErrorMessages.AddRange(resRight.ErrorMessages); }
                return resolution;
            }

            // The negation applies to the computed result, so a negated node adding 2 and 3 gives
            // -5.
            resolution = PerformArithmeticOperation(resLeft, resRight, ArithmeticOperator, resolution);
            if (NegativeModifier) {
                ApplyNegativeModifier(resolution);
            }
            return resolution;
        }

        /// <summary>
        /// Before anything is resolved, the declared ResolutionType of both children must be
        /// Boolean. Otherwise an error is logged and neither side is evaluated.
        /// </summary>
        private async Task<Resolution> ResolveLogicalAsync(ContextDescriptor contextDescriptor, Resolution resolution)
        {
            resolution.ResolutionCompletedSuccessfully = false;
            resolution.Type = ResolutionType.Boolean;
            resolution.BoolResolution = false;

            if (!HasCompatibleTypesAndOperators())
            {
                resolution.ErrorMessages.Add("Logical operations only work when both expressions resolve to boolean values.");
                await contextDescriptor.ProcessingContext.LogMessageAsync(Aldator.Modules.DigitalTwin.Abstractions.LogSeverity.Error, string.Join(" ", resolution.ErrorMessages));
                return resolution;
            }

            // Both sides are resolved before the operator is applied, even when the left value
            // already decides an And or an Or, so functions on the right side still run.
            var resLeft = await LeftExpression.ResolveExpressionAsync(ResolutionDepth.ToValue, contextDescriptor);
            if (!resLeft.ResolutionCompletedSuccessfully)
            {
                resolution.ErrorMessages.Add("Left expression could not be resolved.");
                if (resLeft.ErrorMessages.Count > 0) { resolution.ErrorMessages.AddRange(resLeft.ErrorMessages); }
                await contextDescriptor.ProcessingContext.LogMessageAsync(Aldator.Modules.DigitalTwin.Abstractions.LogSeverity.Error, string.Join(" ", resolution.ErrorMessages));
                return resolution;
            }

            var resRight = await RightExpression.ResolveExpressionAsync(ResolutionDepth.ToValue, contextDescriptor);
            if (!resRight.ResolutionCompletedSuccessfully)
            {
                resolution.ErrorMessages.Add("Right expression could not be resolved.");
                if (resRight.ErrorMessages.Count > 0) { resolution.ErrorMessages.AddRange(resRight.ErrorMessages); }
                await contextDescriptor.ProcessingContext.LogMessageAsync(Aldator.Modules.DigitalTwin.Abstractions.LogSeverity.Error, string.Join(" ", resolution.ErrorMessages));
                return resolution;
            }

            // Example: a true left side and a false right side give false for And and true for Or.
            // An Undefined operator clears the flag and adds a message, but unlike the failures
            // above it is not logged.
            switch (LogicalOperator)
            {
                case (DslLogicalOperator.Undefined):
                    resolution.ErrorMessages.Add("The logical operator is not defined.");
                    return resolution;

                case (DslLogicalOperator.And):
                    resolution.BoolResolution = resLeft.BoolResolution && resRight.BoolResolution;
                    break;

                case (DslLogicalOperator.Or):
                    resolution.BoolResolution = resLeft.BoolResolution || resRight.BoolResolution;
                    break;
            }

            resolution.ResolutionCompletedSuccessfully = true;
            resolution.Type = ResolutionType.Boolean;
            return resolution;
        }

        /// <summary>
        /// Resolves every parameter to a value, successful or not, and passes them all to the
        /// function in order. The function's Resolution then replaces this node's fresh one.
        /// </summary>
        private async Task<Resolution> ResolveFunctionAsync(ContextDescriptor contextDescriptor, Resolution resolution)
        {
            var parameters = new List<Resolution>();
            foreach (Expression e in FunctionParameters)
            {
                parameters.Add(await e.ResolveExpressionAsync(ResolutionDepth.ToValue, contextDescriptor));
            }

            try
            {
                resolution = await Function.ExecuteAsync(parameters, contextDescriptor);
                if(NegativeModifier) {
                    ApplyNegativeModifier(resolution);
                }
                // Success is decided by the parameters alone: true when every parameter resolved,
                // false otherwise, whatever flag the function itself set.
                resolution.ResolutionCompletedSuccessfully = parameters.All(p => p.ResolutionCompletedSuccessfully);
            }
            catch (Exception ex)
            {
                // If the function throws, the node's fresh Resolution is returned, marked failed
                // and carrying the function's name and the exception message.
                resolution.ResolutionCompletedSuccessfully = false;
                resolution.ErrorMessages.Add("Exception while executing the function '" + Function.Name + "': " + ex.Message);
            }

            return resolution;
        }

        /// <summary>
        /// Compares two resolved values, choosing the branch by the left type. Numbers, strings and
        /// date/time strings support all six operators, while booleans support only Equals and
        /// NotEquals. Incompatible types leave a failed Boolean with no error message.
        /// </summary>
        private Resolution PerformComparison(Resolution resLeft, Resolution resRight,
            DslComparisonOperator comparisonOperator, Resolution resolution)
        {
            resolution.ResolutionCompletedSuccessfully = false;
            resolution.Type = ResolutionType.Boolean;

            // First, check if the incoming resolutions are compatible between them
            if (IsComparisonCompatibleWithTypes(resLeft, resRight))
            {
                // Then, see if they are Real numbers
                if (resLeft.Type == ResolutionType.Number)
                {
                    // Doubles are compared exactly, so a sum of 0.1 and 0.2 computed at runtime
                    // does not equal a literal 0.3.
                    double leftReal = resLeft.NumberResolution;
                    double rightReal = resRight.NumberResolution;

                    switch (comparisonOperator)
                    {
                        case (DslComparisonOperator.Equals):
                        {
                            resolution.BoolResolution = (leftReal == rightReal);
                            break;
                        }

                        case (DslComparisonOperator.NotEquals):
                        {
                            resolution.BoolResolution = (leftReal != rightReal);
                            break;
                        }

                        case (DslComparisonOperator.GreaterThan):
                        {
                            resolution.BoolResolution = (leftReal > rightReal);
                            break;
                        }

                        case (DslComparisonOperator.LowerThan):
                        {
                            resolution.BoolResolution = (leftReal < rightReal);
                            break;
                        }

                        case (DslComparisonOperator.GreaterOrEqualTo):
                        {
                            resolution.BoolResolution = (leftReal >= rightReal);
                            break;
                        }

                        case (DslComparisonOperator.LowerOrEqualTo):
                        {
                            resolution.BoolResolution = (leftReal <= rightReal);
                            break;
                        }

                        default:
                            {
                                // An operator other than the six comparisons marks the result as
                                // Undefined as well as failed.
                                resolution.ErrorMessages.Add($"The comparison operator {comparisonOperator} for this expression is not supported");
                                resolution.Type = ResolutionType.Undefined;
                                return resolution;
                            }
                    }

                    resolution.ResolutionCompletedSuccessfully = true;
                    return resolution;

                }
                else if (resLeft.Type == ResolutionType.String)
                {
                    // We're dealing with strings here
                    String leftString = resLeft.StringResolution;
                    // String.Compare without options uses the current culture and is
                    // case-sensitive, so the ordering operators follow culture rules rather than
                    // character codes.
                    String rightString = resRight.StringResolution;

                    resolution.ResolutionCompletedSuccessfully = true;
                    switch (comparisonOperator)
                    {
                        case (DslComparisonOperator.Equals):
                        {
                            resolution.BoolResolution = (String.Compare(leftString, rightString) == 0);
                            break;
                        }

                        case (DslComparisonOperator.NotEquals):
                        {
                            resolution.BoolResolution = (String.Compare(leftString, rightString) != 0);
                            break;
                        }

                        case (DslComparisonOperator.GreaterThan):
                        {
                            resolution.BoolResolution = (String.Compare(leftString, rightString) > 0);
                            break;
                        }

                        case (DslComparisonOperator.LowerThan):
                        {
                            resolution.BoolResolution = (String.Compare(leftString, rightString) < 0);
                            break;
                        }

                        case (DslComparisonOperator.GreaterOrEqualTo):
                        {
                            resolution.BoolResolution = (String.Compare(leftString, rightString) >= 0);
                            break;
                        }

                        case (DslComparisonOperator.LowerOrEqualTo):
                        {
                            resolution.BoolResolution = (String.Compare(leftString, rightString) <= 0);
                            break;
                        }

                        default:
                            {
                                resolution.ErrorMessages.Add($"The comparison operator {comparisonOperator} for this expression is not supported");
                                resolution.ResolutionCompletedSuccessfully = false;
                                resolution.Type = ResolutionType.Undefined;
                                return resolution;
                            }
                    }
                }
                else if (resRight.Type == ResolutionType.Boolean)
                {
                    // We're dealing with booleans here
                    bool leftBool = resLeft.BoolResolution;
                    // After the compatibility check, a Boolean right side can only pair with a
                    // Boolean left side, so this branch always handles two booleans.
                    bool rightBool = resRight.BoolResolution;

                    resolution.ResolutionCompletedSuccessfully = true;
                    switch (comparisonOperator)
                    {
                        case (DslComparisonOperator.Equals):
                        {
                            resolution.BoolResolution = (leftBool == rightBool);
                            break;
                        }

                        case (DslComparisonOperator.NotEquals):
                        {
                            resolution.BoolResolution = (leftBool != rightBool);
                            break;
                        }

                        default:
                            {
                                resolution.ErrorMessages.Add($"The comparison operator {comparisonOperator} for this expression is not supported");
                                resolution.Type = ResolutionType.Undefined;
                                return resolution;
                            }

                    }
                }
                else if (resLeft.Type == ResolutionType.DateTimeString)
                {
                    // We're dealing with date/times here

                    DateTimeOffset leftDatetime;
                    // The left date text is parsed again here. A failed parse throws instead of
                    // returning a failed Resolution, and the exception propagates out of the
                    // comparison.
                    if (!DateTimeOffset.TryParse(resLeft.DateTimeResolution, out leftDatetime))
                    {
                        throw new Exception("Could not parse the left date/time for comparison");
                    }

                    DateTimeOffset rightDatetime;
                    // The right side may be a plain String that IsResolutionDateTimeString
                    // accepted because it parses as a date, and in that case its StringResolution
                    // is read.
                    if (!DateTimeOffset.TryParse(
                        resRight.Type == ResolutionType.DateTimeString ? 
                        resRight.DateTimeResolution : resRight.StringResolution, out rightDatetime))
                    {
                        throw new Exception("Could not parse the right-side date/time for comparison");
                    }

                    resolution.ResolutionCompletedSuccessfully = true;
                    // DateTimeOffset compares instants, so two values with different offsets that
                    // name the same moment are equal.
                    switch (comparisonOperator)
                    {
                        case (DslComparisonOperator.Equals):
                        {
                            resolution.BoolResolution = (leftDatetime == rightDatetime);
                            break;
                        }

                        case (DslComparisonOperator.NotEquals):
                        {
                            resolution.BoolResolution = (leftDatetime != rightDatetime);
                            break;
                        }

                        case (DslComparisonOperator.GreaterThan):
                        {
                            resolution.BoolResolution = (leftDatetime > rightDatetime);
                            break;
                        }

                        case (DslComparisonOperator.LowerThan):
                        {
                            resolution.BoolResolution = (leftDatetime < rightDatetime);
                            break;
                        }

                        case (DslComparisonOperator.GreaterOrEqualTo):
                        {
                            resolution.BoolResolution = (leftDatetime >= rightDatetime);
                            break;
                        }

                        case (DslComparisonOperator.LowerOrEqualTo):
                        {
                            resolution.BoolResolution = (leftDatetime <= rightDatetime);
                            break;
                        }

                        default:
                            // An unlisted operator leaves the result a failed Boolean with no
                            // message.
                            resolution.ResolutionCompletedSuccessfully = false;
                            break;
                    }       
                }

            }

            return resolution;
        }

        /// <summary>
        /// Combines two resolved values. String plus String concatenates (ab and cd give abcd), and
        /// Number with Number supports the four basic operators; any other pairing fails with a
        /// message. The result type starts as the left type.
        /// </summary>
        private Resolution PerformArithmeticOperation(Resolution resLeft, Resolution resRight,
            DslArithmeticOperator arithmeticOperator, Resolution resolution)
        {
            resolution.ResolutionCompletedSuccessfully = false;
            resolution.Type = resLeft.Type;

            // First check if the incoming resolutions are compatible between them
            if (!IsOperationCompatibleWithTypes(arithmeticOperator, resLeft.Type, resRight.Type))
            {
                resolution.ErrorMessages.Add($"The types are not compatible for this arithmetic operator {arithmeticOperator}");
                return resolution;
            }

            // Then, if the operator is addition and the statement are strings
            // then, concatenate them and do nothing else.
            switch (resLeft.Type)
            {
                // If they are strings, only adding is supported
                case (ResolutionType.String):
                {
                    if (arithmeticOperator == DslArithmeticOperator.Add)
                    {
                        resolution.StringResolution = resLeft.StringResolution + resRight.StringResolution;
                        resolution.Type = ResolutionType.String;
                        resolution.ResolutionCompletedSuccessfully = true;
                        return resolution;
                    }
                    else
                    {
                        resolution.ErrorMessages.Add("On Strings, adding is the only valid arithmetic operation.");
                        return resolution;
                    }
                }

                // Then, see if they are Real numbers
                case (ResolutionType.Number):
                {
                    // All other arithmetic operations work against the left side
                    try
                    {
                        // Double arithmetic does not throw on division by zero: 7 / 2 gives 3.5, 1
                        // / 0 gives positive infinity and 0 / 0 gives NaN, all reported as
                        // success.
                        double rightReal = resRight.NumberResolution;
                        double leftReal = resLeft.NumberResolution;
                        resolution.Type = ResolutionType.Number;

                        resolution.ResolutionCompletedSuccessfully = true;
                        switch (arithmeticOperator)
                        {
                            case DslArithmeticOperator.Add:
                                {
                                    resolution.NumberResolution = leftReal + rightReal;
                                    break;
                                }

                            case DslArithmeticOperator.Subtract:
                                {
                                    resolution.NumberResolution = leftReal - rightReal;
                                    break;
                                }

                            case DslArithmeticOperator.Multiply:
                                {
                                    resolution.NumberResolution = leftReal * rightReal;
                                    break;
                                }

                            case DslArithmeticOperator.Divide:
                                {
                                    resolution.NumberResolution = leftReal / rightReal;
                                    break;
                                }

                            default:
                                // Caught just below and turned into a failed result that carries
                                // the exception's message.
                                throw new Exception("Invalid arithmetic operator for Real numbers");
                        }
                    }
                    catch (Exception e)
                    {
                        resolution.ResolutionCompletedSuccessfully = false;
                        resolution.ErrorMessages.Add("Something happened during computation: " + e.Message);
                        return resolution;
                    }
                    return resolution;
                }

            }
            return resolution;
        }

        /// <summary>
        /// Maps the target operand's declared property type to a value type, checks the right side
        /// against it and writes the value. Literal operand types fall into the default case and
        /// fail. A DateProperty accepts a DateTimeString, or a String that parses as a date.
        /// </summary>
        private Resolution PerformAssignment(DslOperand propertyToUpdate, Resolution resolutionOfRightOperand, ModelPropertyCollection instance, Resolution expressionResolution)
        {
            expressionResolution.ActionResolution = null;
            expressionResolution.ResolutionCompletedSuccessfully = false;

            ResolutionType propertyType;
            switch (propertyToUpdate.Type)
            {
                case DslSupportedType.NumberProperty:
                    propertyType = ResolutionType.Number;
                    break;

                case DslSupportedType.StringProperty:
                    propertyType = ResolutionType.String;
                    break;

                case DslSupportedType.BooleanProperty:
                    propertyType = ResolutionType.Boolean;
                    break;

                case DslSupportedType.DateProperty:
                    propertyType = ResolutionType.DateTimeString;
                    break;

                default:
                    expressionResolution.ErrorMessages.Add($"The property to update doesn't have a valid type {propertyToUpdate.Type} for a property");
                    return expressionResolution;
            }

            // First check if the incoming resolutions are compatible between them
            if (IsAssignmentCompatibleWithTypes(new Resolution { Type = propertyType }, resolutionOfRightOperand))
            {
                // The right side's value as an object, which is stored through its ToString text
                // and also returned in ActionResolution.
                object value = resolutionOfRightOperand.GetResolutionGenericValue();
                AssignProperty(propertyToUpdate.PropertyName, value, instance);

                expressionResolution.ResolutionCompletedSuccessfully = true;
                expressionResolution.ActionResolution = value;
                return expressionResolution;
            }

            expressionResolution.ErrorMessages.Add($"The types of the property and the value to assign are not compatible: {propertyType} and {resolutionOfRightOperand.Type}");
            return expressionResolution;
        }

        /// <summary>
        /// Updates only a property the instance already has, replacing its stored string. An
        /// unknown name throws, and neither PerformAssignment nor ResolveActionAsync catches the
        /// exception.
        /// </summary>
        private void AssignProperty(string propertyName, object value, ModelPropertyCollection instance)
        {
            if(instance.Properties.ContainsKey(propertyName))
            {
                // Instance values are kept as strings and parsed again on every read, so later
                // reads succeed only if this text parses under the property's declared type.
                instance.Properties[propertyName].Value = value.ToString();
                return;
            }

            throw new Exception("Only instance properties can be assigned.");
        }

        /// <summary>
        /// Checks operand types statically from the declared ResolutionType of both children,
        /// without resolving any value; ResolveLogicalAsync calls it before evaluating.
        /// OperatorType None, or any kind not listed, yields false.
        /// </summary>
        public bool HasCompatibleTypesAndOperators()
        {
            switch (OperatorType)
            {
                case OperatorType.Arithmetic:
                    return IsOperationCompatibleWithTypes(ArithmeticOperator, LeftExpression.ResolutionType, RightExpression.ResolutionType);

                case OperatorType.Logical:
                    return (LeftExpression.ResolutionType == ResolutionType.Boolean
                        && RightExpression.ResolutionType == ResolutionType.Boolean);

                case OperatorType.Comparison:
                    return IsComparisonCompatibleWithTypes(LeftExpression, RightExpression);

                case OperatorType.Assignment:
                    return IsAssignmentCompatibleWithTypes(LeftExpression, RightExpression);

                default:
                    return false;
            }
        }

        /// <summary>
        /// Value-level rule for assignment: each type needs the same type on the right, except
        /// DateTimeString, which also takes a String that parses as a date/time.
        /// </summary>
        private bool IsAssignmentCompatibleWithTypes(Resolution left, Resolution right)
        {
            switch (left.Type)
            {
                case (ResolutionType.Boolean):
                    return (right.Type == ResolutionType.Boolean);
                case (ResolutionType.String):
                    return (right.Type == ResolutionType.String);
                case (ResolutionType.Number):
                    return (right.Type == ResolutionType.Number);
                case (ResolutionType.DateTimeString):
                    return IsResolutionDateTimeString(right);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Declared-type version of the same rule. Here a String child counts as a date only if it
        /// is a parseable literal, see IsExpressionDateTimeString.
        /// </summary>
        private bool IsAssignmentCompatibleWithTypes(Expression left, Expression right)
        {
            switch (left.ResolutionType)
            {
                case (ResolutionType.Boolean):
                    return (right.ResolutionType == ResolutionType.Boolean);
                case (ResolutionType.String):
                    return (right.ResolutionType == ResolutionType.String);
                case (ResolutionType.Number):
                    return (right.ResolutionType == ResolutionType.Number);
                case (ResolutionType.DateTimeString):
                    return IsExpressionDateTimeString(right);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Follows the same rule as assignment. PerformComparison applies it to the resolved values
        /// of both sides.
        /// </summary>
        private bool IsComparisonCompatibleWithTypes(Resolution left, Resolution right)
        {
            switch (left.Type)
            {
                case (ResolutionType.Boolean):
                    return (right.Type == ResolutionType.Boolean);
                case (ResolutionType.String):
                    return (right.Type == ResolutionType.String);
                case (ResolutionType.Number):
                    return (right.Type == ResolutionType.Number);
                case (ResolutionType.DateTimeString):
                    return IsResolutionDateTimeString(right);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Declared-type version used by HasCompatibleTypesAndOperators for Comparison nodes.
        /// </summary>
        private bool IsComparisonCompatibleWithTypes(Expression left, Expression right)
        {
            switch (left.ResolutionType)
            {
                case (ResolutionType.Boolean):
                    return (right.ResolutionType == ResolutionType.Boolean);
                case (ResolutionType.String):
                    return (right.ResolutionType == ResolutionType.String);
                case (ResolutionType.Number):
                    return (right.ResolutionType == ResolutionType.Number);
                case (ResolutionType.DateTimeString):
                    return IsExpressionDateTimeString(right);
                default:
                    return false;
            }
        }

        /// <summary>
        /// A String resolution counts as a date/time when DateTimeOffset.TryParse accepts its text
        /// under the current culture.
        /// </summary>
        private bool IsResolutionDateTimeString(Resolution resolution)
        {
            if (resolution.Type == ResolutionType.DateTimeString)
            {
                return true;
            }
            // Let's try to see if it's really a date/time defined in a literal
            else if (resolution.Type == ResolutionType.String)
            {
                DateTimeOffset result;
                if (DateTimeOffset.TryParse(resolution.StringResolution, out result))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike the Resolution version, a String-typed expression counts only when it is a
        /// literal whose text parses as a date. A string property or a function result never does.
        /// </summary>
        private bool IsExpressionDateTimeString(Expression expression)
        {
            if (expression.ResolutionType == ResolutionType.DateTimeString)
            {
                return true;
            }
            // Let's try to see if it's really a date/time defined in a literal
            else if (expression.ResolutionType == ResolutionType.String)
            {
                if (expression.SimpleOperand != null && expression.SimpleOperand.IsLiteral())
                {
                    DateTimeOffset result;
                    if (DateTimeOffset.TryParse(expression.SimpleOperand.LiteralValue, out result))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Arithmetic type rule: Number with Number works for any operator and String with String
        /// only for Add. Booleans and dates never take part in arithmetic.
        /// </summary>
        private static bool IsOperationCompatibleWithTypes(DslArithmeticOperator arithmeticOperator, ResolutionType left, ResolutionType right)
        {
            switch (left)
            {
                case (ResolutionType.Boolean):
                    return false;
                case (ResolutionType.String):
                    return (arithmeticOperator == DslArithmeticOperator.Add) && (right == ResolutionType.String);
                case (ResolutionType.Number):
                    return (right == ResolutionType.Number);
                case (ResolutionType.DateTimeString):
                    return (false);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Resolves a Literal or Property operand by its DslSupportedType. Literal and property
        /// forms of string, number and boolean share a parse target, and dates are handled only as
        /// DateProperty. Exceptions on the way, such as a missing message property, are swallowed
        /// and give a failed Undefined result with no message.
        /// </summary>
        private Resolution ResolveOperand(DslOperand operand, ModelPropertyCollection instance, ModelPropertyCollection incoming, Resolution resolution)
        {
            resolution.ResolutionCompletedSuccessfully = false;
            DslSupportedType dslSupportedType = operand.Type;
            switch (dslSupportedType)
            {
                case (DslSupportedType.StringProperty):
                case (DslSupportedType.StringLiteral):
                    {
                        try
                        {
                            return ResolveSimpleOperand(operand, ResolutionType.String, instance, incoming, resolution);
                        }
                        catch (Exception)
                        {
                            resolution.ResolutionCompletedSuccessfully = false;
                            resolution.Type = ResolutionType.Undefined;
                        }

                        return resolution;
                    }

                case (DslSupportedType.NumberProperty):
                case (DslSupportedType.NumberLiteral):
                    {
                        try
                        {
                            return ResolveSimpleOperand(operand, ResolutionType.Number, instance, incoming, resolution);
                        }
                        catch (Exception)
                        {
                            resolution.ResolutionCompletedSuccessfully = false;
                            resolution.Type = ResolutionType.Undefined;
                        }

                        return resolution;
                    }

                case (DslSupportedType.BooleanProperty):
                case (DslSupportedType.BooleanLiteral):
                    {
                        try
                        {
                            return ResolveSimpleOperand(operand, ResolutionType.Boolean, instance, incoming, resolution);
                        }
                        catch (Exception)
                        {
                            resolution.ResolutionCompletedSuccessfully = false;
                            resolution.Type = ResolutionType.Undefined;
                        }

                        return resolution;
                    }

                case (DslSupportedType.DateProperty):
                    {
                        try
                        {
                            return ResolveSimpleOperand(operand, ResolutionType.DateTimeString, instance, incoming, resolution);
                        }
                        catch (Exception)
                        {
                            resolution.ResolutionCompletedSuccessfully = false;
                            resolution.Type = ResolutionType.Undefined;
                        }

                        return resolution;
                    }

                // An operand whose type was never set cannot be resolved.
                case (DslSupportedType.NotDefined):
                {
                    resolution.ResolutionCompletedSuccessfully = false;
                    resolution.Type = ResolutionType.Undefined;
                    return resolution;
                }

                // Any type not listed above returns the resolution unchanged, with the flag still
                // false.
                default:
                    return resolution;
            }
        }

        /// <summary>
        /// Gets the operand's raw text and parses it into the requested type. The text comes from
        /// the literal, else from an instance property of that name, else from the incoming
        /// message; because IsLiteral is the negation of IsProperty, one of these always applies.
        /// </summary>
        private Resolution ResolveSimpleOperand(DslOperand simpleOperand, ResolutionType resolutionType, 
            ModelPropertyCollection instance, ModelPropertyCollection incomingMessage, Resolution resolution)
        {
            resolution.ResolutionCompletedSuccessfully = false;
            String literalValue = String.Empty;
            
            if (simpleOperand.IsLiteral())
            {
                literalValue = simpleOperand.LiteralValue;
            }
            else if (simpleOperand.IsProperty() && instance.Properties.ContainsKey(simpleOperand.PropertyName))
            {
                // Instance properties take precedence, so a name found in the instance is never
                // looked up in the message.
                literalValue = instance.Properties[simpleOperand.PropertyName].Value;
            }
            else if (simpleOperand.IsProperty())
            {
                // Otherwise there's a message involved. Probably for a function call.
                return ResolveMessageProperty(simpleOperand, resolutionType, incomingMessage, resolution);
            }

            switch (resolutionType)
            {
                case ResolutionType.Boolean:
                {
                    // bool.TryParse accepts true and false in any letter case, ignoring
                    // surrounding white space. Other text, including 1 and 0, falls through to the
                    // error below.
                    if (bool.TryParse(literalValue, out bool res))
                    {
                        resolution.Type = ResolutionType.Boolean;
                        resolution.BoolResolution = res;
                        resolution.ResolutionCompletedSuccessfully = true;
                        return resolution;
                    }

                    break;
                }

                case ResolutionType.String:
                {
                    // Strings need no parsing and always succeed, even when the text is empty.
                    resolution.Type = ResolutionType.String;
                    resolution.StringResolution = literalValue;
                    resolution.ResolutionCompletedSuccessfully = true;
                    return resolution;
                }

                case ResolutionType.Number:
                {
                    // Parsed with the current culture's number format. Text that is not a number
                    // falls through to the error below.
                    if (double.TryParse(literalValue, out double res))
                    {
                        resolution.Type = ResolutionType.Number;
                        resolution.NumberResolution = res;
                        resolution.ResolutionCompletedSuccessfully = true;
                        return resolution;
                    }

                    break;
                }

                case ResolutionType.DateTimeString:
                {
                    if (DateTimeOffset.TryParse(literalValue, out DateTimeOffset res))
                    {
                        resolution.Type = ResolutionType.DateTimeString;
                        // Only checked for being parseable: the original text is kept, and
                        // PerformComparison parses it again.
                        resolution.DateTimeResolution = literalValue;
                        resolution.ResolutionCompletedSuccessfully = true;
                        return resolution;
                    }

                    break;
                }
            }

            // Reached when the parse for the requested type fails, so the flag stays false.
            resolution.ErrorMessages.Add($"Property {simpleOperand.PropertyName} could not be resolved properly.");
            return resolution;
        }

        /// <summary>
        /// Applies the same parsing rules as ResolveSimpleOperand to the incoming message's value.
        /// Lookup failures throw from GetObjectForMessageProperty and are caught in ResolveOperand.
        /// </summary>
        private Resolution ResolveMessageProperty(DslOperand operand, ResolutionType resolutionType, 
            ModelPropertyCollection incoming, Resolution resolution)
        {
            resolution.ResolutionCompletedSuccessfully = false;
            string literalValue = GetObjectForMessageProperty(operand, incoming);


            switch (resolutionType)
            {
                case ResolutionType.Boolean:
                {
                    if (bool.TryParse(literalValue, out bool boolRes))
                    {
                        resolution.ResolutionCompletedSuccessfully = true;
                        resolution.Type = ResolutionType.Boolean;
                        resolution.BoolResolution = boolRes;
                        return resolution;
                    }

                    break;
                }

                case ResolutionType.String:
                {
                    resolution.ResolutionCompletedSuccessfully = true;
                    resolution.Type = ResolutionType.String;
                    resolution.StringResolution = literalValue;
                    return resolution;
                }

                case ResolutionType.Number:
                {
                    if (double.TryParse(literalValue, out double numberRes))
                    {
                        resolution.ResolutionCompletedSuccessfully = true;
                        resolution.Type = ResolutionType.Number;
                        resolution.NumberResolution = numberRes;
                        return resolution;
                    }

                    break;
                }

                case ResolutionType.DateTimeString:
                {
                    if (DateTimeOffset.TryParse(literalValue, out _))
                    {
                        resolution.ResolutionCompletedSuccessfully = true;
                        resolution.Type = ResolutionType.DateTimeString;
                        resolution.DateTimeResolution = literalValue;
                        return resolution;
                    }

                    break;
                }
            }

            resolution.ErrorMessages.Add($"Operand '{operand.PropertyName}' could not be resolved.");
            return resolution;
        }

        /// <summary>
        /// Expects exactly two dot-separated parts, the first equal to MessageTypes.Incoming
        /// ignoring case, and returns the incoming property named by the second. A name with three
        /// parts, a first part naming anything else, or a missing property all throw.
        /// </summary>
        private string GetObjectForMessageProperty(DslOperand operand, ModelPropertyCollection incoming)
        {
            string[] parts = operand.PropertyName.Split('.');
            if (parts.Length != 2)
            {
                throw new Exception($"Cannot resolve operand {operand.PropertyName}. The operand is expected to be a message property.");
            }

            if (string.Compare(parts[0], MessageTypes.Incoming, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                if (incoming.Properties.ContainsKey(parts[1]))
                {
                    return incoming.Properties[parts[1]].Value;
                }

                throw new Exception($"Could not find property named {operand.PropertyName}.");
            }
            
            throw new Exception($"Property '{operand.PropertyName}' is supposed to be a message property but it's not a supported types (expecting Incoming only).");
        }
    }
}
