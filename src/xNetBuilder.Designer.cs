namespace xNetBuilder
{
	partial class xNetBuilder
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.listBox = new System.Windows.Forms.ListBox();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.buttonTest = new System.Windows.Forms.Button();
			this.checkExportPrivate = new System.Windows.Forms.CheckBox();
			this.labelWorkspace = new System.Windows.Forms.Label();
			this.textWorkspace = new System.Windows.Forms.TextBox();
			this.buttonBuild = new System.Windows.Forms.Button();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.SuspendLayout();
			// 
			// listBox
			// 
			this.listBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.listBox.IntegralHeight = false;
			this.listBox.Location = new System.Drawing.Point(12, 12);
			this.listBox.Name = "listBox";
			this.listBox.Size = new System.Drawing.Size(456, 264);
			this.listBox.TabIndex = 0;
			// 
			// buttonAdd
			// 
			this.buttonAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonAdd.Location = new System.Drawing.Point(12, 284);
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.Size = new System.Drawing.Size(75, 23);
			this.buttonAdd.TabIndex = 1;
			this.buttonAdd.Text = "&Add...";
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// buttonTest
			// 
			this.buttonTest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonTest.Location = new System.Drawing.Point(93, 284);
			this.buttonTest.Name = "buttonTest";
			this.buttonTest.Size = new System.Drawing.Size(75, 23);
			this.buttonTest.TabIndex = 2;
			this.buttonTest.Text = "&Test";
			this.buttonTest.Click += new System.EventHandler(this.buttonTest_Click);
			// 
			// checkExportPrivate
			// 
			this.checkExportPrivate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.checkExportPrivate.AutoSize = true;
			this.checkExportPrivate.Location = new System.Drawing.Point(180, 288);
			this.checkExportPrivate.Name = "checkExportPrivate";
			this.checkExportPrivate.TabIndex = 3;
			this.checkExportPrivate.Text = "Export &private members";
			this.checkExportPrivate.CheckedChanged += new System.EventHandler(this.checkExportPrivate_CheckedChanged);
			// 
			// labelWorkspace
			// 
			this.labelWorkspace.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.labelWorkspace.AutoSize = true;
			this.labelWorkspace.Location = new System.Drawing.Point(12, 319);
			this.labelWorkspace.Name = "labelWorkspace";
			this.labelWorkspace.TabIndex = 4;
			this.labelWorkspace.Text = "&Workspace:";
			// 
			// textWorkspace
			// 
			this.textWorkspace.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.textWorkspace.Location = new System.Drawing.Point(93, 316);
			this.textWorkspace.Name = "textWorkspace";
			this.textWorkspace.Size = new System.Drawing.Size(294, 20);
			this.textWorkspace.TabIndex = 5;
			this.textWorkspace.Text = "Assemblies";
			// 
			// buttonBuild
			// 
			this.buttonBuild.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonBuild.Location = new System.Drawing.Point(393, 314);
			this.buttonBuild.Name = "buttonBuild";
			this.buttonBuild.Size = new System.Drawing.Size(75, 23);
			this.buttonBuild.TabIndex = 6;
			this.buttonBuild.Text = "&Build";
			this.buttonBuild.Click += new System.EventHandler(this.buttonBuild_Click);
			// 
			// progressBar
			// 
			this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.progressBar.Location = new System.Drawing.Point(12, 346);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(456, 20);
			this.progressBar.Step = 1;
			this.progressBar.TabIndex = 7;
			// 
			// openFileDialog
			// 
			this.openFileDialog.Filter = "Assemblies (*.dll;*.exe)|*.dll;*.exe";
			this.openFileDialog.Multiselect = true;
			this.openFileDialog.Title = "Add Assemblies";
			// 
			// xNetBuilder
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(480, 378);
			this.Controls.Add(this.listBox);
			this.Controls.Add(this.buttonAdd);
			this.Controls.Add(this.buttonTest);
			this.Controls.Add(this.checkExportPrivate);
			this.Controls.Add(this.labelWorkspace);
			this.Controls.Add(this.textWorkspace);
			this.Controls.Add(this.buttonBuild);
			this.Controls.Add(this.progressBar);
			this.Name = "xNetBuilder";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "xNetBuilder";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.ListBox listBox;
		private System.Windows.Forms.Button buttonAdd;
		private System.Windows.Forms.Button buttonTest;
		private System.Windows.Forms.CheckBox checkExportPrivate;
		private System.Windows.Forms.Label labelWorkspace;
		private System.Windows.Forms.TextBox textWorkspace;
		private System.Windows.Forms.Button buttonBuild;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
	}
}
