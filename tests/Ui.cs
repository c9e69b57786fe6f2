using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The forms share one UI thread, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>What the tests share: the message loop, the forms' controls and the server's data.</summary>
	static class Ui
	{
		/// <summary>The report files that stubs/server.py serves</summary>
		public static readonly string Reports = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/data/www.ams.usda.gov/mnreports/");

		/// <summary>Runs the message loop until <paramref name="done"/> or 20 seconds</summary>
		public static bool PumpUntil(Func<bool> done)
		{
			DateTime end = DateTime.Now.AddSeconds(20);
			while (!done() && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
			return done();
		}

		/// <summary>A private field of a form</summary>
		public static T Field<T>(object form, string name)
		{
			return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}
	}
}
