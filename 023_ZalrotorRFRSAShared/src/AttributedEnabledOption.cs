using System;
using System.Reflection;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// This class is a helper class for retrieving the custom 
	/// attributes <see cref="EnabledOptionAttribute"/>.
	/// </summary>
	public class AttributedEnabledOption
	{
		/// <summary>
		/// Attempts to retrieve the custom attributes specified by
		/// <see cref="EnabledOptionAttribute"/>.  The first block populated by the 
		/// custom attribute will be returned.  If there are multiple custom 
		/// attributes that could populate the fields, only the first one encounter
		/// will be populated.
		/// </summary>
		/// <param name="enumValue">The enumerated value to retrieve attributes for
		/// specified by this module id.</param>
		/// <param name="description">If custom attributes exists, will contain a 
		/// module description.</param>
		/// <param name="shortDescription">If custom attributes exists, will 
		/// contain a short module description.</param>
        /// <param name="requiredOption">If the custom attributes exists, will
        /// contain the option required to enable the module associated with this id</param>
        /// <param name="externallyVisible">If custom attributes exists, will contain the externally visibility</param>
        /// <returns>true if the attributes exists,
		/// false if the module does not exists.</returns>
		public static bool GetInformation(object enumValue, out string description,
			out string shortDescription, out int requiredOption,
			out bool externallyVisible)
		{
			// All out values are set to their defaults first, so callers get null, -1 and false on
			// every failure path.
			bool retVal = false;
			description = null;
			shortDescription = null;
			requiredOption = -1;
			externallyVisible = false;

			if (enumValue == null)
				return retVal;

			Type type = enumValue.GetType();
			// A value that is not a named member, such as combined flags, gives a null name.
			// GetField(null) then throws.
			string strName = System.Enum.GetName(type, enumValue); // This will give us the name of the enum
			FieldInfo fieldInfo = type.GetField(strName);
			return GetInfo(enumValue, fieldInfo, out description, out shortDescription, out requiredOption,
				out externallyVisible);
		}

		private static bool GetInfo(object enumValue, FieldInfo fieldInfo,out string description, out string shortDescription, out int requiredOption,
			out bool externallyVisible)
		{
			bool retVal = false;
			description = null;
			shortDescription = null;
			requiredOption = -1;
			externallyVisible = false;

			if (fieldInfo != null)
			{
				// The false argument means attributes inherited from a base are not searched; only
				// the field's own attributes count.
				object[] objs = fieldInfo.GetCustomAttributes(typeof(EnabledOptionAttribute),
					false);

				foreach(object obj in objs)
				{
					EnabledOptionAttribute attrib = obj as EnabledOptionAttribute;

					if (attrib != null)
					{
						description = attrib.Description;
						shortDescription = attrib.ShortDescription;
						requiredOption = attrib.RequiredOption;
						externallyVisible = attrib.ExternallyVisible;
						retVal = true;
						// Only the first EnabledOptionAttribute found is used; any later ones are
						// ignored.
						break;
					}
				}
			}

			return retVal;
		}
	}
}
