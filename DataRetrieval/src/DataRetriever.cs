using System;
using System.Text;
using System.Net;
using System.IO;
namespace DataRetrieval
{
	/// <summary>
	/// Downloads the weekly reports and formats them as HTML or delimited text.
	/// </summary>
	public class DataRetriever
	{
		#region Fields and Constants
		private static string errorStr = "";
		
		private static readonly string HTML_ERROR = "<html>\n  <body>{0}</body>\n</html>";
		#endregion

		#region Constructor
		/// <summary>Constructor</summary>
		private DataRetriever()
		{
		}
		#endregion
		
		#region ErrorStr
		/// <summary>The last error message</summary>
		public static string ErrorStr
		{
			get {return errorStr;}
		}
		#endregion
		
		#region RetrieveReports
		/// <summary>Retrieves the weekly reports from the specified sites</summary>
		public static WeeklyReport[] RetrieveReports()
		{
			HttpWebRequest  request  ;
			HttpWebResponse response ;
			Stream		    s        ;
			string[]        urls     = ProgramOptions.Urls;
			string          referer  = ProgramOptions.Referer;
			string          agent    = ProgramOptions.Agent;
			int             timeOut	 = ProgramOptions.TimeOut;
			
			// The body is read as ASCII, so any byte outside that range becomes a replacement
			// character.
			ASCIIEncoding   enc = new ASCIIEncoding();
			byte[]          buffer = new byte[1024];
			
			WeeklyReport[]  reports = new WeeklyReport[urls.Length];
			
			// Only the last failure is kept; each later error overwrites the one before.
			errorStr = "";
			
			// lets download our info -
			// the problem that we run into here is that the request.GetResponse()
			// function ignores the Encoding that we send it in lieu of its own
			// determination based on the HTTP Headers.  Unfortunately, the headers
			// indicate an encoding of UTF-8 which I can't get to work properly (by
			// parsing the string).  Very few of the characters in the response body
			// are actually beyond the ASCII range so it is not imperative that we
			// get the encoding just right. Also, every report has a trailing char
			// that is a line end.
			for (int i=0; i<urls.Length; i++)
			{
				// Each slot starts with an empty report. A download or parse exception sets it to
				// null, so callers skip it and the other barns still show.
				reports[i] = new WeeklyReport();
				try
				{
					string str = "";
					
					request = (HttpWebRequest)WebRequest.Create(urls[i]);
					request.Referer = referer;
					// HttpWebRequest.Timeout is in milliseconds; the default of 1000 allows one
					// second.
					request.Timeout = timeOut;
					request.UserAgent = agent;
					response = (HttpWebResponse)request.GetResponse();
					try
					{
						s = response.GetResponseStream();
						
						int len = s.Read(buffer, 0, buffer.Length);
						while (len > 0)
						{
							// Decoding each 1024-byte chunk separately is correct for ASCII, because
							// every byte stands alone.
							str += enc.GetString(buffer, 0, len);
							len = s.Read(buffer, 0, buffer.Length);
						}
						s.Close();
					}
					finally
					{
						// A read that fails still gives its connection back.
						response.Close();
					}
					
					reports[i].ParseReport(str);
				}
				catch(Exception e)
				{
					errorStr = e.Message;
					reports[i] = null;
				}
			}
			
			return reports;
		}
		#endregion
		
		#region CreateHTML
		/// <summary>Creates a HTML response from the downloaded reports</summary>
		/// <param name="reports">The array of reports that were to be formatted</param>
		/// <returns>The HTML representing the retrieved data</returns>
		/// <remarks>If reports are not passed in a new array will be downloaded and the error
		/// message will be testable via the ErrorStr property.  The returned value includes end
		/// lines '\n' in the body and ends with a '\n'.</remarks>
		public static string CreateHTML(ref WeeklyReport[] reports)
		{
			string str = "";
			
			if (reports == null)
			{
				reports = RetrieveReports();
				if (reports == null)
					return String.Format(HTML_ERROR, ErrorStr);
			}
			
			// Count of the reports that came back non-null. It sets how many columns the section
			// title rows span, plus the two label columns.
			int numValidReports = 0;
			for (int i=0; i<reports.Length; i++)
				if (reports[i] != null)
					++numValidReports;
			
			try
			{
				str =  "<html>\n";
				str += "  <head>\n";
				str += "    <style type='text/css'>\n";
				str += "      .titles, .cities, .reportinfo, .sizeinfo {font-family:arial}\n";
				str += "      .titles, .cities {font-size:14px; font-weight:bold}\n";
				str += "      .titles {background-color:rgb(0,0,128); color:rgb(255,255,255)}\n";
				str += "      .cities {text-align:center; background-color:rgb(0,0,128); color:rgb(255,255,255)}\n";
				str += "      .reportinfo, .sizeinfo {font-size:14px}\n";
				str += "      .reportinfo {text-align:center; background-color:rgb(230,230,230)}\n";
				str += "      .sizeinfo {background-color:rgb(200,200,255)}\n";
				str += "    </style>\n";
				str += "  </head>\n";
				str += "  <body>\n";
				str += "    <table width=100%>\n";
				
				str += "      <tr><td></td><td></td>";
				for (int i=0; i<reports.Length; i++)
					if (reports[i] != null)
						str += "<td class='cities'>" + reports[i].AuctionLocation + "</td>";
				str += "</tr>\n";

				str += "      <tr><td colspan=2 class='titles'>Date</td>";
				if (ProgramOptions.ShowLongDate)
				{
					for (int i=0; i<reports.Length; i++)
						if (reports[i] != null)
							str += "<td class='reportinfo'>" + reports[i].AuctionDate.ToLongDateString()  + "</td>";
				}
				else
				{
					for (int i=0; i<reports.Length; i++)
						if (reports[i] != null)
							str += "<td class='reportinfo'>" + reports[i].AuctionDate.ToShortDateString() + "</td>";
				}
				str += "</tr>\n";

				str += "      <tr><td colspan=2 class='titles'>Receipts</td>";
				for (int i=0; i<reports.Length; i++)
					if (reports[i] != null)
						str += "<td class='reportinfo'>" + reports[i].Receipts           + "</td>";
				str += "</tr>\n";
				
				str += "      <tr><td colspan=2 class='titles'>Receipts Last Year</td>";
				for (int i=0; i<reports.Length; i++)
					if (reports[i] != null)
						str += "<td class='reportinfo'>" + reports[i].ReceiptsLastYear  + "</td>";
				str += "</tr>\n";
				
				for (int type=0; type<2; type++)
				{
					int[] index    = new int[reports.Length];
					int[] numRows  = new int[reports.Length];
					for (int i=0; i<reports.Length; i++)
						index[i] = numRows[i] = 0;
					
					str += "      <tr><td colspan=" + (2 + numValidReports) + " class='titles'>";
					str += ((type == 0) ? "Feeder Steers" : "Feeder Heifers");
					str += "</td></tr>\n";
					
					int lowWeight = 200;
					// Sixteen fixed rows of 50 lb each, from 200-250 up to 950-1000. Each report's
					// classes are laid onto these rows.
					for (int highWeight = 250; highWeight <= 1000; highWeight += 50)
					{
						str += "      <tr><td></td><td class='sizeinfo'>" + lowWeight + "-" + highWeight + "</td>";

						for (int i=0; i<reports.Length; i++)
						{
							if (reports[i] != null)
							{
								if (numRows[i] < 1)
								{
									int start = 0;
									int end   = 0;
									if (type == 0)
									{
										if (index[i] < reports[i].FeederSteersStart.Count)
											start = int.Parse(reports[i].FeederSteersStart[index[i]].ToString());
										if (index[i] < reports[i].FeederSteersEnd.Count)
											end   = int.Parse(reports[i].FeederSteersEnd[index[i]].ToString());
									}
									else
									{
										if (index[i] < reports[i].FeederHeifersStart.Count)
											start = int.Parse(reports[i].FeederHeifersStart[index[i]].ToString());
										if (index[i] < reports[i].FeederHeifersEnd.Count)
											end   = int.Parse(reports[i].FeederHeifersEnd[index[i]].ToString());
									}
									
									// The width of a class in 50 lb rows, e.g. 500-600 gives 2
									// rows and a rowspan of 2. While the count stays above zero
									// the column gets no new cell.
									numRows[i] = ((end - start) / 50);
									// A class 50 lb wide or less, or a report with no class left
									// (0-0), gets a single plain cell.
									if (numRows[i] <= 1)
										str += "<td class='reportinfo'>";
									else
										str += "<td rowspan=" + numRows[i] + " class='reportinfo'>";
									
									if (type == 0)
									{
										if (index[i] < reports[i].FeederSteersPrice.Count)
											str += reports[i].FeederSteersPrice[index[i]].ToString();
									}
									else
									{
										if (index[i] < reports[i].FeederHeifersPrice.Count)
											str += reports[i].FeederHeifersPrice[index[i]].ToString();
									}
									str += "</td>";
									
									++index[i];
								}
								// Decrements after every row, so a covered row adds no cell for
								// this report. After a single-row class it drops to 0 or below, so
								// the next row starts a new cell.
								--numRows[i];
							}
						}
						str += "</tr>\n";
						lowWeight += 50;
					}
				}
				
				str += "      <tr><td colspan=" + (2 + numValidReports) + " class='titles'>Heiferettes</td></tr>\n";
				str += "      <tr><td></td><td></td>";
				for (int i=0; i<reports.Length; i++)
					if (reports[i] != null)
						str += "<td class='reportinfo'>" + reports[i].HeiferettesPrice + "</td>";
				str += "</tr>\n";
				
				str += "    </table>\n";
				str += "  </body>\n";
				str += "</html>\n";
			}
			catch
			{
				errorStr = "Unable to parse the pricing data";
				return String.Format(HTML_ERROR, ErrorStr);
			}
			
			return str;
		}
		#endregion
		
		#region CreateText
		/// <summary>Creates a tab-delimited result from the downloaded reports</summary>
		/// <param name="isCSV">True to create comma-delimited text; False to create tab-delimited text</param>
		/// <param name="reports">The array of reports that were to be formatted</param>
		/// <returns>The text representing the retrieved data</returns>
		/// <remarks>If reports are not passed in a new array will be downloaded and the error
		/// message will be testable via the ErrorStr property.  The returned value includes tabs and end
		/// lines '\n' in the body and ends with a '\n'.</remarks>
		public static string CreateText(ref WeeklyReport[] reports, bool isCSV)
		{
			string str = "";
			string delimiter = (isCSV ? "," : "\t");
			
			if (reports == null)
			{
				reports = RetrieveReports();
				// RetrieveReports always returns an array, so this null branch is never taken in
				// the shown code.
				if (reports == null)
					return null;
			}
			
			int numValidReports = 0;
			for (int i=0; i<reports.Length; i++)
				if (reports[i] != null)
					++numValidReports;
			
			try
			{
				// Calendar/City
				str = delimiter;
				for (int i=0; i<reports.Length; i++)
					if (reports[i] != null)
						str += delimiter + reports[i].AuctionLocation;
				str += "\n";

				// Date
				str += "Date" + delimiter;
				if (ProgramOptions.ShowLongDate)
				{
					for (int i=0; i<reports.Length; i++)
						if (reports[i] != null)
							str += delimiter + reports[i].AuctionDate.ToLongDateString(); 
				}
				else
				{
					for (int i=0; i<reports.Length; i++)
						if (reports[i] != null)
							str += delimiter + reports[i].AuctionDate.ToShortDateString();
				}
				str += "\n";
				
				// Receipts
				str += "Receipts" + delimiter;
				for (int i=0; i<reports.Length; i++)
					if (reports[i] != null)
						str += delimiter + (reports[i].Receipts);
				str += "\n";
				
				// Receipts Last Year
				str += "Receipts Last Year" + delimiter;
				for (int i=0; i<reports.Length; i++)
					if (reports[i] != null)
						str += delimiter + (reports[i].ReceiptsLastYear);
				str += "\n";
				
				for (int type=0; type<2; type++)
				{
					int[] index    = new int[reports.Length];
					int[] numRows  = new int[reports.Length];
					for (int i=0; i<reports.Length; i++)
						index[i] = numRows[i] = 0;
					
					str += ((type == 0) ? "Feeder Steers" : "Feeder Heifers");
					str += "\n";
					
					int lowWeight = 200;
					for (int highWeight = 250; highWeight <= 1000; highWeight += 50)
					{
						str += (delimiter + lowWeight + "-" + highWeight);
						for (int i=0; i<reports.Length; i++)
						{
							if (reports[i] != null)
							{
								int start = 0;
								int end   = 0;
								if (type == 0)
								{
									if (index[i] < reports[i].FeederSteersStart.Count)
										start = int.Parse(reports[i].FeederSteersStart[index[i]].ToString());
									if (index[i] < reports[i].FeederSteersEnd.Count)
										end   = int.Parse(reports[i].FeederSteersEnd[index[i]].ToString());
								}
								else
								{
									if (index[i] < reports[i].FeederHeifersStart.Count)
										start = int.Parse(reports[i].FeederHeifersStart[index[i]].ToString());
									if (index[i] < reports[i].FeederHeifersEnd.Count)
										end   = int.Parse(reports[i].FeederHeifersEnd[index[i]].ToString());
								}
								// A new class width is only read once the previous one is used up.
								// The price repeats on every row the class covers, since text has
								// no row spans.
								if (numRows[i] < 1)
									numRows[i] = ((end - start) / 50);
								
								// Every report gets its cell, empty once its classes run out.
								str += delimiter;
								if (type == 0)
								{
									if (index[i] < reports[i].FeederSteersPrice.Count)
										str += reports[i].FeederSteersPrice[index[i]].ToString();
								}
								else
								{
									if (index[i] < reports[i].FeederHeifersPrice.Count)
										str += reports[i].FeederHeifersPrice[index[i]].ToString();
								}
								// Move to the next class only on the last row of the current one.
								// A class narrower than 50 lb has width zero and takes one row.
								if (numRows[i] <= 1)
									++index[i];
								
								--numRows[i];
							}
						}
						str += "\n";
						lowWeight += 50;
					}
				}
				
				// The label sits on its own line, and the price row begins with the empty label
				// column.
				str += "Heiferettes\n" + delimiter;
				for (int i=0; i<reports.Length; i++)
					if (reports[i] != null)
						str += (delimiter + reports[i].HeiferettesPrice);
				str += "\n";
			}
			catch
			{
				// Any formatting failure, such as a weight that is not an integer, gives null and
				// leaves ErrorStr unchanged.
				return null;
			}
			
			return str;
		}
		#endregion
	}
}
