/*
 * Runs three connection checks in an embedded browser and edits the timeout option. Each test
 * button clears its indicator, records the running test in testNumber, disables all test buttons
 * and starts a navigation. OnDocumentComplete then re-enables the buttons, judges the loaded page,
 * sets the indicator of the recorded test and resets testNumber. Indicators are images taken from
 * imageListTroubleshoot by StateLED value. The timeout is stored through ApplyChanges, from either
 * Apply or Close.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DataRetrieval;

namespace MarketUpdate
{
	public class TroubleShootingForm : System.Windows.Forms.Form
	{
		#region Windows members

		private System.Windows.Forms.TextBox textBoxTimeout;
		private System.Windows.Forms.Button buttonApply;
		private System.Windows.Forms.Label labelTimeout;
		private System.Windows.Forms.GroupBox groupBoxOptions;
		private System.Windows.Forms.GroupBox groupBoxTests;
		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.Button buttonTest1;
		private System.Windows.Forms.Button buttonTest3;
		private System.Windows.Forms.Button buttonTest2;
		private System.Windows.Forms.Label labelExplanation;
		private System.Windows.Forms.PictureBox pictureBoxTest1;
		private System.Windows.Forms.PictureBox pictureBoxTest2;
		private System.Windows.Forms.PictureBox pictureBoxTest3;
		private System.Windows.Forms.ImageList imageListTroubleshoot;
		private AxSHDocVw.AxWebBrowser webBrowserTroubleshooting;
		private System.ComponentModel.IContainer components;

		#endregion

		/// <summary>
		/// State shown by the indicator beside each test.
		/// </summary>
		private enum StateLED
		{
			/// <summary>
			/// Each value is also an index into imageListTroubleshoot, so the values must stay in
			/// step with the order of the images in that list.
			/// </summary>
			eStateNothing = 0,
			eStateSuccess = 1,
			eStateFailure = 2
		}

		/// <summary>
		/// The test that is currently running.
		/// </summary>
		private enum TestNumber
		{
			eTestNone = 0,
			eTest1 = 1,
			eTest2 = 2,
			eTest3 = 3
		}

		/// <summary>
		/// Written by a test button before it navigates and read by OnDocumentComplete; it starts
		/// as eTestNone, so a load before any test changes no indicator.
		/// </summary>
		private TestNumber testNumber;
		/// <summary>
		/// If the browser's document can't be read as an HTML document, the exception is swallowed
		/// and null is returned, so every caller must check for null.
		/// </summary>
		private mshtml.IHTMLDocument2 Document
		{
			get
			{
				try
				{
					return (mshtml.IHTMLDocument2)webBrowserTroubleshooting.Document;
				}
				catch
				{
					return null;
				}
			}
		}
		/// <summary>
		/// Picks which report URL Test 3 loads.
		/// </summary>
		private Random rand = new Random();

		public TroubleShootingForm()
		{
			InitializeComponent();

			// Every indicator starts at the no-result image.
			UpdateTest1(StateLED.eStateNothing);
			UpdateTest2(StateLED.eStateNothing);
			UpdateTest3(StateLED.eStateNothing);
			textBoxTimeout.Text = "" + ProgramOptions.TimeOut;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TroubleShootingForm));
			this.textBoxTimeout = new System.Windows.Forms.TextBox();
			this.buttonApply = new System.Windows.Forms.Button();
			this.labelTimeout = new System.Windows.Forms.Label();
			this.groupBoxOptions = new System.Windows.Forms.GroupBox();
			this.groupBoxTests = new System.Windows.Forms.GroupBox();
			this.pictureBoxTest3 = new System.Windows.Forms.PictureBox();
			this.pictureBoxTest2 = new System.Windows.Forms.PictureBox();
			this.pictureBoxTest1 = new System.Windows.Forms.PictureBox();
			this.labelExplanation = new System.Windows.Forms.Label();
			this.buttonTest2 = new System.Windows.Forms.Button();
			this.buttonTest3 = new System.Windows.Forms.Button();
			this.buttonTest1 = new System.Windows.Forms.Button();
			this.buttonClose = new System.Windows.Forms.Button();
			this.imageListTroubleshoot = new System.Windows.Forms.ImageList(this.components);
			this.webBrowserTroubleshooting = new AxSHDocVw.AxWebBrowser();
			this.groupBoxOptions.SuspendLayout();
			this.groupBoxTests.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxTest3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxTest2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxTest1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.webBrowserTroubleshooting)).BeginInit();
			this.SuspendLayout();
			// 
			// textBoxTimeout
			// 
			this.textBoxTimeout.Location = new System.Drawing.Point(93, 21);
			this.textBoxTimeout.Name = "textBoxTimeout";
			this.textBoxTimeout.Size = new System.Drawing.Size(84, 20);
			this.textBoxTimeout.TabIndex = 4;
			// 
			// buttonApply
			// 
			this.buttonApply.Location = new System.Drawing.Point(113, 49);
			this.buttonApply.Name = "buttonApply";
			this.buttonApply.Size = new System.Drawing.Size(63, 19);
			this.buttonApply.TabIndex = 5;
			this.buttonApply.Text = "Apply";
			this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
			// 
			// labelTimeout
			// 
			this.labelTimeout.Location = new System.Drawing.Point(7, 21);
			this.labelTimeout.Name = "labelTimeout";
			this.labelTimeout.Size = new System.Drawing.Size(83, 20);
			this.labelTimeout.TabIndex = 6;
			this.labelTimeout.Text = "Timeout";
			// 
			// groupBoxOptions
			// 
			this.groupBoxOptions.Controls.Add(this.labelTimeout);
			this.groupBoxOptions.Controls.Add(this.textBoxTimeout);
			this.groupBoxOptions.Controls.Add(this.buttonApply);
			this.groupBoxOptions.Location = new System.Drawing.Point(293, 243);
			this.groupBoxOptions.Name = "groupBoxOptions";
			this.groupBoxOptions.Size = new System.Drawing.Size(187, 111);
			this.groupBoxOptions.TabIndex = 11;
			this.groupBoxOptions.TabStop = false;
			this.groupBoxOptions.Text = "Options";
			// 
			// groupBoxTests
			// 
			this.groupBoxTests.Controls.Add(this.pictureBoxTest3);
			this.groupBoxTests.Controls.Add(this.pictureBoxTest2);
			this.groupBoxTests.Controls.Add(this.pictureBoxTest1);
			this.groupBoxTests.Controls.Add(this.labelExplanation);
			this.groupBoxTests.Controls.Add(this.buttonTest2);
			this.groupBoxTests.Controls.Add(this.buttonTest3);
			this.groupBoxTests.Controls.Add(this.buttonTest1);
			this.groupBoxTests.Location = new System.Drawing.Point(7, 243);
			this.groupBoxTests.Name = "groupBoxTests";
			this.groupBoxTests.Size = new System.Drawing.Size(280, 111);
			this.groupBoxTests.TabIndex = 12;
			this.groupBoxTests.TabStop = false;
			this.groupBoxTests.Text = "Tests";
			// 
			// pictureBoxTest3
			// 
			this.pictureBoxTest3.Location = new System.Drawing.Point(163, 80);
			this.pictureBoxTest3.Name = "pictureBoxTest3";
			this.pictureBoxTest3.Size = new System.Drawing.Size(14, 14);
			this.pictureBoxTest3.TabIndex = 6;
			this.pictureBoxTest3.TabStop = false;
			// 
			// pictureBoxTest2
			// 
			this.pictureBoxTest2.Location = new System.Drawing.Point(163, 52);
			this.pictureBoxTest2.Name = "pictureBoxTest2";
			this.pictureBoxTest2.Size = new System.Drawing.Size(14, 15);
			this.pictureBoxTest2.TabIndex = 5;
			this.pictureBoxTest2.TabStop = false;
			// 
			// pictureBoxTest1
			// 
			this.pictureBoxTest1.Location = new System.Drawing.Point(163, 24);
			this.pictureBoxTest1.Name = "pictureBoxTest1";
			this.pictureBoxTest1.Size = new System.Drawing.Size(14, 15);
			this.pictureBoxTest1.TabIndex = 4;
			this.pictureBoxTest1.TabStop = false;
			// 
			// labelExplanation
			// 
			this.labelExplanation.Location = new System.Drawing.Point(7, 21);
			this.labelExplanation.Name = "labelExplanation";
			this.labelExplanation.Size = new System.Drawing.Size(146, 83);
			this.labelExplanation.TabIndex = 3;
			this.labelExplanation.Text = "   The following three tests will troubleshoot the internet connection (Test 1), the availability of the data server (Test 2) and the availability of the server data (Test 3).";
			this.labelExplanation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// buttonTest2
			// 
			this.buttonTest2.Location = new System.Drawing.Point(187, 49);
			this.buttonTest2.Name = "buttonTest2";
			this.buttonTest2.Size = new System.Drawing.Size(86, 19);
			this.buttonTest2.TabIndex = 2;
			this.buttonTest2.Text = "Test 2";
			this.buttonTest2.Click += new System.EventHandler(this.buttonTest2_Click);
			// 
			// buttonTest3
			// 
			this.buttonTest3.Location = new System.Drawing.Point(187, 76);
			this.buttonTest3.Name = "buttonTest3";
			this.buttonTest3.Size = new System.Drawing.Size(86, 20);
			this.buttonTest3.TabIndex = 1;
			this.buttonTest3.Text = "Test 3";
			this.buttonTest3.Click += new System.EventHandler(this.buttonTest3_Click);
			// 
			// buttonTest1
			// 
			this.buttonTest1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buttonTest1.Location = new System.Drawing.Point(187, 21);
			this.buttonTest1.Name = "buttonTest1";
			this.buttonTest1.Size = new System.Drawing.Size(86, 20);
			this.buttonTest1.TabIndex = 0;
			this.buttonTest1.Text = "Test 1";
			this.buttonTest1.Click += new System.EventHandler(this.buttonTest1_Click);
			// 
			// buttonClose
			// 
			this.buttonClose.Location = new System.Drawing.Point(487, 333);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(62, 20);
			this.buttonClose.TabIndex = 13;
			this.buttonClose.Text = "Close";
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// imageListTroubleshoot
			// 
			this.imageListTroubleshoot.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListTroubleshoot.ImageStream")));
			this.imageListTroubleshoot.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListTroubleshoot.Images.SetKeyName(0, "");
			this.imageListTroubleshoot.Images.SetKeyName(1, "");
			this.imageListTroubleshoot.Images.SetKeyName(2, "");
			// 
			// webBrowserTroubleshooting
			// 
			this.webBrowserTroubleshooting.Enabled = true;
			this.webBrowserTroubleshooting.Location = new System.Drawing.Point(7, 7);
			this.webBrowserTroubleshooting.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("webBrowserTroubleshooting.OcxState")));
			this.webBrowserTroubleshooting.Size = new System.Drawing.Size(540, 229);
			this.webBrowserTroubleshooting.TabIndex = 1;
			this.webBrowserTroubleshooting.DocumentComplete += new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(this.OnDocumentComplete);
			// 
			// TroubleShootingForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(664, 415);
			this.Controls.Add(this.webBrowserTroubleshooting);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.groupBoxTests);
			this.Controls.Add(this.groupBoxOptions);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TroubleShootingForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Troubleshooting";
			this.groupBoxOptions.ResumeLayout(false);
			this.groupBoxOptions.PerformLayout();
			this.groupBoxTests.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxTest3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxTest2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxTest1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.webBrowserTroubleshooting)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		/// <summary>
		/// Show the state of the first test.
		/// </summary>
		/// <param name="state"></param>
		private void UpdateTest1(StateLED state)
		{
			// The enum value is the image index, e.g. eStateFailure (2) shows the third image.
			pictureBoxTest1.Image = imageListTroubleshoot.Images[(int)state];
		}

		/// <summary>
		/// Show the state of the second test.
		/// </summary>
		/// <param name="state"></param>
		private void UpdateTest2(StateLED state)
		{
			pictureBoxTest2.Image = imageListTroubleshoot.Images[(int)state];
		}

		/// <summary>
		/// Show the state of the third test.
		/// </summary>
		/// <param name="state"></param>
		private void UpdateTest3(StateLED state)
		{
			pictureBoxTest3.Image = imageListTroubleshoot.Images[(int)state];
		}

		/// <summary>
		/// Apply the options and close the dialog.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonClose_Click(object sender, System.EventArgs e)
		{
			// Closing also stores the timeout, so an edited value is kept without pressing Apply.
			ApplyChanges();
			Close();
		}

		/// <summary>
		/// Test the internet connection.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonTest1_Click(object sender, System.EventArgs e)
		{
			UpdateTest1(StateLED.eStateNothing);
			// Set before navigating because the completion event uses it to choose which indicator
			// to update.
			testNumber = TestNumber.eTest1;
			// The buttons stay disabled until OnDocumentComplete enables them again, so another
			// test can't replace testNumber while a page loads.
			EnableButtons(false);

			object url = "http://www.google.com/";
			webBrowserTroubleshooting.Navigate2(ref url);
		}

		/// <summary>
		/// Test the availability of the data server.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonTest2_Click(object sender, System.EventArgs e)
		{
			UpdateTest2(StateLED.eStateNothing);
			testNumber = TestNumber.eTest2;
			EnableButtons(false);

			object url = ProgramOptions.Referer;
			webBrowserTroubleshooting.Navigate2(ref url);
		}

		/// <summary>
		/// Test the availability of the server data by loading
		/// one of the report pages.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonTest3_Click(object sender, System.EventArgs e)
		{
			UpdateTest3(StateLED.eStateNothing);
			testNumber = TestNumber.eTest3;
			EnableButtons(false);

			string[] urls = ProgramOptions.Urls;
			// Next excludes its upper bound, so with 4 URLs the index is 0 to 3; the list needs at
			// least one entry, because urls[0] is read even when it is empty.
			object url = urls[rand.Next(0, urls.Length)];
			webBrowserTroubleshooting.Navigate2(ref url);
		}

		/// <summary>
		/// Take care of the 'Apply' button.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonApply_Click(object sender, System.EventArgs e)
		{
			ApplyChanges();
		}

		/// <summary>
		/// Store the timeout, or show the current one again if
		/// the text is not a number.
		/// </summary>
		private void ApplyChanges()
		{
			try
			{
				// int.Parse throws on empty, non-numeric or out-of-range text; the catch then puts
				// the stored value back, e.g. "abc" becomes the current timeout.
				ProgramOptions.TimeOut = int.Parse(textBoxTimeout.Text);
			}
			catch
			{
				textBoxTimeout.Text = "" + ProgramOptions.TimeOut;
			}
		}

		/// <summary>
		/// Event called when a test page is completed loading.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnDocumentComplete(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
		{
			// Done before the URL check so the buttons come back on every completed load.
			EnableButtons(true);

			// This return leaves testNumber set, so the next load that has a URL still counts for
			// the running test.
			if(e.uRL == null)
				return;

			StateLED state = StateLED.eStateSuccess;
			// Internet Explorer shows its own error pages from res: URLs, so a completed load is
			// not by itself a success. Its error pages are HTML, so a load that gives no HTML
			// document is not one of them.
			if(Document != null && (Document.url.StartsWith("res:") ||
				Document.title.CompareTo("Internet Explorer cannot display the webpage") == 0 ||
				Document.protocol.CompareTo("Unknown Protocol") == 0))
			{
				// A load whose document is null keeps the success state.
				state = StateLED.eStateFailure;
			}

			// eTestNone matches no case, so no indicator changes.
			switch(testNumber)
			{
				case TestNumber.eTest1:
					UpdateTest1(state);
					break;
				case TestNumber.eTest2:
					UpdateTest2(state);
					break;
				case TestNumber.eTest3:
					UpdateTest3(state);
					break;
			}
			// Later loads belong to no test and change no indicator.
			testNumber = TestNumber.eTestNone;
		}

		/// <summary>
		/// Enable or disable the test buttons.
		/// </summary>
		/// <param name="enable"></param>
		private void EnableButtons(bool enable)
		{
			buttonTest1.Enabled = enable;
			buttonTest2.Enabled = enable;
			buttonTest3.Enabled = enable;
		}
	}
}
