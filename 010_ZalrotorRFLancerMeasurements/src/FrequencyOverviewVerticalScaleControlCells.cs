using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Vertical scale of the frequency overview: how many spectrogram lines the plot shows (scale)
    /// and which line is at its bottom (offset), both whole numbers shown with the given number of
    /// digits.
    /// </summary>
    public class FrequencyOverviewVerticalScaleControlCells : CompositeCell
    {
        private int m_numberDigits;
        private NumericCell m_scale;
        private NumericCell m_offset;

        public FrequencyOverviewVerticalScaleControlCells(InstrumentStateDatabase db, int numberDigits, string name)
            : base(db, name)
        {
            m_numberDigits = numberDigits;
            CreateChildren();
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            m_scale = new NumericCell(ISDB, "vertScale", 100, 100, m_numberDigits);
            m_scale.IntegerMode = true;
            m_scale.SetDisplayAttributes("Vertical Scale");
            AddChild(m_scale);

            m_offset = new NumericCell(ISDB, "vertOffset", 0, 0, m_numberDigits);
            m_offset.IntegerMode = true;
            m_offset.SetDisplayAttributes("Vertical Offset");
            AddChild(m_offset);
        }

        public NumericCell ScaleCell { get { return m_scale; } }

        public NumericCell OffsetCell { get { return m_offset; } }
    }
}
