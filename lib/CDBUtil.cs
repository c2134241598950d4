using System.Configuration;
using MySql.Data.MySqlClient;

namespace POSMySQL.POSControl
{
    public class CDBUtil
    {
        //*** Opens the database named by the ConnectionString setting in Web.config
        public MySqlConnection EstablishConnection()
        {
            // The caller gets the connection already open and must close it.
            MySqlConnection conn = new MySqlConnection(ConfigurationManager.AppSettings["ConnectionString"]);
            conn.Open();
            return conn;
        }
    }
}
