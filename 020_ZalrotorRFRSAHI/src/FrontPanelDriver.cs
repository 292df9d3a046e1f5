/*
 * Bridges a USB front-panel controller board to the application. A background USB thread writes
 * one command directive at a time through Win32 file handles, then reads and parses token-prefixed
 * replies until every command has been acknowledged. Button and knob replies become keystroke
 * strings: most are queued for a second thread, while double-action buttons dispatch their strings
 * at once. That second thread passes queued strings, accumulated knob turns and repeating-button
 * counts to the MessageDispatcher delegate. LED, touch-screen and knob-sensitivity commands are
 * flagged pending by callers or by replies, and the USB loop picks them up in the order they sit
 * in commands. StartMonitor must run before any I/O happens, and StopMonitor turns the LEDs off
 * and joins both threads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    ///<summary>
    ///Driver for the ASA's front panel.  Communicates through the control
    ///computer's USB connection to the front panel controller board.
    ///</summary>
    public class FrontPanelDriver : IDisposable
    {
        #region Nested command classes

        #region Abstract class
        ///<summary>
        ///Base class for front panel commands.
        ///</summary>
        public abstract class Command
        {
            /// <summary>
            /// Set by SetPending and cleared when the USB loop takes the directive;
            /// GetPendingDirective returns null while it is false.
            /// </summary>
            bool pending = false;
            /// <summary>
            /// Starts true so a command that has never been sent does not hold the USB loop in its
            /// wait for acknowledgements; it turns false on each send and true again when the
            /// matching reply arrives.
            /// </summary>
            bool acknowledged = true;

            /// <summary>
            /// Builds the bytes written to the device; called only from GetPendingDirective, after
            /// pending has been cleared.
            /// </summary>
            protected abstract byte[] FormatDirective();

            ///<summary>
            ///Retrieves the currently pending command, if it exists.
            ///</summary>
            ///<returns>A command directive string, if a command is pending;
            ///otherwise null.</returns>
            public byte[] GetPendingDirective()
            {
                byte[] cmd = null;
                // Taking the directive clears pending and marks the command unacknowledged in one
                // step, so the USB loop sends it once and then waits for its reply.
                if (pending)
                {
                    pending = false;
                    acknowledged = false;
                    cmd = FormatDirective();
                }
                return cmd;
            }

            /// <summary>
            /// Marks the command to be sent on a later pass of the USB loop; calling it again
            /// before the send adds nothing, since pending is a flag, not a count.
            /// </summary>
            public void SetPending()
            {
                pending = true;
            }

            /// <summary>
            /// Called by ProcessResponse when the reply token for this command is parsed.
            /// </summary>
            public void Acknowledge()
            {
                acknowledged = true;
            }

            public bool Acknowledged
            {
                get { return acknowledged; }
            }
        }
        #endregion

        #region LED Control
        ///<summary>
        ///Encapsulates the command to control the LEDs on the FP.
        ///</summary>
        public class LEDControl : Command
        {
            /// <summary>
            /// Bit masks OR'd into ledStates; a mask may cover several bits, and ChangeLED sets or
            /// clears all of them together.
            /// </summary>
            const uint LED_DISPLAYS = 5;                // set-length 3        (2)
            const uint LED_TRIGGER = 320;               // set-length 2+3      (3)
            const uint LED_ACQUIRE = 2560;              // set-length 1+2+3    (4)
            const uint LED_SETTINGS = 40;               // set-length 3        (2)
            const uint LED_ANALYSIS = 20480;            // set-length 1+3      (3)
            const uint LED_RUN_GREEN = 65536;           // set-length 1+2+3+4  (4) 
            const uint LED_RUN_RED = 32768;             // set-length 2+3+4    (4)
            const uint LED_TOUCH_ONOFF = 393216;        // set-length 1+2+3+4  (4)             
            /// <summary>
            /// Bit value 2 is set at construction and by TurnOffLEDs, and no property clears it, so
            /// it stays set in every later state.
            /// </summary>
            const uint LED_ALL_OFF = 2;                 // set-length 1        (1)
    
            private bool displaysLED;
            private bool triggerLED;
            private bool acquireLED;
            private bool settingsLED;
            private bool analysisLED;
            private bool redLED;
            private bool runLED;
            private bool touchLED;
            /// <summary>
            /// Combined mask of lit LEDs; its four bytes become bytes 5 to 8 of ledCommand.
            /// </summary>
            private uint ledStates = LED_ALL_OFF;
            /// <summary>
            /// Nine-byte frame built by ChangeLED: 'L', four zero bytes, then ledStates most
            /// significant byte first. Access is guarded by locking on this array.
            /// </summary>
            private byte[] ledCommand = new byte[9];
            /// <summary>
            /// Snapshot returned by FormatDirective, so the USB thread writes a frame that a
            /// concurrent ChangeLED cannot alter partway; the same array is reused for every send.
            /// </summary>
            private byte[] ledCommandCopy = new byte[9];

            /// <summary>
            /// Sets the all-off bit and leaves the command pending, so the first pass of the USB
            /// loop sends an LED frame.
            /// </summary>
            public LEDControl()
            {
                // Constructor for LEDControl turns all LEDs off.
                ChangeLED(true, LED_ALL_OFF);
            }

            protected override byte[] FormatDirective()
            {
                // Copies under the same lock that ChangeLED holds while it rewrites the frame.
                Monitor.Enter(ledCommand);
                for (int i = 0; i < ledCommand.Length; i++)
                {
                  ledCommandCopy[i] = ledCommand[i];
                }
                Monitor.Exit(ledCommand);
                return ledCommandCopy;
            }

            /// <summary>
            /// Each setter stores the flag and calls ChangeLED, which marks the LED command pending
            /// even when the value did not change.
            /// </summary>
            public bool DisplaysLED
            {
                get { return displaysLED; }
                set
                {
                    displaysLED = value;
                    ChangeLED(displaysLED, LED_DISPLAYS);
                }
            }

            public bool TriggerLED
            {
                get { return triggerLED; }
                set
                {
                    triggerLED = value;
                    ChangeLED(triggerLED, LED_TRIGGER);

                }
            }

            public bool AcquireLED
            {
                get { return acquireLED; }
                set
                {
                    acquireLED = value;
                    ChangeLED(acquireLED, LED_ACQUIRE);
                }
            }

            public bool SettingsLED
            {
                get { return settingsLED; }
                set
                {
                    settingsLED = value;
                    ChangeLED(settingsLED, LED_SETTINGS);
                }
            }

            public bool AnalysisLED
            {
                get { return analysisLED; }
                set
                {
                    analysisLED = value;
                    ChangeLED(analysisLED, LED_ANALYSIS);
                }
            }

            public bool RedLED
            {
                get { return redLED; }
                set
                {
                    redLED = value;
                    ChangeLED(redLED, LED_RUN_RED);
                }
            }

            public bool RunLED
            {
                get { return runLED; }
                set
                {
                    runLED = value;
                    ChangeLED(runLED, LED_RUN_GREEN);
                }
            }

            public bool TouchLED
            {
                get { return touchLED; }
                set
                {
                    touchLED = value;
                    ChangeLED(touchLED, LED_TOUCH_ONOFF);
                }
            }

            public void TurnOffLEDs()
            {
                // Resetting to the all-off value drops every LED bit at once; the ChangeLED call
                // then rebuilds the frame and marks it pending.
                ledStates = LED_ALL_OFF;
                // Turn all LEDs off
                ChangeLED(true, LED_ALL_OFF);                              
            }

            /// <summary>
            /// Turning on ORs the mask in; turning off clears every bit of the mask with AND NOT.
            /// Example: from state 2, TriggerLED on gives 2 | 320 = 322, and TriggerLED off returns
            /// 322 &amp; ~320 = 2.
            /// </summary>
            private void ChangeLED(bool on, uint ledValue)
            {
                if (on)
                {
                    ledStates = ledStates | ledValue;
                }
                else
                {
                    ledStates = ledStates & ~ledValue;
                }
                
                // The frame is rewritten under the lock, so FormatDirective never copies a
                // half-built frame.
                Monitor.Enter(ledCommand);

                ledCommand[0] = (byte)'L';
                // Always 4 zero bytes following L
                for (int i = 1; i <= 4; i++)
                {
                    ledCommand[i] = 0x00;
                }

                // The shift for byte i is 8*(8-i) bits, 24 for i=5 down to 0 for i=8, giving
                // big-endian order. Example: ledStates 322 (0x142) yields bytes 0x00, 0x00, 0x01,
                // 0x42.
                for (int i = 5; i <= 8; i++)
                {
                  // Rotate and mask bits on ledStates to get individual byte
                  byte b = (byte)((ledStates >> 8 * (8 - i )) & 0xFF);
                  ledCommand[i] = b;  
                }
                Monitor.Exit(ledCommand);
                // Pending is set after the lock is released, so the next USB loop pass picks up
                // the new frame.
                SetPending();
            }
        }
        #endregion

        #region Touch screen control
        ///<summary>
        ///Encapsulates the command to control front panel behavior with respect
        ///to the touch screen.
        ///</summary>
        public class TouchScreenControl : Command
        {
            /// <summary>
            /// Single-byte directive; the panel answers with a 'Q' token, which ProcessResponse
            /// turns into an acknowledgement plus a new touch-screen query.
            /// </summary>
            byte[] toggleCommand = new byte[] { (byte)'Q' };

            protected override byte[] FormatDirective()
            {
                return toggleCommand;
            }

        }
        #endregion
        
        #region Touch screen query
        ///<summary>
        ///Encapsulates the query of the touch screen status.
        ///</summary>
        public class TouchScreenQuery : Command
        {
            /// <summary>
            /// Single-byte query; the reply is a 'q' token followed by hex digits, and a nonzero
            /// value turns the TOUCH LED on.
            /// </summary>
            byte[] query = new byte[] { (byte)'q' };

            protected override byte[] FormatDirective()
            {
                return query;
            }
        }
        #endregion

        #region Knob Sensitivity Control
        ///<summary>
        ///Encapsulates the command to set knob sensitivity.
        ///</summary>
        public class KnobSensitivityControl : Command
        {
            /// <summary>
            /// Fixed five-byte directive, acknowledged by an 'O' token; StartMonitor marks it
            /// pending, so it is sent once per start.
            /// </summary>
            byte[] command = new byte[] { (byte)'O', (byte)'0', (byte)'0', (byte)'8', (byte)'0' };

            protected override byte[] FormatDirective()
            {
                return command;
            }


        }
        #endregion
        #endregion

        #region Device discovery services

        ///<summary>
        ///Win32 factored out into a nested class.
        ///</summary>
        private class Win32API
        {
            /// <summary>
            /// These structs are passed by reference into setupapi, so their field order, sizes and
            /// packing decide where native code writes.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 4)]
            public struct SP_DEVINFO_DATA
            {
                public uint cbSize;                 // 28 = WIN32
                public Guid ClassGuid;              // Bulk Adapter Interface Guid
                public uint DevInst;                // Device instance
                public UIntPtr Reserved;
            };

            [StructLayout(LayoutKind.Sequential, Pack = 4)]
            public struct SP_DEVICE_INTERFACE_DATA
            {
                public uint cbSize;                 // 0x1C = WIN32
                public Guid InterfaceClassGuid;     // Bulk Adapter Interface Guid
                public uint Flags;
                public UIntPtr Reserved;
            };

            /// <summary>
            /// Covers only cbSize and the first character of the path; the rest of the path string
            /// follows in the buffer that GetDevicePath allocates, which is why it reads from four
            /// bytes past the start.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            public struct SP_DEVICE_INTERFACE_DETAIL_DATA
            {
                public uint cbSize;                 // 5 = WIN32
                public short DevicePath;
            };

            /// <summary>
            /// CharSet.Auto here matches Marshal.PtrToStringAuto in GetDevicePath, so the path is
            /// read with the same character width the API wrote it in.
            /// </summary>
            [DllImport("setupapi.dll", CharSet = CharSet.Auto)]
            public static extern IntPtr SetupDiGetClassDevs(
                ref Guid ClassGuid,                 // in - class GUID
                IntPtr Enumerator,                  // in - optional
                IntPtr hwndParent,                  // in - optional
                uint Flags);                        // in - flags
          
            [DllImport("setupapi.dll", CharSet = CharSet.Auto)]
            public static extern int SetupDiEnumDeviceInterfaces(
                IntPtr DeviceInfoSet,               // in
                IntPtr DeviceInfoData,              // in - optional
                ref Guid InterfaceClassGuid,        // in
                uint MemberIndex,                   // in
                out SP_DEVICE_INTERFACE_DATA DeviceInterfaceData);// out
                                                  // returns BOOL

            [DllImport("Setupapi.dll", SetLastError = true, CharSet = CharSet.Auto)]
            public static extern int SetupDiGetDeviceInterfaceDetail(
                IntPtr DeviceInfoSet,               // in
                ref SP_DEVICE_INTERFACE_DATA DeviceInterfaceData,// in
                IntPtr DeviceInterfaceDetailData,   // in - null first
                uint DeviceInterfaceDetailDataSize, // in - 0 first
                out uint RequiredSize,              // in - 0 first,out after
                IntPtr DeviceInfoData);             // in - optional
                                                  // returns BOOL

            [DllImport("setupapi.dll", CharSet = CharSet.Auto)]
            public static extern IntPtr SetupDiDestroyDeviceInfoList(
                IntPtr DeviceInfoSet);              // in

            /// <summary>
            /// UsbIODelegate opens the same device path twice, once for writing and once for
            /// reading.
            /// </summary>
            [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
            public static extern IntPtr CreateFile(
                string filename,                    // in
                uint dwDesiredAccess,               // in - GENERIC_READ | GENERIC_WRITE
                uint dwShareMode,                   // in
                IntPtr lpSecurityAttributes,        // in - null
                uint dwCreationDisposition,         // in - OPEN_EXISTING
                uint dwFlagsAndAttributes,          // in - flags and attributes
                IntPtr hTemplateFile);              // in - null

            /// <summary>
            /// Called with no overlapped structure, so each read is synchronous on the USB thread.
            /// </summary>
            [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
            public static extern int ReadFile(
                IntPtr h,                           // in
                byte[] lpBuffer,                    // in
                uint nNumberOfBytesToRead,          // in
                out uint lpNumberOfBytesRead,       // in
                IntPtr lpOverlapped);               // in - null

            [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
            public static extern int WriteFile(
                IntPtr h,                           // in
                byte[] lpBuffer,                    // in
                uint nNumberOfBytesToWrite,         // in
                out uint lpNumberOfBytesWritten,    // in/out, currently in
                IntPtr lpOverlapped);               // in - null

            [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
            public static extern int CloseHandle(
                IntPtr h);                          // in
        }
        #endregion

        #region Response
        ///<summary>
        ///Designates the type of front panel response from the device.
        ///</summary>
        private enum ResponseType
        {
            /// <summary>
            /// ParseResponse maps tokens to these types: 'A' knob movement, 'K' button action, 'Q'
            /// touch-screen control ack, 'q' query result, 'O' knob sensitivity ack, 'L' LED ack.
            /// </summary>
            KnobMovement,
            ButtonAction,
            TouchScreenControlAcknowledgement,
            TouchScreenQueryResult,
            KnobSensitivityControlAcknowledgement,
            LEDControlAcknowledgement
        }

        ///<summary>
        ///Encapsulates a response from the front panel device.
        ///</summary>
        private struct Response
        {
            public ResponseType type;
            /// <summary>
            /// Signed knob step for KnobMovement, button code for ButtonAction, touch state for
            /// TouchScreenQueryResult, and 0 for the acknowledgement types.
            /// </summary>
            public int parameter;
        }
        #endregion

        #region RepeatingButton
        ///<summary>
        ///Buttons on the front panel are categorized as either repeating or
        ///nonrepeating.  This class encapsulates the concept of a repeating button.
        ///</summary>
        private class RepeatingButton
        {
            /// <summary>
            /// The first repeat is counted one second after the press, then one more every 100 ms
            /// while the button is held.
            /// </summary>
            const long RepeatDelay = 1000L;                 // milliseconds
            const long RepeatInterval = 100L;               // milliseconds

            string key;
            bool alt;
            /// <summary>
            /// Presses and repeats not yet dispatched; incremented on the timer thread and reset by
            /// Dispatch on the app I/O thread.
            /// </summary>
            int count;
            FrontPanelDriver fp;
            Timer timer;

            public RepeatingButton(string key, bool alt, FrontPanelDriver fp)
            {
                this.key = key;
                this.alt = alt;
                this.fp = fp;
            }

            #region Polling service

            /// <summary>
            /// Sends one keystroke string carrying the repeat count and resets the count. It
            /// returns false when nothing was waiting, so AppIODelegate can try the next button or
            /// sleep. Example: LEFT with count 3 sends %{LEFT 3}, since LEFT and RIGHT are built
            /// with alt true.
            /// </summary>
            public bool Dispatch()
            {
                bool dispatched = false;
                if (count > 0)
                {
                    fp.Dispatch((alt ? "%" : "" )
                               + "{" + key + " " + count + "}");
                    dispatched = true;
                    count = 0;
                }
                return dispatched;
            }
            #endregion

            #region Button action events

            public void Press()
            {
                // The press itself counts once, so a short tap still produces one keystroke even
                // though the timer never fires.
                count = 1;          // As soon as the button is pressed
                // Example: held for 1.25 s, the callback runs at 1000, 1100 and 1200 ms, adding
                // three repeats to the first one, spread over however many Dispatch calls happen
                // meanwhile.
                timer = new Timer(Callback, null, RepeatDelay, RepeatInterval);
            }

            /// <summary>
            /// Stops further repeats; any count already accumulated is still sent by the next
            /// Dispatch.
            /// </summary>
            public void Release()
            {
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }

            ///<summary>
            ///Callback invoked by timer when repeat delay expires.
            ///</summary>
            ///<param name="state">unused</param>
            public void Callback(object state)
            {
                ++count;
            }
            #endregion
        }
        #endregion

        #region DoubleActionButton
        ///<summary>
        ///This class implements ganged behavior that allows certain buttons on the
        ///front panel to behave in a different way when held down for more than 1
        ///second.
        ///</summary>
        private class DoubleActionButton
        {
            /// <summary>
            /// Hold time after which the second key string is sent as well as the first.
            /// </summary>
            const long Delay = 1000L;                 // milliseconds

            string key1;
            string key2;
            FrontPanelDriver fp;
            Timer timer;

            public DoubleActionButton(string key1, string key2, FrontPanelDriver fp)
            {
                this.key1 = key1;
                this.key2 = key2;
                this.fp = fp;
            }

            #region Button action events

            /// <summary>
            /// key1 goes straight to the client on the USB I/O thread that processed the button
            /// reply, not through the message queue, and a one-shot timer is armed for key2.
            /// </summary>
            public void Press()
            {
                fp.Dispatch(key1);
                timer = new Timer(Callback, null, Delay, Timeout.Infinite);
            }

            /// <summary>
            /// Releasing within one second disposes the timer before it fires, so only key1 is sent
            /// for that press.
            /// </summary>
            public void Release()
            {
                Disarm();
            }

            ///<summary>
            ///Callback invoked by timer when repeat delay expires.
            ///</summary>
            ///<param name="state">Unused.</param>
            public void Callback(object state)
            {
                // Disarming first leaves timer null, so a later Release finds nothing to dispose.
                Disarm();
                fp.Dispatch(key2);
            }

            private void Disarm()
            {
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
            #endregion
        }
        #endregion
        
        #region Instance entry

        /// <summary>
        /// Created lazily by GetInstance and kept from then on; the constructor is private, so
        /// GetInstance is the way to obtain a driver.
        /// </summary>
        private static FrontPanelDriver instance = null;

        ///<summary>
        ///Returns the singleton instance of the FrontPanelDriver.
        ///</summary>
        ///<returns>A FrontPanelDriver object.</returns>
        public static FrontPanelDriver GetInstance()
        {
            if (instance == null)
            {
                instance = new FrontPanelDriver();
            }
            return instance;
        }
        #endregion

        /// <summary>
        /// Field initializers run before this body, so the four command objects already exist. The
        /// order they are added sets their priority in the USB loop: LED first, then touch-screen
        /// control, query and knob sensitivity.
        /// </summary>
        private FrontPanelDriver()
        {
            commands.Add(ledControl);
            commands.Add(tsControl);
            commands.Add(tsQuery);
            commands.Add(ksControl);
            
            // UP and DOWN send plain keys; RIGHT and LEFT pass alt true, so their strings are
            // prefixed with %, the SendKeys Alt prefix.
            buttonUp = new RepeatingButton("UP", false, this);
            buttonDown = new RepeatingButton("DOWN", false, this);
            buttonRight = new RepeatingButton("RIGHT", true, this);
            buttonLeft = new RepeatingButton("LEFT", true, this);

            // Each function button sends a Ctrl key string on press, and the Shift+Ctrl form of
            // the same letter once it has been held for a second.
            buttonFrequency = new DoubleActionButton("^q", "+^Q", this);
            buttonSpan = new DoubleActionButton("^n", "+^N", this);
            buttonAmpl = new DoubleActionButton("^l", "+^L", this);
            buttonBW = new DoubleActionButton("^w", "+^W", this);
        }

        ///<summary>
        ///State variables for device I/O.
        ///</summary>
        private string path;
        /// <summary>
        /// Set after the first lookup even when no device was found, so a null path is cached as
        /// well.
        /// </summary>
        private bool pathInitialized = false;
        /// <summary>
        /// Commands polled by the USB loop in insertion order; the list is filled once, in the
        /// constructor.
        /// </summary>
        private ArrayList commands = new ArrayList();
        /// <summary>
        /// Keystroke strings from SendButton, produced on the USB thread and consumed by
        /// AppIODelegate; both sides lock SyncRoot.
        /// </summary>
        private Queue messages = new Queue();

        private LEDControl ledControl = new LEDControl();
        private TouchScreenControl tsControl = new TouchScreenControl();
        private TouchScreenQuery tsQuery = new TouchScreenQuery();
        private KnobSensitivityControl ksControl = new KnobSensitivityControl();

        //
        // Public interface for control
        //
        
        ///<summary>
        ///Device I/O may be started and stopped at will, regardless of whether the
        ///device is physically connected.
        ///</summary>
        public void StartMonitor()
        {
            // Guarded by monitor, so a second call while running starts no extra threads.
            if (!monitor)
            {
                // The LED command is already pending from its constructor. The first three loop
                // passes therefore send the LED frame, the touch-screen query and the knob
                // sensitivity directive, in that order.
                ksControl.SetPending();
                tsQuery.SetPending();
                monitor = true;
                threadUsbIO = new Thread(UsbIODelegate);
                ManagedThreads.Threads.Add(threadUsbIO);
                threadUsbIO.Name = "FP USB I/O";
                threadUsbIO.Start();
                threadAppIO = new Thread(AppIODelegate);
                ManagedThreads.Threads.Add(threadAppIO);
                threadAppIO.Name = "FP App I/O";
                threadAppIO.Start();
            }
        }

        ///<summary>
        ///Device I/O may be started and stopped at will, regardless of whether the
        ///device is physically connected.
        ///</summary>
        public void StopMonitor()
        {
            if (monitor)
            {
                // Queues the all-off frame while the USB loop is still running.
                ledControl.TurnOffLEDs();
                // Wait for LED control states to be sent to front panel.
                Thread.Sleep(50);
                // Clearing monitor ends both thread loops; the joins then wait for each thread to
                // leave its loop before returning.
                monitor = false;
                threadAppIO.Join();
                threadUsbIO.Join();
            }
        }

        ///<summary>
        ///Get or set the DISPLAYS LED on or off.
        ///</summary>
        public bool DisplaysLED
        {
            get { return ledControl.DisplaysLED; }
            set { ledControl.DisplaysLED = value; }
        }

        ///<summary>
        ///Get or set the TRIGGER LED on or off.
        ///</summary>
        public bool TriggerLED
        {
            get { return ledControl.TriggerLED; }
            set { ledControl.TriggerLED = value; }
        }

        ///<summary>
        ///Get or set the ACQUIRE LED on or off.
        ///</summary>
        public bool AcquireLED
        {
            get { return ledControl.AcquireLED; }
            set { ledControl.AcquireLED = value; }
        }

        ///<summary>
        ///Get or set the SETTINGS LED on or off.
        ///</summary>
        public bool SettingsLED
        {
            get { return ledControl.SettingsLED; }
            set { ledControl.SettingsLED = value; }
        }

        ///<summary>
        ///Get or set the ANALYSIS LED on or off.
        ///</summary>
        public bool AnalysisLED
        {
            get { return ledControl.AnalysisLED; }
            set { ledControl.AnalysisLED = value; }
        }

        ///<summary>
        ///Get or set the RUN Red LED on or off.
        ///</summary>
        public static bool RedLED
        {
            // Static, unlike the other LED properties, so it reaches the LED state through
            // GetInstance and creates the driver if it does not exist yet.
            get { return GetInstance().ledControl.RedLED; }
            set { GetInstance().ledControl.RedLED = value; }
        }

        ///<summary>
        ///Get or set the RUN Green LED on or off.
        ///</summary>
        public bool RunLED
        {
            get { return ledControl.RunLED; }
            set { ledControl.RunLED = value; }
        }

        ///<summary>
        ///Get or set the TOUCH LED on or off.
        ///</summary>
        public bool TouchLED
        {
            get { return ledControl.TouchLED; }
            set { ledControl.TouchLED = value; }
        }
        
        /// <summary>
        /// Disposal only stops monitoring; the singleton instance itself stays in place.
        /// </summary>
        public void Dispose()
        {
            StopMonitor();
        }

        //
        // Client interface for messages
        //

        private MessageDispatchDelegate dispatcher = null;

        ///<summary>
        ///Designates the function that will receive messages from the device.
        ///</summary>
        public MessageDispatchDelegate MessageDispatcher
        {
            set { dispatcher = value; }
        }

        ///<summary>
        ///Use this function to dispatch messages to client code that receives
        ///them.  If there is no receiver, the function does nothing.
        ///</summary>
        ///<param name="message"></param>
        public void Dispatch(string message)
        {
            // Copying the delegate first means a concurrent set to null between the check and the
            // call cannot cause a null invocation.
            MessageDispatchDelegate temp = dispatcher;
            if (temp != null)
            {
                temp(message);
            }
        }

        //
        // I/O
        //

        private void UsbIODelegate()
        {
            // Reading DevicePath triggers the one-time device search; with no device, this thread
            // ends at once and the app thread keeps running alone.
            if (DevicePath == null)
            {
                return;
            }

            // The write handle allows others to read and the read handle allows others to write,
            // so both opens of the same path can coexist.
            IntPtr hdev;                                    // For sending commands
            hdev = Win32API.CreateFile(
                        DevicePath,
                        GENERIC_WRITE,
                        FILE_SHARE_READ,
                        IntPtr.Zero,
                        OPEN_EXISTING,
                        FILE_ATTRIBUTE_NORMAL,
                        IntPtr.Zero);
            IntPtr hfp = Win32API.CreateFile(               // For reading responses
                            DevicePath,
                            (uint)(GENERIC_READ),
                            FILE_SHARE_WRITE,
                            IntPtr.Zero,
                            OPEN_EXISTING,
                            FILE_ATTRIBUTE_NORMAL,
                            IntPtr.Zero);

            // INVALID_HANDLE_VALUE (-1) on the read handle ends the thread before any command is
            // written.
            if (hfp.ToInt32() == HandleInvalidValue)
              return;

            uint n;
            byte[] buffer = new byte[ReadBufferSize];
            Response response;;
            response = new Response();

            // Each pass writes exactly one directive, then reads until every command is
            // acknowledged.
            while (monitor)
            {
                bool requestSent = false;
                // The first pending command in list order wins; the rest wait for later passes.
                foreach (Command cmd in commands)
                {
                    byte[] directive = cmd.GetPendingDirective();
                    if (directive != null)
                    {
                        Win32API.WriteFile(hdev,
                                           directive,
                                           (uint)directive.Length,
                                           out n, 
                                           IntPtr.Zero);
                        requestSent = true;
                        break;
                    }
                }
                // With nothing pending, the LED frame is sent again, so every pass has a reply to
                // wait for and keeps reading button and knob input.
                if (!requestSent)
                {
                    // No commands directed from app's main I/O service, so it
                    // probably doesn't have the pending task responsibility.
                    ledControl.SetPending();
                    byte[] bArray = ledControl.GetPendingDirective();
                    Win32API.WriteFile(hdev,
                                        bArray,
                                        (uint)bArray.Length,
                                        out n, 
                                        IntPtr.Zero);                    
                }

                // Button and knob replies are handled here, inside the wait, mixed with
                // acknowledgements; a pass ends when no command is unacknowledged or monitoring
                // stops.
                while (monitor && WaitingForAcknowledgement())
                {
                    Thread.Sleep(10);                // Avoid hard polling
                    uint totalRead;

                    Win32API.ReadFile(hfp, buffer, (uint)buffer.Length, out totalRead,
                                      IntPtr.Zero);

                    // offset carries over between ParseResponse calls, so several responses in one
                    // read are processed in order.
                    uint offset = 0;
                    while (ParseResponse(buffer, totalRead, ref offset, ref response))
                    {
                        ProcessResponse(response);
                    }

                } // while (waiting for acknowledgement)

            } // while (monitor)

            Win32API.CloseHandle(hfp);
            Win32API.CloseHandle(hdev);
        }

        /// <summary>
        /// True while any command is still waiting for its acknowledgement token.
        /// </summary>
        private bool WaitingForAcknowledgement()
        {
            bool waiting = false;
            foreach (Command cmd in commands)
            {
                if (!cmd.Acknowledged)
                {
                    waiting = true;
                    break;
                }
            }
            return waiting;
        }

        /// <summary>
        /// Skips bytes that are not tokens and returns at the first recognized token, with offset
        /// just past that response; returns false when the data runs out first.
        /// </summary>
        private bool ParseResponse(byte[] rspBytes, uint length, ref uint offset,
                ref Response response)
        {
            bool gotResponse = false;
            while (!gotResponse && offset < length)
            {
                // The token byte is consumed before the switch, so ParseHex for 'K' and 'q' starts
                // on the first digit.
                byte b = rspBytes[offset++];
                if (IsToken(b))
                {
                    #region Switch
                    switch ((char)b)
                    {
                        case 'L':                           // 1 byte total
                            gotResponse = true;
                            response.type = ResponseType.LEDControlAcknowledgement;
                            response.parameter = 0;
                            break;
                        
                        case 'A':                           // 4 bytes total
                            gotResponse = true;
                            response.type = ResponseType.KnobMovement;
                            // The two bytes after 'A' are skipped before the hex value is read.
                            offset += 2;
                            response.parameter = ParseHex(rspBytes, length, ref offset);
                            // Converts the unsigned byte value to a signed step: 0x03 stays 3,
                            // while 0xFE (254) becomes -2.
                            if (response.parameter >= 128)
                            {
                                response.parameter -= 256;
                            }
                            break;

                        case 'K':                           // 3 bytes total
                            gotResponse = true;
                            response.type = ResponseType.ButtonAction;
                            response.parameter = ParseHex(rspBytes, length, ref offset);
                            break;
                        
                        case 'Q':
                            gotResponse = true;
                            response.type = ResponseType.TouchScreenControlAcknowledgement;
                            response.parameter = 0;
                            break;

                        case 'q':
                            gotResponse = true;
                            response.type = ResponseType.TouchScreenQueryResult;
                            response.parameter = ParseHex(rspBytes, length, ref offset);
                            break;

                        case 'O':
                            gotResponse = true;
                            response.type = ResponseType.KnobSensitivityControlAcknowledgement;
                            response.parameter = 0;
                            break;

                        case 'M':
                        case 'N':
                        case 'P':
                            // Fall through
                        default:
                            // Unrecognized byte; skip it
                            break;
                    }
                    #endregion
                }
                else
                {
                    // Skip non-printable, unrecognized bytes.
                }
            }
            return gotResponse;
        }

        /// <summary>
        /// Reads hex digits from offset until a token byte or the end of the data (an 'A' among
        /// the first two digits is read as a digit, not a token), and leaves
        /// offset on the stopping byte. Example: "K3D" yields 0x3D = 61, the UP press code. If
        /// offset is already at length, the result is 0.
        /// </summary>
        private int ParseHex(byte[] rspBytes, uint length, ref uint offset)
        {
            int result = 0;
            int digits = 0;
            while (offset < length)
            {
                byte c = rspBytes[offset];
                if (IsToken(c) && !(c == (byte)'A' && digits < 2))
                {
                    break;
                }
                char cc = (char)c;
                // Letters are mapped through ToUpper relative to 'A', so 'e' and 'E' both give 14.
                int digit = Char.IsDigit(cc)
                        ? (cc - '0')
                        : (Char.ToUpper(cc) - 'A' + 10);
                // Each digit shifts the total left four bits. Example: digits F then E give 15,
                // then 15*16 + 14 = 254.
                result = (result << 4) + digit;
                ++digits;
                ++offset;
            }
            return result;
        }

        ///<summary>
        ///Returns true if the byte identifies the start of a response from the
        ///hardware.
        ///</summary>
        ///<param name="b">The byte of interest.</param>
        ///<returns>True if the byte is a response token.</returns>
        private bool IsToken(byte b)
        {
            // Must list every letter that ParseResponse handles; a letter missing here is skipped
            // before the switch sees it.
            bool result = false;
            switch ((char)b)
            {
                case 'L':
                case 'A':
                case 'K':
                case 'O':
                case 'Q':
                case 'q':
                    result = true;
                    break;
            }
            return result;
        }

        private void ProcessResponse(Response response)
        {
            switch (response.type)
            {
                // Runs on the USB thread while it waits for acknowledgements.
                case ResponseType.ButtonAction:
                    SendButton(response.parameter);
                    break;
                    
                case ResponseType.KnobMovement:
                    SendKnobKeys(response.parameter);
                    break;

                case ResponseType.TouchScreenControlAcknowledgement:
                    tsControl.Acknowledge();
                    // Once a toggle is acknowledged, a fresh query is queued so the TOUCH LED
                    // follows the new touch-screen state.
                    tsQuery.SetPending();
                    break;

                case ResponseType.TouchScreenQueryResult:
                    // Setting TouchLED marks the LED command pending, so the next pass sends the
                    // updated frame.
                    TouchLED = (response.parameter != 0) ? true : false;
                    tsQuery.Acknowledge();
                    break;

                case ResponseType.KnobSensitivityControlAcknowledgement:
                    ksControl.Acknowledge();
                    break;

                case ResponseType.LEDControlAcknowledgement:
                    ledControl.Acknowledge();
                    break;
            }
        }

        private string DevicePath
        {
            get
            {
            // Computed once per instance; later reads return the cached value, including null.
            if (!pathInitialized)
            {
                path = GetDevicePath();
                pathInitialized = true;
            }
            return path;
            }
        }

        ///<summary>
        ///Returns the device path for the front panel.
        ///</summary>
        private string GetDevicePath()
        {
            string result = null;

            Guid guid = new Guid(ID2919CommunicationServiceGuid);
            // Get info set for the device interface guid
            IntPtr hdi = Win32API.SetupDiGetClassDevs(
                ref guid,
                IntPtr.Zero,
                IntPtr.Zero,
                DIGCF_PRESENT | DIGCF_INTERFACEDEVICE);

            // Enumerate device interfaces
            Win32API.SP_DEVICE_INTERFACE_DATA did;
            did = new Win32API.SP_DEVICE_INTERFACE_DATA();
            did.cbSize = (uint)Marshal.SizeOf(typeof(Win32API.SP_DEVICE_INTERFACE_DATA));
            // Only member index 0 is requested, so the first matching interface is the one used.
            int result32 = Win32API.SetupDiEnumDeviceInterfaces(
                hdi, IntPtr.Zero, ref guid, 0, out did);
            if (result32 != 0)
            {
                // Get size of detail data buffer
                uint bufferSize;
                // Called with no buffer to learn the required size in bufferSize; its return value
                // is overwritten by the next call.
                result32 = Win32API.SetupDiGetDeviceInterfaceDetail(
                    hdi, ref did, IntPtr.Zero,
                    0, out bufferSize, IntPtr.Zero);

                // Allocate buffer to hold detail data
                IntPtr pdidd = Marshal.AllocHGlobal((int)bufferSize);
                Win32API.SP_DEVICE_INTERFACE_DETAIL_DATA didd;
                didd = new Win32API.SP_DEVICE_INTERFACE_DETAIL_DATA();
                // cbSize gives the size of the fixed struct, not of the whole buffer; it is
                // written into the buffer before the second call reads it.
                didd.cbSize = (uint)(Marshal.SizeOf(typeof(Win32API.SP_DEVICE_INTERFACE_DETAIL_DATA)));
                Marshal.StructureToPtr(didd, pdidd, false);

                result32 = Win32API.SetupDiGetDeviceInterfaceDetail(
                    hdi, ref did, pdidd,
                    bufferSize, out bufferSize, IntPtr.Zero);

                if (result32 != 0)
                {
                    // Point to path string member
                    IntPtr pd = (IntPtr)((long)pdidd + 4);
                    result = Marshal.PtrToStringAuto(pd);
                }
                // Freed whether or not the second detail call succeeded; by then the path string
                // has already been copied into a managed string.
                Marshal.FreeHGlobal(pdidd);
            }

            // Runs whether or not an interface was found.
            Win32API.SetupDiDestroyDeviceInfoList(hdi);

            return result;
        }

        //
        // Application I/O
        //

        private void AppIODelegate()
        {
            // Serves one item per pass, by priority: a queued keystroke message, then accumulated
            // knob movement, then repeating buttons in UP, DOWN, RIGHT, LEFT order. It sleeps 50
            // ms only when there was nothing to send.
            string message = null;
            while (monitor)
            {
                lock (messages.SyncRoot)
                {
                    if (messages.Count > 0)
                    {
                        message = messages.Dequeue() as string;
                    }
                }

                // Dispatch happens outside the lock, so a slow receiver does not block
                // QueueMessage on the USB thread.
                if (message != null)
                {
                    Dispatch(message);
                    message = null;
                }
                else if (nKnob < 0)
                {
                    // Example: knob steps of -2 and -3 since the last pass add up to -5 and send
                    // ^{UP 5}; positive totals send ^{DOWN n} instead.
                    Dispatch("^{UP " + (-nKnob) + "}");
                    nKnob = 0;
                }
                else if (nKnob > 0)
                {
                    Dispatch("^{DOWN " + nKnob + "}");
                    nKnob = 0;
                }
                else if (!buttonUp.Dispatch()
                        && !buttonDown.Dispatch()
                        && !buttonRight.Dispatch()
                        && !buttonLeft.Dispatch())
                {
                    // Idle
                    Thread.Sleep(50);
                }
            }
        }

        ///<summary>
        ///Converts keyboard buttons into SendKeys strings.  Also invokes
        ///complex functions.
        ///</summary>
        ///<param name="val">Button action as returned from the machine.</param>
        private void SendButton(int val)
        {

            // With a diagnostics hook set, the raw code goes only to the hook, and no keystroke,
            // press or release is handled.
            if (diagnosticsHook != null)
            {
                diagnosticsHook(val, false);
            }
            else
            {
                #region Switch
                // Codes for held buttons come in pairs where the release is the press plus 8
                // (57/65 FREQUENCY, 61/69 UP, 64/72 RIGHT), so each Press here has a matching
                // Release eight codes higher.
                switch (val)
                {
                    #region Top buttons
                    case 8:                 // 0
                        QueueMessage("0");
                        break;
                    case 7:                 // 1
                        QueueMessage("1");
                        break;
                    case 15:                // 2
                        QueueMessage("2");
                        break;
                    case 23:                // 3
                        QueueMessage("3");
                        break;
                    case 6:                 // 4
                        QueueMessage("4");
                        break;
                    case 14:                // 5
                        QueueMessage("5");
                        break;
                    case 22:                // 6
                        QueueMessage("6");
                        break;
                    case 5:                 // 7
                        QueueMessage("7");
                        break;
                    case 13:                // 8
                        QueueMessage("8");
                        break;
                    case 21:                // 9
                        QueueMessage("9");
                        break;
                    case 16:                // .
                        QueueMessage(".");
                        break;
                    case 24:                // -
                        QueueMessage("-");
                        break;
                    //
                    case 29:                //G/n
                        // Each unit key sends Ctrl plus a digit, followed by ENTER.
                        QueueMessage("^9{ENTER}");
                        break;
                    case 30:                //M/\u00b5
                        QueueMessage("^6{ENTER}");
                        break;
                    case 31:                //k/m
                        QueueMessage("^3{ENTER}");
                        break;
                    case 32:                //Enter/Hz
                        QueueMessage("^0{ENTER}");
                        break;
                    
                    case 40:                // ENTER
                        QueueMessage("{ENTER}");
                        break;
                    
                    case 37:                // BACKSPACE
                        QueueMessage("{BACKSPACE}");
                        break;
                    
                    case 34:                // FIRST SOFTKEY
                        QueueMessage("{ENTER}");
                        break;

                    case 4:
                        QueueMessage("{F5}");
                        break;

                    case 1:
                        QueueMessage("{F4}");
                        break;

                    case 3:
                        QueueMessage("{F3}");
                        break;

                    case 2:
                        QueueMessage("{F2}");
                        break;
                    #endregion
                    
                    #region Function buttons
                    case 9:                                 // MEASURE
                        QueueMessage("^m");
                        break;

                    case 57:                                // FREQUENCY
                        // FREQUENCY, SPAN, AMPLITUDE and BW go to DoubleActionButton, which
                        // dispatches directly instead of queueing.
                        buttonFrequency.Press();
                        break;
                    case 65:
                        buttonFrequency.Release();
                        break;
                        
                    case 58:                                // SPAN
                        buttonSpan.Press();
                        break;
                    case 66:
                        buttonSpan.Release();
		      			break;
                      
                    case 59:                                // AMPLITUDE
                        buttonAmpl.Press();
                        break;
                    case 67:
                        buttonAmpl.Release();
                        break;
                        
                    case 60:                                // BW
                        buttonBW.Press();
                        break;
                    case 68:
                        buttonBW.Release();
                        break;
                        
                    case 25:                                // TRACE
                        QueueMessage("^r");
                        break;

                    case 26:                                // MARKER
                        QueueMessage("^.");                        
                        break;

                    case 27:                                // DISPLAY
                        QueueMessage("^,");
                        break;

                    case 28:                                // SPECTRUM OPTIONS
                        QueueMessage("^/");
                        break;
                    #endregion
                        
                    #region Nonrepeating buttons
                    #region Direction buttons
                    case 62:                                // LEFT
                        buttonLeft.Press();
                        break;
                    case 70:
                        buttonLeft.Release();
                        break;
                        
                    case 64:                                // RIGHT
                        buttonRight.Press();                        
                        break;
                    case 72:
                        buttonRight.Release();
                        break;
                        
                    case 61:                                // UP
                        buttonUp.Press();
                        break;
                    case 69:
                        buttonUp.Release();
                        break;
                        
                    case 63:                                // DOWN
                        buttonDown.Press();
                        break;
                    case 71:
                        buttonDown.Release();
                        break;
                    #endregion

                    case 33:                                // PRESET
                        QueueMessage("{TAB}");
                        break;

                    case 49:                                // CONTRAST
                        QueueMessage("{ESC}");
                        break;

                    case 46:
                        QueueMessage("^o");                 // File/open
                        break;

                    case 47:
                        QueueMessage("^s");                 // File/save
                        break;

                    case 48:                                // TOUCH SCREEN
                        // Not a keystroke: it marks the touch-screen toggle for the USB loop,
                        // whose acknowledgement then triggers a touch-screen query.
                        tsControl.SetPending();
                        break;

                    case 54:                                // HELP
                        QueueMessage("{F1}");
                        break;

                    case 55:                                // POWER
                        QueueMessage("^%p");
                        break;

                    case 56:                                // RF ON
                        QueueMessage("^E");
                        break;

                    // Codes not listed above are ignored.
                    default:
                        break;
                    #endregion
                }
                #endregion
            }
        }

        /// <summary>
        /// Called on the USB thread; AppIODelegate dequeues under the same SyncRoot lock.
        /// </summary>
        private void QueueMessage(string message)
        {
            lock (messages.SyncRoot)
            {
                messages.Enqueue(message);
            }
        }

        ///<summary>
        ///Converts movement of the knob into SendKeys strings.
        ///</summary>
        ///<param name="val">Direction and speed of movement as returned from the
        ///machine.</param>
        private void SendKnobKeys(int val)
        {
            if (diagnosticsHook != null)
            {
                diagnosticsHook(val, true);
            }
            else
            {
                // Accumulates signed steps until AppIODelegate turns the total into one keystroke
                // string and zeroes it.
                nKnob += val;
            }
        }
        #region Diagnostics access

        /// <summary>
        /// knob is true for signed knob steps and false for button codes, matching the two callers.
        /// </summary>
        public delegate void DiagnosticsDelegate(int val, bool knob);

        DiagnosticsDelegate diagnosticsHook = null;

        ///<summary>
        ///Designates the function that will receive notification when a button
        ///is pressed or the knob is turned.
        ///</summary>
        public DiagnosticsDelegate DiagnositcsHook
        {
            // A non-null hook diverts all button and knob input away from keystroke generation
            // until the hook is set back to null.
            set { diagnosticsHook = value; }
        }
        #endregion

        #region Private data

        #region Device constants
        private const uint GENERIC_READ = 0x80000000;
        private const uint GENERIC_WRITE = 0x40000000;
        private const uint FILE_SHARE_READ = 0x00000001;
        private const uint FILE_SHARE_WRITE = 0x00000002;
        private const uint OPEN_EXISTING = 3;
        private const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;
        private const uint DIGCF_PRESENT = 0x00000002;
        private const uint DIGCF_INTERFACEDEVICE = 0x00000010;
        /// <summary>
        /// Win32 INVALID_HANDLE_VALUE, compared against the read handle.
        /// </summary>
        private const int HandleInvalidValue = -1;
        /// <summary>
        /// Bytes requested per ReadFile; one read can hold several responses.
        /// </summary>
        private const int ReadBufferSize = 64;
        private const string ID2919CommunicationServiceGuid =
            "{0xa1afad26, 0x62a0, 0x11d2, {0x95, 0xfe, 0x0, 0x60, 0x8, 0xb0, 0xe3, 0xa}}";
        #endregion

        #region Threads
        /// <summary>
        /// Controls both thread loops; set true in StartMonitor and false in StopMonitor.
        /// </summary>
        private bool monitor = false;
        private Thread threadUsbIO;
        private Thread threadAppIO;
        #endregion

        #region Repeating and double-action buttons
        private RepeatingButton buttonUp;
        private RepeatingButton buttonDown;
        private RepeatingButton buttonRight;
        private RepeatingButton buttonLeft;

        /// <summary>
        /// Signed knob total, written on the USB thread and read and reset on the app thread.
        /// </summary>
        int nKnob = 0;

        private DoubleActionButton buttonFrequency;
        private DoubleActionButton buttonSpan;
        private DoubleActionButton buttonAmpl;
        private DoubleActionButton buttonBW;
        #endregion
        #endregion
    }
}
