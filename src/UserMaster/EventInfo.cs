/*
 * Creates an event and seeds its related records through a fixed chain of calls on one database
 * helper and one budget helper, and also reads, updates and logs event rows. Failures are not
 * thrown to callers: each public method first clears the error state, turns any failed step into
 * an exception, and in its catch sets ErrorFlag and a prefixed ErrorLog. The two store methods run
 * the same steps in the same order, and each step depends on ids found by the steps before it.
 * They differ only in output: StoreEventInfo returns JSON text with a Success field, while
 * StoreEventInfoTable returns a one-row table, or null on failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using UserMaster;
using Jayrock.Json.Conversion;

using Budgets;

namespace UserMaster
{
    public class EventInfo
    {
        /// <summary>
        /// Hold the outcome of the most recent public call on this instance, so callers should read
        /// them right after the call they care about.
        /// </summary>
        private bool cErrorFlag;
        private String cErrorLog;

        /// <summary>
        /// Shared by every method here. After a failed helper call, its ErrorLog becomes the
        /// exception message, so the reported text is whatever that helper last recorded.
        /// </summary>
        UserDBHelper ocUADB = new UserDBHelper();

        /// <summary>
        /// Called first by each public method so that a failure left over from an earlier call is
        /// not reported for a later, successful one.
        /// </summary>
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
        /// Used only for the default budget step at the end of the two store methods; the
        /// constructor creates it.
        /// </summary>
        BudgetMgntXML ocBudget = null;

        public EventInfo()
        {
            ocBudget = new BudgetMgntXML();
        }

        /// <summary>
        /// Steps run strictly in order, because later steps need the event id and the event master
        /// id that earlier steps look up. The first failed step stops the chain.
        /// </summary>
        public string StoreEventInfo(string vEventName, DateTime vEventDate, double vEventBudget, int vCreatedBy, string vOccName, int vEventTypeId)
        {
            try
            {
                ClearErrors();
                // Captured once and reused for the event insert, the event master insert and its
                // lookup, and every task. GetEventMasterId matches on this exact value, so a fresh
                // DateTime.Now there could fail to find the row just stored.
                DateTime lc = DateTime.Now;
                bool lResult = ocUADB.StoreEventInfo(vEventName, vEventDate.Date, vEventBudget, vCreatedBy, vOccName, vEventTypeId, lc);
                if (!lResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                // The insert does not return an id, so the new event is found again by the same
                // name, date, budget, occasion and type just stored; zero counts as not found.
                int lWedId = ocUADB.GetEventInfoId(vEventName, vEventDate.Date, vEventBudget, vOccName, vEventTypeId);
                if (lWedId == 0)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                // Only a null result is treated as failure; the rows returned are not inspected,
                // and the role is stored next either way.
                DataTable ldtCheckUser = ocUADB.CheckUserEventRole(lWedId, vCreatedBy);
                if (ldtCheckUser == null)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                // Gives the creator role id 1 on the new event.
                bool lfResult = ocUADB.StoreUserRole(vCreatedBy, 1, lWedId);
                if (!lfResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                DataTable ldtUserDetailsCC = ocUADB.GetUserDetailsByUserId(vCreatedBy);
                if (ldtUserDetailsCC == null)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                String lvFirstName = String.Empty;
                String lvLastName = String.Empty;
                String lvUserAddress = String.Empty;
                int lvGenderId = 0;
                int lvInvitationStatus = 0;
                int lvAdultStatus = 0;
                String lvDialingCode = String.Empty;

                // Keeps the values of the last row. With no rows, the empty strings and zeros
                // above are passed on. A DBNull in GenderId or AdultStatus makes Convert.ToInt32
                // throw, which ends in the catch below.
                foreach (DataRow row in ldtUserDetailsCC.Rows)
                {
                    lvFirstName = Convert.ToString(row["FirstName"]);
                    lvLastName = Convert.ToString(row["LastName"]);
                    lvUserAddress = Convert.ToString(row["UserAddress"]);
                    lvGenderId = Convert.ToInt32(row["GenderId"]);
                    lvInvitationStatus = Convert.ToInt32(row["InvitationStatus"]);
                    lvAdultStatus = Convert.ToInt32(row["AdultStatus"]);
                    lvDialingCode = Convert.ToString(row["DialingCode"]);
                }

                // Adds the creator as a guest of their own event; vCreatedBy is passed both as the
                // guest's user id and as the user creating the row.
                bool lcCCResult = ocUADB.StoreEventGuest(vCreatedBy, lWedId, lvFirstName,
                                            lvLastName, lvUserAddress, lvGenderId,
                                            lvAdultStatus, vCreatedBy, lvDialingCode);
                if (!lcCCResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                // The same fixed value goes to both StoreEventMaster and GetEventMasterId, so the
                // lookup's arguments match the stored row exactly.
                DateTime lcclDateTime = new DateTime(1900, 1, 1, 0, 0, 0);
                bool lccResult = ocUADB.StoreEventMaster(0, vEventDate.Date, lcclDateTime, vOccName, "", vCreatedBy, lc, lWedId);
                if (!lccResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                bool lccResult1 = ocUADB.StoreUserEvent(vCreatedBy, lWedId, 0, 0, 0);
                if (!lccResult1)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                // Repeats the exact arguments of StoreEventMaster to find its id, because the
                // insert reports only success.
                int lvEventMasterId = ocUADB.GetEventMasterId(0, vEventDate.Date, lcclDateTime, vOccName, "", vCreatedBy, lc, lWedId);
                if (lvEventMasterId == 0)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                // Records a default attendance entry for the creator against the event master row
                // just found.
                bool lcggResult = ocUADB.StoreGuestEventDefAtten(lvEventMasterId, vCreatedBy, 0);
                if (!lcggResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                DataTable ldtList = ocUADB.GetTaskListDefault();
                if (ldtList == null)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                // Each default task gets a due date of TaskDays before the event. For example,
                // with the event 10 days away and TaskDays 30, that date is 20 days in the past,
                // so it is moved to today.
                foreach (DataRow drwlist in ldtList.Rows)
                {
                    int lvTaskId = Convert.ToInt32(drwlist["TaskId"]);
                    int lvDays = Convert.ToInt32(drwlist["TaskDays"]);
                    String lvTaskName = Convert.ToString(drwlist["TaskName"]);
                    int lvCategoryId = Convert.ToInt32(drwlist["CategoryId"]);

                    // AddDays keeps the time of day of vEventDate. Only a clamped date becomes
                    // midnight.
                    DateTime dDueDate = vEventDate.AddDays(-lvDays);

                    // Compares whole days, so a due date that falls earlier today is not clamped.
                    if (dDueDate.Date < lc.Date)
                    {
                        dDueDate = lc.Date;
                    }

                    DateTime dReminderDate = new DateTime(1900, 1, 1, 0, 0, 0);

                    bool lvResult = ocUADB.StoreTaskMgnt(lvTaskName, 0, dDueDate, lvCategoryId, "", vCreatedBy, 0, vCreatedBy, lc, lWedId, dReminderDate, lvTaskId);
                    if (!lvResult)
                    {
                        throw new Exception(ocUADB.ErrorLog);
                    }

                }

                // A failure here is reported with the budget helper's ErrorLog, not the database
                // helper's.
                bool cBudgetResult = ocBudget.StoreBudgetDefault(vEventBudget, vCreatedBy, lWedId);
                if (!cBudgetResult)
                {
                    throw new Exception(ocBudget.ErrorLog);
                }

                // Success "1" with data holding the event info id and OccId holding the event
                // master id, all as strings.
                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add("Success", "1");
                dict.Add("data", Convert.ToString(lWedId));
                dict.Add("OccId", Convert.ToString(lvEventMasterId));
                return giveJson(dict);
            }
            catch (Exception lx)
            {
                // The message prefix "StoreWeddingInfo :" is what callers see in ErrorLog and in
                // data. Success "0" puts the message in data, so callers must check Success before
                // reading data as an id.
                cErrorFlag = true;
                cErrorLog = "StoreWeddingInfo :" + lx.Message;
                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add("Success", "0");
                dict.Add("data", cErrorLog);
                return giveJson(dict);
            }
        }

        /// <summary>
        /// Runs the same chain as StoreEventInfo with the same order and checks. On success it
        /// returns a table instead of JSON; on failure it returns null and sets ErrorLog with the
        /// "StoreEventInfoTable :" prefix.
        /// </summary>
        public DataTable StoreEventInfoTable(string vEventName, DateTime vEventDate, double vEventBudget, int vCreatedBy, string vOccName, int vEventTypeId)
        {
            try
            {
                ClearErrors();
                DateTime lc = DateTime.Now;
                bool lResult = ocUADB.StoreEventInfo(vEventName, vEventDate.Date, vEventBudget, vCreatedBy, vOccName, vEventTypeId, lc);
                if (!lResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                int lWedId = ocUADB.GetEventInfoId(vEventName, vEventDate.Date, vEventBudget, vOccName, vEventTypeId);
                if (lWedId == 0)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                DataTable ldtCheckUser = ocUADB.CheckUserEventRole(lWedId, vCreatedBy);
                if (ldtCheckUser == null)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                bool lfResult = ocUADB.StoreUserRole(vCreatedBy, 1, lWedId);
                if (!lfResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                DataTable ldtUserDetailsCC = ocUADB.GetUserDetailsByUserId(vCreatedBy);
                if (ldtUserDetailsCC == null)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                String lvFirstName = String.Empty;
                String lvLastName = String.Empty;
                String lvUserAddress = String.Empty;
                int lvGenderId = 0;
                int lvInvitationStatus = 0;
                int lvAdultStatus = 0;
                String lvDialingCode = String.Empty;

                foreach (DataRow row in ldtUserDetailsCC.Rows)
                {
                    lvFirstName = Convert.ToString(row["FirstName"]);
                    lvLastName = Convert.ToString(row["LastName"]);
                    lvUserAddress = Convert.ToString(row["UserAddress"]);
                    lvGenderId = Convert.ToInt32(row["GenderId"]);
                    lvInvitationStatus = Convert.ToInt32(row["InvitationStatus"]);
                    lvAdultStatus = Convert.ToInt32(row["AdultStatus"]);
                    lvDialingCode = Convert.ToString(row["DialingCode"]);
                }

                bool lcCCResult = ocUADB.StoreEventGuest(vCreatedBy, lWedId, lvFirstName,
                                            lvLastName, lvUserAddress, lvGenderId,
                                            lvAdultStatus, vCreatedBy, lvDialingCode);
                if (!lcCCResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                DateTime lcclDateTime = new DateTime(1900, 1, 1, 0, 0, 0);
                bool lccResult = ocUADB.StoreEventMaster(0, vEventDate.Date, lcclDateTime, vOccName, "", vCreatedBy, lc, lWedId);
                if (!lccResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                bool lccResult1 = ocUADB.StoreUserEvent(vCreatedBy, lWedId, 0, 0, 0);
                if (!lccResult1)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                int lvEventMasterId = ocUADB.GetEventMasterId(0, vEventDate.Date, lcclDateTime, vOccName, "", vCreatedBy, lc, lWedId);
                if (lvEventMasterId == 0)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                bool lcggResult = ocUADB.StoreGuestEventDefAtten(lvEventMasterId, vCreatedBy, 0);
                if (!lcggResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                DataTable ldtList = ocUADB.GetTaskListDefault();
                if (ldtList == null)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                foreach (DataRow drwlist in ldtList.Rows)
                {
                    int lvTaskId = Convert.ToInt32(drwlist["TaskId"]);
                    int lvDays = Convert.ToInt32(drwlist["TaskDays"]);
                    String lvTaskName = Convert.ToString(drwlist["TaskName"]);
                    int lvCategoryId = Convert.ToInt32(drwlist["CategoryId"]);

                    DateTime dDueDate = vEventDate.AddDays(-lvDays);

                    if (dDueDate.Date < lc.Date)
                    {
                        dDueDate = lc.Date;
                    }

                    DateTime dReminderDate = new DateTime(1900, 1, 1, 0, 0, 0);

                    bool lvResult = ocUADB.StoreTaskMgnt(lvTaskName, 0, dDueDate, lvCategoryId, "", vCreatedBy, 0, vCreatedBy, lc, lWedId, dReminderDate, lvTaskId);
                    if (!lvResult)
                    {
                        throw new Exception(ocUADB.ErrorLog);
                    }

                }

                bool cBudgetResult = ocBudget.StoreBudgetDefault(vEventBudget, vCreatedBy, lWedId);
                if (!cBudgetResult)
                {
                    throw new Exception(ocBudget.ErrorLog);
                }

                // Columns added by name alone are string-typed, so Rows.Add stores both int ids as
                // their text, such as "42".
                DataTable ldtOut = new DataTable();
                ldtOut.Columns.Add("data");
                ldtOut.Columns.Add("OccId");
                ldtOut.Rows.Add(lWedId, lvEventMasterId);
                return ldtOut;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "StoreEventInfoTable :" + lx.Message;
                return null;
            }
        }

        /// <summary>
        /// To Convert an object to Json Format
        /// </summary>
        /// <param name="convertme"></param>
        /// <returns></returns>
        private string giveJson(object convertme)
        {
            string finalstring;

            // Jayrock exports the string dictionary as a flat JSON object, one member per key in
            // the order added.
            finalstring = JsonConvert.ExportToString(convertme);

            return finalstring;
        }

        /// <summary>
        /// Returns the helper's table unchanged. Null means failure, with the reason in ErrorLog.
        /// </summary>
        public DataTable GetEventInfo(int vEventId)
        {
            try
            {
                ClearErrors();
                DataTable ldtList = ocUADB.GetEventInfo(vEventId);
                if (ldtList == null)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return ldtList;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "GetEventInfo :" + lx.Message;
                return null;
            }
        }

        /// <summary>
        /// Passes vWeddingDate with its time of day, unlike StoreEventInfolog, which truncates it.
        /// Returns false on failure, with the reason in ErrorLog under the "UpdateWeddingInfo :"
        /// prefix.
        /// </summary>
        public bool UpdateEventInfo(int vWedInfoId, string vWeddingName, DateTime vWeddingDate, double vWeddingBudget, int vUpdtaedBy, int vEventTypeId)
        {
            try
            {
                ClearErrors();
                bool lResult = ocUADB.UpdateEventInfo(vWedInfoId,vWeddingName, vWeddingDate, vWeddingBudget, vUpdtaedBy, vEventTypeId);
                if (!lResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return true;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "UpdateWeddingInfo :" + lx.Message;
                return false;
            }
        }
        /// <summary>
        /// Truncates the date to midnight before storing. Returns false on failure, with ErrorLog
        /// set under the "StoreEventInfolog :" prefix.
        /// </summary>
        public bool StoreEventInfolog(int vWedInfoId, string vWeddingName, DateTime vWeddingDate, double vWeddingBudget, int vCreatedBy, int vEventTypeId)
        {
            try
            {
                ClearErrors();

                bool lResult = ocUADB.StoreEventInfolog(vWedInfoId, vWeddingName, vWeddingDate.Date, vWeddingBudget, vCreatedBy, vEventTypeId);
                if (!lResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return true;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "StoreEventInfolog :" + lx.Message;
                return false;
            }
        }
    }
}
