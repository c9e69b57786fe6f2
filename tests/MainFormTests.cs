/*
 * Tests the main window through a class fixture. MainWindow creates one MarketUpdateForm for every
 * test in MainFormTests, shows it, and pumps messages until the first table has loaded. Page reads
 * the text of the browser's text box. The tests reach private fields such as webBrowser and
 * reports by reflection through Ui.Field.
 */
using System;
using System.Windows.Forms;
using AxSHDocVw;
using mshtml;
using MarketUpdate;
using Xunit;
using ZendaRixAbout;

namespace Tests
{
	/// <summary>The program's main window, shown once: only its first load builds the table.</summary>
	public class MainWindow : IDisposable
	{
		public readonly MarketUpdateForm Form = new MarketUpdateForm();

		public MainWindow()
		{
			Form.Show();
			// The page is complete once its text ends with the closing html tag and its newline.
			// If that never happens, PumpUntil gives up after 20 seconds.
			Ui.PumpUntil(delegate { return Page.EndsWith("</html>\n"); });
		}

		/// <summary>The browser control</summary>
		public AxWebBrowser Browser
		{
			get {return Ui.Field<AxWebBrowser>(Form, "webBrowser");}
		}

		/// <summary>The text that the browser control shows</summary>
		public string Page
		{
			// The browser adds its text box as its first and only child in its constructor.
			get {return Browser.Controls[0].Text;}
		}

		public void Dispose()
		{
			Form.Dispose();
		}
	}

	public class MainFormTests : IClassFixture<MainWindow>
	{
		private MainWindow window;

		public MainFormTests(MainWindow window)
		{
			this.window = window;
		}

		[Fact]
		public void StartShowsTheTableAndUpdateReplacesIt()
		{
			string page = window.Page;
			Assert.StartsWith("<html>", page);
			Assert.Contains("<td class='cities'>Cedar City</td><td class='cities'>Salina</td><td class='cities'>Smithfield</td><td class='cities'>Willard</td>", page);
			Assert.StartsWith("Utah Cattle Market Update ", ((IHTMLDocument2)window.Browser.Document).title);

			// File > Update Report downloads again and replaces the page.
			object reports = Ui.Field<object>(window.Form, "reports");
			window.Form.Menu.MenuItems[0].MenuItems[0].PerformClick();
			// A new reports object shows that the download ran again. The page stays equal because
			// the served data has not changed.
			Assert.NotSame(reports, Ui.Field<object>(window.Form, "reports"));
			Assert.Equal(page, window.Page);
		}

		[Fact]
		public void AboutShowsTheProgramsTitleAndVersion()
		{
			string shown = "";
			// This Windows Forms timer ticks on the UI thread, also inside the message loop of a
			// dialog. It finds the open AboutDialog, collects its controls' text and closes it, so
			// the assertions after the click can read that text.
			Timer timer = new Timer();
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					if (form is AboutDialog)
					{
						foreach (Control control in form.Controls)
							shown += control.Text + "\n";
						timer.Stop();
						form.Close();
						break;
					}
				}
			};
			timer.Start();
			// Help > About Market Update...
			window.Form.Menu.MenuItems[1].MenuItems[2].PerformClick();

			Assert.Contains("Utah Cattle Market Update", shown);
			Assert.Contains("Version " + typeof(MarketUpdateForm).Assembly.GetName().Version, shown);
		}
	}
}
