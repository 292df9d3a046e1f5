/*
 * Holds one reported PI error: the error number given to the constructor plus a copy of every
 * field of its PIErrorAttribute, taken at construction, so later reads don't go back to the
 * attribute. Only SecondaryDescription can change after that.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// One occurrence of a PI error: its number (the LancerPIErrors value), the attribute that
    /// describes it, and the secondary text shown after the description.
    /// </summary>
    [Serializable]
    public class PIErrorInformation
    {
        private int errorNumber;
        private string description;
        /// <summary>
        /// Starts empty rather than null, so a reader that never sets it gets an empty string.
        /// </summary>
        private string secondaryDescription = string.Empty;
        private Severity severity;
        private int programmaticNumber;
        private bool isError;
        private bool sensitive;
        private PIStatusRegister statusRegister;
        private int registerBit;

        public PIErrorInformation(int errorNumber, PIErrorAttribute attribute)
        {
            // attribute is dereferenced at once, so it must not be null. errorNumber is the
            // caller's value while ProgrammaticNumber comes from attribute.Number, so the two are
            // kept separately and can differ.
            this.errorNumber = errorNumber;
            description = attribute.Description;
            severity = attribute.Severity;
            programmaticNumber = attribute.Number;
            isError = attribute.IsError;
            sensitive = attribute.Sensitive;
            statusRegister = attribute.StatusRegister;
            registerBit = attribute.RegisterBit;
        }

        public int ErrorNumber
        {
            get { return errorNumber; }
        }

        public string Description
        {
            get { return description; }
        }

        public string SecondaryDescription
        {
            get { return secondaryDescription; }
            set { secondaryDescription = value; }
        }

        public Severity Severity
        {
            get { return severity; }
        }

        public int ProgrammaticNumber
        {
            get { return programmaticNumber; }
        }

        public bool IsError
        {
            get { return isError; }
        }

        public bool Sensitive
        {
            get { return sensitive; }
        }

        public PIStatusRegister StatusRegister
        {
            get { return statusRegister; }
        }

        public int RegisterBit
        {
            get { return registerBit; }
        }
    }
}
