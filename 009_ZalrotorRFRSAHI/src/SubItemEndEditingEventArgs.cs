using System.Windows.Forms;

namespace Zalrotor.RF.RSA.HI
{
	#region Documentation Tags
	//----------------------------------------------------------------------
	/// <summary>
	/// SubItemEndEditingEventArgs class
	/// </summary>
	//----------------------------------------------------------------------
	#endregion
	public class SubItemEndEditingEventArgs : SubItemEventArgs
	{
		/// <summary>
		/// Editing Text
		/// </summary>
		private string _text = string.Empty;

		/// <summary>
		/// Cancel editing
		/// </summary>
		private bool _cancel = true;

		/// <summary>
		/// Both values stay writable after construction, so a handler can replace the text or
		/// change the cancel flag.
		/// </summary>
		public SubItemEndEditingEventArgs(ListViewItem item, int subItem,
										  string display, bool cancel)
			: base(item, subItem)
		{
			// The constructor always overwrites the field initializers.
			_text	= display;
			_cancel = cancel;
		}

		/// <summary>
		/// Cell Display Text
		/// </summary>
		public string DisplayText
		{
			set { _text = value; }
			get { return _text; }
		}

		/// <summary>
		/// Cancel editing
		/// </summary>
		public bool Cancel
		{
			set { _cancel = value; }
			get { return _cancel; }
		}
	}
}
