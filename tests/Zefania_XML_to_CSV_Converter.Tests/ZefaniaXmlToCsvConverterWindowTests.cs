/*
 * Tests the converter window through its real controls and check the results in the fields, on
 * disk and in the application settings. Each test writes the shared settings, opens a window, and
 * then clicks buttons or raises events. Answer polls Application.OpenForms on a timer. That lets a
 * dialog or message box opened by a click be filled in or closed while the click is still running.
 * Every file a test touches lives in a fresh temporary directory, which Dispose deletes together
 * with the window.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Zefania_XML_to_CSV_Converter.Tests
{
	public class ZefaniaXmlToCsvConverterWindowTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own random directory.
		/// </summary>
		private string directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		private ZefaniaXmlToCsvConverterWindow window;

		public ZefaniaXmlToCsvConverterWindowTests()
		{
			Directory.CreateDirectory(directory);
		}

		public void Dispose()
		{
			// window stays null when a test never calls Open, as in the start test, which closes
			// the form that Program starts.
			if (window != null) window.Dispose();
			Directory.Delete(directory, true);
		}

		private string Temp(string fileName)
		{
			return Path.Combine(directory, fileName);
		}

		/// <summary>
		/// These values are only set in memory on the shared Settings.Default, not saved, so each
		/// test must set all four before it opens a window.
		/// </summary>
		private static void SetSettings(string zefaniaXmlFile, string csvHeaderFile, string csvDataFile, string csvSeparator)
		{
			Properties.Settings.Default.ZefaniaXmlFile = zefaniaXmlFile;
			Properties.Settings.Default.CsvHeaderFile = csvHeaderFile;
			Properties.Settings.Default.CsvDataFile = csvDataFile;
			Properties.Settings.Default.CsvSeparator = csvSeparator;
		}

		private void Open()
		{
			window = new ZefaniaXmlToCsvConverterWindow();
			window.Show();
		}

		private string Field(string name)
		{
			// Find searches nested controls as well, so a field inside a container is found; [0]
			// throws if no control has that name.
			return window.Controls.Find(name, true)[0].Text;
		}

		// Runs the action; the first form other than window that opens meanwhile (a dialog, or the window that Program starts) is handed to answer, which closes it.
		private Form Answer(Action action, Action<Form> answer)
		{
			Form dialog = null;
			// A Forms Timer ticks through this thread's message loop, and a modal dialog keeps
			// that loop running while action is blocked inside it, so the tick can reach the
			// dialog.
			using (Timer timer = new Timer()) {
				timer.Interval = 100;
				timer.Tick += delegate {
					foreach (Form form in Application.OpenForms) {
						if (form != window) {
							// The timer is stopped before answer runs, so ticks raised while
							// answer is working cannot hand over the same form a second time.
							timer.Stop();
							dialog = form;
							answer(form);
							return;
						}
					}
				};
				timer.Start();
				action();
			}
			// Null if no other form appeared before action returned; tests assert NotNull to prove
			// that a dialog really opened.
			return dialog;
		}

		private Form Click(string button, Action<Form> answer)
		{
			return Answer(delegate { ((Button)window.Controls.Find(button, true)[0]).PerformClick(); }, answer);
		}

		private static Action<Form> ChooseFile(string path)
		{
			return delegate(Form dialog) {
				foreach (Control control in dialog.Controls) {
					if (control.GetType() == typeof(ComboBox) && ((ComboBox)control).DropDownStyle == ComboBoxStyle.DropDown) control.Text = path;
				}
				((Button)dialog.AcceptButton).PerformClick();
			};
		}

		[Fact]
		public void StartOpensTheWindowWithItsFieldsFromTheSettings()
		{
			// Empty CSV paths and an empty separator are expected to be derived: bible.xml gives
			// bible_header.csv and bible_data.csv, and an empty separator becomes the culture's
			// list separator.
			SetSettings(Temp("bible.xml"), "", "", "");
			Form started = null;
			string[] fields = null;
			object image = null;
			// The fields are read inside the tick because the started form is closed there, and
			// the entry point returns only after that.
			Answer(delegate { typeof(ZefaniaXmlToCsvConverterWindow).Assembly.EntryPoint.Invoke(null, null); }, delegate(Form form) {
				started = form;
				image = ((Button)form.Controls.Find("btnConvert", true)[0]).Image;
				fields = new string[] { started.Controls.Find("txtZefaniaXml", true)[0].Text, started.Controls.Find("txtCsvHeader", true)[0].Text, started.Controls.Find("txtCsvData", true)[0].Text, started.Controls.Find("txtSeparator", true)[0].Text };
				started.Close();
			});

			Assert.Equal("Zefania XML to CSV Converter", started.Text);
			Assert.NotNull(started.Icon);
			Assert.NotNull(image);
			Assert.Equal(new string[] { Temp("bible.xml"), Temp("bible_header.csv"), Temp("bible_data.csv"), CultureInfo.CurrentCulture.TextInfo.ListSeparator }, fields);
		}

		[Fact]
		public void ChoosingTheZefaniaXmlFileFillsTheEmptyCsvPaths()
		{
			File.WriteAllText(Temp("bible.xml"), "<XMLBIBLE />");
			SetSettings("", "", "", ",");
			Open();

			Assert.NotNull(Click("btnZefaniaXml", ChooseFile(Temp("bible.xml"))));

			Assert.Equal(Temp("bible.xml"), Field("txtZefaniaXml"));
			Assert.Equal(Temp("bible_header.csv"), Field("txtCsvHeader"));
			Assert.Equal(Temp("bible_data.csv"), Field("txtCsvData"));
		}

		[Fact]
		public void ChoosingTheCsvFilesPutsTheirPathsIntoTheirFields()
		{
			SetSettings("", "", "", ",");
			Open();

			Assert.NotNull(Click("btnCsvHeader", ChooseFile(Temp("books.csv"))));
			Assert.NotNull(Click("btnCsvData", ChooseFile(Temp("verses.csv"))));

			Assert.Equal(Temp("books.csv"), Field("txtCsvHeader"));
			Assert.Equal(Temp("verses.csv"), Field("txtCsvData"));
		}

		[Fact]
		public void DroppingAFileOnAPathFieldPutsItsPathThere()
		{
			SetSettings("", "", "", ",");
			Open();
			Control field = window.Controls.Find("txtZefaniaXml", true)[0];
			// The allowed effect is Copy and the starting effect is None, so the Copy asserted
			// later can only have been set by OnDragEnter.
			DragEventArgs drop = new DragEventArgs(new DataObject(DataFormats.FileDrop, new string[] { Temp("dropped.xml") }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);

			// Both handlers are protected, so they are reached through reflection; since they are
			// virtual, the BTextBox overrides run.
			typeof(Control).GetMethod("OnDragEnter", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(field, new object[] { drop });
			typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(field, new object[] { drop });

			Assert.Equal(DragDropEffects.Copy, drop.Effect);
			Assert.Equal(Temp("dropped.xml"), field.Text);
		}

		[Fact]
		public void ConvertWritesBooksAndVersesSortedWithTheSeparatorAndQuotesFieldsThatHoldIt()
		{
			// Books and chapters are out of order, and one book uses lower-case tags. The expected
			// files show sorting by number (chapter 2 before 10), a book name holding ';' put in
			// quotes, inner quotes doubled and a double space collapsed.
			File.WriteAllText(Temp("bible.xml"), "<XMLBIBLE>"
				+ "<BIBLEBOOK bnumber=\"2\" bname=\"2. Mose; Exodus\" bsname=\"Ex\"><CHAPTER cnumber=\"1\"><VERS vnumber=\"2\">Zwei  Worte</VERS><VERS vnumber=\"1\">Er sprach; \"Eins\"\nund mehr</VERS></CHAPTER></BIBLEBOOK>"
				+ "<biblebook bnumber=\"1\" bname=\"Genesis\" bsname=\"Gen\"><chapter cnumber=\"10\"><vers vnumber=\"1\">Zehn</vers></chapter><chapter cnumber=\"2\"><vers vnumber=\"1\">Zwei</vers></chapter></biblebook>"
				+ "</XMLBIBLE>");
			SetSettings(Temp("bible.xml"), "", "", ";");
			Open();

			Assert.NotNull(Click("btnConvert", delegate(Form message) { message.Close(); }));

			Assert.Equal(new string[] { "1;Genesis;Gen", "2;\"2. Mose; Exodus\";Ex" }, File.ReadAllLines(Temp("bible_header.csv")));
			// The trailing empty entry makes the text end in a newline, so the last record is
			// terminated as well.
			Assert.Equal(String.Join(Environment.NewLine, "1;2;1;Zwei", "1;10;1;Zehn", "2;1;1;\"Er sprach; \"\"Eins\"\"\nund mehr\"", "2;1;2;Zwei Worte", ""), File.ReadAllText(Temp("bible_data.csv")));
		}

		[Fact]
		public void ConvertShowsTheErrorAndEnablesTheWindowAgain()
		{
			SetSettings(Temp("missing.xml"), "", "", ";");
			Open();

			// The missing XML file makes the conversion fail, so the form closed here is the error
			// message.
			Assert.NotNull(Click("btnConvert", delegate(Form message) { message.Close(); }));

			Assert.False(File.Exists(Temp("missing_header.csv")));
			Assert.True(window.Controls.Find("grbMain", true)[0].Enabled);
			Assert.True(window.Controls.Find("btnConvert", true)[0].Enabled);
		}

		[Fact]
		public void CloseSavesTheFieldsForTheNextStart()
		{
			SetSettings(Temp("bible.xml"), "", "", ",");
			Open();
			window.Controls.Find("txtCsvHeader", true)[0].Text = Temp("books.csv");
			window.Controls.Find("txtSeparator", true)[0].Text = ";";

			window.Close();
			// Reload drops the values set in memory, so the second window sees only what closing
			// the first one saved.
			Properties.Settings.Default.Reload();
			Open();

			Assert.Equal(Temp("bible.xml"), Field("txtZefaniaXml"));
			Assert.Equal(Temp("books.csv"), Field("txtCsvHeader"));
			// txtCsvData was empty in the settings, so it is derived from the XML path again.
			Assert.Equal(Temp("bible_data.csv"), Field("txtCsvData"));
			Assert.Equal(";", Field("txtSeparator"));
		}

		[Fact]
		public void HelpShowsTheInformationInsteadOfWindowsHelpMode()
		{
			SetSettings("", "", "", ",");
			Open();
			CancelEventArgs help = new CancelEventArgs();

			// Cancel being true shows that the window stopped Windows' help mode; the dialog that
			// was closed is the info box.
			Form info = Answer(delegate { typeof(Form).GetMethod("OnHelpButtonClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, new object[] { help }); }, delegate(Form dialog) { dialog.Close(); });

			Assert.NotNull(info);
			Assert.True(help.Cancel);
		}
	}
}
