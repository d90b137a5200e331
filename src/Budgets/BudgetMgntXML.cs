/*
 * Sends the default budget of a new event to the stored procedure spStoreBudgetDefault through
 * ClsSQLHelper and reports the outcome as a bool. Failures are not thrown. They are kept in
 * ErrorFlag and ErrorLog, which ClearErrors resets at the start of each call, so callers read them
 * right after a false result.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Core;

namespace Budgets
{
    public class BudgetMgntXML
    {
        /// <summary>
        /// Before the first call cErrorLog is null, and after ClearErrors it is the empty string,
        /// so test ErrorFlag rather than the log to detect failure.
        /// </summary>
        private bool cErrorFlag;
        private String cErrorLog;

        ClsSQLHelper ocSql = new ClsSQLHelper();

        public void ClearErrors()
        {
            cErrorFlag = false;
            cErrorLog = String.Empty;
        }
        public bool ErrorFlag
        {
            get { return cErrorFlag; }
            set { cErrorFlag = value; }
        }

        public string ErrorLog
        {
            get { return cErrorLog; }
            set { cErrorLog = value; }
        }

        /// <summary>
        /// Stores the default budget of a new event: each default budget category gets its share of the total
        /// </summary>
        public bool StoreBudgetDefault(double vBudget, int vCreatedBy, int vEventId)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spStoreBudgetDefault";
                SqlParameter[] laSqlParam = new SqlParameter[4];
                // Declared as decimal(18,2), so the double budget reaches the procedure as a
                // two-decimal SQL value.
                laSqlParam[0] = new SqlParameter("@Budget", SqlDbType.Decimal);
                laSqlParam[0].Precision = 18;
                laSqlParam[0].Scale = 2;
                laSqlParam[0].Value = vBudget;
                laSqlParam[1] = new SqlParameter("@CreatedBy", SqlDbType.BigInt);
                laSqlParam[1].Value = vCreatedBy;
                laSqlParam[2] = new SqlParameter("@EventId", SqlDbType.BigInt);
                laSqlParam[2].Value = vEventId;
                laSqlParam[3] = new SqlParameter("@CreatedOn", SqlDbType.DateTime);
                // Local time is passed as text to whole seconds, so milliseconds never reach
                // CreatedOn.
                laSqlParam[3].Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception lx)
            {
                // Connection, parameter and procedure errors all end here and nothing is rethrown;
                // ErrorLog then reads "StoreBudgetDefault :" followed by the exception message.
                cErrorFlag = true;
                cErrorLog = "StoreBudgetDefault :" + lx.Message;
                return false;
            }
        }
    }
}
