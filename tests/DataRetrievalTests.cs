/*
 * Tests the report download, parsing, HTML and text output of DataRetrieval, and the options kept
 * in the registry. Parsed reads the four report files from disk. RetrieveReports fetches the same
 * files from the local server, which answers 404 for a missing one. Tests that change shared state
 * restore it in finally blocks, so later tests see the defaults: a moved report file,
 * ShowLongDate, TimeOut and the registry values.
 */
using System;
using System.IO;
using DataRetrieval;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
	public class DataRetrievalTests
	{
		/// <summary>The four reports of the server's data, parsed</summary>
		private static WeeklyReport[] Parsed()
		{
			// The order of the files fixes the column order: Cedar City, Salina, Smithfield,
			// Willard, as the HTML and text assertions expect.
			string[] names = {"AG_LS140.txt", "AG_LS141.txt", "AG_LS143.txt", "AG_LS144.txt"};
			WeeklyReport[] reports = new WeeklyReport[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				reports[i] = new WeeklyReport();
				// Ui.Reports ends with a slash, so plain concatenation forms the path.
				reports[i].ParseReport(File.ReadAllText(Ui.Reports + names[i]));
			}
			return reports;
		}

		[Fact]
		public void RetrieveReportsGivesOneReportPerUrlAndNullForAMissingOne()
		{
			WeeklyReport[] reports = DataRetriever.RetrieveReports();
			Assert.Equal(4, reports.Length);
			Assert.Equal("Willard", reports[3].AuctionLocation);
			// After a full success ErrorStr is empty.
			Assert.Equal("", DataRetriever.ErrorStr);

			// Salina's file is moved away so that its URL fails. The finally moves it back even if
			// RetrieveReports throws, because the other tests read that file.
			File.Move(Ui.Reports + "AG_LS141.txt", Ui.Reports + "AG_LS141.moved");
			try
			{
				reports = DataRetriever.RetrieveReports();
			}
			finally
			{
				File.Move(Ui.Reports + "AG_LS141.moved", Ui.Reports + "AG_LS141.txt");
			}
			// Only the failed slot is null; the barns after it still parse, and ErrorStr keeps the
			// 404.
			Assert.Null(reports[1]);
			Assert.Equal("Smithfield", reports[2].AuctionLocation);
			Assert.Contains("404", DataRetriever.ErrorStr);
			// The missing barn is left out of the table.
			string html = DataRetriever.CreateHTML(ref reports);
			Assert.DoesNotContain("Salina", html);
			Assert.Contains("<td colspan=5 class='titles'>Feeder Steers</td>", html);
		}

		[Fact]
		public void ParseReportReadsAReportOfTheServer()
		{
			WeeklyReport report = Parsed()[0];
			Assert.True(report.IsValid);
			Assert.Equal(new DateTime(2004, 3, 12), report.ReportDate);
			Assert.Equal(new DateTime(2004, 3, 10), report.AuctionDate);
			Assert.Equal("Cedar City", report.AuctionLocation);
			Assert.Equal(1234, report.Receipts);
			Assert.Equal(1100, report.ReceiptsLastYear);
			// Start and End pair by index, for example 200 with 300 and 900 with 1000. Index 8 of
			// the prices is the word "scarce", so a price need not be a range.
			Assert.Equal(new object[] {"200", "300", "400", "500", "550", "600", "700", "800", "900"}, report.FeederSteersStart.ToArray());
			Assert.Equal(new object[] {"300", "400", "500", "550", "600", "700", "800", "900", "1000"}, report.FeederSteersEnd.ToArray());
			Assert.Equal("118.00-130.00", report.FeederSteersPrice[0]);
			Assert.Equal("80.00", report.FeederSteersPrice[7]);
			Assert.Equal("scarce", report.FeederSteersPrice[8]);
			Assert.Equal(6, report.FeederHeifersPrice.Count);
			Assert.Equal("76.00-82.00", report.FeederHeifersPrice[5]);
			Assert.Equal("60.00-72.50", report.HeiferettesPrice);
		}

		[Fact]
		public void ParseReportSectionRules()
		{
			WeeklyReport report = new WeeklyReport();
			report.ParseReport("Salina March 10, 2004 March 9, 2004. Feeder Steers steady to 2.00 higher 300-400 lbs 99.00-101.00. "
				+ "Feeder Steers: 400-500 lbs 95.50-99.00. Feeder Heifers: 400-500 lbs 90.00-94.00 Heiferettes: 55.00-61.00.\n");

			// The trend section adds no class, and the decimal points do not end the other sections.
			Assert.Equal(new object[] {"95.50-99.00"}, report.FeederSteersPrice.ToArray());
			Assert.Equal(new object[] {"90.00-94.00"}, report.FeederHeifersPrice.ToArray());
			// Heiferettes inside the Feeder Heifers section are found.
			Assert.Equal("55.00-61.00", report.HeiferettesPrice);

			// The last section ends the text, with or without its period.
			foreach (string text in new string[] {"Heiferettes: 57.50-68.00", "Heiferettes: 57.50-68.00."})
			{
				// A new report on each pass keeps the first text's result from carrying into the
				// second check.
				report = new WeeklyReport();
				report.ParseReport(text);
				Assert.Equal("57.50-68.00", report.HeiferettesPrice);
			}
		}

		[Fact]
		public void CreateHTMLSpansClassesAndShowsLongDates()
		{
			WeeklyReport[] reports = Parsed();
			string html = DataRetriever.CreateHTML(ref reports);
			// The barn headings appear in the file order of Parsed.
			Assert.Contains("<td class='cities'>Cedar City</td><td class='cities'>Salina</td><td class='cities'>Smithfield</td><td class='cities'>Willard</td>", html);
			// 200-300 covers two 50 lb rows; Salina's 200-250 one.
			Assert.Contains("<td class='sizeinfo'>200-250</td><td rowspan=2 class='reportinfo'>118.00-130.00</td><td class='reportinfo'>125.00-134.00</td>", html);
			Assert.Contains(new DateTime(2004, 3, 10).ToShortDateString(), html);

			// ShowLongDate is static and shared by every test, so the finally sets it back to
			// false.
			ProgramOptions.ShowLongDate = true;
			try
			{
				html = DataRetriever.CreateHTML(ref reports);
			}
			finally
			{
				ProgramOptions.ShowLongDate = false;
			}
			Assert.Contains("<td class='reportinfo'>" + new DateTime(2004, 3, 10).ToLongDateString() + "</td>", html);
		}

		[Fact]
		public void CreateTextKeepsEachBarnInItsColumn()
		{
			WeeklyReport[] reports = Parsed();
			foreach (string delimiter in new string[] {",", "\t"})
			{
				string text = DataRetriever.CreateText(ref reports, delimiter == ",");
				string[] lines = text.Split('\n');
				// The header starts with two empty cells, above the class and weight columns, then
				// one cell for each barn.
				Assert.Equal(delimiter + delimiter + "Cedar City" + delimiter + "Salina" + delimiter + "Smithfield" + delimiter + "Willard", lines[0]);
				// Steers 850-900: Salina's and Willard's classes have run out, Smithfield's not.
				Assert.Equal(string.Join(delimiter, new string[] {"", "850-900", "80.00", "", "79.00-83.50", ""}),
					Array.Find(lines, delegate(string line) {return line.StartsWith(delimiter + "850-900");}));
				// The text ends with a newline, so the last split element is empty and the
				// Heiferettes row is second from the end.
				Assert.Equal(string.Join(delimiter, new string[] {"", "", "60.00-72.50", "58.00-66.00", "59.00-70.00", "57.50-68.00"}), lines[lines.Length - 2]);
			}

			// A class narrower than 50 lb takes one row, and the next class follows it.
			WeeklyReport[] narrow = {new WeeklyReport()};
			narrow[0].ParseReport("Feeder Steers: 200-240 lbs 125.00-134.00 250-300 lbs 120.00-128.00.");
			Assert.Contains(",200-250,125.00-134.00\n,250-300,120.00-128.00\n", DataRetriever.CreateText(ref narrow, true));
		}

		[Fact]
		public void ProgramOptionsAreSavedToAndLoadedFromTheRegistry()
		{
			// The values are saved, then changed in memory, so LoadProgramOptions passes only if
			// it reads them back from the registry.
			ProgramOptions.ShowLongDate = true;
			ProgramOptions.TimeOut = 2500;
			ProgramOptions.SaveProgramOptions();
			ProgramOptions.ShowLongDate = false;
			ProgramOptions.TimeOut = 1000;
			try
			{
				// The flag is stored as the string "True".
				Assert.Equal("True", Registry.CurrentUser.OpenSubKey(@"Software\ZendaRix Company\Market Update").GetValue("SHOWLONG"));
				ProgramOptions.LoadProgramOptions();
				Assert.True(ProgramOptions.ShowLongDate);
				Assert.Equal(2500, ProgramOptions.TimeOut);
			}
			finally
			{
				// Saving the defaults again keeps 2500 out of the registry for later runs.
				ProgramOptions.ShowLongDate = false;
				ProgramOptions.TimeOut = 1000;
				ProgramOptions.SaveProgramOptions();
			}
		}
	}
}
