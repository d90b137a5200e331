/*
 * Starts one in-process TDS server per test collection, on a free port, with a fresh database
 * built from db/MyTday.sql, and publishes its connection string in MYTDAY_CONNECTION. The test
 * classes derive from DatabaseTest, which signs users up and creates events through UserJson. They
 * check results by parsing the returned JSON or by running plain SQL against the same server.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using SqlServerStandIn;
using UserMaster;
using Xunit;

namespace MyTday.Tests
{
    /// <summary>The SQL Server stand-in, in-process on a free port with db/MyTday.sql and a fresh database.</summary>
    public sealed class Database : IDisposable
    {
        private readonly TdsServer cServer;

        public Database()
        {
            string lRoot = AppContext.BaseDirectory;
            // Walks up from the build output until it finds the folder holding db/MyTday.sql; if
            // there is none, GetDirectoryName eventually yields null and Path.Combine throws.
            while (!File.Exists(Path.Combine(lRoot, "db", "MyTday.sql")))
            {
                lRoot = Path.GetDirectoryName(lRoot);
            }
            // A null data file keeps the database in memory, so each test run starts from the
            // schema alone.
            cServer = new TdsServer(Path.Combine(lRoot, "db", "MyTday.sql"), null);
            // Port 0 lets the OS pick a free port, and cServer.Port then reports the real one.
            cServer.Start(0);
            Environment.SetEnvironmentVariable("MYTDAY_CONNECTION",
                "Server=localhost," + cServer.Port + ";Database=MyTday;User Id=mytday;Password=mytday;Encrypt=False");
        }

        public void Dispose()
        {
            cServer.Dispose();
        }
    }

    /// <summary>
    /// Every class in the "Database" collection shares this one fixture, and xUnit runs such
    /// classes one after another rather than in parallel.
    /// </summary>
    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<Database>
    {
    }

    /// <summary>What the tests share: sign-up, events, and plain reads of the database.</summary>
    [Collection("Database")]
    public abstract class DatabaseTest
    {
        public const string MailLog = "/var/log/mytday-mail.log";
        private static int cNextPhone;

        protected static string NewPhone()
        {
            // The counter is static and increased atomically, so each call in the process yields a
            // new ten-digit number; the first is 7000000001.
            return "70000" + Interlocked.Increment(ref cNextPhone).ToString("00000");
        }

        protected static string Value(string vJson, string vKey)
        {
            // GetString throws unless the property is a JSON string, so this helper only fits
            // replies that encode numbers as text, such as "1".
            return JsonDocument.Parse(vJson).RootElement.GetProperty(vKey).GetString();
        }

        protected static JsonElement First(string vJson, string vList)
        {
            return JsonDocument.Parse(vJson).RootElement.GetProperty(vList).EnumerateArray().First();
        }

        /// <summary>Runs plain SQL on the database and returns the first column of the first row.</summary>
        protected static object Sql(string vText)
        {
            using (SqlConnection lConnection = new SqlConnection(Environment.GetEnvironmentVariable("MYTDAY_CONNECTION")))
            {
                lConnection.Open();
                return new SqlCommand(vText, lConnection).ExecuteScalar();
            }
        }

        protected static string StoredOTP(int vUserId)
        {
            DataTable ldt = new UserDBHelper().GetUIdOTP(vUserId);
            // Takes the last OTP row, which the tests use as the most recently issued code.
            return Convert.ToString(ldt.Rows[ldt.Rows.Count - 1]["OTP"]);
        }

        protected static string SignUp(string vPhone, string vEmail, string vFirstName = "Asha")
        {
            return new UserJson().StoreUser(vPhone, vEmail, vFirstName, "Rao", "Pune", 2, new DateTime(1990, 5, 1), 0, 0, 1, "+91", "secret");
        }

        /// <summary>A user who signed up and verified the OTP, with an email and the password "secret".</summary>
        protected static int NewUser(string vEmail, string vFirstName = "Asha", string vPhone = null)
        {
            int lUserId = int.Parse(Value(SignUp(vPhone ?? NewPhone(), vEmail, vFirstName), "data"));
            new UserJson().UserOTPVerify(lUserId, StoredOTP(lUserId), vEmail, vFirstName, "Rao", 0, "secret");
            return lUserId;
        }

        /// <summary>Creates an event; returns its id and its first occasion's id.</summary>
        protected static (int EventId, int OccId) NewEvent(int vUserId, string vName, DateTime vDate, double vBudget = 100000)
        {
            string lJson = new UserJson().StoreWeddingInfo(vName, vDate, vBudget, vUserId, "Reception", 1);
            return (int.Parse(Value(lJson, "data")), int.Parse(Value(lJson, "OccId")));
        }
    }
}
