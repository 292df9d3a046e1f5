using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Static helper with a private constructor, so it is never instantiated.
    /// </summary>
    public class ISDBHelpers
    {
        /// <summary>
        /// Takes an enum type object and a value and returns the actual enum value if exists.
        /// </summary>
        /// <param name="enumType">The enum type.</param>
        /// <param name="enumValueName">The name of the enum value.</param>
        /// <returns>The corresponding enum value.</returns>
        public static object GetEnumFromString(Type enumType, string enumValueName)
        {
            object enumValue = null;
            if (enumValueName != null)
            {
                string [] valueNames = Enum.GetNames(enumType);
                // GetNames and GetValues list members in the same order, so the index found here
                // selects the matching value. The match is exact and case-sensitive. A null or
                // unknown name returns null.
                int index = Array.IndexOf(valueNames, enumValueName);
                if (index >= 0)
                {
                    enumValue = Enum.GetValues(enumType).GetValue(index);
                }
            }
            return enumValue;
        }

        private ISDBHelpers()
        {
        }
    }
}
