// Stand-in for the maker's Toolbox library, which is not to be had: only the members that the form calls.
using System.Windows.Forms;

namespace Toolbox
{
	public enum DropType
	{
		None,
		File
	}

	public class BTextBox : TextBox
	{
		public DropType DropType { get; set; }

		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			base.OnDragEnter(drgevent);
			if (DropType == DropType.File && drgevent.Data.GetDataPresent(DataFormats.FileDrop)) {
				drgevent.Effect = DragDropEffects.Copy;
			}
		}

		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			base.OnDragDrop(drgevent);
			if (DropType == DropType.File && drgevent.Data.GetDataPresent(DataFormats.FileDrop)) {
				Text = ((string[])drgevent.Data.GetData(DataFormats.FileDrop))[0];
			}
		}
	}

	public class BButton : Button
	{
	}
}
