/*
 * Exercises the event calls of UserJson against the database. The tests create an event with its
 * first OccId, budget and default tasks, then read, update and list it as JSON and as XML files.
 * They also link guests, occasions and companions and store a guest's drink and menu choices. Each
 * test makes its own users and events with fresh phone numbers, so no test depends on another's
 * rows.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;
using UserMaster;
using Xunit;

namespace MyTday.Tests
{
    public class EventTests : DatabaseTest
    {
        [Fact]
        public void CreateAnEvent()
        {
            int lUserId = NewUser("create" + NewPhone() + "@example.com");
            DateTime lDate = DateTime.Today.AddDays(100);

            string lJson = new UserJson().StoreWeddingInfo("Asha weds Ravi", lDate, 50000, lUserId, "Sangeet", 1);

            Assert.Equal("1", Value(lJson, "Success"));
            int lEventId = int.Parse(Value(lJson, "data"));
            // The OccId in the reply is an EventMaster row of the new event, named after the
            // occasion passed in.
            Assert.Equal("Sangeet", Sql("SELECT Occ_Name FROM EventMaster WHERE Id = " + Value(lJson, "OccId") + " AND Event_Id = " + lEventId));
            Assert.Equal("1", new UserDBHelper().CheckUserEventRole(lEventId, lUserId).Rows[0]["RoleId"].ToString());
            // The raw SQL uses SQLite forms such as LIMIT because the server keeps its data in
            // SQLite. This check shows the creator is the event's first guest row.
            Assert.Equal((long)lUserId, Sql("SELECT User_Id FROM EventGuest WHERE Event_Id = " + lEventId + " ORDER BY Id LIMIT 1"));
            Assert.Equal(50000.0, Sql("SELECT SUM(Budget_Amount) FROM Budget WHERE Event_Id = " + lEventId));
            // Each event gets six tasks. Dates are stored as text in the form yyyy-MM-dd 00:00:00,
            // so they are compared as strings; three of the six fall on today.
            Assert.Equal(6L, Sql("SELECT COUNT(*) FROM TaskMgnt WHERE Event_Id = " + lEventId));
            string lToday = DateTime.Today.ToString("yyyy-MM-dd 00:00:00");
            Assert.Equal(lToday, Sql("SELECT MIN(Task_Date) FROM TaskMgnt WHERE Event_Id = " + lEventId));
            Assert.Equal(3L, Sql("SELECT COUNT(*) FROM TaskMgnt WHERE Event_Id = " + lEventId + " AND Task_Date = '" + lToday + "'"));
            // The task with TaskDef_Id 6 falls a week before the event: with the event 100 days
            // out, it lands 93 days from today.
            Assert.Equal(lDate.AddDays(-7).ToString("yyyy-MM-dd 00:00:00"),
                Sql("SELECT Task_Date FROM TaskMgnt WHERE Event_Id = " + lEventId + " AND TaskDef_Id = 6"));

            // The table variant returns the new id in a "data" column and writes the occasion name
            // to EventInfo.Occassion_Name.
            DataTable ldt = new UserJson().StoreWeddingInfoTable("Second", lDate, 100, lUserId, "Mehndi", 2);
            Assert.Equal("Mehndi", Sql("SELECT Occassion_Name FROM EventInfo WHERE Id = " + ldt.Rows[0]["data"]));
        }

        [Fact]
        public void ReadAndChangeAnEvent()
        {
            int lUserId = NewUser("change" + NewPhone() + "@example.com");
            int lEventId = NewEvent(lUserId, "Ruby jubilee", new DateTime(2031, 3, 9), 2500.5).EventId;
            UserJson ocJson = new UserJson();

            var lInfo = First(ocJson.GetWeddingInfo(lEventId), "WeddingInfo");
            // Dates come back as dd-MM-yyyy and the budget as the text 2500.5; event type 1 reads
            // as Wedding.
            Assert.Equal("Ruby jubilee|09-03-2031|2500.5|Reception|Wedding", lInfo.GetProperty("WeddingName").GetString() + "|" +
                lInfo.GetProperty("WeddingDate").GetString() + "|" + lInfo.GetProperty("WeddingBudget").GetString() + "|" +
                lInfo.GetProperty("OccassionName").GetString() + "|" + lInfo.GetProperty("EventType").GetString());
            Assert.Equal("0", Value(ocJson.GetWeddingInfo(999999), "Success"));

            Assert.Equal("1", Value(ocJson.UpdateWeddingInfo(lEventId, "Ruby jubilee", new DateTime(2031, 3, 9), 2500.5, lUserId, 1), "Success"));
            // An update that changes nothing writes no EventInfoLog row; the changed update below
            // writes one holding the new name.
            Assert.Equal(0L, Sql("SELECT COUNT(*) FROM EventInfoLog WHERE EventInfo_Id = " + lEventId));

            Assert.Equal("1", Value(ocJson.UpdateWeddingInfo(lEventId, "Ruby party", new DateTime(2031, 4, 1), 3000, lUserId, 4), "Success"));
            lInfo = First(ocJson.GetWeddingInfo(lEventId), "WeddingInfo");
            // Event type 4 reads back as Anniversary, and the budget 3000 shows without decimals.
            Assert.Equal("Ruby party|01-04-2031|3000|Anniversary", lInfo.GetProperty("WeddingName").GetString() + "|" +
                lInfo.GetProperty("WeddingDate").GetString() + "|" + lInfo.GetProperty("WeddingBudget").GetString() + "|" +
                lInfo.GetProperty("EventType").GetString());
            Assert.Equal("Ruby party", Sql("SELECT Event_Name FROM EventInfoLog WHERE EventInfo_Id = " + lEventId));
        }

        [Fact]
        public void ListAUsersEvents()
        {
            int lUserId = NewUser("list" + NewPhone() + "@example.com");
            NewEvent(lUserId, "Garden party", new DateTime(2030, 7, 2));
            NewEvent(lUserId, "Wedding day", new DateTime(2030, 8, 21));
            UserJson ocJson = new UserJson();

            var lEvent = First(ocJson.GetUserEvent(lUserId), "User");
            // Role 1 marks the organiser; NewEventDate spells the date with an ordinal day and is
            // trimmed before comparison.
            Assert.Equal("Garden party|02-07-2030|2nd July 2030|₹|INR|1", lEvent.GetProperty("EventName").GetString() + "|" +
                lEvent.GetProperty("EventDate").GetString() + "|" + lEvent.GetProperty("NewEventDate").GetString().Trim() + "|" +
                lEvent.GetProperty("CurrencySymbol").GetString() + "|" + lEvent.GetProperty("CountryCode").GetString() + "|" +
                lEvent.GetProperty("Role").GetString());

            string lFile = Path.GetTempFileName();
            // The XML variants write to the given path and return true; the same file is reused
            // and reloaded after each call.
            Assert.True(ocJson.GetUserEventXML(lUserId, lFile));
            XmlDocument lXml = new XmlDocument();
            lXml.Load(lFile);
            Assert.Equal(2, lXml.SelectNodes("/Events/Event").Count);
            Assert.Equal("1", lXml.SelectSingleNode("/Events/Event/Role").InnerText);

            Assert.True(ocJson.GetUserEventXMLWeb(lUserId, lFile));
            lXml.Load(lFile);
            // The web variant formats dates as dd/MM/yyyy and adds the role's name, Organiser for
            // role 1.
            Assert.Equal("02/07/2030", lXml.SelectSingleNode("/Events/Event/EventDate").InnerText);
            Assert.Equal("Organiser", lXml.SelectSingleNode("/Events/Event/RoleName").InnerText);

            // The search variant keeps only events whose name matches the text, here one of the
            // two.
            Assert.True(ocJson.GetUserEventXMLWebSearch(lUserId, lFile, "Wedding"));
            lXml.Load(lFile);
            Assert.Equal("Wedding day", lXml.SelectSingleNode("/Events/Event/EventName").InnerText);
            Assert.Equal(1, lXml.SelectNodes("/Events/Event").Count);
        }

        [Fact]
        public void GuestsOccasionsAndCompanions()
        {
            int lOrganiser = NewUser("host" + NewPhone() + "@example.com");
            var lEvent = NewEvent(lOrganiser, "Naming ceremony", new DateTime(2030, 1, 5));
            int lGuest = NewUser("guest" + NewPhone() + "@example.com", "Vikram");
            int lCompanion = NewUser("companion" + NewPhone() + "@example.com", "Tara");
            UserJson ocJson = new UserJson();

            // GetProperty is case-sensitive, and these store calls answer with "success" in
            // lowercase where the event calls use "Success".
            Assert.Equal("1", Value(ocJson.StoreUserEvent(lGuest, lEvent.EventId, 0, 1, 0), "success"));
            var lListed = First(ocJson.GetUserEvent(lGuest), "User");
            // A guest added with StoreUserEvent sees the event listed with role 0.
            Assert.Equal(lEvent.EventId.ToString() + "|0", lListed.GetProperty("EventId").GetString() + "|" + lListed.GetProperty("Role").GetString());

            Assert.Equal("1", Value(ocJson.StoreUserOcc(lGuest, lEvent.OccId), "success"));
            var lOcc = First(ocJson.GetUserOcc(lGuest), "User");
            // An occasion with no time or venue set reads back as 00:00 with an empty venue name.
            Assert.Equal("Reception|05-01-2030|00:00|", lOcc.GetProperty("OccName").GetString() + "|" + lOcc.GetProperty("OccDate").GetString() + "|" +
                lOcc.GetProperty("OccTime").GetString() + "|" + lOcc.GetProperty("VenueName").GetString());

            Assert.Equal("1", Value(ocJson.StoreUserCompanion(lCompanion, lEvent.EventId, lGuest), "success"));
            var lFound = First(ocJson.GetUserCompanion(lGuest, lEvent.EventId), "User");
            // The companion's DOB is the 1 May 1990 date that SignUp stores, shown as dd-MM-yyyy.
            Assert.Equal(lCompanion + "|Tara|01-05-1990", lFound.GetProperty("UserId").GetString() + "|" +
                lFound.GetProperty("FirstName").GetString() + "|" + lFound.GetProperty("DOB").GetString());
        }

        [Fact]
        public void AGuestsDrinkAndMenu()
        {
            int lGuest = NewUser("drinks" + NewPhone() + "@example.com");
            int lOccId = NewEvent(lGuest, "Cocktail evening", new DateTime(2030, 9, 9)).OccId;
            UserJson ocJson = new UserJson();

            Assert.Equal("1", Value(ocJson.StoreGuestOccDrink(lGuest, lOccId, 4), "success"));
            Assert.Equal("Wine", First(ocJson.GetGuestOccDrink(lGuest, lOccId), "Guests").GetProperty("DrinkType").GetString());
            // Storing a second choice replaces the first: 4 read back as Wine, now 1 reads as
            // Water, and only one row remains.
            ocJson.StoreGuestOccDrink(lGuest, lOccId, 1);
            var lDrink = First(ocJson.GetGuestOccDrink(lGuest, lOccId), "Guests");
            Assert.Equal("Water", lDrink.GetProperty("DrinkType").GetString());
            Assert.Single(new UserDBHelper().GetGuestOccDrink(lGuest, lOccId).Rows);

            Assert.Equal("1", Value(ocJson.StoreGuestOccMenu(lGuest, lOccId, 3), "success"));
            Assert.Equal("Vegan", First(ocJson.GetGuestOccMenu(lGuest, lOccId), "Guests").GetProperty("MenuType").GetString());
            // Menu choices follow the same rule: 3 was Vegan, 1 gives Vegetarian, and it stays a
            // single row.
            ocJson.StoreGuestOccMenu(lGuest, lOccId, 1);
            Assert.Equal("Vegetarian", First(ocJson.GetGuestOccMenu(lGuest, lOccId), "Guests").GetProperty("MenuType").GetString());
            Assert.Single(new UserDBHelper().GetGuestOccMenu(lGuest, lOccId).Rows);
        }
    }
}
