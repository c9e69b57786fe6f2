// Stand-in for Internet Explorer's WebBrowser ActiveX control (AxSHDocVw.AxWebBrowser), a renderer
// that is not on this machine. It loads a page with WebRequest and shows its document's text
// plainly, without rendering HTML. Only the members that the program's forms use are here.
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;

namespace AxSHDocVw
{
	/// <summary>Handler of the DocumentComplete event</summary>
	public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);

	/// <summary>Arguments of the DocumentComplete event</summary>
	public class DWebBrowserEvents2_DocumentCompleteEvent
	{
		/// <summary>The URL that was loaded</summary>
		public object uRL;

		/// <summary>Constructor</summary>
		public DWebBrowserEvents2_DocumentCompleteEvent(object uRL)
		{
			this.uRL = uRL;
		}
	}

	/// <summary>The browser control</summary>
	public class AxWebBrowser : Control, ISupportInitialize
	{
		private const string ERROR_PAGE = "<html><head><title>Internet Explorer cannot display the webpage</title></head><body>{0}</body></html>";

		private TextBox view = new TextBox();
		private mshtml.HTMLDocument document;
		private AxHost.State ocxState;

		/// <summary>Raised on the UI thread when a page has loaded, or failed to</summary>
		public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;

		/// <summary>Constructor</summary>
		public AxWebBrowser()
		{
			view.Multiline = true;
			view.ReadOnly = true;
			view.WordWrap = false;
			view.ScrollBars = ScrollBars.Both;
			view.Dock = DockStyle.Fill;
			Controls.Add(view);
		}

		/// <summary>The control's saved state</summary>
		public AxHost.State OcxState
		{
			get {return ocxState;}
			set {ocxState = value;}
		}

		/// <summary>The document of the last load, an mshtml.IHTMLDocument2; null before the first</summary>
		public object Document
		{
			get {return document;}
		}

		/// <summary>ISupportInitialize</summary>
		public void BeginInit()
		{
		}

		/// <summary>ISupportInitialize</summary>
		public void EndInit()
		{
		}

		/// <summary>Loads the URL in the background. DocumentComplete follows on this thread once
		/// its message loop runs; a failed load gives the error page, whose url begins "res:".</summary>
		public void Navigate2(ref object URL)
		{
			string url = Convert.ToString(URL);
			SynchronizationContext ui = new WindowsFormsSynchronizationContext();
			ThreadPool.QueueUserWorkItem(delegate
			{
				string loaded = url;
				string page;
				try
				{
					using (WebResponse response = WebRequest.Create(url).GetResponse())
					using (StreamReader reader = new StreamReader(response.GetResponseStream()))
						page = reader.ReadToEnd();
				}
				catch (Exception e)
				{
					loaded = "res://error.htm";
					page = String.Format(ERROR_PAGE, e.Message);
				}
				ui.Post(delegate
				{
					document = new mshtml.HTMLDocument(view, loaded, page);
					if (DocumentComplete != null)
						DocumentComplete(this, new DWebBrowserEvents2_DocumentCompleteEvent(url));
				}, null);
			});
		}
	}
}
