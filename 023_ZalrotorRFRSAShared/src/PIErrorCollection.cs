using System;
using System.Collections.Generic;
using System.Reflection;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// The known PI errors, read from the [PIError] attributes on the members of an error enum
    /// and looked up by the member's value.
    /// </summary>
    public class PIErrorCollection : RemotableObject, IPIErrorCollection
    {
        private Dictionary<int, PIErrorAttribute> errors = new Dictionary<int, PIErrorAttribute>();
        private int fatalErrorNumber;

        public PIErrorCollection(Type errorEnum, int fatalErrorNumber)
        {
            this.fatalErrorNumber = fatalErrorNumber;
            foreach (FieldInfo field in errorEnum.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                object[] attributes = field.GetCustomAttributes(typeof(PIErrorAttribute), false);
                if (attributes.Length > 0)
                {
                    int number = Convert.ToInt32(field.GetValue(null));
                    errors[number] = (PIErrorAttribute)attributes[0];
                }
            }
        }

        /// <summary>
        /// The attribute of the error with the given number, or null if there is none.
        /// </summary>
        public PIErrorAttribute GetError(int errorNumber)
        {
            PIErrorAttribute attribute;
            errors.TryGetValue(errorNumber, out attribute);
            return attribute;
        }

        public int FatalErrorNumber
        {
            get { return fatalErrorNumber; }
        }
    }
}
