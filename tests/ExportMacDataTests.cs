/*
 * Drives the export page over HTTP as a WebForms postback: each post first fetches the page for
 * its view state, names the clicked button in __EVENTTARGET and passes batch choices as JSON in
 * __EVENTARGUMENT. A successful export ends at a zip address after redirects, and its single text
 * entry is checked against the documents the database holds for the current month. For empty
 * ranges, the tests check the message shown on the page and the one written to the error log.
 */
using System.IO.Compression;
using System.Text.RegularExpressions;
using Xunit;

//*** Talks to the site that make test starts, as a browser posts the page
public class ExportMacDataTests
{
    const string PageUrl = "http://127.0.0.1:8080/Inventory/ExportMacData.aspx?StaffID=1&LangID=1";
    static readonly HttpClient client = new HttpClient();
    /// <summary>
    /// These are the first and last day of the current month; for a 30 day month, the first of the
    /// next month minus one day gives day 30.
    /// </summary>
    static readonly DateTime first = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
    static readonly DateTime last = first.AddMonths(1).AddDays(-1);

    /// <summary>
    /// dayTo replaces the day-to value, which lets a test send a day that the month does not have.
    /// </summary>
    static async Task<HttpResponseMessage> Post(string target, string argument, DateTime from, DateTime to, string franchise = "rdoFranchiseRequest", string dayTo = null)
    {
        string page = await client.GetStringAsync(PageUrl);
        var form = new Dictionary<string, string>
        {
            ["__VIEWSTATE"] = Regex.Match(page, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value,
            ["__EVENTTARGET"] = target, ["__EVENTARGUMENT"] = argument, ["franchise"] = franchise,
            ["ddlDay"] = from.Day.ToString(), ["ddlMonth"] = from.Month.ToString(), ["ddlYear"] = from.Year.ToString(),
            ["ddlDayTo"] = dayTo ?? to.Day.ToString(), ["ddlMonthTo"] = to.Month.ToString(), ["ddlYearTo"] = to.Year.ToString(),
        };
        // HttpClient follows redirects, so the response's RequestUri is the final address, which
        // the callers check.
        return await client.PostAsync(PageUrl, new FormUrlEncodedContent(form));
    }

    //*** Posts an export of the current month and returns the lines of the one text file in the zip it downloads
    static async Task<string[]> Export(string target, string argument, string entryName, string franchise = "rdoFranchiseRequest")
    {
        HttpResponseMessage response = await Post(target, argument, first, last, franchise);
        Assert.EndsWith(entryName + ".zip", response.RequestMessage!.RequestUri!.AbsolutePath);
        var zip = new ZipArchive(await response.Content.ReadAsStreamAsync());
        Assert.Equal(entryName + ".txt", Assert.Single(zip.Entries).FullName);
        // Splitting on Environment.NewLine matches the line ends that File.WriteAllLines writes
        // when the site and the tests run on the same platform.
        return new StreamReader(zip.Entries[0].Open()).ReadToEnd().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
    }

    static string[] Numbers(string[] lines)
    {
        // Field 1 is the document number, because field 0 holds the branch code.
        return lines.Select(line => line.Split('\t')[1]).ToArray();
    }

    [Fact]
    public async Task OpenPageSelectsTheCurrentMonthAndLogsOutWithoutStaff()
    {
        string page = await client.GetStringAsync(PageUrl);
        Assert.Matches("name=\"ddlDay\"[^>]*>\\s*<option selected=\"selected\" value=\"1\">", page);
        Assert.Contains("<option selected=\"selected\" value=\"" + last.Day + "\">", page);
        // Without LangID, the page renders langId as 0.
        Assert.Contains("require_var = {\"staffId\":1, \"langId\":0}", await client.GetStringAsync("http://127.0.0.1:8080/Inventory/ExportMacData.aspx?StaffID=1"));
        HttpResponseMessage response = await client.GetAsync("http://127.0.0.1:8080/Inventory/ExportMacData.aspx");
        Assert.EndsWith("/Logout.aspx", response.RequestMessage!.RequestUri!.AbsolutePath);
    }

    [Fact]
    public async Task ExportTransferKeepsTheChosenBatchesAndDocumentsWithoutBatch()
    {
        string[] lines = await Export("btnTransfer", "{\"batchList\":[{\"docBatchID\":12,\"docBatchShopID\":1}],\"includeNotBatch\":true}", "Export_Transfer");
        // TR-1 appears twice because the file has one line per detail row.
        Assert.Equal(new[] { "TR-1", "TR-1", "TR-2" }, Numbers(lines));
        Assert.Equal("1\tTR-1\t" + first.ToString("dd/MM/yyyy") + "\tHQ\tBR2\tM001\t2.00\t10.50", lines[0]);
    }

    [Fact]
    public async Task ExportSaleLeavesTheMissingShopEmpty()
    {
        string[] lines = await Export("btnSale", "", "Export_doc_Sale");
        Assert.Equal("1\tSA-1\t" + first.ToString("dd/MM/yyyy") + "\tHQ\t\tM001\t2.00\t10.50", Assert.Single(lines));
    }

    [Fact]
    public async Task ExportROBranch()
    {
        Assert.Equal(new[] { "RB-1" }, Numbers(await Export("btnROBranch", "", "Receive_Direct")));
    }

    [Theory]
    [InlineData("rdoFranchiseRequest", "FR-1")]
    [InlineData("rdoFranchiseTransfer", "FT-1")]
    public async Task ExportFranchiseOfTheChosenKind(string franchise, string number)
    {
        // Both franchise kinds write to the same Export_Request file name.
        Assert.Equal(new[] { number }, Numbers(await Export("btnFranchise", "{\"batchList\":[{\"docBatchID\":12,\"docBatchShopID\":1}]}", "Export_Request", franchise)));
    }

    [Fact]
    public async Task ExportOfARangeWithoutDocumentsShowsAndLogsTheReason()
    {
        HttpResponseMessage response = await Post("btnSale", "", first.AddYears(-1), last.AddYears(-1));
        string reason = "No document found between " + first.AddYears(-1).ToString("dd/MM/yyyy");
        Assert.Contains(reason, await response.Content.ReadAsStringAsync());
        // The log file is read from the site's LogFiles folder, four levels up from the test
        // output directory.
        Assert.Contains(reason, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "../../../../src/LogFiles/ErrorLog.txt")));
        // Day 31 of a 30 day month comes back in the message as the last day of that month.
        response = await Post("btnSale", "", new DateTime(2020, 4, 1), new DateTime(2020, 4, 1), dayTo: "31");
        Assert.Contains("No document found between 01/04/2020 and 30/04/2020", await response.Content.ReadAsStringAsync());
    }
}
