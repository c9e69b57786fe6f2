// Stand-in for the HTML document of Internet Explorer's WebBrowser control (mshtml.IHTMLDocument2),
// which is not on this machine. It keeps the page as text and shows it in the control's text box.
// Only the members that the program's forms use are here.
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace mshtml
{
	/// <summary>The document's members that the forms use</summary>
	public interface IHTMLDocument2
	{
		void write(params object[] psarray);
		void close();
		string title {get; set;}
		string url {get;}
		string protocol {get;}
		bool execCommand(string cmdID, bool showUI, object value);
	}

	/// <summary>A loaded page as text</summary>
	public class HTMLDocument : IHTMLDocument2
	{
		private TextBox view;
		private string text;
		private string titleText = "";
		private string urlText;
		/// <summary>A loaded page is closed, so the first write starts a new one</summary>
		private bool isOpen = false;

		/// <summary>Constructor: the page loaded from <paramref name="url"/></summary>
		public HTMLDocument(TextBox view, string url, string page)
		{
			this.view = view;
			urlText = url;
			text = view.Text = page;
			Match m = Regex.Match(page, "<title>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			if (m.Success)
				titleText = m.Groups[1].Value;
		}

		/// <summary>Appends to the open page, or starts a new one after close</summary>
		public void write(params object[] psarray)
		{
			if (!isOpen)
				text = "";
			isOpen = true;
			text = view.Text = text + String.Concat(psarray);
		}

		/// <summary>Ends the page that write added to</summary>
		public void close()
		{
			isOpen = false;
		}

		public string title
		{
			get {return titleText;}
			set {titleText = value;}
		}

		public string url
		{
			get {return urlText;}
		}

		/// <summary>The name of the URL's protocol</summary>
		public string protocol
		{
			get
			{
				switch (new Uri(urlText).Scheme)
				{
					case "http":
						return "HyperText Transfer Protocol";
					case "file":
						return "File Protocol";
					default:
						return "Unknown Protocol";
				}
			}
		}

		/// <summary>Only "Print": prints the page's text, after a PrintDialog when <paramref name="showUI"/> is true</summary>
		public bool execCommand(string cmdID, bool showUI, object value)
		{
			if (cmdID != "Print")
				return false;
			string[] lines = text.Split('\n');
			int next = 0;
			PrintDocument printDocument = new PrintDocument();
			printDocument.PrintPage += delegate(object sender, PrintPageEventArgs e)
			{
				float y = e.MarginBounds.Top;
				float height = view.Font.GetHeight(e.Graphics);
				for (; next < lines.Length && y + height <= e.MarginBounds.Bottom; y += height)
					e.Graphics.DrawString(lines[next++], view.Font, Brushes.Black, e.MarginBounds.Left, y);
				e.HasMorePages = next < lines.Length;
			};
			if (showUI)
			{
				PrintDialog dialog = new PrintDialog();
				dialog.Document = printDocument;
				if (dialog.ShowDialog() != DialogResult.OK)
					return false;
			}
			printDocument.Print();
			return true;
		}
	}
}
