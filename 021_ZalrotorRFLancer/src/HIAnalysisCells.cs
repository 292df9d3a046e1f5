using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// User interface settings kept per analysis: the mask editor's horizontal and vertical
    /// margins used when a mask is drawn automatically around a reference trace. The units and
    /// ranges of the margins follow the reference trace that the mask editor picks.
    /// </summary>
    public class HIAnalysisCells : CompositeCell, IAnalysisHIParameters
    {
        #region Private fields
        private NumericCell m_maskEditorXMargin;
        private NumericCell m_maskEditorYMargin;
        #endregion

        #region Constructors
        public HIAnalysisCells(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
            ChildrenInheritSaveSubsetMembership = true;
            CreateChildren();
        }
        #endregion

        #region CompositeCell
        public override void CreateChildren()
        {
            base.CreateChildren();

            m_maskEditorXMargin = new NumericCell(ISDB, "maskEditorXMargin", 0, 0);
            m_maskEditorXMargin.SetDisplayAttributes(new DisplayAttributes("X Margin", UnitsType.Hz, MetricPrefix.Auto, RoundMode.Decimal, 4));
            AddChild(m_maskEditorXMargin);

            m_maskEditorYMargin = new NumericCell(ISDB, "maskEditorYMargin", 0, 0);
            m_maskEditorYMargin.SetDisplayAttributes(new DisplayAttributes("Y Margin", UnitsType.dB, MetricPrefix.None, RoundMode.Decimal, 2));
            AddChild(m_maskEditorYMargin);
        }
        #endregion

        #region IAnalysisHIParameters Members
        /// <summary>
        /// Each margin takes the units of its axis and may be at most the axis range; a margin
        /// larger than the new range is clipped to it.
        /// </summary>
        public void SetMaskEditorMarginUnits(UnitsType xUnits, double xRange, UnitsType yUnits, double yRange)
        {
            using (ISDB.BeginTransaction())
            {
                m_maskEditorXMargin.SetUnits(xUnits);
                m_maskEditorXMargin.SetRange(0, xRange);
                m_maskEditorYMargin.SetUnits(yUnits);
                m_maskEditorYMargin.SetRange(0, yRange);
            }
        }

        public INumericParameter MaskEditorXMargin
        {
            get { return m_maskEditorXMargin; }
        }

        public INumericParameter MaskEditorYMargin
        {
            get { return m_maskEditorYMargin; }
        }
        #endregion
    }
}
