using System;
using System.Diagnostics;
using Zalrotor.RF.RSA.Options;
using Zalrotor.RF.RSA.Shared;


#region Warning Suppression Pragmas

// When working on a task, it can sometimes be helpful to suppress the warnings
// that appear when creating a new file containing code that is not yet being
// used by the product.
// We suppress these warnings at the project level, but we have included these
// new lines to ensure that, if this file is included in another project, the
// new project will still suppress these warnings.
#pragma warning disable 0169  // Ignore private member not being used.
#pragma warning disable 0067  // Ignore event declared but not used
#pragma warning disable 0168  // Ignore exception variable not used.
#pragma warning disable 0219  // Ignore variable is assigned but never used.

#endregion


namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Makes one numeric cell track something else
    /// </summary>
    public class LinkCell : Cell
    {

        #region Constructors

        /// <summary>
        /// Make one numeric cell track something else
        /// </summary>
        /// <param name="db"></param>
        /// <param name="name"></param>
        /// <param name="target">thing that will track something</param>
        /// <param name="dependee">thing to track</param>
        public LinkCell(InstrumentStateDatabase db, string name, INumericParameter target, INumericSetting dependee)
            : base(db, name)
        {
            // Defaults to range tracking only. The target must really be a NumericCell; any other
            // INumericParameter becomes null here and the link is left inert.
            Initialize(target as NumericCell, dependee, TrackWhat.Range);
        }

        /// <summary>
        /// Make one numeric cell track something else
        /// </summary>
        /// <param name="db"></param>
        /// <param name="name"></param>
        /// <param name="target">thing that will track something</param>
        /// <param name="dependee">thing to track</param>
        /// <param name="track">bit mask saying thing(s) to track</param>
        public LinkCell(InstrumentStateDatabase db, string name, INumericParameter target, INumericSetting dependee, TrackWhat track)
            : base(db, name)
        {
            Initialize(target as NumericCell, dependee, track);
        }

        #endregion

        #region Commands

        /// <summary>
        /// Ask LinkCell to track more stuff
        /// </summary>
        /// <param name="add"></param>
        public void AddTracking(TrackWhat add)
        {
            // The mask change and the re-fire happen in one transaction, so Update sees both
            // together.
            using (ISDB.BeginImplicitTransaction())
            {
                m_trackWhat |= add;
                if (m_dependeeCell != null)
                {
                    // Marks the dependee changed for just the newly added kinds, so the target
                    // picks them up at once instead of waiting for the next real change. With
                    // notification links there is no dependee cell and nothing is re-fired.
                    m_dependeeCell.Changed(GetChangeReason(add));
                }
            }
        }

        /// <summary>
        /// Ask LinkCell to track less stuff
        /// </summary>
        /// <param name="remove"></param>
        public void RemoveTracking(TrackWhat remove)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // Only the mask shrinks; targets keep whatever they last copied. Notification
                // handlers that were registered stay registered, and because the handlers never
                // check the mask, value copying over notifications goes on.
                m_trackWhat &= ~remove;
            }
        }

        #endregion

        #region Queries

        /// <summary>
        /// Mask of things that are being tracked
        /// </summary>
        public TrackWhat Tracking     // read only
        {
            get
            {
                TrackWhat track;
                // Read inside a transaction so the mask is seen consistently with other cell work.
                using (ISDB.BeginImplicitTransaction())
                {
                    track = m_trackWhat;
                }
                return track;
            }
        }

        #endregion

        #region Cell Overrides

        /// <summary>
        /// (Re)update the target to match the dependee
        /// </summary>
        public override void Update()
        {
            // Range tracking
            if ((m_trackWhat & s_allRange) != 0 && ISDB.CellChangeReasonIncludes(m_dependeeCell, ChangeReason.Change4))
            {
                double min, max;
                m_dependee.GetRange(out min, out max);
                AdjustTargetRange(min, max, m_dependeeCell.BaseUnits);
            }

            // Value tracking
            if ((m_trackWhat & TrackWhat.Value) != 0 && ISDB.CellChangeReasonIncludes(m_dependeeCell, ChangeReason.ValueChanged))
            {
                // Passing the dependee's base units lets the target convert the value instead of
                // taking the raw number.
                m_target.SetValue(m_dependee.Value, m_dependeeCell.BaseUnits);
            }

            // Increment size tracking
            if ((m_trackWhat & TrackWhat.IncrementSize) != 0 && ISDB.CellChangeReasonIncludes(m_dependeeCell, ChangeReason.Change3))
            {
                // Both the standard and shifted increment sets are copied, so the two step sizes
                // stay paired.
                IncrementPolicySet policies;
                policies = IncrementPolicySet.Standard;
                m_target.SetIncrementSizeDecimal(policies, m_dependeeCell.GetIncrementSizeDecimal(policies));

                policies = IncrementPolicySet.Shifted;
                m_target.SetIncrementSizeDecimal(policies, m_dependeeCell.GetIncrementSizeDecimal(policies));
            }

            // Display Attributes tracking
            if ((m_trackWhat & TrackWhat.DisplayAttributes) != 0 && ISDB.CellChangeReasonIncludes(m_dependeeCell, ChangeReason.ValueChanged))
            {
                DisplayAttributes da = m_dependeeCell.GetDisplayAttributes();
                m_target.SetNumericDisplayAttributes(da.BaseUnits, da.UnitsPrefix, da.RoundingMode, da.NumberRoundingDigits);
            }

            // Auto value
            if ((m_trackWhat & TrackWhat.Auto) != 0 && ISDB.CellChangeReasonIncludes(m_dependeeCell, ChangeReason.Change6))
            {
                m_target.SetAuto(m_dependeeCell.Auto);
            }
        }

        /// <summary>
        /// Remove notifications
        /// </summary>
        public override void Dispose()
        {
            // The handle is null when the link is by direct dependency, or when Initialize
            // returned early.
            if (null != m_notifies)
            {
                m_notifies.Dispose();
            }
            base.Dispose();
        }

        #endregion

        #region Implementation

        // initialize the link
        void Initialize(NumericCell target, INumericSetting dependee, TrackWhat track)
        {
            // In release builds a null argument leaves an inert cell that still exists and can be
            // disposed.
            if (null == target || null == dependee)
            {
                Debug.Assert(false, "Null arg");
                return;
            }

            m_trackWhat = track;
            m_target = target;
            m_dependee = dependee;
            m_dependeeCell = dependee as NumericCell;
            // The link itself is not persisted; it is rebuilt each time it is constructed.
            Savable = false;

            // Direct dependency needs both cells in this same store. Anything else, a non-cell or
            // another store, falls back to notifications.
            if (null != m_dependeeCell && m_dependeeCell.ISDB == ISDB)
            {
                SetupDependency(target, m_dependeeCell);
            }
            else
            {
                SetupDependency(target, dependee);
            }
        }

        // most efficient
        void SetupDependency(NumericCell target, NumericCell dependee)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                MakeDependentOn(dependee);
                // Fires the dependee for every tracked kind so the target is synced right away.
                // Inside the transaction, Update runs with these reasons set.
                dependee.Changed(GetChangeReason(m_trackWhat));
            }
        }

        // interpreted
        void SetupDependency(NumericCell target, INumericSetting dependee)
        {
            m_notifies = new IsdbNotifyHelper();
            if ((m_trackWhat & s_allRange) != 0)
            {
                // Any range flag subscribes to the RangeChanged event. Which limit is applied is
                // still decided by the mask in AdjustTargetRange.
                m_notifies.Add(m_dependee, "RangeChanged", dependee_RangeChanged, true);
            }
            if ((m_trackWhat & TrackWhat.Value) != 0)
            {
                m_notifies.Add(dependee, dependee_ValueChanged, true);
            }
            if ((m_trackWhat & TrackWhat.IncrementSize) != 0)
            {
                // Increment size cannot be tracked over notifications; requesting it here has no
                // effect beyond a debug message.
                Debug.WriteLine("This feature is not implemented");
            }
            // Must follow every Add; registrations take effect here.
            m_notifies.Initialize();
        }

        void dependee_RangeChanged(Object sender, EventArgs e)
        {
            INumericSetting num = sender as INumericSetting;
            if (null != sender)
            {
                double min, max;
                num.GetRange(out min, out max);
                AdjustTargetRange(min, max, num.BaseUnits);
            }
        }

        void dependee_ValueChanged(Object sender, EventArgs e)
        {
            INumericSetting num = sender as INumericSetting;
            if (null != sender)
            {
                m_target.SetValue(num.Value, num.BaseUnits);
            }
        }

        /// <summary>
        /// Precedence is Range, then Maximum, then Minimum. If both Maximum and Minimum are set
        /// without Range, only the maximum is applied; for example, the mask 0x03 sets the maximum
        /// alone.
        /// </summary>
        void AdjustTargetRange(double min, double max, UnitsType units)
        {
            if ((m_trackWhat & TrackWhat.Range) != 0)
            {
                m_target.SetRange(min, max, units);
            }
            else if ((m_trackWhat & TrackWhat.Maximum) != 0)
            {
                m_target.SetMaximum(max, units);
            }
            else if ((m_trackWhat & TrackWhat.Minimum) != 0)
            {
                m_target.SetMinimum(min, units);
            }
        }

        ChangeReason GetChangeReason(TrackWhat track)
        {
            // Starts at zero, so a mask with only DisplayAttributes, or an empty mask, gives no
            // reason at all. Display attributes need Value as well to be fired.
            ChangeReason why = 0;
            if ((track & s_allRange) != 0)
            {
                why |= ChangeReason.Change4;
            }
            if ((track & TrackWhat.Value) != 0)
            {
                why |= ChangeReason.ValueChanged;
            }
            if ((track & TrackWhat.IncrementSize) != 0)
            {
                why |= ChangeReason.Change3;
            }
            if ((track & TrackWhat.Auto) != 0)
            {
                why |= ChangeReason.Change6;
            }
            return why;
        }

        #endregion

        #region Constants

        /// <summary>
        /// masks to identify particular things
        /// </summary>
        [Flags]
        public enum TrackWhat
        {
            /// <summary>
            /// link the maximum
            /// </summary>
            Maximum = 0x01,
            /// <summary>
            /// link the minimum
            /// </summary>
            Minimum = 0x02,
            /// <summary>
            /// link the maximum and the minimum
            /// </summary>
            Range = 0x04,
            /// <summary>
            /// link the value
            /// </summary>
            Value = 0x08,
            /// <summary>
            /// link the increment size
            /// </summary>
            IncrementSize = 0x10,
            /// <summary>
            /// link the display atttributes
            /// </summary>
            DisplayAttributes = 0x20,
            /// <summary>
            /// link the auto state
            /// </summary>
            Auto = 0x40,
            ValueAndRange = Value | Range,
            FromASetting = Value,
            Both = Range,
            Max = Maximum,
            Min = Minimum,
            LinkedCell = Range,
            LinkedParameter = DisplayAttributes,
            IncrementalInfo = IncrementSize,
            UnitsInfo = DisplayAttributes,
            Units = DisplayAttributes,
            LimitsInfo = Range,
            ValueAndIsLocked = Value | Auto,
            Link = 0,
            ValueSet = Value,
            RangeSet = Range,
            StateGettable = Auto,
            // The default value; no link follows it.
            DefaultValue = 0x80,
        };

        /// <summary>
        /// The three range-related flags together; it is tested as one group wherever range
        /// handling is chosen.
        /// </summary>
        static TrackWhat s_allRange = TrackWhat.Maximum | TrackWhat.Minimum | TrackWhat.Range;

        #endregion

        #region Data

        NumericCell m_target;
        NumericCell m_dependeeCell;
        INumericSetting m_dependee;
        IsdbNotifyHelper m_notifies;
        TrackWhat m_trackWhat;

        #endregion

    }
}
