using System.Windows.Forms;

namespace xNetBuilder
{
	/// <summary>
	/// Shows a message box over its owner. The owner may be null, as for an AssemblyItem made from
	/// a file name.
	/// </summary>
	public static class MessageBoxCentered
	{
		public static DialogResult Show(IWin32Window owner, string text, string caption,
										MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return MessageBox.Show(owner, text, caption, buttons, icon);
		}
	}
}
