/*
 * Extends the savable trace cells with two enum cells that pick the left and right operand traces
 * of a math trace, both limited to the same range of trace selections. The constructor stores the
 * range and defaults, then builds the children itself. CreateDependencies makes the settings
 * description follow both operands. While the trace shows acquired data, the description is the
 * two operand names joined by a hyphen.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public class MathTraceCells : SavableTraceCells, IMathTraceParameters
    {
        #region Private Data

        EnumCell<TraceSelection> m_left;
        EnumCell<TraceSelection> m_right;
        TraceSelection[] m_traceSelectionRange;
        TraceSelection m_rightOperandDefault;
        TraceSelection m_leftOperandDefault;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public MathTraceCells(InstrumentStateDatabase db, 
                              string name, 
                              string description,
                              TraceSelection trace, 
                              string saveRecallFileExtension, 
                              bool defaultActive, 
                              bool defaultEnabled, 
                              TraceSelection[] range,
                              TraceSelection rightOperandDefault,
                              TraceSelection leftOperandDefault)
            : base(db, name, description, trace, saveRecallFileExtension, saveRecallFileExtension, defaultActive, defaultEnabled, false)
        {
            // These fields must be set before CreateChildren runs because it reads them. For that
            // reason the base constructor is passed false so it does not create children, and
            // CreateChildren is called only after this assignment.
            m_traceSelectionRange = range;
            m_leftOperandDefault = leftOperandDefault;
            m_rightOperandDefault = rightOperandDefault;
            
            CreateChildren();
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            // Initial and default values are both the left default, so a reset returns to the same
            // operand the cell starts with.
            m_left = new EnumCell<TraceSelection>(ISDB, "leftOp", m_leftOperandDefault, m_leftOperandDefault);
            m_left.SetDisplayAttributes("Left Operand");
            // Both operand cells share one array as their allowed range, so the left and right
            // choices always come from the same set of traces.
            m_left.Range = m_traceSelectionRange;
            this.AddChild(m_left);

            m_right = new EnumCell<TraceSelection>(ISDB, "rightOp", m_rightOperandDefault, m_rightOperandDefault);
            m_right.SetDisplayAttributes("Right Operand");
            m_right.Range = m_traceSelectionRange;
            this.AddChild(m_right);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // Adds the operands to the dependencies the base already set up, so the description is
            // recomputed when either operand changes.
            SettingsDescriptionCell.MakeDependentOn(m_left);
            SettingsDescriptionCell.MakeDependentOn(m_right);
        }

        protected override string GetDerivedSettingsDescription()
        {
            // For a file-backed trace the base text ("File:" plus the file name, or empty) is
            // used. Otherwise, with operands A and B the result is "A-B", using each value's
            // display text.
            if (TraceContent.Value == TraceDataSource.File)
            {
                return base.GetDerivedSettingsDescription();
            }
            else
            {
                return AttributedEnum.ToString(LeftOperand.Value) + "-" + AttributedEnum.ToString(RightOperand.Value);
            }
        }

        #region IMathTraceParameters Members

        /// <summary>
        /// Access to left Cell.
        /// </summary>
        public EnumCell<TraceSelection> LeftOperandCell
        {
            // The cell and LeftOperand return the same object, typed once as the concrete cell and
            // once as the parameter interface.
            get { return m_left; }
        }

        /// <summary>
        /// Access to right cell.
        /// </summary>
        public EnumCell<TraceSelection> RightOperandCell
        {
            get { return m_right; }
        }

        /// <summary>
        /// Access to left operand parameter.
        /// </summary>
        public IEnumParameter<TraceSelection> LeftOperand
        {
            get { return m_left; }
        }

        /// <summary>
        /// Access to right operand parameter.
        /// </summary>
        public IEnumParameter<TraceSelection> RightOperand
        {
            get { return m_right; }
        }

        #endregion

    }
}
