/*
 * Horizontal frequency editor that shows either center frequency and span or, when zoomed,
 * position and scale, in the same two slots. SetParameters binds the editors; if a zoomed flag is
 * given, its change notifications decide which pair is visible. Otherwise visibility is set once
 * from whether both center and span were supplied. The two-argument overload binds only center and
 * span and leaves the control unzoomed.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.RTL;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Summary description for FrequencyHorizontalControl.
    /// </summary>
    public class FrequencyHorizontalControl : UserControl
    {
        protected UnstackedTEC tecCenter;
        protected UnstackedTEC tecOffset;
        protected UnstackedTEC tecSpan;
        protected UnstackedTEC tecScale;

        private IBooleanParameter       m_zoomed;
        /// <summary>
        /// Set when center or span is missing; used as the zoomed state when no zoomed parameter is
        /// given, so only position and scale show.
        /// </summary>
        private bool                    m_scaleOnly;
        /// <summary>
        /// Holds the subscription to the zoomed parameter and is disposed with the control.
        /// </summary>
        private IsdbNotifyHelper        m_helper = new IsdbNotifyHelper();

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public FrequencyHorizontalControl()
        {
            InitializeComponent();
        }

        public void SetParameters(INumericParameter center, INumericParameter offset, INumericParameter span, 
                                  INumericParameter scale, IBooleanParameter zoomed)
        {
            InternalSetParameters(center, offset, span, scale, zoomed);
        }
        public void SetParameters(INumericParameter center, INumericParameter span)
        {
            InternalSetParameters(center, null, span, null, null);
        }

        /// <summary>
        /// Virtual so derived controls can move focus elsewhere; the span editor is hidden while
        /// zoomed.
        /// </summary>
        public virtual void SpanFocus()
        {
            tecSpan.Focus();
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                m_helper.Dispose();
                if( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void OnZoomedChanged(object sender, EventArgs e)
        {
            // A zoomed parameter, when present, overrides m_scaleOnly; a zoomed value of true
            // hides CF and Span and shows Position and Scale.
            bool zoomed = (m_zoomed != null) ? m_zoomed.Value : m_scaleOnly;

            tecCenter.Visible = !zoomed;
            tecSpan.Visible = !zoomed;
            tecOffset.Visible = zoomed;
            tecScale.Visible = zoomed;
        }

        /// <summary>
        /// Center and position share the left slot, span and scale share the right slot at the same
        /// point; OnZoomedChanged keeps one of each pair visible.
        /// </summary>
        private void InitializeComponent()
        {
            this.tecCenter = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.tecOffset = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.tecSpan = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.tecScale = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.SuspendLayout();
			// 
			// tecCenter
			// 
			this.tecCenter.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tecCenter.KnobIcon = true;
			this.tecCenter.LabelText = "CF:";
			this.tecCenter.Location = new System.Drawing.Point(0, 0);
			this.tecCenter.Name = "tecCenter";
			this.tecCenter.Size = new System.Drawing.Size(144, 19);
			this.tecCenter.TabIndex = 0;
			this.tecCenter.TextBoxVisible = false;
			// 
			// tecOffset
			// 
			this.tecOffset.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tecOffset.KnobIcon = true;
			this.tecOffset.LabelText = "Position:";
			this.tecOffset.Location = new System.Drawing.Point(0, 0);
			this.tecOffset.Name = "tecOffset";
			this.tecOffset.Size = new System.Drawing.Size(144, 19);
			this.tecOffset.TabIndex = 1;
			this.tecOffset.TextBoxVisible = false;
			// 
			// tecSpan
			// 
			this.tecSpan.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.tecSpan.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tecSpan.KnobIcon = true;
			this.tecSpan.LabelText = "Span:";
			this.tecSpan.Location = new System.Drawing.Point(144, 0);
			this.tecSpan.Name = "tecSpan";
			this.tecSpan.Size = new System.Drawing.Size(144, 19);
			this.tecSpan.TabIndex = 2;
			this.tecSpan.TextBoxVisible = false;
			// 
			// tecScale
			// 
			this.tecScale.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.tecScale.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tecScale.KnobIcon = true;
			this.tecScale.LabelText = "Scale:";
			this.tecScale.Location = new System.Drawing.Point(144, 0);
			this.tecScale.Name = "tecScale";
			this.tecScale.Size = new System.Drawing.Size(144, 19);
			this.tecScale.TabIndex = 3;
			this.tecScale.TextBoxVisible = false;
			// 
			// FrequencyHorizontalControl
			// 
			this.Controls.Add(this.tecScale);
			this.Controls.Add(this.tecSpan);
			this.Controls.Add(this.tecCenter);
			this.Controls.Add(this.tecOffset);
			this.Name = "FrequencyHorizontalControl";
			this.Size = new System.Drawing.Size(288, 24);
			this.ResumeLayout(false);
		}

        private void InternalSetParameters(INumericParameter center, INumericParameter offset, 
            INumericParameter span, INumericParameter scale, IBooleanParameter zoomed)
        {
            if (center != null)
            {
                tecCenter.Parameter = center;
            }
            else
            {
                m_scaleOnly = true;
            }

            if (offset != null)
            {
                tecOffset.Parameter = offset;
            }

            if (span != null)
            {
                tecSpan.Parameter = span;
            }
            else
            {
                m_scaleOnly = true;
            }

            if (scale != null)
            {
                tecScale.Parameter = scale;
            }
            
            if (zoomed != null)
            {
                m_zoomed = zoomed;
                // Earlier subscriptions are cleared first, so after a second call only the latest
                // zoomed parameter drives visibility.
                m_helper.RemoveAll();
                m_helper.Add(zoomed, new EventHandler(OnZoomedChanged), true);
                m_helper.Initialize();
            }
            else
            {
                // With no zoomed parameter, visibility is applied once from m_scaleOnly.
                OnZoomedChanged(null, EventArgs.Empty);
            }
        }
    }
}
