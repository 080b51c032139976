using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json;
using System.Reflection;
using System.Xml;
using System.Text.RegularExpressions;
using Aldator.Modules.DigitalTwin.RulesEngine.Common;
using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;

namespace Aldator.AzureDigitalTwins.PersistenceProvider;

/// <summary>
/// Handles serialization/deserialization between persistence DTOs and CLR property values.
/// </summary>
public static class SerializationHandler
{
    /// <summary>
    /// Well-known component name used by DTDL models for AldaTor RTDT serialization.
    /// </summary>
    public const string AldaTorRtdtComponentName = "aldator_rtdt";

    /// <summary>
    /// Serializes a Runtime Digital Twin (RTDT) object to a persistence DTO.
    /// </summary>
    /// <param name="rtdt">The RTDT instance to serialize.</param>
    /// <param name="modelId">The DTDL model identifier.</param>
    /// <param name="instanceId">The twin instance identifier.</param>
    /// <param name="dtTypeProperties">The CLR properties that define the twin type.</param>
    /// <returns>The persistence DTO containing the serialized property values.</returns>
    public static AzureDigitalTwinDTO SerializeToPersistenceDTO(object rtdt, string modelId, string instanceId, PropertyInfo[] dtTypeProperties)
    {
        AzureDigitalTwinDTO retObj = new()
        {
            TwinId = instanceId,
            ComponentName = AldaTorRtdtComponentName,
            ModelId = modelId
        };

        lock (rtdt)
        {
            foreach (PropertyInfo prop in dtTypeProperties)
            {
                // We do not serialize indexing properties
                if (prop.GetIndexParameters().Length > 0)
                {
                    continue;
                }

                if (prop.PropertyType.IsGenericType && Nullable.GetUnderlyingType(prop.PropertyType) == null)
                {
                    IDictionary genericType = SerializeGenericParametersType(rtdt, prop);
                    retObj.PropertyValues.Add(prop.Name, genericType);
                }
                else if (prop.PropertyType.IsArray)
                {
                    IDictionary arrayType = SerializeArrayType(rtdt, prop);
                    retObj.PropertyValues.Add(prop.Name, arrayType);
                }
                else
                {
                    object? propValue = prop.GetValue(rtdt);
                    retObj.PropertyValues.Add(prop.Name, propValue);
                }
            }
        }

        return retObj;
    }

    /// <summary>
    /// Updates an RTDT object with property values from a persistence DTO.
    /// </summary>
    /// <param name="rtdt">The RTDT instance to update.</param>
    /// <param name="dto">The persistence DTO containing the property values.</param>
    /// <param name="dtTypeProperties">The CLR properties that define the twin type.</param>
    public static void UpdateRTDTFromPersistenceDTO(object rtdt, AzureDigitalTwinDTO dto, PropertyInfo[] dtTypeProperties)
    {
        foreach (PropertyInfo prop in dtTypeProperties)
        {
            // We do not deserialize indexing properties
            if (prop.GetIndexParameters().Length > 0)
            {
                continue;
            }

            if (!dto.PropertyValues.ContainsKey(prop.Name))
            {
                continue;
            }

            switch (prop.PropertyType.Name)
            {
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
                    prop.SetValue(rtdt, XmlConvert.ToDateTime(dto.PropertyValues[prop.Name].ToString(), XmlDateTimeSerializationMode.Utc));
                    break;

                case "DateTimeOffset":
                    DateTime convertedLocalTime = XmlConvert.ToDateTime(dto.PropertyValues[prop.Name].ToString(), XmlDateTimeSerializationMode.Utc);
                    DateTime.SpecifyKind(convertedLocalTime, DateTimeKind.Utc);
                    DateTimeOffset convertedOffsetTime = convertedLocalTime;
                    prop.SetValue(rtdt, convertedOffsetTime);
                    break;

                default:
                    if (prop.PropertyType.IsEnum)
                    {
                        prop.SetValue(rtdt, Enum.Parse(prop.PropertyType, dto.PropertyValues[prop.Name].ToString()!));
                    }
                    else if (prop.PropertyType.IsArray)
                    {
                        Array arrayTypeVal = DeserializeArrayType(prop.PropertyType, dto.PropertyValues[prop.Name]);
                        prop.SetValue(rtdt, arrayTypeVal);
                    }
                    else if (Nullable.GetUnderlyingType(prop.PropertyType) != null)
                    {
                        object? storedValue = dto.PropertyValues[prop.Name];
                        prop.SetValue(rtdt, storedValue == null ? null : DeserializeFromPrimitiveType(Nullable.GetUnderlyingType(prop.PropertyType)!, storedValue.ToString()!));
                    }
                    else if (prop.PropertyType.IsGenericType)
                    {
                        object genericTypeVal = DeserializeGenericParametersType(prop.PropertyType, dto.PropertyValues[prop.Name])!;
                        prop.SetValue(rtdt, genericTypeVal);
                    }
                    else
                    {
                        object structType = JsonSerializer.Deserialize(dto.PropertyValues[prop.Name]!.ToString()!, prop.PropertyType)!;
                        prop.SetValue(rtdt, structType);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Serializes a generic collection property value to a dictionary keyed by stringified index.
    /// </summary>
    public static IDictionary SerializeGenericParametersType(object rtdt, PropertyInfo prop)
    {
        return SerializeGenericParametersType(prop.GetValue(rtdt)!, prop.PropertyType)!;
    }

    /// <summary>
    /// Serializes a generic collection data source to a dictionary keyed by stringified index.
    /// </summary>
    public static IDictionary? SerializeGenericParametersType(object dataSource, Type propertyType)
    {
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
            // Handle serialization of List<T> where T can be any primitive type
            // We first create a Dictionary<string, T> from the data source.
            Type dictType = typeof(Dictionary<,>);
            Type elementType = propertyType.GetGenericArguments()[0];
            Type[] typeArgs = new[] { typeof(string), elementType };

            IDictionary dict = (IDictionary)Activator.CreateInstance(dictType.MakeGenericType(typeArgs))!;
            Type dictCastedType = dict.GetType();

            if (dataSource is IEnumerable dataSourceCollection)
            {
                int idx = 0;

                foreach (var listVal in dataSourceCollection)
                {
                    object val = Convert.ChangeType(listVal, elementType);
                    dictCastedType.GetMethod("Add", new[] { typeArgs[0], typeArgs[1] })!.Invoke(dict, new[] { (idx++).ToString(), val });
                }
            }

            return dict;
        }
        else if (propertyType.Name == "Dictionary`2" ||
            propertyType.Name == "SortedDictionary`2" ||
            propertyType.Name == "ConcurrentDictionary`2" ||
            propertyType.Name == "SortedList`2")
        {
            // No need to convert these types, since they already implement IDictionary
            return dataSource as IDictionary;
        }

        return null;
    }

    /// <summary>
    /// Serializes an array property value to a dictionary keyed by stringified index.
    /// </summary>
    public static IDictionary SerializeArrayType(object rtdt, PropertyInfo prop)
    {
        return SerializeArrayType(prop.GetValue(rtdt) as ICollection ?? null, prop.PropertyType);
    }

    /// <summary>
    /// Serializes an array data source to a dictionary keyed by stringified index.
    /// </summary>
    public static IDictionary SerializeArrayType(ICollection dataSource, Type propertyType)
    {
        // Handle serialization of T[] where T can be any primitive type
        // We first create a Dictionary<string, T> from the data source.
        Type dictType = typeof(Dictionary<,>);
        Type elementType = propertyType.GetElementType()!;
        Type[] typeArgs = new[] { typeof(string), elementType };
        IDictionary dict = (IDictionary)Activator.CreateInstance(dictType.MakeGenericType(typeArgs))!;
        Type dictCastedType = dict.GetType();

        if (dataSource != null)
        {
            int idx = 0;

            foreach (var arrayVal in dataSource)
            {
                dictCastedType.GetMethod("Add", new[] { typeArgs[0], typeArgs[1] })!.Invoke(dict, new[] { (idx++).ToString(), arrayVal });
            }
        }

        return dict;
    }

    // Gets the primitive value from the DTO value returned from the ADT SDK
    /// <summary>
    /// Deserializes a primitive value from a string representation to the corresponding CLR value.
    /// </summary>
    /// <param name="primitiveType">The target CLR type.</param>
    /// <param name="adtPropValue">The serialized primitive value.</param>
    /// <returns>The deserialized primitive value.</returns>
    public static object? DeserializeFromPrimitiveType(Type primitiveType, string adtPropValue)
    {
        object? propValue = null;

        switch (primitiveType.Name)
        {
            case "Boolean":
                propValue = Convert.ToBoolean(adtPropValue);
                break;

            case "Byte":
                propValue = Convert.ToByte(adtPropValue);
                break;

            case "SByte":
                propValue = Convert.ToSByte(adtPropValue);
                break;

            case "Int16":
                propValue = Convert.ToInt16(adtPropValue);
                break;

            case "UInt16":
                propValue = Convert.ToUInt16(adtPropValue);
                break;

            case "Int32":
                propValue = Convert.ToInt32(adtPropValue);
                break;

            case "UInt32":
                propValue = Convert.ToUInt32(adtPropValue);
                break;

            case "Int64":
                propValue = Convert.ToInt64(adtPropValue);
                break;

            case "UInt64":
                propValue = Convert.ToUInt64(adtPropValue);
                break;

            case "float":
            case "Single":
                propValue = Convert.ToSingle(adtPropValue);
                break;

            case "Double":
                propValue = Convert.ToDouble(adtPropValue);
                break;

            case "Decimal":
                propValue = Convert.ToDecimal(adtPropValue);
                break;

            case "String":
                propValue = Convert.ToString(adtPropValue);
                break;

            case "DateTime":
                propValue = XmlConvert.ToDateTime(adtPropValue, XmlDateTimeSerializationMode.Utc);
                break;

            case "DateTimeOffset":
                DateTime convertedLocalTime = XmlConvert.ToDateTime(adtPropValue, XmlDateTimeSerializationMode.Utc);
                DateTime.SpecifyKind(convertedLocalTime, DateTimeKind.Utc);
                DateTimeOffset convertedOffsetTime = convertedLocalTime;
                propValue = convertedOffsetTime;
                break;

            default:
                break;
        }

        return propValue;
    }

    /// <summary>
    /// Deserializes an array-backed collection from its serialized dictionary representation.
    /// </summary>
    public static Array DeserializeArrayType(Type type, object serializedValue)
    {
        // The stored value is a Dictionary<string, T>
        // We convert the Dictionary<string, T> into T[]
        Type dictType = typeof(Dictionary<,>);
        Type elementType = type.GetElementType()!;
        Type[] typeArgs = new[] { typeof(string), elementType };
        Type convertedType = dictType.MakeGenericType(typeArgs);
        object dynObject = JsonSerializer.Deserialize(serializedValue.ToString()!, convertedType)!;

        ICollection dictValues = dynObject.GetType().GetProperty("Values")!.GetValue(dynObject, null) as ICollection;
        Array arrayTypeVal = Array.CreateInstance(elementType, dictValues!.Count);
        int idx = 0;

        foreach (var val in dictValues)
        {
            Convert.ChangeType(val, elementType);
            arrayTypeVal.SetValue(val, idx++);
        }

        return arrayTypeVal;
    }

    /// <summary>
    /// Deserializes a generic collection-backed value from its serialized dictionary representation.
    /// </summary>
    public static object? DeserializeGenericParametersType(Type type, object serializedValue)
    {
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
    /// Deserializes a single-valued generic collection from its serialized dictionary representation.
    /// </summary>
    public static object? DeserializeOneGenericParameterType(Type type, object serializedValue)
    {
        // Handle serialization of List<T> where T can be any primitive type
        // The stored value is a Dictionary<string, T>.
        // We convert the Dictionary<string, T> into List<T>
        Type dictType = typeof(Dictionary<,>);
        Type elementType = type.GenericTypeArguments[0];
        Type[] typeArgs = new[] { typeof(string), elementType };
        Type convertedType = dictType.MakeGenericType(typeArgs);
        object dynObject = JsonSerializer.Deserialize(serializedValue.ToString()!, convertedType)!;

        Type? genericType = null;
        IEnumerable? genericList = null;
        MethodInfo? addMethod = null;
        Type[] genericListTypeArg = new[] { elementType };

        if (type.Name == "List`1")
        {
            genericType = typeof(List<>);
            addMethod = type.GetMethod("Add", new[] { elementType });
        }
        else if (type.Name == "LinkedList`1")
        {
            genericType = typeof(LinkedList<>);
            addMethod = type.GetMethod("AddLast", new[] { elementType });
        }
        else if (type.Name == "Queue`1")
        {
            genericType = typeof(Queue<>);
            addMethod = type.GetMethod("Enqueue", new[] { elementType });
        }
        else if (type.Name == "ConcurrentQueue`1")
        {
            genericType = typeof(ConcurrentQueue<>);
            addMethod = type.GetMethod("Enqueue", new[] { elementType });
        }
        else if (type.Name == "ConcurrentBag`1")
        {
            genericType = typeof(ConcurrentBag<>);
            addMethod = type.GetMethod("Add", new[] { elementType });
        }
        else if (type.Name == "Stack`1")
        {
            genericType = typeof(Stack<>);
            addMethod = type.GetMethod("Push", new[] { elementType });
        }
        else if (type.Name == "ConcurrentStack`1")
        {
            genericType = typeof(ConcurrentStack<>);
            addMethod = type.GetMethod("Push", new[] { elementType });
        }
        else if (type.Name == "HashSet`1")
        {
            genericType = typeof(HashSet<>);
            addMethod = type.GetMethod("Add", new[] { elementType });
        }
        else if (type.Name == "SortedSet`1")
        {
            genericType = typeof(SortedSet<>);
            addMethod = type.GetMethod("Add", new[] { elementType });
        }

        genericList = (IEnumerable)Activator.CreateInstance(genericType!.MakeGenericType(genericListTypeArg))!;
        ICollection dictValues = dynObject.GetType().GetProperty("Values")!.GetValue(dynObject, null) as ICollection;

        IEnumerable orderedValues = dictValues!;
        if (type.Name == "Stack`1" || type.Name == "ConcurrentStack`1")
        {
            // Stacks enumerate top-first, so push the stored values bottom-first
            ArrayList reversedValues = new ArrayList(dictValues!);
            reversedValues.Reverse();
            orderedValues = reversedValues;
        }

        foreach (var val in orderedValues)
        {
            object convertedValue = Convert.ChangeType(val, elementType);
            addMethod!.Invoke(genericList, new object[] { convertedValue! });
        }

        return genericList;
    }

    /// <summary>
    /// Deserializes a two-valued generic collection from its serialized dictionary representation.
    /// </summary>
    public static object? DeserializeTwoGenericParametersType(Type type, object serializedValue)
    {
        Type? convertedType = null;

        if (type.Name == "Dictionary`2")
        {
            convertedType = typeof(Dictionary<,>);
        }
        else if (type.Name == "SortedDictionary`2")
        {
            convertedType = typeof(SortedDictionary<,>);
        }
        else if (type.Name == "ConcurrentDictionary`2")
        {
            convertedType = typeof(ConcurrentDictionary<,>);
        }
        else if (type.Name == "SortedList`2")
        {
            convertedType = typeof(SortedList<,>);
        }

        Type[] typeArgs = type.GenericTypeArguments;
        Type genericType = convertedType!.MakeGenericType(typeArgs);
        object? dynObject = null;

        if (serializedValue != null)
        {
            dynObject = JsonSerializer.Deserialize(serializedValue.ToString()!, genericType);
        }

        return dynObject;
    }

    /// <summary>
    /// Updates a rules-based RTDT (which uses the Rules Engine schema instead of CLR properties)
    /// from a persistence DTO.
    /// </summary>
    /// <param name="rtdt">The rules-based RTDT instance to update.</param>
    /// <param name="dto">The persistence DTO containing the property values.</param>
    /// <param name="dtTypeProperties">The CLR properties that define the twin type.</param>
    public static void UpdateRuleBasedRTDTFromPersistenceDTO(RuleBasedDigitalTwinModel rtdt, AzureDigitalTwinDTO dto, PropertyInfo[] dtTypeProperties)
    {
        foreach (var prop in rtdt.InstanceProperties)
        {
            if (dto.PropertyValues.ContainsKey(prop.Key))
            {
                rtdt.InstanceProperties[prop.Key].Value = dto.PropertyValues[prop.Key].ToString();
            }
        }

        foreach (var eventDefinition in rtdt.EventListDefinitions)
        {
            string storedPropName = _regex.Replace($"eventList__{eventDefinition.Key}", "_");
            if (dto.PropertyValues.ContainsKey(storedPropName))
            {
                // The stored object is a dictionary of events, we need to convert it into a list of events to put back in the RTDT
                rtdt.EventLists[eventDefinition.Key] = new List<RulesEngineEvent>();
                var deserializedEvents = dto.PropertyValues[storedPropName] as Dictionary<string, RulesEngineEvent>;
                for (int i = 0; i < deserializedEvents!.Count; i++)
                {
                    rtdt.EventLists[eventDefinition.Key].Add(deserializedEvents[i.ToString()]);
                }
            }
        }

        foreach (var anomalyDetectionDefinition in rtdt.PropertyAnomalyDetectionDefinitions)
        {
            string storedPropName = _regex.Replace($"datapoints__{anomalyDetectionDefinition.Key}", "_");
            if (dto.PropertyValues.ContainsKey(storedPropName))
            {
                // The stored object is a dictionary of data points, we need to convert it into a list of data points to put back in the RTDT
                var deserializedDataPointsDictionary = dto.PropertyValues[storedPropName] as Dictionary<string, AnomalyDetectionDataPoint>;
                rtdt.AnomalyDetectionDataPoints[anomalyDetectionDefinition.Key] = new ManagedList<AnomalyDetectionDataPoint>(anomalyDetectionDefinition.Value.Size);
                for (int i = 0; i < deserializedDataPointsDictionary!.Count; i++)
                {
                    rtdt.AnomalyDetectionDataPoints[anomalyDetectionDefinition.Key].AddItem(deserializedDataPointsDictionary[i.ToString()]);
                }
            }
        }
    }

    /// <summary>
    /// Serializes a rules-based RTDT (which uses the Rules Engine schema) to a persistence DTO.
    /// </summary>
    /// <param name="rtdt">The rules-based RTDT instance to serialize.</param>
    /// <param name="modelId">The DTDL model identifier.</param>
    /// <param name="instanceId">The twin instance identifier.</param>
    /// <returns>The persistence DTO containing the serialized property values.</returns>
    public static AzureDigitalTwinDTO SerializeRuleBasedToPersistenceDTO(RuleBasedDigitalTwinModel rtdt, string modelId, string instanceId)
    {
        AzureDigitalTwinDTO retObj = new()
        {
            TwinId = instanceId,
            ComponentName = AldaTorRtdtComponentName,
            ModelId = modelId
        };

        foreach (var prop in rtdt.InstanceProperties)
        {
            object? val = null;
            switch (prop.Value.Type)
            {
                case ModelPropertyType.Bool:
                    val = Convert.ToBoolean(prop.Value.Value);
                    break;

                case ModelPropertyType.DateTime:
                    val = Convert.ToDateTime(prop.Value.Value);
                    break;

                case ModelPropertyType.Double:
                    val = Convert.ToDouble(prop.Value.Value);
                    break;

                case ModelPropertyType.String:
                    val = prop.Value.Value;
                    break;

                default:
                    throw new Exception($"Unsupported data type for model property {prop.Key}");
            }
            retObj.PropertyValues.Add(prop.Key, val);
        }

        if (rtdt.EventListDefinitions.Count > 0)
        {
            foreach (var eventList in rtdt.EventListDefinitions)
            {
                List<RulesEngineEvent>? events = rtdt.EventLists.ContainsKey(eventList.Key) ? rtdt.EventLists[eventList.Key] : null;
                if (events != null)
                {
                    // Our event list keys come from the DTDL service, so we need to replace
                    // characters that might cause issues when the property is stored and indexed
                    string normalizedEventListKey = _regex.Replace(eventList.Key, "_");
                    retObj.PropertyValues.Add($"eventList__{normalizedEventListKey}", SerializeGenericParametersType(events, typeof(List<RulesEngineEvent>)));
                }
            }
        }

        if (rtdt.PropertyAnomalyDetectionDefinitions.Count > 0)
        {
            foreach (var definition in rtdt.PropertyAnomalyDetectionDefinitions)
            {
                ManagedList<AnomalyDetectionDataPoint>? dataPoints = rtdt.AnomalyDetectionDataPoints.ContainsKey(definition.Key) ? rtdt.AnomalyDetectionDataPoints[definition.Key] : null;
                if (dataPoints != null)
                {
                    // Our anomalyDetection keys come from the DTDL service, so we need to replace
                    // characters that might cause issues when the property is stored and indexed
                    string normalizedAnomalyDetectionKey = _regex.Replace(definition.Key, "_");
                    retObj.PropertyValues.Add($"datapoints__{normalizedAnomalyDetectionKey}", SerializeGenericParametersType(dataPoints.Items!, typeof(List<AnomalyDetectionDataPoint>)));
                }
            }
        }

        return retObj;
    }

    // Keys with 'special' characters are normalized before they are stored
    private static Regex _regex = new Regex("([^A-Za-z0-9_]+)");
}
