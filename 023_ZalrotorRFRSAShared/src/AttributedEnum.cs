using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// A simple class to take an enumeration type and provide a string converter
    /// from that type.  Customization is available using the "ValueDescription"
    /// custom attribute.     
    /// </summary>
    public class AttributedEnum
    {
        /// <summary>
        /// An object-based function that takes an enumeration and returns
        /// a formatted string with the enum value.  A VaueDescription custom 
        /// attribute usage defines special descriptions.  Used by RTSA.
        /// </summary>
        /// <param name="enumValue">An enumerated value</param>
        /// <returns> A string with the response</returns>
        public static string ToString(object enumValue)
        {
            string retVal = string.Empty;
            if (null == enumValue)
            {
                return retVal;
            }
            Type t = enumValue.GetType();
            // GetName returns null for a value with no named member, such as a combined flag.
            // Such a value falls back to its default string form.
            retVal = Enum.GetName(t, enumValue);
            if (null == retVal)
            {
                return enumValue.ToString();
            }
            System.Reflection.FieldInfo fieldInfo = t.GetField(retVal);
            // Returns the ValueDescription text if present, otherwise the member name.
            return GetValueDescription(fieldInfo);
        }

        /// <summary>
        /// An object-based function that takes an enumeration and returns
        /// a formatted string with the enum value abbreviation.  It simply
        /// uses functionality shared with ToString.  No custom attributes.
        /// </summary>
        /// <param name="enumValue">An enumerated value</param>
        /// <returns>A string with the response</returns>
        public static string ToStringAbbreviated(object enumValue)
        {
            string retVal = string.Empty;
            if (null == enumValue)
            {
                return retVal;
            }
            Type t = enumValue.GetType();
            retVal = Enum.GetName(t, enumValue);
            if (null == retVal)
            {
                return enumValue.ToString();
            }
            System.Reflection.FieldInfo fieldInfo = t.GetField(retVal);
            return GetAbbreviationDescription(fieldInfo);
        }

        /// <summary>
        /// Given an enum type and a string returns an object representing
        /// the matching enumeration or none if not found.
        /// </summary>
        /// <param name="enumType">The enumeration type</param>
        /// <param name="val">The value to match</param>
        /// <param name="ignoreCase">Indicates the case sensitive search or not</param>
        /// <returns>The object representing the enum</returns>
        public static object Parse(Type enumType, string val, bool ignoreCase)
        {
            object retVal = null;
            if (null != enumType)
            {
                // GetFields also returns the instance field value__. Its name can match val, and
                // then GetValue(null) fails on an instance field.
                System.Reflection.FieldInfo[] fields = enumType.GetFields();

                foreach (System.Reflection.FieldInfo fieldToInspect in fields)
                {
                    string fieldValue = GetValueDescription(fieldToInspect);

                    // Matches only against description text. A member that has a description
                    // cannot be found by its plain name.
                    if (0 == string.Compare(fieldValue, val, ignoreCase))
                    {
                        // Returns the boxed enum value, not the underlying integer.
                        retVal = Enum.ToObject(enumType, fieldToInspect.GetValue(null));
                        break;
                    }
                }
            }
            return retVal;
        }

        private static string GetValueDescription(System.Reflection.FieldInfo fieldInfo)
        {
            string retVal = null;
            if (null != fieldInfo)
            {
                retVal = fieldInfo.Name;
                object[] attributes = fieldInfo.GetCustomAttributes(typeof(ValueDescriptionAttribute), false);
                foreach (object attribute in attributes)
                {
                    ValueDescriptionAttribute vd = attribute as ValueDescriptionAttribute;
                    if (null != vd)
                    {
                        retVal = vd.Description;
                        break;
                    }
                }
            }
            return retVal;
        }

        private static string GetAbbreviationDescription(System.Reflection.FieldInfo fieldInfo)
        {
            string retVal = null;
            if (null != fieldInfo)
            {
                retVal = fieldInfo.Name;

                // See if there is no attibute
                bool bodyExecuted = false;
                object[] attributes = fieldInfo.GetCustomAttributes(typeof(ValueAbbreviationAttribute), false);
                foreach (object attribute in attributes)
                {
                    ValueAbbreviationAttribute va = attribute as ValueAbbreviationAttribute;
                    if (null != va)
                    {
                        retVal = va.Description;
                        bodyExecuted = true;
                        break;
                    }
                }
                // Without an abbreviation attribute, the full description is used, which falls
                // back to the name.
                if (!bodyExecuted)
                {
                    // Use the same value for the abbreviation and description in this case
                    retVal = GetValueDescription(fieldInfo);
                }
            }
            return retVal;
        }
    }
}
