/*
 * Turns a twin object into a flat name-to-value map on a DTO and writes such a map back onto an
 * object. The reflective pair walks a supplied PropertyInfo array: collections and arrays become
 * maps keyed "0", "1", …, and other values go in unchanged. On the way back, each property's .NET
 * type name picks a conversion, with arrays, collections and custom classes parsed from JSON text.
 * The rule-based pair uses a RuleBasedDigitalTwinModel's instance properties, event lists and
 * anomaly data points. It stores lists under prefixed names cleaned by a shared regex and reads
 * them back by the keys "0" to count minus one.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Xml;
using Aldator.Modules.DigitalTwin.RulesEngine.Common;
using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;

namespace Aldator.AzureDigitalTwins.PersistenceProvider
{
    public static class SerializationHandler
    {
        /// <summary>
        /// Matches each run of one or more characters outside ASCII letters, digits and underscore,
        /// so Replace(…, "_") collapses every run into a single underscore: "Zone A/Temp" becomes
        /// "Zone_A_Temp" and "a--b" becomes "a_b".
        /// </summary>
        static System.Text.RegularExpressions.Regex _regex = new System.Text.RegularExpressions.Regex("([^A-Za-z0-9_]+)");

        /// <summary>
        /// AldaTor RTDT component name for azure persistence
        /// </summary>
        public const string ADT_RTDT_COMPONENT = "aldator_rtdt";

        /// <summary>
        /// The PersistenceManager will call this to create an ADT DTO from an RTDT
        /// </summary>
        /// <param name="rtdt">RTDT reference</param>
        /// <param name="modelId">model identifier as known by ADT</param>
        /// <param name="instanceId">ADT instance ID of the RTDT</param>
        /// <param name="dtTypeProperties">Required properties from RTDT</param>
        /// <returns><see cref="AzureDigitalTwinDTO"/> DTO</returns>
        public static AzureDigitalTwinDTO SerializeToPersistenceDTO(object rtdt, string modelId, string instanceId, PropertyInfo[] dtTypeProperties)
        {
            // Twin id, component name and model id are set before any property is read, so they
            // are present even when the property array is empty.
            AzureDigitalTwinDTO dto = new AzureDigitalTwinDTO()
            {
                TwinId = instanceId,
                ComponentName = ADT_RTDT_COMPONENT,
                ModelId = modelId
            };

            // All properties are read while holding this instance's monitor, so any code that also
            // locks the same instance is kept out until every value has been read, giving one
            // consistent snapshot.
            lock (rtdt)
            {
                foreach (PropertyInfo prop in dtTypeProperties)
                {
                    // Skip handling of properties that accept parameter (like array index) during get or set
                    if (prop.GetIndexParameters().Length > 0)
                    {
                        continue;
                    }

                    // Checked before IsArray: every constructed generic type but a nullable value
                    // goes through SerializeGenericParametersType, which returns null for generic
                    // types it does not recognise.
                    if (prop.PropertyType.IsGenericType && Nullable.GetUnderlyingType(prop.PropertyType) == null)
                    {
                        // Serialize List, Dictionary, Queue etc of RTDT to ADT-supported Map type.
                        IDictionary serializedType = SerializeGenericParametersType(rtdt, prop);
                        // For dictionary-typed properties the returned map is the twin's own
                        // dictionary instance, so the DTO shares it and later changes to the twin
                        // show through; list-like collections are copied into a new map.
                        dto.PropertyValues.Add(prop.Name, serializedType);
                    }
                    else if (prop.PropertyType.IsArray)
                    {
                        // Serialize array to ADT-supported Map type.
                        IDictionary serializedType = SerializeArrayType(rtdt, prop);
                        dto.PropertyValues.Add(prop.Name, serializedType);
                    }
                    else
                    {
                        // map primitive type to ADT-accepted types of bool, date, double, long and string. 
                        object propValue = prop.GetValue(rtdt);
                        // Enums, dates and custom classes are stored as the live object with no
                        // conversion here; the reader later parses enums from ToString() and
                        // custom classes from JSON text.
                        dto.PropertyValues.Add(prop.Name, propValue);
                    }
                }
            }
            return dto;
        }


        /// <summary>
        /// PersistenceManger will call this to update RTDT from persisted ADT DTO 
        /// </summary>
        /// <param name="rtdt"></param>
        /// <param name="dto"></param>
        /// <param name="dtTypeProperties"></param>
        public static void UpdateRTDTFromPersistenceDTO(object rtdt, AzureDigitalTwinDTO dto, PropertyInfo[] dtTypeProperties)
        {
            // Properties absent from the DTO keep their current value, and a conversion that
            // throws ends the loop with earlier properties already updated.
            foreach (PropertyInfo prop in dtTypeProperties)
            {
                if (prop.GetIndexParameters().Length == 0 && dto.PropertyValues.ContainsKey(prop.Name))
                {
                    // A nullable value takes the case of its underlying type; a stored null stays null.
                    Type propType = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                    if (propType != prop.PropertyType && dto.PropertyValues[prop.Name] == null)
                    {
                        prop.SetValue(rtdt, null);
                        continue;
                    }
                    // Resolve possible data types of ADT to .Net data types of primitive types.
                    switch (propType.Name)
                    {
                        // The case is picked from the CLR type name alone, so a stored double goes
                        // through Convert's rounding for integer targets: 2.5 becomes Int32 2 and
                        // 3.5 becomes 4.
                        case "Boolean":
                            prop.SetValue(rtdt, Convert.ToBoolean(dto.PropertyValues[prop.Name]));
                            break;
                        case "Byte":
                            prop.SetValue(rtdt, Convert.ToByte(dto.PropertyValues[prop.Name]));
                            break;
                        case "SByte":
                            prop.SetValue(rtdt, Convert.ToSByte(dto.PropertyValues[prop.Name]));
                            break;
                        case "Int16":
                            prop.SetValue(rtdt, Convert.ToInt16(dto.PropertyValues[prop.Name]));
                            break;
                        case "UInt16":
                            prop.SetValue(rtdt, Convert.ToUInt16(dto.PropertyValues[prop.Name]));
                            break;
                        case "Int32":
                            prop.SetValue(rtdt, Convert.ToInt32(dto.PropertyValues[prop.Name]));
                            break;
                        case "UInt32":
                            prop.SetValue(rtdt, Convert.ToUInt32(dto.PropertyValues[prop.Name]));
                            break;
                        case "Int64":
                            prop.SetValue(rtdt, Convert.ToInt64(dto.PropertyValues[prop.Name]));
                            break;
                        case "UInt64":
                            prop.SetValue(rtdt, Convert.ToUInt64(dto.PropertyValues[prop.Name]));
                            break;
                        case "float":
                        case "Single":
                            prop.SetValue(rtdt, Convert.ToSingle(dto.PropertyValues[prop.Name]));
                            break;
                        case "Double":
                            prop.SetValue(rtdt, Convert.ToDouble(dto.PropertyValues[prop.Name]));
                            break;
                        case "Decimal":
                            prop.SetValue(rtdt, Convert.ToDecimal(dto.PropertyValues[prop.Name]));
                            break;
                        case "String":
                            prop.SetValue(rtdt, Convert.ToString(dto.PropertyValues[prop.Name]));
                            break;
                        case "DateTime":
                            // With Utc mode XmlConvert converts the parsed ISO 8601 text to UTC,
                            // so 12:00+02:00 comes back as 10:00 with Kind Utc.
                            prop.SetValue(rtdt, XmlConvert.ToDateTime(dto.PropertyValues[prop.Name].ToString(), XmlDateTimeSerializationMode.Utc));
                            break;
                        case "DateTimeOffset":
                            DateTime serializedAsDateTime = XmlConvert.ToDateTime(dto.PropertyValues[prop.Name].ToString(), XmlDateTimeSerializationMode.Utc);
                            DateTime.SpecifyKind(serializedAsDateTime, DateTimeKind.Utc);
                            // A Utc-kind DateTime converts implicitly to a DateTimeOffset with a
                            // zero offset, so the restored value is expressed in UTC.
                            DateTimeOffset dateTimeOffset = serializedAsDateTime;
                            prop.SetValue(rtdt, dateTimeOffset);
                            break;
                        default:
                            // Enums, arrays, collections and custom classes all land here because
                            // their type names match none of the cases above.
                            if (propType.IsEnum)
                            {
                                // Enum.Parse accepts the member name that ToString() produces and
                                // also a numeric string; it throws for text that is neither.
                                prop.SetValue(rtdt, Enum.Parse(propType, dto.PropertyValues[prop.Name].ToString()));
                            }
                            else if (prop.PropertyType.IsArray)
                            {
                                // The stored value's ToString() must be the JSON of a string-keyed
                                // map; for an int[] property, {"0":3,"1":4} becomes an array of
                                // length 2.
                                Array serializedType = DeserializeArrayType(prop.PropertyType, dto.PropertyValues[prop.Name]);
                                prop.SetValue(rtdt, serializedType);
                            }
                            else if (prop.PropertyType.IsGenericType)
                            {
                                // Collections take the same JSON route; a generic type not listed
                                // in DeserializeGenericParametersType yields null, and that null
                                // is assigned to the property.
                                object serializedType = DeserializeGenericParametersType(prop.PropertyType, dto.PropertyValues[prop.Name]);
                                prop.SetValue(rtdt, serializedType);
                            }
                            else
                            {
                                // for custom classes, we convert back using JSON serializer Unmarshal
                                object serializedType = JsonSerializer.Deserialize(dto.PropertyValues[prop.Name].ToString(), prop.PropertyType);
                                // Uses default JsonSerializer options, so JSON property names must
                                // match the class's property names exactly, including case.
                                prop.SetValue(rtdt, serializedType);
                            }
                            break;
                    }
                }
            }
        }
    
        /// <summary>
        /// ADT does not support .Net specific generic data structures like List, LinkedList, Queues, SortedList etc. For this reason, 
        /// we convert a generic parameters property to a Map type for serialization here.
        /// To avoid issues with any formatting of the item keys, we simply index them with a number (the actual name does not matter here)
        /// </summary>
        /// <param name="rtdt"></param>
        /// <param name="prop"></param>
        /// <returns></returns>
        public static IDictionary SerializeGenericParametersType(object rtdt, PropertyInfo prop)
        {
            // The declared property type, not the runtime type of the current value, decides how
            // the value is converted.
            return SerializeGenericParametersType(prop.GetValue(rtdt), prop.PropertyType);
        }

        /// <summary>
        /// ADT does not support .Net specific generic data structures like List, LinkedList, Queues, SortedList etc. For this reason,
        /// we convert a generic parameters property to a Map type for serialization here.
        /// </summary>
        /// <param name="dataSource">generic list</param>
        /// <param name="propertyType">type of the generic list</param>
        /// <returns></returns>
        public static IDictionary SerializeGenericParametersType(object dataSource, Type propertyType)
        {
            // Matching uses Type.Name only, so any generic type with one of these simple names
            // qualifies whatever its namespace; the `1 suffix is the number of type parameters.
            if (propertyType.Name == "List`1" ||
                propertyType.Name == "LinkedList`1" ||
                propertyType.Name == "Queue`1" ||
                propertyType.Name == "ConcurrentQueue`1" ||
                propertyType.Name == "ConcurrentBag`1" ||
                propertyType.Name == "Stack`1" ||
                propertyType.Name == "ConcurrentStack`1" ||
                propertyType.Name == "HashSet`1" ||
                propertyType.Name == "SortedSet`1")
            {
                // List, LinkedList, Queue ... are all enumarable collections with one parameter
                Type genericDictionary = typeof(Dictionary<,>);
                // check types for the string key and the type of the generic List
                Type containedType = propertyType.GetGenericArguments()[0];
                Type[] arguments = { typeof(String), containedType };
                // The map is a Dictionary<string, T> for element type T, so a List<int> becomes
                // Dictionary<string, int> and stored values keep their element type.
                IDictionary adtCompatibleObject = (IDictionary)Activator.CreateInstance(genericDictionary.MakeGenericType(arguments));
                // there are no generic parameters defined on the type of the adtCompatibleObject, so we need MethodInfo to access the methods
                Type adtObjectType = adtCompatibleObject.GetType();
                // serialize list to Dictionary
                IEnumerable genericList = dataSource as IEnumerable;
                // A null source, or one that isn't enumerable, yields an empty map rather than
                // null.
                if (genericList != null)
                {
                    int count = 0;
                    foreach (object listItem in genericList)
                    {
                        // An IConvertible item is converted to T; any other item passes only if
                        // its runtime type is exactly T, otherwise Convert.ChangeType throws
                        // InvalidCastException.
                        object item = Convert.ChangeType(listItem, containedType);
                        // Keys are zero-based positions in enumeration order, as strings:
                        // List<int> {5, 7} becomes {"0": 5, "1": 7}. For sets, bags and stacks the
                        // order is whatever the collection yields.
                        adtObjectType.GetMethod("Add", new Type[] { arguments[0], arguments[1] }).Invoke(adtCompatibleObject, new object[] { count++.ToString(), item });
                    }
                }
                return adtCompatibleObject;

            }
            else if (propertyType.Name == "Dictionary`2" ||
                propertyType.Name == "SortedDictionary`2" ||
                propertyType.Name == "ConcurrentDictionary`2" ||
                propertyType.Name == "SortedList`2")
            {
                // these are naturally of type IDictionary already
                return dataSource as IDictionary;
            }
            // Generic types outside both lists return null.
            return null;
        }

        /// <summary>
        /// Serialize arrays of primitive and custom types to Map type supported by Azure digital twin.
        /// </summary>
        /// <param name="rtdt">target rtdt object reference</param>
        /// <param name="prop">array property to serialize to ADT supported type</param>
        /// <returns>ADT serialized type</returns>
        public static IDictionary SerializeArrayType(object rtdt,PropertyInfo prop)
        {
            // Every array implements ICollection, so the cast only yields null when the property
            // value itself is null, which produces an empty map.
            return SerializeArrayType(prop.GetValue(rtdt) as ICollection, prop.PropertyType);
        }

    
        /// <summary>
        /// Serialize arrays of primitive and custom types to Map type supported by Azure digital twin.
        /// </summary>
        /// <param name="dataSource">collection to serialize</param>
        /// <param name="propertyType">target type must be array</param>
        /// <returns>ADT serialized type</returns>
        public static IDictionary SerializeArrayType(ICollection dataSource, Type propertyType)
        {
            Type genericDictionary = typeof(Dictionary<,>);
            Type containedType = propertyType.GetElementType(); // get the array type
            Type[] arguments = { typeof(String), containedType };
            // The map's value type is the array's element type, so a string[] becomes a
            // Dictionary<string, string>.
            IDictionary adtCompatibleObject = (IDictionary)Activator.CreateInstance(genericDictionary.MakeGenericType(arguments));
            // there are no generic parameters defined on the type of the adtCompatibleObject, so we need MethodInfo to access the methods
            Type adtObjectType = adtCompatibleObject.GetType();
            if (dataSource != null)
            {
                int count = 0;
                foreach (object item in dataSource)
                {
                    // Items are added without conversion, and Invoke throws ArgumentException for
                    // an item that can't be passed as the element type; int[] {3, 4} becomes {"0":
                    // 3, "1": 4}.
                    adtObjectType.GetMethod("Add", new Type[] { arguments[0], containedType }).Invoke(adtCompatibleObject, new object[] { count++.ToString(), item });
                }
            }
            return adtCompatibleObject;
        }

        /// <summary>
        /// Deserialize an ADT primitive type to corresponding .Net type
        /// </summary>
        /// <param name="primitiveType">.Net data type</param>
        /// <param name="adtPropValue">ADT data value</param>
        /// <returns>corresponding .Net data type of ADT value</returns>
        public static object DeserializeFromPrimitiveType(Type primitiveType, string adtPropValue)
        {
            // Uses the same type-name dispatch as UpdateRTDTFromPersistenceDTO, but starts from
            // text; types with no case, including enums, arrays and custom classes, return null.
            string type = primitiveType.Name;
            object dotNetObject = null;
            switch (type)
            {
                case "Boolean":
                    dotNetObject = Convert.ToBoolean(adtPropValue);
                    break;
                case "Byte":
                    dotNetObject = Convert.ToByte(adtPropValue);
                    break;
                case "SByte":
                    dotNetObject = Convert.ToSByte(adtPropValue);
                    break;
                case "Int16":
                    dotNetObject = Convert.ToInt16(adtPropValue);
                    break;
                case "UInt16":
                    dotNetObject = Convert.ToUInt16(adtPropValue);
                    break;
                case "Int32":
                    dotNetObject = Convert.ToInt32(adtPropValue);
                    break;
                case "UInt32":
                    dotNetObject = Convert.ToUInt32(adtPropValue);
                    break;
                case "Int64":
                    dotNetObject = Convert.ToInt64(adtPropValue);
                    break;
                case "UInt64":
                    dotNetObject = Convert.ToUInt64(adtPropValue);
                    break;
                case "float":
                case "Single":
                    dotNetObject = Convert.ToSingle(adtPropValue);
                    break;
                case "Double":
                    dotNetObject = Convert.ToDouble(adtPropValue);
                    break;
                case "Decimal":
                    dotNetObject = Convert.ToDecimal(adtPropValue);
                    break;
                case "String":
                    dotNetObject = Convert.ToString(adtPropValue);
                    break;
                case "DateTime":
                    dotNetObject = XmlConvert.ToDateTime(adtPropValue, XmlDateTimeSerializationMode.Utc);
                    break;
                case "DateTimeOffset":
                    DateTime serializedAsDateTime = XmlConvert.ToDateTime(adtPropValue, XmlDateTimeSerializationMode.Utc);
                    DateTime.SpecifyKind(serializedAsDateTime, DateTimeKind.Utc);
                    // The cast from a Utc-kind DateTime gives a zero offset.
                    dotNetObject = (DateTimeOffset)serializedAsDateTime;
                    break;
            }
            return dotNetObject;
        }

        /// <summary>
        /// Deserialize an ADT array to an corresponding .Net array.
        /// </summary>
        /// <param name="type">.Net type of an element in the array</param>
        /// <param name="serializedValue">serialized ADT array value</param>
        /// <returns>.Net array (System.Array)</returns>
        public static Array DeserializeArrayType(Type type, object serializedValue)
        {
            Type genericDictionary = typeof(Dictionary<,>);
            Type containedType = type.GetElementType(); // get the array type
            Type[] arguments = { typeof(String), containedType };
            // The JSON text is parsed as Dictionary<string, T>, so each value is read directly as
            // the element type: for an int[] target, {"0":3,"1":4} gives 3 and 4.
            Type adtDictionaryType = genericDictionary.MakeGenericType(arguments);
            // The stored value gets mapped to a dictionary, regardless of the contained type (so generic basic type is ok here)
            object adtValue = JsonSerializer.Deserialize(serializedValue.ToString(), adtDictionaryType);
            // Values is fetched by reflection because the dictionary type is only known at run
            // time. The array is filled in the order Values yields entries, not by parsing the
            // numeric keys.
            ICollection adtDictionaryValues = adtValue.GetType().GetProperty("Values").GetValue(adtValue, null) as ICollection;
            // The array length equals the number of stored entries, so an empty map {} gives a
            // zero-length array.
            Array array = Array.CreateInstance(containedType, adtDictionaryValues.Count);
            int current = 0;
            foreach (object dictionaryItem in adtDictionaryValues)
            {
                Convert.ChangeType(dictionaryItem, containedType); // verify type
                array.SetValue(dictionaryItem, current++);
            }
            return array;
        }

        /// <summary>
        /// Deserialize an ADT generic parameter type to an corresponding .Net generic type.
        /// Target collection is one of
        ///     Dictionary
        ///     SortesDictionary
        ///     List
        ///     Queue
        ///     etc
        /// </summary>
        /// <param name="type">.Net type of generic parameter type</param>
        /// <param name="serializedValue">serialized ADT generic parameter type value</param>
        /// <returns>.Net generic collection</returns>
        public static object DeserializeGenericParametersType(Type type, object serializedValue)
        {
            // One-parameter collections are read through a Dictionary<string, T>, dictionaries are
            // deserialized directly, and any other type yields null.
            if (type.Name == "List`1" ||
                type.Name == "LinkedList`1" ||
                type.Name == "Queue`1" ||
                type.Name == "ConcurrentQueue`1" ||
                type.Name == "ConcurrentBag`1" ||
                type.Name == "Stack`1" ||
                type.Name == "ConcurrentStack`1" ||
                type.Name == "HashSet`1" ||
                type.Name == "SortedSet`1")
            {
                return DeserializeOneGenericParameterType(type, serializedValue);
            }
            else if (type.Name == "Dictionary`2" ||
                type.Name == "SortedDictionary`2" ||
                type.Name == "ConcurrentDictionary`2" ||
                type.Name == "SortedList`2")
            {
                return DeserializeTwoGenericParametersType(type, serializedValue);
            }
            return null;
        }

        /// <summary>
        /// Deserialize an ADT generic parameter type with ONE parameter to an corresponding .Net generic type.
        /// Target collection is one of
        ///     List
        ///     Queue
        ///     HashSet
        ///     etc
        /// </summary>
        /// <param name="type">.Net type of generic parameter type</param>
        /// <param name="serializedValue">serialized ADT generic parameter type value</param>
        /// <returns>.Net generic collection</returns>
        public static object DeserializeOneGenericParameterType(Type type, object serializedValue)
        {

            Type genericDictionary = typeof(Dictionary<,>);
            // The element type comes from the target's generic argument, so a Queue<double> target
            // reads the stored map as Dictionary<string, double>.
            Type containedType = type.GenericTypeArguments[0];
            Type[] arguments = { typeof(String), containedType };
            Type adtDictionaryType = genericDictionary.MakeGenericType(arguments);
            // The stored value gets mapped to a dictionary, regardless of the contained type (so generic basic type is ok here)
            object serializedGenericType = JsonSerializer.Deserialize(serializedValue.ToString(), adtDictionaryType);
            Type serializedGenericDictionaryType = null;
            IEnumerable deserializedGenericProp = null;
            MethodInfo insertMethod = null;
            Type[] deserializedPropertyGenericTypeArguments = { containedType };
            // Each branch pairs an open generic type with the single-item insert method taken from
            // the closed target type; both denote the same type once the open one is closed over
            // the element type.
            if (type.Name == "List`1")
            {
                serializedGenericDictionaryType = typeof(List<>);
                insertMethod = type.GetMethod("Add", new Type[] { containedType });
            }
            else if (type.Name == "LinkedList`1")
            {
                serializedGenericDictionaryType = typeof(LinkedList<>);
                insertMethod = type.GetMethod("AddLast", new Type[] { containedType });
            }
            else if (type.Name == "Queue`1")
            {
                serializedGenericDictionaryType = typeof(Queue<>);
                insertMethod = type.GetMethod("Enqueue", new Type[] { containedType });
            }
            else if (type.Name == "ConcurrentQueue`1")
            {
                serializedGenericDictionaryType = typeof(ConcurrentQueue<>);
                insertMethod = type.GetMethod("Enqueue", new Type[] { containedType });
            }
            else if (type.Name == "ConcurrentBag`1")
            {
                serializedGenericDictionaryType = typeof(ConcurrentBag<>);
                insertMethod = type.GetMethod("Add", new Type[] { containedType });
            }
            else if (type.Name == "Stack`1")
            {
                serializedGenericDictionaryType = typeof(Stack<>);
                insertMethod = type.GetMethod("Push", new Type[] { containedType });
            }
            else if (type.Name == "ConcurrentStack`1")
            {
                serializedGenericDictionaryType = typeof(ConcurrentStack<>);
                insertMethod = type.GetMethod("Push", new Type[] { containedType });
            }
            else if (type.Name == "HashSet`1")
            {
                serializedGenericDictionaryType = typeof(HashSet<>);
                insertMethod = type.GetMethod("Add", new Type[] { containedType });
            }
            else if (type.Name == "SortedSet`1")
            {
                serializedGenericDictionaryType = typeof(SortedSet<>);
                insertMethod = type.GetMethod("Add", new Type[] { containedType });
            }
            // The branch chain must cover every name that DeserializeGenericParametersType routes
            // here, otherwise the open type is still null when MakeGenericType is called.
            deserializedGenericProp = (IEnumerable)Activator.CreateInstance(serializedGenericDictionaryType.MakeGenericType(deserializedPropertyGenericTypeArguments));
            // Get the dictionary values of serialized dictionary - these are the actual list items
            foreach (object dictionaryItem in serializedGenericType.GetType().GetProperty("Values").GetValue(serializedGenericType, null) as IEnumerable)
            {
                // The JSON reader has already produced values of the element type, so this returns
                // them as they are, including custom element objects.
                object item = Convert.ChangeType(dictionaryItem, containedType);
                // Items are inserted in the order Values yields them: {"0":1,"1":2} into a
                // Queue<int> enqueues 1 and then 2.
                insertMethod.Invoke(deserializedGenericProp, new object[] { item });
            }
            // A stack was stored top first, so rebuilding it from itself restores the original order.
            if (type.Name == "Stack`1" || type.Name == "ConcurrentStack`1")
            {
                deserializedGenericProp = (IEnumerable)Activator.CreateInstance(type, deserializedGenericProp);
            }

            return deserializedGenericProp;
        }


        /// <summary>
        /// Deserialize an ADT generic parameter type with TWO parameters to an corresponding .Net generic type.
        /// Target collection is one of
        ///     Dictionary
        ///     SortesDictionary
        ///     ConcurrentDictionary
        ///     SortedList
        /// </summary>
        /// <param name="type">.Net type of generic parameter type</param>
        /// <param name="serializedValue">serialized ADT generic parameter type value</param>
        /// <returns>.Net generic dictionary</returns>
        public static object DeserializeTwoGenericParametersType(Type type, object serializedValue)
        {
            // Only the four dictionary names are handled; for any other name the open type stays
            // null when MakeGenericType is called on it.
            Type serializedGenericDictionaryType = null;
            if (type.Name == "Dictionary`2")
            {
                serializedGenericDictionaryType = typeof(Dictionary<,>);
            }
            else if (type.Name == "SortedDictionary`2")
            {
                serializedGenericDictionaryType = typeof(SortedDictionary<,>);
            }
            else if (type.Name == "ConcurrentDictionary`2")
            {
                serializedGenericDictionaryType = typeof(ConcurrentDictionary<,>);
            }
            else if (type.Name == "SortedList`2")
            {
                serializedGenericDictionaryType = typeof(SortedList<,>);
            }
            // The target's own key and value types are reused, so the JSON object maps straight
            // onto, for example, SortedDictionary<string, double>.
            Type[] deserializedPropertyGenericTypeArguments = type.GenericTypeArguments;
            Type deserializedGenericPropType = serializedGenericDictionaryType.MakeGenericType(deserializedPropertyGenericTypeArguments);
            object deserializedGenericProp = null;
            // A null stored value gives a null dictionary; otherwise its ToString() must be a JSON
            // object whose property names parse as the key type.
            if (serializedValue != null)
            {
                deserializedGenericProp = JsonSerializer.Deserialize(serializedValue.ToString(), deserializedGenericPropType);
            }
            return deserializedGenericProp;
        }

        // Rule based conversions for the new RBDT versions

        /// <summary>
        /// Custom conversion function to rehydrate an RBDT from a persisted DTO
        /// </summary>
        /// <param name="rtdt"></param>
        /// <param name="dto"></param>
        /// <param name="dtTypeProperties"></param>
        public static void UpdateRuleBasedRTDTFromPersistenceDTO(RuleBasedDigitalTwinModel rtdt, AzureDigitalTwinDTO dto, PropertyInfo[] dtTypeProperties)
        {
            // Only properties already on the model are restored, by setting Value on the existing
            // entry to the stored value's ToString() text; stored keys with no matching instance
            // property are ignored.
            foreach (var instanceProp in rtdt.InstanceProperties)
            {
                if (dto.PropertyValues.ContainsKey(instanceProp.Key))
                {
                    rtdt.InstanceProperties[instanceProp.Key].Value = dto.PropertyValues[instanceProp.Key].ToString();
                }
            }

            foreach (var eventListDef in rtdt.EventListDefinitions)
            {
                // Builds the same name the writer uses: the prefix holds only letters and
                // underscores, so cleaning the whole string equals prefix plus cleaned key. For
                // example, "alarms-high" gives "eventList__alarms_high".
                var eventListKey = _regex.Replace("eventList__" + eventListDef.Key, "_");
                if (dto.PropertyValues.ContainsKey(eventListKey))
                {
                    // An event list found in the DTO replaces the model's list entirely; lists
                    // with no stored entry keep their current contents.
                    rtdt.EventLists[eventListDef.Key] = new();
                    // The cast succeeds only when the stored value is already a Dictionary<string,
                    // RulesEngineEvent>, the shape SerializeRuleBasedToPersistenceDTO writes; any
                    // other shape gives null, and reading Count then throws
                    // NullReferenceException.
                    Dictionary<string, RulesEngineEvent> elDict = dto.PropertyValues[eventListKey] as Dictionary<string, RulesEngineEvent>;
                    // Items are looked up by the keys "0" to Count−1 written by
                    // SerializeGenericParametersType, so three stored events return in positions
                    // 0, 1 and 2 whatever the map's enumeration order; a missing key throws
                    // KeyNotFoundException.
                    for (int i = 0; i < elDict.Count; i++)
                    {
                        rtdt.EventLists[eventListDef.Key].Add(elDict[i.ToString()]);
                    }
                }
            }

            foreach (var pAnomDef in rtdt.PropertyAnomalyDetectionDefinitions)
            {
                // Same naming as for event lists, with the "datapoints__" prefix.
                var dpKey = _regex.Replace("datapoints__" + pAnomDef.Key, "_");
                if (dto.PropertyValues.ContainsKey(dpKey))
                {
                    Dictionary<string, AnomalyDetectionDataPoint> dpDict = dto.PropertyValues[dpKey] as Dictionary<string, AnomalyDetectionDataPoint>;
                    // A new ManagedList is built with the definition's Size, then the stored
                    // points are added back one by one in key order "0", "1", …; the cast above
                    // needs the same exact dictionary type as for event lists.
                    rtdt.AnomalyDetectionDataPoints[pAnomDef.Key] = new(pAnomDef.Value.Size);
                    for (int i = 0; i < dpDict.Count; i++)
                    {
                        rtdt.AnomalyDetectionDataPoints[pAnomDef.Key].AddItem(dpDict[i.ToString()]);
                    }
                }
            }

        }

        /// <summary>
        /// Custom conversion function to serialize an RBDT into a persisted DTO
        /// </summary>
        /// <param name="rtdt"></param>
        /// <param name="modelId"></param>
        /// <param name="instanceId"></param>
        /// <returns></returns>
        public static AzureDigitalTwinDTO SerializeRuleBasedToPersistenceDTO(RuleBasedDigitalTwinModel rtdt, string modelId, string instanceId)
        {
            AzureDigitalTwinDTO dto = new AzureDigitalTwinDTO()
            {
                TwinId = instanceId,
                ComponentName = ADT_RTDT_COMPONENT,
                ModelId = modelId
            };

            // Each value is converted according to its declared model type; a type outside the
            // four cases throws and aborts the whole serialization.
            foreach (var prop in rtdt.InstanceProperties)
            {
                object dtoValue = null;
                
                // format depends on data type of underlying property
                switch (prop.Value.Type)
                {
                    case Modules.DigitalTwin.RulesEngine.Common.DataModel.ModelPropertyType.Boolean:
                        dtoValue = Convert.ToBoolean(prop.Value.Value);
                        break;
                    case Modules.DigitalTwin.RulesEngine.Common.DataModel.ModelPropertyType.DateTimeString:
                        // When the value is a string, Convert.ToDateTime parses it with the
                        // current culture's formats.
                        dtoValue = Convert.ToDateTime(prop.Value.Value);
                        break;
                    case Modules.DigitalTwin.RulesEngine.Common.DataModel.ModelPropertyType.Number:
                        // Every Number is stored as a double, so an integer value 42 is stored as
                        // the double 42.
                        dtoValue = Convert.ToDouble(prop.Value.Value);
                        break;
                    case Modules.DigitalTwin.RulesEngine.Common.DataModel.ModelPropertyType.String:
                        dtoValue = prop.Value.Value;
                        break;
                    default:
                        throw new Exception("Unsupported data type for model property " + prop.Key);
                }

                // Instance properties keep their own keys, matching the reader, while event lists
                // and data points get prefixed, cleaned names.
                dto.PropertyValues.Add(prop.Key, dtoValue);
            }

            if(rtdt.EventListDefinitions.Count>0)
            {
                foreach(var eld in rtdt.EventListDefinitions)
                {
                    // Only defined event lists that also have an entry in EventLists are written;
                    // a defined list without one is left out, and the reader then leaves that list
                    // unchanged.
                    List<RulesEngineEvent> eventList = rtdt.EventLists.ContainsKey(eld.Key) ? rtdt.EventLists[eld.Key] : null;
                    if(eventList!=null)
                    {
                        var collection = eventList as ICollection;
                        var propName = _regex.Replace(eld.Key, "_");
                        // The list becomes a Dictionary<string, RulesEngineEvent> keyed "0", "1",
                        // …, the exact shape UpdateRuleBasedRTDTFromPersistenceDTO casts back to.
                        dto.PropertyValues.Add("eventList__" + propName, SerializeGenericParametersType(collection, typeof(List<RulesEngineEvent>)));
                    }
                }
            }
            if (rtdt.PropertyAnomalyDetectionDefinitions.Count > 0)
            {
                foreach(var padd in rtdt.PropertyAnomalyDetectionDefinitions)
                {
                    // Only data point lists that exist for a defined property are written; others
                    // are skipped, so the reader leaves them untouched.
                    ManagedList<AnomalyDetectionDataPoint> dpList = rtdt.AnomalyDetectionDataPoints.ContainsKey(padd.Key) ? rtdt.AnomalyDetectionDataPoints[padd.Key] : null;
                    if (dpList != null)
                    {
                        // If Items isn't an ICollection the cast gives null, and an empty map is
                        // stored because SerializeGenericParametersType treats a null source as
                        // empty.
                        var collection = dpList.Items as ICollection;
                        var propName = _regex.Replace(padd.Key, "_");
                        // Stored as a Dictionary<string, AnomalyDetectionDataPoint> numbered in
                        // Items' enumeration order, which the reader replays through AddItem.
                        dto.PropertyValues.Add("datapoints__" + propName, SerializeGenericParametersType(collection, typeof(List<AnomalyDetectionDataPoint>)));
                    }
                }
            }

            return dto;
        }
    }
}
