using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using DataRetrieval;
using ZendaRixAbout;

namespace MarketUpdate
{
	/// <summary>
	/// Main window that downloads the weekly reports, renders them as HTML in the browser control,
	/// and saves or prints them.
	/// </summary>
	public class MarketUpdateForm : System.Windows.Forms.Form
	{
		#region Windows members

		private System.ComponentModel.Container components;
		private DataRetrieval.WeeklyReport[] reports;
		private string html = "";
		private AxSHDocVw.AxWebBrowser webBrowser;
		/// <summary>
		/// Null when the control holds nothing that casts to IHTMLDocument2, such as before the
		/// first navigation completes.
		/// </summary>
		private mshtml.IHTMLDocument2 Document
		{
			get
			{
				try
				{
					return (mshtml.IHTMLDocument2)webBrowser.Document;
				}
				catch
				{
					return null;
				}
			}
		}
		private System.Windows.Forms.MenuItem menuFile;
		private System.Windows.Forms.MenuItem menuHelp;
		private System.Windows.Forms.MenuItem menuFileUpdate;
		private System.Windows.Forms.MenuItem menuFileSave;
		private System.Windows.Forms.MenuItem menuFileExit;
		private System.Windows.Forms.MenuItem menuHelpAbout;
		private System.Windows.Forms.MenuItem menuFileSeparator1;
		private System.Windows.Forms.MenuItem menuFilePrint;
		private System.Windows.Forms.MenuItem menuFileSeparator2;
		private System.Windows.Forms.MainMenu mainFormMenu;
		private System.Windows.Forms.MenuItem menuHelpTroubleshooting;
		private System.Windows.Forms.MenuItem menuHelpSeparator;

		#endregion

		/// <summary>
		/// Options are loaded before SetupWebControl so they are in place when the first
		/// DocumentComplete triggers the download.
		/// </summary>
		public MarketUpdateForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//Load the options we were using last time.

			ProgramOptions.LoadProgramOptions();

			SetupWebControl();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			//Save the options so we can load them again
			ProgramOptions.SaveProgramOptions();

			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MarketUpdateForm));
			this.webBrowser = new AxSHDocVw.AxWebBrowser();
			this.mainFormMenu = new System.Windows.Forms.MainMenu();
			this.menuFile = new System.Windows.Forms.MenuItem();
			this.menuFileUpdate = new System.Windows.Forms.MenuItem();
			this.menuFileSave = new System.Windows.Forms.MenuItem();
			this.menuFileSeparator1 = new System.Windows.Forms.MenuItem();
			this.menuFilePrint = new System.Windows.Forms.MenuItem();
			this.menuFileSeparator2 = new System.Windows.Forms.MenuItem();
			this.menuFileExit = new System.Windows.Forms.MenuItem();
			this.menuHelp = new System.Windows.Forms.MenuItem();
			this.menuHelpAbout = new System.Windows.Forms.MenuItem();
			this.menuHelpTroubleshooting = new System.Windows.Forms.MenuItem();
			this.menuHelpSeparator = new System.Windows.Forms.MenuItem();
			((System.ComponentModel.ISupportInitialize)(this.webBrowser)).BeginInit();
			this.SuspendLayout();
			// 
			// webBrowser
			// 
			this.webBrowser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.webBrowser.Enabled = true;
			this.webBrowser.Location = new System.Drawing.Point(8, 8);
			this.webBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("webBrowser.OcxState")));
			this.webBrowser.Size = new System.Drawing.Size(632, 568);
			this.webBrowser.TabIndex = 1;
			this.webBrowser.DocumentComplete += new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(this.onDocumentComplete);
			// 
			// mainFormMenu
			// 
			this.mainFormMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuFile,
																						 this.menuHelp});
			// 
			// menuFile
			// 
			this.menuFile.Index = 0;
			this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuFileUpdate,
																					 this.menuFileSave,
																					 this.menuFileSeparator1,
																					 this.menuFilePrint,
																					 this.menuFileSeparator2,
																					 this.menuFileExit});
			this.menuFile.Text = "&File";
			// 
			// menuFileUpdate
			// 
			this.menuFileUpdate.Index = 0;
			this.menuFileUpdate.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
			this.menuFileUpdate.Text = "&Update Report";
			this.menuFileUpdate.Click += new System.EventHandler(this.menuFileUpdate_Click);
			// 
			// menuFileSave
			// 
			this.menuFileSave.Index = 1;
			this.menuFileSave.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this.menuFileSave.Text = "&Save Report...";
			this.menuFileSave.Click += new System.EventHandler(this.menuFileSave_Click);
			// 
			// menuFileSeparator1
			// 
			this.menuFileSeparator1.Index = 2;
			this.menuFileSeparator1.Text = "-";
			// 
			// menuFilePrint
			// 
			this.menuFilePrint.Index = 3;
			this.menuFilePrint.Shortcut = System.Windows.Forms.Shortcut.CtrlP;
			this.menuFilePrint.Text = "&Print...";
			this.menuFilePrint.Click += new System.EventHandler(this.menuFilePrint_Click);
			// 
			// menuFileSeparator2
			// 
			this.menuFileSeparator2.Index = 4;
			this.menuFileSeparator2.Text = "-";
			// 
			// menuFileExit
			// 
			this.menuFileExit.Index = 5;
			this.menuFileExit.Shortcut = System.Windows.Forms.Shortcut.AltF4;
			this.menuFileExit.ShowShortcut = false;
			this.menuFileExit.Text = "E&xit";
			this.menuFileExit.Click += new System.EventHandler(this.menuFileExit_Click);
			// 
			// menuHelp
			// 
			this.menuHelp.Index = 1;
			this.menuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuHelpTroubleshooting,
																					 this.menuHelpSeparator,
																					 this.menuHelpAbout});
			this.menuHelp.Text = "&Help";
			// 
			// menuHelpAbout
			// 
			this.menuHelpAbout.Index = 2;
			this.menuHelpAbout.Text = "&About Market Update...";
			this.menuHelpAbout.Click += new System.EventHandler(this.menuHelpAbout_Click);
			// 
			// menuHelpTroubleshooting
			// 
			this.menuHelpTroubleshooting.Index = 0;
			this.menuHelpTroubleshooting.Text = "&Troubleshooting...";
			this.menuHelpTroubleshooting.Click += new System.EventHandler(this.menuHelpTroubleshooting_Click);
			// 
			// menuHelpSeparator
			// 
			this.menuHelpSeparator.Index = 1;
			this.menuHelpSeparator.Text = "-";
			// 
			// MarketUpdateForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(648, 583);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.webBrowser});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainFormMenu;
			this.Name = "MarketUpdateForm";
			this.Text = "Utah Cattle Market Update";
			((System.ComponentModel.ISupportInitialize)(this.webBrowser)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new MarketUpdateForm());
		}

		/// <summary>
		/// Call the web page to obtain the report.
		/// </summary>
		private void GetMarketUpdate()
		{
			reports = DataRetriever.RetrieveReports();
			if(reports == null)
			{
				// A null result means retrieval failed, and ErrorStr holds the reason.
				MessageBox.Show(this, DataRetriever.ErrorStr, "Utah Cattle Market Update Error");
			}
		}

		/// <summary>
		/// Setup the web browser so we get a blank screen on
		/// startup (we can write directly to the HTML object
		/// in the webBrowser. :)
		/// </summary>
		private void SetupWebControl()
		{
			// Navigating gives the control a document to write into; the table itself is built
			// from onDocumentComplete.
			object url = "file:///C:/temp.htm";

			webBrowser.Navigate2(ref url);
		}

		/// <summary>
		/// Event called when a page is completed loading.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void onDocumentComplete(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
		{
			if(e.uRL == null)
				return;

			// The flag is static, so only the first completed load in the process builds the
			// table. Later loads leave the page as it is.
			if(isFirstTime)
			{
				isFirstTime = false;
				CreateTable();
			}
		}

		/// <summary>
		/// Create the HTML and display it in the web page.
		/// </summary>
		void CreateTable()
		{
			// Null forces a fresh download. The Update menu clears it for this reason.
			if(reports == null)
			{
				reports = DataRetriever.RetrieveReports();
			}
			html = DataRetrieval.DataRetriever.CreateHTML(ref reports);
			// write appends to the open document, so a refresh must close it first.
			Document.write(html);
			Document.title = String.Format("Utah Cattle Market Update {0}", DateTime.Today.ToShortDateString());
			// One non-null report is enough to skip the error. The message shows only when the
			// array is null or every entry is null.
			if(reports != null)
			{
				for(int i = 0; i < reports.Length; i++)
				{
					if(reports[i] != null)
						return;
				}
			}
			MessageBox.Show (
				this,
				String.Format("Operation failed with the following error:\n\n{0}", DataRetriever.ErrorStr),
				"Utah Cattle Market Update Error",
				MessageBoxButtons.OK,
				MessageBoxIcon.Stop
				);
		}

		private static bool isFirstTime = true;

		/// <summary>
		/// Take care of the 'File Update' menu item
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuFileUpdate_Click(object sender, System.EventArgs e)
		{
			// Before the first load completes there is no page to replace; that load builds it.
			if(Document == null)
				return;
			reports = null;
			// Closing ends the current write stream, so the next write replaces the page instead
			// of appending to it.
			Document.close();
			CreateTable();
		}

		/// <summary>
		/// Take care of the 'File Save' menu item.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuFileSave_Click(object sender, System.EventArgs e)
		{
			// yyyyMMdd keeps saved names in date order when sorted by name.
			string fileNameSuggestion = String.Format("Utah Cattle Market - {0}", DateTime.Today.ToString("yyyyMMdd"));

			SaveFileDialog save = new SaveFileDialog();
			save.FileName = fileNameSuggestion;
			save.Filter = "HTML files (*.htm, *.html)|*.htm;*.html|CSV file (*.csv)|*.csv|Tab Delimited (*.txt)|*.txt";
			save.FilterIndex = 1;
			save.RestoreDirectory = true;

			if(save.ShowDialog(this) == DialogResult.OK)
			{
				string toWrite = null;

				// FilterIndex is 1-based and follows the order of the Filter string. The flag
				// picks CSV when true and tab-separated text when false.
				switch (save.FilterIndex)
				{
					case 1:
						// Saves the HTML exactly as last rendered, not a new download.
						toWrite = html;
						break;
					case 2:
						toWrite = DataRetriever.CreateText(ref reports, true);
						break;
					case 3:
						toWrite = DataRetriever.CreateText(ref reports, false);
						break;
				}
				if(toWrite == null)
				{
					MessageBox.Show (this, "The file was not able to be saved.  Please try again.", String.Format("Error saving {0}", save.FileName), MessageBoxButtons.OKCancel, MessageBoxIcon.Error);
					return;
				}
				// The file is created, or an existing one truncated, only once there is text for it.
				StreamWriter SW = File.CreateText(save.FileName);
				SW.WriteLine(toWrite);
				SW.Close();
			}
		}

		/// <summary>
		/// Take care of the 'File Exit' menu item.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuFileExit_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Take care of the 'Help About' menu item.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuHelpAbout_Click(object sender, System.EventArgs e)
		{
			AboutDialog about = new AboutDialog(Assembly.GetExecutingAssembly());

			about.ShowDialog();
		}

		/// <summary>
		/// Take care of the 'File Print' menu item.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuFilePrint_Click(object sender, System.EventArgs e)
		{
			// Passing true shows the print dialog instead of printing at once. Before the first
			// load completes there is no document to print.
			if(Document != null)
				Document.execCommand("Print", true, 0);
		}

		/// <summary>
		/// Take care of the 'Help Troubleshooting' menu item.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuHelpTroubleshooting_Click(object sender, System.EventArgs e)
		{
			TroubleShootingForm tsf = new TroubleShootingForm();
			tsf.ShowDialog(this);
		}


	}
}
