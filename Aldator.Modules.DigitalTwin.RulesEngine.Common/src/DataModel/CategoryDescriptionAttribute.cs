/*
 * Attribute that carries one description string in Value; FunctionCategory members use it to
 * describe each category.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    using System;

    public class CategoryDescriptionAttribute : Attribute
    {
        public CategoryDescriptionAttribute(string description)
        {
            this.Value = description;
        }

        public string Value { get; set; }
    }
}
