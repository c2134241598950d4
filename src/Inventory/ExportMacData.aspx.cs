/*
 * An ASP.NET page that lets a staff member pick a date range and export inventory documents as a
 * text file, which is packed into a ZIP archive and sent to the browser by redirect. Page_Load
 * requires a StaffID request parameter, opens the database connection and builds the
 * POSInventoryPOROModule object that every export handler calls; Page_Unload closes that
 * connection. Each export handler clears the export folder, reads both dates from the drop-downs
 * and has the module write the text file. It then zips the file and redirects to the archive, or
 * logs the failure and writes the result text. The transfer and franchise exports also read a JSON
 * batch selection from the posted event argument.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using MySql.Data.MySqlClient;
using POSMySQL.POSControl;
using POSInventoryPOROModule;
using LoggingErrorMessage;
using System.Configuration;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using ComponentAce.Compression.ZipForge;
using ComponentAce.Compression.Archiver;

using System.Web.Script.Serialization;
using System.Web.Configuration;

public partial class Inventory_ExportMacData : System.Web.UI.Page
{
    //********** Encalptulation
    private CDBUtil dbUtil = new CDBUtil();
    /// <summary>
    /// Starts as an unopened connection and is replaced in Page_Load, so conn is never null when
    /// Page_Unload calls Close, even on a request that was redirected to logout.
    /// </summary>
    private MySqlConnection conn = new MySqlConnection();
    private POSInventoryPOROModule.POSInventoryPOROModule posInv;
    /// <summary>
    /// Filled by ref from the module's export call, and written raw into the response by
    /// AlertError.
    /// </summary>
    private string refResultText = "";
    private ZipForge zf;
    private int staffId;
    private int langId;
    /// <summary>
    /// Read from the DBShopID app setting and parsed into defaultInv, which stays 0 if the setting
    /// is missing or not a number.
    /// </summary>
    private string dbShopId = "0";
    private int defaultInv = 0;
    /// <summary>
    /// Physical export folder, set on every request in Page_Load, ending in a separator so that
    /// file names can be appended directly.
    /// </summary>
    private string path = "";
    DateTime exportDateFrom;
    DateTime exportDateTo;

    /// <summary>
    /// Invariant culture, so the year text does not depend on the server's culture calendar.
    /// </summary>
    IFormatProvider dateProvider = System.Globalization.CultureInfo.InvariantCulture;

    /// <summary>
    /// Shape of the JSON that the client posts as the event argument; the field names must match
    /// its keys for JavaScriptSerializer to fill them.
    /// </summary>
    class BatchInfo
    {
        public List<Batch> batchList;
        public bool includeNotBatch;

        /// <summary>
        /// When no argument is posted, the handlers keep a fresh BatchInfo, so the list must exist
        /// for its Count to read 0.
        /// </summary>
        public BatchInfo ()
        {
            batchList = new List<Batch>();
        }

        /// <summary>
        /// A docBatchID and docBatchShopID pair names one batch; the handlers add the pair 0, 0
        /// when includeNotBatch is true.
        /// </summary>
        public class Batch{
            public int docBatchID;
            public int docBatchShopID;
        }
    }


    // **** Page Event Handlers **** 
       
    /// <summary>
    // Render the page for the users browser.
    // </summary>
    // <param name="sender"></param>
    // <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e)
    {
        path = Server.MapPath("MacFile\\Export\\"); // **** For Linux use "/" and for Windows use "\\" 

        // Without a StaffID the request is sent to the logout page and no module is built.
        if (Request.Params.Get("StaffID") != null)
        {
            
			// Defaults are set only on first load, so that a postback keeps the user's choices.
			// The range runs from day 1 to the last day of the current month, for example 29 in
			// February 2024.
			if (!IsPostBack)
			{
				BindDropDownDate();

                ddlDay.SelectedValue = "1";
                ddlDayTo.SelectedValue = DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month).ToString();
                ddlMonth.SelectedValue = DateTime.Now.Month.ToString();
                ddlMonthTo.SelectedValue = DateTime.Now.Month.ToString();
                ddlYear.SelectedValue = DateTime.Now.ToString("yyyy", dateProvider);
                ddlYearTo.SelectedValue = DateTime.Now.ToString("yyyy", dateProvider);


            }

            conn = dbUtil.EstablishConnection();
            // Convert.ToInt16 throws on non-numeric text, but a missing LangID gives 0.
            staffId = Convert.ToInt16(Request.Params.Get("StaffID"));
            langId = Convert.ToInt16(Request.Params.Get("LangID"));
            // Emits a script that sets require_var with staffId and langId for the page's client
            // code; both are numbers, so no quoting is needed.
            Require_var.Text = "<script type=\"text/javascript\"> require_var = {\"staffId\":" + staffId + ", \"langId\":" + langId + "}</script>";
            //**** Get dbShopId From WEB.Config
            try
            {
                // Any failure here is swallowed, leaving defaultInv at 0.
                dbShopId = System.Configuration.ConfigurationSettings.AppSettings["DBShopID"];
                defaultInv = int.Parse(dbShopId);
            }
            catch (Exception)
            {
            }

            // Rebuilt on every request, postbacks included, because page fields do not survive
            // between requests.
            posInv = new POSInventoryPOROModule.POSInventoryPOROModule(dbUtil, conn, staffId, defaultInv, langId);
        }
        else
        {
            Response.Redirect("../Logout.aspx");
        }


    }

    /// <summary>
    /// Must run before Page_Load sets the SelectedValue defaults, so that those values have items
    /// to match.
    /// </summary>
    protected void BindDropDownDate()
    {
        InventoryStockCount.DateDropdownItem.CreateDateDropdownList(ref ddlDay);
        InventoryStockCount.DateDropdownItem.CreateDateDropdownList(ref ddlDayTo);
        InventoryStockCount.DateDropdownItem.CreateMonthDropdownList(ref ddlMonth);
        InventoryStockCount.DateDropdownItem.CreateMonthDropdownList(ref ddlMonthTo);
        InventoryStockCount.DateDropdownItem.CreateYearDropdownList(ref ddlYear);
        InventoryStockCount.DateDropdownItem.CreateYearDropdownList(ref ddlYearTo);
    }

    /// <summary>
    // Page unload event. Release all resources allocated to components used on the page.
    // </summary>
    // <param name="sender"></param>
    // <param name="e"></param>
    protected void Page_Unload(object sender, System.EventArgs e)
    {
        // We should explicitly close the database connection instead of depending on the
        // finalization logic to do it
        conn.Close();
    }

    protected void AlertError()
    {
        Response.Write(refResultText);
    }

            

    //*** A day past the month's end, such as 31 in April, is cut to the month's last day
    private DateTime ExportDate(DropDownList yearList, DropDownList monthList, DropDownList dayList)
    {
        int year = int.Parse(yearList.SelectedValue);
        int month = int.Parse(monthList.SelectedValue);
        // Example: year 2024, month 2, day 31 gives Math.Min(31, 29), which is 29 February 2024.
        return new DateTime(year, month, Math.Min(int.Parse(dayList.SelectedValue), DateTime.DaysInMonth(year, month)));
    }

    //*** Export All Send to Mac5
    protected void ExportTransfer(object sender, EventArgs e)
    {
        // Removes files from any earlier export before the new text file is written and zipped.
        DeleteMacFile();

        exportDateFrom = ExportDate(ddlYear, ddlMonth, ddlDay);
        exportDateTo = ExportDate(ddlYearTo, ddlMonthTo, ddlDayTo);

        //** Requette Data From SErver
        JavaScriptSerializer serializer = new JavaScriptSerializer();
        BatchInfo batch = new BatchInfo();
        // An empty argument means no batch was chosen; the empty list then yields zero-length
        // arrays.
        if (!Request[postEventArgumentID].Equals(""))
        {
            try
            {
                batch = serializer.Deserialize<BatchInfo>(Request[postEventArgumentID]); // => JsonString  เป็น json array
                // Adds the pair 0, 0 so that documents without a batch are included as well. If
                // the JSON is malformed, the empty catch leaves batch as the fresh empty
                // BatchInfo.
                if (batch.includeNotBatch == true)
                {
                    BatchInfo.Batch batch_not = new BatchInfo.Batch();
                    batch_not.docBatchID = 0;
                    batch_not.docBatchShopID = 0;
                    batch.batchList.Add(batch_not);
                }
            }
            catch
            {

            }
        }

        // Parallel arrays: index i pairs an ID with its shop ID. For example, one batch 5 at shop
        // 2 plus includeNotBatch gives batchID [5, 0] and batchShopID [2, 0].
        int[] batchID = new int[batch.batchList.Count];
        int[] batchShopID = new int[batch.batchList.Count];

        if (batch.batchList.Count > 0)
        {
            for (int i = 0; i < batch.batchList.Count(); i++)
            {
                batchID[i] = batch.batchList[i].docBatchID;
                batchShopID[i] = batch.batchList[i].docBatchShopID;
            }
        }

        // ZipFile then looks for path + fileName + ".txt", so the name set below must match the
        // text file the module writes.
        if (posInv.ImportExportDataFromMAC5_ExportDataToMAC4ToTextFile(POSInventoryPOROModule.ExportToMAC5DataType.TransferDocument, path, defaultInv, exportDateFrom, exportDateTo, batchID, batchShopID ,"1", ref refResultText))
        {
            string fileName = "Export_Transfer";

            ZipFile(fileName);

            // The relative URL points at the same MacFile/Export folder that Page_Load mapped into
            // path.
            Response.Redirect("MacFile/Export/" + fileName + ".zip");
        }
        else
        {
            // Logs the module's result text to ../LogFiles, then shows the same text to the user.
            LoggingErrorMessage.LoggingErrorMessage.WriteErrorLog(Server.MapPath("../LogFiles") + Path.DirectorySeparatorChar, "ExportMacData", "ExportRODocument", refResultText);
            AlertError();
        }


    }

    protected void ExportSale(object sender, EventArgs e)
    {
        DeleteMacFile();

        exportDateFrom = ExportDate(ddlYear, ddlMonth, ddlDay);
        exportDateTo = ExportDate(ddlYearTo, ddlMonthTo, ddlDayTo);

        // Sale export uses the overload without batch arrays, so every document in the date range
        // is requested.
        if (posInv.ImportExportDataFromMAC5_ExportDataToMAC4ToTextFile(POSInventoryPOROModule.ExportToMAC5DataType.SaleDocument, path, defaultInv, exportDateFrom, exportDateTo, "1", ref refResultText))
        {
            string fileName = "Export_doc_Sale";

            ZipFile(fileName);

            Response.Redirect("MacFile/Export/" + fileName + ".zip");
        }
        else
        {
            LoggingErrorMessage.LoggingErrorMessage.WriteErrorLog(Server.MapPath("../LogFiles") + Path.DirectorySeparatorChar, "ExportMacData", "ExportSaleDocument", refResultText);
            AlertError();
        }

    }

    protected void ExportROBranch(object sender, EventArgs e)
    {
        DeleteMacFile();

        exportDateFrom = ExportDate(ddlYear, ddlMonth, ddlDay);
        exportDateTo = ExportDate(ddlYearTo, ddlMonthTo, ddlDayTo);

        // Like the sale export, this call passes no batch selection.
        if (posInv.ImportExportDataFromMAC5_ExportDataToMAC4ToTextFile(POSInventoryPOROModule.ExportToMAC5DataType.ReceiveBranchDocument, path, defaultInv, exportDateFrom, exportDateTo, "1", ref refResultText))
        {

            string fileName = "Receive_Direct";

            ZipFile(fileName);

            Response.Redirect("MacFile/Export/" + fileName + ".zip");
        }
        else
        {
            LoggingErrorMessage.LoggingErrorMessage.WriteErrorLog(Server.MapPath("../LogFiles") + Path.DirectorySeparatorChar, "ExportMacData", "ExportROBranchDocument", refResultText);
            AlertError();
        }
    }

    protected void ExportFranchise(object sender, EventArgs e)
    {
        DeleteMacFile();

        exportDateFrom = ExportDate(ddlYear, ddlMonth, ddlDay);
        exportDateTo = ExportDate(ddlYearTo, ddlMonthTo, ddlDayTo);
        ExportToMAC5DataType i_ExportMethod;

        // The radio button picks request or transfer, but both write under the same Export_Request
        // file name.
        if (rdoFranchiseRequest.Checked)
        {
            i_ExportMethod = ExportToMAC5DataType.ExportFranchiseRequest;
        }
        else
        {
            i_ExportMethod = ExportToMAC5DataType.ExportFranchiseTransfer;
        }

        //** Requette Data From SErver
        JavaScriptSerializer serializer = new JavaScriptSerializer();
        BatchInfo batch = new BatchInfo();
        // Same batch parsing as ExportTransfer, including the extra 0, 0 pair for documents
        // without a batch.
        if (!Request[postEventArgumentID].Equals(""))
        {
            try
            {
                batch = serializer.Deserialize<BatchInfo>(Request[postEventArgumentID]); // => JsonString  เป็น json array
                if (batch.includeNotBatch == true)
                {
                    BatchInfo.Batch batch_not = new BatchInfo.Batch();
                    batch_not.docBatchID = 0;
                    batch_not.docBatchShopID = 0;

                    batch.batchList.Add(batch_not);
                }
            }
            catch
            {

            }
        }

        int[] batchID = new int[batch.batchList.Count];
        int[] batchShopID = new int[batch.batchList.Count];

        if (batch.batchList.Count > 0)
        {
            for (int i = 0; i < batch.batchList.Count(); i++)
            {
                batchID[i] = batch.batchList[i].docBatchID;
                batchShopID[i] = batch.batchList[i].docBatchShopID;
            }
        }

        // The selected franchise type is passed along with the batch arrays built above.
        if (posInv.ImportExportDataFromMAC5_ExportDataToMAC4ToTextFile(i_ExportMethod, path, defaultInv, exportDateFrom, exportDateTo, batchID, batchShopID, "1", ref refResultText))
        {
            string fileName = "Export_Request";

            ZipFile(fileName);

            Response.Redirect("MacFile/Export/" + fileName + ".zip");
        }
        else
        {
            LoggingErrorMessage.LoggingErrorMessage.WriteErrorLog(Server.MapPath("../LogFiles") + Path.DirectorySeparatorChar, "ExportMacData", "ExportFranchiseDocument", refResultText);
            AlertError();
        }
    }

    /// <summary>
    /// Packs the single text file into path + fileName + ".zip". On an exception it logs ex.Message
    /// and writes the current refResultText, and the caller still redirects to the archive.
    /// </summary>
    protected void ZipFile(string fileName)
    {
        try
        {
            zf = new ZipForge();
            zf.FileName = path + fileName + ".zip";
            // AES-128 is the encryption algorithm set for entries added to this archive.
            zf.EncryptionAlgorithm = EncryptionAlgorithm.Aes128;
            zf.Options.Recurse = false;

            // FileMode.Create makes a new archive and overwrites one of the same name.
            zf.OpenArchive(System.IO.FileMode.Create);

            // With BaseDir set to the export folder, the entry is stored under its file name
            // alone, without the folder path.
            zf.BaseDir = path;
            zf.AddFiles(path + fileName + ".txt");

            zf.CloseArchive();
        }
        catch (System.Exception ex)
        {
            LoggingErrorMessage.LoggingErrorMessage.WriteErrorLog(Server.MapPath("../LogFiles") + Path.DirectorySeparatorChar, "ExportMacData", "ZipFile", ex.Message);
            AlertError();
        }
    }

    /// <summary>
    /// Deletes every .txt and then every .zip file in the export folder, whatever export produced
    /// them.
    /// </summary>
    private void DeleteMacFile()
    {
        DirectoryInfo dir = new DirectoryInfo(path);
        FileInfo[] files = dir.GetFiles("*.txt");

        foreach (FileInfo file in files)
            file.Delete();

        files = dir.GetFiles("*.zip");

        foreach (FileInfo file in files)
            file.Delete();


    }
}
