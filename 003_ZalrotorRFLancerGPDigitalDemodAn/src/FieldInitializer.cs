using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Sets the public fields of an object from name/value pairs: enums by member name, other
    /// types by their invariant-culture text.
    /// </summary>
    public class FieldInitializer
    {
        private FieldInfo[] m_fields;

        public FieldInitializer(Type type)
        {
            m_fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
        }

        /// <summary>
        /// Sets every field named in the tuples; returns the names of the fields no tuple names.
        /// </summary>
        public string[] SetFields(object target, StringTuple[] tuples)
        {
            List<string> notFound = new List<string>();
            foreach (FieldInfo field in m_fields)
            {
                StringTuple tuple = Array.Find(tuples, t => string.Equals(t.Str1, field.Name, StringComparison.OrdinalIgnoreCase));
                if (tuple == null)
                {
                    notFound.Add(field.Name);
                    continue;
                }
                string text = tuple.Str2.Trim();
                object value = field.FieldType.IsEnum
                    ? Enum.Parse(field.FieldType, text, true)
                    : Convert.ChangeType(text, field.FieldType, CultureInfo.InvariantCulture);
                field.SetValue(target, value);
            }
            return notFound.ToArray();
        }
    }
}
