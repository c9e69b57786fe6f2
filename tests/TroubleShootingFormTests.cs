/*
 * Tests the trouble-shooting window. xUnit builds a new instance for each test, so each test gets
 * a freshly shown form. Dispose closes the form and sets TimeOut back to 1000. Control finds a
 * named control at any depth in the form, and RunTest3 clicks Test 3 and waits for it.
 */
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using DataRetrieval;
using MarketUpdate;
using Xunit;

namespace Tests
{
	public class TroubleShootingFormTests : IDisposable
	{
		private TroubleShootingForm form = new TroubleShootingForm();

		public TroubleShootingFormTests()
		{
			form.Show();
		}

		public void Dispose()
		{
			form.Dispose();
			ProgramOptions.TimeOut = 1000;
		}

		private T Control<T>(string name) where T : Control
		{
			// Find searches all children. An absent name leaves the array empty, and indexing it
			// throws.
			return (T)form.Controls.Find(name, true)[0];
		}

		/// <summary>Runs Test 3 and gives the colour of its indicator once the buttons are enabled again</summary>
		private Color RunTest3()
		{
			Button button = Control<Button>("buttonTest3");
			button.PerformClick();
			// The button is disabled at once and enabled again when the background test ends.
			// PumpUntil returns false after 20 seconds, which fails the test.
			Assert.False(button.Enabled);
			Assert.True(Ui.PumpUntil(delegate { return button.Enabled; }));
			return ((Bitmap)Control<PictureBox>("pictureBoxTest3").Image).GetPixel(7, 7);
		}

		[Fact]
		public void Test3IsGreenWhenAReportLoadsAndRedWhenTheServerIsUnreachable()
		{
			Color shown = RunTest3();
			Assert.True(shown.G > 128 && shown.R < 64, shown.ToString());

			IWebProxy proxy = WebRequest.DefaultWebProxy;
			// Every default WebRequest is sent through a proxy that the test expects to be
			// unreachable. The finally puts back the previous proxy.
			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:9");
			try
			{
				shown = RunTest3();
			}
			finally
			{
				WebRequest.DefaultWebProxy = proxy;
			}
			Assert.True(shown.R > 128 && shown.G < 64, shown.ToString());
		}

		[Fact]
		public void ApplyStoresANumberAndPutsTheStoredValueBackForOtherText()
		{
			TextBox timeout = Control<TextBox>("textBoxTimeout");
			// The box starts at 1000, the value that Dispose restores.
			Assert.Equal("1000", timeout.Text);
			timeout.Text = "2500";
			Control<Button>("buttonApply").PerformClick();
			Assert.Equal(2500, ProgramOptions.TimeOut);

			// Text that is not a number is not stored. Apply puts the stored 2500 back into the
			// box.
			timeout.Text = "abc";
			Control<Button>("buttonApply").PerformClick();
			Assert.Equal("2500", timeout.Text);
			Assert.Equal(2500, ProgramOptions.TimeOut);

			// Close applies too.
			timeout.Text = "3000";
			Control<Button>("buttonClose").PerformClick();
			Assert.Equal(3000, ProgramOptions.TimeOut);
			Assert.False(form.Visible);
		}
	}
}
