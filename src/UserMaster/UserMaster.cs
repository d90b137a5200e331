/*
 * Builds JSON replies over user and event data: most public methods call UserDetails or EventInfo
 * and turn its failure signal into an exception. That signal is a null table, false, zero or an
 * empty string, usually with that object's ErrorFlag and ErrorLog set. The catch block then stores
 * a prefixed message in this instance's error pair. Results become string dictionaries serialized
 * by Jayrock; some variants return a DataTable, a bool after saving XML, or a data-layer string.
 * Registration, one-time codes, login and password reset combine StoreUser, the OTP methods,
 * MailOTP and CreateHash.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using Jayrock.Json.Conversion;

namespace UserMaster
{
    /// <summary>
    /// Holds one data object for users and one for events, and exposes operations that mostly
    /// return JSON text. An instance keeps error state between calls, so callers sharing one
    /// instance at the same time see each other's error text.
    /// </summary>
    public class UserJson
    {
        /// <summary>
        /// Set true after any method below catches a failure. Only ClearErrors resets it, and
        /// StoreUser and GetWeddingInfo do not call it, so an earlier true value can survive their
        /// successful calls.
        /// </summary>
        private Boolean cErrorFlag;
        /// <summary>
        /// Last failure text: the method name, a space, a colon, then the exception message, e.g.
        /// "UpdateUser :" followed by the data layer's ErrorLog. When MailOTP fails, its own text
        /// is thrown again by the caller, so StoreUser can end up holding "StoreUser :MailOTP :"
        /// plus the SMTP message.
        /// </summary>
        private String cErrorLog;
        /// <summary>
        /// User data object behind the lookups and writes. After it returns a failure value, its
        /// ErrorLog is read at once to build the exception, before any further call on it could
        /// replace that text.
        /// </summary>
        private UserDetails ocUser;
        /// <summary>
        /// Event data object used only by the wedding-info methods; its ErrorLog supplies the
        /// exception text in the same way as the user object's.
        /// </summary>
        private EventInfo ocEvent;

        /// <summary>
        /// Resets the shared error pair. Most public operations call it at the start of their try
        /// block, so a failure left over from an earlier call is not reported as theirs.
        /// </summary>
        public void ClearErrors()
        {
            cErrorFlag = false;
            cErrorLog = String.Empty;
        }

        /// <summary>
        /// Callers should read this after calls whose reply looks normal on failure, such as
        /// GetUserEvent returning an empty string or StoreWeddingInfo returning JSON instead of an
        /// id.
        /// </summary>
        public Boolean ErrorFlag
        {
            get { return cErrorFlag; }
            set { cErrorFlag = value; }
        }
        public String ErrorLog
        {
            get { return cErrorLog; }
            set { cErrorLog = value; }
        }

        /// <summary>
        /// External logger created per instance. StoreUser and UserPasswordVerify pass it message
        /// text with the category label "wedding", including the submitted email before any checks
        /// run.
        /// </summary>
        ErrorHandler.ErrorHandlerClass ocerr = new ErrorHandler.ErrorHandlerClass();
      
        /// <summary>
        /// Creates the two data objects once, so every later call on this instance goes through the
        /// same UserDetails and EventInfo, whose error properties are read after each failing call.
        /// </summary>
        public UserJson()
        {
            ocUser = new UserDetails();
            ocEvent = new EventInfo();
        }

        /// <summary>
        /// Serializes dictionaries, lists of dictionaries and nested objects to JSON text with
        /// Jayrock. For example, a dictionary holding success "1" and data "42" becomes an object
        /// with those two string members. Every JSON reply in this class passes through here.
        /// </summary>
        private string giveJson(Object convertme)
        {
            String JsonResult = JsonConvert.ExportToString(convertme);
            return JsonResult;
        }

        /// <summary>
        /// Appends one line with the user id, the message and a millisecond timestamp to a fixed
        /// log file, creating the folder and file on first use, then returns a JSON reply. The
        /// reply carries success "0" even after a good write, so only a non-empty data field marks
        /// an exception.
        /// </summary>
        public String GetErrorMessage(string message, int vUserId, int vEventId, int vRoleId)
        {
            try
            {
                // For user 7 and message "timeout" the line starts "UserId_7 =>:timeout", followed
                // by two spaces and the timestamp.
                String Msg = "UserId_" + vUserId + " =>:" + message;
                String PrePath = @"C:\Error_Log";

                // The folder must exist first, because CreateText and AppendText throw when the
                // directory is absent.
                if (!Directory.Exists(PrePath))
                    Directory.CreateDirectory(PrePath);

                String FilePath = PrePath + @"\Apple_Wedding.txt";

                // Both branches write the same line: the file is created on first use and appended
                // to afterwards. Each writer is closed at once so the file is not held open
                // between calls.
                if (File.Exists(FilePath))
                {
                    DateTime d = System.DateTime.Now;
                    StreamWriter fed = File.AppendText(FilePath);
                    // Stamps the entry with local time, year first, down to the millisecond.
                    fed.WriteLine(Msg + "  " + d.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                    fed.Close();
                }
                else
                {
                    DateTime d = System.DateTime.Now;
                    StreamWriter fed = File.CreateText(FilePath);
                    fed.WriteLine(Msg + "  " + d.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                    fed.Close();
                }

                // The reply is built the same way whether or not the write happened for the first
                // time.
                Dictionary<string, string> retResult = new Dictionary<string, string>();
                retResult.Add("success", "0");
                retResult.Add("data", "");
                return giveJson(retResult);
            }
            catch (Exception e)
            {
                // Any I/O failure becomes a reply whose data is the whole exception text, type and
                // stack trace included, because Convert.ToString on an exception calls its
                // ToString.
                Dictionary<string, string> retResult = new Dictionary<string, string>();
                retResult.Add("success", "0");
                retResult.Add("data", Convert.ToString(e));
                return giveJson(retResult);
            }
        }

        /// <summary>
        /// Registers or re-registers a user by phone and dialing code, returning JSON with success,
        /// data (user id or message), HashKey and EventFlag. If the phone belongs to a user with
        /// status 2 or 3, that user is emailed an OTP and no record is written. If
        /// CheckEmailWithNumberAndDialCode returns a row, a full user is stored from it and
        /// DeleteNonUser is called with its id. Otherwise a fresh user is stored from the caller's
        /// fields.
        /// </summary>
        public String StoreUser(string vPhoneNumber, string vUserEmail, string vFirstName, string vLastName,
            string vUserAddress, int vGenderId, DateTime vDOB, int vParentId, int vCreatedBy, int vAdultStatus, string vDialingCode, string vPassword)
        {

            try
            {
                Dictionary<String, String> OcResult = new Dictionary<string, string>();
                // Six-digit code prepared up front. On the status 2 or 3 path it may be replaced
                // by a code already stored for the user; on the other paths it is handed to the
                // data layer's StoreUser.
                string pHash = CreateRandomOTP(6);
                string pHashKey = string.Empty;
                int pUserId = 0;
                // Logs the submitted email before any validation, so every call leaves a line even
                // when it later fails.
                ocerr.GetErrorMessage("UserPassWord :" + vUserEmail, "wedding");
                // A null table is the data layer's failure signal. An empty table means the phone
                // and dialing code are not registered yet, and control skips to the email check
                // below.
                DataTable dt = ocUser.CheckMobileNumberWithDCode(vPhoneNumber, vDialingCode);
                if (dt == null)
                { 
                    throw new Exception(ocUser.ErrorLog);
                }

                // Encoded once here and passed to both StoreUser calls. CreateHash is
                // deterministic, so UserPasswordVerify can later produce the same value from the
                // same password.
                string pPassWord = CreateHash(vPassword);

                if (dt.Rows.Count > 0)
                {
                    int i = 0;
                    int pUserStatus = 0;
                    string vPUserEmail = string.Empty;

                    // If several rows match, the values from the last row are the ones kept.
                    foreach (DataRow oquery in dt.Rows)
                    {
                        pUserId = Convert.ToInt32(oquery["UserId"]);
                        vPUserEmail = Convert.ToString(oquery["UserEmail"]);
                        pHashKey = Convert.ToString(oquery["HashKey"]);
                        i = Convert.ToInt32(oquery["UserRole"]);
                        pUserStatus = Convert.ToInt32(oquery["UserStatus"]);
                    }

                    // For status 2 or 3, a supplied email that already exists ends the call with
                    // an error. An unknown email lets the flow continue to the OTP step below.
                    if (pUserStatus == 2 || pUserStatus == 3)
                    {
                        if (vUserEmail != string.Empty)
                        {
                            bool bChkUserEmail = ocUser.CheckEmailexits(vUserEmail);
                            if (bChkUserEmail == false)
                            {
                                if (ocUser.ErrorFlag)
                                {
                                    throw new Exception(ocUser.ErrorLog);
                                }
                            }
                            if (bChkUserEmail == true)
                            {
                                Dictionary<String, String> result = new Dictionary<string, string>();
                                result.Add("success", "0");
                                result.Add("data", "Email is already exists");
                                result.Add("HashKey", "");
                                result.Add("EventFlag", "0");
                                return giveJson(result);
                            }
                        }
                    }
                    else
                    {
                        // For any other status, a supplied email always ends the call: an unknown
                        // email gives the mismatch message and a known one gives the
                        // already-exists message. Only an empty email goes on, skipping the OTP
                        // step and reaching the email-with-number check.
                        if (vUserEmail != string.Empty)
                        {
                            bool bChkUserEmail = ocUser.CheckEmailexits(vUserEmail);
                            if (bChkUserEmail == false)
                            {
                                if (ocUser.ErrorFlag)
                                {
                                    throw new Exception(ocUser.ErrorLog);
                                }
                                Dictionary<String, String> result = new Dictionary<string, string>();
                                result.Add("success", "0");
                                result.Add("data", "Email does not match with this phone number");
                                result.Add("HashKey", "");
                                result.Add("EventFlag", "0");
                                return giveJson(result);
                            }

                            if (bChkUserEmail == true)
                            {
                                Dictionary<String, String> result = new Dictionary<string, string>();
                                result.Add("success", "0");
                                result.Add("data", "Email is already exists");
                                result.Add("HashKey", "");
                                result.Add("EventFlag", "0");
                                return giveJson(result);
                            }
                        }
                    }

                    // Second test of the same status: only status 2 or 3 reuses the existing
                    // account and returns from inside this block without creating a record.
                    if (pUserStatus == 2 || pUserStatus == 3)
                    {
                        // Looks up any OTP already stored for this user, so a repeated request
                        // resends the same code rather than replacing it.
                        DataTable dtgetUserOTP = ocUser.GetUIdOTP(pUserId);
                        if (dtgetUserOTP == null)
                        {
                            throw new Exception(ocUser.ErrorLog);
                        }

                        int EventFlag = 0;

                        // EventFlag tells the client whether the user already belongs to an event:
                        // 1 when GetUserEvent returns any row, 0 for an empty table.
                        DataTable dtE = ocUser.GetUserEvent(pUserId);
                        if (dtE == null)
                        {
                            throw new Exception(ocUser.ErrorLog);
                        }

                        if(dtE.Rows.Count > 0)
                        {
                            EventFlag = 1;
                        }

                        // With no stored code, the fresh six-digit pHash is saved. Otherwise pHash
                        // takes the OTP from the last stored row, and that older code is what gets
                        // mailed.
                        if (dtgetUserOTP.Rows.Count == 0)
                        {
                            bool bUserStore = ocUser.StoreUserOTP(pUserId, pHash);
                            if (!bUserStore)
                            {
                                throw new Exception(ocUser.ErrorLog);
                            }
                        }
                        else
                        {
                            foreach (DataRow wquery in dtgetUserOTP.Rows)
                            {
                                pHash = Convert.ToString(wquery["OTP"]);
                            }
                        }

                        // The code is emailed only when an email was supplied. With an empty email
                        // the reply still reports success, but no code is sent from here.
                        if (vUserEmail != string.Empty)
                        {
                            string pHtmlMesg = "Hello. Your MyTday authentication code is " + pHash;
                            bool bChkMail = MailOTP(vUserEmail, pHtmlMesg);
                            if (!bChkMail)
                            {
                                // MailOTP stores its failure in this class's own cErrorLog, not in
                                // ocUser, so that text is rethrown and then prefixed again by the
                                // catch block.
                                throw new Exception(cErrorLog);
                            }
                        }
                        // HashKey is left empty on this path, unlike the two paths that write a
                        // record.
                        OcResult.Add("success", "1");
                        OcResult.Add("data", Convert.ToString(pUserId));
                        OcResult.Add("HashKey", "");
                        OcResult.Add("EventFlag", Convert.ToString(EventFlag));
                        return giveJson(OcResult);
                    }
                }

                // ====================Check Email with Number===============================
                DataTable dt2 = ocUser.CheckEmailWithNumberAndDialCode(vPhoneNumber, vDialingCode, vUserEmail);
                // When the table is null but ocUser has no error flag, nothing is added to
                // OcResult, and the call falls through to return the JSON of an empty dictionary.
                if (dt2 == null)
                {
                    if (ocUser.ErrorFlag)
                    {
                        throw new Exception(ocUser.ErrorLog);
                    }
                }
                else if (dt2.Rows.Count > 0)
                {
                    // The random password only feeds CreateHash. The encoded text becomes the new
                    // record's HashKey and is returned to the client; the password itself is not
                    // kept.
                    string generatepassword = CreateRandomPassword(6);
                    pHashKey = CreateHash(generatepassword);
                    if (dt2.Rows.Count > 0)
                    {
                        int i = 0;
                        int pUserStatus = 0;
                        int pResult = 0;
                        string ppUserEmail = string.Empty;
                        string ppFirstName = string.Empty;
                        string ppLastName = string.Empty;
                        string ChScriptNumber = string.Empty;
                        string ppUDialingCode = string.Empty;

                        // Takes the matched row's user id into i, plus its names, its Adult value
                        // as adult status and its CreatedBy value; with several rows the last one
                        // wins.
                        foreach (DataRow oquery in dt2.Rows)
                        {
                            i = Convert.ToInt32(oquery["UserId"]);
                            ppUserEmail = Convert.ToString(oquery["UserEmail"]);
                            ppFirstName = Convert.ToString(oquery["FirstName"]);
                            ppLastName = Convert.ToString(oquery["LastName"]);
                            pUserStatus = Convert.ToInt32(oquery["Adult"]);
                            pResult = Convert.ToInt32(oquery["CreatedBy"]);
                        }

                        // Stores the user with the matched row's names, adult status and creator
                        // instead of the caller's. The caller's phone, email, address, gender,
                        // birth date and parent are used. The matched id i is the last argument,
                        // where the fresh-user path passes 0.
                        pUserId = ocUser.StoreUser(vPhoneNumber, 3, vUserEmail, pHashKey, 1, ppFirstName, ppLastName, vUserAddress,
                            vGenderId, vDOB, 0, vParentId, pResult, pHash, pUserStatus, vDialingCode, pPassWord, i);

                        // A zero id without the error flag is not treated as a failure: processing
                        // continues and the reply reports success with data "0".
                        if (pUserId == 0)
                        {
                            if (ocUser.ErrorFlag)
                            {
                                throw new Exception(ocUser.ErrorLog);
                            }
                        }

                        int EventFlag = 0;
                        DataTable dtEv = ocUser.GetUserEvent(pUserId);
                        if (dtEv == null)
                        {
                            throw new Exception(ocUser.ErrorLog);
                        }

                        if (dtEv.Rows.Count > 0)
                        {
                            EventFlag = 1;
                        }

                        DateTime changeTime = System.DateTime.Now;

                        // Passes the matched id i, the caller's vCreatedBy and the current time.
                        // As with StoreUser, a false result stops the call only when ocUser
                        // reports an error.
                        bool chStatus = ocUser.DeleteNonUser(i, vCreatedBy, changeTime);
                        if (!chStatus)
                        {
                            if (ocUser.ErrorFlag)
                            {
                                throw new Exception(ocUser.ErrorLog);
                            }
                        }

                        // Unlike the status 2 or 3 path, this reply carries the newly created
                        // HashKey.
                        OcResult.Add("success", "1");
                        OcResult.Add("data", Convert.ToString(pUserId));
                        OcResult.Add("HashKey", pHashKey);
                        OcResult.Add("EventFlag", Convert.ToString(EventFlag));
                    }
                }
                // =============End check Email==============================
                else
                {
                    // ==============New user================================

                    string generatepassword = CreateRandomPassword(6);
                    // Same key generation as the matched-row path. It runs before the email check,
                    // so the already-exists reply below includes this key even though no record
                    // was written.
                    pHashKey = CreateHash(generatepassword);

                    // An email that already exists blocks registration. A check failure with the
                    // error flag set becomes an exception; false without the flag means the email
                    // is free.
                    if (vUserEmail != string.Empty)
                    {
                        bool bChkUserEmail = ocUser.CheckEmailexits(vUserEmail);
                        if (bChkUserEmail == false)
                        {
                            if (ocUser.ErrorFlag)
                            {
                                throw new Exception(ocUser.ErrorLog);
                            }
                        }
                        if (bChkUserEmail == true)
                        {
                            Dictionary<String, String> result = new Dictionary<string, string>();
                            result.Add("success", "0");
                            result.Add("data", "Email is already exists");
                            result.Add("HashKey", pHashKey);
                            result.Add("EventFlag", "0");
                            return giveJson(result);
                        }
                    }

                    // Stores a brand-new user entirely from the caller's fields and vCreatedBy,
                    // with 0 as the last argument where the matched-row path passes the matched
                    // id.
                    pUserId = ocUser.StoreUser(vPhoneNumber, 3, vUserEmail, pHashKey, 1, vFirstName, vLastName, vUserAddress,
                           vGenderId, vDOB, 0, vParentId, vCreatedBy, pHash, vAdultStatus, vDialingCode, pPassWord, 0);
                    if (pUserId == 0)
                    {
                        if (ocUser.ErrorFlag)
                        {
                            throw new Exception(ocUser.ErrorLog);
                        }
                    }

                    int EventFlag = 0;

                    DataTable dtEvent = ocUser.GetUserEvent(pUserId);
                    if (dtEvent == null)
                    {
                        throw new Exception(ocUser.ErrorLog);
                    }

                    if (dtEvent.Rows.Count > 0)
                    {
                        EventFlag = 1;
                    }

                    OcResult.Add("success", "1");
                    OcResult.Add("data", Convert.ToString(pUserId));
                    OcResult.Add("HashKey", pHashKey);
                    OcResult.Add("EventFlag", Convert.ToString(EventFlag));
                }

                // Shared return for the two record-writing paths and for the empty-dictionary case
                // above.
                return giveJson(OcResult);
                
            }
            catch (Exception e)
            {
                // Any exception in the flow sets the error pair, sends the text to the external
                // logger and returns success "0" with the message in data. This covers data-layer
                // failures, mail failures and conversion errors on unexpected column values.
                cErrorFlag = true;
                cErrorLog = "StoreUser :" + e.Message;
                ocerr.GetErrorMessage(cErrorLog, "wedding");

                Dictionary<String, String> result = new Dictionary<string, string>();
                result.Add("success", "0");
                result.Add("data", cErrorLog);
                result.Add("HashKey", "");
                result.Add("EventFlag", "0");
                return giveJson(result);
            }
        }

        /// <summary>
        /// Sends vBody as an HTML email over SMTP with SSL and the process's default credentials,
        /// then writes a line to the mail log. Returns true after both steps succeed. Any exception
        /// sets this instance's error pair and returns false instead of throwing, which is why
        /// callers rethrow cErrorLog.
        /// </summary>
        public bool MailOTP(string vto, string vBody)
        {
            try
            {
                String subject = "MyTday OTP";
                // ServerCertificateValidationCallback is a static, process-wide setting, so this
                // assignment affects later SSL connections made through ServicePointManager in the
                // whole process, not only this mail.
                System.Net.ServicePointManager.ServerCertificateValidationCallback = ValidateServerCertificate;
                using MailMessage msg = new MailMessage();
                msg.From = new MailAddress("system@mytday.example", "MyTday");
                // MailAddress throws FormatException for a malformed vto, which lands in the catch
                // and yields false.
                msg.To.Add(new MailAddress(vto));
                msg.ReplyTo = new MailAddress("system@mytday.example");
                // The body is marked as HTML, so the receiving client renders callers' plain
                // strings as HTML.
                msg.IsBodyHtml = true;
                msg.Body = vBody;
                msg.Subject = subject;
                using SmtpClient smtp = new SmtpClient("smtp.mytday.example", 587);
                smtp.EnableSsl = true;
                smtp.UseDefaultCredentials = true;
                smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
                // The mail log is written only after Send returns. If WriteMailLog throws, the
                // catch still reports false even though the message has already gone out.
                smtp.Send(msg);
                String v = "Send New Event User OTP To " + vto;
                WriteMailLog(v);
                return true;
            }
            catch (Exception e)
            {
                // Only this instance's error pair records the failure; the exception is not passed
                // on, so the caller must read cErrorLog.
                cErrorFlag = true;
                cErrorLog = "MailOTP :" + e.Message;
                return false;
            }
        }

        /// <summary>
        /// Accepts a server certificate only when the platform reports no policy errors. A name
        /// mismatch, a chain error or an unavailable certificate makes the handshake fail, which
        /// MailOTP reports as false.
        /// </summary>
        public bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None)
                return true;
            return false;
        }

        /// <summary>
        /// Appends one line per sent mail to a second file in the same log folder, creating folder
        /// and file on first use. Exceptions are not caught here and propagate to MailOTP.
        /// </summary>
        private void WriteMailLog(String vMailLog)
        {
            String PrePath = @"C:\Error_Log";
            if (!Directory.Exists(PrePath))
                Directory.CreateDirectory(PrePath);
            String FilePath = PrePath + @"\WeddingEmailLog.txt";

            if (File.Exists(FilePath))
            {
                StreamWriter log = File.AppendText(FilePath);
                // DateTime.Now is appended with its default ToString, so the timestamp layout
                // follows the server's current culture.
                log.WriteLine(vMailLog + " " + System.DateTime.Now);
                log.Close();
            }
            else
            {
                StreamWriter log = File.CreateText(FilePath);
                log.WriteLine(vMailLog + " " + System.DateTime.Now);
                log.Close();
            }
        }

        /// <summary>
        /// Updates phone and email in the master record, then name, address, gender, birth date,
        /// creator and adult flag in the details record, stamped with the current time. The master
        /// update runs first and is not reversed here. If the details update fails, the reply
        /// reports failure although phone and email have already changed.
        /// </summary>
        public String UpdateUser(int vUserId, string vPhoneNumber, int vUserStatus, string vUserEmail, string vFirstName, string vLastName,
            string vUserAddress, int vGenderId, DateTime vDOB, int vCreatedBy, int vAdultStatus)
        {
            try
            {
                ClearErrors();

                bool bUpdateMater = ocUser.UpdateUserMaster(vUserId, vPhoneNumber, vUserEmail);
                if (!bUpdateMater)
                {
                    throw new Exception(ocUser.ErrorLog);
                }

                DateTime UpdateDate = System.DateTime.Now;

                bool bUpdateDetail = ocUser.UpdateUserDetails(vUserId, vFirstName, vLastName, vUserAddress,
                vGenderId, vDOB, vCreatedBy, UpdateDate, vAdultStatus);
                if (!bUpdateDetail)
                {
                    throw new Exception(ocUser.ErrorLog);
                }

                Dictionary<String, String> result = new Dictionary<string, string>();
                result.Add("success", "1");
                result.Add("data", Convert.ToString(vUserId));
                return giveJson(result);
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "UpdateUser :" + e.Message;

                Dictionary<String, String> result = new Dictionary<string, string>();
                result.Add("success", "0");
                result.Add("data", cErrorLog);
                return giveJson(result);
            }
        }

        /// <summary>
        /// Builds a random string of passwordLength characters from a 48-character alphabet. Each
        /// character draws four fresh bytes from the cryptographic generator and reduces them
        /// modulo 48. Length 0 returns an empty string; a negative length throws OverflowException
        /// when the array is created.
        /// </summary>
        public String CreateRandomPassword(int passwordLength)
        {
            String allowedChars = "*2346789!bcdfghjkmnpqrtvwxyzBCDFGHJKLMNPQRTVWXYZ";
            char[] chars = new char[passwordLength];
            RNGCryptoServiceProvider rd = new RNGCryptoServiceProvider();
            byte[] rndBytes = new byte[4];

            for (int i = 0; i < passwordLength; i++)
            {
                rd.GetBytes(rndBytes);
                // The four bytes are read as an unsigned 32-bit value. For example, 100 gives 100
                // % 48 = 4, which selects '6', the fifth character of the alphabet.
                chars[i] = allowedChars[(int)(BitConverter.ToUInt32(rndBytes, 0) % (uint)allowedChars.Length)];
            }

            return new string(chars);
        }

        /// <summary>
        /// Encodes a password with AES-256 in CBC mode, using a key and IV derived from fixed
        /// inputs, and returns Base64 text. Because salt, secret and iteration count are constants,
        /// the same password always gives the same output, so a freshly encoded password can be
        /// compared with a stored one. On failure it sets the error pair and returns an empty
        /// string.
        /// </summary>
        public string CreateHash(string vPassWord)
        {
            String RetResult = "";
            try
            {
                byte[] salt = Encoding.UTF8.GetBytes("<SALT_PLACEHOLDER>");

                // PBKDF2 with 1000 iterations over the fixed secret and salt yields a byte stream
                // from which the key and IV are read.
                Rfc2898DeriveBytes rfcRijndael = new Rfc2898DeriveBytes("<KEY_PLACEHOLDER>", salt, 1000);

                // Successive GetBytes calls continue the same stream, so the 32-byte key and the
                // 16-byte IV after it are different bytes. Swapping these two calls would change
                // every encoded password.
                byte[] key = rfcRijndael.GetBytes(32);
                byte[] iv = rfcRijndael.GetBytes(16);
                RijndaelManaged rMgd = new RijndaelManaged();
                rMgd.KeySize = 256;
                // CBC with the fixed IV keeps the output deterministic; with a random IV, equal
                // passwords would no longer encode to equal text.
                rMgd.Mode = CipherMode.CBC;
                rMgd.Key = key;
                rMgd.IV = iv;
                byte[] text = Encoding.UTF8.GetBytes(vPassWord);
                MemoryStream oStream = new MemoryStream();
                // Closing the CryptoStream flushes the final padded block into the MemoryStream;
                // calling ToArray before Close would leave that block out.
                CryptoStream obj = new CryptoStream(oStream, rMgd.CreateEncryptor(), CryptoStreamMode.Write);
                obj.Write(text, 0, text.Length);
                obj.Close();

                byte[] enCryptotext = oStream.ToArray();
                // With the default PKCS7 padding, a 6-byte password fills one 16-byte block and
                // gives 24 Base64 characters. A 16-byte password needs two blocks and gives 44.
                RetResult = Convert.ToBase64String(enCryptotext);
                return RetResult;
            }
            catch (Exception s)
            {
                // The empty RetResult is returned here and handed on as if it were a real
                // encoding; only ErrorFlag shows that it failed.
                cErrorFlag = true;
                cErrorLog = "CreateHash :" + s.Message;
                return RetResult;
            }
        }

        /// <summary>
        /// Same generator as CreateRandomPassword, over the ten decimal digits. The result is a
        /// string, so leading zeros are kept, e.g. "049217" for length 6.
        /// </summary>
        public String CreateRandomOTP(int passwordLength)
        {
            String allowedChars = "0123456789";
            char[] chars = new char[passwordLength];
            RNGCryptoServiceProvider rd = new RNGCryptoServiceProvider();
            byte[] rndBytes = new byte[4];

            for (int i = 0; i < passwordLength; i++)
            {
                rd.GetBytes(rndBytes);
                // A 32-bit value of 1234567 gives 1234567 % 10 = 7, so the digit '7'.
                chars[i] = allowedChars[(int)(BitConverter.ToUInt32(rndBytes, 0) % (uint)allowedChars.Length)];
            }

            return new string(chars);
        }

        /// <summary>
        /// Links a user to an event with relation, user type and guest group ids; on success the
        /// reply's data echoes vUserId.
        /// </summary>
        public String StoreUserEvent(int vUserId, int vEventId, int vRelationId, int vUserTypeId, int vGuestGroupId)
        {
            try
            {
                ClearErrors();

                bool bStoreUserEvent = ocUser.StoreUserEvent(vUserId, vEventId, vRelationId, vUserTypeId, vGuestGroupId);
                if (!bStoreUserEvent)
                {
                    throw new Exception(ocUser.ErrorLog);
                }

                Dictionary<String, String> result = new Dictionary<string, string>();
                result.Add("success", "1");
                result.Add("data", Convert.ToString(vUserId));
                return giveJson(result);
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "StoreUserEvent :" + e.Message;

                Dictionary<String, String> result = new Dictionary<string, string>();
                result.Add("success", "0");
                result.Add("data", cErrorLog);
                return giveJson(result);
            }
        }

        /// <summary>
        /// Links a user to an occasion and echoes vUserId in data on success.
        /// </summary>
        public String StoreUserOcc(int vUserId, int vOccId)
        {
            try
            {
                ClearErrors();

                bool bStoreUserOcc = ocUser.StoreUserOcc(vUserId, vOccId);
                if (!bStoreUserOcc)
                {
                    throw new Exception(ocUser.ErrorLog);
                }

                Dictionary<String, String> result = new Dictionary<string, string>();
                result.Add("success", "1");
                result.Add("data", Convert.ToString(vUserId));
                return giveJson(result);
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "StoreUserOcc :" + e.Message;

                Dictionary<String,String> result = new Dictionary<string,string>();
                result.Add("success", "0");
                result.Add("data", cErrorLog);
                return giveJson(result);
            }
        }

        /// <summary>
        /// Records a guest's drink choice for an occasion. If earlier choices exist for the same
        /// guest and occasion, they are first given status 1 through the data layer; then the new
        /// choice is inserted.
        /// </summary>
        public String StoreGuestOccDrink(int vGuestId, int vOccId, int vDrinkId)
        {
            try
            {
                ClearErrors();
                DataTable dt = ocUser.GetGuestOccDrink(vGuestId, vOccId);
                if (dt == null)
                {
                    throw new Exception(ocUser.ErrorLog);
                }

                // The status change runs only when the lookup returns at least one earlier choice.
                // A failure there stops the call before the new choice is stored.
                if (dt.Rows.Count > 0)
                {
                    bool bChStatus = ocUser.ChengeGuestOccDrinkStatus(vGuestId, vOccId, 1);
                    if (!bChStatus)
                    {
                        throw new Exception(ocUser.ErrorLog);
                    }
                }
                
                // The insert runs whether or not earlier choices were found, so the first choice
                // for a guest and occasion goes straight to this step.
                bool bStoreGuestOccDrink = ocUser.StoreGuestOccDrink(vGuestId, vOccId, vDrinkId);
                if (!bStoreGuestOccDrink)
                {
                    throw new Exception(ocUser.ErrorLog);
                }

                Dictionary<String, String> result = new Dictionary<string, string>();
                result.Add("success", "1");
                result.Add("data", "");
                return giveJson(result);

            }
            catch(Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "StoreGuestOccDrink :" + e.Message;

                Dictionary<String, String> result = new Dictionary<string, string>();
                result.Add("success", "0");
                result.Add("data", cErrorLog);

                return giveJson(result);
            }
        }
        /// <summary>
        /// Returns {"Guests":[...]} with one entry per drink row the data layer returns. On failure
        /// it returns the bare error text, not JSON.
        /// </summary>
        public String GetGuestOccDrink(int vGuestId, int vOccId)
        {
            try
            {
                ClearErrors();

                DataTable dtOccDrink = ocUser.GetGuestOccDrink(vGuestId, vOccId);
                if (dtOccDrink == null)
                {
                    throw new Exception(ocUser.ErrorLog);
                }

                List<Dictionary<String, String>> result = new List<Dictionary<string, string>>();
                foreach (DataRow odrow in dtOccDrink.Rows)
                {

                    Dictionary<String, String> subresult = new Dictionary<string, string>();
                    subresult.Add("GuestOccId", Convert.ToString(odrow["GuestOccId"]));
                    subresult.Add("GuestId", Convert.ToString(odrow["GuestId"]));
                    subresult.Add("OccId", Convert.ToString(odrow["OccId"]));
                    subresult.Add("DrinkId", Convert.ToString(odrow["DrinkId"]));
                    subresult.Add("DrinkType", Convert.ToString(odrow["DrinkType"]));
                    result.Add(subresult);
                }

                // An empty table still yields a valid reply with an empty Guests list.
                Dictionary<string, Object> FinalResult = new Dictionary<string, object>();
                FinalResult.Add("Guests", result);

                return giveJson(FinalResult);

            }
            catch(Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "GetGuestOccDrink :" + e.Message;
                return cErrorLog;
            }
        }

        /// <summary>
        /// Same sequence as StoreGuestOccDrink, for menu choices: earlier choices for the guest and
        /// occasion get status 1, then the new menu id is stored.
        /// </summary>
        public String StoreGuestOccMenu(int vGuestId, int vOccId, int vMenuId)
        {
            try
            {
                ClearErrors();
                DataTable dt = ocUser.GetGuestOccMenu(vGuestId, vOccId);
                if (dt == null)
                {
                    throw new Exception(ocUser.ErrorLog);
                }

                if (dt.Rows.Count > 0)
                {
                    bool bChStatus = ocUser.ChangeGuestOccMenuStatus(vGuestId, vOccId, 1);
                    if (!bChStatus)
                    {
                        throw new Exception(ocUser.ErrorLog);
                    }
                }

                bool bStoreGuestOccMenu = ocUser.StoreGuestOccMenu(vGuestId, vOccId, vMenuId);
                if (!bStoreGuestOccMenu)
                {
                    throw new Exception(ocUser.ErrorLog);
                }

                Dictionary<String, String> result = new Dictionary<string, string>();
                result.Add("success", "1");
                result.Add("data", "");
                return giveJson(result);

            }
            catch (Exception e)
            {
                cErrorFlag = true;
                // The error text is prefixed "StoreGuestOccMenuDrink :", so menu failures carry
                // that label in ErrorLog rather than the method name.
                cErrorLog = "StoreGuestOccMenuDrink :" + e.Message;

                Dictionary<String, String> result = new Dictionary<string, string>();
                result.Add("success", "0");
                result.Add("data", cErrorLog);

                return giveJson(result);
            }
        }
        /// <summary>
        /// Menu counterpart of GetGuestOccDrink, with MenuId and MenuType fields and the same
        /// bare-text reply on failure.
        /// </summary>
        public String GetGuestOccMenu(int vGuestId, int vOccId)
        {
            try
            {
                ClearErrors();

                DataTable dtOccMenu = ocUser.GetGuestOccMenu(vGuestId, vOccId);
                if (dtOccMenu == null)
                {
                    throw new Exception(ocUser.ErrorLog);
                }

                List<Dictionary<String, String>> result = new List<Dictionary<string, string>>();
                foreach (DataRow odrow in dtOccMenu.Rows)
                {

                    Dictionary<String, String> subresult = new Dictionary<string, string>();
                    subresult.Add("GuestOccId", Convert.ToString(odrow["GuestOccId"]));
                    subresult.Add("GuestId", Convert.ToString(odrow["GuestId"]));
                    subresult.Add("OccId", Convert.ToString(odrow["OccId"]));
                    subresult.Add("MenuId", Convert.ToString(odrow["MenuId"]));
                    subresult.Add("MenuType", Convert.ToString(odrow["MenuType"]));
                    result.Add(subresult);
                }

                Dictionary<string, Object> FinalResult = new Dictionary<string, object>();
                FinalResult.Add("Guests", result);

                return giveJson(FinalResult);

            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "GetGuestOccMenu :" + e.Message;
                return cErrorLog;
            }
        }

        /// <summary>
        /// Stores a companion link for the user on an event under a parent user, and returns
        /// success with empty data.
        /// </summary>
        public String StoreUserCompanion(int vUserId, int vEventId, int vParentId)
        {
            try
            {
                ClearErrors();
                bool bUserCompanion = ocUser.StoreUserCompanion(vUserId, vEventId, vParentId);
                if (!bUserCompanion)
                {
                    throw new Exception(ocUser.ErrorLog);
                }

                Dictionary<string, string> result = new Dictionary<string, string>();
                result.Add("success", "1");
                result.Add("data", "");
                return giveJson(result);
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "StoreUserCompanion :" + e.Message;

                Dictionary<string, string> result = new Dictionary<string, string>();
                result.Add("success", "0");
                result.Add("data", cErrorLog);
                return giveJson(result);
            }
        }

        /// <summary>
        /// Returns {"User":[...]} with one profile entry per row. On any failure it returns an
        /// empty string rather than JSON and leaves the reason in ErrorLog.
        /// </summary>
        public String GetUserDetailsByIdJson(int vUserId, int vAccountId)
        {
            try
            {
                ClearErrors();
                DataTable dt = ocUser.GetUserDetailsByIdJson(vUserId, vAccountId);
                if (dt == null)
                {
                    throw new Exception(ocUser.ErrorLog);
                }

                List<Dictionary<string, string>> result = new List<Dictionary<string, string>>();

                // Convert.ToString turns database nulls into empty strings, so missing fields
                // appear as "" in the JSON rather than as null.
                foreach (DataRow oq in dt.Rows)
                {
                    Dictionary<string, string> subresult = new Dictionary<string, string>();
                    subresult.Add("UserId", Convert.ToString(oq["UserId"]));
                    subresult.Add("FirstName", Convert.ToString(oq["FirstName"]));
                    subresult.Add("LastName", Convert.ToString(oq["LastName"]));
                    subresult.Add("UserAddress", Convert.ToString(oq["UserAddress"]));
                    subresult.Add("PhoneNumber", Convert.ToString(oq["PhoneNumber"]));
                    subresult.Add("Email", Convert.ToString(oq["Email"]));
                    subresult.Add("GenderId", Convert.ToString(oq["GenderId"]));
                    subresult.Add("Gender", Convert.ToString(oq["Gender"]));
                    subresult.Add("AdultStatus", Convert.ToString(oq["AdultStatus"]));
                    subresult.Add("UserImg", Convert.ToString(oq["UserImg"]));
                    result.Add(subresult);
                }

                Dictionary<string, Object> Finalresult = new Dictionary<string, object>();
                Finalresult.Add("User", result);
                return giveJson(Finalresult);

            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "GetUserDetailsByIdJson :" + e.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Same shape as GetUserDetailsByIdJson for the user's companions, with DOB in place of
        /// AdultStatus.
        /// </summary>
        public String GetUserCompanion(int vUserId, int vAccountId)
        {
            try
            {
                ClearErrors();
                DataTable dt = ocUser.GetUserCompanion(vUserId, vAccountId);
                if (dt == null)
                {
                    throw new Exception(ocUser.ErrorLog);
                }

                List<Dictionary<string, string>> result = new List<Dictionary<string, string>>();

                foreach (DataRow oq in dt.Rows)
                {
                    Dictionary<string, string> subresult = new Dictionary<string, string>();

                    subresult.Add("UserId", Convert.ToString(oq["UserId"]));
                    subresult.Add("FirstName", Convert.ToString(oq["FirstName"]));
                    subresult.Add("LastName", Convert.ToString(oq["LastName"]));
                    subresult.Add("UserAddress", Convert.ToString(oq["UserAddress"]));
                    subresult.Add("PhoneNumber", Convert.ToString(oq["PhoneNumber"]));
                    subresult.Add("Email", Convert.ToString(oq["Email"]));
                    subresult.Add("GenderId", Convert.ToString(oq["GenderId"]));
                    subresult.Add("Gender", Convert.ToString(oq["Gender"]));
                    
                    // DOB is written as day-month-year. A database null here makes
                    // Convert.ToDateTime throw, which ends the whole call with an empty string
                    // instead of skipping the row.
                    subresult.Add("DOB", Convert.ToDateTime(oq["DOB"]).ToString("dd-MM-yyyy"));

                    subresult.Add("UserImg", Convert.ToString(oq["UserImg"]));
                    result.Add(subresult);
                }

                Dictionary<string, Object> Finalresult = new Dictionary<string, object>();
                Finalresult.Add("User", result);
                return giveJson(Finalresult);

            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "GetUserCompanion :" + e.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Lists the user's occasions with venue under the key User; errors return an empty string.
        /// </summary>
        public String GetUserOcc(int vUserId)
        {
            try
            {
                ClearErrors();
                DataTable dt = ocUser.GetUserOcc(vUserId);
                if (dt == null)
                {
                    throw new Exception(ocUser.ErrorLog);
                }

                List<Dictionary<string, string>> result = new List<Dictionary<string, string>>();

                foreach (DataRow oq in dt.Rows)
                {
                    Dictionary<string, string> subresult = new Dictionary<string, string>();
                    subresult.Add("UserId", Convert.ToString(oq["UserId"]));
                    subresult.Add("OccId", Convert.ToString(oq["OccId"]));

                    subresult.Add("OccName", Convert.ToString(oq["OccName"]));
                    // Date and time come from separate columns and are formatted separately. The
                    // time uses the 24-hour HH:mm pattern, so 2:05 pm appears as "14:05".
                    subresult.Add("OccDate", Convert.ToDateTime(oq["OccDate"]).ToString("dd-MM-yyyy"));
                    subresult.Add("OccTime", Convert.ToDateTime(oq["OccTime"]).ToString("HH:mm"));
                    subresult.Add("VenueId", Convert.ToString(oq["VenueId"]));
                    subresult.Add("VenueName", Convert.ToString(oq["VenueName"]));
                    result.Add(subresult);
                }

                Dictionary<string, Object> Finalresult = new Dictionary<string, object>();
                Finalresult.Add("User", result);
                return giveJson(Finalresult);

            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "GetUserOcc :" + e.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Generates a six-digit code and hands it, with the phone and dialing code, to the data
        /// layer, which returns the matching user. The reply has Success, UserId, Email and Data,
        /// and Success is "1" only when the last returned row has a non-empty email. The code
        /// itself is not part of the reply.
        /// </summary>
        public String MobileOTPGenrate(string vMobileNumber, string vDialingCode)
        {
            try
            {
                ClearErrors();
                String vUOTP = CreateRandomOTP(6);

                DataTable dt = ocUser.MobileOTPGenrate(vMobileNumber, vUOTP, vDialingCode); //send user OTP generate to particular mobile. 
               
                if (dt == null)
                {
                   
                    // A null table with the error flag set is a real failure. Null without the
                    // flag is treated as a handled refusal: the data layer put the reason in
                    // ErrorLog, and it is returned in Data.
                    if (ocUser.ErrorFlag)
                    {
                        throw new Exception(ocUser.ErrorLog);
                    }

                   
                    Dictionary<string, string> resultq = new Dictionary<string, string>();
                    resultq.Add("Success", "0");
                    resultq.Add("Data", ocUser.ErrorLog);
                    return giveJson(resultq);
                }

                int vUserId = 0;
                string email= string.Empty;

                // Reads the last row. With no rows, UserId stays 0 and Email stays empty, which
                // yields the not-found reply.
                foreach (DataRow q in dt.Rows)
                {
                    vUserId = Convert.ToInt32(q["UserId"]);
                    email = Convert.ToString(q["Email"]);
                }

                Dictionary<string, string> result = new Dictionary<string, string>();
                if (email != string.Empty)
                {
                    result.Add("Success", "1");
                    result.Add("UserId", Convert.ToString(vUserId));
                    result.Add("Email", email);
                    result.Add("Data", "");
                }
                else
                {
                    result.Add("Success", "0");
                    result.Add("UserId", Convert.ToString(vUserId));
                    result.Add("Email", email);
                    result.Add("Data", "Email is not Found");
                }

                return giveJson(result);

            }
            catch(Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "MobileOTPGenrate :" + e.Message;

                Dictionary<string, string> result = new Dictionary<string, string>();
                result.Add("Success", "0");
                result.Add("Data", cErrorLog);

                return giveJson(result);
            }
        }

        /// <summary>
        /// Checks a phone code and returns UserId, HashKey and RoleId from the last returned row.
        /// An empty table still returns JSON with UserId "0", an empty HashKey and RoleId "0", so
        /// callers recognise success by the UserId. Exceptions return an empty string.
        /// </summary>
        public String MobileOTPVerify(string vMobileNumber, string vUOTP, string vDialingCode)
        {
            try
            {
                ClearErrors();

                DataTable dt = ocUser.MobileOTPVerify(vMobileNumber, vUOTP, vDialingCode);
                if (dt == null)
                {
                    throw new Exception(ocUser.ErrorLog);
                }

                int  vUserId = 0;
                string vHashKey = string.Empty;
                int vRoleId = 0;

                // Last row wins; with no rows the defaults above go into the reply.
                foreach (DataRow q in dt.Rows)
                {
                    vUserId = Convert.ToInt32(q["UserId"]);
                    vHashKey = Convert.ToString(q["HashKey"]);
                    vRoleId = Convert.ToInt32(q["RoleId"]);
                }

                Dictionary<string, string> result = new Dictionary<string, string>();
                result.Add("UserId", Convert.ToString(vUserId));
                result.Add("HashKey", vHashKey);
                result.Add("RoleId", Convert.ToString(vRoleId));
                return giveJson(result);
            }
            catch(Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "MobileOTPVerify :" + e.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Same check, but returns the data layer's table unchanged, or null after recording the
        /// error.
        /// </summary>
        public DataTable MobileOTPVerifyTable(string vMobileNumber, string vUOTP, string vDialingCode)
        {
            try
            {
                ClearErrors();

                DataTable dt = ocUser.MobileOTPVerify(vMobileNumber, vUOTP, vDialingCode);
                if (dt == null)
                {
                    throw new Exception(ocUser.ErrorLog);
                }

                return dt;
            }
            catch(Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "MobileOTPVerifyTable :" + e.Message;
                return null;
            }
        }

        /// <summary>
        /// Checks a user's stored HashKey, with three outcomes for callers. Success is "1" when it
        /// is verified, "2" when the data layer says no without an error, and "0" with the message
        /// when an exception occurs.
        /// </summary>
        public String UserHashKeyVerify(int vUserId, string vHashKey)
        {
            try
            {
                ClearErrors();
                bool bVerified = ocUser.UserHashKeyVerify(vUserId, vHashKey);
                // A false result is split by ocUser's error flag: with the flag set an exception
                // follows; without it the key simply did not match.
                if (!bVerified)
                {
                    if (ocUser.ErrorFlag)
                    {
                        throw new Exception(ocUser.ErrorLog);
                    }

                    Dictionary<String, String> retResultq = new Dictionary<string, string>();
                    retResultq.Add("Success", "2");
                    retResultq.Add("Data", "User is not Verify. Please Verify");
                    return giveJson(retResultq);
                }

                Dictionary<String, String> retResult = new Dictionary<string, string>();
                retResult.Add("Success", "1");
                retResult.Add("Data", "");
                return giveJson(retResult);

            }
            catch(Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "UserHashKeyVerify :" + e.Message;

                Dictionary<String, String> retResult = new Dictionary<string, string>();
                retResult.Add("Success", "0");
                retResult.Add("Data", cErrorLog);

                return giveJson(retResult);
            }
        }

        /// <summary>
        /// Formats a date as the day number with an English ordinal suffix, then the full month
        /// name and year; the month name follows the current culture.
        /// </summary>
        private string HumanisedDate(DateTime date)
        {
            string suffix;
            // Only days 1, 21 and 31 take st, 2 and 22 take nd, and 3 and 23 take rd. Days 11, 12
            // and 13 fall to the default and get th, like every other day.
            switch (date.Day)
            {
                case 1:
                case 21:
                case 31:
                    suffix = "st";
                    break;
                case 2:
                case 22:
                    suffix = "nd";
                    break;
                case 3:
                case 23:
                    suffix = "rd";
                    break;
                default:
                    suffix = "th";
                    break;
            }
            // The first placeholder writes the day without a leading zero and the second the month
            // name and four-digit year, so day 22 produces 22nd followed by the month and year.
            return string.Format("{0: d}{1} {0:MMMM yyyy}", date, suffix);
        }

        /// <summary>
        /// Lists the user's events as {"User":[...]}. Each row gains a humanised date from the
        /// event's status text, the role of the row's user, an image URL and the event's currency.
        /// Each row costs three more data-layer calls, and any failure or bad value aborts the
        /// whole list with an empty string.
        /// </summary>
        public String GetUserEvent(int vUserId)
        {
            try
            {
                ClearErrors();
                DataTable dt = ocUser.GetUserEvent(vUserId);
                if (dt == null)
                {
                    throw new Exception(ocUser.ErrorLog);
                }

                int EventId = 0;

                List<Dictionary<String, String>> result = new List<Dictionary<String, String>>();

                foreach (DataRow qw in dt.Rows)
                {
                    Dictionary<String, String> subresult = new Dictionary<string, string>();
                    // Despite its name, this variable holds the row's UserId, which
                    // CheckUserEventRole receives below as its second argument.
                    EventId = Convert.ToInt32(qw["UserId"]);

                    subresult.Add("UserId", Convert.ToString(qw["UserId"]));
                    subresult.Add("EventId", Convert.ToString(qw["EventId"]));

                    int vEvtId = Convert.ToInt32(qw["EventId"]);


                    subresult.Add("EventName", Convert.ToString(qw["EventName"]));

                    // The returned text is split on commas: the first part is read as the event
                    // date and the second part as a time. An empty result without the error flag
                    // is accepted and leads to an empty EventDate.
                    string aTime = ocUser.GetEventCurrentStatus(vEvtId);
                    if(aTime == string.Empty)
                    {
                        if (ocUser.ErrorFlag)
                            throw new Exception(ocUser.ErrorLog);
                    }

                    // When the row's EventDate equals the default date tested here, EventDate is
                    // empty and the NewEventDate key is left out entirely. Otherwise both keys are
                    // added, built from the status text rather than from the row.
                    if (Convert.ToDateTime(qw["EventDate"]).ToString("dd-MM-yyyy") == "01-01-1900")
                    {
                        subresult.Add("EventDate", "");
                    }
                    else
                    {
                        // The first part is parsed with Convert.ToDateTime under the current
                        // culture, and the second becomes aTime. Text without a comma leaves aTime
                        // empty; text that does not parse as a date throws and aborts the list.
                        string[] splitDateTimeg = aTime.Split(',');
                        string vWeddingDate = splitDateTimeg[0];
                        aTime = splitDateTimeg.Length > 1 ? splitDateTimeg[1] : string.Empty;
                        string strDayMonth = "";
                        if (vWeddingDate != "")
                        {
                            strDayMonth = HumanisedDate(Convert.ToDateTime(vWeddingDate));
                            subresult.Add("EventDate", Convert.ToDateTime(vWeddingDate).ToString("dd-MM-yyyy"));
                        }
                        else
                        {
                            subresult.Add("EventDate", "");
                        }

                        subresult.Add("NewEventDate", strDayMonth);
                    }

                    // The role comes from the last returned row; with no rows, Role is "0".
                    DataTable dtRole = ocUser.CheckUserEventRole(vEvtId, EventId);
                    if (dtRole == null)
                    {
                        throw new Exception(ocUser.ErrorLog);
                    }


                    int UserRole = 0;
                    foreach (DataRow qRole in dtRole.Rows)
                    {
                        UserRole = Convert.ToInt32(qRole["RoleId"]);
                    }

                    string avEventImage = Convert.ToString(qw["EventImage"]);
                    string EventImageUrl = string.Empty;
                    if (avEventImage != "")
                    {
                        // Joins UrlPath, the folder WeddingImage and the event id with double
                        // slashes, so for event 15 and image a.jpg the URL ends
                        // "WeddingImage//15//a.jpg". An empty image name leaves ImageURL empty.
                        string imgPath = UrlPath() + "WeddingImage//" + vEvtId;
                        EventImageUrl = imgPath + "//" + avEventImage;
                    }

                    DataTable dtCurr = ocUser.GetCurrCodeSymbol(vEvtId);
                    if (dtCurr == null)
                    {
                        throw new Exception(ocUser.ErrorLog);
                    }

                    String CurrSymbol = String.Empty;
                    String CurrCode = String.Empty;
                    int Cid = 0;

                    // Last row wins; with no rows both currency fields are empty strings. The
                    // currency code is returned under the key CountryCode.
                    foreach (DataRow qCurr in dtCurr.Rows)
                    {
                        CurrSymbol = Convert.ToString(qCurr["CurSymbol"]);
                        CurrCode = Convert.ToString(qCurr["CurrencyCode"]);
                        Cid = Convert.ToInt32(qCurr["CountryId"]);
                    }

                    subresult.Add("CurrencySymbol", CurrSymbol);
                    subresult.Add("CountryCode", CurrCode);

                    subresult.Add("ImageURL", EventImageUrl);
                    subresult.Add("Role", Convert.ToString(UserRole));
                    result.Add(subresult);
                }

                Dictionary<string, object> Finalresult = new Dictionary<string, object>();
                Finalresult.Add("User", result);

                return giveJson(Finalresult);

            }
            catch(Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "GetUserEvent :" + e.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Stores a new event with the time part of the date removed, and returns the new id as the
        /// data layer's plain string, not JSON. On failure it returns a JSON object with Success
        /// "0", so callers must tell a bare id from a JSON reply or check ErrorFlag.
        /// </summary>
        public String StoreWeddingInfo(string vWeddingName, DateTime vWeddingDate, double vWeddingBudget, int vCreatedBy, string vOccName, int vEventTypeId)
        {
            try
            {
                ClearErrors();

                // Passing vWeddingDate.Date stores midnight of that day, whatever time the caller
                // supplied.
                string vEvtId = ocEvent.StoreEventInfo(vWeddingName, vWeddingDate.Date, vWeddingBudget, vCreatedBy, vOccName, vEventTypeId);
                if (vEvtId == string.Empty)
                {
                    throw new Exception(ocEvent.ErrorLog);
                }

                return vEvtId;
            }
            catch(Exception e )
            {
                cErrorFlag = true;
                cErrorLog = "StoreWeddingInfo :" + e.Message;

                Dictionary<string, string> result = new Dictionary<string, string>();
                result.Add("Success", "0");
                result.Add("data", cErrorLog);
                return giveJson(result);
            }
        }

        /// <summary>
        /// Same insert through the table-returning data call; returns that table, or null after
        /// recording the error.
        /// </summary>
        public DataTable StoreWeddingInfoTable(string vWeddingName, DateTime vWeddingDate, double vWeddingBudget, int vCreatedBy, string vOccName, int vEventTypeId)
        {
            try
            {
                ClearErrors();

                DataTable dt = ocEvent.StoreEventInfoTable(vWeddingName, vWeddingDate.Date, vWeddingBudget, vCreatedBy, vOccName, vEventTypeId);
                if (dt == null)
                {
                    throw new Exception(ocEvent.ErrorLog);
                }

                return dt;
            }
            catch(Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "StoreWeddingInfoTable :" + e.Message;
                return null;
            }
        }

        /// <summary>
        /// Loads the stored event and writes an update plus a log entry only when name, date,
        /// budget or type differ. The date comparison includes the time of day, so a vEventDate at
        /// noon differs from a stored midnight value on the same day and triggers an update.
        /// </summary>
        public String UpdateWeddingInfo(int vEventInfoId, string vEventName, DateTime vEventDate, double vEventBudget, int vUpdtaedBy, int vEventTypeId)
        {
            try
            {
                ClearErrors();

                DataTable dt = ocEvent.GetEventInfo(vEventInfoId);
                if (dt == null)
                {
                    throw new Exception(ocEvent.ErrorLog);
                }

                string OldEventName = string.Empty;
                // Defaults used when no row is found; the comparison then usually differs, so the
                // update is attempted for an id with no row.
                DateTime OldEventDate = new DateTime(1900, 1, 1);
                double OldEventBudget = 0;
                int OldEventTypeId = 0;

                foreach (DataRow q in dt.Rows)
                {
                    OldEventName = Convert.ToString(q["EventName"]);
                    OldEventDate = Convert.ToDateTime(q["EventDate"]);
                    OldEventBudget = Convert.ToDouble(q["EventBudget"]);
                    OldEventTypeId = Convert.ToInt32(q["EventTypeId"]);
                }

                // The update and its log run only when at least one of the four fields differs; an
                // identical request returns success without writing anything.
                if(!(OldEventName == vEventName && OldEventDate == vEventDate && OldEventBudget == vEventBudget && OldEventTypeId == vEventTypeId))
                {
                    bool bUpdateInfo = ocEvent.UpdateEventInfo(vEventInfoId, vEventName, vEventDate, vEventBudget, vUpdtaedBy, vEventTypeId);
                    if (!bUpdateInfo)
                    {
                        throw new Exception(ocEvent.ErrorLog);
                    }

                    // The log entry is written only after the update succeeds. If logging fails,
                    // the update has already been applied, yet the reply reports failure.
                    bool bLog = ocEvent.StoreEventInfolog(vEventInfoId,vEventName, vEventDate, vEventBudget, vUpdtaedBy, vEventTypeId);
                    if (!bLog)
                    {
                        throw new Exception(ocEvent.ErrorLog);
                    }
                }

                Dictionary<string, string> result = new Dictionary<string, string>();
                result.Add("Success", "1");
                result.Add("data", "");
                return giveJson(result);
            }
            catch(Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "UpdateWeddingInfo :" + e.Message;

                Dictionary<string, string> result = new Dictionary<string, string>();
                result.Add("Success", "0");
                result.Add("data", cErrorLog);
                return giveJson(result);
            }
        }

        /// <summary>
        /// Returns {Success, WeddingInfo:[...]} for one event, with Success "0" and an empty list
        /// when no row exists. It does not call ClearErrors, so ErrorFlag may still show an earlier
        /// failure after a successful call. Exceptions return an empty string.
        /// </summary>
        public String GetWeddingInfo(int vEventId)
        {
            try
            {
                DataTable dt = ocEvent.GetEventInfo(vEventId);
                if(dt == null)
                {
                    throw new Exception(ocEvent.ErrorLog);
                }

                int rCount = dt.Rows.Count;

                List<Dictionary<string, string>> result = new List<Dictionary<string, string>>();
                foreach (DataRow q in dt.Rows)
                {
                    Dictionary<string, string> Subresult = new Dictionary<string, string>();
                    // The column is read as EVentId; DataRow lookup by name falls back to a
                    // case-insensitive match, so an EventId column is found.
                    Subresult.Add("WeddingInfoId", Convert.ToString(q["EVentId"]));
                    Subresult.Add("WeddingName", Convert.ToString(q["EventName"]));
                    Subresult.Add("WeddingDate", Convert.ToDateTime(q["EventDate"]).ToString("dd-MM-yyyy"));
                    Subresult.Add("WeddingBudget", Convert.ToString(q["EventBudget"]));
                    Subresult.Add("OccassionName", Convert.ToString(q["OccName"]));
                    Subresult.Add("EventTypeId", Convert.ToString(q["EventTypeId"]));
                    Subresult.Add("EventType", Convert.ToString(q["EventType"]));
                    result.Add(Subresult);
                }

                Dictionary<string, Object> FinalResult = new Dictionary<string, object>();

                // Success shows only whether the event exists; both branches include the list.
                if (rCount == 0)
                {
                    FinalResult.Add("Success", "0");
                    FinalResult.Add("WeddingInfo", result);
                }
                else
                {
                    FinalResult.Add("Success", "1");
                    FinalResult.Add("WeddingInfo", result);
                }

                return giveJson(FinalResult);
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "GetWeddingInfo :" + e.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Saves a token for the user and returns success with empty data.
        /// </summary>
        public String StoreUserToken(int vUserId, String vToken)
        {
            try
            {
                ClearErrors();
                bool bUStore = ocUser.StoreUserToken(vUserId, vToken);
                if (!bUStore)
                {
                    throw new Exception(ocUser.ErrorLog);
                }

                Dictionary<string, string> result = new Dictionary<string, string>();
                result.Add("success", "1");
                result.Add("data", "");
                return giveJson(result);
            }
            catch(Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "StoreUserToken :" + e.Message;

                Dictionary<string, string> result = new Dictionary<string, string>();
                result.Add("Success", "0");
                result.Add("data", cErrorLog);
                return giveJson(result);
            }
        }

        /// <summary>
        /// Writes the user's events to an XML file at vFilePath: a utf-8 declaration, an Events
        /// root, and one Event element per row with UserId, EventId, EventName, EventDate, ImageURL
        /// and Role children. Returns true after saving. Any failure returns false with the reason
        /// in ErrorLog; saving is the last step, so no file is written then.
        /// </summary>
        public Boolean GetUserEventXML(int vUserId, String vFilePath)
        {
            try
            {
                ClearErrors();
                XmlDocument xmlDoc = new XmlDocument();
                XmlDeclaration xmldecl;
                xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                xmlDoc.AppendChild(xmldecl);

                DataTable dt = ocUser.GetUserEvent(vUserId);
                if (dt == null)
                {
                    throw new Exception(ocUser.ErrorLog);
                }

                XmlElement staffElt = xmlDoc.CreateElement("Events");
                xmlDoc.AppendChild(staffElt);
                List<Dictionary<String, String>> result = new List<Dictionary<String, String>>();
                foreach (DataRow qw in dt.Rows)
                {
                    XmlElement parentElt = xmlDoc.CreateElement("Event");
                    staffElt.AppendChild(parentElt);

                    XmlElement userId = xmlDoc.CreateElement("UserId");
                    userId.InnerText = Convert.ToString(qw["UserId"]);
                    parentElt.AppendChild(userId);

                    XmlElement eventid = xmlDoc.CreateElement("EventId");
                    eventid.InnerText = Convert.ToString(qw["EventId"]);
                    parentElt.AppendChild(eventid);

                    XmlElement eventName = xmlDoc.CreateElement("EventName");
                    eventName.InnerText = Convert.ToString(qw["EventName"]);
                    parentElt.AppendChild(eventName);

                    XmlElement eventDt = xmlDoc.CreateElement("EventDate");
                    // Unlike the JSON methods, the date is written with Convert.ToString, so its
                    // layout depends on the server culture and includes the time part.
                    eventDt.InnerText = Convert.ToString(qw["EventDate"]);
                    parentElt.AppendChild(eventDt);

                    int vEvtId = Convert.ToInt32(qw["EventId"]);

                    // Here the caller's vUserId is the second argument, where GetUserEvent passes
                    // the row's UserId.
                    DataTable dtRole = ocUser.CheckUserEventRole(vEvtId, vUserId);
                    if (dtRole == null)
                    {
                        throw new Exception(ocUser.ErrorLog);
                    }


                    int UserRole = 0;
                    foreach (DataRow qRole in dtRole.Rows)
                    {
                        UserRole = Convert.ToInt32(qRole["RoleId"]);
                    }


                    String EvtImaeg = Convert.ToString(qw["EventImage"]);

                    string EventImageUrl = string.Empty;
                    if (EvtImaeg != "")
                    {
                        String imgPath = UrlPath() + "WeddingImage//" + vEvtId;
                        EventImageUrl = imgPath + "//" + EvtImaeg;
                    }

                    XmlElement imgele = xmlDoc.CreateElement("ImageURL");
                    imgele.InnerText = EventImageUrl;
                    parentElt.AppendChild(imgele);

                    XmlElement roleele = xmlDoc.CreateElement("Role");
                    roleele.InnerText = Convert.ToString(UserRole);
                    parentElt.AppendChild(roleele);

                }
                // Save overwrites any existing file at vFilePath.
                xmlDoc.Save(vFilePath);
                return true;

            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "GetUserEventXML :" + e.Message;
                return false;
            }
        }

        /// <summary>
        /// Generates a six-digit code and returns the data layer's table for the phone. Unlike
        /// MobileOTPGenrate, a null table always counts as failure, whatever the error flag says.
        /// </summary>
        public DataTable MobileOTPGenrateTable(string vMobileNumber, string vDialingCode)
        {
            try
            {
                ClearErrors();
                String vUOTP = CreateRandomOTP(6);

                DataTable dt = ocUser.MobileOTPGenrate(vMobileNumber, vUOTP, vDialingCode); //send user OTP generate to particular mobile. 
                if (dt == null)
                {
                    throw new Exception(ocUser.ErrorLog);
                }

                return dt;
            }
            catch(Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "MobileOTPGenrateTable :" + e.Message;
                return null;
            }
        }

        /// <summary>
        /// Password login by email: logs the email, checks that it exists, encodes the password
        /// with CreateHash and asks the data layer for a matching user. A match replies success "1"
        /// with UserId, HashKey and RoleId. A wrong password or unknown email replies success "0"
        /// with a message; exceptions return an empty string.
        /// </summary>
        public string UserPasswordVerify(string vEmail, string vPassword)
        {
            try
            {
                ocerr.GetErrorMessage("UserPassWord :" + vEmail, "wedding");
                ClearErrors();

                bool bChkUserEmail = ocUser.CheckEmailexits(vEmail);
                if (bChkUserEmail == false)
                {
                    if (ocUser.ErrorFlag)
                    {
                        throw new Exception(ocUser.ErrorLog);
                    }
                }
                Dictionary<string, string> result = new Dictionary<string, string>();
                if (bChkUserEmail == true)
                {
                    // Uses the same CreateHash encoding as registration and reset, so equal
                    // passwords yield equal stored and submitted values.
                    string pPassWord = CreateHash(vPassword);
                    DataTable dt = ocUser.UserPasswordVerify(vEmail, pPassWord);
                    if (dt == null)
                    {
                        throw new Exception(ocUser.ErrorLog);
                    }

                    int vUserId = 0;
                    string vHashKey = string.Empty;
                    int vRoleId = 0;

                    foreach (DataRow q in dt.Rows)
                    {
                        vUserId = Convert.ToInt32(q["UserId"]);
                        vHashKey = Convert.ToString(q["HashKey"]);
                        vRoleId = Convert.ToInt32(q["RoleId"]);
                    }

                    
                    // When no row matches, UserId stays 0, which is how a wrong password is
                    // detected.
                    if (vUserId == 0)
                    {
                        result.Add("success", "0");
                        result.Add("Data", "Password is not valid");
                        result.Add("UserId", Convert.ToString(vUserId));
                        result.Add("HashKey", vHashKey);
                        result.Add("RoleId", Convert.ToString(vRoleId));
                    }
                    else
                    {
                        result.Add("success", "1");
                        result.Add("Data", "");
                        result.Add("UserId", Convert.ToString(vUserId));
                        result.Add("HashKey", vHashKey);
                        result.Add("RoleId", Convert.ToString(vRoleId));
                    }
                }
                else
                {
                    result.Add("success", "0");
                    result.Add("Data", "Email does not exist. Please sign up");
                    result.Add("UserId", Convert.ToString(0));
                    result.Add("HashKey", "");
                    result.Add("RoleId", Convert.ToString(0));
                }
                return  giveJson(result);
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "UserPasswordVerify :" + e.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the fixed base address, ending in a slash, that GetUserEvent and GetUserEventXML
        /// put in front of image paths.
        /// </summary>
        public string UrlPath()
        {
            string path = "http://mgddev.mytday.example/";
            return path;
        }

        /// <summary>
        /// Encodes the password with CreateHash and passes it, with the code and profile fields, to
        /// the data layer; that layer's message text is returned unchanged. An empty message
        /// without the error flag comes back as an empty string, the same value an exception gives,
        /// so callers check ErrorFlag to tell them apart.
        /// </summary>
        public String UserOTPVerify(int vUserId, String vUOTP, string vUserEmail, string vFirstName, string vLastName, int vCreatedBy, string vPassword )
        {
            try
            {
                ClearErrors();

                string pPassWord = CreateHash(vPassword);

                String vMessage = ocUser.UserOTPVerify(vUserId, vUOTP,  vUserEmail,  vFirstName,  vLastName, vCreatedBy, pPassWord);
                if (vMessage == string.Empty)
                {
                    if (ocUser.ErrorFlag)
                    {
                        throw new Exception(ocUser.ErrorLog);
                    }
                }

                return vMessage;
            }
            catch(Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "UserOTPVerify :" + e.Message;
                return string.Empty;
            }
        }

        // For web login
        public DataTable UserPasswordVerifyWeb(string vEmail, string vPassword)
        {
            // Web login that returns the data layer's table with an added EventFlag column instead
            // of JSON. An unknown email, a wrong password and data errors all return null, with
            // the reason in ErrorLog.
            try
            {
                ClearErrors();

                bool bChkUserEmail = ocUser.CheckEmailexits(vEmail);
                if (bChkUserEmail == false)
                {
                    if (ocUser.ErrorFlag)
                    {
                        throw new Exception(ocUser.ErrorLog);
                    }
                }

                Dictionary<string, string> retResult = new Dictionary<string, string>();

                DataTable dt = null;
                if (bChkUserEmail == true)
                {

                    // The password is passed unchanged, whereas UserPasswordVerify encodes it with
                    // CreateHash first, so callers here must supply the value in its stored form.
                    dt = ocUser.UserPasswordVerify(vEmail, vPassword);
                    if (dt == null)
                    {
                        throw new Exception(ocUser.ErrorLog);
                    }

                    int vUserId = 0;
                    string vHashKey = string.Empty;
                    int vRoleId = 0;

                    foreach (DataRow q in dt.Rows)
                    {
                        vUserId = Convert.ToInt32(q["UserId"]);
                        vHashKey = Convert.ToString(q["HashKey"]);
                        vRoleId = Convert.ToInt32(q["RoleId"]);
                    }

                    // A UserId of 0 after the loop means no row matched.
                    if (vUserId == 0)
                    {
                        throw new Exception("Password is not valid");
                       
                    }


                    // check for event flag
                    int EventId = 0;
                    int EventFlag = 0;
                    DataTable dtEvent = ocUser.GetUserEvent(vUserId);
                    if (dtEvent == null)
                    {
                        throw new Exception(ocUser.ErrorLog);
                    }

                    // EventFlag becomes 1 when the last listed event has a positive id; an empty
                    // list leaves it 0.
                    foreach (DataRow q in dtEvent.Rows)
                    {
                        EventId = Convert.ToInt32(q["EventId"]);
                        
                    }

                    if (EventId > 0)
                    {
                        EventFlag = 1;
                    }

                    // A non-zero UserId means at least one row exists, so Rows[0] is present. The
                    // untyped column holds strings, and only the first row receives the flag.
                    dt.Columns.Add("EventFlag");
                    dt.Rows[0]["EventFlag"] = EventFlag;

                }
                else
                {
                    throw new Exception("Email is not Exits please sign up");
                }

                return dt;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "UserPasswordVerifyWeb :" + e.Message;

                return null;
            }
        }


        // For web event capture
        public Boolean GetUserEventXMLWeb(int vUserId, String vFilePath)
        {
            // Web version of GetUserEventXML: it reads events through GetUserEventWeb, uses a
            // fixed image host instead of UrlPath, and adds a RoleName element per event. Failures
            // are logged with the prefix GetUserEventXML, the same as the app version.
            try
            {
                ClearErrors();
                XmlDocument xmlDoc = new XmlDocument();
                XmlDeclaration xmldecl;
                xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                xmlDoc.AppendChild(xmldecl);

                DataTable dt = ocUser.GetUserEventWeb(vUserId);
                if (dt == null)
                {
                    throw new Exception(ocUser.ErrorLog);
                }

                XmlElement staffElt = xmlDoc.CreateElement("Events");
                xmlDoc.AppendChild(staffElt);
                List<Dictionary<String, String>> result = new List<Dictionary<String, String>>();
                foreach (DataRow qw in dt.Rows)
                {
                    XmlElement parentElt = xmlDoc.CreateElement("Event");
                    staffElt.AppendChild(parentElt);

                    XmlElement userId = xmlDoc.CreateElement("UserId");
                    userId.InnerText = Convert.ToString(qw["UserId"]);
                    parentElt.AppendChild(userId);

                    XmlElement eventid = xmlDoc.CreateElement("EventId");
                    eventid.InnerText = Convert.ToString(qw["EventId"]);
                    parentElt.AppendChild(eventid);

                    XmlElement eventName = xmlDoc.CreateElement("EventName");
                    eventName.InnerText = Convert.ToString(qw["EventName"]);
                    parentElt.AppendChild(eventName);

                    XmlElement eventDt = xmlDoc.CreateElement("EventDate");
                    eventDt.InnerText = Convert.ToString(qw["EventDate"]);
                    parentElt.AppendChild(eventDt);

                    int vEvtId = Convert.ToInt32(qw["EventId"]);

                    DataTable dtRole = ocUser.CheckUserEventRole(vEvtId, vUserId);
                    if (dtRole == null)
                    {
                        throw new Exception(ocUser.ErrorLog);
                    }


                    int UserRole = 0;
                    foreach (DataRow qRole in dtRole.Rows)
                    {
                        UserRole = Convert.ToInt32(qRole["RoleId"]);
                    }


                    String EvtImaeg = Convert.ToString(qw["EventImage"]);

                    string EventImageUrl = string.Empty;
                    if (EvtImaeg != "")
                    {
                        // This image host is written out here and differs from the one UrlPath
                        // returns, so the app and web lists can point at different hosts for the
                        // same image.
                        String imgPath = @"http://mgdtest.mytday.example/WeddingImage//" + vEvtId;
                        EventImageUrl = imgPath + "//" + EvtImaeg;
                    }

                    XmlElement imgele = xmlDoc.CreateElement("ImageURL");
                    imgele.InnerText = EventImageUrl;
                    parentElt.AppendChild(imgele);

                    XmlElement roleele = xmlDoc.CreateElement("Role");
                    roleele.InnerText = Convert.ToString(UserRole);
                    parentElt.AppendChild(roleele);

                    // Add Role Name
                    string RoleName = ocUser.GetRoleName(UserRole);
                    // An empty role name without the error flag is accepted and written as an
                    // empty RoleName element.
                    if (RoleName == string.Empty)
                    {
                        if (ocUser.ErrorFlag)
                        {
                            throw new Exception(ocUser.ErrorLog);
                        }
                    }

                    XmlElement RoleNameEle = xmlDoc.CreateElement("RoleName");
                    RoleNameEle.InnerText = RoleName;
                    parentElt.AppendChild(RoleNameEle);

                }
                xmlDoc.Save(vFilePath);
                return true;

            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "GetUserEventXML :" + e.Message;
                return false;
            }
        }

        /// <summary>
        /// Same as GetUserEventXMLWeb, except that the data layer filters the event rows with
        /// searchstring.
        /// </summary>
        public Boolean GetUserEventXMLWebSearch(int vUserId, String vFilePath, string searchstring)
        {
            try
            {
                ClearErrors();
                XmlDocument xmlDoc = new XmlDocument();
                XmlDeclaration xmldecl;
                xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                xmlDoc.AppendChild(xmldecl);

                // Only this call differs from the unfiltered version; the per-event role, image
                // and role-name steps that follow are the same.
                DataTable dt = ocUser.GetUserEventWebSearch(vUserId, searchstring);
                if (dt == null)
                {
                    throw new Exception(ocUser.ErrorLog);
                }

                XmlElement staffElt = xmlDoc.CreateElement("Events");
                xmlDoc.AppendChild(staffElt);
                List<Dictionary<String, String>> result = new List<Dictionary<String, String>>();
                foreach (DataRow qw in dt.Rows)
                {
                    XmlElement parentElt = xmlDoc.CreateElement("Event");
                    staffElt.AppendChild(parentElt);

                    XmlElement userId = xmlDoc.CreateElement("UserId");
                    userId.InnerText = Convert.ToString(qw["UserId"]);
                    parentElt.AppendChild(userId);

                    XmlElement eventid = xmlDoc.CreateElement("EventId");
                    eventid.InnerText = Convert.ToString(qw["EventId"]);
                    parentElt.AppendChild(eventid);

                    XmlElement eventName = xmlDoc.CreateElement("EventName");
                    eventName.InnerText = Convert.ToString(qw["EventName"]);
                    parentElt.AppendChild(eventName);

                    XmlElement eventDt = xmlDoc.CreateElement("EventDate");
                    eventDt.InnerText = Convert.ToString(qw["EventDate"]);
                    parentElt.AppendChild(eventDt);

                    int vEvtId = Convert.ToInt32(qw["EventId"]);

                    DataTable dtRole = ocUser.CheckUserEventRole(vEvtId, vUserId);
                    if (dtRole == null)
                    {
                        throw new Exception(ocUser.ErrorLog);
                    }


                    int UserRole = 0;
                    foreach (DataRow qRole in dtRole.Rows)
                    {
                        UserRole = Convert.ToInt32(qRole["RoleId"]);
                    }


                    String EvtImaeg = Convert.ToString(qw["EventImage"]);

                    string EventImageUrl = string.Empty;
                    if (EvtImaeg != "")
                    {
                        String imgPath = @"http://mgdtest.mytday.example/WeddingImage//" + vEvtId;
                        EventImageUrl = imgPath + "//" + EvtImaeg;
                    }

                    XmlElement imgele = xmlDoc.CreateElement("ImageURL");
                    imgele.InnerText = EventImageUrl;
                    parentElt.AppendChild(imgele);

                    XmlElement roleele = xmlDoc.CreateElement("Role");
                    roleele.InnerText = Convert.ToString(UserRole);
                    parentElt.AppendChild(roleele);

                    // Add Role Name
                    string RoleName = ocUser.GetRoleName(UserRole);
                    if (RoleName == string.Empty)
                    {
                        if (ocUser.ErrorFlag)
                        {
                            throw new Exception(ocUser.ErrorLog);
                        }
                    }

                    XmlElement RoleNameEle = xmlDoc.CreateElement("RoleName");
                    RoleNameEle.InnerText = RoleName;
                    parentElt.AppendChild(RoleNameEle);

                }
                xmlDoc.Save(vFilePath);
                return true;

            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "GetUserEventXMLWebSearch :" + e.Message;
                return false;
            }
        }

        /// <summary>
        /// Starts a password reset by email: finds the user id, stores a new six-digit code for it
        /// and mails the code. Replies Success "1" with the user id in Data, Success "0" with "User
        /// not found" for an unknown email, or Success "0" with the error text.
        /// </summary>
        public string SendOTPForget(string vEmail)
        {
            try
            {
                ClearErrors();
                String vUOTP = CreateRandomOTP(6);

                DataTable dt = ocUser.GetUserIdByEmail(vEmail);

                if (dt == null)
                {
                    throw new Exception(ocUser.ErrorLog);
                }

                if (dt.Rows.Count == 0)
                {
                    Dictionary<string, string> resultq = new Dictionary<string, string>();
                    resultq.Add("Success", "0");
                    resultq.Add("Data", "User not found");
                    return giveJson(resultq);
                }

                int vUserId = 0;

                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow q in dt.Rows)
                    {
                        vUserId = Convert.ToInt32(q["UserId"]);
                    }
                }


                // The code is stored before it is mailed. If mailing fails, the stored code
                // remains and the reply reports failure.
                bool bUserStore = ocUser.StoreUserOTP(vUserId, vUOTP);
                if (!bUserStore)
                {
                    throw new Exception(ocUser.ErrorLog);
                }

                // ===================Send OTP to mail =================
                string pHtmlMesg = "Hello. Your MyTday authentication code is " + vUOTP;

                bool bChkMail = MailOTP(vEmail, pHtmlMesg);
                if (!bChkMail)
                {
                    throw new Exception(cErrorLog);
                }

                Dictionary<string, string> result = new Dictionary<string, string>();
                result.Add("Success", "1");
                result.Add("Data", Convert.ToString(vUserId));
                return giveJson(result);

            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "SendOTPForget :" + e.Message;

                Dictionary<string, string> result = new Dictionary<string, string>();
                result.Add("Success", "0");
                result.Add("Data", cErrorLog);

                return giveJson(result);
            }
        }

        /// <summary>
        /// Checks a reset code and returns the data layer's message unchanged, or an empty string
        /// when that message is empty or an exception occurs.
        /// </summary>
        public String UserOTPVerifyForget(int vUserId, String vUOTP)
        {
            try
            {
                ClearErrors();

                String vMessage = ocUser.UserOTPVerifyForget(vUserId, vUOTP);
                if (vMessage == string.Empty)
                {
                    if (ocUser.ErrorFlag)
                    {
                        throw new Exception(ocUser.ErrorLog);
                    }
                }


                return vMessage;
               
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "UserOTPVerifyForget :" + e.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Completes a reset: encodes the new password with CreateHash, stores it, then reads the
        /// user back to reply with UserId, HashKey and RoleId. With no rows, the input id is echoed
        /// with an empty HashKey and RoleId "0".
        /// </summary>
        public String StoreUserPasswordForget(int vUserId, string vPassword)
        {
            try
            {
                ClearErrors();

                string pPassWord = CreateHash(vPassword);

                // The password is written before the user is read back, so a failure in the read
                // still leaves the new password stored while the reply reports failure.
                bool bUserPassword = ocUser.StoreUserPassword(vUserId, pPassWord);
                if (!bUserPassword)
                {
                    throw new Exception(ocUser.ErrorLog);
                }

                DataTable dt = ocUser.StoreUserPasswordForget(vUserId);
                if(dt == null)
                {
                    throw new Exception(ocUser.ErrorLog);
                }

                string vHashKey = string.Empty;
                int vRoleId = 0;

                // vUserId is overwritten from the last row, so the reply shows the id the data
                // layer returned.
                foreach (DataRow q in dt.Rows)
                {
                    vUserId = Convert.ToInt32(q["UserId"]);
                    vHashKey = Convert.ToString(q["HashKey"]);
                    vRoleId = Convert.ToInt32(q["RoleId"]);
                }

                Dictionary<String, String> result = new Dictionary<string, string>();
                result.Add("success", "1");
                result.Add("Data", "");
                result.Add("UserId", Convert.ToString(vUserId));
                result.Add("HashKey", vHashKey);
                result.Add("RoleId", Convert.ToString(vRoleId));
                return giveJson(result);
            }
            catch(Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "StoreUserPasswordForget :" + e.Message;

                Dictionary<String, String> result = new Dictionary<string, string>();
                result.Add("success", "0");
                result.Add("Data", cErrorLog);
                result.Add("UserId", Convert.ToString(0));
                result.Add("HashKey", "");
                result.Add("RoleId", Convert.ToString(0));

                return giveJson(result);
            }
        }

    }
}
