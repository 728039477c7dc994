/*
 * Declares the callbacks that feed items into the form's list and report build progress, together
 * with the form that drives a build. The constructor fills the list through Assemblies, which
 * calls AddItem for each valid assembly, while Add appends the chosen files and selects them.
 * Build hands the list to xNetBuilderWorkspace.Dump, which calls Progress back as it runs. The
 * form then shows either the error text or the path of the workspace.
 */
using System;
using System.Windows.Forms;

namespace xNetBuilder
{
	public delegate void AddAssemblyItem(AssemblyItem item, bool fMakeSelected);
	public delegate void ProgressIndicator(object sender, EventArgs e);

	/// <summary>
	/// The main window: lists the assemblies found and writes their outlines, workspace and tag
	/// database into the output folder given on the command line.
	/// </summary>
	public partial class xNetBuilder : Form
	{
		private string strDirectory;

		public xNetBuilder(string strDirectory)
		{
			this.strDirectory = strDirectory;

			InitializeComponent();

			checkExportPrivate.Checked = Query.ExportPrivate;

			new Assemblies(AddItem).Load();
		}

		private void AddItem(AssemblyItem item, bool fMakeSelected)
		{
			listBox.Items.Add(item);

			if (fMakeSelected)
				listBox.SelectedItem = item;
		}

		private void Progress(object sender, EventArgs e)
		{
			// The workspace raises this once per assembly; assemblies raise it per type.
			if (sender is xNetBuilderWorkspace)
				progressBar.PerformStep();

			// The build runs on the UI thread, so pumping messages here keeps the window
			// repainting while it works.
			Application.DoEvents();
		}

		private void buttonAdd_Click(object sender, EventArgs e)
		{
			if (openFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				foreach (string file in openFileDialog.FileNames)
					AddItem(new AssemblyItem(file), true);
			}
		}

		private void checkExportPrivate_CheckedChanged(object sender, EventArgs e)
		{
			Query.ExportPrivate = checkExportPrivate.Checked;
		}

		private void buttonBuild_Click(object sender, EventArgs e)
		{
			// One step per list item matches the one call per assembly made with the workspace as
			// sender.
			progressBar.Maximum = listBox.Items.Count;
			progressBar.Value = 0;

			xNetBuilderWorkspace workspace = new xNetBuilderWorkspace();
			int result = workspace.Dump(textWorkspace.Text, strDirectory, listBox.Items, Progress);

			if (result == -1)
			{
				// An empty message means that no exception was caught but no assembly produced a
				// file.
				string error = workspace.szErrorMessage.Length > 0 ?
					workspace.szErrorMessage : "No assembly produced output.";
				MessageBoxCentered.Show(this, error, Application.ProductName,
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			else
			{
				string text = string.Format("Workspace written: {0}{1}.zwi\n\nTag library result: {2}",
					strDirectory, textWorkspace.Text, result);
				MessageBoxCentered.Show(this, text, Application.ProductName,
					MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		private void buttonTest_Click(object sender, EventArgs e)
		{
			string szFileName = new AssemblyItem(this).DumpTest(strDirectory, Progress);

			if (!String.IsNullOrEmpty(szFileName))
				MessageBoxCentered.Show(this, "DumpTest.cs was written to " + szFileName,
					Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
	}
}
