/*
 * Attribute for fields, such as enum members, that carries a long and a short description, an
 * external visibility flag and the option number needed to enable the item.
 * AttributedEnabledOption reads it back from the field of a given enum value.
 */
using System;
namespace Zalrotor.RF.RSA.Shared
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EnabledOptionAttribute : Attribute
    {
        private string description;
        private string shortDescription;
        private bool visible;
        private int requiredOption;

        public EnabledOptionAttribute(string description, string shortDescription, bool externallyVisible, int requiredOption)
        {
            this.description = description;
            this.shortDescription = shortDescription;
            visible = externallyVisible;
            this.requiredOption = requiredOption;
        }

        /// <summary>
        /// Without a required option the value is -1, the same value AttributedEnabledOption
        /// reports when a field has no such attribute.
        /// </summary>
        public EnabledOptionAttribute(string description, string shortDescription, bool externallyVisible)
        {
            this.description = description;
            this.shortDescription = shortDescription;
            visible = externallyVisible;
            this.requiredOption = -1;
        }

        public string Description
        {
            get { return this.description; }
        }

        public string ShortDescription
        {
            get { return this.shortDescription; }
        }

        public bool ExternallyVisible
        {
            get { return visible; }
        }

        public int RequiredOption
        {
            get { return requiredOption;  }
        }
    }
}
