using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace ZendaRixAbout
{
	/// <summary>
	/// About box showing the title, version, copyright and description of an assembly.
	/// </summary>
	public class AboutDialog : System.Windows.Forms.Form
	{
		/// <summary>Constructor</summary>
		/// <param name="assembly">The assembly whose attributes are shown</param>
		public AboutDialog(Assembly assembly)
		{
			// The assembly must carry all three attributes: GetCustomAttribute gives null for a
			// missing one, and reading its property then throws.
			string title = ((AssemblyTitleAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyTitleAttribute))).Title;
			string copyright = ((AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCopyrightAttribute))).Copyright;
			string description = ((AssemblyDescriptionAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyDescriptionAttribute))).Description;

			Label labelInfo = new Label();
			labelInfo.Location = new Point(12, 12);
			labelInfo.Size = new Size(296, 110);
			labelInfo.Text = String.Format("{0}\nVersion {1}\n{2}\n\n{3}", title, assembly.GetName().Version, copyright, description);

			Button buttonOK = new Button();
			buttonOK.Location = new Point(233, 130);
			buttonOK.Size = new Size(75, 23);
			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.OK;

			this.AcceptButton = buttonOK;
			this.ClientSize = new Size(320, 165);
			this.Controls.AddRange(new Control[] {labelInfo, buttonOK});
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "About " + title;
		}
	}
}
