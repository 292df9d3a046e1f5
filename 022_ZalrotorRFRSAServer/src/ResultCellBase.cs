/*
 * Keeps the shared state of a result cell: its acquisition time span, its status, a disabled flag
 * and a count of new values. Subclasses change that state only through the protected setters. Each
 * setter runs inside an implicit database transaction and raises a change notification only when
 * the stored value actually differs. Making a result Invalid also resets the time span and signals
 * a value change. Disabling only masks the stored status, so the earlier status comes back when
 * the cell is enabled again.
 */
using System;
using System.Xml;

namespace Zalrotor.RF.RSA.Server
{
    public class ResultCellBase : Cell, Zalrotor.RF.RSA.Shared.IResult, Zalrotor.RF.RSA.Shared.IDisposed2
    {
        private Zalrotor.RF.RSA.Shared.AcquisitionTimeSpan m_timeSpan = Zalrotor.RF.RSA.Shared.AcquisitionTimeSpan.InvalidTimeSpan;

        /// <summary>
        /// Holds the limit information passed to the constructor, which may be null;
        /// ResultInformation returns it.
        /// </summary>
        protected Zalrotor.RF.RSA.Shared.ResultLimitInformation f;
        private Zalrotor.RF.RSA.Shared.ResultStatus m_status;
        private bool m_disabled;
        private ulong m_valueCount;

        private static string s_timeSpanStartElementName = "TimeSpanStart";
        private static string s_timeSpanLengthElementName = "TimeSpanLength";

        public ResultCellBase(InstrumentStateDatabase db, string name, Zalrotor.RF.RSA.Shared.ResultLimitInformation resultInfo)
            : base(db, name)
        {
            this.Initialize(resultInfo);
        }

        public ResultCellBase(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
            this.Initialize(null);
        }

        /// <summary>
        /// The base teardown runs first, then the virtual Invalidate, so a subclass override also
        /// resets its own value.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            Invalidate();
        }

        [Flags()]
        public enum changeReason
        {
            TimeSpanChanged = 0x400000,
            StatusChanged = 0x800000
        }

        public override void Save(CellArchive archive, Zalrotor.RF.RSA.Shared.SaveSubset saveWhat)
        {
            base.Save(archive, saveWhat);

            // The start is written before the length; Restore reads the elements in this same
            // order.
            archive.Writer.WriteElementString(s_timeSpanStartElementName, XmlConvert.ToString(m_timeSpan.Start));
            archive.Writer.WriteElementString(s_timeSpanLengthElementName, XmlConvert.ToString(m_timeSpan.Length));
        }


        public override void Restore(CellArchive archive, Zalrotor.RF.RSA.Shared.SaveSubset restoreWhat)
        {
            // Reads past the two time-span elements in the order Save wrote them, keeping the
            // reader positioned on what follows.
            archive.Reader.ReadElementString(s_timeSpanStartElementName);
            archive.Reader.ReadElementString(s_timeSpanLengthElementName);
        }

        public override void MakeDefaultCurrent()
        {
            this.Invalidate();
        }

        public Zalrotor.RF.RSA.Shared.ResultLimitInformation ResultInformation
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    return this.f;
                }
            }
        }

        public Zalrotor.RF.RSA.Shared.AcquisitionTimeSpan TimeSpan
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    return m_timeSpan;
                }
            }
        }

        public event EventHandler TimeSpanChanged
        {
            add // implements IResult.TimeSpanChanged
            {
                // Subscribers share the Change18 reason that SetAcquisitionTimeSpan raises,
                // including when SetStatus makes the result Invalid.
                this.addEvent(value, ChangeReason.Change18);
            }
            remove // implements IResult.TimeSpanChanged
            {
                this.removeEvent(value, ChangeReason.Change18);
            }
        }
        public event                EventHandler StatusChanged
        {
            add // implements IResult.StatusChanged
            {
                this.addEvent( value, ChangeReason.Change19 );
            }
            remove // implements IResult.StatusChanged
            {
                this.removeEvent( value, ChangeReason.Change19 );
            }
        }


        public Zalrotor.RF.RSA.Shared.ResultStatus Status
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    // The disabled flag overrides the stored status without overwriting it, so
                    // enabling the cell again shows the earlier status.
                    if (m_disabled)
                        return Zalrotor.RF.RSA.Shared.ResultStatus.Disabled;

                    return m_status;
                }
            }
        }

        protected void SetAcquisitionTimeSpan(Zalrotor.RF.RSA.Shared.AcquisitionTimeSpan timeSpan)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // Setting the same span again raises no notification.
                if (timeSpan != m_timeSpan)
                {
                    m_timeSpan = timeSpan;
                    Changed(ChangeReason.Change18);
                }
            }
        }

        /// <summary>
        /// Does nothing when the status is unchanged. Any other status raises Change19 once;
        /// Invalid also adds ValueChanged to that same call.
        /// </summary>
        protected void SetStatus(Zalrotor.RF.RSA.Shared.ResultStatus status)
        {
            using (Zalrotor.RF.RSA.Shared.ITransaction t = ISDB.BeginImplicitTransaction())
            {
                if (m_status != status)
                {
                    m_status = status;
    				ChangeReason never = ChangeReason.Change19;
    				if (status == Zalrotor.RF.RSA.Shared.ResultStatus.Invalid)
                    {
                        // Invalid results carry no acquisition time, so the span is reset first;
                        // that call raises its own Change18 if the span was different.
                        SetAcquisitionTimeSpan(Zalrotor.RF.RSA.Shared.AcquisitionTimeSpan.InvalidTimeSpan);
    					never |= ChangeReason.ValueChanged;
    				}
    				Changed(never);
    			}
            }
        }

        protected void SetDisabled(bool disabled)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                if (m_disabled != disabled)
                {
                    m_disabled = disabled;
                    // Only the flag changes; m_status is left as it is.
                    Changed(ChangeReason.Change19);
                }
            }
        }

        /// <summary>
        /// The counter is bumped with no transaction and no notification. Callers compare
        /// NewValueCount readings to tell whether a new value arrived.
        /// </summary>
        protected void NewValue()
        {
            m_valueCount++;
        }

        public ulong NewValueCount
        {
            get
            {
                return m_valueCount;
            }
        }

        /// <summary>
        /// Stores info even when it is null. Display names are set only when both info and its
        /// attributes are present.
        /// </summary>
        private void Initialize(Zalrotor.RF.RSA.Shared.ResultLimitInformation info)
        {
            this.f = info;
            if (info != null)
            {
                if (info.ResultAttributes != null)
                {
                    SetDisplayAttributes(info.ResultAttributes.ShortName, info.ResultAttributes.LongName);
                }
            }
        }

        /// <summary>
        /// Subclasses override this to also clear their own value, for example ScalarResultCell.
        /// </summary>
        public virtual void Invalidate()
        {
            this.SetStatus(Zalrotor.RF.RSA.Shared.ResultStatus.Invalid);
        }
    }
}
