/*
 * Converts a Bible XML file into two CSV files, one line per book element and one per verse
 * element, all driven from one window. Load fills the path and separator boxes from user settings,
 * and FormClosing writes them back, so the last paths persist between runs. FillTextBoxes derives
 * default output paths from the XML path whenever those boxes are empty. btnConvert_Click parses
 * the whole document on the UI thread and collects lines in sorted lists. The files are written
 * only after parsing has finished.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;
using Toolbox;
using BInfo;

namespace Zefania_XML_to_CSV_Converter
{
	public class ZefaniaXmlToCsvConverterWindow : Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblZefaniaXml;
		private System.Windows.Forms.Button btnZefaniaXml;
		private System.Windows.Forms.Button btnCsvData;
		private System.Windows.Forms.Label lblCsvData;
		private System.Windows.Forms.Label lblSeparator;
		private System.Windows.Forms.TextBox txtSeparator;
		private BTextBox txtZefaniaXml;
		private BTextBox txtCsvData;
		private BButton btnConvert;
		private BButton btnClose;
		private System.Windows.Forms.Button btnCsvHeader;
		private BTextBox txtCsvHeader;
		private System.Windows.Forms.Label lblCsvHeader;
		private System.Windows.Forms.GroupBox grbMain;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZefaniaXmlToCsvConverterWindow));
			this.lblZefaniaXml = new System.Windows.Forms.Label();
			this.txtZefaniaXml = new BTextBox();
			this.btnZefaniaXml = new System.Windows.Forms.Button();
			this.btnCsvData = new System.Windows.Forms.Button();
			this.txtCsvData = new BTextBox();
			this.lblCsvData = new System.Windows.Forms.Label();
			this.btnConvert = new BButton();
			this.btnClose = new BButton();
			this.lblSeparator = new System.Windows.Forms.Label();
			this.txtSeparator = new System.Windows.Forms.TextBox();
			this.btnCsvHeader = new System.Windows.Forms.Button();
			this.txtCsvHeader = new BTextBox();
			this.lblCsvHeader = new System.Windows.Forms.Label();
			this.grbMain = new System.Windows.Forms.GroupBox();
			this.grbMain.SuspendLayout();
			this.SuspendLayout();
			//
			// lblZefaniaXml
			//
			this.lblZefaniaXml.AutoSize = true;
			this.lblZefaniaXml.Location = new System.Drawing.Point(6, 16);
			this.lblZefaniaXml.Name = "lblZefaniaXml";
			this.lblZefaniaXml.Size = new System.Drawing.Size(96, 13);
			this.lblZefaniaXml.TabIndex = 0;
			this.lblZefaniaXml.Text = "Zefania XML Datei";
			//
			// txtZefaniaXml
			//
			this.txtZefaniaXml.AllowDrop = true;
			this.txtZefaniaXml.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.txtZefaniaXml.DropType = DropType.File;
			this.txtZefaniaXml.Location = new System.Drawing.Point(9, 32);
			this.txtZefaniaXml.Name = "txtZefaniaXml";
			this.txtZefaniaXml.Size = new System.Drawing.Size(483, 20);
			this.txtZefaniaXml.TabIndex = 1;
			//
			// btnZefaniaXml
			//
			this.btnZefaniaXml.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btnZefaniaXml.Location = new System.Drawing.Point(498, 30);
			this.btnZefaniaXml.Name = "btnZefaniaXml";
			this.btnZefaniaXml.Size = new System.Drawing.Size(28, 23);
			this.btnZefaniaXml.TabIndex = 2;
			this.btnZefaniaXml.Text = "...";
			this.btnZefaniaXml.UseVisualStyleBackColor = true;
			this.btnZefaniaXml.Click += new System.EventHandler(this.btnZefaniaXml_Click);
			//
			// btnCsvData
			//
			this.btnCsvData.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btnCsvData.Location = new System.Drawing.Point(498, 108);
			this.btnCsvData.Name = "btnCsvData";
			this.btnCsvData.Size = new System.Drawing.Size(28, 23);
			this.btnCsvData.TabIndex = 5;
			this.btnCsvData.Text = "...";
			this.btnCsvData.UseVisualStyleBackColor = true;
			this.btnCsvData.Click += new System.EventHandler(this.btnCsvData_Click);
			//
			// txtCsvData
			//
			this.txtCsvData.AllowDrop = true;
			this.txtCsvData.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.txtCsvData.DropType = DropType.File;
			this.txtCsvData.Location = new System.Drawing.Point(9, 110);
			this.txtCsvData.Name = "txtCsvData";
			this.txtCsvData.Size = new System.Drawing.Size(483, 20);
			this.txtCsvData.TabIndex = 4;
			//
			// lblCsvData
			//
			this.lblCsvData.AutoSize = true;
			this.lblCsvData.Location = new System.Drawing.Point(6, 94);
			this.lblCsvData.Name = "lblCsvData";
			this.lblCsvData.Size = new System.Drawing.Size(88, 13);
			this.lblCsvData.TabIndex = 3;
			this.lblCsvData.Text = "CSV Daten Datei";
			//
			// btnConvert
			//
			this.btnConvert.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btnConvert.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnConvert.Image = global::Zefania_XML_to_CSV_Converter.Properties.Resources.Convert;
			this.btnConvert.Location = new System.Drawing.Point(340, 182);
			this.btnConvert.Name = "btnConvert";
			this.btnConvert.Size = new System.Drawing.Size(121, 23);
			this.btnConvert.TabIndex = 6;
			this.btnConvert.Text = "     Konvertieren     ";
			this.btnConvert.UseVisualStyleBackColor = true;
			this.btnConvert.Click += new System.EventHandler(this.btnConvert_Click);
			//
			// btnClose
			//
			this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Image = global::Zefania_XML_to_CSV_Converter.Properties.Resources.Close;
			this.btnClose.Location = new System.Drawing.Point(467, 182);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(77, 23);
			this.btnClose.TabIndex = 7;
			this.btnClose.Text = "   Close   ";
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			//
			// lblSeparator
			//
			this.lblSeparator.AutoSize = true;
			this.lblSeparator.Location = new System.Drawing.Point(6, 139);
			this.lblSeparator.Name = "lblSeparator";
			this.lblSeparator.Size = new System.Drawing.Size(53, 13);
			this.lblSeparator.TabIndex = 8;
			this.lblSeparator.Text = "Separator";
			//
			// txtSeparator
			//
			this.txtSeparator.Location = new System.Drawing.Point(69, 136);
			this.txtSeparator.MaxLength = 1;
			this.txtSeparator.Name = "txtSeparator";
			this.txtSeparator.Size = new System.Drawing.Size(25, 20);
			this.txtSeparator.TabIndex = 9;
			//
			// btnCsvHeader
			//
			this.btnCsvHeader.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btnCsvHeader.Location = new System.Drawing.Point(498, 69);
			this.btnCsvHeader.Name = "btnCsvHeader";
			this.btnCsvHeader.Size = new System.Drawing.Size(28, 23);
			this.btnCsvHeader.TabIndex = 12;
			this.btnCsvHeader.Text = "...";
			this.btnCsvHeader.UseVisualStyleBackColor = true;
			this.btnCsvHeader.Click += new System.EventHandler(this.btnCsvHeader_Click);
			//
			// txtCsvHeader
			//
			this.txtCsvHeader.AllowDrop = true;
			this.txtCsvHeader.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.txtCsvHeader.DropType = DropType.File;
			this.txtCsvHeader.Location = new System.Drawing.Point(9, 71);
			this.txtCsvHeader.Name = "txtCsvHeader";
			this.txtCsvHeader.Size = new System.Drawing.Size(483, 20);
			this.txtCsvHeader.TabIndex = 11;
			//
			// lblCsvHeader
			//
			this.lblCsvHeader.AutoSize = true;
			this.lblCsvHeader.Location = new System.Drawing.Point(6, 55);
			this.lblCsvHeader.Name = "lblCsvHeader";
			this.lblCsvHeader.Size = new System.Drawing.Size(81, 13);
			this.lblCsvHeader.TabIndex = 10;
			this.lblCsvHeader.Text = "CSV Kopf Datei";
			//
			// grbMain
			//
			this.grbMain.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.grbMain.Controls.Add(this.lblZefaniaXml);
			this.grbMain.Controls.Add(this.btnCsvHeader);
			this.grbMain.Controls.Add(this.txtZefaniaXml);
			this.grbMain.Controls.Add(this.txtCsvHeader);
			this.grbMain.Controls.Add(this.btnZefaniaXml);
			this.grbMain.Controls.Add(this.lblCsvHeader);
			this.grbMain.Controls.Add(this.lblCsvData);
			this.grbMain.Controls.Add(this.txtSeparator);
			this.grbMain.Controls.Add(this.txtCsvData);
			this.grbMain.Controls.Add(this.lblSeparator);
			this.grbMain.Controls.Add(this.btnCsvData);
			this.grbMain.Location = new System.Drawing.Point(12, 9);
			this.grbMain.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
			this.grbMain.Name = "grbMain";
			this.grbMain.Size = new System.Drawing.Size(532, 167);
			this.grbMain.TabIndex = 13;
			this.grbMain.TabStop = false;
			//
			// ZefaniaXmlToCsvConverterWindow
			//
			this.AcceptButton = this.btnConvert;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(556, 217);
			this.Controls.Add(this.grbMain);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.btnConvert);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.HelpButton = true;
			this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ZefaniaXmlToCsvConverterWindow";
			this.Text = "Zefania XML to CSV Converter";
			this.Load += new System.EventHandler(this.ZefaniaXmlToCsvConverterWindow_Load);
			this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.ZefaniaXmlToCsvConverterWindow_HelpButtonClicked);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ZefaniaXmlToCsvConverterWindow_FormClosing);
			this.grbMain.ResumeLayout(false);
			this.grbMain.PerformLayout();
			this.ResumeLayout(false);

		}

		public ZefaniaXmlToCsvConverterWindow()
		{
			InitializeComponent();
		}

		private void FillTextBoxes()
		{
			string zefaniaXmlFile = txtZefaniaXml.Text.Trim();
			if (zefaniaXmlFile == "") return;
			// Keeps the directory and drops the extension, so C:\x\gen.xml yields C:\x\gen and the
			// defaults become C:\x\gen_header.csv and C:\x\gen_data.csv; boxes that already hold
			// text are left as they are.
			zefaniaXmlFile = Path.Combine(Path.GetDirectoryName(zefaniaXmlFile), Path.GetFileNameWithoutExtension(zefaniaXmlFile));

			if (txtCsvHeader.Text.Trim() == "") txtCsvHeader.Text = zefaniaXmlFile + "_header.csv";

			if (txtCsvData.Text.Trim() == "") txtCsvData.Text = zefaniaXmlFile + "_data.csv";
		}

		private static string CsvField(string value, string separator)
		{
			// Quotes a field that contains the separator, a double quote or a line break, doubling
			// any inner quotes, so a"b becomes "a""b"; an empty separator makes Contains true, so
			// every non-null value gets quoted, and null is returned as is, which string.Format
			// writes as an empty field.
			if (value != null && (value.Contains(separator) || value.Contains("\"") || value.Contains("\r") || value.Contains("\n"))) {
				return "\"" + value.Replace("\"", "\"\"") + "\"";
			}
			return value;
		}

		private void SetEnabled(bool enabled)
		{
			// Only the form's direct children are toggled; disabling the group box also disables
			// the inputs nested inside it.
			foreach (Control ctl in Controls) {
				ctl.Enabled = enabled;
			}
		}

		private void ZefaniaXmlToCsvConverterWindow_Load(Object sender, System.EventArgs e)
		{
			txtZefaniaXml.Text = Properties.Settings.Default.ZefaniaXmlFile;
			txtCsvHeader.Text = Properties.Settings.Default.CsvHeaderFile;
			txtCsvData.Text = Properties.Settings.Default.CsvDataFile;
			// An empty or missing saved separator falls back to the current culture's list
			// separator.
			txtSeparator.Text = String.IsNullOrEmpty(Properties.Settings.Default.CsvSeparator) ? CultureInfo.CurrentCulture.TextInfo.ListSeparator : Properties.Settings.Default.CsvSeparator;

			FillTextBoxes();
		}

		private void ZefaniaXmlToCsvConverterWindow_FormClosing(Object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			Properties.Settings.Default.ZefaniaXmlFile = txtZefaniaXml.Text.Trim();
			Properties.Settings.Default.CsvHeaderFile = txtCsvHeader.Text.Trim();
			Properties.Settings.Default.CsvDataFile = txtCsvData.Text.Trim();
			// The separator is stored untrimmed, so a space used as the separator survives a
			// restart.
			Properties.Settings.Default.CsvSeparator = txtSeparator.Text;
			Properties.Settings.Default.Save();
		}

		private void ZefaniaXmlToCsvConverterWindow_HelpButtonClicked(Object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Cancelling keeps the form out of context-help mode, and the info window is shown
			// instead.
			e.Cancel = true;
			BInfoMenuStrip info = new BInfoMenuStrip();
			info.ShowInfo();
		}

		private void btnZefaniaXml_Click(Object sender, System.EventArgs e)
		{
			OpenFileDialog fod = new OpenFileDialog();
			fod.DefaultExt = "xml";
			fod.Filter = "Zefania XML Datei|*.xml|Alle Dateien|*.*";
			string zefaniaXmlFile = txtZefaniaXml.Text.Trim();
			if (!String.IsNullOrEmpty(zefaniaXmlFile)) {
				fod.InitialDirectory = Path.GetDirectoryName(zefaniaXmlFile);
				fod.FileName = Path.GetFileNameWithoutExtension(zefaniaXmlFile);
			}

			if (fod.ShowDialog(this) == System.Windows.Forms.DialogResult.OK) {
				txtZefaniaXml.Text = fod.FileName;
				FillTextBoxes();
			}
		}

		private void btnCsvHeader_Click(Object sender, System.EventArgs e)
		{
			SaveFileDialog sfd = new SaveFileDialog();
			sfd.DefaultExt = "csv";
			sfd.Filter = "CSV Datei|*.csv|Alle Dateien|*.*";
			string csvHeaderFile = txtCsvHeader.Text.Trim();
			if (!String.IsNullOrEmpty(csvHeaderFile)) {
				sfd.InitialDirectory = Path.GetDirectoryName(csvHeaderFile);
				sfd.FileName = Path.GetFileNameWithoutExtension(csvHeaderFile);
			}

			if (sfd.ShowDialog(this) == System.Windows.Forms.DialogResult.OK) {
				txtCsvHeader.Text = sfd.FileName;
			}
		}

		private void btnCsvData_Click(Object sender, System.EventArgs e)
		{
			SaveFileDialog sfd = new SaveFileDialog();
			sfd.DefaultExt = "csv";
			sfd.Filter = "CSV Datei|*.csv|Alle Dateien|*.*";
			string csvDataFile = txtCsvData.Text.Trim();
			if (!String.IsNullOrEmpty(csvDataFile)) {
				sfd.InitialDirectory = Path.GetDirectoryName(csvDataFile);
				sfd.FileName = Path.GetFileNameWithoutExtension(csvDataFile);
			}

			if (sfd.ShowDialog(this) == System.Windows.Forms.DialogResult.OK) {
				txtCsvData.Text = sfd.FileName;
			}
		}

		private void btnConvert_Click(Object sender, System.EventArgs e)
		{
			Cursor = Cursors.WaitCursor;
			SetEnabled(false);
			// DoEvents lets the wait cursor and the disabled controls paint before the synchronous
			// parse blocks the message loop.
			Application.DoEvents();

			try {
				XmlDocument doc = new XmlDocument();
				// With no resolver, external DTDs and entities referenced by the file are not
				// fetched.
				doc.XmlResolver = null;
				doc.PreserveWhitespace = true;
				doc.Load(txtZefaniaXml.Text.Trim());

				string separator = txtSeparator.Text;
				// These values carry over between elements, so a book, chapter or verse that lacks
				// its number attribute reuses the previous one.
				string bnumber = null;
				string bname = null;
				string bsname = null;
				string cnumber = null;
				string vnumber = null;
				string vtext = null;
				// Keys are zero-padded numbers, so book 1, chapter 2, verse 10 gives 001002010 and
				// lines come out in numeric order whatever the document order; Add throws on a
				// duplicate key, which aborts the whole conversion through the catch.
				SortedList<string, string> data = new SortedList<string, string>();
				SortedList<string, string> header = new SortedList<string, string>();

				foreach (XmlNode bible in doc.ChildNodes) {
					if (String.Compare(bible.Name, "xmlbible", true) == 0) {
						foreach (XmlNode biblebook in bible.ChildNodes) {
							if (String.Compare(biblebook.Name, "biblebook", true) == 0) {
								foreach (XmlAttribute battribute in biblebook.Attributes) {
									if (String.Compare(battribute.Name, "bnumber", true) == 0) {
										bnumber = battribute.InnerText;
									} else if (String.Compare(battribute.Name, "bname", true) == 0) {
										bname = battribute.InnerText;
									} else if (String.Compare(battribute.Name, "bsname", true) == 0) {
										bsname = battribute.InnerText;
									}
								}
								// A header line reads number, name and short name joined by the
								// separator; Convert.ToInt32 throws on a non-numeric bnumber and
								// gives 0 for a null one.
								header.Add(string.Format("{0:000}", Convert.ToInt32(bnumber)), string.Format("{1}{0}{2}{0}{3}", separator, bnumber, CsvField(bname, separator), CsvField(bsname, separator)));
								foreach (XmlNode chapter in biblebook.ChildNodes) {
									if (String.Compare(chapter.Name, "chapter", true) == 0) {
										foreach (XmlAttribute cattribute in chapter.Attributes) {
											if (String.Compare(cattribute.Name, "cnumber", true) == 0) {
												cnumber = cattribute.InnerText;
											}
										}
										foreach (XmlNode vers in chapter.ChildNodes) {
											if (String.Compare(vers.Name, "vers", true) == 0) {
												foreach (XmlAttribute vattribute in vers.Attributes) {
													if (String.Compare(vattribute.Name, "vnumber", true) == 0) {
														vnumber = vattribute.InnerText;
													}
												}
												// InnerText includes the text of any child elements,
												// and a single Replace pass only halves runs of
												// spaces, so four spaces become two.
												vtext = CsvField(vers.InnerText.Replace("  ", " "), separator);
												// Produces a line such as 1;2;10;text when the
												// separator is a semicolon.
												data.Add(string.Format("{0:000}{1:000}{2:000}", Convert.ToInt32(bnumber), Convert.ToInt32(cnumber), Convert.ToInt32(vnumber)), string.Format("{1}{0}{2}{0}{3}{0}{4}", separator, bnumber, cnumber, vnumber, vtext));
											}
										}
									}
								}
							}
						}
					}
				}

				// Both files are overwritten, with their lines in key order.
				File.WriteAllLines(txtCsvHeader.Text.Trim(), header.Values, System.Text.Encoding.Default);
				File.WriteAllLines(txtCsvData.Text.Trim(), data.Values, System.Text.Encoding.Default);

				Cursor = Cursors.Default;
				SetEnabled(true);
				Application.DoEvents();

				MessageBox.Show(this, @"Die Dateien wuren erfolgreich konvertiert.", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
			} catch (Exception ex) {
				Cursor = Cursors.Default;
				SetEnabled(true);
				MessageBox.Show(this, ex.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void btnClose_Click(Object sender, System.EventArgs e)
		{
			// Closing raises FormClosing, which saves the current paths and separator.
			this.Close();
		}
	}
}
