using System;
using System.Collections;
using System.Text.RegularExpressions;
namespace DataRetrieval
{
	
	/// <summary>
	/// Parse's the USDA weekly Livestock report for sales at the auction houses
	/// in Cedar City, Salina, Smithfield and Willard.
	/// </summary>
	public class WeeklyReport
	{
		#region Fields
		protected bool      isValid      =  false;
		protected DateTime  reportDate;
		protected string    auctionLocation;
		protected DateTime  auctionDate;
		protected int       receipts;
		protected int       receiptsLastYear;
		protected ArrayList feederSteersPrice     = new ArrayList(STEER_PRICE_COUNT);
		protected ArrayList feederSteersStart     = new ArrayList(STEER_PRICE_COUNT);
		protected ArrayList feederSteersEnd       = new ArrayList(STEER_PRICE_COUNT);
		protected ArrayList feederHeifersPrice    = new ArrayList(HEIFER_PRICE_COUNT);
		protected ArrayList feederHeifersStart    = new ArrayList(HEIFER_PRICE_COUNT);
		protected ArrayList feederHeifersEnd      = new ArrayList(HEIFER_PRICE_COUNT);
		protected string    heiferettesPrice;

		/// <summary>
		/// The count of prices for feeder steers
		/// </summary>
		protected const int   STEER_PRICE_COUNT  = 13;

		/// <summary>
		/// The count of prices for feeder heifers
		/// </summary>
		protected const int   HEIFER_PRICE_COUNT = 13;
		#endregion
		
		#region Constants
		/// <summary>Receipts</summary>
		protected const string RECEIPTS = "Receipts";
		
		/// <summary>Last year</summary>
		protected const string LAST_YEAR = "Last Year";
		
		/// <summary>Feeder Steers</summary>
		protected const string FEEDER_STEERS = "Feeder Steers";
		
		/// <summary>Feeder Heifers</summary>
		protected const string FEEDER_HEIFERS = "Feeder Heifers";
		
		/// <summary>Holstein Steers</summary>
		protected const string HOLSTEIN_STEERS = "Holstein Steers";
		
		/// <summary>Slaughter Cows</summary>
		protected const string SLAUGHTER_COWS = "Slaughter Cows";
		
		/// <summary>Slaughter Bulls</summary>
		protected const string SLAUGHTER_BULLS = "Slaughter Bulls";
		
		/// <summary>Stock Cows</summary>
		protected const string STOCK_COWS = "Stock Cows";
		
		/// <summary>Heiferettes</summary>
		protected const string HEIFERETTES = "Heiferettes";
		#endregion
		
		#region Properties
		/// <summary>Has the report been successfully parsed?</summary>
		public bool IsValid
		{
			get {return isValid;}
		}
		
		/// <summary>The day's report date</summary>
		public DateTime ReportDate
		{
			get {return reportDate;}
		}
		
		/// <summary>Where did the auction take place?</summary>
		public string AuctionLocation
		{
			get {return auctionLocation;}
		}
		
		/// <summary>The date of the auction.</summary>
		public DateTime AuctionDate
		{
			get {return auctionDate;}
		}
		
		/// <summary>Number of cattle auctioned off</summary>
		public int Receipts
		{
			get {return receipts;}
		}
		
		/// <summary>Number of cattle auctioned off last year</summary>
		public int ReceiptsLastYear
		{
			get {return receiptsLastYear;}
		}
		
		/// <summary>List of prices for Feeder Steers</summary>
		public ArrayList FeederSteersPrice
		{
			get {return feederSteersPrice;}
		}
		
		/// <summary>List of starting weights for Feeder Steers</summary>
		public ArrayList FeederSteersStart
		{
			get {return feederSteersStart;}
		}
		
		/// <summary>List of ending weights for Feeder Steers</summary>
		public ArrayList FeederSteersEnd
		{
			get {return feederSteersEnd;}
		}
		
		/// <summary>List of prices for Feeder Heifers</summary>
		public ArrayList FeederHeifersPrice
		{
			get {return feederHeifersPrice;}
		}
		
		/// <summary>List of starting weights for Feeder Heifers</summary>
		public ArrayList FeederHeifersStart
		{
			get {return feederHeifersStart;}
		}
		
		/// <summary>List of ending weights for Feeder Heifers</summary>
		public ArrayList FeederHeifersEnd
		{
			get {return feederHeifersEnd;}
		}
		
		/// <summary>The price of Heiferettes</summary>
		public string HeiferettesPrice
		{
			get {return heiferettesPrice;}
		}
		#endregion
		
		#region Constructor
		/// <summary>Constructor</summary>
		public WeeklyReport()
		{
			isValid = false;
		}
		#endregion
		
		#region Is Number
		/// <summary>Determines if the supplied character is a number or not.</summary>
		/// <param name="val">The character being tested</param>
		/// <returns>True if the character is a number; False otherwise</returns>
		protected bool IsNumber(char val)
		{
			switch(val)
			{
				case '0': case '1': case '2': case '3': case '4':
				case '5': case '6': case '7': case '8': case '9':
					return true;
				default:
					return false;
			}
		}
		#endregion
		
		/// <summary>
		/// Parses a weekly report from USDA Livestock.
		/// </summary>
		/// <param name="contents">The weekly report as text</param>
		/// <returns>True if the parsing was successful</returns>
		/// <remarks>If there is an error in parsing the report, IsValid will be false.</remarks>
		public bool ParseReport(string contents)
		{
			// check the report for content
			if (contents.Length < 1)
				return false;
			
			// Line breaks become spaces so the whole report is one line; sections are then split
			// on periods, not on line ends.
			contents = contents.Replace('\r', ' ');
			contents = contents.Replace('\n', ' ');
			
			int strPos;
			
			// Replace collapses each pair only once, so a run of three or more spaces needs
			// another pass; loop until no double space is left.
			strPos = contents.IndexOf("  ", 0);
			while (strPos > -1)
			{
				contents = contents.Replace("  ", " ");
				strPos = contents.IndexOf("  ", 0);
			}
			
			// A lowercase "l" in "l000" is turned into the digit so the weight-class regexes can
			// match it as 1000.
			contents = contents.Replace("l000", "1000");
			
			ArrayList parts = new ArrayList();
			
			strPos = 0;
			int endPos = 0;
			do
			{
				// Each section ends at a period. A period with a digit on both sides, as in
				// "145.00", is a decimal point and is skipped.
				endPos = contents.IndexOf('.', strPos);
				if (endPos != contents.Length)
				{
					// A period at the very start or end of the text has no digit on that side.
					while (endPos > 0 && endPos < contents.Length - 1 && (IsNumber(contents[endPos - 1]) && IsNumber(contents[endPos + 1])))
					{
							endPos = contents.IndexOf('.', endPos + 1);
					}
					if (endPos == -1)
					{
						// With no period left, also after a decimal point, the rest of the text
						// becomes the last section.
						endPos = contents.Length;
					}
				}
			
				// The text from strPos up to the period, period excluded, becomes one trimmed
				// section.
				string sec = contents.Substring(strPos, endPos - strPos);
				parts.Add(sec.Trim());
			
				strPos = endPos + 1;
			} while (strPos < contents.Length - 1);
			
			for (int i=0; i<parts.Count; i++)
			{
				string line = (string)parts[i];
				
				// Sections are matched on their leading words only. Any section not starting with
				// a known heading goes to ParseOther, which looks for dates, location and
				// receipts.
				if (line.StartsWith(LAST_YEAR))
					ParseLastYear(line);
				else if (line.StartsWith(FEEDER_STEERS))
					ParseFeederSteers(line);
				else if (line.StartsWith(FEEDER_HEIFERS))
					ParseFeederHeifers(line);
				else if (line.StartsWith(HOLSTEIN_STEERS))
					ParseHolsteinSteers(line);
				else if (line.StartsWith(SLAUGHTER_COWS))
					ParseSlaughterCows(line);
				else if (line.StartsWith(SLAUGHTER_BULLS))
					ParseSlaughterBulls(line);
				else if (line.StartsWith(STOCK_COWS))
					ParseStockCows(line);
				else if (line.StartsWith(HEIFERETTES))
					ParseHeiferettes(line);
				else
					ParseOther(line);
			}
			
			// The report is flagged valid once every section has been dispatched, whether or not
			// any field was found.
			isValid = true;
			return true;
		}
		
		/// <summary>Parses the contents of the 'Last Year' tag in the report</summary>
		/// <param name="line">A line from the report</param>
		/// <returns>True on succes; False otherwise</returns>
		protected  bool   ParseLastYear(string line)
		{
			// Captures digits with optional commas, e.g. "Last Year: 1,234" gives 1234 once parsed
			// with AllowThousands.
			string pattern = @"Last Year[:]*\s*(?<value>([0-9]+,*)+)";
			Regex regEx = new Regex(pattern, RegexOptions.IgnoreCase);
			Match m = regEx.Match(line);
			if (m.Success)
			{
				if (m.Groups.Count > 0)
				{
					try
					{
						receiptsLastYear  = Int32.Parse(m.Groups["value"].Value, System.Globalization.NumberStyles.AllowThousands);
						return true;
					}
					catch
					{
					}
				}
			}
			
			return false;
		}
		

		/// <summary>Parses the 'Feeder Steers' section of the report</summary>
		/// <param name="line">A line from the report</param>
		protected  void   ParseFeederSteers(string line)
		{
			// A section that reports trend words such as steady, lower or higher is skipped and
			// adds no weight classes.
			if (line.IndexOf("steady") != -1 || line.IndexOf("lower") != -1)
				return;
			if (line.IndexOf("higher") != -1)
				return;
			
			// Each match is one weight class, e.g. "500-550 lbs 145.00-150.00", giving start 500,
			// end 550 and price "145.00-150.00". The price may also be "scarce" or a single value.
			string pattern = @"(?<category1>[0-9]+)\s*-\s*(?<category2>[0-9]+)\s*lbs\s*((few)*|(pkg\s*(bull calves)*\s*[0-9]+\s*lbs))\s*(?<price>(scarce|[0-9]+\.[0-9]+\s*-\s*[0-9]+\.[0-9]+|[0-9]+\.[0-9]+))";
			Regex regEx = new Regex(pattern, RegexOptions.IgnoreCase);
			MatchCollection matches = regEx.Matches(line);
			if (matches.Count > 0)
			{
				for (int i=0; i<matches.Count; i++)
				{
					// The three lists grow in step, so one index gives the start, end and price of
					// the same class.
					feederSteersStart.Add(matches[i].Groups["category1"].Value);
					feederSteersEnd.Add  (matches[i].Groups["category2"].Value);
					feederSteersPrice.Add(matches[i].Groups["price"].Value);
				}
			}
		}
		
		/// <summary>Parses the 'Feeder Heifers' section of the report</summary>
		/// <param name="line">A line from the report</param>
		protected  void   ParseFeederHeifers(string line)
		{
			if (line.IndexOf("steady") != -1 || line.IndexOf("lower") != -1)
				return;
			if (line.IndexOf("higher") != -1)
				return;
			
			string pattern = @"(?<category1>[0-9]+)\s*-\s*(?<category2>[0-9]+)\s*lbs\s*((few)*|(pkg\s*[0-9]+\s*lbs))\s*(?<price>(scarce|[0-9]+\.[0-9]+\s*-\s*[0-9]+\.[0-9]+|[0-9]+\.[0-9]+))";
			Regex regEx = new Regex(pattern, RegexOptions.IgnoreCase);
			MatchCollection matches = regEx.Matches(line);
			if (matches.Count > 0)
			{
				for (int i=0; i<matches.Count; i++)
				{
					feederHeifersStart.Add(matches[i].Groups["category1"].Value);
					feederHeifersEnd.Add  (matches[i].Groups["category2"].Value);
					feederHeifersPrice.Add(matches[i].Groups["price"].Value);
				}
			}
			
			// because of the lack of syncopation in the phrases and predictability -
			// let's just call the 'Heiferettes' function
			ParseHeiferettes(line);
		}
		
		/// <summary>Parses the 'Heiferettes' section of the report</summary>
		/// <param name="line">A line from the report</param>
		protected  void   ParseHeiferettes(string line)
		{
			// Only a price range or "scarce" is taken; a single price with no range does not match
			// here.
			string pattern = @"Heiferettes:*\s*(?<price>(scarce|[0-9]+\.[0-9]+-[0-9]+\.[0-9]+))";
			Regex regEx = new Regex(pattern, RegexOptions.IgnoreCase);
			Match m = regEx.Match(line);
			if (m.Success)
			{
				heiferettesPrice = m.Groups["price"].Value;
			}
		}
		
		/// <summary>Parses the 'Holstein Steers' section of the report</summary>
		/// <param name="line">A line from the report</param>
		protected  void   ParseHolsteinSteers(string line)
		{
		}
		
		/// <summary>Parses the 'Slaughter Cows' section of the report</summary>
		/// <param name="line">A line from the report</param>
		protected  void   ParseSlaughterCows(string line)
		{
		}
		
		/// <summary>Parses the 'Slaughter Bulls' section of the report</summary>
		/// <param name="line">A line from the report</param>
		protected  void   ParseSlaughterBulls(string line)
		{
		}
		
		/// <summary>Parses the 'Stock Cows' section of the report</summary>
		/// <param name="line">A line from the report</param>
		protected  void   ParseStockCows(string line)
		{
		}
		
		/// <summary>Parses the rest of the report that holds info like report date, auction date, etc.</summary>
		/// <param name="line">A line from the report</param>
		protected  bool   ParseOther(string line)
		{
			bool success = false;
			
			// Matches dates such as "March 5, 2004". The first match is the report date and the
			// second the auction date.
			string pattern = @"(January|February|March|April|May|June|July|August|September|October|November|December)\s[0-9]+,*\s*[0-9]+";
			Regex regEx = new Regex(pattern, RegexOptions.IgnoreCase);
			MatchCollection mc = regEx.Matches(line);
			if (mc.Count > 0)
			{
				try
				{
					reportDate      = Convert.ToDateTime(mc[0].Value);
					// When only one date is present, mc[1] throws, and that is caught. Report date
					// is already set, but success stays false unless the location or receipts are
					// found.
					auctionDate     = Convert.ToDateTime(mc[1].Value);
					success = true;
				}
				catch
				{
				}
			}
			
			pattern = @"(Cedar City|Salina|Smithfield|Willard)";
			regEx = new Regex(pattern, RegexOptions.IgnoreCase);
			Match m = regEx.Match(line);
			if (m.Success)
			{
				if (m.Captures.Count > 0)
				{
					// Only the first of the four barn names in the section is kept.
					auctionLocation = m.Captures[0].Value;
					success = true;
				}
			}
			
			pattern = @"Receipts:*\s*(?<value>([0-9]+,*)+)";
			regEx = new Regex(pattern, RegexOptions.IgnoreCase);
			m = regEx.Match(line);
			if (m.Success)
			{
				if (m.Groups.Count > 0)
				{
					try
					{
						receipts  = Int32.Parse(m.Groups["value"].Value, System.Globalization.NumberStyles.AllowThousands);
						success = true;
					}
					catch
					{
					}
				}
			}
						
			return success;
		}
	}
}
