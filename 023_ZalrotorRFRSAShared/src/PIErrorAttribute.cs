using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Describes one PI error or status condition on its enum member (see LancerPIErrors): the
    /// message, a Severity (errors shown to the user) or a display priority (status conditions),
    /// the condition group, whether it is reported as a programmatic error with its number,
    /// whether its message is sensitive, and the status register bit it drives.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Field)]
    public class PIErrorAttribute : Attribute
    {
        private string description;
        private Severity severity = Severity.Informational;
        private int priority;
        private int group;
        private PIStatusRegister statusRegister = PIStatusRegister.None;
        private int registerBit;
        private bool isError = true;
        private bool sensitive;
        private int number;

        public PIErrorAttribute(string description, int priority, int number)
        {
            this.description = description;
            this.priority = priority;
            this.number = number;
        }

        public PIErrorAttribute(string description, Severity severity, int number)
        {
            this.description = description;
            this.severity = severity;
            this.number = number;
        }

        public PIErrorAttribute(string description, int priority, bool isError, int number)
            : this(description, priority, number)
        {
            this.isError = isError;
        }

        public PIErrorAttribute(string description, Severity severity, bool isError, int number)
            : this(description, severity, number)
        {
            this.isError = isError;
        }

        public PIErrorAttribute(string description, int priority, int group, int number)
            : this(description, priority, number)
        {
            this.group = group;
        }

        public PIErrorAttribute(string description, int priority, int group, bool isError, int number)
            : this(description, priority, group, number)
        {
            this.isError = isError;
        }

        public PIErrorAttribute(string description, int priority, bool isError, bool sensitive, int number)
            : this(description, priority, isError, number)
        {
            this.sensitive = sensitive;
        }

        public PIErrorAttribute(string description, int priority, int group, PIStatusRegister statusRegister, int registerBit, bool isError, int number)
            : this(description, priority, group, isError, number)
        {
            this.statusRegister = statusRegister;
            this.registerBit = registerBit;
        }

        public string Description
        {
            get { return description; }
        }

        public Severity Severity
        {
            get { return severity; }
        }

        public int Priority
        {
            get { return priority; }
        }

        public int Group
        {
            get { return group; }
        }

        public PIStatusRegister StatusRegister
        {
            get { return statusRegister; }
        }

        public int RegisterBit
        {
            get { return registerBit; }
        }

        /// <summary>
        /// True when the condition is reported as a programmatic error under Number.
        /// </summary>
        public bool IsError
        {
            get { return isError; }
        }

        public bool Sensitive
        {
            get { return sensitive; }
        }

        /// <summary>
        /// The programmatic error number (0 for none).
        /// </summary>
        public int Number
        {
            get { return number; }
        }
    }
}
