/*
 * Runs SQL text on one SQL Server connection that opens on first use and stays open across calls
 * until CloseConnection is called.
 */
using System.Data;
using System.Data.SqlClient;

namespace GenericDBManipulation
{
    public class DataFetcher
    {
        private SqlConnection conn;

        public DataFetcher(string strConnection)
        {
            conn = new SqlConnection(strConnection);
        }

        public bool IsConnected
        {
            get { return conn.State == ConnectionState.Open; }
        }

        public object ExecuteScalar(string strSQL, ref int RowsAffected, ref string ErrorMessage)
        {
            return Command(strSQL).ExecuteScalar();
        }

        public void ExecuteQuery(string strSQL, ref int RowsAffected, ref string ErrorMessage)
        {
            RowsAffected = Command(strSQL).ExecuteNonQuery();
        }

        public void CloseConnection()
        {
            conn.Close();
        }

        /// <summary>
        /// Opens the shared connection only when it is not already open, so each later call reuses
        /// it with a new command.
        /// </summary>
        private SqlCommand Command(string strSQL)
        {
            if (!IsConnected)
                conn.Open();
            return new SqlCommand(strSQL, conn);
        }
    }
}
