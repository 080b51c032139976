/*
 * Describes one function that rules can call: its parameters, return type, documentation and the
 * delegate that implements it. It also runs that delegate. ExecuteAsync checks argument types
 * through ValidateParameters. CallFunction unpacks each Resolution into a plain object and invokes
 * either the synchronous or the asynchronous delegate, and the returned object is turned back into
 * a Resolution of ReturnType. Validation failures surface as exceptions whose message contains the
 * text from GetFunctionUsage.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;

    /// <summary>
    /// Both delegates take the unpacked arguments as one object array, with the context descriptor
    /// first when instance details are required.
    /// </summary>
    public delegate Task<object> AsyncFunctionDefinition(params object[] parameters);
    public delegate object FunctionDefinition(params object[] parameters);

    public class RulesEngineFunction
    {
        /// <summary>
        /// Number of leading arguments that CallFunction adds before the rule's own arguments; the
        /// check in CallFunction compares against it.
        /// </summary>
        public const int NumberOfInstanceParameters = 1;

        public string Name { get; set; }

        public string Description { get; set; }

        public List<FunctionParameter> Parameters { get; set; } = new List<FunctionParameter>();

        /// <summary>
        /// Built again from Parameters on each read, so it always matches the current parameter
        /// list.
        /// </summary>
        public List<ResolutionType> ParameterTypes => Parameters.Select(p => p.Type).ToList();

        public ResolutionType ReturnType { get; set; }

        public FunctionDefinition Function { get; set; }

        public AsyncFunctionDefinition AsyncFunction { get; set; }

        public List<string> Remarks { get; set; } = new List<string>();

        public List<Tuple<string, string>> Examples { get; set; } = new List<Tuple<string, string>>();

        public DslAction Action { get; set; }

        public List<string> Tags { get; set; } = new List<string>();

        public FunctionCategory Category { get; set; }

        public bool RequiresInstanceDetails { get; set; }

        /// <summary>
        /// Picks AsyncFunction instead of Function in CallFunction; only the chosen delegate is
        /// invoked.
        /// </summary>
        public bool IsAsync { get; set; }

        /// <summary>
        /// The result takes ReturnType before the call, and its value is parsed from the returned
        /// object's text. For example, a returned integer 3 with ReturnType Number becomes "3" and
        /// then 3.0. Property and Undefined return types leave the value fields at their defaults.
        /// A null return throws for Boolean, String, Number and DateTimeString.
        /// </summary>
        public async Task<Resolution> ExecuteAsync(List<Resolution> parameters, ContextDescriptor contextDescriptor)
        {
            var returnValue = new Resolution();
            returnValue.Type = ReturnType;

            // ValidateParameters throws on any mismatch instead of returning false, so a bad
            // argument list stops here with the usage text.
            var isValid = this.ValidateParameters(parameters.Select(p => p.Type).ToList());

            if (isValid)
            {
                object returnedValue = await this.CallFunction(parameters, contextDescriptor);

                switch (ReturnType)
                {
                    case ResolutionType.Boolean:
                        returnValue.BoolResolution = bool.Parse(returnedValue.ToString());
                        break;

                    case ResolutionType.String:
                        returnValue.StringResolution = returnedValue.ToString();
                        break;

                    case ResolutionType.Number:
                        returnValue.NumberResolution = double.Parse(returnedValue.ToString());
                        break;

                    case ResolutionType.DateTimeString:
                        returnValue.DateTimeResolution = returnedValue.ToString();
                        break;

                    case ResolutionType.Action:
                        returnValue.ActionResolution = returnedValue;
                        break;
                }

                return returnValue;
            }

            throw new Exception($"The function cannot be executed as the parameters were invalid.");
        }

        ///<summary>
        /// This function actually calls the function defined in the definition given the parameters.
        /// If the function is marked as requiring Full Instance Details, that parameter is always inserted
        /// in the first position in the parameters array, as defined by the delegate that gets invoked.
        ///</summary>
        private async Task<object> CallFunction(List<Resolution> parameters, ContextDescriptor contextDescriptor)
        {
            // Example: with instance details required and rule arguments 5 and "abc", the delegate
            // receives [contextDescriptor, 5.0, "abc"].
            var parametersToPassToTarget = new List<object>();
            if (this.RequiresInstanceDetails)
            {
                parametersToPassToTarget.Add(contextDescriptor);

                // This is a double-check that we don't forget to modify this value
                // if we ever add new required instance parameters. It could help
                // to place this code elsewhere.
                if (parametersToPassToTarget.Count != RulesEngineFunction.NumberOfInstanceParameters)
                {
                    throw new Exception("Assert: someone forgot to update the value for NumberOfInstanceParameters.");
                }
            }

            foreach (var parameter in parameters)
            {
                // Each Resolution is unpacked by its Type; Property, Action and Undefined
                // arguments throw in GetObjectFromResolution.
                parametersToPassToTarget.Add(this.GetObjectFromResolution(parameter));
            }

            if (IsAsync)
            {
                return await this.AsyncFunction(parametersToPassToTarget.ToArray());
            }

            return this.Function(parametersToPassToTarget.ToArray());
        }

        /// <summary>
        /// Mirrors Resolution.GetResolutionGenericValue, except that types it can't unpack throw
        /// instead of giving null.
        /// </summary>
        private object GetObjectFromResolution(Resolution parameter)
        {
            switch (parameter.Type)
            {
                case ResolutionType.Boolean:
                    return parameter.BoolResolution;

                case ResolutionType.String:
                    return parameter.StringResolution;

                case ResolutionType.Number:
                    return parameter.NumberResolution;

                case ResolutionType.DateTimeString:
                    return parameter.DateTimeResolution;

                default:
                    throw new Exception("We can't handle undefined types");
            }
        }

        /// <summary>
        /// Validates the parameters asserting that the number are correct according to the
        /// function definition, as well as that they're in the right order and of the right types.
        /// </summary>
        /// <param name="parameters">Parameters to validate.</param>
        /// <returns>True if the parameters respect the function definition, false otherwise.</returns>
        public bool ValidateParameters(List<ResolutionType> parameters)
        {
            // The usage text is built first because both failure paths use it in their message.
            var usage = this.GetFunctionUsage();
            // A wrong count throws with the usage text alone as its message.
            if (parameters.Count != this.ParameterTypes.Count)
            {
                throw new Exception($"{usage}");
            }
            else
            {
                for (int i = 0; i < parameters.Count; i++)
                {
                    // Types are checked position by position, so the first wrong one decides the
                    // message.
                    if (!this.AreTypesCompatible(this.ParameterTypes[i], parameters[i]))
                    {
                        string ordinalSuffix = "th";
                        switch (i)
                        {
                            // These are special cases outside the standard rule.
                            case (0):
                                ordinalSuffix = "1st";
                                break;
                            case (1):
                                ordinalSuffix = "2nd";
                                break;
                            case (2):
                                ordinalSuffix = "3rd";
                                break;
                            default:
                                // Beyond the third position, the index plus one gets "th"; for
                                // example, index 3 gives "4th".
                                ordinalSuffix = $"{i + 1}th";
                                break;
                        }

                        throw new Exception("The " + ordinalSuffix + " parameter is the wrong type. " + $"{usage}");
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Example: for a function named f with one Number parameter a, the text is a header line
        /// naming 'f' followed by "- a (Number): " and a's description, each on its own line.
        /// </summary>
        public string GetFunctionUsage()
        {
            var usage = new StringBuilder();
            usage.AppendLine($"The function '{this.Name}' takes the following parameters:");
            foreach (var parameter in this.Parameters)
            {
                usage.AppendLine($"- {parameter.Name} ({parameter.Type}): {parameter.Description}");
            }

            return usage.ToString();
        }

        /// <summary>
        /// Example: name f with parameters a and b gives "f(a, b)"; types are left out.
        /// </summary>
        public string GetFunctionSignature()
        {
            return this.Name + "(" + string.Join(", ", this.Parameters.Select(p => p.Name)) + ")";
        }

        /// <summary>
        /// Matching is exact, except that a DateTimeString parameter also accepts a String
        /// argument. An expected type other than Number, String, Boolean or DateTimeString means
        /// the function definition itself is malformed, and the method throws.
        /// </summary>
        private bool AreTypesCompatible(ResolutionType expectedType, ResolutionType providedType)
        {
            switch (expectedType)
            {
                case ResolutionType.Number:
                    {
                        return providedType == ResolutionType.Number;
                    }

                case ResolutionType.String:
                    {
                        return providedType == ResolutionType.String;
                    }

                case ResolutionType.Boolean:
                    {
                        return providedType == ResolutionType.Boolean;
                    }

                case ResolutionType.DateTimeString:
                    {
                        return providedType == ResolutionType.DateTimeString || providedType == ResolutionType.String;
                    }

                default:
                    {
                        throw new Exception($"Function is improperly defined - Parameter type is undefined");
                    }
            }
        }
    }
}
