/*
 * Stores a query name on a class and reads it back from a type, giving an empty string when the
 * type carries no such name.
 */
using System;

namespace PrivaVex.BusinessLogic.Helpers
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class QueryAttribute : Attribute
    {
        public string Name { get; private set; }

        public QueryAttribute(string name)
        {
            Name = name;
        }

        static public string GetName(Type @class)
        {
            // This overload also searches base classes, and a null result fails the type pattern,
            // so the empty-string branch is taken.
            return Attribute.GetCustomAttribute(@class, typeof(QueryAttribute)) is QueryAttribute a
                ? a.Name
                : string.Empty;
        }
    }
}
