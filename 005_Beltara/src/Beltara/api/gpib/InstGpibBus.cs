/*
 * Implements every GpibBus primitive by forwarding it to the GPIBProxy method of the same name,
 * with the arguments in the same order. Two forwards add an argument: gpibSend passes str.Length
 * and gpibWriteCommandBytes passes bytes.Length, so both hand over the whole string or array. The
 * constructor stores the given address, then sends interface clear and runs the base error check.
 * Constructing an object therefore touches the bus and can throw GpibTimeoutException or
 * GpibErrorException before the caller receives it.
 */
using System;
namespace beltara.api.gpib
{
	/// <summary>  InstGpibBus is a combination of 4882 API calls and instrument specific API calls
	/// that are added as they are needed.
	/// 
	/// In Gpib terms, a board refers to a gpib board in the pc and insures multiple
	/// connections do not die. A device refers to a gpib device that is being
	/// controlled or monitored.
	/// </summary>
	public class InstGpibBus:GpibBus
	{
		/// <summary> Gets the Gpib address of this controller card.</summary>
		/// <returns> the address of the controller card.
		/// </returns>
		public override int gpibAddressGet()
		{
            // Takes no board or address, so the Address stored in this object plays no part in the
            // result.
            return GPIBProxy.gpibAddressGet();
        }

        protected internal override int gpibCount()
		{
            // No board is passed, so GPIBProxy alone determines which count comes back. The base
            // ibcnt reaches the proxy through this forward.
            return GPIBProxy.gpibCount();
        }

        protected internal override void  gpibDevClear(int bd, int adr, int timo)
		{
            GPIBProxy.gpibDevClear(bd, adr, timo);
        }

        protected internal override int gpibDeviceStatus(int bd, int adr, int timo)
		{
            return GPIBProxy.gpibDeviceStatus(bd, adr, timo);
        }

        protected internal override void  gpibEnableLocal(int bd, int adr, int timo)
		{
            GPIBProxy.gpibEnableLocal(bd, adr, timo);
        }

        protected internal override void  gpibEnableRemote(int bd, int adr, int timo)
		{
            GPIBProxy.gpibEnableRemote(bd, adr, timo);
        }

        protected internal override int gpibError()
		{
            // No board is passed here either. checkGpibErrors reaches this forward through iberr
            // only after the status shows ERR.
            return GPIBProxy.gpibError();
        }

        protected internal override bool gpibIsVisaCallMonitorOn()
		{
            return GPIBProxy.gpibIsVisaCallMonitorOn();
        }

        protected internal override bool gpibIsVisaCallMonitorOutputOn()
		{
            return GPIBProxy.gpibIsVisaCallMonitorOutputOn();
        }

        protected internal override void  gpibLock(int bd, int adr, int timo)
		{
            GPIBProxy.gpibLock(bd, adr, timo);
        }

        protected internal override void  gpibOffline(int brd, int timo)
		{
            GPIBProxy.gpibOffline(brd, timo);
        }

        protected internal override int gpibReadBytes(int bd, int adr, sbyte[] b, int length, int term, int timo)
		{
            // adr, length, term and timo reach the proxy unchanged. No check of length against
            // b.Length happens at this layer.
            return GPIBProxy.gpibReadBytes(bd, adr, b, length, term, timo);
        }

        protected internal override int gpibReadDataBytes1(int bd, sbyte[] b, int length, int term, int timo)
		{
            // Each read forward from here on hands buffer, length, termination and timeout code to
            // GPIBProxy unchanged.
            return GPIBProxy.gpibReadDataBytes1(bd, b, length, term, timo);
        }

        protected internal override int gpibReadDataBytes2(int bd, short[] b, int length, int term, int timo)
		{
            return GPIBProxy.gpibReadDataBytes2(bd, b, length, term, timo);
        }

        protected internal override int gpibReadDataBytes3(int bd, int[] b, int length, int term, int timo)
		{
            return GPIBProxy.gpibReadDataBytes3(bd, b, length, term, timo);
        }

        protected internal override int gpibReadDataBytes4(int bd, float[] b, int length, int term, int timo)
		{
            return GPIBProxy.gpibReadDataBytes4(bd, b, length, term, timo);
        }

        protected internal override int gpibReadDataBytes5(int bd, double[] b, int length, int term, int timo)
		{
            return GPIBProxy.gpibReadDataBytes5(bd, b, length, term, timo);
        }

        protected internal override int gpibReadDataDoubles1(int bd, short[] b, int length, double vscale, double voffset, int term, int timo)
		{
            // vscale and voffset reach the proxy exactly as readDataDoubles received them.
            return GPIBProxy.gpibReadDataDoubles1(bd, b, length, vscale, voffset, term, timo);
        }

        protected internal override int gpibReadDataDoubles2(int bd, int[] b, int length, double vscale, double voffset, int term, int timo)
		{
            return GPIBProxy.gpibReadDataDoubles2(bd, b, length, vscale, voffset, term, timo);
        }

        protected internal override int gpibReadDataDoubles3(int bd, float[] b, int length, double vscale, double voffset, int term, int timo)
		{
            return GPIBProxy.gpibReadDataDoubles3(bd, b, length, vscale, voffset, term, timo);
        }

        protected internal override int gpibReadDataDoubles4(int bd, double[] b, int length, double vscale, double voffset, int term, int timo)
		{
            return GPIBProxy.gpibReadDataDoubles4(bd, b, length, vscale, voffset, term, timo);
        }

        protected internal override int gpibReadDataShorts1(int bd, short[] b, int length, int term, int timo)
		{
            return GPIBProxy.gpibReadDataShorts1(bd, b, length, term, timo);
        }

        protected internal override int gpibReadDataShorts2(int bd, int[] b, int length, int term, int timo)
		{
            return GPIBProxy.gpibReadDataShorts2(bd, b, length, term, timo);
        }

        protected internal override int gpibReadDataShorts3(int bd, float[] b, int length, int term, int timo)
		{
            return GPIBProxy.gpibReadDataShorts3(bd, b, length, term, timo);
        }

        protected internal override int gpibReadDataShorts4(int bd, double[] b, int length, int term, int timo)
		{
            return GPIBProxy.gpibReadDataShorts4(bd, b, length, term, timo);
        }

        protected internal override System.String gpibReceive(int bd, int adr, int term, int timo)
		{
            return GPIBProxy.gpibReceive(bd, adr, term, timo);
        }

        protected internal override void  gpibReceiveSetup(int bd, int adr, int timo)
		{
            GPIBProxy.gpibReceiveSetup(bd, adr, timo);
        }

        protected internal override int gpibSend(int bd, int adr, System.String str, int eot, int timo)
		{
            // Adds str.Length as the length argument. A null str throws NullReferenceException
            // here, before GPIBProxy is called.
            return GPIBProxy.gpibSend(bd, adr, str, str.Length, eot, timo);
        }

        protected internal override void  gpibSendIFC(int brd, int timo)
		{
            // Used both by the base sendIFC wrapper and directly by the constructor below.
            GPIBProxy.gpibSendIFC(brd, timo);
        }

        protected internal override void  gpibSendLLO(int brd, int timo)
		{
            GPIBProxy.gpibSendLLO(brd, timo);
        }

        protected internal override void  gpibSendSetup(int bd, int adr, int timo)
		{
            GPIBProxy.gpibSendSetup(bd, adr, timo);
        }

        protected internal override void  gpibSetRWLS(int bd, int adr, int timo)
		{
            GPIBProxy.gpibSetRWLS(bd, adr, timo);
        }

        protected internal override void  gpibSetVisaCallMonitorOutputOn(bool isOn)
		{
            GPIBProxy.gpibSetVisaCallMonitorOutputOn(isOn);
        }

        protected internal override int gpibStatus()
		{
            // checkGpibErrors reads the status through this forward right after each wrapped call.
            // Its result must therefore describe the call just made through GPIBProxy.
            return GPIBProxy.gpibStatus();
        }

        protected internal override bool gpibTestSRQ(int board, int timo)
		{
            return GPIBProxy.gpibTestSRQ(board, timo);
        }

        protected internal override void  gpibTrigger(int bd, int adr, int timo)
		{
            GPIBProxy.gpibTrigger(bd, adr, timo);
        }

        protected internal override void  gpibUnlock(int bd, int adr, int timo)
		{
            GPIBProxy.gpibUnlock(bd, adr, timo);
        }

        public override System.String gpibUserEventsGet(int bd, int adr, int term, int timo)
		{
            return GPIBProxy.gpibUserEventsGet(bd, adr, term, timo);
        }

        public override System.String gpibVariableEventsGet(int bd, int adr, int term, int timo)
		{
            return GPIBProxy.gpibVariableEventsGet(bd, adr, term, timo);
        }

        protected internal override bool gpibWaitSRQ(int board, int timo)
		{
            // The boolean returns to waitSRQ and then to the caller, with no status check on the
            // way.
            return GPIBProxy.gpibWaitSRQ(board, timo);
        }

        protected internal override int gpibWriteBytes(int bd, int adr, sbyte[] b, int length, int eot, int timo)
		{
            return GPIBProxy.gpibWriteBytes(bd, adr, b, length, eot, timo);
        }

        protected internal override int gpibWriteCommandBytes(sbyte[] bytes, int bd, int timo)
		{
            // Inserts bytes.Length between the array and the board, so every element of the array
            // is written. A null array throws NullReferenceException here.
            return GPIBProxy.gpibWriteCommandBytes(bytes, bytes.Length, bd, timo);
        }

        protected internal override int gpibWriteDataBytes1(int bd, sbyte[] b, int length, int eot, int timo)
		{
            // Each write forward from here on passes eot and length unchanged. The base class
            // decides which eot value is used.
            return GPIBProxy.gpibWriteDataBytes1(bd, b, length, eot, timo);
        }

        protected internal override int gpibWriteDataBytes2(int bd, short[] b, int length, int eot, int timo)
		{
            return GPIBProxy.gpibWriteDataBytes2(bd, b, length, eot, timo);
        }

        protected internal override int gpibWriteDataBytes3(int bd, int[] b, int length, int eot, int timo)
		{
            return GPIBProxy.gpibWriteDataBytes3(bd, b, length, eot, timo);
        }

        protected internal override int gpibWriteDataBytes4(int bd, float[] b, int length, int eot, int timo)
		{
            return GPIBProxy.gpibWriteDataBytes4(bd, b, length, eot, timo);
        }

        protected internal override int gpibWriteDataBytes5(int bd, double[] b, int length, int eot, int timo)
		{
            return GPIBProxy.gpibWriteDataBytes5(bd, b, length, eot, timo);
        }

        protected internal override int gpibWriteDataShorts1(int bd, sbyte[] b, int length, int eot, int timo)
		{
            return GPIBProxy.gpibWriteDataShorts1(bd, b, length, eot, timo);
        }

        protected internal override int gpibWriteDataShorts2(int bd, short[] b, int length, int eot, int timo)
		{
            return GPIBProxy.gpibWriteDataShorts2(bd, b, length, eot, timo);
        }

        protected internal override int gpibWriteDataShorts3(int bd, int[] b, int length, int eot, int timo)
		{
            return GPIBProxy.gpibWriteDataShorts3(bd, b, length, eot, timo);
        }

        protected internal override int gpibWriteDataShorts4(int bd, float[] b, int length, int eot, int timo)
		{
            return GPIBProxy.gpibWriteDataShorts4(bd, b, length, eot, timo);
        }

        protected internal override int gpibWriteDataShorts5(int bd, double[] b, int length, int eot, int timo)
		{
            return GPIBProxy.gpibWriteDataShorts5(bd, b, length, eot, timo);
        }

        protected internal override bool gpibWriteToVisaCallMonitorOutput(System.String message)
		{
            // The proxy's bool comes back here, but the base writeToVisaCallMonitorOutput does not
            // return it.
            return GPIBProxy.gpibWriteToVisaCallMonitorOutput(message);
        }

        protected internal override void  gpibClose()
		{
            GPIBProxy.gpibClose();
        }


		/// <summary> Constructor for InstGpibBus</summary>
		public InstGpibBus(int adr)
		{
			// Set through the virtual property before the IFC, so the call below uses this address
			// as its board number.
			Address = adr;
			// boardInitialized is an instance field initialized to false. This test is therefore
			// true on every construction, and each new InstGpibBus sends IFC once.
			if (!boardInitialized)
			{
				// The default Timeout code 14 (T30s) applies, because nothing has changed it yet.
				gpibSendIFC(this.Address, this.Timeout);
				// If the IFC failed, this throws out of the constructor and the flag below is
				// never set.
				checkGpibErrors();
			}
			// Reached only when the IFC passed the status check.
			boardInitialized = true;
		}
		/// <summary>
		/// Per-instance rather than static. It becomes true only after a constructor IFC that
		/// passed checkGpibErrors.
		/// </summary>
		private bool boardInitialized = false;
	}
}
