/*
 * Builds and runs SQL Server commands for the other classes. connString chooses the connection
 * string, and each Execute method passes a command text, its CommandType and optional parameters
 * through CreateCommand. ExecuteNonQuery and ExecuteScalar open and dispose their own connection.
 * ExecuteReader runs on a connection the caller opened, such as one from OpenDatabaseConnection,
 * and leaves closing it to the caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Core
{
    public class ClsSQLHelper
    {
        public string connString()
        {
            // The environment variable wins whenever it is set and non-empty; only a missing or
            // empty value falls back to the built-in local connection string.
            string lcConnection = Environment.GetEnvironmentVariable("MYTDAY_CONNECTION");
            if (String.IsNullOrEmpty(lcConnection))
            {
                lcConnection = "Server=localhost,1433;Database=MyTday;User Id=mytday;Password=mytday;Encrypt=False";
            }
            return lcConnection;
        }

        /// <summary>
        /// Returns an already opened connection that the caller owns and should release through
        /// CloseDatabaseConncetion, which skips null.
        /// </summary>
        public SqlConnection OpenDatabaseConnection()
        {
            SqlConnection curconn = new SqlConnection(connString());
            curconn.Open();
            return curconn;
        }

        public void CloseDatabaseConncetion(SqlConnection vConnection)
        {
            if (vConnection != null)
            {
                vConnection.Close();
            }
        }

        public int ExecuteNonQuery(string vConnString, CommandType vCommandType, string vCommandText, SqlParameter[] vParams)
        {
            using (SqlConnection curconn = new SqlConnection(vConnString))
            {
                curconn.Open();
                // The connection is disposed when the using block ends, so only the affected-row
                // count survives the call.
                return CreateCommand(curconn, vCommandType, vCommandText, vParams).ExecuteNonQuery();
            }
        }

        public object ExecuteScalar(string vConnString, CommandType vCommandType, string vCommandText, SqlParameter[] vParams)
        {
            using (SqlConnection curconn = new SqlConnection(vConnString))
            {
                curconn.Open();
                return CreateCommand(curconn, vCommandType, vCommandText, vParams).ExecuteScalar();
            }
        }

        public SqlDataReader ExecuteReader(SqlConnection vConnection, CommandType vCommandType, string vCommandText, SqlParameter[] vParams)
        {
            // The connection must already be open and must stay open while the reader is read;
            // closing both is left to the caller.
            return CreateCommand(vConnection, vCommandType, vCommandText, vParams).ExecuteReader();
        }

        private SqlCommand CreateCommand(SqlConnection vConnection, CommandType vCommandType, string vCommandText, SqlParameter[] vParams)
        {
            SqlCommand lcCommand = new SqlCommand(vCommandText, vConnection);
            lcCommand.CommandType = vCommandType;
            if (vParams != null)
            {
                // An SqlParameter can belong to only one command's collection at a time, so each
                // call needs freshly created parameter objects. A null array simply means no
                // parameters.
                lcCommand.Parameters.AddRange(vParams);
            }
            return lcCommand;
        }
    }
}
