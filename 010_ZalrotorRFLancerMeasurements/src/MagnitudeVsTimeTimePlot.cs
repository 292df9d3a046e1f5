using System.ComponentModel;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Time plot of amplitude versus time: the traces and the reference level line.
    /// </summary>
    public class MagnitudeVsTimeTimePlot : TimePlot
    {
        private Container components = null;
        private ReferenceLevelRenderer m_refLevelRenderer = new ReferenceLevelRenderer();

        public MagnitudeVsTimeTimePlot()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            this.AddRenderer(m_refLevelRenderer);
        }

        /// <summary>
        /// The reference level line follows the measurement's reference level.
        /// </summary>
        public IMagnitudeVsTimeParameters Parameters
        {
            set { m_refLevelRenderer.ReferenceLevel = value.ReferenceLevel; }
        }

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
        }
        #endregion
    }
}
