/*
 * Carries the form fields for uploading a connection, including an optional file and a
 * digital-twin flag that defaults to false. It also maps a status string to ConnectionStatus by
 * matching EnumMember attribute values through reflection.
 */
namespace Aldator.Modules.WebService.Api.Models
{
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc;
    using Aldator.Modules.WebService.DataLayer.EfClasses;
    using System;
    using System.Reflection;
    using System.Runtime.Serialization;

    public class ConnectionUploadRequest
    {
        public string? ConnectionName { get; set; }
        public string? Status { get; set; }
        public string? Type { get; set; }
        public IFormFile? OptionalFile { get; set; }
        public bool IsDigitalTwin { get; set; } = false;

        public static ConnectionStatus GetConnectionStatus(string connectionState)
        {
            // Null or empty input is rejected here with a fixed message, before any reflection
            // runs.
            if (string.IsNullOrEmpty(connectionState))
            {
                throw new ArgumentException("The provided string cannot be empty.");
            }
            return ParseEnumMember<ConnectionStatus>(connectionState);
        }

        /// <summary>
        /// Walks the enum's public static fields, which are its members, and returns the first one
        /// whose EnumMember Value equals the input exactly (ordinal, case-sensitive). Members
        /// without the attribute can never match, and when nothing matches it throws.
        /// </summary>
        private static T ParseEnumMember<T>(string value) where T : struct, System.Enum
        {
            var fields = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static);
            foreach (var field in fields)
            {
                var enumMemberAttr = field.GetCustomAttribute<EnumMemberAttribute>(false);
                if (enumMemberAttr != null && enumMemberAttr.Value == value)
                {
                    return (T)field.GetValue(null);
                }
            }
            throw new ArgumentException($"No enum member with EnumMemberAttribute.Value '{value}' found in enum '{typeof(T).Name}'.");
        }
    }
}
