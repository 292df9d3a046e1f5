/*
 * Base for a labelled numeric entry field: an optional knob icon and a text label sit before a
 * NumericEntryControl, and clicking either of them focuses the entry box and selects its text.
 * Height and layout are left to subclasses through four abstract methods. The property setters
 * here call those methods after changing the label text, the icon or the edit mode. TextBoxVisible
 * switches between a flat read-out look and a bordered, editable look.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	public abstract class TouchEntryUserControl : System.Windows.Forms.UserControl
	{
		#region Fields

		protected System.Windows.Forms.Label label;
		protected System.Windows.Forms.Label labelKnobIcon;
		protected NumericEntryControl nec;
		private System.ComponentModel.Container components = null;
		private bool textBoxVisible = false;
		/// <summary>
		/// Where the subclass last placed the entry box; it is put back there when the border is
		/// removed.
		/// </summary>
		private System.Drawing.Point originalLocation;
		private bool knobIcon = true;

		private delegate void RemoveBorderDelegate();

		#endregion

		#region Constructor

		/// <summary>
		/// UpdateHeight is abstract, so the subclass override runs here, before the subclass
		/// constructor body has run.
		/// </summary>
		public TouchEntryUserControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			UpdateHeight();
		}

		#endregion

		#region Dispose

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Windows.Forms generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TouchEntryUserControl));
			this.label = new System.Windows.Forms.Label();
			this.nec = new Zalrotor.RF.RSA.HI.NumericEntryControl();
			this.labelKnobIcon = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label
			// 
			this.label.Location = new System.Drawing.Point(24, 0);
			this.label.Name = "label";
			this.label.Size = new System.Drawing.Size(48, 15);
			this.label.TabIndex = 1;
			this.label.Text = "Center";
			this.label.DoubleClick += new System.EventHandler(this.label_DoubleClick);
			this.label.Click += new System.EventHandler(this.label_Click);
			// 
			// nec
			// 
			this.nec.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.nec.BackColor = System.Drawing.SystemColors.Control;
			this.nec.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.nec.Location = new System.Drawing.Point(72, 0);
			this.nec.Name = "numericEntryControl1";
			this.nec.Size = new System.Drawing.Size(72, 15);
			this.nec.TabIndex = 0;
			// 
			// labelKnobIcon
			// 
			this.labelKnobIcon.Image = ((System.Drawing.Image)(resources.GetObject("labelKnobIcon.Image")));
			this.labelKnobIcon.Location = new System.Drawing.Point(8, 0);
			this.labelKnobIcon.Name = "labelKnobIcon";
			this.labelKnobIcon.Size = new System.Drawing.Size(15, 15);
			this.labelKnobIcon.TabIndex = 2;
			this.labelKnobIcon.DoubleClick += new System.EventHandler(this.knobControl_DoubleClick);
			this.labelKnobIcon.Click += new System.EventHandler(this.knobControl_Click);
			// 
			// TouchEntryUserControl
			// 
			this.Controls.Add(this.labelKnobIcon);
			this.Controls.Add(this.nec);
			this.Controls.Add(this.label);
			this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "TouchEntryUserControl";
			this.Size = new System.Drawing.Size(152, 24);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		#region Properties

		[
		Category("Appearance"),
		Description("The text on the label portion of the control")
		]
		public virtual string LabelText
		{
			get
			{
				return label.Text;
			}

			set
			{
				label.Text = value;
				UpdateLabelWidth();
				PositionTextBox();
			}
		}

		[
		Category("Appearance"),
		Description("Sets whether or not the knob icon is visible")
		]
		public virtual bool KnobIcon
		{
			get
			{
				return knobIcon;
			}

			set
			{
				knobIcon = value;

				if( knobIcon )
				{
					labelKnobIcon.Visible = true;
				}
				else
				{
					labelKnobIcon.Visible = false;
				}

				PositionLabel();
				PositionTextBox();
			}
		}

		#endregion

		#region Interface

		#region Event Handlers

		private void label_Click(object sender, EventArgs e)
		{
			nec.Focus();
			nec.Select( 0, nec.Text.Length );
		}

		private void knobControl_Click(object sender, EventArgs e)
		{
			nec.Focus();
			nec.Select( 0, nec.Text.Length );
		}

		/// <summary>
		/// Focus that enters the user control is passed on to the entry box.
		/// </summary>
		protected override void OnEnter(EventArgs e)
		{
			nec.Focus();
			base.OnEnter(e);
		}

		private void RemoveBorder()
		{
			nec.BorderStyle = BorderStyle.None;
			AdjustTextBoxLocation( false );
		}

		#endregion

		#region Methods

		public int ControlHeight
		{
			get
			{
				// With a font height of 14 the result is 18, or 21 while the text box is visible.
				int height = this.Font.Height + 4; // 2 pixels on each top and bottom for non-visible border
				if( TextBoxVisible )
				{
					height += 3; // moves textbox's up 2 and down 1
				}
				return height;
			}
		}

		[Browsable(false)]
		public override string Text
		{
			get
			{
				return base.Text;
			}
		}

		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)
		]
		public INumericParameter Parameter
		{
			set
			{
				// A null parameter is ignored, so the entry control keeps the one it already has.
				if( value != null )
					nec.Parameter = value;
			}
		}

		public void PositionLabel()
		{
			// With the icon shown, the icon sits at (0,1) and the label starts just right of it,
			// at the icon's width. Without the icon, the label moves to the left edge.
			if( knobIcon )
			{
				labelKnobIcon.Location = new Point( 0, 1 );
				Point loc = new Point( 0, 0 );
				loc = labelKnobIcon.Location;
				loc.X = labelKnobIcon.Width;
				loc.Y = 1;
				label.Location = loc;
			}
			else
			{
				label.Location = new Point( 0, 1 );
			}
		}

		protected int TextVerticalOffset
		{
			get
			{
				// Without a border, the entry box is placed 3 pixels lower than with one.
				if( nec.BorderStyle != BorderStyle.None )
					return 0;
				else
					return 3;
			}
		}

		#endregion

		#region Underlying Properties

		[
		Category("Appearance"),
		Description("Sets whether or not the control is connected to a connected readout")
		]
		public bool TextBoxVisible
		{
			get
			{
				return textBoxVisible;
			}
			set
			{
				textBoxVisible = value;

				if( textBoxVisible )
				{
					AdjustTextBoxLocation( true );
					nec.BackColor = SystemColors.Window;
					nec.BorderStyle = BorderStyle.Fixed3D;
					nec.SelectAll();
				}
				else
				{
					nec.BackColor = SystemColors.Control;
					// Removing the border is posted to run later once the window handle exists;
					// BeginInvoke needs the handle, so before it is created the border is removed now.
					if( IsHandleCreated )
						BeginInvoke( new RemoveBorderDelegate( RemoveBorder ) );
					else
						RemoveBorder();
				}
				// ControlHeight reads this flag, so the height can only be recomputed after the
				// new value is stored.
				UpdateHeight();
			}
		}

		protected System.Drawing.Point OriginalLocation
		{
			get
			{
				return originalLocation;
			}
			set
			{
				originalLocation = value;
			}
		}

		#endregion

		#region Double Click

		protected override void OnDoubleClick(EventArgs e)
		{
			ShowKeypad();
			base.OnDoubleClick(e);
		}
		private void textBoxControl_DoubleClick(object sender, EventArgs e)
		{
			ShowKeypad();
		}

		private void label_DoubleClick(object sender, EventArgs e)
		{
			ShowKeypad();
		}

		private void knobControl_DoubleClick(object sender, EventArgs e)
		{
			ShowKeypad();
		}

		private void ShowKeypad()
		{

		}
		#endregion

		#endregion

		/// <summary>
		/// The entry box takes the control's font before the base handler runs, so subclass
		/// overrides that call base first already find the new font in it.
		/// </summary>
		protected override void OnFontChanged(EventArgs e)
		{
			nec.Font = this.Font;
			base.OnFontChanged (e);
		}

		#region Abstract Methods

		/// <summary>
		/// Each subclass decides how height, label width and entry box placement follow from the
		/// font, the label text and the icon. AdjustTextBoxLocation receives true when the border
		/// is shown and false when it is removed.
		/// </summary>
		public abstract void UpdateHeight();
		public abstract void UpdateLabelWidth();
		public abstract void PositionTextBox();
		public abstract void AdjustTextBoxLocation(bool visible);

		#endregion
	}

}
