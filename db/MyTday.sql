-- MyTday database: tables, seed rows and the stored procedures that UserDBHelper and BudgetMgntXML call.
-- Batches are separated by GO lines. Dates are text 'yyyy-MM-dd HH:mm:ss'.

CREATE TABLE Gender (Id INTEGER PRIMARY KEY, Gender TEXT NOT NULL);
CREATE TABLE Role (Id INTEGER PRIMARY KEY, Role_Name TEXT NOT NULL);
CREATE TABLE EventType (Id INTEGER PRIMARY KEY, EventType TEXT NOT NULL);
CREATE TABLE Country (Id INTEGER PRIMARY KEY, Country_Name TEXT NOT NULL, Dialing_Code TEXT NOT NULL,
    Country_Code TEXT NOT NULL, Currency_Symbol TEXT NOT NULL);
CREATE TABLE BudgetCategoryDefault (Id INTEGER PRIMARY KEY, Category_Name TEXT NOT NULL, Percentage REAL NOT NULL);
CREATE TABLE TaskListDefault (Id INTEGER PRIMARY KEY, TaskList TEXT NOT NULL, DaysBefore INTEGER NOT NULL, Category_Id INTEGER NOT NULL);
CREATE TABLE Drink (Id INTEGER PRIMARY KEY, Drink_Type TEXT NOT NULL);
CREATE TABLE Menu (Id INTEGER PRIMARY KEY, Menu_Type TEXT NOT NULL);
CREATE TABLE NotificationType (Id INTEGER PRIMARY KEY, Notification_Type TEXT NOT NULL);
CREATE TABLE Venue (Id INTEGER PRIMARY KEY, Venue_Name TEXT NOT NULL);

CREATE TABLE UserMaster (Id INTEGER PRIMARY KEY, PhoneNumber TEXT NOT NULL, UserStatus INTEGER NOT NULL, UserEmail TEXT NOT NULL,
    HashKey TEXT NOT NULL, Valid_Status INTEGER NOT NULL, UserPassword TEXT NOT NULL DEFAULT '', User_Token TEXT NOT NULL DEFAULT '',
    UserImage TEXT NOT NULL DEFAULT '', Created_On TEXT NOT NULL DEFAULT (datetime('now', 'localtime')));
CREATE TABLE UserDetails (User_Id INTEGER PRIMARY KEY, FirstName TEXT NOT NULL, LastName TEXT NOT NULL, User_Address TEXT NOT NULL,
    GenderId INTEGER NOT NULL, DOB TEXT NOT NULL, Invitation_Status INTEGER NOT NULL, Parent_Id INTEGER NOT NULL,
    Created_By INTEGER NOT NULL, Created_On TEXT NOT NULL, Adult_Status INTEGER NOT NULL, Dialing_Code TEXT NOT NULL,
    Updated_By INTEGER, Updated_On TEXT);
CREATE TABLE UserOTP (Id INTEGER PRIMARY KEY, User_Id INTEGER NOT NULL, OTP TEXT NOT NULL, Valid INTEGER NOT NULL DEFAULT 1,
    Created_On TEXT NOT NULL DEFAULT (datetime('now', 'localtime')));
-- a guest whom an organiser added and who has not signed up; their UserEvent rows have Non_User 1
CREATE TABLE NonUser (Id INTEGER PRIMARY KEY, FirstName TEXT NOT NULL, LastName TEXT NOT NULL, Adult_Status INTEGER NOT NULL,
    PhoneNo TEXT NOT NULL, Email TEXT NOT NULL, Dialing_Code TEXT NOT NULL, CreatedBy INTEGER NOT NULL,
    Is_Deleted INTEGER NOT NULL DEFAULT 0, Updated_By INTEGER, Updated_On TEXT);
CREATE TABLE UserEvent (Id INTEGER PRIMARY KEY, User_Id INTEGER NOT NULL, Event_Id INTEGER NOT NULL, Relation_Id INTEGER NOT NULL,
    Guest_Type INTEGER NOT NULL, GuestGroup_Id INTEGER NOT NULL, Non_User INTEGER NOT NULL DEFAULT 0);
CREATE TABLE UserOcc (Id INTEGER PRIMARY KEY, User_Id INTEGER NOT NULL, Occ_Id INTEGER NOT NULL);
CREATE TABLE UserCompanion (Id INTEGER PRIMARY KEY, User_Id INTEGER NOT NULL, Event_Id INTEGER NOT NULL, Parent_Id INTEGER NOT NULL);
-- Account_Id is the event
CREATE TABLE UserRole (Id INTEGER PRIMARY KEY, User_Id INTEGER NOT NULL, Role_Id INTEGER NOT NULL, Account_Id INTEGER NOT NULL);
CREATE TABLE UserNotification (Id INTEGER PRIMARY KEY, User_Id INTEGER NOT NULL, NotiType_Id INTEGER NOT NULL, Noti_Status INTEGER NOT NULL);

CREATE TABLE EventInfo (Id INTEGER PRIMARY KEY, Event_Name TEXT NOT NULL, Event_Date TEXT NOT NULL, Event_Budget REAL NOT NULL,
    Occassion_Name TEXT NOT NULL, EventType_Id INTEGER NOT NULL, Event_Image TEXT NOT NULL DEFAULT '',
    Created_By INTEGER NOT NULL, Created_On TEXT NOT NULL, Updated_By INTEGER, Updated_On TEXT);
CREATE TABLE EventInfoLog (Id INTEGER PRIMARY KEY, EventInfo_Id INTEGER NOT NULL, Event_Name TEXT NOT NULL, Event_Date TEXT NOT NULL,
    Event_Budget REAL NOT NULL, EventType_Id INTEGER NOT NULL, Created_By INTEGER NOT NULL, Created_On TEXT NOT NULL);
-- the occasions of an event
CREATE TABLE EventMaster (Id INTEGER PRIMARY KEY, Venue_Id INTEGER NOT NULL, Occ_Date TEXT NOT NULL, Occ_Time TEXT NOT NULL,
    Occ_Name TEXT NOT NULL, Discription TEXT NOT NULL, Created_By INTEGER NOT NULL, Created_On TEXT NOT NULL, Event_Id INTEGER NOT NULL);
CREATE TABLE EventGuest (Id INTEGER PRIMARY KEY, User_Id INTEGER NOT NULL, Event_Id INTEGER NOT NULL, FirstName TEXT NOT NULL,
    LastName TEXT NOT NULL, User_Address TEXT NOT NULL, GenderId INTEGER NOT NULL, Adult_Status INTEGER NOT NULL,
    Created_By INTEGER NOT NULL, Created_On TEXT NOT NULL, Dialing_Code TEXT NOT NULL);
CREATE TABLE GuestEventAttendance (Id INTEGER PRIMARY KEY, Occ_Id INTEGER NOT NULL, Guest_Id INTEGER NOT NULL, Table_Id INTEGER NOT NULL);
-- Status 0: the guest's choice; 1: replaced by a later one
CREATE TABLE GuestOccDrink (Id INTEGER PRIMARY KEY, User_Id INTEGER NOT NULL, OccId INTEGER NOT NULL, DrinkId INTEGER NOT NULL,
    Status INTEGER NOT NULL DEFAULT 0);
CREATE TABLE GuestOccMenu (Id INTEGER PRIMARY KEY, User_Id INTEGER NOT NULL, OccId INTEGER NOT NULL, MenuId INTEGER NOT NULL,
    Status INTEGER NOT NULL DEFAULT 0);
CREATE TABLE TaskMgnt (Id INTEGER PRIMARY KEY, Task_Name TEXT NOT NULL, Task_Priority INTEGER NOT NULL, Task_Date TEXT NOT NULL,
    Category_Id INTEGER NOT NULL, Note TEXT NOT NULL, AssignTo_Id INTEGER NOT NULL, Is_Done INTEGER NOT NULL, User_Id INTEGER NOT NULL,
    Created_On TEXT NOT NULL, Event_Id INTEGER NOT NULL, Remind_Me TEXT NOT NULL, Default_Entry INTEGER NOT NULL, TaskDef_Id INTEGER NOT NULL);
CREATE TABLE Budget (Id INTEGER PRIMARY KEY, Event_Id INTEGER NOT NULL, Category_Id INTEGER NOT NULL, Budget_Amount REAL NOT NULL,
    Created_By INTEGER NOT NULL, Created_On TEXT NOT NULL);
GO

INSERT INTO Gender (Id, Gender) VALUES (1, 'Male'), (2, 'Female'), (3, 'Other');
INSERT INTO Role (Id, Role_Name) VALUES (1, 'Organiser'), (2, 'Co-organiser'), (3, 'Guest');
INSERT INTO EventType (Id, EventType) VALUES (1, 'Wedding'), (2, 'Engagement'), (3, 'Birthday'), (4, 'Anniversary'), (5, 'Other');
INSERT INTO Country (Id, Country_Name, Dialing_Code, Country_Code, Currency_Symbol) VALUES
    (1, 'India', '+91', 'INR', '₹'), (2, 'United Kingdom', '+44', 'GBP', '£'), (3, 'United States', '+1', 'USD', '$'),
    (4, 'United Arab Emirates', '+971', 'AED', 'د.إ'), (5, 'Australia', '+61', 'AUD', 'A$');
INSERT INTO BudgetCategoryDefault (Id, Category_Name, Percentage) VALUES
    (1, 'Venue', 40), (2, 'Catering', 30), (3, 'Attire', 10), (4, 'Photography', 10), (5, 'Decoration', 10);
INSERT INTO TaskListDefault (Id, TaskList, DaysBefore, Category_Id) VALUES
    (1, 'Book the venue', 300, 1), (2, 'Choose the caterer', 180, 2), (3, 'Book the photographer', 150, 4),
    (4, 'Buy the outfits', 90, 3), (5, 'Order the decorations', 30, 5), (6, 'Confirm the guest list', 7, 2);
INSERT INTO Drink (Id, Drink_Type) VALUES (1, 'Water'), (2, 'Soft drink'), (3, 'Juice'), (4, 'Wine'), (5, 'Beer');
INSERT INTO Menu (Id, Menu_Type) VALUES (1, 'Vegetarian'), (2, 'Non-vegetarian'), (3, 'Vegan');
INSERT INTO NotificationType (Id, Notification_Type) VALUES (1, 'Event reminders'), (2, 'Task reminders'), (3, 'Guest replies');
GO

CREATE PROCEDURE spGetEventCurrentStatus @eventid BIGINT AS
SELECT substr(Event_Date, 1, 10) || ',' || COALESCE((SELECT substr(Occ_Time, 12, 5) FROM EventMaster WHERE Event_Id = @eventid ORDER BY Id LIMIT 1), '')
FROM EventInfo WHERE Id = @eventid;
GO
CREATE PROCEDURE spGetCurrCodeSymbol @EventId BIGINT AS
SELECT c.Id AS Country_Id, c.Country_Code, c.Currency_Symbol
FROM EventInfo e JOIN UserDetails d ON d.User_Id = e.Created_By JOIN Country c ON c.Dialing_Code = d.Dialing_Code
WHERE e.Id = @EventId;
GO
CREATE PROCEDURE spDeleteNonUser @Id BIGINT, @UserId BIGINT, @UOn DATETIME AS
UPDATE NonUser SET Is_Deleted = 1, Updated_By = @UserId, Updated_On = @UOn WHERE Id = @Id;
GO
CREATE PROCEDURE spGetNonUserDetails @UserId BIGINT AS
SELECT FirstName, LastName, Adult_Status, PhoneNo, Email, Dialing_Code FROM NonUser WHERE Id = @UserId AND Is_Deleted = 0;
GO
CREATE PROCEDURE spUpdateGuestOrCompType @UserId BIGINT, @OldGuestType INT, @NewGuestType INT, @NewUserId BIGINT AS
UPDATE UserEvent SET User_Id = @NewUserId, Guest_Type = @NewGuestType, Non_User = 0
WHERE User_Id = @UserId AND Guest_Type = @OldGuestType AND Non_User = 1;
GO
CREATE PROCEDURE spUpdateNonUserType @UserId BIGINT, @OldGuestType INT, @NewGuestType INT, @NewUserId BIGINT AS
UPDATE UserEvent SET Guest_Type = @NewGuestType WHERE User_Id = @UserId AND Guest_Type = @OldGuestType AND Non_User = 1;
GO
CREATE PROCEDURE spGetUserAllType @UserId BIGINT AS
SELECT DISTINCT Guest_Type FROM UserEvent WHERE User_Id = @UserId AND Non_User = 1;
GO
CREATE PROCEDURE spCheckEmailWithNumberAndDialCode @MobileNo NVARCHAR(50), @DialingCode NVARCHAR(50), @Email NVARCHAR(100) AS
SELECT Id, PhoneNo, FirstName, LastName, Adult_Status, Email, CreatedBy FROM NonUser
WHERE PhoneNo = @MobileNo AND Dialing_Code = @DialingCode AND Is_Deleted = 0;
GO
CREATE PROCEDURE spStoreUserMaster @PhoneNumber NVARCHAR(50), @UserStatus TINYINT, @UserEmail NVARCHAR(100), @HashKey NVARCHAR(100), @ValidStatus TINYINT AS
INSERT INTO UserMaster (PhoneNumber, UserStatus, UserEmail, HashKey, Valid_Status) VALUES (@PhoneNumber, @UserStatus, @UserEmail, @HashKey, @ValidStatus);
GO
CREATE PROCEDURE spGetUserId @PhoneNumber NVARCHAR(50), @UserStatus TINYINT, @UserEmail NVARCHAR(100), @HashKey NVARCHAR(100), @ValidStatus TINYINT AS
SELECT Id FROM UserMaster
WHERE PhoneNumber = @PhoneNumber AND UserStatus = @UserStatus AND UserEmail = @UserEmail AND HashKey = @HashKey AND Valid_Status = @ValidStatus
ORDER BY Id DESC LIMIT 1;
GO
CREATE PROCEDURE spStoreUserDetails @UserId BIGINT, @FirstName NVARCHAR(100), @LastName NVARCHAR(100), @UserAddress NVARCHAR(100), @GenderId INT,
    @DOB DATETIME, @InvitationStatus INT, @ParentId BIGINT, @CreatedBy BIGINT, @CreatedOn DATETIME, @AdultStatus INT, @DialingCode NVARCHAR(50) AS
INSERT INTO UserDetails (User_Id, FirstName, LastName, User_Address, GenderId, DOB, Invitation_Status, Parent_Id, Created_By, Created_On, Adult_Status, Dialing_Code)
VALUES (@UserId, @FirstName, @LastName, @UserAddress, @GenderId, @DOB, @InvitationStatus, @ParentId, @CreatedBy, @CreatedOn, @AdultStatus, @DialingCode);
GO
CREATE PROCEDURE spStoreUserOTP @UserId BIGINT, @OTP NVARCHAR(50) AS
INSERT INTO UserOTP (User_Id, OTP) VALUES (@UserId, @OTP);
GO
CREATE PROCEDURE spGetUIdOTP @UserId BIGINT AS
SELECT User_Id, OTP FROM UserOTP WHERE User_Id = @UserId AND Valid = 1 ORDER BY Id;
GO
CREATE PROCEDURE spStoreUserEvent @UserId BIGINT, @EventId BIGINT, @RelationId INT, @UserTypeId INT, @GuestGroupId INT AS
INSERT INTO UserEvent (User_Id, Event_Id, Relation_Id, Guest_Type, GuestGroup_Id) VALUES (@UserId, @EventId, @RelationId, @UserTypeId, @GuestGroupId);
GO
CREATE PROCEDURE spStoreUserOcc @UserId BIGINT, @OccId BIGINT AS
INSERT INTO UserOcc (User_Id, Occ_Id) VALUES (@UserId, @OccId);
GO
CREATE PROCEDURE spStoreGuestEventDefAtten @EventId BIGINT, @GuestId BIGINT, @TableId BIGINT AS
INSERT INTO GuestEventAttendance (Occ_Id, Guest_Id, Table_Id) VALUES (@EventId, @GuestId, @TableId);
GO
CREATE PROCEDURE spStoreGuestOccDrink @GuestId BIGINT, @OccId BIGINT, @DrinkId BIGINT AS
INSERT INTO GuestOccDrink (User_Id, OccId, DrinkId) VALUES (@GuestId, @OccId, @DrinkId);
GO
CREATE PROCEDURE spGetGuestOccDrink @GuestId BIGINT, @OccId BIGINT AS
SELECT g.Id, g.User_Id, g.OccId, g.DrinkId, d.Drink_Type FROM GuestOccDrink g JOIN Drink d ON d.Id = g.DrinkId
WHERE g.User_Id = @GuestId AND g.OccId = @OccId AND g.Status = 0;
GO
CREATE PROCEDURE spChengeGuestOccDrinkStatus @GuestId BIGINT, @OccId BIGINT, @vStatus TINYINT AS
UPDATE GuestOccDrink SET Status = @vStatus WHERE User_Id = @GuestId AND OccId = @OccId;
GO
CREATE PROCEDURE spStoreGuestOccMenu @GuestId BIGINT, @OccId BIGINT, @MenuId BIGINT AS
INSERT INTO GuestOccMenu (User_Id, OccId, MenuId) VALUES (@GuestId, @OccId, @MenuId);
GO
CREATE PROCEDURE spGetGuestOccMenu @GuestId BIGINT, @OccId BIGINT AS
SELECT g.Id, g.User_Id, g.OccId, g.MenuId, m.Menu_Type FROM GuestOccMenu g JOIN Menu m ON m.Id = g.MenuId
WHERE g.User_Id = @GuestId AND g.OccId = @OccId AND g.Status = 0;
GO
CREATE PROCEDURE spChangeGuestOccMenuStatus @GuestId BIGINT, @OccId BIGINT, @vStatus TINYINT AS
UPDATE GuestOccMenu SET Status = @vStatus WHERE User_Id = @GuestId AND OccId = @OccId;
GO
CREATE PROCEDURE spStoreUserCompanion @UserId BIGINT, @EventId BIGINT, @ParentId BIGINT AS
INSERT INTO UserCompanion (User_Id, Event_Id, Parent_Id) VALUES (@UserId, @EventId, @ParentId);
GO
CREATE PROCEDURE spGetUserDetailsByIdJson @UserId BIGINT, @AccountId BIGINT AS
SELECT m.Id, d.FirstName, d.LastName, d.User_Address, m.PhoneNumber, m.UserEmail, d.GenderId, COALESCE(g.Gender, '') AS Gender,
    d.Adult_Status, m.UserImage
FROM UserMaster m JOIN UserDetails d ON d.User_Id = m.Id LEFT JOIN Gender g ON g.Id = d.GenderId
WHERE m.Id = @UserId;
GO
CREATE PROCEDURE spGetUserCompanion @UserId BIGINT, @AccountId BIGINT AS
SELECT m.Id, d.FirstName, d.LastName, d.User_Address, m.PhoneNumber, m.UserEmail, d.GenderId, COALESCE(g.Gender, '') AS Gender,
    d.DOB, m.UserImage
FROM UserCompanion c JOIN UserMaster m ON m.Id = c.User_Id JOIN UserDetails d ON d.User_Id = m.Id LEFT JOIN Gender g ON g.Id = d.GenderId
WHERE c.Parent_Id = @UserId AND c.Event_Id = @AccountId;
GO
CREATE PROCEDURE spGetUserOcc @UserId BIGINT AS
SELECT o.User_Id, em.Id AS Occ_Id, em.Occ_Name, em.Occ_Date, em.Occ_Time, em.Venue_Id, COALESCE(v.Venue_Name, '') AS Venue_Name
FROM UserOcc o JOIN EventMaster em ON em.Id = o.Occ_Id LEFT JOIN Venue v ON v.Id = em.Venue_Id
WHERE o.User_Id = @UserId;
GO
CREATE PROCEDURE spUpdateUserMaster @UserId BIGINT, @PhoneNuumber NVARCHAR(100), @Email NVARCHAR(100) AS
UPDATE UserMaster SET PhoneNumber = @PhoneNuumber, UserEmail = @Email WHERE Id = @UserId;
GO
CREATE PROCEDURE spUpdateUserDetails @UserId BIGINT, @FirstName NVARCHAR(100), @LastName NVARCHAR(100), @UserAdd NVARCHAR(100), @GenderId INT,
    @DOB DATETIME, @UpdatedBy BIGINT, @UpdatedOn DATETIME, @AdultStaus INT AS
UPDATE UserDetails SET FirstName = @FirstName, LastName = @LastName, User_Address = @UserAdd, GenderId = @GenderId, DOB = @DOB,
    Updated_By = @UpdatedBy, Updated_On = @UpdatedOn, Adult_Status = @AdultStaus
WHERE User_Id = @UserId;
GO
CREATE PROCEDURE spGetUIdMobNo @MobileNumber NVARCHAR(50), @DialingCode NVARCHAR(50) AS
SELECT m.Id, m.UserStatus, d.FirstName, d.LastName, m.UserEmail FROM UserMaster m JOIN UserDetails d ON d.User_Id = m.Id
WHERE m.PhoneNumber = @MobileNumber AND d.Dialing_Code = @DialingCode;
GO
CREATE PROCEDURE spChangeUserStatus @Status INT, @UserId BIGINT AS
UPDATE UserMaster SET UserStatus = @Status WHERE Id = @UserId;
GO
CREATE PROCEDURE spUserOTPVerify @UserId BIGINT, @OTP NVARCHAR(50) AS
SELECT Id FROM UserOTP WHERE User_Id = @UserId AND OTP = @OTP AND Valid = 1;
GO
CREATE PROCEDURE spUpdateUserOTPInValid @UserId BIGINT AS
UPDATE UserOTP SET Valid = 0 WHERE User_Id = @UserId;
GO
CREATE PROCEDURE spGetUserHashKey @UserId BIGINT AS
SELECT HashKey FROM UserMaster WHERE Id = @UserId;
GO
CREATE PROCEDURE spGetUserRole @UserId BIGINT AS
SELECT Role_Id FROM UserRole WHERE User_Id = @UserId ORDER BY Role_Id LIMIT 1;
GO
CREATE PROCEDURE spUserHashKeyVerify @UserId BIGINT, @HashKey NVARCHAR(50) AS
SELECT Id FROM UserMaster WHERE Id = @UserId AND HashKey = @HashKey;
GO
CREATE PROCEDURE spStoreEventInfo @EventName NVARCHAR(100), @EventDate DATETIME, @EventBudget DECIMAL(18, 2), @CreatedBy BIGINT,
    @CreatedOn DATETIME, @OccName NVARCHAR(100), @EventTypeId INT AS
INSERT INTO EventInfo (Event_Name, Event_Date, Event_Budget, Occassion_Name, EventType_Id, Created_By, Created_On)
VALUES (@EventName, @EventDate, @EventBudget, @OccName, @EventTypeId, @CreatedBy, @CreatedOn);
GO
CREATE PROCEDURE spStoreEvent @VenueId BIGINT, @EventDate DATETIME, @EventTime DATETIME, @EventName NVARCHAR(50), @Discription NVARCHAR(4000),
    @CreatedBy BIGINT, @CreatedOn DATETIME, @EventId BIGINT AS
INSERT INTO EventMaster (Venue_Id, Occ_Date, Occ_Time, Occ_Name, Discription, Created_By, Created_On, Event_Id)
VALUES (@VenueId, @EventDate, @EventTime, @EventName, @Discription, @CreatedBy, @CreatedOn, @EventId);
GO
CREATE PROCEDURE spGetEventInfoId @EventName NVARCHAR(100), @EventDate DATETIME, @EventBudget DECIMAL(18, 2), @OccName NVARCHAR(100), @EventTypeId INT AS
SELECT Id FROM EventInfo
WHERE Event_Name = @EventName AND Event_Date = @EventDate AND Event_Budget = @EventBudget AND Occassion_Name = @OccName AND EventType_Id = @EventTypeId
ORDER BY Id DESC LIMIT 1;
GO
CREATE PROCEDURE spGetEventIdByData @VenueId BIGINT, @EventDate DATETIME, @EventTime DATETIME, @EventName NVARCHAR(50), @Discription NVARCHAR(4000),
    @CreatedBy BIGINT, @CreatedOn DATETIME, @EventId BIGINT AS
SELECT Id FROM EventMaster
WHERE Venue_Id = @VenueId AND Occ_Date = @EventDate AND Occ_Time = @EventTime AND Occ_Name = @EventName AND Discription = @Discription
    AND Created_By = @CreatedBy AND Created_On = @CreatedOn AND Event_Id = @EventId
ORDER BY Id DESC LIMIT 1;
GO
CREATE PROCEDURE spGetTaskListDefault AS
SELECT Id, DaysBefore, TaskList, Category_Id FROM TaskListDefault ORDER BY Id;
GO
CREATE PROCEDURE spStoreTaskMgnt @TaskName NVARCHAR(4000), @TaskPriority TINYINT, @TaskDate DATETIME, @TaskCatId INT, @Note NVARCHAR(100),
    @AssignToId INT, @IsDone TINYINT, @UserId BIGINT, @CreatedOn DATETIME, @EventId BIGINT, @RemindMe DATETIME, @DefaultEntry TINYINT, @TaskDefId INT AS
INSERT INTO TaskMgnt (Task_Name, Task_Priority, Task_Date, Category_Id, Note, AssignTo_Id, Is_Done, User_Id, Created_On, Event_Id, Remind_Me,
    Default_Entry, TaskDef_Id)
VALUES (@TaskName, @TaskPriority, @TaskDate, @TaskCatId, @Note, @AssignToId, @IsDone, @UserId, @CreatedOn, @EventId, @RemindMe,
    @DefaultEntry, @TaskDefId);
GO
CREATE PROCEDURE spCheckMobileNo @MobileNo NVARCHAR(50) AS
SELECT m.Id, m.PhoneNumber, m.UserEmail, m.HashKey, COALESCE((SELECT MIN(Role_Id) FROM UserRole WHERE User_Id = m.Id), 0) AS Role_Id, m.UserStatus
FROM UserMaster m WHERE m.PhoneNumber = @MobileNo;
GO
CREATE PROCEDURE spGetUserEvent @UserId BIGINT AS
SELECT DISTINCT u.User_Id, e.Id AS Event_Id, e.Event_Name, e.Event_Date, e.Event_Image
FROM UserEvent u JOIN EventInfo e ON e.Id = u.Event_Id
WHERE u.User_Id = @UserId AND u.Non_User = 0 ORDER BY e.Event_Date, e.Id;
GO
CREATE PROCEDURE spGetWeddingInfo @EventId BIGINT AS
SELECT e.Id, e.Event_Name, e.Event_Date, e.Event_Budget, e.Occassion_Name, e.EventType_Id, COALESCE(t.EventType, '') AS EventType
FROM EventInfo e LEFT JOIN EventType t ON t.Id = e.EventType_Id
WHERE e.Id = @EventId;
GO
CREATE PROCEDURE spUpdateEventInfo @EventInfoId BIGINT, @EventName NVARCHAR(100), @EventDate DATETIME, @EventBudget DECIMAL(18, 2),
    @UpdatedBy BIGINT, @UpdatedOn DATETIME, @EventTypeId INT AS
UPDATE EventInfo SET Event_Name = @EventName, Event_Date = @EventDate, Event_Budget = @EventBudget, EventType_Id = @EventTypeId,
    Updated_By = @UpdatedBy, Updated_On = @UpdatedOn
WHERE Id = @EventInfoId;
GO
CREATE PROCEDURE spStoreEventInfolog @EventInfoId BIGINT, @EventName NVARCHAR(100), @EventDate DATETIME, @EventBudget DECIMAL(18, 2),
    @CreatedBy BIGINT, @CreatedOn DATETIME, @EventTypeId INT AS
INSERT INTO EventInfoLog (EventInfo_Id, Event_Name, Event_Date, Event_Budget, EventType_Id, Created_By, Created_On)
VALUES (@EventInfoId, @EventName, @EventDate, @EventBudget, @EventTypeId, @CreatedBy, @CreatedOn);
GO
CREATE PROCEDURE spStoreUserRole @UserId BIGINT, @RoleId BIGINT, @EventId BIGINT AS
INSERT INTO UserRole (User_Id, Role_Id, Account_Id) VALUES (@UserId, @RoleId, @EventId);
GO
CREATE PROCEDURE spUpdateUserRole @UserId BIGINT, @RoleId BIGINT, @EventId BIGINT AS
UPDATE UserRole SET Role_Id = @RoleId WHERE User_Id = @UserId AND Account_Id = @EventId;
GO
CREATE PROCEDURE spUpdateEventGuestEventId @UserId BIGINT, @EventId BIGINT AS
UPDATE EventGuest SET Event_Id = @EventId WHERE User_Id = @UserId;
GO
CREATE PROCEDURE spCheckUserEventRole @EventId BIGINT, @UserId BIGINT AS
SELECT User_Id, Account_Id, Role_Id FROM UserRole WHERE Account_Id = @EventId AND User_Id = @UserId;
GO
CREATE PROCEDURE spStoreEventGuest @UserId BIGINT, @EventId BIGINT, @FirstName NVARCHAR(100), @LastName NVARCHAR(100), @UserAddress NVARCHAR(100),
    @GenderId INT, @AdultStatus INT, @CreatedBy BIGINT, @CreatedOn DATETIME, @DialingCode NVARCHAR(50) AS
INSERT INTO EventGuest (User_Id, Event_Id, FirstName, LastName, User_Address, GenderId, Adult_Status, Created_By, Created_On, Dialing_Code)
VALUES (@UserId, @EventId, @FirstName, @LastName, @UserAddress, @GenderId, @AdultStatus, @CreatedBy, @CreatedOn, @DialingCode);
GO
CREATE PROCEDURE spGetUserDetailsByUserId @UserId BIGINT AS
SELECT FirstName, LastName, User_Address, GenderId, Invitation_Status, Adult_Status, Dialing_Code FROM UserDetails WHERE User_Id = @UserId;
GO
CREATE PROCEDURE spStoreUserToken @UserId BIGINT, @UserToken NVARCHAR(4000) AS
UPDATE UserMaster SET User_Token = @UserToken WHERE Id = @UserId;
GO
CREATE PROCEDURE spStoreUserNotification @UserId BIGINT, @NotiTypeId BIGINT, @NotiStatus TINYINT AS
INSERT INTO UserNotification (User_Id, NotiType_Id, Noti_Status) VALUES (@UserId, @NotiTypeId, @NotiStatus);
GO
CREATE PROCEDURE spGetNotificationMaster AS
SELECT Id, Notification_Type FROM NotificationType ORDER BY Id;
GO
CREATE PROCEDURE spUpdateUserEmail @UserId BIGINT, @Email NVARCHAR(100) AS
UPDATE UserMaster SET UserEmail = @Email WHERE Id = @UserId;
GO
CREATE PROCEDURE spStoreUserPassword @UserId BIGINT, @UserPassword NVARCHAR(50) AS
UPDATE UserMaster SET UserPassword = @UserPassword WHERE Id = @UserId;
GO
CREATE PROCEDURE spCheckUserStPwd @UserId BIGINT AS
SELECT Id FROM UserMaster WHERE Id = @UserId AND UserPassword <> '';
GO
CREATE PROCEDURE spCheckEmailexits @UserEmail NVARCHAR(100) AS
SELECT Id FROM UserMaster WHERE UserEmail = @UserEmail AND @UserEmail <> '';
GO
CREATE PROCEDURE spCheckUserPassword @UserId BIGINT, @Password NVARCHAR(50) AS
SELECT Id FROM UserMaster WHERE Id = @UserId AND UserPassword = @Password;
GO
CREATE PROCEDURE spGetSearchUserEvent @UserId BIGINT, @SearchStr NVARCHAR(50) AS
SELECT DISTINCT u.User_Id, e.Id AS Event_Id, e.Event_Name, e.Event_Date, e.Event_Image
FROM UserEvent u JOIN EventInfo e ON e.Id = u.Event_Id
WHERE u.User_Id = @UserId AND u.Non_User = 0 AND e.Event_Name LIKE '%' || @SearchStr || '%' ORDER BY e.Event_Date, e.Id;
GO
CREATE PROCEDURE spGetRoleName @RoleId BIGINT AS
SELECT Role_Name FROM Role WHERE Id = @RoleId;
GO
CREATE PROCEDURE spCheckMobileNumberWithDCode @MobileNo NVARCHAR(50), @DialingCode NVARCHAR(50) AS
SELECT m.Id, m.PhoneNumber, m.UserEmail, m.HashKey, COALESCE((SELECT MIN(Role_Id) FROM UserRole WHERE User_Id = m.Id), 0) AS Role_Id, m.UserStatus
FROM UserMaster m JOIN UserDetails d ON d.User_Id = m.Id
WHERE m.PhoneNumber = @MobileNo AND d.Dialing_Code = @DialingCode;
GO
CREATE PROCEDURE spUpdateFirstLastNameUserDetails @UserId BIGINT, @FirstName NVARCHAR(100), @LastName NVARCHAR(100) AS
UPDATE UserDetails SET FirstName = @FirstName, LastName = @LastName WHERE User_Id = @UserId;
GO
CREATE PROCEDURE spStoreBudgetDefault @Budget DECIMAL(18, 2), @CreatedBy BIGINT, @EventId BIGINT, @CreatedOn DATETIME AS
INSERT INTO Budget (Event_Id, Category_Id, Budget_Amount, Created_By, Created_On)
SELECT @EventId, Id, @Budget * Percentage / 100.0, @CreatedBy, @CreatedOn FROM BudgetCategoryDefault;
GO
