/*
 * Wraps the user data helper UserDBHelper for storing users, checking OTPs and passwords, and many
 * single lookups and updates, turning its results into return values plus an error state. Each
 * public method calls ClearErrors and makes one or more helper calls. A failed helper result
 * (false, null, 0 or the helper's ErrorFlag) becomes an exception carrying the helper's ErrorLog,
 * whose catch sets ErrorFlag, prefixes ErrorLog with the method name and returns 0, null, false or
 * an empty string. The flows share ActivateUser and GetUserKey, which throw rather than catch, and
 * multi-step methods stop at the first failure without undoing earlier steps.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Jayrock.Json.Conversion;

namespace UserMaster
{
    public class UserDetails
    {
        /// <summary>
        /// These hold the result of the last public call on this instance. ErrorLog is null until
        /// the first call and empty after ClearErrors, so test ErrorFlag to tell success from
        /// failure. MobileOTPGenrate is the one case that fills ErrorLog without setting ErrorFlag.
        /// </summary>
        private bool cErrorFlag;
        private String cErrorLog;

        /// <summary>
        /// One helper serves every call on this instance. Its ErrorLog, and for calls whose false
        /// or empty result is a valid answer also its ErrorFlag, is read right after each call, so
        /// the message passed on is what the helper recorded for that call.
        /// </summary>
        UserDBHelper ocUADB = new UserDBHelper();

        /// <summary>
        /// Called first by every public method that has a try block, so a caller sees only the
        /// errors of its latest call; the public setters also let a caller set or reset them
        /// directly.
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
        /// To Convert an object to Json Format
        /// </summary>
        private string giveJson(object convertme)
        {
            // Used by the two OTP checks that answer in JSON. A Dictionary<string,string> becomes
            // a JSON object whose values are all strings, so ids go out as "0" or "42", not as
            // numbers.
            return JsonConvert.ExportToString(convertme);
        }

        /// <summary>
        /// Stores a new user (master, details, OTP and password) and returns its id; where vNonUserId is not 0,
        /// the guest entries of that non-user pass to the new user
        /// </summary>
        public int StoreUser(string vPhoneNumber, int vUserStatus, string vUserEmail, string vHashKey, int vValidStatus,
            string vFirstName, string vLastName, string vUserAddress, int vGenderId, DateTime vDOB, int vInvitationStatus,
            int vParentId, int vCreatedBy, string vOTP, int vAdultStatus, string vDialingCode, string vPassword, int vNonUserId)
        {
            try
            {
                ClearErrors();
                // Step one stores the master row. No id comes back from it, so the next step looks
                // the new user up by the same five values.
                bool lResult = ocUADB.StoreUserMaster(vPhoneNumber, vUserStatus, vUserEmail, vHashKey, vValidStatus);
                if (!lResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                // Only 0 counts as failure here, and every later step is keyed on the id found.
                int lUserId = ocUADB.GetUserId(vPhoneNumber, vUserStatus, vUserEmail, vHashKey, vValidStatus);
                if (lUserId == 0)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                // The creation time is the local clock of the machine running this code, while
                // vCreatedBy comes from the caller.
                bool lDetailResult = ocUADB.StoreUserDetails(lUserId, vFirstName, vLastName, vUserAddress, vGenderId, vDOB,
                    vInvitationStatus, vParentId, vCreatedBy, DateTime.Now, vAdultStatus, vDialingCode);
                if (!lDetailResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                bool lOTPResult = ocUADB.StoreUserOTP(lUserId, vOTP);
                if (!lOTPResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                bool lPasswordResult = ocUADB.StoreUserPassword(lUserId, vPassword);
                if (!lPasswordResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                // With vNonUserId 0 the transfer is skipped. Otherwise each type row of that
                // non-user leads to one UpdateGuestOrCompType call; for example, rows with
                // UserType 1 and 3 give two calls, passing 1,1 and then 3,3 together with the new
                // id.
                if (vNonUserId != 0)
                {
                    DataTable ldtTypes = ocUADB.GetUserTypes(vNonUserId);
                    // A null table is a failure, while an empty one only means there is nothing to
                    // transfer.
                    if (ldtTypes == null)
                    {
                        throw new Exception(ocUADB.ErrorLog);
                    }

                    foreach (DataRow row in ldtTypes.Rows)
                    {
                        int lvUserType = Convert.ToInt32(row["UserType"]);
                        bool lTypeResult = ocUADB.UpdateGuestOrCompType(vNonUserId, lvUserType, lvUserType, lUserId);
                        if (!lTypeResult)
                        {
                            throw new Exception(ocUADB.ErrorLog);
                        }
                    }
                }
                return lUserId;
            }
            catch (Exception lx)
            {
                // Any failed step lands here and 0 is returned, but earlier helper calls are not
                // undone. For example, if StoreUserPassword fails, the master, details and OTP
                // calls have already run.
                cErrorFlag = true;
                cErrorLog = "StoreUser :" + lx.Message;
                return 0;
            }
        }

        /// <summary>
        /// Stores a new OTP for a registered mobile number; returns its UserId and Email
        /// </summary>
        public DataTable MobileOTPGenrate(string vMobileNumber, string vOTP, string vDialingCode)
        {
            try
            {
                ClearErrors();
                DataTable ldtUser = ocUADB.GetUIdMobNo(vMobileNumber, vDialingCode);
                if (ldtUser == null)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                // An unregistered number is not an error: ErrorFlag stays false, ErrorLog gets a
                // message and null is returned. A failure also returns null, so callers tell the
                // two apart by ErrorFlag.
                if (ldtUser.Rows.Count == 0)
                {
                    cErrorLog = "Mobile number is not registered";
                    return null;
                }

                // If the number matches more than one row, only the first row's UserId is used.
                int lUserId = Convert.ToInt32(ldtUser.Rows[0]["UserId"]);
                // The invalidation runs before the new OTP is stored, so it cannot apply to the
                // OTP stored just after it.
                bool lResult = ocUADB.UpdateUserOTPInValid(lUserId);
                if (!lResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                bool lOTPResult = ocUADB.StoreUserOTP(lUserId, vOTP);
                if (!lOTPResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                // The lookup table itself is returned, so callers get every column GetUIdMobNo
                // selected, not just the id.
                return ldtUser;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "MobileOTPGenrate :" + lx.Message;
                return null;
            }
        }

        /// <summary>
        /// Checks the OTP of a mobile number: one row UserId, HashKey, RoleId when it is right, none when not
        /// </summary>
        public DataTable MobileOTPVerify(string vMobileNumber, string vOTP, string vDialingCode)
        {
            try
            {
                ClearErrors();
                DataTable ldtUser = ocUADB.GetUIdMobNo(vMobileNumber, vDialingCode);
                if (ldtUser == null)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                // The loop keeps the last row's UserId, so rows 5 then 9 give 9, and with no rows
                // the id stays 0. That 0 is still passed to UserOTPVerify, so an unregistered
                // number is judged by the helper rather than rejected here.
                int lUserId = 0;
                foreach (DataRow row in ldtUser.Rows)
                {
                    lUserId = Convert.ToInt32(row["UserId"]);
                }

                bool lVerified = ocUADB.UserOTPVerify(lUserId, vOTP);
                // False from UserOTPVerify is a valid wrong-OTP answer, so failure is detected
                // through the helper's ErrorFlag instead of the return value.
                if (ocUADB.ErrorFlag)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                // Only a right OTP leads to further calls; a wrong one goes straight to GetUserKey
                // with false.
                if (lVerified)
                {
                    ActivateUser(lUserId);
                }
                // lVerified picks the shape of the result: one row for a right OTP, the three
                // columns with no rows for a wrong one, and null for a failure anywhere.
                return GetUserKey(lUserId, lVerified);
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "MobileOTPVerify :" + lx.Message;
                return null;
            }
        }

        /// <summary>
        /// Checks the password of an email: one row UserId, HashKey, RoleId when it is right, none when not
        /// </summary>
        public DataTable UserPasswordVerify(string vEmail, string vPassword)
        {
            try
            {
                ClearErrors();
                DataTable ldtUser = ocUADB.GetUserIdByEmail(vEmail);
                if (ldtUser == null)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                int lUserId = 0;
                // The same last-row rule as in MobileOTPVerify applies; an unknown email leaves
                // lUserId at 0 for CheckUserPassword to judge.
                foreach (DataRow row in ldtUser.Rows)
                {
                    lUserId = Convert.ToInt32(row["UserId"]);
                }

                bool lVerified = ocUADB.CheckUserPassword(lUserId, vPassword);
                if (ocUADB.ErrorFlag)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                // Unlike MobileOTPVerify, a right password changes no state here; it only reads
                // the hash key and role.
                return GetUserKey(lUserId, lVerified);
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "UserPasswordVerify :" + lx.Message;
                return null;
            }
        }

        /// <summary>
        /// Checks the sign-up OTP; a right one makes the user active and stores its email, names and password
        /// </summary>
        public string UserOTPVerify(int vUserId, string vOTP, string vUserEmail, string vFirstName, string vLastName, int vCreatedBy, string vPassword)
        {
            try
            {
                ClearErrors();
                bool lVerified = ocUADB.UserOTPVerify(vUserId, vOTP);
                // A wrong OTP is a normal false result, so only the helper's ErrorFlag counts as a
                // failure.
                if (ocUADB.ErrorFlag)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                Dictionary<string, string> dict = new Dictionary<string, string>();
                // A wrong OTP still returns JSON, with success "0", the message in Data, UserId
                // "0" and an empty HashKey. An exception instead returns an empty string with
                // ErrorFlag set, so callers must handle both shapes.
                if (!lVerified)
                {
                    dict.Add("success", "0");
                    dict.Add("Data", "OTP is not valid");
                    dict.Add("UserId", "0");
                    dict.Add("HashKey", "");
                    dict.Add("RoleId", "0");
                    return giveJson(dict);
                }

                // Activation runs before the email, names and password are stored. If one of those
                // later calls fails, UpdateUserOTPInValid and ChangeUserStatus have already run,
                // yet the caller receives an empty string.
                ActivateUser(vUserId);

                bool lEmailResult = ocUADB.UpdateUserEmail(vUserId, vUserEmail);
                if (!lEmailResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                bool lNameResult = ocUADB.UpdateFirstLastNameUserDetails(vUserId, vFirstName, vLastName);
                if (!lNameResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                bool lPasswordResult = ocUADB.StoreUserPassword(vUserId, vPassword);
                if (!lPasswordResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                // GetUserKey with true either adds exactly one row or throws, so Rows[0] is always
                // present below. On success the JSON carries success "1", an empty Data, UserId
                // such as "42" and that user's HashKey and RoleId.
                DataTable ldtKey = GetUserKey(vUserId, true);
                dict.Add("success", "1");
                dict.Add("Data", "");
                dict.Add("UserId", Convert.ToString(vUserId));
                dict.Add("HashKey", Convert.ToString(ldtKey.Rows[0]["HashKey"]));
                dict.Add("RoleId", Convert.ToString(ldtKey.Rows[0]["RoleId"]));
                return giveJson(dict);
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "UserOTPVerify :" + lx.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Checks the OTP of a forgotten password; a right one is then made invalid
        /// </summary>
        public string UserOTPVerifyForget(int vUserId, string vOTP)
        {
            try
            {
                ClearErrors();
                bool lVerified = ocUADB.UserOTPVerify(vUserId, vOTP);
                if (ocUADB.ErrorFlag)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                Dictionary<string, string> dict = new Dictionary<string, string>();
                if (!lVerified)
                {
                    // These keys use a capital "Success", unlike the lowercase "success" in
                    // UserOTPVerify, and carry no UserId, HashKey or RoleId, so the two responses
                    // cannot be parsed alike.
                    dict.Add("Success", "0");
                    dict.Add("Data", "OTP is not valid");
                    return giveJson(dict);
                }

                // Unlike the sign-up and mobile checks, a right OTP here runs only
                // UpdateUserOTPInValid and never calls ChangeUserStatus.
                bool lResult = ocUADB.UpdateUserOTPInValid(vUserId);
                if (!lResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                dict.Add("Success", "1");
                dict.Add("Data", "");
                return giveJson(dict);
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "UserOTPVerifyForget :" + lx.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Stores nothing itself: it returns the one-row UserId, HashKey, RoleId table for vUserId,
        /// or null with ErrorFlag set when the hash key or role lookup fails.
        /// </summary>
        public DataTable StoreUserPasswordForget(int vUserId)
        {
            try
            {
                ClearErrors();
                return GetUserKey(vUserId, true);
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "StoreUserPasswordForget :" + lx.Message;
                return null;
            }
        }

        /// <summary>
        /// A right OTP is made invalid and its user active
        /// </summary>
        private void ActivateUser(int vUserId)
        {
            // Throws instead of returning false, so the calling public method's catch stops its
            // flow and logs the error under that method's name.
            bool lResult = ocUADB.UpdateUserOTPInValid(vUserId);
            if (!lResult)
            {
                throw new Exception(ocUADB.ErrorLog);
            }

            // The status changes only after the OTP update succeeded; if that update fails,
            // ChangeUserStatus is never called.
            bool lStatusResult = ocUADB.ChangeUserStatus(1, vUserId);
            if (!lStatusResult)
            {
                throw new Exception(ocUADB.ErrorLog);
            }
        }

        /// <summary>
        /// A table UserId, HashKey, RoleId: the user's row where vWithRow is true, else none
        /// </summary>
        private DataTable GetUserKey(int vUserId, bool vWithRow)
        {
            DataTable ldtKey = new DataTable();
            // These columns are added without a type, so they are string columns. Rows.Add turns
            // UserId 42 and RoleId 2 into "42" and "2", and callers read all three values as text.
            ldtKey.Columns.Add("UserId");
            ldtKey.Columns.Add("HashKey");
            ldtKey.Columns.Add("RoleId");
            // The columns exist even when no row is added, so callers can test Rows.Count, rather
            // than null, to tell a wrong OTP or password from a failure.
            if (vWithRow)
            {
                string lHashKey = ocUADB.GetUserHashKey(vUserId);
                // Failure is read from the helper's ErrorFlag, not from the returned value, and is
                // checked before that value is used.
                if (ocUADB.ErrorFlag)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }

                int lRoleId = ocUADB.GetUserRole(vUserId);
                if (ocUADB.ErrorFlag)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                ldtKey.Rows.Add(vUserId, lHashKey, lRoleId);
            }
            return ldtKey;
        }

        /// <summary>
        /// From here on most methods pass straight through to the helper method of the same name. A
        /// null table is a failure and becomes null with ErrorFlag set, while an empty table is
        /// returned as an ordinary answer.
        /// </summary>
        public DataTable CheckMobileNumberWithDCode(string vMobileNumber, string vDialingcode)
        {
            try
            {
                ClearErrors();
                DataTable ldtList = ocUADB.CheckMobileNumberWithDCode(vMobileNumber, vDialingcode);
                if (ldtList == null)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return ldtList;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "CheckMobileNumberWithDCode :" + lx.Message;
                return null;
            }
        }

        /// <summary>
        /// The helper's table is returned unchanged, so its columns and the meaning of an empty
        /// result are set by the helper.
        /// </summary>
        public DataTable CheckEmailWithNumberAndDialCode(string vMobileNumber, string vDialingcode, string vEmail)
        {
            try
            {
                ClearErrors();
                DataTable ldtList = ocUADB.CheckEmailWithNumberAndDialCode(vMobileNumber, vDialingcode, vEmail);
                if (ldtList == null)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return ldtList;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "CheckEmailWithNumberAndDialCode :" + lx.Message;
                return null;
            }
        }

        /// <summary>
        /// Only the helper's null counts as failure; no rows for vUserId comes back as an empty
        /// table with ErrorFlag false.
        /// </summary>
        public DataTable GetUIdOTP(int vUserId)
        {
            try
            {
                ClearErrors();
                DataTable ldtList = ocUADB.GetUIdOTP(vUserId);
                if (ldtList == null)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return ldtList;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "GetUIdOTP :" + lx.Message;
                return null;
            }
        }

        public DataTable GetUserEvent(int vUserId)
        {
            try
            {
                ClearErrors();
                DataTable ldtList = ocUADB.GetUserEvent(vUserId);
                if (ldtList == null)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return ldtList;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "GetUserEvent :" + lx.Message;
                return null;
            }
        }

        /// <summary>
        /// Same error rules as GetUserEvent, but a separate helper method supplies the rows.
        /// </summary>
        public DataTable GetUserEventWeb(int vUserId)
        {
            try
            {
                ClearErrors();
                DataTable ldtList = ocUADB.GetUserEventWeb(vUserId);
                if (ldtList == null)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return ldtList;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "GetUserEventWeb :" + lx.Message;
                return null;
            }
        }

        /// <summary>
        /// This is the lookup UserPasswordVerify uses internally, exposed with the pass-through
        /// error rules. Several rows can come back, since nothing here limits them.
        /// </summary>
        public DataTable GetUserIdByEmail(string vEmail)
        {
            try
            {
                ClearErrors();
                DataTable ldtList = ocUADB.GetUserIdByEmail(vEmail);
                if (ldtList == null)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return ldtList;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "GetUserIdByEmail :" + lx.Message;
                return null;
            }
        }

        /// <summary>
        /// vAccountId goes to the helper unchanged alongside vUserId, and how it is used is up to
        /// the helper.
        /// </summary>
        public DataTable GetUserDetailsByIdJson(int vUserId, int vAccountId)
        {
            try
            {
                ClearErrors();
                DataTable ldtList = ocUADB.GetUserDetailsByIdJson(vUserId, vAccountId);
                if (ldtList == null)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return ldtList;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "GetUserDetailsByIdJson :" + lx.Message;
                return null;
            }
        }

        public DataTable GetUserCompanion(int vUserId, int vAccountId)
        {
            try
            {
                ClearErrors();
                DataTable ldtList = ocUADB.GetUserCompanion(vUserId, vAccountId);
                if (ldtList == null)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return ldtList;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "GetUserCompanion :" + lx.Message;
                return null;
            }
        }

        public DataTable GetUserOcc(int vUserId)
        {
            try
            {
                ClearErrors();
                DataTable ldtList = ocUADB.GetUserOcc(vUserId);
                if (ldtList == null)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return ldtList;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "GetUserOcc :" + lx.Message;
                return null;
            }
        }

        /// <summary>
        /// The drink and menu lookups take vGuestId first and vOccId second; since both are ints,
        /// swapping them would not be caught here.
        /// </summary>
        public DataTable GetGuestOccDrink(int vGuestId, int vOccId)
        {
            try
            {
                ClearErrors();
                DataTable ldtList = ocUADB.GetGuestOccDrink(vGuestId, vOccId);
                if (ldtList == null)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return ldtList;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "GetGuestOccDrink :" + lx.Message;
                return null;
            }
        }

        public DataTable GetGuestOccMenu(int vGuestId, int vOccId)
        {
            try
            {
                ClearErrors();
                DataTable ldtList = ocUADB.GetGuestOccMenu(vGuestId, vOccId);
                if (ldtList == null)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return ldtList;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "GetGuestOccMenu :" + lx.Message;
                return null;
            }
        }

        public DataTable CheckUserEventRole(int vEventId, int vUserId)
        {
            try
            {
                ClearErrors();
                DataTable ldtList = ocUADB.CheckUserEventRole(vEventId, vUserId);
                if (ldtList == null)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return ldtList;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "CheckUserEventRole :" + lx.Message;
                return null;
            }
        }

        public DataTable GetCurrCodeSymbol(int vEventId)
        {
            try
            {
                ClearErrors();
                DataTable ldtList = ocUADB.GetCurrCodeSymbol(vEventId);
                if (ldtList == null)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return ldtList;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "GetCurrCodeSymbol :" + lx.Message;
                return null;
            }
        }

        /// <summary>
        /// Calls the helper's GetUserEventWebSerach, spelled as it stands there. vSearchStr is
        /// passed unchanged, so any trimming or matching rules are up to the helper.
        /// </summary>
        public DataTable GetUserEventWebSearch(int vUserId, string vSearchStr)
        {
            try
            {
                ClearErrors();
                DataTable ldtList = ocUADB.GetUserEventWebSerach(vUserId, vSearchStr);
                if (ldtList == null)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return ldtList;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "GetUserEventWebSearch :" + lx.Message;
                return null;
            }
        }

        /// <summary>
        /// Unlike MobileOTPGenrate, this stores the OTP without calling UpdateUserOTPInValid first.
        /// </summary>
        public bool StoreUserOTP(int vUserId, string vOTP)
        {
            try
            {
                ClearErrors();
                bool lResult = ocUADB.StoreUserOTP(vUserId, vOTP);
                if (!lResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return true;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "StoreUserOTP :" + lx.Message;
                return false;
            }
        }

        /// <summary>
        /// The bool wrappers turn the helper's false into an exception, so ErrorLog reads
        /// "StoreUserPassword :" followed by the helper's own message.
        /// </summary>
        public bool StoreUserPassword(int vUserId, string vPassword)
        {
            try
            {
                ClearErrors();
                bool lResult = ocUADB.StoreUserPassword(vUserId, vPassword);
                if (!lResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return true;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "StoreUserPassword :" + lx.Message;
                return false;
            }
        }

        public bool StoreUserToken(int vUserId, string vToken)
        {
            try
            {
                ClearErrors();
                bool lResult = ocUADB.StoreUserToken(vUserId, vToken);
                if (!lResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return true;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "StoreUserToken :" + lx.Message;
                return false;
            }
        }

        /// <summary>
        /// vDate comes from the caller, while StoreUser stamps its details with DateTime.Now
        /// itself.
        /// </summary>
        public bool DeleteNonUser(int vUserId, int vCreatedBy, DateTime vDate)
        {
            try
            {
                ClearErrors();
                bool lResult = ocUADB.DeleteNonUser(vUserId, vCreatedBy, vDate);
                if (!lResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return true;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "DeleteNonUser :" + lx.Message;
                return false;
            }
        }

        public bool UpdateUserMaster(int vUserId, string vMobileNumber, string vEmailAddress)
        {
            try
            {
                ClearErrors();
                bool lResult = ocUADB.UpdateUserMaster(vUserId, vMobileNumber, vEmailAddress);
                if (!lResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return true;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "UpdateUserMaster :" + lx.Message;
                return false;
            }
        }

        /// <summary>
        /// vUpdatedOn is supplied by the caller rather than taken from the clock here, and all nine
        /// values reach the helper unchanged.
        /// </summary>
        public bool UpdateUserDetails(int vUserId, string vFirstName, string vLastName, string vUserAdd, int vGenderId, DateTime vDOB, int vUpdatedBy, DateTime vUpdatedOn, int vAdultStatus)
        {
            try
            {
                ClearErrors();
                bool lResult = ocUADB.UpdateUserDetails(vUserId, vFirstName, vLastName, vUserAdd, vGenderId, vDOB, vUpdatedBy, vUpdatedOn, vAdultStatus);
                if (!lResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return true;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "UpdateUserDetails :" + lx.Message;
                return false;
            }
        }

        /// <summary>
        /// All five ids reach the helper unchanged, and nothing here checks that they are non-zero.
        /// </summary>
        public bool StoreUserEvent(int vUserId, int vEventId, int vRelationId, int vUserTypeId, int vGuestGroupId)
        {
            try
            {
                ClearErrors();
                bool lResult = ocUADB.StoreUserEvent(vUserId, vEventId, vRelationId, vUserTypeId, vGuestGroupId);
                if (!lResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return true;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "StoreUserEvent :" + lx.Message;
                return false;
            }
        }

        public bool StoreUserOcc(int vUserId, int vOccId)
        {
            try
            {
                ClearErrors();
                bool lResult = ocUADB.StoreUserOcc(vUserId, vOccId);
                if (!lResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return true;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "StoreUserOcc :" + lx.Message;
                return false;
            }
        }

        public bool StoreUserCompanion(int vUserId, int vEventId, int vParentId)
        {
            try
            {
                ClearErrors();
                bool lResult = ocUADB.StoreUserCompanion(vUserId, vEventId, vParentId);
                if (!lResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return true;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "StoreUserCompanion :" + lx.Message;
                return false;
            }
        }

        public bool StoreGuestOccDrink(int vGuestId, int vOccId, int vDrinkId)
        {
            try
            {
                ClearErrors();
                bool lResult = ocUADB.StoreGuestOccDrink(vGuestId, vOccId, vDrinkId);
                if (!lResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return true;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "StoreGuestOccDrink :" + lx.Message;
                return false;
            }
        }

        /// <summary>
        /// vStatus is passed through unchanged; which values are allowed is not checked here.
        /// </summary>
        public bool ChengeGuestOccDrinkStatus(int vGuestId, int vOccId, int vStatus)
        {
            try
            {
                ClearErrors();
                bool lResult = ocUADB.ChengeGuestOccDrinkStatus(vGuestId, vOccId, vStatus);
                if (!lResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return true;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "ChengeGuestOccDrinkStatus :" + lx.Message;
                return false;
            }
        }

        public bool StoreGuestOccMenu(int vGuestId, int vOccId, int vMenuId)
        {
            try
            {
                ClearErrors();
                bool lResult = ocUADB.StoreGuestOccMenu(vGuestId, vOccId, vMenuId);
                if (!lResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return true;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "StoreGuestOccMenu :" + lx.Message;
                return false;
            }
        }

        public bool ChangeGuestOccMenuStatus(int vGuestId, int vOccId, int vStatus)
        {
            try
            {
                ClearErrors();
                bool lResult = ocUADB.ChangeGuestOccMenuStatus(vGuestId, vOccId, vStatus);
                if (!lResult)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return true;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "ChangeGuestOccMenuStatus :" + lx.Message;
                return false;
            }
        }

        /// <summary>
        /// False means both "not found" and failure, so callers must read ErrorFlag to tell them
        /// apart. Failure is taken only from the helper's ErrorFlag, not from its result.
        /// </summary>
        public bool CheckEmailexits(string vUserEmail)
        {
            try
            {
                ClearErrors();
                bool lResult = ocUADB.CheckEmailexits(vUserEmail);
                if (ocUADB.ErrorFlag)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return lResult;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "CheckEmailexits :" + lx.Message;
                return false;
            }
        }

        /// <summary>
        /// As with CheckEmailexits, false covers both a wrong key and an error, and ErrorFlag
        /// separates them.
        /// </summary>
        public bool UserHashKeyVerify(int vUserId, string vHashKey)
        {
            try
            {
                ClearErrors();
                bool lResult = ocUADB.UserHashKeyVerify(vUserId, vHashKey);
                if (ocUADB.ErrorFlag)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return lResult;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "UserHashKeyVerify :" + lx.Message;
                return false;
            }
        }

        /// <summary>
        /// An empty string is returned on failure, so ErrorFlag, not the string, is what tells a
        /// failure from a result.
        /// </summary>
        public string GetEventCurrentStatus(int vEventId)
        {
            try
            {
                ClearErrors();
                string lResult = ocUADB.GetEventCurrentStatus(vEventId);
                if (ocUADB.ErrorFlag)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return lResult;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "GetEventCurrentStatus :" + lx.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Same rule as GetEventCurrentStatus: on failure the empty string comes back with
        /// ErrorFlag set.
        /// </summary>
        public string GetRoleName(int vRoleId)
        {
            try
            {
                ClearErrors();
                string lResult = ocUADB.GetRoleName(vRoleId);
                if (ocUADB.ErrorFlag)
                {
                    throw new Exception(ocUADB.ErrorLog);
                }
                return lResult;
            }
            catch (Exception lx)
            {
                cErrorFlag = true;
                cErrorLog = "GetRoleName :" + lx.Message;
                return string.Empty;
            }
        }
    }
}
