/*
 * Describes rules-engine functions through attributes and builds a lookup table of them. Public
 * static methods on a fixed set of function classes carry the attributes declared here.
 * FunctionManager's constructor reads those attributes by reflection, turns each method into a
 * RulesEngineFunction bound to a delegate, and stores it under its declared name. Lookups
 * uppercase the requested name before searching. The same catalog drives a reStructuredText
 * export: one page per function, plus an index page that lists those pages by category.
 */
using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Aldator.Modules.DigitalTwin.RulesEngine.ModelParser.Functions
{
    /// <summary>
    /// Supplies the key under which FunctionManager stores the function. Lookups uppercase the
    /// requested name and the dictionary compares keys exactly, so a name declared with lowercase
    /// letters can never be found by the GetFunction overloads.
    /// </summary>
    public class NameAttribute : Attribute
    {
        public NameAttribute(string name)
        {
            Value = name;
        }

        public string Value { get; set; }
    }

    /// <summary>
    /// Repeatable. Each use adds one entry to the function's parameter list, in the order
    /// reflection returns the attributes, and the rst export prints each entry as one table row.
    /// </summary>
    [AttributeUsage(AttributeTargets.All,AllowMultiple = true)]
    public class ParameterAttribute : Attribute
    {
        /// <summary>
        /// The three values are packed into a FunctionParameter at construction, so the reader can
        /// append Value directly without building anything.
        /// </summary>
        public ParameterAttribute(string name, ResolutionType resolutionType, string description)
        {
            Value = new FunctionParameter()
            {
                Name = name,
                Type = resolutionType,
                Description = description
            };
        }

        public FunctionParameter Value { get; set; }
    }

    /// <summary>
    /// Specifies a return type explicitly. <br/>
    /// This can be set to any of the <c>ReturnType</c> options, as follows:
    /// <list type="bullet">
    ///     <item>
    ///         <c>Integer</c>. Whole number.
    ///     </item>
    ///     <item>
    ///         <c>Double</c>. Floating point number. Use <c>Double</c> only if fractional numbers are really needed, since they could make bigger models run significantly slower.  
    ///     </item>
    ///     <item>
    ///         <c>Boolean</c>. True or false.
    ///     </item>
    ///     <item>
    ///         <c>String</c>. Binary and text data.
    ///     </item>
    ///     <item>
    ///         <c>DateTime</c>. A date and (optionally) time with offset.
    ///     </item>
    /// </list>
    /// </summary>
    public class ReturnTypeAttribute : Attribute
    {
        public ReturnTypeAttribute(ResolutionType returnType)
        {
            Value = returnType;
        }

        public ResolutionType Value { get; set; }
    }

    /// <summary>
    /// When this attribute is absent, GetFunctionFromMethodInfo files the function under the Math
    /// category by default.
    /// </summary>
    public class CategoryAttribute : Attribute
    {
        public CategoryAttribute(FunctionCategory category)
        {
            Value = category;
        }

        public FunctionCategory Value { get; set; }
    }

    /// <summary>
    /// When this attribute is absent, the function's action stays DslAction.None.
    /// </summary>
    public class ActionAttribute : Attribute
    {
        public ActionAttribute(DslAction action)
        {
            Value = action;
        }

        public DslAction Value { get; set; }
    }

    /// <summary>
    /// Repeatable. The export prints no remarks as N/A, a single remark as plain text and several
    /// remarks as a numbered list.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class RemarksAttribute : Attribute
    {
        public RemarksAttribute(string remarks)
        {
            Value = remarks;
        }

        public string Value { get; set; }
    }

    /// <summary>
    /// Repeatable. Every tag is collected into the function's Tags list, but none of the lookup or
    /// export methods here read the tags.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class TagAttribute : Attribute
    {
        public TagAttribute(string tag)
        {
            Value = tag;
        }

        public string Value { get; set; }
    }

    /// <summary>
    /// Only the attribute's presence matters: the constructor always sets Value to true, and the
    /// reader copies that value into RequiresInstanceDetails.
    /// </summary>
    public class RequiresInstanceDetailsAttribute : Attribute
    {
        public RequiresInstanceDetailsAttribute()
        {
            Value = true;
        }

        public bool Value { get; set; }
    }

    /// <summary>
    /// Makes the reader bind the method as AsyncFunctionDefinition instead of FunctionDefinition
    /// and leave the other delegate null. The reader checks only that the attribute is present and
    /// never reads Value.
    /// </summary>
    public class AsyncAttribute : Attribute
    {
        public AsyncAttribute()
        {
            Value = true;
        }

        public bool Value { get; set; }
    }

    /// <summary>
    /// Free text that the export prints directly under the title of the function's rst page.
    /// </summary>
    public class DescriptionAttribute : Attribute
    {
        public DescriptionAttribute(string description)
        {
            Value = description;
        }

        public string Value { get; set; }
    }

    /// <summary>
    /// Repeatable pair of a sample call and its expected result. The export turns each pair into
    /// one row of a two-column table.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class ExampleAttribute : Attribute
    {
        public ExampleAttribute(string sample, string expectedResult)
        {
            Value = new Tuple<string, string>(sample, expectedResult);
        }

        public Tuple<string, string> Value { get; set; }
    }

    /// <summary>
    /// Holds a catalog that is built once at construction. After that, every query only reads the
    /// dictionary, and the RulesEngineFunction objects it hands out are the stored instances, not
    /// copies.
    /// </summary>
    public class FunctionManager
    {
        /// <summary>
        /// Keyed by the declared name exactly as written in NameAttribute, with the default
        /// case-sensitive comparison.
        /// </summary>
        private Dictionary<string, RulesEngineFunction> _functions =
            new Dictionary<string, RulesEngineFunction>();

        /// <summary>
        /// All reflection work happens here up front, so a duplicate function name throws from the
        /// constructor and no manager is created.
        /// </summary>
        public FunctionManager()
        {
            InitializeFunctionsThroughReflection();
        }

        /// <summary>
        /// Writes one reStructuredText page to the lowercase name plus .rst in the current working
        /// directory, overwriting any existing file. The sections are written in this order: label,
        /// title, description, usage signature, optional parameter table, return type, optional
        /// example table and remarks.
        /// </summary>
        public static void ExportFunctionToRstFile(RulesEngineFunction function)
        {
            using (StreamWriter rstFile = new StreamWriter(function.Name.ToLower() + ".rst"))
            {
                StringBuilder sb = new StringBuilder();
                var title = function.Name;
                sb.AppendLine($".. _{title.ToLower()}:");
                sb.AppendLine($"");
                sb.AppendLine(title);
                // The underline must be at least as long as the title for rst to treat it as a
                // heading. For the title ABS, this loop writes three equals signs.
                for (var i = 0; i < title.Length; i++)
                {
                    sb.Append("=");
                }

                sb.AppendLine();
                sb.AppendLine(function.Description);
                sb.AppendLine();
                sb.AppendLine("Usage");
                sb.AppendLine("-----");
                sb.AppendLine();
                sb.AppendLine(".. code:: javascript");
                sb.AppendLine();
                sb.AppendLine($"   {function.GetFunctionSignature()}");
                sb.AppendLine();
                // A function with no parameters gets no Parameters section at all, rather than an
                // empty table.
                if (function.Parameters.Count > 0)
                {
                    sb.AppendLine("Parameters");
                    sb.AppendLine("----------");
                    sb.AppendLine();
                    sb.AppendLine(".. csv-table:: ");
                    sb.AppendLine("   :widths: 20, 20, 40");
                    sb.AppendLine();
                    foreach (var p in function.Parameters)
                    {
                        sb.Append("   ");
                        // Each cell is wrapped in double quotes for the csv-table, and the type is
                        // set in italics with asterisks.
                        sb.AppendLine($"\"{p.Name}\", \"*{p.Type}*\", \"{p.Description}\"");
                    }

                    sb.AppendLine();
                }

                sb.AppendLine("Returns");
                sb.AppendLine("-------");
                sb.AppendLine(function.ReturnType.ToString());
                sb.AppendLine();
                if (function.Examples.Count > 0)
                {
                    sb.AppendLine("Examples");
                    sb.AppendLine("--------");
                    
                    sb.AppendLine();
                    sb.AppendLine(".. csv-table:: ");
                    sb.AppendLine("   :widths: 40, 30");
                    sb.AppendLine();
                    foreach (var example in function.Examples)
                    {
                        // Cells are delimited by double quotes, so any embedded double quotes
                        // become single quotes to keep each row at exactly two cells. For example,
                        // a sample f("a") is written as f('a').
                        var sample = example.Item1.Replace("\"", "'");
                        // The result gets the same quote replacement but not the backslash
                        // doubling that follows, which applies only to the sample.
                        var result = example.Item2.Replace("\"", "'");

                        //single back-slashes breaks the output, so we need to replace them with double back-slashes
                        sample = sample.Replace(@"\", @"\\");
                        sb.Append("   ");
                        sb.AppendLine($"\"{sample}\", \"{result}\"");
                    }

                    sb.AppendLine();
                }


                sb.AppendLine("Remarks");
                sb.AppendLine("-------");
                // Zero remarks print N/A, one remark prints as is, and more remarks are numbered
                // from 1. For example, two remarks become lines starting with "1." and "2.".
                if (function.Remarks.Count == 0)
                {
                    sb.AppendLine("N/A");
                }
                else if (function.Remarks.Count == 1)
                {
                    sb.AppendLine(function.Remarks[0]);
                }
                else
                {
                    for (var i = 0; i < function.Remarks.Count; i++)
                    {
                        sb.AppendLine($"{i + 1}. {function.Remarks[i]}");
                    }
                }

                rstFile.Write(sb.ToString());
                rstFile.Flush();
            }
        }

        /// <summary>
        /// Writes functions_reference.rst in the current directory: a fixed introduction, then one
        /// section per category. Each section holds a toctree that links functions/ plus the
        /// lowercase name plus .rst, the same file names ExportFunctionToRstFile creates, so those
        /// pages are expected in a functions subfolder.
        /// </summary>
        public void ExportFunctionListAsRstFile()
        {
            using (StreamWriter rstFile = new StreamWriter("functions_reference.rst"))
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(".. _functionref:");
                sb.AppendLine($"");
                sb.AppendLine("Functions in a Rules Engine Model");
                sb.AppendLine("=================================");
                sb.AppendLine(
                    "The AldaTor Model Development Tool offers a variety of functions that can be used in rules definitions to accomplish certain tasks like math operations, string manipulations, or manipulation of event lists. ");
                sb.AppendLine(
                    "Functions often take one or multiple parameters, that can be properties or literal values. They return a value that can be any of our available data types (boolean, number, string or date).");
                sb.AppendLine(
                    "In the sections below, each of the available functions is described to show how to use them (along with examples) and what to expect as a return value.");
                sb.AppendLine($"");

                // This array fixes which categories appear in the index and in what order. A
                // category value not listed here is left out of the index, even if functions
                // belong to it.
                foreach (FunctionCategory category in new FunctionCategory[]
                         {
                             FunctionCategory.Messages,
                             FunctionCategory.Alerts,
                             FunctionCategory.Math,
                             FunctionCategory.Strings,
                             FunctionCategory.Events,
                             FunctionCategory.AzureDigitalTwin,
                             FunctionCategory.SharedData,
                             FunctionCategory.Timers,
                             FunctionCategory.Simulation,
                             FunctionCategory.Miscellaneous
                         })
                {
                    string catName = category.ToString() + " functions";
                    sb.AppendLine($"{catName}");
                    // Category headings are underlined with double-quote characters of the same
                    // length as the heading, an rst adornment that differs from the page title's.
                    // For "Math functions", that is 14 characters.
                    for (var i = 0; i < catName.Length; i++)
                    {
                        sb.Append("\"");
                    }

                    sb.AppendLine($"");
                    sb.AppendLine($"{GetFunctionCategoryDescription(category)}");
                    sb.AppendLine($"");
                    sb.AppendLine($".. toctree::");
                    sb.AppendLine($"   :maxdepth: 1");
                    sb.AppendLine($"");

                    // With a category given, GetAllFunctions returns the functions sorted by name,
                    // so the toctree entries appear alphabetically.
                    foreach (var function in GetAllFunctions(category))
                    {
                        sb.AppendLine($"   functions/{function.Name.ToLower()}.rst");
                    }

                    sb.AppendLine($"");
                }

                rstFile.WriteLine(sb.ToString());
            }
        }

        /// <summary>
        /// Reads the CategoryDescriptionAttribute on the enum member of the same name. If that
        /// member has no such attribute, indexing [0] throws, so every category listed in the
        /// export needs one.
        /// </summary>
        private string GetFunctionCategoryDescription(FunctionCategory category)
        {
            Type enumType = typeof(FunctionCategory);

            return ((CategoryDescriptionAttribute) enumType.GetMember(category.ToString())
                .FirstOrDefault(m => m.DeclaringType == enumType)
                .GetCustomAttributes(typeof(CategoryDescriptionAttribute), false)[0]).Value;
        }

        /// <summary>
        /// Turns one method into a catalog entry. Single-value attributes overwrite a local
        /// default, and repeatable ones append to a list. AsyncAttribute decides which delegate
        /// type is built. If the method's signature does not match that delegate, CreateDelegate
        /// throws and the catch returns null, so the caller skips the method instead of failing
        /// construction.
        /// </summary>
        private RulesEngineFunction GetFunctionFromMethodInfo(System.Reflection.MethodInfo methodInfo)
        {
            RulesEngineFunction function = null;
            try
            {
                var attributes = Attribute.GetCustomAttributes(methodInfo);

                var requiresInstanceDetails = false;
                var name = string.Empty;
                var examples = new List<Tuple<string, string>>();
                ResolutionType returnType = ResolutionType.Undefined;
                List<FunctionParameter> parameters = new List<FunctionParameter>();
                string desc = string.Empty;
                List<string> tags = new List<string>();
                List<string> remarks = new List<string>();
                // These are the defaults used when an attribute is missing: empty name and
                // description, Undefined return type, Math category, no action, and synchronous.
                FunctionCategory category = FunctionCategory.Math;
                DslAction action = DslAction.None;
                bool isAsync = false;

                foreach (var attribute in attributes)
                {
                    // Type patterns select the handler, and attributes of any other type match no
                    // case and are ignored.
                    switch (attribute)
                    {
                        case NameAttribute nameAttribute:
                            name = nameAttribute.Value;
                            break;
                        case AsyncAttribute _:
                            isAsync = true;
                            break;
                        case ExampleAttribute exampleAttribute:
                        {
                            examples.Add(exampleAttribute.Value);
                            break;
                        }
                        case ParameterAttribute parameterAttribute:
                            parameters.Add(parameterAttribute.Value);
                            break;
                        case DescriptionAttribute descriptionAttribute:
                            desc = descriptionAttribute.Value;
                            break;
                        case ReturnTypeAttribute returnTypeAttribute:
                            returnType = returnTypeAttribute.Value;
                            break;
                        case RequiresInstanceDetailsAttribute instanceDetailsAttribute:
                            requiresInstanceDetails = instanceDetailsAttribute.Value;
                            break;
                        case CategoryAttribute categoryAttribute:
                            category = categoryAttribute.Value;
                            break;
                        case RemarksAttribute remarksAttribute:
                            remarks.Add(remarksAttribute.Value);
                            break;
                        case ActionAttribute actionAttribute:
                            action = actionAttribute.Value;
                            break;
                        case TagAttribute tagAttribute:
                            tags.Add(tagAttribute.Value);
                            break;
                    }
                }

                function = new RulesEngineFunction()
                {
                    Name = name,
                    Description = desc,
                    Parameters = parameters,
                    Examples = examples,
                    RequiresInstanceDetails = requiresInstanceDetails,
                    ReturnType = returnType,
                    Action = action,
                    Remarks = remarks,
                    Category = category,
                    Tags = tags,
                    IsAsync = isAsync,
                    Function = isAsync ? null : (FunctionDefinition)Delegate.CreateDelegate(typeof(FunctionDefinition), methodInfo),
                    AsyncFunction = isAsync ? (AsyncFunctionDefinition)Delegate.CreateDelegate(typeof(AsyncFunctionDefinition), methodInfo) : null
                };
            }
            catch (Exception)
            {
                return null;
            }

            return function;
        }

            /// <summary>
            /// Scans each public static method of the listed classes. Methods that cannot be turned
            /// into a function are dropped, and the rest are added under their names. A class
            /// missing from this array contributes nothing to the catalog.
            /// </summary>
            private void InitializeFunctionsThroughReflection()
            {
                Type[] parsableTypes =
                {
                    typeof(ActionFunctions),
                    typeof(AlertingFunctions),
                    typeof(CollectionFunctions),
                    typeof(MathFunctions),
                    typeof(StringFunctions),
                    typeof(TrigoFunctions),
                    typeof(PersistenceProvidersFunctions),
                    typeof(TimerFunctions),
                    typeof(SimulationFunctions),
                    typeof(SharedDataFunctions),
                    typeof(AnomalyDetectionFunctions),
                    typeof(MiscFunctions)
                };

                foreach (var type in parsableTypes)
                {
                    foreach (var method in type.GetMethods(
                        BindingFlags.Static | BindingFlags.Public))
                    {
                        var func = GetFunctionFromMethodInfo(method);

                        if (func != null)
                        {
                            // Dictionary.Add throws on a name that is already present, so two
                            // methods declaring the same name stop the constructor.
                            _functions.Add(func.Name, func);
                        }
                    }
                }
            }

            /// <summary>
            /// Retrieves a function (through a delegate) based on a name and
            /// list of parameters.
            /// </summary>
            /// <param name="name">Name of the desired function.</param>
            /// <param name="parameters">List of parameters that will be used
            /// for the function's delegate.</param>
            public RulesEngineFunction GetFunction(string name,
                List<Expression> parameters)
            {
                RulesEngineFunction returnValue = null;
                // The requested name is uppercased before the exact lookup, so "abs" and "ABS"
                // both find an entry stored as ABS.
                var functionName = name.ToUpper();

                if (_functions.ContainsKey(functionName))
                {
                    returnValue = _functions[functionName];
                    // Validation receives only the resolution type of each argument, in call
                    // order, and any exception it raises reaches the caller. The object returned
                    // afterwards is the shared stored instance.
                    returnValue.ValidateParameters(parameters.Select(p => p.ResolutionType).ToList());
                }
                else
                {
                    // Unlike the single-argument overload, this overload throws for an unknown
                    // name rather than returning null.
                    throw new Exception($"No function named '{functionName}' could be found.");
                }

                return returnValue;
            }

            /// <summary>
            /// Performs the lookup without any parameter validation and returns null for an unknown
            /// name.
            /// </summary>
            public RulesEngineFunction GetFunction(string name)
            {
                var functionName = name.ToUpper();

                if (_functions.ContainsKey(functionName))
                {
                    return _functions[functionName];
                }

                return null;
            }

            /// <summary>
            /// Without a category, the values come back unfiltered and in dictionary order. With a
            /// category, only matching functions are returned, sorted by name.
            /// </summary>
            public IEnumerable<RulesEngineFunction> GetAllFunctions(FunctionCategory? category = null)
            {
                if (!category.HasValue)
                {
                    return _functions.Values;
                }

                return _functions.Values.Where(f => f.Category == category.Value)
                    .OrderBy(f => f.Name);
            }

            /// <summary>
            /// Returns the stored parameter list itself, so changes made to it alter the catalog
            /// entry. Returns null when the name is unknown.
            /// </summary>
            public List<FunctionParameter> GetFunctionParameters(string name)
            {
                var functionName = name.ToUpper();

                if (_functions.ContainsKey(functionName))
                {
                    return _functions[functionName].Parameters;
                }

                return null;
            }

            /// <summary>
            /// Never returns null: an unknown name yields a message string that contains the
            /// uppercased name.
            /// </summary>
            public string GetFunctionUsage(string name)
            {
                var functionName = name.ToUpper();

                if (_functions.ContainsKey(functionName))
                {
                    return _functions[functionName].GetFunctionUsage();
                }

                return $"No function with the name {functionName} could be found.";
            }

            /// <summary>
            /// A PossibleFunction token has its last character dropped before an exact lookup, so
            /// "ABS(" becomes "ABS". Such a token must therefore hold at least one character.
            /// </summary>
            public RulesEngineFunction GetFunctionFromPartialName(DslToken token)
            {
                if (token.TokenType == TokenType.PossibleFunction)
                {
                    //possible function name with parenthesis
                    return GetFunction(token.Value.Substring(0, token.Value.Length - 1));
                }
                // Other tokens need more than two characters. The first key that starts with the
                // uppercased text is returned, and when several names share that prefix, the pick
                // follows dictionary enumeration order. Shorter or unmatched text yields null.
                if (token.Value.Length > 2)
                {
                    var func = _functions.Keys.FirstOrDefault(n => n.StartsWith(token.Value.ToUpper()));

                    if (func != null)
                    {
                        return GetFunction(func);
                    }
                }

                return null;
            }
        }
    }
