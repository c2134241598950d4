/*
 * Exports documents of one type from the MySQL database into a tab separated text file. The enum
 * value is both the DocumentTypeID the query filters on and the index into the output file name
 * table. The caller supplies an open connection, and each export runs one joined query over
 * document, detail, material and shop rows. The return value reports success, and resultText holds
 * the reason for a failure.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MySql.Data.MySqlClient;
using POSMySQL.POSControl;

namespace POSInventoryPOROModule
{
    //*** Each value is the DocumentTypeID of that kind in table document
    public enum ExportToMAC5DataType
    {
        TransferDocument = 1,
        SaleDocument = 2,
        ReceiveBranchDocument = 3,
        ExportFranchiseRequest = 4,
        ExportFranchiseTransfer = 5
    }

    public class POSInventoryPOROModule
    {
        /// <summary>
        /// Indexed by the enum value, so slot 0 is unused and the two franchise kinds share one
        /// file name; a new enum member needs a matching entry here.
        /// </summary>
        private static readonly string[] fileNames = { "", "Export_Transfer", "Export_doc_Sale", "Receive_Direct", "Export_Request", "Export_Request" };
        private CDBUtil dbUtil;
        private MySqlConnection conn;
        private int staffId;
        private int defaultInv;
        private int langId;

        /// <summary>
        /// The connection is stored as given and must already be open, because the export neither
        /// opens nor closes it.
        /// </summary>
        public POSInventoryPOROModule(CDBUtil dbUtil, MySqlConnection conn, int staffId, int defaultInv, int langId)
        {
            this.dbUtil = dbUtil;
            this.conn = conn;
            this.staffId = staffId;
            this.defaultInv = defaultInv;
            this.langId = langId;
        }

        /// <summary>
        /// Passes empty batch arrays, which leaves the batch filter out of the query.
        /// </summary>
        public bool ImportExportDataFromMAC5_ExportDataToMAC4ToTextFile(ExportToMAC5DataType dataType, string path, int shopId, DateTime dateFrom, DateTime dateTo, string branchCode, ref string resultText)
        {
            return ImportExportDataFromMAC5_ExportDataToMAC4ToTextFile(dataType, path, shopId, dateFrom, dateTo, new int[0], new int[0], branchCode, ref resultText);
        }

        //*** Writes one tab separated line per document detail of that type, shop and date range, into path + name + ".txt"
        public bool ImportExportDataFromMAC5_ExportDataToMAC4ToTextFile(ExportToMAC5DataType dataType, string path, int shopId, DateTime dateFrom, DateTime dateTo, int[] docBatchId, int[] docBatchShopId, string branchCode, ref string resultText)
        {
            // Pairs batch ids with shop ids by position, so docBatchShopId needs at least as many
            // entries; ids {12} and shops {1} give "(12,1)", and empty arrays give "" and no batch
            // filter.
            string batchPairs = string.Join(",", docBatchId.Select((id, i) => "(" + id + "," + docBatchShopId[i] + ")"));
            string sql = "SELECT d.DocumentNumber, d.DocumentDate, f.ShopCode, t.ShopCode, m.MaterialCode, dd.ProductAmount, dd.ProductPricePerUnit" +
                " FROM document d JOIN docdetail dd ON dd.DocumentID = d.DocumentID AND dd.ShopID = d.ShopID" +
                " JOIN materials m ON m.MaterialID = dd.MaterialID" +
                " LEFT JOIN shop_data f ON f.ShopID = d.FromInvID LEFT JOIN shop_data t ON t.ShopID = d.ToInvID" +
                " WHERE d.DocumentTypeID = @type AND d.ShopID = @shop AND d.DocumentDate BETWEEN @from AND @to" +
                (batchPairs == "" ? "" : " AND (d.DocBatchID, d.DocBatchShopID) IN (" + batchPairs + ")") +
                " ORDER BY d.DocumentDate, d.DocumentID, dd.DocDetailID";
            try
            {
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@type", (int)dataType);
                cmd.Parameters.AddWithValue("@shop", shopId);
                // Only the date parts are sent, and BETWEEN includes both bounds.
                cmd.Parameters.AddWithValue("@from", dateFrom.Date);
                cmd.Parameters.AddWithValue("@to", dateTo.Date);
                List<string> lines = new List<string>();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Invariant culture keeps '.' as the decimal point, and a shop missing
                        // from a left join comes back as DBNull, which formats as an empty field,
                        // e.g. 1\tSA-1\t<date>\tHQ\t\tM001\t2.00\t10.50.
                        lines.Add(string.Format(CultureInfo.InvariantCulture, "{0}\t{1}\t{2:dd/MM/yyyy}\t{3}\t{4}\t{5}\t{6}\t{7}", branchCode,
                            reader[0], reader[1], reader[2], reader[3], reader[4], reader[5], reader[6]));
                    }
                }
                // When there are no rows, no file is written, so an earlier file with that name
                // stays in place.
                if (lines.Count == 0)
                {
                    resultText = "No document found between " + dateFrom.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + " and " + dateTo.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                    return false;
                }
                // path is joined by plain concatenation, so it must end with a separator; an
                // existing file is overwritten.
                File.WriteAllLines(path + fileNames[(int)dataType] + ".txt", lines);
                return true;
            }
            catch (Exception ex)
            {
                // Query errors and file errors alike end here, as a false return with the
                // exception text.
                resultText = ex.Message;
                return false;
            }
        }
    }
}
