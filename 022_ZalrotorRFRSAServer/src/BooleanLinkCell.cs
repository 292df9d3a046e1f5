using System;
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
    /// Makes one boolean cell track something else
    /// </summary>
    public class BooleanLinkCell : Cell
    {

        #region Constructors

        /// <summary>
        /// Make one boolean cell track something else
        /// </summary>
        /// <param name="db"></param>
        /// <param name="name"></param>
        /// <param name="target">thing that will track something</param>
        /// <param name="dependee">thing to track</param>
        public BooleanLinkCell(InstrumentStateDatabase db, string name, IBooleanParameter target, IBooleanSetting dependee)
            : base(db, name)
        {
            // The target must really be a BooleanCell; any other IBooleanParameter becomes null,
            // and the link then does nothing.
            Initialize(target as BooleanCell, dependee);
        }
        #endregion

        #region Cell Overrides

        /// <summary>
        /// (Re)update the target to match the dependee
        /// </summary>
        public override void Update()
        {

            // Value tracking
            if (ISDB.CellChangeReasonIncludes(m_dependeeCell, ChangeReason.ValueChanged))
            {
                m_target.SetValue(m_dependee.Value);
            }
        }

        /// <summary>
        /// Remove notifications
        /// </summary>
        public override void Dispose()
        {
            // Null when the link is by direct dependency or Initialize returned early.
            if (null != m_notifies)
            {
                m_notifies.Dispose();
            }
            base.Dispose();
        }

        #endregion

        #region Implementation

        // initialize the link
        void Initialize(BooleanCell target, IBooleanSetting dependee)
        {
            if (null == target || null == dependee)
            {
                // Unlike LinkCell, a null argument is ignored silently, with no assertion.
                return;
            }

            m_target = target;
            m_dependee = dependee;
            m_dependeeCell = dependee as BooleanCell;
            // The link is not persisted; it is rebuilt when it is constructed.
            Savable = false;

            // Direct dependency needs a BooleanCell in this same store; otherwise the value is
            // followed through change notifications.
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
        void SetupDependency(BooleanCell target, BooleanCell dependee)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                MakeDependentOn(dependee);
                // Fires the dependee at once so the target takes its current value.
                dependee.Changed(ChangeReason.ValueChanged);
            }
        }

        // interpreted
        void SetupDependency(BooleanCell target, IBooleanSetting dependee)
        {
            m_notifies = new IsdbNotifyHelper();
            
            m_notifies.Add(dependee, dependee_ValueChanged, true);
            // Must follow the Add; the registration takes effect here.
            m_notifies.Initialize();
        }

        void dependee_ValueChanged(Object sender, EventArgs e)
        {
            IBooleanSetting bools = sender as IBooleanSetting;
            if (null != sender)
            {
                m_target.SetValue(bools.Value);
            }
        }

        #endregion

        #region Constants

        #endregion

        #region Data

        BooleanCell m_target;
        BooleanCell m_dependeeCell;
        IBooleanSetting m_dependee;
        IsdbNotifyHelper m_notifies;

        #endregion

    }
}
