/*
 * Extension methods that map enum values to and from the Name and Description of their
 * DisplayAttribute, found by reflecting over the enum's fields. The two lookups from text throw
 * ArgumentOutOfRangeException when no field matches.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;


namespace Aldator.Azure
{
    public static class Toolbox
    {
        public static string GetDisplayName(this Enum enumValue)
        {
            // Looks up the member named by the value's text. Without the attribute or a Name, the
            // text itself is returned; a value that names no single member, such as an undefined
            // number, leaves the member list empty, so First throws.
            return enumValue.GetType().GetMember(enumValue.ToString()).First()
                            .GetCustomAttribute<DisplayAttribute>()?
                            .GetName() ?? enumValue.ToString();
        }

        public static string GetDescriptionName(this Enum enumValue)
        {
            // Returns null when the member has no DisplayAttribute or no Description.
            return enumValue.GetType().GetMember(enumValue.ToString()).First()
                            .GetCustomAttribute<DisplayAttribute>()?
                            .Description;
        }

        public static T DisplayNameToEnumValue<T>(this string name) where T : Enum
        {
            // Checks each field first by display name and then by member name, both compared
            // exactly; the first field that matches is returned.
            foreach (var field in typeof(T).GetFields())
            {
                if (Attribute.GetCustomAttribute(field,
                typeof(DisplayAttribute)) is DisplayAttribute attribute)
                {
                    if (attribute.Name == name)
                    {
                        return (T)field.GetValue(null);
                    }
                }

                if (field.Name == name)
                {
                    return (T)field.GetValue(null);
                }
            }
            throw new ArgumentOutOfRangeException(nameof(name));
        }

        public static T DescriptionNameToEnumValue<T>(this string enumDescription) where T : Enum
        {
            // Matches on descriptions only, skipping fields that have no DisplayAttribute.
            foreach (var field in typeof(T).GetFields())
            {
                if (Attribute.GetCustomAttribute(field,
                typeof(DisplayAttribute)) is DisplayAttribute attribute)
                {
                    if (attribute.Description == enumDescription)
                        return (T)field.GetValue(null);
                }
            }
            throw new ArgumentOutOfRangeException(nameof(enumDescription));
        }
    }
}
