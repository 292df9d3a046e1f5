/*
 * Defines two field-only attributes that each keep one string from their constructor and return it
 * read-only through Description; AllowMultiple false limits a field to one of each.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class ValueDescriptionAttribute : Attribute
    {
        string description;

        public ValueDescriptionAttribute(string description)
        {
            this.description = description;
        }

        public string Description
        {
            get { return description; }
        }
    }

    /// <summary>
    /// Its text is also read through Description, not a property named Abbreviation.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class ValueAbbreviationAttribute : Attribute
    {
        string description;

        public ValueAbbreviationAttribute(string description)
        {
            this.description = description;
        }

        public string Description
        {
            get { return description; }
        }
    }
}
