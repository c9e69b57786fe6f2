using System;
using Microsoft.Win32;
namespace DataRetrieval
{
	/// <summary>
	/// Program-specific options read and written to the registry
	/// </summary>
	public class ProgramOptions
	{
		#region Fields
		private static bool showLongDate = false;
		/// <summary>
		/// In milliseconds, passed as-is to HttpWebRequest.Timeout.
		/// </summary>
		private static int  timeOut      = 1000;
		#endregion

		#region Constants
		private static readonly string[] urls    = new string[]
												{
													"http://www.ams.usda.gov/mnreports/AG_LS140.txt",
													"http://www.ams.usda.gov/mnreports/AG_LS141.txt",
													"http://www.ams.usda.gov/mnreports/AG_LS143.txt",
													"http://www.ams.usda.gov/mnreports/AG_LS144.txt"
												};
		private static readonly string   referer = "http://www.ams.usda.gov/lsmnpubs/CSAUT.htm";
		private static readonly string   agent   = "";
		
		/// <summary>Registry location</summary>
		private static string  subKey = @"Software\ZendaRix Company\Market Update";

		/// <summary>Show Long Date</summary>
		private const  string  SHOW_LONG_DATE = "ShowLong";
		
		/// <summary>Show Time Out</summary>
		private const  string  TIME_OUT = "Timeout";
		#endregion
		
		#region Constructor
		/// <summary>Constructor</summary>
		private ProgramOptions()
		{
		}
		#endregion
		
		#region Properties
		/// <summary>Should we show the full date or just the number?</summary>
		public static bool ShowLongDate
		{
			get {return showLongDate;}
			set {showLongDate = value;}
		}
		
		/// <summary>Time the network can become unresponsive</summary>
		public static int TimeOut
		{
			get {return timeOut;}
			set {timeOut = value;}
		}
		
		/// <summary>The location of the MN reports</summary>
		public static string[] Urls
		{
			get {return urls;}
		}
		
		/// <summary>The HTTP Referer</summary>
		public static string Referer
		{
			get {return referer;}
		}
		
		/// <summary>The HTTP User Agent</summary>
		public static string Agent
		{
			get {return agent;}
		}
		#endregion
		
		#region Registry Functions
		/// <summary>Loads the program options from the registry</summary>
		/// <remarks>If no registry values are found the settings keep their defaults.</remarks>
		public static void LoadProgramOptions()
		{
			string stringData = Read(SHOW_LONG_DATE);
			if (stringData != null)
				showLongDate = Convert.ToBoolean(stringData);
			stringData = Read(TIME_OUT);
			if (stringData != null)
				timeOut = Convert.ToInt32(stringData);
		}
		
		/// <summary>Saves the program options to the registry</summary>
		public static void SaveProgramOptions()
		{
			// Booleans are stored as "True" or "False", which Convert.ToBoolean reads back.
			Write(SHOW_LONG_DATE, String.Format("{0}", showLongDate));
			Write(TIME_OUT, String.Format("{0}", timeOut));
		}
		
		/// <summary>Read from the registry</summary>
		/// <param name="KeyName">The Key in the registry</param>
		/// <returns>String value of the registry element found</returns>
		private static string Read(string KeyName)
		{
			RegistryKey software = Registry.CurrentUser.OpenSubKey(subKey);
			if (software == null)
				return null;
			try
			{
				// Names are upper-cased on both read and write, so the stored names match. A value
				// that is not a string fails the cast, and null is returned.
				return (string)software.GetValue(KeyName.ToUpper());
			}
			catch
			{ }
			finally
			{
				software.Close();
			}
			return null;
		}

		/// <summary>
		/// Write <paramref name="Value"/> to the registry <paramref name="KeyName"/>.
		/// </summary>
		/// <param name="KeyName">The key value to write</param>
		/// <param name="Value">The value to write to <paramref name="KeyName"/></param>
		/// <returns>Returns true if successfully wrote registry key, false otherwise.</returns>
		public static bool Write(string KeyName, object Value)
		{
			try
			{ 
				// Setting
				// CreateSubKey opens the key, creating it first if needed, so the first save works
				// on a clean profile.
				RegistryKey software = Registry.CurrentUser.CreateSubKey(subKey);
				software.SetValue(KeyName.ToUpper(), Value);
				software.Close();
				return true;
			}
			catch
			{ }
			return false;
		}
		#endregion
	}
}
