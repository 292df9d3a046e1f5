/*
 * Defines an abstract GPIB bus whose public operations wrap protected abstract driver primitives,
 * adding this object's stored settings and a shared error check. The object keeps four settings:
 * address, EOT mode, read termination and timeout index. Each read or write wrapper passes them to
 * the matching primitive, with reads passing the termination and writes passing the EOT mode. The
 * read, write, IFC, LLO and command-byte wrappers then call checkGpibErrors, which reads the
 * status word and turns a set TIMO or ERR bit into an exception. For that to work, a primitive
 * must leave its outcome readable through gpibStatus and gpibError until the check runs.
 */
using System;
namespace beltara.api.gpib
{
    /// <summary>
    /// Subclasses supply every gpib* primitive. In every public wrapper below, the first int
    /// argument (named bd, brd or board) receives this bus's address, so the stored address also
    /// serves as the board number.
    /// </summary>
    public abstract class GpibBus
    {
        /// <summary>
        /// Plain stored value with no range check. The data read and write wrappers read it through
        /// this virtual property. offline, sendIFC, sendLLO, testSRQ, waitSRQ and writeCommandBytes
        /// read the backing field directly, so an override of this property changes only the data
        /// wrappers.
        /// </summary>
        public virtual int Address
        {
            get
            {
                return address;
            }

            set
            {
                this.address = value;
            }
        }

        /// <summary>
        /// Passed as the eot argument of every writeData wrapper. It starts at NLend and accepts
        /// any int, without checking it against NULLend, NLend or DABend.
        /// </summary>
        public virtual int EotMode
        {
            set
            {
                this.eotMode = value;
            }

            get
            {
                return eotMode;
            }
        }

        /// <summary>
        /// Passed as the term argument of every readData wrapper. It starts at STOPend and is not
        /// checked when set.
        /// </summary>
        public virtual int Termination
        {
            set
            {
                this.termination = value;
            }

            get
            {
                return termination;
            }
        }

        /// <summary>
        /// Holds a code from the TNONE to T1000s selection table (0 to 17), not a count of time
        /// units. The default is the code 14, named T30s. Values are not range-checked before being
        /// passed on as timo.
        /// </summary>
        public virtual int Timeout
        {
            set
            {
                this.timeout = value;
            }

            get
            {
                return timeout;
            }
        }

        /// <summary>
        /// Read-only. Each get asks the subclass again, and nothing is cached here.
        /// </summary>
        public virtual bool VisaCallMonitorOn
        {
            get
            {
                return this.gpibIsVisaCallMonitorOn();
            }
        }

        /// <summary>
        /// Both accessors go straight to the subclass primitives, and there is no backing field in
        /// this class.
        /// </summary>
        public virtual bool VisaCallMonitorOutputOn
        {
            set
            {
                this.gpibSetVisaCallMonitorOutputOn(value);
            }

            get
            {
                return this.gpibIsVisaCallMonitorOutputOn();
            }
        }

        /// <summary> Count for this board.
        /// returns the count reported by the driver for this board.
        /// </summary>
        public virtual int ibcnt()
        {
            // Forwarded without caching, so the value is whatever the subclass reports at the
            // moment of the call.
            return this.gpibCount();
        }


        /// <summary>
        /// Status-word bits. checkGpibErrors throws on TIMO or ERR, and END is not tested there.
        /// </summary>
        public const int END = 0x2000; /* EOI or EOS detected */
        public const int ERR = (unchecked((int) 0x8000)); /* GPIB function call has encountered an error */
        public const int TIMO = 0x4000; /* Time limit exceeded for I/O operation */

        /// <summary> No eot mode. bit 2==0 and bit 1==0</summary>
        public const int NULLend = (int) 0x0;

        /// <summary> Terminate read when newline character is received. bit 2==0 and bit 1==1</summary>
        public const int NLend = ((int) 0x1);

        /// <summary> Terminate read on EOI. bit 2==1</summary>
        public const int DABend = ((int) 0x2);

        /// <summary> Stop Asynchronous I/O operation. c1 & c256=0 clears bit 8</summary>
        public const int STOPend = 0x100;

        /// <summary> Time out selections for functions ibconf, ibrd, ibwrt</summary>
        public const int TNONE = 0;
        /// <summary>
        /// Selection codes rise by one from TNONE (0) to T1000s (17), in step with their names.
        /// Timeout stores one of these codes, and each wrapper passes it unchanged as timo.
        /// </summary>
        public const int T10us = 1;
        public const int T30us = 2;
        public const int T100us = 3;
        public const int T300us = 4;
        public const int T1ms = 5;
        public const int T3ms = 6;
        public const int T10ms = 7;
        public const int T30ms = 8;
        public const int T100ms = 9;
        public const int T300ms = 10;
        public const int T1s = 11;
        public const int T3s = 12;
        public const int T10s = 13;
        public const int T30s = 14;
        public const int T100s = 15;
        public const int T300s = 16;
        public const int T1000s = 17;

        public const int WAIT_FOREVER = -1; /* suspend until event completes */

        public const int NO_WAIT = 0; /* don't wait for event */

        /// <summary>
        /// Error codes compared against iberr in checkGpibErrors. The numbering has gaps at 9, 13
        /// and 17 to 19; a code in a gap reaches the default branch and throws a GpibErrorException
        /// without a message.
        /// </summary>
        public const int EDVR = 0; /* Operating System Error. Use ThreadIo.GetLastIOError function */
        public const int ECIC = 1; /* Function requires GPIB board to be CIC.  Board needs to be the active controller. */
        public const int ENOL = 2; /* Write function detected no Listeners */
        public const int EADR = 3; /* Interface board has not been addressed properly */
        public const int EARG = 4; /* Invalid argument to function call */
        public const int ESAC = 5; /* Function requires GPIB board to be SAC */
        public const int EABO = 6; /* I/O operation aborted (time-out) */
        public const int ENEB = 7; /* Non-existent GPIB board */
        public const int EDMA = 8;
        public const int EOIP = 10; /* I/O operation started before previous operation completed. */
        public const int ECAP = 11; /* No capability for the operation selected */
        public const int EFSO = 12; /* File system error */
        public const int EBUS = 14; /* Command byte transfer error */
        public const int ESTB = 15; /* Serial poll status byte queue overflow */
        public const int ESRQ = 16; /* SRQ signal stuck in ON position */
        public const int ETAB = 20; /* Table problem */


        public abstract int gpibAddressGet();
        protected internal abstract int gpibCount();
        protected internal abstract void gpibDevClear(int bd, int adr, int timo);
        protected internal abstract int gpibDeviceStatus(int bd, int adr, int timo);
        protected internal abstract void gpibEnableLocal(int bd, int adr, int timo);

        protected internal abstract void gpibEnableRemote(int bd, int adr, int timo);

        /// <summary> Error status for this board.
        /// returns the error mnemonic array index for the last error on this board.
        /// </summary>
        protected internal abstract int gpibError();

        protected internal abstract bool gpibIsVisaCallMonitorOn();

        protected internal abstract bool gpibIsVisaCallMonitorOutputOn();

        protected internal abstract void gpibLock(int bd, int adr, int timo);

        protected internal abstract void gpibOffline(int brd, int timo);

        /// <summary>
        /// Takes a separate device address, adr, while the gpibReadData primitives below take only
        /// the board. The public readData wrappers use the board-only forms.
        /// </summary>
        protected internal abstract int gpibReadBytes(int bd, int adr, sbyte[] b, int length, int term, int timo);

        /// <summary>
        /// The numeric suffixes tell the overloads apart by buffer type. readDataBytes maps sbyte
        /// to 1, short to 2, int to 3, float to 4 and double to 5.
        /// </summary>
        protected internal abstract int gpibReadDataBytes1(int bd, sbyte[] b, int length, int term, int timo);

        protected internal abstract int gpibReadDataBytes2(int bd, short[] b, int length, int term, int timo);

        protected internal abstract int gpibReadDataBytes3(int bd, int[] b, int length, int term, int timo);

        protected internal abstract int gpibReadDataBytes4(int bd, float[] b, int length, int term, int timo);

        protected internal abstract int gpibReadDataBytes5(int bd, double[] b, int length, int term, int timo);

        /// <summary>
        /// The four overloads take short, int, float and double buffers respectively.
        /// readDataDoubles passes vscale and voffset to them unchanged.
        /// </summary>
        protected internal abstract int gpibReadDataDoubles1(int bd, short[] b, int length, double vscale, double voffset, int term, int timo);

        protected internal abstract int gpibReadDataDoubles2(int bd, int[] b, int length, double vscale, double voffset, int term, int timo);

        protected internal abstract int gpibReadDataDoubles3(int bd, float[] b, int length, double vscale, double voffset, int term, int timo);

        protected internal abstract int gpibReadDataDoubles4(int bd, double[] b, int length, double vscale, double voffset, int term, int timo);

        /// <summary>
        /// Buffer types run short, int, float, double for suffixes 1 to 4, matching the
        /// readDataShorts overloads.
        /// </summary>
        protected internal abstract int gpibReadDataShorts1(int bd, short[] b, int length, int term, int timo);

        protected internal abstract int gpibReadDataShorts2(int bd, int[] b, int length, int term, int timo);

        protected internal abstract int gpibReadDataShorts3(int bd, float[] b, int length, int term, int timo);

        protected internal abstract int gpibReadDataShorts4(int bd, double[] b, int length, int term, int timo);

        protected internal abstract System.String gpibReceive(int bd, int adr, int term, int timo);

        protected internal abstract void gpibReceiveSetup(int bd, int adr, int timo);

        protected internal abstract int gpibSend(int bd, int adr, System.String str, int eot, int timo);

        protected internal abstract void gpibSendIFC(int brd, int timo);

        protected internal abstract void gpibSendLLO(int brd, int timo);
        protected internal abstract void gpibSendSetup(int bd, int adr, int timo);

        protected internal abstract void gpibSetRWLS(int bd, int adr, int timo);

        /// <summary>
        /// Setter half of the VisaCallMonitorOutputOn property. The getter half is
        /// gpibIsVisaCallMonitorOutputOn.
        /// </summary>
        protected internal abstract void gpibSetVisaCallMonitorOutputOn(bool isOn);

        /// <summary> Status byte for this board.
        /// returns the status byte for this GPIB board
        /// </summary>
        protected internal abstract int gpibStatus();

        /// <summary>
        /// Called by testSRQ, and its sibling gpibWaitSRQ by waitSRQ. In both cases the boolean
        /// goes back to the caller without a status check.
        /// </summary>
        protected internal abstract bool gpibTestSRQ(int board, int timo);

        protected internal abstract void gpibTrigger(int bd, int adr, int timo);

        protected internal abstract void gpibUnlock(int bd, int adr, int timo);

        public abstract System.String gpibUserEventsGet(int bd, int adr, int term, int timo);

        public abstract System.String gpibVariableEventsGet(int bd, int adr, int term, int timo);

        protected internal abstract bool gpibWaitSRQ(int board, int timo);

        protected internal abstract int gpibWriteBytes(int bd, int adr, sbyte[] b, int length, int eot, int timo);

        /// <summary>
        /// The board argument comes second here, after the array, unlike the other primitives. No
        /// length is passed, so the subclass chooses how much of bytes to send.
        /// </summary>
        protected internal abstract int gpibWriteCommandBytes(sbyte[] bytes, int bd, int timo);
        /// <summary>
        /// writeDataBytes maps sbyte to 1, short to 2, int to 3 and double to 5. The float form, 4,
        /// is reached only through writeDataDataBytes.
        /// </summary>
        protected internal abstract int gpibWriteDataBytes1(int bd, sbyte[] b, int length, int eot, int timo);

        protected internal abstract int gpibWriteDataBytes2(int bd, short[] b, int length, int eot, int timo);

        protected internal abstract int gpibWriteDataBytes3(int bd, int[] b, int length, int eot, int timo);

        protected internal abstract int gpibWriteDataBytes4(int bd, float[] b, int length, int eot, int timo);

        protected internal abstract int gpibWriteDataBytes5(int bd, double[] b, int length, int eot, int timo);

        /// <summary> ** Begin- MSO GpibBus Methods **</summary>
        protected internal abstract int gpibWriteDataShorts1(int bd, sbyte[] b, int length, int eot, int timo);

        /// <summary>
        /// writeDataShorts maps sbyte to 1, short to 2, int to 3, float to 4 and double to 5.
        /// </summary>
        protected internal abstract int gpibWriteDataShorts2(int bd, short[] b, int length, int eot, int timo);

        protected internal abstract int gpibWriteDataShorts3(int bd, int[] b, int length, int eot, int timo);
        protected internal abstract int gpibWriteDataShorts4(int bd, float[] b, int length, int eot, int timo);

        protected internal abstract int gpibWriteDataShorts5(int bd, double[] b, int length, int eot, int timo);

        /// <summary>
        /// Returns a bool that writeToVisaCallMonitorOutput does not pass back to its caller.
        /// </summary>
        protected internal abstract bool gpibWriteToVisaCallMonitorOutput(System.String message);

        /// <summary>
        /// Writes default to NLend (1) until EotMode is set.
        /// </summary>
        private int eotMode = NLend;
        /// <summary>
        /// Reads default to STOPend (0x100) until Termination is set.
        /// </summary>
        private int termination = (int) STOPend;
        /// <summary>
        /// Starts at 0. The InstGpibBus constructor sets it before any bus call.
        /// </summary>
        private int address;
        /// <summary>
        /// The default selection is code 14 (T30s), passed as timo by every wrapper.
        /// </summary>
        private int timeout = (int) T30s;
        /// <summary> Closes the specified device descriptor handle(s) and frees all system memory ressources
        /// associated with the GPIB device to be closed.
        /// </summary>
        protected internal abstract void gpibClose();

        /// <summary> Checks for device/bus error condition and report it in a meaningful manner.
        /// Assumes you checked the 'ibsta' value for that board, adr, and timeout before calling this.
        /// </summary>
        public virtual void  checkGpibErrors()
        {
            // Reads the status word once and tests TIMO before ERR. For example, a status of
            // 0xC000 (TIMO 0x4000 plus ERR 0x8000) throws GpibTimeoutException, not
            // GpibErrorException. With neither bit set, such as a status of only END (0x2000), the
            // method returns normally.
            int err;

            // get the board status...
            int status = ibsta();

            // Generate exception if command timed out...
            if ((status & TIMO) != 0)
            {
                // The message goes to standard error before the throw, so it appears even when the
                // caller catches the exception.
                System.Console.Error.WriteLine("Gpib Timeout occurred!");
                throw new GpibTimeoutException();
            }
            // Generate exception if command failed...
            if ((status & ERR) != 0)
            {
				// determine specific error moniker...
                err = iberr();
                // The raw code is logged before the switch. EDVR, ECIC, ENOL and unknown codes
                // throw without a message, so this line is the only record of which code it was.
                System.Console.Error.WriteLine("Gpib error: " + err);
                switch (err)
                {
                    case EDVR:
                        throw new GpibErrorException();
                    case ECIC:
                        throw new GpibErrorException();
                    case ENOL:
                        throw new GpibErrorException();
                    case EADR:
                        throw new GpibErrorException("GPIB Board not addressed correctly");
                    case EARG:
                        throw new GpibErrorException("Invalid argument to function call");
                    case ESAC:
                        throw new GpibErrorException("GPIB Board not system controller");
                    case EABO:
                        throw new GpibErrorException("I/O operation aborted");
                    case ENEB:
                        throw new GpibErrorException("Non existent GPIB board");
                    case EDMA:
                        throw new GpibErrorException("DMA hardware problem");
                    case EOIP:
                        throw new GpibErrorException("Asynchronous I/O in progress");
                    case ECAP:
                        throw new GpibErrorException("No capability for operation");
                    case EFSO:
                        throw new GpibErrorException("File system error");
                    case EBUS:
                        throw new GpibErrorException("GPIB bus error");
                    case ESTB:
                        throw new GpibErrorException("Serial poll status byte queue overflow");
                    case ESRQ:
                        throw new GpibErrorException("SRQ stuck in on position");
                    case ETAB:
                        throw new GpibErrorException("Table problem");
                    // Reached for codes with no case, such as 9 or 13. Every branch throws, so
                    // once ERR is set this method never returns normally.
                    default:
                        throw new GpibErrorException();
                }
            }
        }

        /// <summary> Error code for this board.
        /// returns the code of the last error on this board.
        /// </summary>
        public virtual int iberr()
        {
            // Asks the subclass on each call. checkGpibErrors reads it only after ibsta has shown
            // ERR.
            return this.gpibError();
        }

        /// <summary> Status byte for this board.
        /// returns the status byte for this GPIB board
        /// </summary>
        public virtual int ibsta()
        {
            // checkGpibErrors reads this right after each wrapped call, so it must describe that
            // call.
            return this.gpibStatus();
        }

        /// <summary>
        /// Passes the address field as the board number. It runs no status check, so a failure here
        /// does not become an exception.
        /// </summary>
        public virtual void offline()
        {
            this.gpibOffline(this.address, this.timeout);
        }

        /// <summary>
        /// Shared shape of every data wrapper: call the primitive, run checkGpibErrors, then return
        /// the primitive's value. If the check throws, rv never reaches the caller. length is
        /// forwarded as given, without comparing it to the array size.
        /// </summary>
        public virtual int readDataBytes(sbyte[] bytes, int length)
        {
            int rv = this.gpibReadDataBytes1(this.Address, bytes, length, this.termination, this.timeout);
            this.checkGpibErrors();
            return rv;
        }

        public virtual int readDataBytes(double[] bytes, int length)
        {
            int rv = this.gpibReadDataBytes5(this.Address, bytes, length, this.termination, this.timeout);
            this.checkGpibErrors();
            return rv;
        }

        public virtual int readDataBytes(float[] bytes, int length)
        {
            int rv = this.gpibReadDataBytes4(this.Address, bytes, length, this.termination, this.timeout);
            this.checkGpibErrors();
            return rv;
        }

        public virtual int readDataBytes(int[] bytes, int length)
        {
            int rv = this.gpibReadDataBytes3(this.Address, bytes, length, this.termination, this.timeout);
            this.checkGpibErrors();
            return rv;
        }

        public virtual int readDataBytes(short[] bytes, int length)
        {
            int rv = this.gpibReadDataBytes2(this.Address, bytes, length, this.termination, this.timeout);
            this.checkGpibErrors();
            return rv;
        }

        /// <summary>
        /// vscale and voffset pass through unchanged. The buffer parameter is named shorts whatever
        /// its element type; the four overloads call gpibReadDataDoubles 4, 3, 2 and 1.
        /// </summary>
        public virtual int readDataDoubles(double[] shorts, int length, double vscale, double voffset)
        {
            int rv = this.gpibReadDataDoubles4(this.Address, shorts, length, vscale, voffset, this.termination, this.timeout);
            this.checkGpibErrors();
            return rv;
        }

        public virtual int readDataDoubles(float[] shorts, int length, double vscale, double voffset)
        {
            int rv = this.gpibReadDataDoubles3(this.Address, shorts, length, vscale, voffset, this.termination, this.timeout);
            this.checkGpibErrors();
            return rv;
        }

        public virtual int readDataDoubles(int[] shorts, int length, double vscale, double voffset)
        {
            int rv = this.gpibReadDataDoubles2(this.Address, shorts, length, vscale, voffset, this.termination, this.timeout);
            this.checkGpibErrors();
            return rv;
        }

        public virtual int readDataDoubles(short[] shorts, int length, double vscale, double voffset)
        {
            int rv = this.gpibReadDataDoubles1(this.Address, shorts, length, vscale, voffset, this.termination, this.timeout);
            this.checkGpibErrors();
            return rv;
        }

        /// <summary>
        /// Same shape as readDataBytes, but routed to the gpibReadDataShorts primitives: double
        /// goes to 4, float to 3, int to 2 and short to 1.
        /// </summary>
        public virtual int readDataShorts(double[] shorts, int length)
        {
            int rv = this.gpibReadDataShorts4(this.Address, shorts, length, this.termination, this.timeout);
            this.checkGpibErrors();
            return rv;
        }

        public virtual int readDataShorts(float[] shorts, int length)
        {
            int rv = this.gpibReadDataShorts3(this.Address, shorts, length, this.termination, this.timeout);
            this.checkGpibErrors();
            return rv;
        }

        public virtual int readDataShorts(int[] shorts, int length)
        {
            int rv = this.gpibReadDataShorts2(this.Address, shorts, length, this.termination, this.timeout);
            this.checkGpibErrors();
            return rv;
        }

        public virtual int readDataShorts(short[] shorts, int length)
        {
            int rv = this.gpibReadDataShorts1(this.Address, shorts, length, this.termination, this.timeout);
            this.checkGpibErrors();
            return rv;
        }

        /// <summary>
        /// A failed IFC throws here through the status check. The InstGpibBus constructor performs
        /// the same two steps itself.
        /// </summary>
        public virtual void sendIFC()
        {
            this.gpibSendIFC(this.address, this.timeout);
            this.checkGpibErrors();
        }

        /// <summary>
        /// Local lockout follows the same call-then-check order as sendIFC.
        /// </summary>
        public virtual void sendLLO()
        {
            this.gpibSendLLO(this.address, this.timeout);
            this.checkGpibErrors();
        }

        /// <summary>
        /// No status check follows, so the boolean comes straight from the primitive and a failed
        /// test is not turned into an exception.
        /// </summary>
        public virtual bool testSRQ()
        {
            return this.gpibTestSRQ(this.address, this.timeout);
        }

        /// <summary>
        /// Same as testSRQ but through gpibWaitSRQ, with the stored timeout code passed as timo and
        /// no status check afterward.
        /// </summary>
        public virtual bool waitSRQ()
        {
            return this.gpibWaitSRQ(this.address, this.timeout);
        }

        /// <summary>
        /// No length argument, unlike writeDataBytes, so the primitive decides how much of the
        /// array is sent. The usual status check follows.
        /// </summary>
        public virtual int writeCommandBytes(sbyte[] bytes)
        {
            int rv = this.gpibWriteCommandBytes(bytes, this.address, this.timeout);
            this.checkGpibErrors();
            return rv;
        }

        /// <summary>
        /// Writes pass eotMode where reads pass termination. length is forwarded as given.
        /// </summary>
        public virtual int writeDataBytes(sbyte[] bytes, int length)
        {
            int rv = this.gpibWriteDataBytes1(this.Address, bytes, length, this.eotMode, this.timeout);
            this.checkGpibErrors();
            return rv;
        }

        public virtual int writeDataBytes(double[] bytes, int length)
        {
            int rv = this.gpibWriteDataBytes5(this.Address, bytes, length, this.eotMode, this.timeout);
            this.checkGpibErrors();
            return rv;
        }

        public virtual int writeDataBytes(int[] bytes, int length)
        {
            int rv = this.gpibWriteDataBytes3(this.Address, bytes, length, this.eotMode, this.timeout);
            this.checkGpibErrors();
            return rv;
        }

        public virtual int writeDataBytes(short[] bytes, int length)
        {
            int rv = this.gpibWriteDataBytes2(this.Address, bytes, length, this.eotMode, this.timeout);
            this.checkGpibErrors();
            return rv;
        }

        /// <summary>
        /// Float counterpart of writeDataBytes under this name. It calls gpibWriteDataBytes4 and
        /// then the status check.
        /// </summary>
        public virtual int writeDataDataBytes(float[] bytes, int length)
        {
            int rv = this.gpibWriteDataBytes4(this.Address, bytes, length, this.eotMode, this.timeout);
            this.checkGpibErrors();
            return rv;
        }

		/// <summary> ** Begin- MSO GpibBus Methods **</summary>
        public virtual int writeDataShorts(sbyte[] shorts, int length)
        {
            // Each writeDataShorts overload calls, checks and returns in the same way as
            // writeDataBytes, but through the gpibWriteDataShorts primitives.
            int rv = this.gpibWriteDataShorts1(this.Address, shorts, length, this.eotMode, this.timeout);
            this.checkGpibErrors();
            return rv;
        }

        public virtual int writeDataShorts(double[] shorts, int length)
        {
            int rv = this.gpibWriteDataShorts5(this.Address, shorts, length, this.eotMode, this.timeout);
            this.checkGpibErrors();
            return rv;
        }

        public virtual int writeDataShorts(float[] shorts, int length)
        {
            int rv = this.gpibWriteDataShorts4(this.Address, shorts, length, this.eotMode, this.timeout);
            this.checkGpibErrors();
            return rv;
        }

        public virtual int writeDataShorts(int[] shorts, int length)
        {
            int rv = this.gpibWriteDataShorts3(this.Address, shorts, length, this.eotMode, this.timeout);
            this.checkGpibErrors();
            return rv;
        }

        public virtual int writeDataShorts(short[] shorts, int length)
        {
            int rv = this.gpibWriteDataShorts2(this.Address, shorts, length, this.eotMode, this.timeout);
            this.checkGpibErrors();
            return rv;
        }

        public virtual void writeToVisaCallMonitorOutput(System.String message)
        {
            // Runs no status check, and the primitive's bool result is not returned.
            this.gpibWriteToVisaCallMonitorOutput(message);
        }
	}
}
