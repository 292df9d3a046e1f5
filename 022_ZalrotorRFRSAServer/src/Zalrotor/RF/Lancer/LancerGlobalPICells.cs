/*
 * Defines a parameter cell that holds the GPIB primary address, and an error type for VXI-11
 * server failures. The address is a single numeric child, created inside a transaction with
 * default 1 and marked not defaultable, not touchable and not sensitive.
 */
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer
{
	/// <summary>Class of leaf objects corresponding to remotable parameters.</summary>
	public class GlobalPICells : CompositeCell, IGlobalPIParameters
	{
		NumericCell m_gpibPrimaryAddress;

        #region Common Methods

		public GlobalPICells(InstrumentStateDatabase db, string name)
			: base(db, name)
		{
			CreateChildren();
		}

        public override void CreateChildren()
		{
            using (ITransaction trans = ISDB.BeginTransaction())
            {
                base.CreateChildren();
                m_gpibPrimaryAddress = new NumericCell(ISDB, "primaryAddr", 1, 1);
                m_gpibPrimaryAddress.Defaultable = false;
                m_gpibPrimaryAddress.Touchable = false;
                m_gpibPrimaryAddress.Sensitive = false;
                AddChild(m_gpibPrimaryAddress);
            }
        }
        #endregion

        #region IGlobalPIParameters Members

        public INumericParameter GPIBPrimaryAddress
        {
            get { return this.m_gpibPrimaryAddress; }
        }

        #endregion
    }

    /// <summary>
    /// The following class defines the VXI-11 specific server exceptions.
    /// </summary>
	public class VXI11ServerError : Error
	{
		/// <summary>
		/// Sets a fixed message and high severity and turns on logging. The caller's text goes into
		/// the additional message, and the help link is left empty.
		/// </summary>
		public VXI11ServerError(string msg)
		{
            message				= "Server failed";
            errorLevel			= Severity.High;
            logError			= true;
            additionalMessage	= msg;
            helpLink            = string.Empty;
		}
    }
}
