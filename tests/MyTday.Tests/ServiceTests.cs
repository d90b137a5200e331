/*
 * Runs two checks that cross process or layer boundaries. One starts the built
 * MyTodayWebServices.dll as a separate process and drives it over HTTP with form posts. The other
 * shows that database errors reach callers, either thrown as SqlException or reported through
 * ErrorFlag and ErrorLog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Core;
using UserMaster;
using Xunit;

namespace MyTday.Tests
{
    public class ServiceTests : DatabaseTest
    {
        private static string Post(HttpClient vClient, string vMethod, Dictionary<string, string> vForm)
        {
            // Blocking on .Result wraps a failed request, such as a refused connection, in
            // AggregateException.
            HttpResponseMessage lResponse = vClient.PostAsync("/UserMaster/" + vMethod, new FormUrlEncodedContent(vForm)).Result;
            return lResponse.Content.ReadAsStringAsync().Result;
        }

        [Fact]
        public void TheServiceAnswersOverHttp()
        {
            // Binding to port 0 and stopping again yields a port the OS just reported as free,
            // which the service is then told to use.
            TcpListener lFree = new TcpListener(IPAddress.Loopback, 0);
            lFree.Start();
            int lPort = ((IPEndPoint)lFree.LocalEndpoint).Port;
            lFree.Stop();
            ProcessStartInfo lStart = new ProcessStartInfo("dotnet",
                "\"" + Path.Combine(AppContext.BaseDirectory, "MyTodayWebServices.dll") + "\" --urls http://localhost:" + lPort);
            lStart.RedirectStandardOutput = true;
            using (Process lService = Process.Start(lStart))
            using (HttpClient lClient = new HttpClient { BaseAddress = new Uri("http://localhost:" + lPort) })
            {
                try
                {
                    string lPhone = NewPhone();
                    Dictionary<string, string> lForm = new Dictionary<string, string>
                    {
                        { "vPhoneNumber", lPhone }, { "vUserEmail", "http" + lPhone + "@example.com" }, { "vFirstName", "Ravi" },
                        { "vLastName", "Kumar" }, { "vUserAddress", "Delhi" }, { "vGenderId", "1" }, { "vDOB", "1988-11-30" },
                        { "vAdultStatus", "1" }, { "vDialingCode", "+91" }, { "vPassword", "secret" }
                    };
                    string lJson = null;
                    // The service needs time to start, so the first post is retried up to 100
                    // times at 200 ms, about 20 seconds in all; lJson stays null if the service
                    // never answers.
                    for (int i = 0; i < 100 && lJson == null; i++)
                    {
                        try
                        {
                            lJson = Post(lClient, "StoreUser", lForm);
                        }
                        catch (AggregateException)
                        {
                            Thread.Sleep(200);
                        }
                    }
                    Assert.Equal("1", Value(lJson, "success"));
                    int lUserId = int.Parse(Value(lJson, "data"));

                    string lXml = Post(lClient, "MobileOTPVerifyTable", new Dictionary<string, string>
                        { { "vMobileNumber", lPhone }, { "vUOTP", StoredOTP(lUserId) }, { "vDialingCode", "+91" } });
                    // A DataTable reply is XML, so the user id appears as a UserId element.
                    Assert.Contains("<UserId>" + lUserId + "</UserId>", lXml);

                    string lFile = Path.GetTempFileName();
                    // A bool result travels as the lowercase text true.
                    Assert.Equal("true", Post(lClient, "GetUserEventXML", new Dictionary<string, string>
                        { { "vUserId", lUserId.ToString() }, { "vFilePath", lFile } }));
                    Assert.Contains("<Events", File.ReadAllText(lFile));
                }
                finally
                {
                    // Killing the service in finally keeps it from outliving the test even when an
                    // assert fails.
                    lService.Kill();
                }
            }
        }

        [Fact]
        public void DatabaseErrorsReachTheCaller()
        {
            SqlException lUnknown = Assert.Throws<SqlException>(() =>
                new ClsSQLHelper().ExecuteNonQuery(new ClsSQLHelper().connString(), CommandType.StoredProcedure, "spNoSuchProcedure", null));
            Assert.Contains("Could not find stored procedure 'spNoSuchProcedure'", lUnknown.Message);

            int lUserId = NewUser("twice" + NewPhone() + "@example.com");
            UserDBHelper ocUADB = new UserDBHelper();
            // A second StoreUserDetails for the same user breaks a UNIQUE constraint; the helper
            // returns false and records the message instead of throwing.
            Assert.False(ocUADB.StoreUserDetails(lUserId, "A", "B", "C", 1, DateTime.Today, 0, 0, 0, DateTime.Now, 1, "+91"));
            Assert.True(ocUADB.ErrorFlag);
            Assert.Contains("UNIQUE constraint failed", ocUADB.ErrorLog);
        }
    }
}
