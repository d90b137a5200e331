/*
 * Covers sign-up and log-in through UserJson: registering a phone with or without an email, and
 * the rules for taken emails and repeated numbers. It also covers taking over a guest record an
 * organiser added, OTP checks by user id and by phone, email and password log-in, session keys,
 * password reset, profile changes, push tokens and the error log. OTP values are read from the
 * database with StoredOTP, and mailed codes are checked in the mail log file.
 */
using System;
using System.Data;
using System.IO;
using UserMaster;
using Xunit;

namespace MyTday.Tests
{
    public class UserTests : DatabaseTest
    {
        [Fact]
        public void SignUpWithANewNumber()
        {
            // An empty email is accepted. The reply carries the new id in data, a non-empty
            // HashKey, and EventFlag 0 when no event awaits the number.
            string lJson = SignUp(NewPhone(), "");

            Assert.Equal("1", Value(lJson, "success"));
            Assert.True(int.Parse(Value(lJson, "data")) > 0);
            Assert.NotEqual("", Value(lJson, "HashKey"));
            Assert.Equal("0", Value(lJson, "EventFlag"));
        }

        [Fact]
        public void SignUpRulesForEmailsAndUnverifiedNumbers()
        {
            string lEmail = "taken" + NewPhone() + "@example.com";
            string lTakenPhone = NewPhone();
            NewUser(lEmail, "Asha", lTakenPhone);
            // A new number with an email that a verified user already holds is refused with
            // success 0.
            string lTaken = SignUp(NewPhone(), lEmail);
            Assert.Equal("0", Value(lTaken, "success"));
            Assert.Equal("Email is already exists", Value(lTaken, "data"));
            // Signing up a number that is already verified returns no HashKey.
            Assert.Equal("", Value(SignUp(lTakenPhone, lEmail), "HashKey"));

            string lPhone = NewPhone();
            int lUserId = int.Parse(Value(SignUp(lPhone, ""), "data"));
            string lNewEmail = "again" + lPhone + "@example.com";
            // Signing up an unverified number again keeps the same user id, returns no HashKey,
            // and mails the stored OTP to the new email, as MailLog shows.
            string lAgain = SignUp(lPhone, lNewEmail);
            Assert.Equal("1", Value(lAgain, "success"));
            Assert.Equal(lUserId.ToString(), Value(lAgain, "data"));
            Assert.Equal("", Value(lAgain, "HashKey"));
            string lLog = File.ReadAllText(MailLog);
            Assert.Contains("To: " + lNewEmail, lLog);
            Assert.Contains("Your MyTday authentication code is " + StoredOTP(lUserId), lLog);
        }

        [Fact]
        public void SignUpOfAGuestWhomAnOrganiserAdded()
        {
            int lOrganiser = NewUser("organiser" + NewPhone() + "@example.com");
            int lEventId = NewEvent(lOrganiser, "Guest list party", DateTime.Today.AddDays(30)).EventId;
            string lPhone = NewPhone();
            // The NonUser row and its UserEvent link, with Non_User 1, are written by hand;
            // last_insert_rowid returns the new NonUser id through ExecuteScalar.
            object lNonUserId = Sql("INSERT INTO NonUser (FirstName, LastName, Adult_Status, PhoneNo, Email, Dialing_Code, CreatedBy) " +
                "VALUES ('Meera', 'Iyer', 1, '" + lPhone + "', '', '+91', " + lOrganiser + "); SELECT last_insert_rowid();");
            Sql("INSERT INTO UserEvent (User_Id, Event_Id, Relation_Id, Guest_Type, GuestGroup_Id, Non_User) VALUES (" + lNonUserId + ", " + lEventId + ", 0, 1, 0, 1)");

            // The first name passed here gives way to the NonUser's. The reply sets EventFlag 1,
            // the user is named Meera, the event is listed for the user, and the NonUser row is
            // marked deleted.
            string lJson = SignUp(lPhone, "", "Someone");

            Assert.Equal("1", Value(lJson, "success"));
            Assert.Equal("1", Value(lJson, "EventFlag"));
            int lUserId = int.Parse(Value(lJson, "data"));
            Assert.Equal("Meera", First(new UserJson().GetUserDetailsByIdJson(lUserId, 0), "User").GetProperty("FirstName").GetString());
            Assert.Equal(lEventId.ToString(), First(new UserJson().GetUserEvent(lUserId), "User").GetProperty("EventId").GetString());
            Assert.Equal(1L, Sql("SELECT Is_Deleted FROM NonUser WHERE Id = " + lNonUserId));
        }

        [Fact]
        public void VerifyTheSignUpOTP()
        {
            int lUserId = int.Parse(Value(SignUp(NewPhone(), ""), "data"));
            string lEmail = "verify" + lUserId + "@example.com";
            UserJson ocJson = new UserJson();

            // Failure replies put the message under "Data" with a capital D, while the success key
            // is lowercase.
            string lWrong = ocJson.UserOTPVerify(lUserId, "wrong", lEmail, "Kiran", "Shah", 0, "pass1");
            Assert.Equal("0", Value(lWrong, "success"));
            Assert.Equal("OTP is not valid", Value(lWrong, "Data"));

            // The right OTP stores the email, names and password, and returns the HashKey kept in
            // UserMaster with RoleId 0.
            string lRight = ocJson.UserOTPVerify(lUserId, StoredOTP(lUserId), lEmail, "Kiran", "Shah", 0, "pass1");
            Assert.Equal("1", Value(lRight, "success"));
            Assert.Equal(lUserId.ToString(), Value(lRight, "UserId"));
            Assert.Equal(Convert.ToString(Sql("SELECT HashKey FROM UserMaster WHERE Id = " + lUserId)), Value(lRight, "HashKey"));
            Assert.Equal("0", Value(lRight, "RoleId"));
            Assert.Equal("Kiran", First(ocJson.GetUserDetailsByIdJson(lUserId, 0), "User").GetProperty("FirstName").GetString());
            Assert.Equal("1", Value(ocJson.UserPasswordVerify(lEmail, "pass1"), "success"));
        }

        [Fact]
        public void LogInByPhoneAndOTP()
        {
            string lPhone = NewPhone();
            string lEmail = "phone" + lPhone + "@example.com";
            int lUserId = NewUser(lEmail, "Asha", lPhone);
            UserJson ocJson = new UserJson();

            // Generating a log-in OTP for a known number returns the user id and email, and leaves
            // exactly one OTP row for the user.
            string lJson = ocJson.MobileOTPGenrate(lPhone, "+91");
            Assert.Equal("1", Value(lJson, "Success"));
            Assert.Equal(lUserId.ToString(), Value(lJson, "UserId"));
            Assert.Equal(lEmail, Value(lJson, "Email"));
            Assert.Single(new UserDBHelper().GetUIdOTP(lUserId).Rows);

            Assert.Equal("0", Value(ocJson.MobileOTPVerify(lPhone, "wrong", "+91"), "UserId"));
            string lOTP = StoredOTP(lUserId);
            string lVerified = ocJson.MobileOTPVerify(lPhone, lOTP, "+91");
            Assert.Equal(lUserId.ToString(), Value(lVerified, "UserId"));
            Assert.NotEqual("", Value(lVerified, "HashKey"));
            // The same OTP fails a second time, giving UserId 0, so each code serves one log-in.
            Assert.Equal("0", Value(ocJson.MobileOTPVerify(lPhone, lOTP, "+91"), "UserId"));

            DataTable ldtOTP = ocJson.MobileOTPGenrateTable(lPhone, "+91");
            Assert.Equal(lEmail, ldtOTP.Rows[0]["Email"]);
            // MobileOTPVerifyTable needs the code just issued by MobileOTPGenrateTable, read again
            // from the database.
            DataTable ldtVerified = ocJson.MobileOTPVerifyTable(lPhone, StoredOTP(lUserId), "+91");
            Assert.Equal(lUserId.ToString(), ldtVerified.Rows[0]["UserId"].ToString());
        }

        [Fact]
        public void LogInByPhoneRefusesUnknownNumbersAndNumbersWithoutEmail()
        {
            string lUnknown = new UserJson().MobileOTPGenrate(NewPhone(), "+91");
            Assert.Equal("0", Value(lUnknown, "Success"));
            Assert.Equal("Mobile number is not registered", Value(lUnknown, "Data"));

            string lPhone = NewPhone();
            SignUp(lPhone, "");
            // A signed-up number with no email cannot receive a log-in OTP.
            Assert.Equal("Email is not Found", Value(new UserJson().MobileOTPGenrate(lPhone, "+91"), "Data"));
        }

        [Fact]
        public void LogInByEmailAndPassword()
        {
            string lEmail = "login" + NewPhone() + "@example.com";
            int lUserId = NewUser(lEmail);
            UserJson ocJson = new UserJson();

            string lRight = ocJson.UserPasswordVerify(lEmail, "secret");
            Assert.Equal("1", Value(lRight, "success"));
            Assert.Equal(lUserId.ToString(), Value(lRight, "UserId"));
            Assert.NotEqual("", Value(lRight, "HashKey"));

            string lWrong = ocJson.UserPasswordVerify(lEmail, "guess");
            Assert.Equal("0", Value(lWrong, "success"));
            Assert.Equal("Password is not valid", Value(lWrong, "Data"));

            string lUnknown = ocJson.UserPasswordVerify("nobody" + NewPhone() + "@example.com", "secret");
            // An unknown email gets its own message, distinct from the one for a wrong password.
            Assert.Equal("Email does not exist. Please sign up", Value(lUnknown, "Data"));
        }

        [Fact]
        public void LogInOnTheWebGivesTheEventFlag()
        {
            string lEmail = "web" + NewPhone() + "@example.com";
            int lUserId = NewUser(lEmail);
            // UserPasswordVerifyWeb takes the output of CreateHash rather than the plain password,
            // and returns null when it does not match.
            string lHash = new UserJson().CreateHash("secret");

            Assert.Equal("0", new UserJson().UserPasswordVerifyWeb(lEmail, lHash).Rows[0]["EventFlag"].ToString());
            NewEvent(lUserId, "Web party", DateTime.Today.AddDays(40));
            DataTable ldt = new UserJson().UserPasswordVerifyWeb(lEmail, lHash);
            Assert.Equal(lUserId.ToString(), ldt.Rows[0]["UserId"].ToString());
            // EventFlag turns to 1 once the user owns an event.
            Assert.Equal("1", ldt.Rows[0]["EventFlag"].ToString());
            Assert.Null(new UserJson().UserPasswordVerifyWeb(lEmail, "wrong"));
        }

        [Fact]
        public void CheckASessionKey()
        {
            string lJson = SignUp(NewPhone(), "");
            int lUserId = int.Parse(Value(lJson, "data"));

            Assert.Equal("1", Value(new UserJson().UserHashKeyVerify(lUserId, Value(lJson, "HashKey")), "Success"));
            // Success is 1 when the key matches the user's HashKey and 2 when it does not.
            Assert.Equal("2", Value(new UserJson().UserHashKeyVerify(lUserId, "another"), "Success"));
        }

        [Fact]
        public void ForgottenPassword()
        {
            string lEmail = "forgot" + NewPhone() + "@example.com";
            int lUserId = NewUser(lEmail);
            UserJson ocJson = new UserJson();

            Assert.Equal("User not found", Value(ocJson.SendOTPForget("none" + lEmail), "Data"));
            string lSent = ocJson.SendOTPForget(lEmail);
            Assert.Equal("1", Value(lSent, "Success"));
            string lOTP = StoredOTP(lUserId);
            // The reset OTP is mailed, and the mail log is checked for the code stored in the
            // database.
            Assert.Contains("Your MyTday authentication code is " + lOTP, File.ReadAllText(MailLog));

            Assert.Equal("OTP is not valid", Value(ocJson.UserOTPVerifyForget(lUserId, "wrong"), "Data"));
            Assert.Equal("1", Value(ocJson.UserOTPVerifyForget(lUserId, lOTP), "Success"));
            // A reset OTP is accepted once; the repeat gets Success 0.
            Assert.Equal("0", Value(ocJson.UserOTPVerifyForget(lUserId, lOTP), "Success"));

            string lStored = ocJson.StoreUserPasswordForget(lUserId, "newsecret");
            Assert.Equal(lUserId.ToString(), Value(lStored, "UserId"));
            Assert.Equal("1", Value(ocJson.UserPasswordVerify(lEmail, "newsecret"), "success"));
            // After the reset, only the new password logs in.
            Assert.Equal("0", Value(ocJson.UserPasswordVerify(lEmail, "secret"), "success"));
        }

        [Fact]
        public void UpdateTheProfile()
        {
            int lUserId = NewUser("profile" + NewPhone() + "@example.com");
            string lPhone = NewPhone();

            // The phone and email are replaced with fresh values, so the checks below prove each
            // field was written.
            string lJson = new UserJson().UpdateUser(lUserId, lPhone, 1, "changed" + lPhone + "@example.com", "Nila", "Das", "Chennai", 1,
                new DateTime(1991, 2, 3), lUserId, 0);

            Assert.Equal("1", Value(lJson, "success"));
            var lUser = First(new UserJson().GetUserDetailsByIdJson(lUserId, 0), "User");
            Assert.Equal(lPhone, lUser.GetProperty("PhoneNumber").GetString());
            Assert.Equal("changed" + lPhone + "@example.com", lUser.GetProperty("Email").GetString());
            Assert.Equal("Nila Das Chennai", lUser.GetProperty("FirstName").GetString() + " " + lUser.GetProperty("LastName").GetString() + " " +
                lUser.GetProperty("UserAddress").GetString());
            // Gender 1 reads back as Male, and adult status 0 as the text "0".
            Assert.Equal("Male", lUser.GetProperty("Gender").GetString());
            Assert.Equal("0", lUser.GetProperty("AdultStatus").GetString());
        }

        [Fact]
        public void StoreAPushToken()
        {
            int lUserId = NewUser("token" + NewPhone() + "@example.com");

            Assert.Equal("1", Value(new UserJson().StoreUserToken(lUserId, "device-token-1"), "success"));
            Assert.Equal("device-token-1", Sql("SELECT User_Token FROM UserMaster WHERE Id = " + lUserId));
        }

        [Fact]
        public void WriteTheErrorLog()
        {
            // A fresh Guid makes the message unique, so the Contains check can only match the line
            // this run appended.
            string lMessage = "failure " + Guid.NewGuid();

            Assert.Equal("0", Value(new UserJson().GetErrorMessage(lMessage, 7, 0, 0), "success"));
            // GetErrorMessage replies with success 0 and appends "UserId_", the user id, "=>:" and
            // the message to a fixed file under C:\Error_Log.
            Assert.Contains("UserId_7 =>:" + lMessage, File.ReadAllText(@"C:\Error_Log\Apple_Wedding.txt"));
        }
    }
}
