using System;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.HI
{
	#region Documentation Tags
	//----------------------------------------------------------------------
	/// <summary>
	/// SubItemEvent class.  Used to pass ListView subitem information to 
	/// event handler methods.
	/// </summary>
	/// 
	/// <example helpkeyword="HI">
	/// <code lang="CS">
	/// internal void EventHandler(object sender, SubItemEventArgs e)
	/// {
	///		string sTemp = e.Item.SubItems[e.SubItem].Text;
	///		DoSomething(e.SubItem, sTemp);
	/// }
	/// </code>
	/// </example>
	//----------------------------------------------------------------------
	#endregion
	public class SubItemEventArgs : EventArgs
	{
		/// <summary>
		/// Both fields are overwritten by the constructor, so these initial values are never
		/// observed.
		/// </summary>
		private ListViewItem _item = null;
		private int _subItemIndex = -1;

		/// <summary>
		/// Stored as given with no checks: item may be null, and subItem may fall outside
		/// item.SubItems. Index 0 is the item's own text.
		/// </summary>
		public SubItemEventArgs(ListViewItem item, int subItem)
		{
			_subItemIndex = subItem;
			_item = item;
		}
		/// <summary>
		/// SubItem Index
		/// </summary>
		public int SubItem
		{
			get { return _subItemIndex; } 
		}

		/// <summary>
		/// Select ListViewItem
		/// </summary>
		public ListViewItem Item
		{
			get { return _item; }
		}
	}
}
