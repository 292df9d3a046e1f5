using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Plot that also draws a reference level line, through a renderer added once at construction.
    /// </summary>
    public class PowerPlot : Plot
    {
        private Container components = null;
        private ReferenceLevelRenderer refLevelRenderer = new ReferenceLevelRenderer();

        public PowerPlot()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // The renderer is added once here, so later reference level changes only swap its
            // value.
            this.AddRenderer(refLevelRenderer);
        }

        /// <summary>
        /// Write-only; the value is passed straight to the renderer and the plot keeps no copy of
        /// its own.
        /// </summary>
        public INumericParameter ReferenceLevel
        {
            set
            {
                this.refLevelRenderer.ReferenceLevel = value;
            }
        }

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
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
