/*
 * Each method wraps one stored procedure so that callers get back a bool, an int, a string or an
 * in-memory DataTable instead of SQL objects. Every method clears the shared error state, builds a
 * typed SqlParameter array and runs its procedure through the ClsSQLHelper held in ocSql. Writes
 * and scalar lookups hand the helper the connection string from connString(). Row reads open a
 * connection themselves, copy each reader row into a DataTable with fixed column names, close the
 * reader, and close the connection in a finally block. Exceptions inside the try blocks are not
 * rethrown: each catch sets ErrorFlag, writes a prefixed message to ErrorLog and returns false, 0,
 * an empty string or null.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Core;

namespace UserMaster
{
    /// <summary>
    /// The error state belongs to the instance rather than to a call. A caller must therefore read
    /// ErrorFlag and ErrorLog on the same instance that made the call, and before it makes another
    /// call, or the values will describe a different call.
    /// </summary>
    public class UserDBHelper
    {
        /// <summary>
        /// A single helper is created in the constructor and reused by every method. The
        /// row-reading methods pass it a connection they opened through it. The other methods give
        /// it the string returned by connString() and leave the connection to the helper.
        /// </summary>
        private ClsSQLHelper ocSql;
        /// <summary>
        /// Set to true only inside catch blocks, and cleared by ClearErrors at the start of every
        /// data method. It is the only way to tell a genuine false, 0, empty or null result apart
        /// from one produced by an exception.
        /// </summary>
        private bool cErrorFlag;
        /// <summary>
        /// After a failure this holds a method-specific prefix, a colon and the exception's Message
        /// text. For example, a dropped connection during GetUserRole gives "DB_GetUserRole :"
        /// followed by that message. It is reset to an empty string at the start of the next call.
        /// </summary>
        private string cErrorLog;

        /// <summary>
        /// Resets both error fields. Every data method calls this before touching the database, so
        /// a successful call always leaves ErrorFlag false and ErrorLog empty, even if the previous
        /// call on this instance failed.
        /// </summary>
        public void ClearErrors()
        {
            this.cErrorFlag = false;
            this.cErrorLog = string.Empty;
        }
        /// <summary>
        /// Public view of the failure flag. The setter lets a caller force or reset the flag, but
        /// the next data method call overwrites whatever was set.
        /// </summary>
        public bool ErrorFlag
        {
            get { return cErrorFlag; }
            set { cErrorFlag = value; }
        }
        /// <summary>
        /// Public view of the last failure message. It has the same lifetime as ErrorFlag: valid
        /// only until the next data method call on this instance.
        /// </summary>
        public string ErrorLog
        {
            get { return cErrorLog; }
            set { cErrorLog = value; }
        }
        /// <summary>
        /// The helper is built once per instance here, so any method can be called straight after
        /// construction with no further setup or ordering requirement.
        /// </summary>
        public UserDBHelper()
        {
            ocSql = new ClsSQLHelper();
        }

        #region  DashboardEvent

        /// <summary>
        /// used to GetEventCurrentStatus
        /// </summary>
        /// <param name="vEventId">EventId</param>
        public string GetEventCurrentStatus(int vEventId)
        {
            // Returns the first value of spGetEventCurrentStatus as text. Convert.ToString maps
            // both null and DBNull to an empty string, and the catch also returns an empty string.
            // An empty result can therefore mean "no status" or "failed"; ErrorFlag tells the two
            // apart.
            try
            {
                ClearErrors();
                string lcQuerystring = "spGetEventCurrentStatus";             
                SqlParameter[] laSqlParam = new SqlParameter[1];
                // The event id is declared BigInt, but the method accepts an int, so every value a
                // caller can pass fits the parameter. The same int-to-BigInt pattern is used for
                // ids throughout the class.
                laSqlParam[0] = new SqlParameter("@eventid", SqlDbType.BigInt);
                laSqlParam[0].Value = vEventId;
                string currstatus = Convert.ToString(ocSql.ExecuteScalar(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam));
                return currstatus;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetEventCurrentStatus :" + ex.Message;
                return string.Empty;
            }
        }
        /// <summary>
        /// Returns one DataTable row per row of spGetCurrCodeSymbol for the event. An event with no
        /// rows yields an empty table, while any failure yields null with ErrorFlag set. Callers
        /// should therefore check for null before checking Rows.Count.
        /// </summary>
        public DataTable GetCurrCodeSymbol(int vEventId)
        {
            // Declared outside the try so that the finally block can reach it. It stays null if
            // the failure happens before OpenDatabaseConnection returns.
            SqlConnection curconn = null;
            try
            {
                ClearErrors();
                // Columns added by name only get DataColumn's default type, string. Every value
                // copied in below is therefore stored as text, except DBNull, which the column
                // accepts and keeps as DBNull.
                DataTable dtCustomers = new DataTable();
                dtCustomers.Columns.Add("CountryId");
                dtCustomers.Columns.Add("CurrencyCode");
                dtCustomers.Columns.Add("CurSymbol");

                string lcQuerystring = "spGetCurrCodeSymbol";
                SqlParameter[] laSqlParam = new SqlParameter[1];
                laSqlParam[0] = new SqlParameter("@EventId", SqlDbType.BigInt);
                laSqlParam[0].Value = vEventId;

                // The reader needs its connection to stay open for the whole while loop. That is
                // why this method opens the connection itself instead of passing connString(), and
                // closes it only in finally, after the last Read.
                curconn = ocSql.OpenDatabaseConnection();
                SqlDataReader dr = ocSql.ExecuteReader(curconn, CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                while (dr.Read())
                {
                    // Rows.Add is positional, so the three reader fields must stay in the same
                    // order as the columns above: Country_Id goes to CountryId, Country_Code to
                    // CurrencyCode, and Currency_Symbol to CurSymbol. A field missing from the
                    // result throws IndexOutOfRangeException, which the catch turns into a null
                    // return.
                    dtCustomers.Rows.Add(dr["Country_Id"], dr["Country_Code"], dr["Currency_Symbol"]);
                }
                // The reader is closed before the table is returned, so the connection closed in
                // finally no longer has an open reader attached to it.
                dr.Close();
                return dtCustomers;
            }
            catch (Exception ex)
            {
                //Set the Error Log
                cErrorFlag = true;
                cErrorLog = "DB_GetCurrCodeSymbol :" + ex.Message;
                return null;
            }
            finally
            {
                // Runs on success and on failure alike. The connection closed here is the one
                // opened above, or null if opening it did not complete.
                ocSql.CloseDatabaseConncetion(curconn);
            }
        }
        #endregion 

        #region UserMaster
        public bool DeleteNonUser(int vUserId, int vCreatedBy,DateTime vDate)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spDeleteNonUser";
                SqlParameter[] laSqlParam = new SqlParameter[3];
                laSqlParam[0] = new SqlParameter("@Id", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                laSqlParam[1] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[1].Value = vCreatedBy;
                // vDate is passed as a DateTime value, time of day included. The store and update
                // methods below instead format their dates into strings before assigning them.
                laSqlParam[2] = new SqlParameter("@UOn", SqlDbType.DateTime);
                laSqlParam[2].Value = vDate;
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_DeteleNonUser :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Reads spGetNonUserDetails for one id into six text columns. The reader fields
        /// Adult_Status and Dialing_Code are renamed to AdultStatus and DialCode; the other four
        /// keep their names. A missing id gives an empty table and a failure gives null.
        /// </summary>
        public DataTable GetNonUserDetails(int vUserId)
        {
            SqlConnection curconn = null;
            try
            {
                ClearErrors();
                DataTable dtCustomers = new DataTable();
                dtCustomers.Columns.Add("FirstName");
                dtCustomers.Columns.Add("LastName");
                dtCustomers.Columns.Add("AdultStatus");
                dtCustomers.Columns.Add("PhoneNo");
                dtCustomers.Columns.Add("Email");
                dtCustomers.Columns.Add("DialCode");
                string lcQuerystring = "spGetNonUserDetails";
                SqlParameter[] laSqlParam = new SqlParameter[1];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;

                curconn = ocSql.OpenDatabaseConnection();
                SqlDataReader dr = ocSql.ExecuteReader(curconn, CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                while (dr.Read())
                {
                    dtCustomers.Rows.Add(dr["FirstName"], dr["LastName"], dr["Adult_Status"], dr["PhoneNo"], dr["Email"], dr["Dialing_Code"]);
                }
                dr.Close();
                return dtCustomers;
            }
            catch (Exception ex)
            {
                //Set the Error Log
                cErrorFlag = true;
                cErrorLog = "DB_GetNonUserDetails :" + ex.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(curconn);
            }
        }
        /// <summary>
        /// Sends a user id, the old and new guest type, and a new user id to
        /// spUpdateGuestOrCompType. It returns true once the call completes, even if no row
        /// changed. UpdateGuestType takes the same four values but calls a different procedure.
        /// </summary>
        public bool UpdateGuestOrCompType(int vUserId,int vOldGuestType,int vNewGuestType,int vNewUserId)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spUpdateGuestOrCompType";
                SqlParameter[] laSqlParam = new SqlParameter[4];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                // Both guest types are declared Int, while both user ids are BigInt, so only the
                // ids are widened on the way to the server.
                laSqlParam[1] = new SqlParameter("@OldGuestType", SqlDbType.Int);
                laSqlParam[1].Value =vOldGuestType;
                laSqlParam[2] = new SqlParameter("@NewGuestType", SqlDbType.Int);
                laSqlParam[2].Value = vNewGuestType;
                laSqlParam[3] = new SqlParameter("@NewUserId", SqlDbType.BigInt);
                laSqlParam[3].Value = vNewUserId;

                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_UpdateGuestOrCompType :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Takes the same inputs, with the same parameter names and types, as
        /// UpdateGuestOrCompType, but sends them to spUpdateNonUserType. Failures are logged under
        /// the DB_UpdateGuestType prefix.
        /// </summary>
        public bool UpdateGuestType(int vUserId, int vOldGuestType, int vNewGuestType,int vNewUserId)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spUpdateNonUserType";
                SqlParameter[] laSqlParam = new SqlParameter[4];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                laSqlParam[1] = new SqlParameter("@OldGuestType", SqlDbType.Int);
                laSqlParam[1].Value = vOldGuestType;
                laSqlParam[2] = new SqlParameter("@NewGuestType", SqlDbType.Int);
                laSqlParam[2].Value = vNewGuestType;
                laSqlParam[3] = new SqlParameter("@NewUserId", SqlDbType.BigInt);
                laSqlParam[3].Value = vNewUserId;

                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_UpdateGuestType :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Lists every Guest_Type value that spGetUserAllType returns for a user, one per table
        /// row, in the single UserType column. A user with three types gets three rows and a user
        /// with none gets an empty table, never null unless the call fails.
        /// </summary>
        public DataTable GetUserTypes(int vUserId)
        {
            ClearErrors();
            SqlConnection curconn = null;
            try
            {
                ClearErrors();
                DataTable dtCustomers = new DataTable();
                dtCustomers.Columns.Add("UserType");

                string lcQuerystring = "spGetUserAllType";
                SqlParameter[] laSqlParam = new SqlParameter[1];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;

                curconn = ocSql.OpenDatabaseConnection();
                SqlDataReader dr = ocSql.ExecuteReader(curconn, CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                while (dr.Read())
                {
                    dtCustomers.Rows.Add(dr["Guest_Type"]);
                }
                dr.Close();
                return dtCustomers;
            }
            catch (Exception ex)
            {
                //Set the Error Log
                cErrorFlag = true;
                cErrorLog = "DB_GetUserTypes :" + ex.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(curconn);
            }
        }
        /// <summary>
        /// Matches users on mobile number, dialing code and email together through
        /// spCheckEmailWithNumberAndDialCode and copies every match into a seven-column table. The
        /// method only copies rows. What zero, one or several matches mean is left to the caller,
        /// which has to check Rows.Count itself.
        /// </summary>
        public DataTable CheckEmailWithNumberAndDialCode(string vMobileNumber, string vDialingcode, string vEmail)
        {
            ClearErrors();
            SqlConnection curconn = null;
            try
            {
                ClearErrors();
                DataTable dtCustomers = new DataTable();
                dtCustomers.Columns.Add("UserId");
                dtCustomers.Columns.Add("MobileNo");
                dtCustomers.Columns.Add("FirstName");
                dtCustomers.Columns.Add("LastName");
                dtCustomers.Columns.Add("Adult");
                dtCustomers.Columns.Add("UserEmail");
                dtCustomers.Columns.Add("CreatedBy");

                string lcQuerystring = "spCheckEmailWithNumberAndDialCode";
                SqlParameter[] laSqlParam = new SqlParameter[3];
                // The number and dialing code are declared NVarChar 50 and the email NVarChar 100.
                // The same sizes are reused wherever these values are sent elsewhere in the class.
                laSqlParam[0] = new SqlParameter("@MobileNo", SqlDbType.NVarChar, 50);
                laSqlParam[0].Value = vMobileNumber;
                laSqlParam[1] = new SqlParameter("@DialingCode", SqlDbType.NVarChar, 50);
                laSqlParam[1].Value = vDialingcode;
                laSqlParam[2] = new SqlParameter("@Email", SqlDbType.NVarChar, 100);
                laSqlParam[2].Value = vEmail;
                curconn = ocSql.OpenDatabaseConnection();
                SqlDataReader dr = ocSql.ExecuteReader(curconn, CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                while (dr.Read())
                {
                    // The reader fields are renamed on the way in: Id becomes UserId, PhoneNo
                    // becomes MobileNo, Adult_Status becomes Adult and Email becomes UserEmail.
                    // Callers must read the table by these new names.
                    dtCustomers.Rows.Add(
                        dr["Id"],
                        dr["PhoneNo"],
                        dr["FirstName"],
                        dr["LastName"],
                        dr["Adult_Status"],
                        dr["Email"],
                        dr["CreatedBy"]
                        );
                }
                dr.Close();
                return dtCustomers;
            }
            catch (Exception ex)
            {
                //Set the Error Log
                cErrorFlag = true;
                cErrorLog = "DB_CheckEmailWithNumberAndDialCode :" + ex.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(curconn);
            }
        }
        /// <summary>
        /// Sends phone number, status, email, hash key and valid status to spStoreUserMaster and
        /// returns only true or false, never an id. GetUserId takes the same five arguments with
        /// identical parameter names, types and sizes, so a caller holding the same values can
        /// fetch the id afterwards.
        /// </summary>
        public bool StoreUserMaster(string vPhoneNumber, int vUserStatus, string vUserEmail, string vHashKey,int vValidStatus)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spStoreUserMaster";
                SqlParameter[] laSqlParam = new SqlParameter[5];
                laSqlParam[0] = new SqlParameter("@PhoneNumber", SqlDbType.NVarChar, 50);
                laSqlParam[0].Value = vPhoneNumber;
                // UserStatus and ValidStatus are TinyInt, which holds 0 to 255. Passing 300 or -1
                // makes the conversion fail when the command runs, and the method returns false
                // with ErrorFlag set.
                laSqlParam[1] = new SqlParameter("@UserStatus", SqlDbType.TinyInt);
                laSqlParam[1].Value = vUserStatus;
                laSqlParam[2] = new SqlParameter("@UserEmail", SqlDbType.NVarChar, 100);
                laSqlParam[2].Value = vUserEmail;
                laSqlParam[3] = new SqlParameter("@HashKey", SqlDbType.NVarChar, 100);
                laSqlParam[3].Value = vHashKey;
                laSqlParam[4] = new SqlParameter("@ValidStatus", SqlDbType.TinyInt);
                laSqlParam[4].Value = vValidStatus;
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_StoreUserMaster :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Returns the id from spGetUserId's first value. Convert.ToInt32 turns a null result into
        /// 0, but throws on DBNull or on a BigInt above int.MaxValue (2147483647), and the catch
        /// also returns 0. A return of 0 therefore means no user or a failure; only a failure sets
        /// ErrorFlag.
        /// </summary>
        public int GetUserId(string vPhoneNumber, int vUserStatus, string vUserEmail, string vHashKey,int vValidStatus)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spGetUserId";
                SqlParameter[] laSqlParam = new SqlParameter[5];
                laSqlParam[0] = new SqlParameter("@PhoneNumber", SqlDbType.NVarChar, 50);
                laSqlParam[0].Value = vPhoneNumber;
                laSqlParam[1] = new SqlParameter("@UserStatus", SqlDbType.TinyInt);
                laSqlParam[1].Value = vUserStatus;
                laSqlParam[2] = new SqlParameter("@UserEmail", SqlDbType.NVarChar, 100);
                laSqlParam[2].Value = vUserEmail;
                laSqlParam[3] = new SqlParameter("@HashKey", SqlDbType.NVarChar, 100);
                laSqlParam[3].Value = vHashKey;
                laSqlParam[4] = new SqlParameter("@ValidStatus", SqlDbType.TinyInt);
                laSqlParam[4].Value = vValidStatus;
                int userId = Convert.ToInt32(ocSql.ExecuteScalar(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam));
                return userId;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetUserId :" + ex.Message;
                return 0;
            }
        }
        /// <summary>
        /// Sends twelve profile fields for vUserId to spStoreUserDetails and returns true once the
        /// call completes. The id is sent as BigInt, as are ParentId and CreatedBy; GenderId,
        /// InvitationStatus and AdultStatus are Int.
        /// </summary>
        public bool StoreUserDetails(int vUserId,string vFirstName,string vLastName,string vUserAddress,int vGenderId,DateTime vDOB,int invitationStatus,int vParentId,int vCreatedBy,DateTime vCreatedOn,int vAdultStatus,string vDialingCode)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spStoreUserDetails";
                SqlParameter[] laSqlParam = new SqlParameter[12];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                laSqlParam[1] = new SqlParameter("@FirstName", SqlDbType.NVarChar, 100);
                laSqlParam[1].Value = vFirstName;
                laSqlParam[2] = new SqlParameter("@LastName", SqlDbType.NVarChar, 100);
                laSqlParam[2].Value = vLastName;
                laSqlParam[3] = new SqlParameter("@UserAddress", SqlDbType.NVarChar, 100);
                laSqlParam[3].Value = vUserAddress;
                laSqlParam[4] = new SqlParameter("@GenderId", SqlDbType.Int);
                laSqlParam[4].Value = vGenderId;
                laSqlParam[5] = new SqlParameter("@DOB", SqlDbType.DateTime);
                // The date of birth goes into a DateTime parameter as a yyyy-MM-dd string, so any
                // time of day in vDOB is dropped. For example, a value at 23:59 on some day is
                // sent as that day alone.
                laSqlParam[5].Value = vDOB.ToString("yyyy-MM-dd");
                laSqlParam[6] = new SqlParameter("@InvitationStatus", SqlDbType.Int);
                laSqlParam[6].Value = invitationStatus;
                laSqlParam[7] = new SqlParameter("@ParentId", SqlDbType.BigInt);
                laSqlParam[7].Value = vParentId;
                laSqlParam[8] = new SqlParameter("@CreatedBy", SqlDbType.BigInt);
                laSqlParam[8].Value = vCreatedBy;
                laSqlParam[9] = new SqlParameter("@CreatedOn", SqlDbType.DateTime);
                // CreatedOn keeps 24-hour time to the whole second and drops fractions. A time of
                // 9:05:07.8 pm is sent as the date followed by 21:05:07.
                laSqlParam[9].Value = vCreatedOn.ToString("yyyy-MM-dd HH:mm:ss");
                laSqlParam[10] = new SqlParameter("@AdultStatus", SqlDbType.Int);
                laSqlParam[10].Value = vAdultStatus;
                laSqlParam[11] = new SqlParameter("@DialingCode", SqlDbType.NVarChar, 50);
                laSqlParam[11].Value = vDialingCode;
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_StoreUserDetails :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Passes the user id and the OTP text, declared NVarChar 50, to spStoreUserOTP. It returns
        /// true once the call completes, whatever the procedure did with existing rows for that
        /// user.
        /// </summary>
        public bool StoreUserOTP(int vUserId,string vOTP)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spStoreUserOTP";
                SqlParameter[] laSqlParam = new SqlParameter[2];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                laSqlParam[1] = new SqlParameter("@OTP", SqlDbType.NVarChar, 50);
                laSqlParam[1].Value = vOTP;
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_StoreUserOTP :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Reads spGetUIdOTP for one user into UserId and OTP columns, copying every row the
        /// procedure returns in reader order. An empty table means no rows were returned, and null
        /// means a failure.
        /// </summary>
        public DataTable GetUIdOTP(int vUserId)
        {
            SqlConnection curconn = null;
            try
            {
                ClearErrors();
                DataTable dtCustomers = new DataTable();
                dtCustomers.Columns.Add("UserId");
                dtCustomers.Columns.Add("OTP");

                string lcQuerystring = "spGetUIdOTP";
                // Here the connection is opened before the parameters are built. Either order
                // works, because the parameter array is only used by the ExecuteReader call that
                // follows.
                curconn = ocSql.OpenDatabaseConnection();
                SqlParameter[] laSqlParam = new SqlParameter[1];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                SqlDataReader dr = ocSql.ExecuteReader(curconn, CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                while (dr.Read())
                {
                    dtCustomers.Rows.Add(dr["User_Id"], dr["OTP"]);
                }
                dr.Close();
                return dtCustomers;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetUIdOTP :" + ex.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(curconn);
            }
        }
        /// <summary>
        /// Sends a user id and an event id, both BigInt, plus relation, user-type and guest-group
        /// ids, all Int, to spStoreUserEvent. It returns true once the call completes.
        /// </summary>
        public bool StoreUserEvent(int vUserId,int vEventId,int vRelationId,int vUserTypeId,int vGuestGroupId)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spStoreUserEvent";
                SqlParameter[] laSqlParam = new SqlParameter[5];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                laSqlParam[1] = new SqlParameter("@EventId", SqlDbType.BigInt);
                laSqlParam[1].Value = vEventId;
                laSqlParam[2] = new SqlParameter("@RelationId", SqlDbType.Int);
                laSqlParam[2].Value = vRelationId;
                laSqlParam[3] = new SqlParameter("@UserTypeId", SqlDbType.Int);
                laSqlParam[3].Value = vUserTypeId;
                laSqlParam[4] = new SqlParameter("@GuestGroupId", SqlDbType.Int);
                laSqlParam[4].Value = vGuestGroupId;

                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_StoreUserEvent :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Passes a user id and an occasion id, both declared BigInt, to spStoreUserOcc. It returns
        /// true once the call completes and false with the DB_StoreUserOcc prefix on failure.
        /// </summary>
        public bool StoreUserOcc(int vUserId, int vOccId)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spStoreUserOcc";
                SqlParameter[] laSqlParam = new SqlParameter[2];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                laSqlParam[1] = new SqlParameter("@OccId", SqlDbType.BigInt);
                laSqlParam[1].Value = vOccId;
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_StoreUserOcc :" + ex.Message;
                return false;
            }
        }
        public bool StoreGuestEventDefAtten(int vEventId, int vUserId, int vTableId)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spStoreGuestEventDefAtten";
                SqlParameter[] laSqlParam = new SqlParameter[3];
                laSqlParam[0] = new SqlParameter("@EventId", SqlDbType.BigInt);
                laSqlParam[0].Value = vEventId;
                laSqlParam[1] = new SqlParameter("@GuestId", SqlDbType.BigInt);
                laSqlParam[1].Value = vUserId;
                laSqlParam[2] = new SqlParameter("@TableId", SqlDbType.BigInt);
                laSqlParam[2].Value = vTableId;
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_StoreGuestEventTable :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Sends guest, occasion and drink ids, all declared BigInt, to spStoreGuestOccDrink. It
        /// returns true once the call completes, without checking affected rows.
        /// </summary>
        public bool StoreGuestOccDrink(int vGuestId, int vOccId, int vDrinkId)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spStoreGuestOccDrink";
                SqlParameter[] laSqlParam = new SqlParameter[3];
                laSqlParam[0] = new SqlParameter("@GuestId", SqlDbType.BigInt);
                laSqlParam[0].Value = vGuestId;
                laSqlParam[1] = new SqlParameter("@OccId", SqlDbType.BigInt);
                laSqlParam[1].Value = vOccId;
                laSqlParam[2] = new SqlParameter("@DrinkId", SqlDbType.BigInt);
                laSqlParam[2].Value = vDrinkId;
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_StoreGuestOccDrink :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Returns the rows of spGetGuestOccDrink for one guest and occasion. Id is mapped to
        /// GuestOccId, User_Id to GuestId and Drink_Type to DrinkType, while OccId and DrinkId keep
        /// their names. GetGuestOccMenu uses the same layout with menu fields in place of drink
        /// fields.
        /// </summary>
        public DataTable GetGuestOccDrink(int vGuestId, int vOccId)
        {
            SqlConnection curconn = null;
            try
            {
                ClearErrors();
                DataTable dtCustomers = new DataTable();
                dtCustomers.Columns.Add("GuestOccId");
                dtCustomers.Columns.Add("GuestId");
                dtCustomers.Columns.Add("OccId");
                dtCustomers.Columns.Add("DrinkId");
                dtCustomers.Columns.Add("DrinkType");

                string lcQuerystring = "spGetGuestOccDrink";
                SqlParameter[] laSqlParam = new SqlParameter[2];
                laSqlParam[0] = new SqlParameter("@GuestId", SqlDbType.BigInt);
                laSqlParam[0].Value = vGuestId;
                laSqlParam[1] = new SqlParameter("@OccId", SqlDbType.BigInt);
                laSqlParam[1].Value = vOccId;

                curconn = ocSql.OpenDatabaseConnection();
                SqlDataReader dr = ocSql.ExecuteReader(curconn, CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                while (dr.Read())
                {
                    dtCustomers.Rows.Add(dr["Id"], dr["User_Id"], dr["OccId"], dr["DrinkId"],dr["Drink_Type"]);
                }
                dr.Close();
                return dtCustomers;
            }
            catch (Exception ex)
            {
                //Set the Error Log
                cErrorFlag = true;
                cErrorLog = "DB_GetGuestOccDrink :" + ex.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(curconn);
            }
        }
        public bool ChengeGuestOccDrinkStatus(int vGuestId, int vOccId,int vStatus)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spChengeGuestOccDrinkStatus";
                SqlParameter[] laSqlParam = new SqlParameter[3];
                laSqlParam[0] = new SqlParameter("@GuestId", SqlDbType.BigInt);
                laSqlParam[0].Value = vGuestId;
                laSqlParam[1] = new SqlParameter("@OccId", SqlDbType.BigInt);
                laSqlParam[1].Value = vOccId;
                laSqlParam[2] = new SqlParameter("@vStatus", SqlDbType.TinyInt);
                laSqlParam[2].Value = vStatus;
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_ChengeGuestOccDrinkStatus :" + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Menu counterpart of StoreGuestOccDrink: guest, occasion and menu ids go as BigInt to
        /// spStoreGuestOccMenu, with the same true or false result.
        /// </summary>
        public bool StoreGuestOccMenu(int vGuestId, int vOccId, int vMenuId)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spStoreGuestOccMenu";
                SqlParameter[] laSqlParam = new SqlParameter[3];
                laSqlParam[0] = new SqlParameter("@GuestId", SqlDbType.BigInt);
                laSqlParam[0].Value = vGuestId;
                laSqlParam[1] = new SqlParameter("@OccId", SqlDbType.BigInt);
                laSqlParam[1].Value = vOccId;
                laSqlParam[2] = new SqlParameter("@MenuId", SqlDbType.BigInt);
                laSqlParam[2].Value = vMenuId;
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_StoreGuestOccMenu :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Returns the rows of spGetGuestOccMenu for one guest and occasion. Id is mapped to
        /// GuestOccId, User_Id to GuestId and Menu_Type to MenuType; OccId and MenuId keep their
        /// names.
        /// </summary>
        public DataTable GetGuestOccMenu(int vGuestId, int vOccId)
        {
            SqlConnection curconn = null;
            try
            {
                ClearErrors();
                DataTable dtCustomers = new DataTable();
                dtCustomers.Columns.Add("GuestOccId");
                dtCustomers.Columns.Add("GuestId");
                dtCustomers.Columns.Add("OccId");
                dtCustomers.Columns.Add("MenuId");
                dtCustomers.Columns.Add("MenuType");
                string lcQuerystring = "spGetGuestOccMenu";
                SqlParameter[] laSqlParam = new SqlParameter[2];
                laSqlParam[0] = new SqlParameter("@GuestId", SqlDbType.BigInt);
                laSqlParam[0].Value = vGuestId;
                laSqlParam[1] = new SqlParameter("@OccId", SqlDbType.BigInt);
                laSqlParam[1].Value = vOccId;

                curconn = ocSql.OpenDatabaseConnection();
                SqlDataReader dr = ocSql.ExecuteReader(curconn, CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                while (dr.Read())
                {
                    dtCustomers.Rows.Add(dr["Id"], dr["User_Id"], dr["OccId"], dr["MenuId"], dr["Menu_Type"]);
                }
                dr.Close();
                return dtCustomers;
            }
            catch (Exception ex)
            {
                //Set the Error Log
                cErrorFlag = true;
                cErrorLog = "DB_GetGuestOccMenu :" + ex.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(curconn);
            }
        }
        public bool ChangeGuestOccMenuStatus(int vGuestId, int vOccId,int vStatus)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spChangeGuestOccMenuStatus";
                SqlParameter[] laSqlParam = new SqlParameter[3];
                laSqlParam[0] = new SqlParameter("@GuestId", SqlDbType.BigInt);
                laSqlParam[0].Value = vGuestId;
                laSqlParam[1] = new SqlParameter("@OccId", SqlDbType.BigInt);
                laSqlParam[1].Value = vOccId;
                laSqlParam[2] = new SqlParameter("@vStatus", SqlDbType.TinyInt);
                laSqlParam[2].Value = vStatus;
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_ChangeGuestOccMenuStatus :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Sends a user id, an event id and a parent id, all BigInt, to spStoreUserCompanion, and
        /// returns true once the call completes.
        /// </summary>
        public bool StoreUserCompanion(int vUserId, int vEventId, int vParentId)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spStoreUserCompanion";
                SqlParameter[] laSqlParam = new SqlParameter[3];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                laSqlParam[1] = new SqlParameter("@EventId", SqlDbType.BigInt);
                laSqlParam[1].Value = vEventId;
                laSqlParam[2] = new SqlParameter("@ParentId", SqlDbType.BigInt);
                laSqlParam[2].Value = vParentId;
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_StoreUserCompanion :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Reads spGetUserDetailsByIdJson for a user within an account into ten text columns. Id,
        /// User_Address, UserEmail, Adult_Status and UserImage are renamed to UserId, UserAddress,
        /// Email, AdultStatus and UserImg. No field is converted, so a DBNull image or address
        /// stays DBNull instead of failing the call.
        /// </summary>
        public DataTable GetUserDetailsByIdJson(int vUserId, int vAccountId)
        {
            SqlConnection curconn = null;
            try
            {
                ClearErrors();
                DataTable dtCustomers = new DataTable();
                dtCustomers.Columns.Add("UserId");
                dtCustomers.Columns.Add("FirstName");
                dtCustomers.Columns.Add("LastName");
                dtCustomers.Columns.Add("UserAddress");
                dtCustomers.Columns.Add("PhoneNumber");
                dtCustomers.Columns.Add("Email");
                dtCustomers.Columns.Add("GenderId");
                dtCustomers.Columns.Add("Gender");
                dtCustomers.Columns.Add("AdultStatus");
                dtCustomers.Columns.Add("UserImg");

                string lcQuerystring = "spGetUserDetailsByIdJson";
                SqlParameter[] laSqlParam = new SqlParameter[2];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                laSqlParam[1] = new SqlParameter("@AccountId", SqlDbType.BigInt);
                laSqlParam[1].Value = vAccountId;

                curconn = ocSql.OpenDatabaseConnection();
                SqlDataReader dr = ocSql.ExecuteReader(curconn, CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                while (dr.Read())
                {
                    dtCustomers.Rows.Add(dr["Id"],
                        dr["FirstName"],
                        dr["LastName"],
                        dr["User_Address"],
                        dr["PhoneNumber"],
                        dr["UserEmail"],
                        dr["GenderId"],
                        dr["Gender"],
                        dr["Adult_Status"],
                        dr["UserImage"]
                        );
                }
                dr.Close();
                return dtCustomers;
            }
            catch (Exception ex)
            {
                //Set the Error Log
                cErrorFlag = true;
                cErrorLog = "DB_GetUserDetailsByIdJson :" + ex.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(curconn);
            }
        }
        /// <summary>
        /// Reads spGetUserCompanion for a user within an account. The columns are the same as in
        /// GetUserDetailsByIdJson, except that the ninth holds DOB instead of AdultStatus.
        /// </summary>
        public DataTable GetUserCompanion(int vUserId, int vAccountId)
        {
            SqlConnection curconn = null;
            try
            {
                ClearErrors();
                DataTable dtCustomers = new DataTable();
                dtCustomers.Columns.Add("UserId");              
                dtCustomers.Columns.Add("FirstName");
                dtCustomers.Columns.Add("LastName");
                dtCustomers.Columns.Add("UserAddress");
                dtCustomers.Columns.Add("PhoneNumber");
                dtCustomers.Columns.Add("Email");
                dtCustomers.Columns.Add("GenderId");
                dtCustomers.Columns.Add("Gender");
                dtCustomers.Columns.Add("DOB");
                dtCustomers.Columns.Add("UserImg");

                string lcQuerystring = "spGetUserCompanion";
                SqlParameter[] laSqlParam = new SqlParameter[2];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                laSqlParam[1] = new SqlParameter("@AccountId", SqlDbType.BigInt);
                laSqlParam[1].Value = vAccountId;

                curconn = ocSql.OpenDatabaseConnection();
                SqlDataReader dr = ocSql.ExecuteReader(curconn, CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                while (dr.Read())
                {
                    // DOB is reformatted to yyyy-MM-dd text. Convert.ToDateTime throws on DBNull,
                    // so a single companion without a birth date makes the whole call return null,
                    // discarding rows already copied.
                    dtCustomers.Rows.Add(dr["Id"],
                        dr["FirstName"],
                        dr["LastName"],
                        dr["User_Address"],
                        dr["PhoneNumber"],
                        dr["UserEmail"],
                        dr["GenderId"],
                        dr["Gender"],
                        Convert.ToDateTime(dr["DOB"]).ToString("yyyy-MM-dd"),
                        dr["UserImage"]
                       
                        );
                }
                dr.Close();
                return dtCustomers;
            }
            catch (Exception ex)
            {
                //Set the Error Log
                cErrorFlag = true;
                cErrorLog = "DB_GetUserCompanion :" + ex.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(curconn);
            }
        }
        /// <summary>
        /// Lists the occasions spGetUserOcc returns for a user, with venue id and name, one table
        /// row per reader row.
        /// </summary>
        public DataTable GetUserOcc(int vUserId)
        {
            SqlConnection curconn = null;
            try
            {
                ClearErrors();
                DataTable dtCustomers = new DataTable();
                dtCustomers.Columns.Add("UserId");
                dtCustomers.Columns.Add("OccId");
                dtCustomers.Columns.Add("OccName");
                dtCustomers.Columns.Add("OccDate");
                dtCustomers.Columns.Add("OccTime");
                dtCustomers.Columns.Add("VenueId");
                dtCustomers.Columns.Add("VenueName");


                string lcQuerystring = "spGetUserOcc";
                SqlParameter[] laSqlParam = new SqlParameter[1];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                curconn = ocSql.OpenDatabaseConnection();
                SqlDataReader dr = ocSql.ExecuteReader(curconn, CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                while (dr.Read())
                {
                    // Occ_Date becomes yyyy-MM-dd text and Occ_Time becomes 24-hour HH:mm text, so
                    // a time stored as 7:30 pm reads 19:30. A DBNull in either field throws, and
                    // the method returns null.
                    dtCustomers.Rows.Add(dr["User_Id"],
                        dr["Occ_Id"],                        
                        dr["Occ_Name"],
                        Convert.ToDateTime(dr["Occ_Date"]).ToString("yyyy-MM-dd"),
                        Convert.ToDateTime(dr["Occ_Time"]).ToString("HH:mm"),
                        dr["Venue_Id"],
                        dr["Venue_Name"]
                        );
                }
                dr.Close();
                return dtCustomers;
            }
            catch (Exception ex)
            {
                //Set the Error Log
                cErrorFlag = true;
                cErrorLog = "DB_GetUserOcc :" + ex.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(curconn);
            }
        }
        public bool UpdateUserMaster(int vUserId,string vMobileNumber,string vEmailAddress)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spUpdateUserMaster";
                SqlParameter[] laSqlParam = new SqlParameter[3];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                laSqlParam[1] = new SqlParameter("@PhoneNuumber", SqlDbType.NVarChar, 100);
                laSqlParam[1].Value = vMobileNumber;
                laSqlParam[2] = new SqlParameter("@Email", SqlDbType.NVarChar, 100);
                laSqlParam[2].Value = vEmailAddress;
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_UpdateUserMaster :" + ex.Message;
                return false;
            }
        }
        public bool UpdateUserDetails(int vUserId,string vFirstName,string vLastName,string vUserAdd,int vGenderId,DateTime vDOB,int vUpdatedBy,DateTime vUpdatedOn,int vAdultStatus)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spUpdateUserDetails";
                SqlParameter[] laSqlParam = new SqlParameter[9];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                laSqlParam[1] = new SqlParameter("@FirstName", SqlDbType.NVarChar, 100);
                laSqlParam[1].Value = vFirstName;
                laSqlParam[2] = new SqlParameter("@LastName", SqlDbType.NVarChar, 100);
                laSqlParam[2].Value = vLastName;
                laSqlParam[3] = new SqlParameter("@UserAdd", SqlDbType.NVarChar, 100);
                laSqlParam[3].Value = vUserAdd;
                laSqlParam[4] = new SqlParameter("@GenderId", SqlDbType.Int);
                laSqlParam[4].Value = vGenderId;
                laSqlParam[5] = new SqlParameter("@DOB", SqlDbType.DateTime);
                // As in StoreUserDetails, the time part of vDOB never reaches the server.
                laSqlParam[5].Value = vDOB.ToString("yyyy-MM-dd");              
                laSqlParam[6] = new SqlParameter("@UpdatedBy", SqlDbType.BigInt);
                laSqlParam[6].Value = vUpdatedBy;
                laSqlParam[7] = new SqlParameter("@UpdatedOn", SqlDbType.DateTime);
                laSqlParam[7].Value = vUpdatedOn.ToString("yyyy-MM-dd HH:mm:ss");
                laSqlParam[8] = new SqlParameter("@AdultStaus", SqlDbType.Int);
                laSqlParam[8].Value = vAdultStatus;
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_UpdateUserDetails :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Finds users by mobile number and dialing code through spGetUIdMobNo. Id becomes UserId
        /// and UserEmail becomes Email, while UserStatus, FirstName and LastName keep their names.
        /// An empty table means no user has that number and code pair.
        /// </summary>
        public DataTable GetUIdMobNo(string vMobileNumber,string vDialingCode)
        {
            SqlConnection curconn = null;
            try
            {
                ClearErrors();
                DataTable dtCustomers = new DataTable();
                dtCustomers.Columns.Add("UserId");
                dtCustomers.Columns.Add("UserStatus");
                dtCustomers.Columns.Add("FirstName");
                dtCustomers.Columns.Add("LastName");
                dtCustomers.Columns.Add("Email");

                string lcQuerystring = "spGetUIdMobNo";
                curconn = ocSql.OpenDatabaseConnection();
                SqlParameter[] laSqlParam = new SqlParameter[2];
                laSqlParam[0] = new SqlParameter("@MobileNumber", SqlDbType.NVarChar, 50);
                laSqlParam[0].Value = vMobileNumber; 
                laSqlParam[1] = new SqlParameter("@DialingCode", SqlDbType.NVarChar, 50);
                laSqlParam[1].Value = vDialingCode;
                SqlDataReader dr = ocSql.ExecuteReader(curconn, CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                while (dr.Read())
                {
                    dtCustomers.Rows.Add(dr["Id"], dr["UserStatus"], dr["FirstName"], dr["LastName"],dr["UserEmail"]);
                }
                dr.Close();
                return dtCustomers;
            }
            catch (Exception ex)
            {
                //Set the Error Log
                cErrorFlag = true;
                cErrorLog = "DB_GetUIdMobNo :" + ex.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(curconn);
            }
        }
        /// <summary>
        /// Sends a status (Int) and a user id (BigInt) to spChangeUserStatus. The status comes
        /// first in the signature, so a call with the two ints swapped still compiles and sends the
        /// values under the wrong names.
        /// </summary>
        public bool ChangeUserStatus(int vStatus,int vUserId)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spChangeUserStatus";
                SqlParameter[] laSqlParam = new SqlParameter[2];
                laSqlParam[0] = new SqlParameter("@Status", SqlDbType.Int);
                laSqlParam[0].Value = vStatus;
                laSqlParam[1] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[1].Value = vUserId;
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_ChangeUserStatus:" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Runs spGetUIdMobNo with the same two parameters and the same column mapping as
        /// GetUIdMobNo, so both return identical tables for the same input. Only the ErrorLog
        /// prefix differs.
        /// </summary>
        public DataTable GetAccIdUIdMobNo(string vMobileNumber,string vDialingCode)
        {
            SqlConnection curconn = null;
            try
            {
                ClearErrors();
                DataTable dtCustomers = new DataTable();
                dtCustomers.Columns.Add("UserId");
                dtCustomers.Columns.Add("UserStatus");
                dtCustomers.Columns.Add("FirstName");
                dtCustomers.Columns.Add("LastName");
                dtCustomers.Columns.Add("Email");

                string lcQuerystring = "spGetUIdMobNo";
                curconn = ocSql.OpenDatabaseConnection();
                SqlParameter[] laSqlParam = new SqlParameter[2];
                laSqlParam[0] = new SqlParameter("@MobileNumber", SqlDbType.NVarChar, 50);
                laSqlParam[0].Value = vMobileNumber;
                laSqlParam[1] = new SqlParameter("@DialingCode", SqlDbType.NVarChar, 50);
                laSqlParam[1].Value = vDialingCode;
                SqlDataReader dr = ocSql.ExecuteReader(curconn, CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                while (dr.Read())
                {
                    dtCustomers.Rows.Add(dr["Id"], dr["UserStatus"], dr["FirstName"], dr["LastName"], dr["UserEmail"]);
                }
                dr.Close();
                return dtCustomers;
            }
            catch (Exception ex)
            {
                //Set the Error Log
                cErrorFlag = true;
                cErrorLog = "DB_GetAccIdUIdMobNo :" + ex.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(curconn);
            }
        }

        /// <summary>
        /// Reports whether spUserOTPVerify returns at least one row for the user id and OTP text.
        /// Only HasRows is checked and no column is read. A false result covers both a non-matching
        /// OTP and a failure, which ErrorFlag separates.
        /// </summary>
        public bool UserOTPVerify(int vUserId,string vOTP)
        {
            SqlConnection curconn = null;
            try
            {
                ClearErrors();
                string lcQuerystring = "spUserOTPVerify";
                SqlParameter[] laSqlParam = new SqlParameter[2];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                laSqlParam[1] = new SqlParameter("@OTP", SqlDbType.NVarChar, 50);
                laSqlParam[1].Value = vOTP;
                curconn = ocSql.OpenDatabaseConnection();
                SqlDataReader dr = ocSql.ExecuteReader(curconn, CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                // HasRows is read without calling Read. The reader is closed on each branch before
                // the return, and finally then closes the connection.
                if (dr.HasRows)
                {
                    dr.Close();
                    return true;
                }
                else
                {
                    dr.Close();
                    return false;
                }                
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_UserOTPVerify :" + ex.Message;
                return false;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(curconn);
            }
        }
        /// <summary>
        /// Sends only the user id to spUpdateUserOTPInValid. Which rows change, and how, is decided
        /// entirely by the procedure; the method returns true once the call completes.
        /// </summary>
        public bool UpdateUserOTPInValid(int vUserId)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spUpdateUserOTPInValid";
                SqlParameter[] laSqlParam = new SqlParameter[1];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_UpdateUserOTPInValid :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Returns the first value of spGetUserHashKey as text. A null or DBNull result and a
        /// failure all come back as an empty string, and only the failure sets ErrorFlag.
        /// </summary>
        public string GetUserHashKey(int vUserId)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spGetUserHashKey";            
                SqlParameter[] laSqlParam = new SqlParameter[1];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                string userhashkey = Convert.ToString(ocSql.ExecuteScalar(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam));
                return userhashkey;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetUserHashKey :" + ex.Message;
                return string.Empty;
            }
        }
        /// <summary>
        /// Returns the role id from spGetUserRole's first value via Convert.ToInt32. A null result
        /// gives 0 without an error. DBNull, a value above 2147483647 or any other exception also
        /// give 0, but with ErrorFlag set.
        /// </summary>
        public int GetUserRole(int vUserId)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spGetUserRole";            
                SqlParameter[] laSqlParam = new SqlParameter[1];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                int roleId = Convert.ToInt32(ocSql.ExecuteScalar(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam));
                return roleId;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetUserRole :" + ex.Message;
                return 0;
            }
        }
        /// <summary>
        /// Returns true when spUserHashKeyVerify yields any row for the user id and hash key,
        /// declared NVarChar 50. As in UserOTPVerify, a false result can also come from a failure.
        /// </summary>
        public bool UserHashKeyVerify(int vUserId,string vHashKey)
        {
            SqlConnection curconn = null;
            try
            {
                ClearErrors();
                string lcQuerystring = "spUserHashKeyVerify";
                SqlParameter[] laSqlParam = new SqlParameter[2];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                laSqlParam[1] = new SqlParameter("@HashKey", SqlDbType.NVarChar, 50);
                laSqlParam[1].Value = vHashKey;
                curconn = ocSql.OpenDatabaseConnection();
                SqlDataReader dr = ocSql.ExecuteReader(curconn, CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                if (dr.HasRows)
                {
                    dr.Close();
                    return true;
                }
                else
                {
                    dr.Close();
                    return false;
                }                
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_UserHashKeyVerify :" + ex.Message;
                return false;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(curconn);
            }
        }
        /// <summary>
        /// Sends event name, date, budget, creator, creation time, occasion name and type to
        /// spStoreEventInfo, and returns true or false but no id. GetEventInfoId takes five of
        /// these values, leaving out CreatedBy and CreatedOn, formatted in the same way.
        /// </summary>
        public bool StoreEventInfo(string vEventName, DateTime vEventDate, double vEventBudget, int vCreatedBy, string vOccName, int vEventTypeId,DateTime vCreatedOn)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spStoreEventInfo";
                SqlParameter[] laSqlParam = new SqlParameter[7];
                laSqlParam[0] = new SqlParameter("@EventName", SqlDbType.NVarChar, 100);
                laSqlParam[0].Value = vEventName;
                laSqlParam[1] = new SqlParameter("@EventDate", SqlDbType.DateTime);
                laSqlParam[1].Value = vEventDate.ToString("yyyy-MM-dd");
                // The budget parameter is declared decimal with precision 18 and scale 2, while
                // the method takes a double. The double is converted to decimal when the command
                // runs.
                laSqlParam[2] = new SqlParameter("@EventBudget", SqlDbType.Decimal);
                laSqlParam[2].Precision = 18;
                laSqlParam[2].Scale = 2;
                laSqlParam[2].Value = vEventBudget;
                laSqlParam[3] = new SqlParameter("@CreatedBy", SqlDbType.BigInt);
                laSqlParam[3].Value = vCreatedBy;
                laSqlParam[4] = new SqlParameter("@CreatedOn", SqlDbType.DateTime);
                laSqlParam[4].Value = vCreatedOn.ToString("yyyy-MM-dd HH:mm:ss"); ;
                laSqlParam[5] = new SqlParameter("@OccName", SqlDbType.NVarChar, 100);
                laSqlParam[5].Value = vOccName;
                laSqlParam[6] = new SqlParameter("@EventTypeId", SqlDbType.Int);
                laSqlParam[6].Value = vEventTypeId;
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "db_StoreEventInfo :" + ex.Message;
                return false;
            }
        }        
        /// <summary>
        /// Sends venue, date, time, name, description, creator, creation time and an event id to
        /// spStoreEvent. GetEventMasterId sends the same eight values, under the same names and
        /// with the same formatting, to spGetEventIdByData.
        /// </summary>
        public bool StoreEventMaster(int vVenueId, DateTime vEventDate, DateTime vEventTime, string vEventName, string vDiscription, int vCreatedBy, DateTime vCreatedOn, int vEventId)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spStoreEvent";
                SqlParameter[] laSqlParam = new SqlParameter[8];
                laSqlParam[0] = new SqlParameter("@VenueId", SqlDbType.BigInt);
                laSqlParam[0].Value = vVenueId;
                laSqlParam[1] = new SqlParameter("@EventDate", SqlDbType.DateTime);
                laSqlParam[1].Value = vEventDate.ToString("yyyy-MM-dd");
                laSqlParam[2] = new SqlParameter("@EventTime", SqlDbType.DateTime);
                // The format string starts with a fixed date written as literal characters, so
                // only the hour and minute of vEventTime are used. A time of 18:45:30 on any day
                // is sent as that fixed date followed by 18:45, with seconds dropped.
                laSqlParam[2].Value = vEventTime.ToString("1900-01-01 HH:mm");
                laSqlParam[3] = new SqlParameter("@EventName", SqlDbType.NVarChar, 50);
                laSqlParam[3].Value = vEventName;
                // @Discription is declared with no size, so SqlParameter takes the length from the
                // string passed, however long it is.
                laSqlParam[4] = new SqlParameter("@Discription", SqlDbType.NVarChar);
                laSqlParam[4].Value = vDiscription;
                laSqlParam[5] = new SqlParameter("@CreatedBy", SqlDbType.BigInt);
                laSqlParam[5].Value = vCreatedBy;
                laSqlParam[6] = new SqlParameter("@CreatedOn", SqlDbType.DateTime);
                laSqlParam[6].Value = vCreatedOn.ToString("yyyy-MM-dd HH:mm:ss"); ;
                laSqlParam[7] = new SqlParameter("@EventId", SqlDbType.BigInt);
                laSqlParam[7].Value = vEventId;
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "db_StoreEventMaster :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Returns the id spGetEventInfoId gives for five event fields, formatted as StoreEventInfo
        /// formats them. As in GetUserId, 0 means either no result or a failure. Failures are
        /// logged under the prefix DB_GetWeddingInfoId.
        /// </summary>
        public int GetEventInfoId(string vEventName, DateTime vEventDate, double vEventBudget, string vOccName, int vEventTypeId)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spGetEventInfoId";
                SqlParameter[] laSqlParam = new SqlParameter[5];
                laSqlParam[0] = new SqlParameter("@EventName", SqlDbType.NVarChar, 100);
                laSqlParam[0].Value = vEventName;
                laSqlParam[1] = new SqlParameter("@EventDate", SqlDbType.DateTime);
                laSqlParam[1].Value = vEventDate.ToString("yyyy-MM-dd");
                laSqlParam[2] = new SqlParameter("@EventBudget", SqlDbType.Decimal);
                laSqlParam[2].Precision = 18;
                laSqlParam[2].Scale = 2;
                laSqlParam[2].Value = vEventBudget;
                laSqlParam[3] = new SqlParameter("@OccName", SqlDbType.NVarChar, 100);
                laSqlParam[3].Value = vOccName;
                laSqlParam[4] = new SqlParameter("@EventTypeId", SqlDbType.Int);
                laSqlParam[4].Value = vEventTypeId;
                int weddinginfoId = Convert.ToInt32(ocSql.ExecuteScalar(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam));
                return weddinginfoId;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetWeddingInfoId :" + ex.Message;
                return 0;
            }
        }
        /// <summary>
        /// Returns the id spGetEventIdByData gives for the eight values StoreEventMaster sends.
        /// EventTime and CreatedOn are truncated the same way here, so matching inputs produce
        /// matching strings. 0 means no result or a failure, as in GetUserId.
        /// </summary>
        public int GetEventMasterId(int vVenueId,DateTime vEventDate,DateTime vEventTime,string vEventName,string vDiscription,int vCreatedBy,DateTime vCreatedOn,int vEventId)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spGetEventIdByData";
                SqlParameter[] laSqlParam = new SqlParameter[8];
                laSqlParam[0] = new SqlParameter("@VenueId", SqlDbType.BigInt);
                laSqlParam[0].Value = vVenueId;
                laSqlParam[1] = new SqlParameter("@EventDate", SqlDbType.DateTime);
                laSqlParam[1].Value = vEventDate.ToString("yyyy-MM-dd");
                laSqlParam[2] = new SqlParameter("@EventTime", SqlDbType.DateTime);
                laSqlParam[2].Value = vEventTime.ToString("1900-01-01 HH:mm");
                laSqlParam[3] = new SqlParameter("@EventName", SqlDbType.NVarChar, 50);
                laSqlParam[3].Value = vEventName;
                laSqlParam[4] = new SqlParameter("@Discription", SqlDbType.NVarChar);
                laSqlParam[4].Value = vDiscription;
                laSqlParam[5] = new SqlParameter("@CreatedBy", SqlDbType.BigInt);
                laSqlParam[5].Value = vCreatedBy;
                laSqlParam[6] = new SqlParameter("@CreatedOn", SqlDbType.DateTime);
                laSqlParam[6].Value = vCreatedOn.ToString("yyyy-MM-dd HH:mm:ss");
                laSqlParam[7] = new SqlParameter("@EventId", SqlDbType.BigInt);
                laSqlParam[7].Value = vEventId;
                int weddinginfoId = Convert.ToInt32(ocSql.ExecuteScalar(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam));
                return weddinginfoId;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetEventMasterId :" + ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// Reads the whole spGetTaskListDefault list without filters. Id, DaysBefore, TaskList and
        /// Category_Id are mapped to TaskId, TaskDays, TaskName and CategoryId, one table row per
        /// reader row.
        /// </summary>
        public DataTable GetTaskListDefault()
        {
            SqlConnection curconn = null;
            try
            {
                ClearErrors();
                DataTable dtCustomers = new DataTable();
                dtCustomers.Columns.Add("TaskId");
                dtCustomers.Columns.Add("TaskDays");
                dtCustomers.Columns.Add("TaskName");
                dtCustomers.Columns.Add("CategoryId");

                string lcQuerystring = "spGetTaskListDefault";
                curconn = ocSql.OpenDatabaseConnection();
                // null is passed in place of a parameter array because this procedure call carries
                // no inputs.
                SqlDataReader dr = ocSql.ExecuteReader(curconn, CommandType.StoredProcedure, lcQuerystring, null);
                while (dr.Read())
                {
                    dtCustomers.Rows.Add(dr["Id"], dr["DaysBefore"],dr["TaskList"],dr["Category_Id"]);
                }
                dr.Close();
                return dtCustomers;
            }
            catch (Exception ex)
            {
                //Set the Error Log
                cErrorFlag = true;
                cErrorLog = "DB_GetTaskListDefault :" + ex.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(curconn);
            }
        }
        /// <summary>
        /// Sends thirteen task values to spStoreTaskMgnt: twelve come from the arguments, and
        /// DefaultEntry is fixed at 0. Every task saved through this method therefore carries 0 in
        /// that field, whatever the caller passes.
        /// </summary>
        public bool StoreTaskMgnt(string vTaskName, int vTaskPriority, DateTime vTaskDate, int vTaskCatId, string vNote, int vAssignToId, int vIsDone, int vUserId, DateTime vCreatedOn, int vEventId, DateTime vRemindme, int vTaskDefId)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spStoreTaskMgnt";
                SqlParameter[] laSqlParam = new SqlParameter[13];
                laSqlParam[0] = new SqlParameter("@TaskName", SqlDbType.NVarChar);
                laSqlParam[0].Value = vTaskName;
                // TaskPriority and IsDone are TinyInt, so both must lie between 0 and 255, or the
                // call fails and returns false.
                laSqlParam[1] = new SqlParameter("@TaskPriority", SqlDbType.TinyInt);
                laSqlParam[1].Value = vTaskPriority;
                laSqlParam[2] = new SqlParameter("@TaskDate", SqlDbType.DateTime);
                laSqlParam[2].Value = vTaskDate.ToString("yyyy-MM-dd");
                laSqlParam[3] = new SqlParameter("@TaskCatId", SqlDbType.Int);
                laSqlParam[3].Value = vTaskCatId;
                laSqlParam[4] = new SqlParameter("@Note", SqlDbType.NVarChar, 100);
                laSqlParam[4].Value = vNote;
                laSqlParam[5] = new SqlParameter("@AssignToId", SqlDbType.Int);
                laSqlParam[5].Value = vAssignToId;
                laSqlParam[6] = new SqlParameter("@IsDone", SqlDbType.TinyInt);
                laSqlParam[6].Value = vIsDone;
                laSqlParam[7] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[7].Value = vUserId;
                laSqlParam[8] = new SqlParameter("@CreatedOn", SqlDbType.DateTime);
                laSqlParam[8].Value = vCreatedOn.ToString("yyyy-MM-dd HH:mm:ss"); 
                laSqlParam[9] = new SqlParameter("@EventId", SqlDbType.BigInt);
                laSqlParam[9].Value = vEventId;
                laSqlParam[10] = new SqlParameter("@RemindMe", SqlDbType.DateTime);
                // Only the hour and minute of vRemindme are sent; its date and seconds are
                // dropped. A reminder at 08:15:40 goes out as 08:15.
                laSqlParam[10].Value = vRemindme.ToString("HH:mm");
                laSqlParam[11] = new SqlParameter("@DefaultEntry", SqlDbType.TinyInt);
                // The text "0" is assigned to a TinyInt parameter and becomes the number 0 when
                // the command runs.
                laSqlParam[11].Value = "0";
                laSqlParam[12] = new SqlParameter("@TaskDefId", SqlDbType.Int);
                laSqlParam[12].Value = vTaskDefId;

                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_StoreTaskMgnt :" + ex.Message;
                return false;
            }
        }
        
        /// <summary>
        /// Looks up users by mobile number alone through spCheckMobileNo and returns id, number,
        /// email, hash key, role id and status. Role_Id is renamed UserRole and PhoneNumber is
        /// renamed MobileNo. CheckMobileNumberWithDCode returns the same six columns but also
        /// matches on dialing code.
        /// </summary>
        public DataTable CheckMobileNumber(string vMobileNumber)
        {
            SqlConnection curconn = null;
            try
            {
                ClearErrors();
                DataTable dtCustomers = new DataTable();
                dtCustomers.Columns.Add("UserId");
                dtCustomers.Columns.Add("MobileNo");
                dtCustomers.Columns.Add("UserEmail");
                dtCustomers.Columns.Add("HashKey");
                dtCustomers.Columns.Add("UserRole");
                dtCustomers.Columns.Add("UserStatus");

                string lcQuerystring = "spCheckMobileNo";

                SqlParameter[] laSqlParam = new SqlParameter[1];
                laSqlParam[0] = new SqlParameter("@MobileNo", SqlDbType.NVarChar, 50);
                laSqlParam[0].Value = vMobileNumber;

                curconn = ocSql.OpenDatabaseConnection();
                SqlDataReader dr = ocSql.ExecuteReader(curconn, CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                while (dr.Read())
                {
                    dtCustomers.Rows.Add(
                        dr["Id"],
                        dr["PhoneNumber"],
                        dr["UserEmail"],
                        dr["HashKey"],
                        dr["Role_Id"],
                        dr["UserStatus"]
                        );
                }
                dr.Close();
                return dtCustomers;
            }
            catch (Exception ex)
            {
                //Set the Error Log
                cErrorFlag = true;
                cErrorLog = "DB_CheckMobileNumber :" + ex.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(curconn);
            }
        }

        /// <summary>
        /// Lists a user's events from spGetUserEvent with the event date as yyyy-MM-dd text.
        /// GetUserEventWeb calls the same procedure and differs only in the date format it
        /// produces.
        /// </summary>
        public DataTable GetUserEvent(int vUserId)
        {
            SqlConnection curconn = null;
            try
            {
                ClearErrors();
                DataTable dtCustomers = new DataTable();
                dtCustomers.Columns.Add("UserId");
                dtCustomers.Columns.Add("EventId");
                dtCustomers.Columns.Add("EventName");
                dtCustomers.Columns.Add("EventDate");
                dtCustomers.Columns.Add("EventImage");
                
                string lcQuerystring = "spGetUserEvent";
                SqlParameter[] laSqlParam = new SqlParameter[1];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                curconn = ocSql.OpenDatabaseConnection();
                SqlDataReader dr = ocSql.ExecuteReader(curconn, CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                while (dr.Read())
                {
                    // A DBNull Event_Date makes Convert.ToDateTime throw, so one event without a
                    // date turns the whole result into null.
                    dtCustomers.Rows.Add(dr["User_Id"],
                        dr["Event_Id"],
                        dr["Event_Name"],
                        Convert.ToDateTime(dr["Event_Date"]).ToString("yyyy-MM-dd"),
                        dr["Event_Image"]
                        );
                }
                dr.Close();
                return dtCustomers;
            }
            catch (Exception ex)
            {
                //Set the Error Log
                cErrorFlag = true;
                cErrorLog = "DB_GetUserEvent :" + ex.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(curconn);
            }
        }
        /// <summary>
        /// Reads spGetWeddingInfo for one event into seven columns. The first column is named
        /// EVentId; DataTable name lookups ignore case when there is no exact match, so "EventId"
        /// still finds it.
        /// </summary>
        public DataTable GetEventInfo(int vEventId)
        {
            SqlConnection curconn = null;
            try
            {
                ClearErrors();
                DataTable dtCustomers = new DataTable();
                dtCustomers.Columns.Add("EVentId");
                dtCustomers.Columns.Add("EventName");
                dtCustomers.Columns.Add("EventDate");
                dtCustomers.Columns.Add("EventBudget");
                dtCustomers.Columns.Add("OccName");
                dtCustomers.Columns.Add("EventTypeId");
                dtCustomers.Columns.Add("EventType");


                string lcQuerystring = "spGetWeddingInfo";
                curconn = ocSql.OpenDatabaseConnection();
                SqlParameter[] laSqlParam = new SqlParameter[1];
                laSqlParam[0] = new SqlParameter("@EventId", SqlDbType.BigInt);
                laSqlParam[0].Value = vEventId;
                SqlDataReader dr = ocSql.ExecuteReader(curconn, CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                while (dr.Read())
                {
                    // Event_Date is stored as the reader returns it, without the explicit format
                    // the other event readers apply, so its text form is not fixed by this method.
                    dtCustomers.Rows.Add(dr["Id"],
                        dr["Event_Name"],
                        dr["Event_Date"],
                        dr["Event_Budget"],
                        dr["Occassion_Name"],
                        dr["EventType_Id"],
                        dr["EventType"]
                        );
                }
                dr.Close();
                return dtCustomers;
            }
            catch (Exception ex)
            {
                //Set the Error Log
                cErrorFlag = true;
                cErrorLog = "DB_GetEventInfo :" + ex.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(curconn);
            }
        }
        /// <summary>
        /// Sends new name, date, budget, type and the updating user for an event info id to
        /// spUpdateEventInfo. UpdatedOn is not taken from the caller but from DateTime.Now, the
        /// local clock of the machine running this code, to the second.
        /// </summary>
        public bool UpdateEventInfo(int vWedInfoId, string vWeddingName, DateTime vWeddingDate, double vWeddingBudget, int vUpdtaedBy,int vEventTypeId)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spUpdateEventInfo";
                SqlParameter[] laSqlParam = new SqlParameter[7];
                laSqlParam[0] = new SqlParameter("@EventInfoId", SqlDbType.BigInt);
                laSqlParam[0].Value = vWedInfoId;
                laSqlParam[1] = new SqlParameter("@EventName", SqlDbType.NVarChar, 100);
                laSqlParam[1].Value = vWeddingName;
                laSqlParam[2] = new SqlParameter("@EventDate", SqlDbType.DateTime);
                laSqlParam[2].Value = vWeddingDate.ToString("yyyy-MM-dd");
                laSqlParam[3] = new SqlParameter("@EventBudget", SqlDbType.Decimal);
                laSqlParam[3].Precision = 18;
                laSqlParam[3].Scale = 2;
                laSqlParam[3].Value = vWeddingBudget;
                laSqlParam[4] = new SqlParameter("@UpdatedBy", SqlDbType.BigInt);
                laSqlParam[4].Value = vUpdtaedBy;
                laSqlParam[5] = new SqlParameter("@UpdatedOn", SqlDbType.DateTime);
                laSqlParam[5].Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                laSqlParam[6] = new SqlParameter("@EventTypeId", SqlDbType.Int);
                laSqlParam[6].Value = vEventTypeId;
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "db_UpdateWeddingInfo :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Sends the same kind of values as UpdateEventInfo to spStoreEventInfolog, with CreatedOn
        /// from DateTime.Now. Each call reads the clock on its own, so calling both for one change
        /// can give timestamps a second or more apart.
        /// </summary>
        public bool StoreEventInfolog(int vWedInfoId, string vWeddingName, DateTime vWeddingDate, double vWeddingBudget, int vCreatedBy, int vEventTypeId)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spStoreEventInfolog";
                SqlParameter[] laSqlParam = new SqlParameter[7];
                laSqlParam[0] = new SqlParameter("@EventInfoId", SqlDbType.BigInt);
                laSqlParam[0].Value = vWedInfoId;
                laSqlParam[1] = new SqlParameter("@EventName", SqlDbType.NVarChar, 100);
                laSqlParam[1].Value = vWeddingName;
                laSqlParam[2] = new SqlParameter("@EventDate", SqlDbType.DateTime);
                laSqlParam[2].Value = vWeddingDate.ToString("yyyy-MM-dd");
                laSqlParam[3] = new SqlParameter("@EventBudget", SqlDbType.Decimal);
                laSqlParam[3].Precision = 18;
                laSqlParam[3].Scale = 2;
                laSqlParam[3].Value = vWeddingBudget;
                laSqlParam[4] = new SqlParameter("@CreatedBy", SqlDbType.BigInt);
                laSqlParam[4].Value = vCreatedBy;
                laSqlParam[5] = new SqlParameter("@CreatedOn", SqlDbType.DateTime);
                laSqlParam[5].Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                laSqlParam[6] = new SqlParameter("@EventTypeId", SqlDbType.Int);
                laSqlParam[6].Value = vEventTypeId;
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "db_StoreWeddingInfolog :" + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Sends user, role and event ids, all declared BigInt, to spStoreUserRole, and returns
        /// true once the call completes.
        /// </summary>
        public bool StoreUserRole(int vUserId, int vRoleId, int vEventId)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spStoreUserRole";
                SqlParameter[] laSqlParam = new SqlParameter[3];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                laSqlParam[1] = new SqlParameter("@RoleId", SqlDbType.BigInt);
                laSqlParam[1].Value = vRoleId;
                laSqlParam[2] = new SqlParameter("@EventId", SqlDbType.BigInt);
                laSqlParam[2].Value = vEventId;
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_StoreUserRole :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Takes the same three BigInt parameters, under the same names, as StoreUserRole, but
        /// sends them to spUpdateUserRole.
        /// </summary>
        public bool UpdateUserRole(int vUserId, int vRoleId, int vEventId)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spUpdateUserRole";
                SqlParameter[] laSqlParam = new SqlParameter[3];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                laSqlParam[1] = new SqlParameter("@RoleId", SqlDbType.BigInt);
                laSqlParam[1].Value = vRoleId;
                laSqlParam[2] = new SqlParameter("@EventId", SqlDbType.BigInt);
                laSqlParam[2].Value = vEventId;
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_UpdateUserRole :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Sends a user id and an event id to spUpdateEventGuestEventId. Whatever that procedure
        /// changes, it is keyed only on these two values.
        /// </summary>
        public bool UpdateEventGuestEventId(int vUserId,int vEventId)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spUpdateEventGuestEventId";
                SqlParameter[] laSqlParam = new SqlParameter[2];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                laSqlParam[1] = new SqlParameter("@EventId", SqlDbType.BigInt);
                laSqlParam[1].Value = vEventId;
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_UpdateEventGuestEventId :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Reads spCheckUserEventRole for one event and user into UserId, EventId and RoleId. The
        /// EventId column is filled from the reader's Account_Id field, so it holds whatever the
        /// procedure returns under that name.
        /// </summary>
        public DataTable CheckUserEventRole(int vEventId, int vUserId)
        {
            SqlConnection curconn = null;
            try
            {
                ClearErrors();
                DataTable dtCustomers = new DataTable();
                dtCustomers.Columns.Add("UserId");
                dtCustomers.Columns.Add("EventId");
                dtCustomers.Columns.Add("RoleId");
                string lcQuerystring = "spCheckUserEventRole";
                SqlParameter[] laSqlParam = new SqlParameter[2];
                laSqlParam[0] = new SqlParameter("@EventId", SqlDbType.BigInt);
                laSqlParam[0].Value = vEventId;
                 laSqlParam[1] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[1].Value = vUserId;
                curconn = ocSql.OpenDatabaseConnection();
                SqlDataReader dr = ocSql.ExecuteReader(curconn, CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                while (dr.Read())
                {
                    dtCustomers.Rows.Add(dr["User_Id"],
                        dr["Account_Id"],                        
                        dr["Role_Id"]
                        );
                }
                dr.Close();
                return dtCustomers;
            }
            catch (Exception ex)
            {
                //Set the Error Log
                cErrorFlag = true;
                cErrorLog = "DB_CheckUserEventRole :" + ex.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(curconn);
            }
        }
        /// <summary>
        /// Sends a guest's name, address, gender, adult flag, creator and dialing code for an event
        /// to spStoreEventGuest. CreatedOn is taken from DateTime.Now, whereas StoreUserDetails
        /// receives it from the caller.
        /// </summary>
        public bool StoreEventGuest(int vUserId,int vEventId,string vFirstName,string vLastName,string vUserAddress,int vGenderId,int vAdultStatus,int vCreatedBy,string vDialingCode)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spStoreEventGuest";
                SqlParameter[] laSqlParam = new SqlParameter[10];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                laSqlParam[1] = new SqlParameter("@EventId", SqlDbType.BigInt);
                laSqlParam[1].Value = vEventId;
                laSqlParam[2] = new SqlParameter("@FirstName", SqlDbType.NVarChar, 100);
                laSqlParam[2].Value = vFirstName;
                laSqlParam[3] = new SqlParameter("@LastName", SqlDbType.NVarChar, 100);
                laSqlParam[3].Value = vLastName;
                laSqlParam[4] = new SqlParameter("@UserAddress", SqlDbType.NVarChar, 100);
                laSqlParam[4].Value = vUserAddress;
                laSqlParam[5] = new SqlParameter("@GenderId", SqlDbType.Int);
                laSqlParam[5].Value = vGenderId;
                laSqlParam[6] = new SqlParameter("@AdultStatus", SqlDbType.Int);
                laSqlParam[6].Value = vAdultStatus;
                laSqlParam[7] = new SqlParameter("@CreatedBy", SqlDbType.BigInt);
                laSqlParam[7].Value = vCreatedBy;
                laSqlParam[8] = new SqlParameter("@CreatedOn", SqlDbType.DateTime);
                laSqlParam[8].Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                laSqlParam[9] = new SqlParameter("@DialingCode", SqlDbType.NVarChar, 50);
                laSqlParam[9].Value = vDialingCode;
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_StoreEventGuest :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Reads spGetUserDetailsByUserId for one user into seven text columns. User_Address,
        /// Invitation_Status, Adult_Status and Dialing_Code are renamed UserAddress,
        /// InvitationStatus, AdultStatus and DialingCode.
        /// </summary>
        public DataTable GetUserDetailsByUserId(int vUserId)
        {
            SqlConnection curconn = null;
            try
            {
                ClearErrors();
                DataTable dtCustomers = new DataTable();
                dtCustomers.Columns.Add("FirstName");
                dtCustomers.Columns.Add("LastName");
                dtCustomers.Columns.Add("UserAddress");
                dtCustomers.Columns.Add("GenderId");
                dtCustomers.Columns.Add("InvitationStatus");
                dtCustomers.Columns.Add("AdultStatus");
                dtCustomers.Columns.Add("DialingCode");


                string lcQuerystring = "spGetUserDetailsByUserId";
                SqlParameter[] laSqlParam = new SqlParameter[1];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;

                curconn = ocSql.OpenDatabaseConnection();
                SqlDataReader dr = ocSql.ExecuteReader(curconn, CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                while (dr.Read())
                {
                    dtCustomers.Rows.Add(dr["FirstName"],dr["LastName"], dr["User_Address"], dr["GenderId"],dr["Invitation_Status"],dr["Adult_Status"], dr["Dialing_Code"]);
                }
                dr.Close();
                return dtCustomers;
            }
            catch (Exception ex)
            {
                //Set the Error Log
                cErrorFlag = true;
                cErrorLog = "DB_GetUserDetailsByUserId :" + ex.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(curconn);
            }
        }

        /// <summary>
        /// The token is declared NVarChar with no size, so it is sent at whatever length the caller
        /// supplies. The method returns true once spStoreUserToken completes.
        /// </summary>
        public bool StoreUserToken(int vUserId,string vToken)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spStoreUserToken";
                SqlParameter[] laSqlParam = new SqlParameter[2];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                laSqlParam[1] = new SqlParameter("@UserToken", SqlDbType.NVarChar);
                laSqlParam[1].Value = vToken;
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_StoreUserToken :" + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Sends a user id, a notification type id (both BigInt) and a status to
        /// spStoreUserNotification. The status is TinyInt, so only 0 to 255 is accepted.
        /// </summary>
        public bool StoreUserNotification(int vUserId,int vNotiTypeId,int vStatus)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spStoreUserNotification";
                SqlParameter[] laSqlParam = new SqlParameter[3];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                laSqlParam[1] = new SqlParameter("@NotiTypeId", SqlDbType.BigInt);
                laSqlParam[1].Value = vNotiTypeId;
                laSqlParam[2] = new SqlParameter("@NotiStatus", SqlDbType.TinyInt);
                laSqlParam[2].Value = vStatus;
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_StoreUserNotification :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Reads the full spGetNotificationMaster list with no inputs, mapping Id to NotiId and
        /// Notification_Type to NotiType.
        /// </summary>
        public DataTable GetNotificationMaster()
        {
            SqlConnection curconn = null;
            try
            {
                ClearErrors();
                DataTable dtCustomers = new DataTable();
                dtCustomers.Columns.Add("NotiId");
                dtCustomers.Columns.Add("NotiType");

                string lcQuerystring = "spGetNotificationMaster";

                curconn = ocSql.OpenDatabaseConnection();
                SqlDataReader dr = ocSql.ExecuteReader(curconn, CommandType.StoredProcedure, lcQuerystring, null);
                while (dr.Read())
                {
                    dtCustomers.Rows.Add(dr["Id"], dr["Notification_Type"]);
                }
                dr.Close();
                return dtCustomers;
            }
            catch (Exception ex)
            {
                //Set the Error Log
                cErrorFlag = true;
                cErrorLog = "DB_GetNotificationMaster :" + ex.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(curconn);
            }
        }
        #endregion

        #region Staff
        /// <summary>
        /// Sends a user id and a new email, declared NVarChar 100, to spUpdateUserEmail, and
        /// returns true once the call completes.
        /// </summary>
        public bool UpdateUserEmail(int vUserId,string vEmail)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spUpdateUserEmail";
                SqlParameter[] laSqlParam = new SqlParameter[2];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                laSqlParam[1] = new SqlParameter("@Email", SqlDbType.NVarChar, 100);
                laSqlParam[1].Value = vEmail;
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_UpdateUserEmail :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Passes the user id and the password text, declared NVarChar 50, to spStoreUserPassword,
        /// and returns true once the call completes.
        /// </summary>
        public bool StoreUserPassword(int vUserId,string vPassword)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spStoreUserPassword";
                SqlParameter[] laSqlParam = new SqlParameter[2];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                laSqlParam[1] = new SqlParameter("@UserPassword", SqlDbType.NVarChar, 50);
                laSqlParam[1].Value = vPassword;
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_StoreUserPassword :" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Returns true when spCheckUserStPwd yields any row for the user. As with the other
        /// HasRows checks, a failure also returns false, and only ErrorFlag shows which case
        /// occurred.
        /// </summary>
        public bool CheckUserStPwd(int vUserId)
        {
            SqlConnection curconn = null;
            try
            {
                ClearErrors();
                string lcQuerystring = "spCheckUserStPwd";
                SqlParameter[] laSqlParam = new SqlParameter[1];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                curconn = ocSql.OpenDatabaseConnection();
                SqlDataReader dr = ocSql.ExecuteReader(curconn, CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                if (dr.HasRows)
                {
                    dr.Close();
                    return true;
                }
                else
                {
                    dr.Close();
                    return false;
                }
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_CheckUserStPwd :" + ex.Message;
                return false;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(curconn);
            }
        }
        /// <summary>
        /// Calls spCheckEmailexits, the same procedure CheckEmailexits uses, but copies each row's
        /// Id into a one-column table instead of only testing for rows. Several matches give
        /// several rows.
        /// </summary>
        public DataTable GetUserIdByEmail(string vEmail)
        {
            SqlConnection curconn = null;
            try
            {
                ClearErrors();
                DataTable dtCustomers = new DataTable();
                dtCustomers.Columns.Add("UserId");
                string lcQuerystring = "spCheckEmailexits";
                SqlParameter[] laSqlParam = new SqlParameter[1];
                laSqlParam[0] = new SqlParameter("@UserEmail", SqlDbType.NVarChar, 100);
                laSqlParam[0].Value = vEmail;
                curconn = ocSql.OpenDatabaseConnection();
                SqlDataReader dr = ocSql.ExecuteReader(curconn, CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                while (dr.Read())
                {
                    dtCustomers.Rows.Add(dr["Id"]);                        
                }
                dr.Close();
                return dtCustomers;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetUserIdByEmail :" + ex.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(curconn);
            }
        }
        /// <summary>
        /// Returns true when spCheckUserPassword yields any row for the user id and password text.
        /// No column is read, and false covers both a mismatch and a failure.
        /// </summary>
        public bool CheckUserPassword(int vUserId,string vUserPassword)
        {
            SqlConnection curconn = null;
            try
            {
                ClearErrors();
                string lcQuerystring = "spCheckUserPassword";
                SqlParameter[] laSqlParam = new SqlParameter[2];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                laSqlParam[1] = new SqlParameter("@Password", SqlDbType.NVarChar, 50);
                laSqlParam[1].Value = vUserPassword;
                curconn = ocSql.OpenDatabaseConnection();
                SqlDataReader dr = ocSql.ExecuteReader(curconn, CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                if (dr.HasRows)
                {
                    dr.Close();
                    return true;
                }
                else
                {
                    dr.Close();
                    return false;
                }                
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_CheckUserPassword :" + ex.Message;
                return false;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(curconn);
            }
        }
        /// <summary>
        /// Returns true when spCheckEmailexits yields any row for the email. It sends the same
        /// single parameter as GetUserIdByEmail, so the two agree on whether an email is present.
        /// </summary>
        public bool CheckEmailexits(string vUserEmail)
        {
            SqlConnection curconn = null;
            try
            {
                ClearErrors();
                string lcQuerystring = "spCheckEmailexits";
                SqlParameter[] laSqlParam = new SqlParameter[1];
                laSqlParam[0] = new SqlParameter("@UserEmail", SqlDbType.NVarChar, 100);
                laSqlParam[0].Value = vUserEmail;
                curconn = ocSql.OpenDatabaseConnection();
                SqlDataReader dr = ocSql.ExecuteReader(curconn, CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                if (dr.HasRows)
                {
                    dr.Close();
                    return true;
                }
                else
                {
                    dr.Close();
                    return false;
                }
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_CheckEmailexits :" + ex.Message;
                return false;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(curconn);
            }
        }
        #endregion

        #region Genearl functions
        /// <summary>
        /// Runs spGetUserEvent like GetUserEvent, but formats the event date as dd/MM/yyyy.
        /// Failures are logged under the prefix DB_GetUserEvent.
        /// </summary>
        public DataTable GetUserEventWeb(int vUserId)
        {
            SqlConnection curconn = null;
            try
            {
                ClearErrors();
                DataTable dtCustomers = new DataTable();
                dtCustomers.Columns.Add("UserId");
                dtCustomers.Columns.Add("EventId");
                dtCustomers.Columns.Add("EventName");
                dtCustomers.Columns.Add("EventDate");
                dtCustomers.Columns.Add("EventImage");

                string lcQuerystring = "spGetUserEvent";
                SqlParameter[] laSqlParam = new SqlParameter[1];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                curconn = ocSql.OpenDatabaseConnection();
                SqlDataReader dr = ocSql.ExecuteReader(curconn, CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                while (dr.Read())
                {
                    // In a .NET custom format, each slash stands for the current culture's date
                    // separator. Under a culture whose separator is a dot, for example, the date
                    // reads day.month.year.
                    dtCustomers.Rows.Add(dr["User_Id"],
                        dr["Event_Id"],
                        dr["Event_Name"],
                        Convert.ToDateTime(dr["Event_Date"]).ToString("dd/MM/yyyy"),
                        dr["Event_Image"]
                        );
                }
                dr.Close();
                return dtCustomers;
            }
            catch (Exception ex)
            {
                //Set the Error Log
                cErrorFlag = true;
                cErrorLog = "DB_GetUserEvent :" + ex.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(curconn);
            }
        }

        /// <summary>
        /// Returns the same columns and date format as GetUserEventWeb, but from
        /// spGetSearchUserEvent with a search string declared NVarChar 50. How that string is
        /// matched is defined entirely by the procedure.
        /// </summary>
        public DataTable GetUserEventWebSerach(int vUserId,string vSearchStr)
        {
            SqlConnection curconn = null;
            try
            {
                ClearErrors();
                DataTable dtCustomers = new DataTable();
                dtCustomers.Columns.Add("UserId");
                dtCustomers.Columns.Add("EventId");
                dtCustomers.Columns.Add("EventName");
                dtCustomers.Columns.Add("EventDate");
                dtCustomers.Columns.Add("EventImage");

                string lcQuerystring = "spGetSearchUserEvent";
                SqlParameter[] laSqlParam = new SqlParameter[2];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                laSqlParam[1] = new SqlParameter("@SearchStr", SqlDbType.NVarChar, 50);
                laSqlParam[1].Value = vSearchStr;
                curconn = ocSql.OpenDatabaseConnection();
                SqlDataReader dr = ocSql.ExecuteReader(curconn, CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                while (dr.Read())
                {
                    dtCustomers.Rows.Add(dr["User_Id"],
                        dr["Event_Id"],
                        dr["Event_Name"],
                        Convert.ToDateTime(dr["Event_Date"]).ToString("dd/MM/yyyy"),
                        dr["Event_Image"]
                        );
                }
                dr.Close();
                return dtCustomers;
            }
            catch (Exception ex)
            {
                //Set the Error Log
                cErrorFlag = true;
                cErrorLog = "DB_GetUserEventWebSerach :" + ex.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(curconn);
            }
        }
        /// <summary>
        /// Returns the role name from spGetRoleName's first value as text. A null or DBNull result
        /// gives an empty string, as does a failure; only the failure sets ErrorFlag.
        /// </summary>
        public string GetRoleName(int RoleId)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spGetRoleName";
                SqlParameter[] laSqlParam = new SqlParameter[1];
                laSqlParam[0] = new SqlParameter("@RoleId", SqlDbType.BigInt);
                laSqlParam[0].Value = RoleId;
                string currstatus = Convert.ToString(ocSql.ExecuteScalar(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam));
                return currstatus;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetRoleName :" + ex.Message;
                return string.Empty;
            }
        }
        /// <summary>
        /// Looks up users by mobile number and dialing code through spCheckMobileNumberWithDCode.
        /// It returns the same six columns, with the same renaming, as CheckMobileNumber.
        /// </summary>
        public DataTable CheckMobileNumberWithDCode(string vMobileNumber,string vDialingcode)
        {
            ClearErrors();
            SqlConnection curconn = null;
            try
            {
                ClearErrors();
                DataTable dtCustomers = new DataTable();
                dtCustomers.Columns.Add("UserId");
                dtCustomers.Columns.Add("MobileNo");
                dtCustomers.Columns.Add("UserEmail");
                dtCustomers.Columns.Add("HashKey");
                dtCustomers.Columns.Add("UserRole");
                dtCustomers.Columns.Add("UserStatus");

                string lcQuerystring = "spCheckMobileNumberWithDCode";

                SqlParameter[] laSqlParam = new SqlParameter[2];
                laSqlParam[0] = new SqlParameter("@MobileNo", SqlDbType.NVarChar, 50);
                laSqlParam[0].Value = vMobileNumber;
                laSqlParam[1] = new SqlParameter("@DialingCode", SqlDbType.NVarChar, 50);
                laSqlParam[1].Value = vDialingcode;

                curconn = ocSql.OpenDatabaseConnection();
                SqlDataReader dr = ocSql.ExecuteReader(curconn, CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                while (dr.Read())
                {
                    dtCustomers.Rows.Add(
                        dr["Id"],
                        dr["PhoneNumber"],
                        dr["UserEmail"],
                        dr["HashKey"],
                        dr["Role_Id"],
                        dr["UserStatus"]
                        );
                }
                dr.Close();
                return dtCustomers;
            }
            catch (Exception ex)
            {
                //Set the Error Log
                cErrorFlag = true;
                cErrorLog = "DB_CheckMobileNumberWithDCode :" + ex.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(curconn);
            }
        }
        /// <summary>
        /// Sends only the user id and the two names to spUpdateFirstLastNameUserDetails, so the
        /// other profile fields that UpdateUserDetails sends are not part of this call.
        /// </summary>
        public bool UpdateFirstLastNameUserDetails(int vUserId,string vFirstName, string vLastName)
        {
            try
            {
                ClearErrors();
                string lcQuerystring = "spUpdateFirstLastNameUserDetails";
                SqlParameter[] laSqlParam = new SqlParameter[3];
                laSqlParam[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                laSqlParam[0].Value = vUserId;
                laSqlParam[1] = new SqlParameter("@FirstName", SqlDbType.NVarChar, 100);
                laSqlParam[1].Value = vFirstName;
                laSqlParam[2] = new SqlParameter("@LastName", SqlDbType.NVarChar, 100);
                laSqlParam[2].Value = vLastName;
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, lcQuerystring, laSqlParam);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "DB_UpdateFirstLastNameUserDetails :" + ex.Message;
                return false;
            }
        }      
        #endregion
    }
}
