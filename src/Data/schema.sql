-- SQLite schema of the help desk database; the data access layer creates the database from it on first use.
-- Dates: REAL julian day numbers (julianday()), so "col + 1" adds one day and
-- comparisons are numeric.  All *Date/*DATE/COMPLETED/OPENDATE/LASTUPDATED columns are REAL.
-- Booleans: INTEGER 0/1.  Ids: INTEGER PRIMARY KEY (rowid alias, auto-assigned on insert).
PRAGMA foreign_keys = OFF;   -- the component deletes children itself, in a fixed order

-- ---------------------------------------------------------------- lookups / people
CREATE TABLE WORKSTAT (                 -- technicians (search-result key "WORKSTAT"; vtasks_browse.WS_NUM)
  WS_NUM            INTEGER PRIMARY KEY,
  NAME              TEXT NOT NULL UNIQUE,   -- TechnicianInfo.Name / Technician.Name (lookups by name)
  LOGINNAME         TEXT,                   -- principal name
  EMAIL             TEXT,
  TEXTMESSAGEADDRESS TEXT,                  -- e-mail-to-text gateway address (manual text messages)
  RATE              REAL,                   -- Technician.Rate (double?)
  ESCALATIONTECHNICIAN TEXT,               -- Technician.EscalationInfo.Technician (by name)
  LOCKEDBY          TEXT
);
INSERT INTO WORKSTAT (WS_NUM, NAME, LOGINNAME) VALUES (1, 'Administrator', 'admin');   -- default technician
CREATE TABLE TIUSER (                   -- end users / requestors (search-result key "TIUSER"; vtasks_browse.USERID)
  USERID        INTEGER PRIMARY KEY,
  FULLNAME      TEXT,                       -- UserDAO.GetByFullName, User.FullName
  DISPLAYNAME   TEXT,                       -- UserDAO.FindByDisplayNameOrEmailAddress
  EMAIL         TEXT,                       -- UserDAO.FindByEmailAddress
  PHONE         TEXT,
  DEPARTMENT    TEXT,                       -- by name, as on work orders
  DEPARTMENTNUMBER TEXT,
  LOCATION      TEXT
);
CREATE TABLE DEPARTMENT (DEPARTMENTID INTEGER PRIMARY KEY, NAME TEXT NOT NULL, NUMBER TEXT);
CREATE TABLE LOCATION   (LOCATIONID   INTEGER PRIMARY KEY, NAME TEXT NOT NULL);
CREATE TABLE PRIORITY   (PRIORITYID   INTEGER PRIMARY KEY, NAME TEXT NOT NULL);
CREATE TABLE USERLOOKUP (               -- UserLookup1..8DAO.FindByName(name) -> items with .Value
  USERLOOKUPID  INTEGER PRIMARY KEY,
  LOOKUPNUMBER  INTEGER NOT NULL CHECK (LOOKUPNUMBER BETWEEN 1 AND 8),
  VALUE         TEXT NOT NULL
);
CREATE TABLE ASSET (ASSETID INTEGER PRIMARY KEY, NAME TEXT, USERID INTEGER,   -- AssetDAO.RetrieveInfo
  ISPRIMARY INTEGER NOT NULL DEFAULT 0);                                         -- Inventory.TryGetPrimaryAsset

CREATE TABLE WorkOrderStatus (          -- search-result key "WorkOrderStatus"; vtasks_browse.WorkOrderStatusId
  WorkOrderStatusId INTEGER PRIMARY KEY,
  NAME              TEXT NOT NULL,          -- FindByName; LocalizedName
  SYSTEMSTATUS      INTEGER NOT NULL,       -- WorkOrderSystemStatus
  PARENTSTATUSID    INTEGER,                -- NULL = top-level status (GetAllParentable)
  ISCHOOSABLE       INTEGER NOT NULL DEFAULT 1,
  ISDEFAULT         INTEGER NOT NULL DEFAULT 0, -- GetOpenStatus / GetClosedStatus pick the default of their system status
  LOCKEDBY          TEXT
);
-- SYSTEMSTATUS: 0 Open, 1 Closed, 2 Archived (WorkOrderSystemStatus)
INSERT INTO WorkOrderStatus (WorkOrderStatusId, NAME, SYSTEMSTATUS, ISCHOOSABLE, ISDEFAULT) VALUES (1, 'Open', 0, 1, 1);
INSERT INTO WorkOrderStatus (WorkOrderStatusId, NAME, SYSTEMSTATUS, ISCHOOSABLE, ISDEFAULT) VALUES (2, 'Closed', 1, 1, 1);
INSERT INTO WorkOrderStatus (WorkOrderStatusId, NAME, SYSTEMSTATUS, ISCHOOSABLE, ISDEFAULT) VALUES (3, 'Archived', 2, 0, 1);
CREATE TABLE WorkOrderType (            -- type / subtype / category tree (WorkOrderType.Parent, .Refinements)
  WorkOrderTypeNodeId INTEGER PRIMARY KEY,
  NAME                TEXT NOT NULL,
  PARENTID            INTEGER REFERENCES WorkOrderType(WorkOrderTypeNodeId),  -- NULL = top-level type
  LOCKEDBY            TEXT
);

-- ---------------------------------------------------------------- work orders
CREATE TABLE TASKS (
  WOID            INTEGER PRIMARY KEY,     -- named in code
  WO_NUM          INTEGER,                 -- named in code; = WOID (set by trigger below)
  PARENTWOID      INTEGER,                 -- named in code; incident: = own WOID; assignment: parent incident WOID
  WorkOrderTypeId INTEGER NOT NULL,        -- named in code; 0 Incident, 1 Assignment, 2/3 incident/assignment template
  COMPFLAG        TEXT,                    -- named in code; NULL = open
  COMPLETED       REAL,                    -- named in code; completion date, NULL = open
  PolicyOverdueAlarmDate REAL,             -- named in code ("+ 1" = one day)
  -- ---- columns the DAOs map ----
  SUMMARY         TEXT,
  TEMPLATENAME    TEXT,                    -- IncidentTemplate.TemplateName (types 2/3)
  WorkOrderStatusId INTEGER,               -- also selected by vtasks_browse
  WS_NUM          INTEGER,                 -- assigned technician (WORKSTAT)
  TECHNICIANNAME  TEXT,                    -- assigned technician's name (TechnicianInfo.Name)
  USERID          INTEGER,                 -- requestor (TIUSER)
  REQUESTORNAME   TEXT, REQUESTORPHONE TEXT, REQUESTOREXT TEXT, REPLYBACKADDRESS TEXT, REQUESTORENTERED REAL,
  OPENDATE        REAL,                    -- CreatedDate (vtasks_browse ORDER BY OPENDATE)
  CREATEDBY       TEXT, LASTMODIFIED REAL, LASTMODIFIEDBY TEXT, ASSIGNEDDATE REAL,
  EXPECTEDCOMPLETIONDATE REAL, ENTEREDCOMPLETIONDATE REAL,
  PRIORITY TEXT, TYPENAME TEXT, SUBTYPENAME TEXT, CATEGORYNAME TEXT,
  LOCATION TEXT, DEPARTMENT TEXT, DEPARTMENTNUMBER TEXT,      -- invoice line item 0
  HOURS REAL, RATE REAL, CHARGE REAL,                          -- invoice line item 0 (double?)
  ASSETID INTEGER,
  NOTIFICATIONFROMADDRESS TEXT, NOTIFICATIONCCADDRESS TEXT, NOTIFICATIONBCCADDRESS TEXT,
  PolicyId INTEGER, WorkOrderLifecyclePolicyName TEXT, SLAName TEXT,
  PolicyDueDate REAL, PolicyPendingDueAlarmDate REAL,
  ExpectedCompletionPendingDueAlarmDate REAL, ExpectedCompletionOverdueAlarmDate REAL,
  SkillRoutingPolicyId INTEGER, SkillRoutingTechnician TEXT, HasSkillRoutingExecuted INTEGER NOT NULL DEFAULT 0,
  LOCKEDBY        TEXT                     -- "PrincipalName@MachineName" of the lock holder, NULL = unlocked
);
CREATE INDEX TASKS_PARENT ON TASKS(PARENTWOID);
CREATE TRIGGER TASKS_AI AFTER INSERT ON TASKS
BEGIN
  UPDATE TASKS SET WO_NUM = NEW.WOID,
                   PARENTWOID = CASE WHEN NEW.PARENTWOID IS NULL AND NEW.WorkOrderTypeId IN (0,2)
                                     THEN NEW.WOID ELSE NEW.PARENTWOID END
   WHERE WOID = NEW.WOID;
END;

CREATE TABLE TaskUserDefinedField (      -- WorkOrder.UserDefinedFields[fieldType][index].Value
  WOID INTEGER NOT NULL, FIELDTYPE INTEGER NOT NULL, FIELDINDEX INTEGER NOT NULL, VALUE TEXT,  -- VALUE: type letter (S/I/N/D/B), ':' and invariant text
  PRIMARY KEY (WOID, FIELDTYPE, FIELDINDEX)
);

CREATE TABLE TASKNOTE (                   -- named in code as TaskNote / TASKNOTE
  TaskNoteId   INTEGER PRIMARY KEY,        -- named in code
  WOID         INTEGER NOT NULL,           -- named in code
  NOTETYPE     INTEGER NOT NULL,           -- WorkOrderNoteInfo.WorkOrderNoteType; issue description must sort lowest
  CATEGORYID   INTEGER,
  NOTETEXT     TEXT,
  CREATEDDATE  REAL,                       -- WorkOrderNoteInfo.CreatedDate
  CREATEDBY    TEXT,
  -- EmailMessageWorkOrderNote
  MESSAGENOTESTATE INTEGER, MESSAGESENTDATE REAL, RECIPIENTTYPE INTEGER, ISTEXTMESSAGE INTEGER,
  TOADDRESS TEXT, CCADDRESS TEXT, BCCADDRESS TEXT, MESSAGESUBJECT TEXT, MESSAGETEMPLATETEXT TEXT,
  INCLUDEATTACHMENTS INTEGER
);
CREATE INDEX TASKNOTE_WOID ON TASKNOTE(WOID);
CREATE TABLE WorkOrderNoteCategory (
  WorkOrderNoteCategoryId INTEGER PRIMARY KEY,
  NOTETYPE INTEGER NOT NULL,               -- issue description / technician / resolution category
  NAME TEXT NOT NULL
);

CREATE TABLE Attachment (                 -- named in code
  AttachmentId          INTEGER PRIMARY KEY,
  AttachmentOwnerTypeId INTEGER NOT NULL,  -- named in code; 3 = work order
  AttachmentOwnerId     INTEGER NOT NULL,  -- named in code
  NAME TEXT, SIZE INTEGER, URI TEXT, CREATEDBY TEXT, CREATIONDATE REAL, LASTMODIFIEDBY TEXT, LASTMODIFIEDDATE REAL
);

-- change management rows deleted together with work orders
CREATE TABLE ChangeRequest (ChangeRequestId INTEGER PRIMARY KEY, WOID INTEGER NOT NULL,
  ChangeManagementPolicyId INTEGER, STATUS INTEGER NOT NULL DEFAULT 0,   -- RequestForChangeStatusType, 4 = Cancelled
  REQUESTEDBY TEXT, REQUESTEDDATE REAL, CLOSEDDATE REAL);
CREATE TABLE ChangeManagementPolicy (      -- empty criteria match every work order
  ChangeManagementPolicyId INTEGER PRIMARY KEY, NAME TEXT NOT NULL, ISENABLED INTEGER NOT NULL DEFAULT 1,
  MATCHINGORDINAL INTEGER NOT NULL DEFAULT 0, WORKORDERTYPEID INTEGER,  -- NULL both, 0 incidents, 1 assignments
  TYPENAME TEXT, SUBTYPENAME TEXT, CATEGORYNAME TEXT, PRIORITYNAME TEXT);
CREATE TABLE Decision      (DecisionId INTEGER PRIMARY KEY, ChangeRequestId INTEGER NOT NULL);
CREATE TABLE DecisionNote  (DecisionNoteId INTEGER PRIMARY KEY, DecisionId INTEGER NOT NULL);

-- ---------------------------------------------------------------- knowledge base
CREATE TABLE KBTYPES (                    -- named in code (topics)
  KB_TYPEID        INTEGER PRIMARY KEY,    -- named in code
  PARENT_KB_TYPEID INTEGER,                -- KnowledgeBaseType.KnowledgeBaseTypes (children)
  NAME TEXT,
  LOCKEDBY TEXT
);
CREATE TABLE SOLUTION (                   -- named in code
  SOLUTIONID               INTEGER PRIMARY KEY,  -- named in code
  KB_TYPEID                INTEGER,              -- named in code
  SolutionVisibilityTypeId INTEGER NOT NULL DEFAULT 0,  -- named in code; (int)SolutionStateType, 0 = public
  LASTUPDATED              REAL,                 -- named in code
  COMPFLAG                 TEXT,                 -- named in code; only NULL rows are state-updated
  TITLE TEXT, SOLUTIONTEXT TEXT,
  LOCKEDBY TEXT
);

-- ---------------------------------------------------------------- lifecycle / policies
CREATE TABLE WorkOrderLifecycleState (    -- what the lifecycle monitor recorded at its last visit; read through vWorkOrderLifecycleState
  WOID              INTEGER PRIMARY KEY,
  LastMonitoredDate REAL,
  PolicyAppliedDate REAL,
  MonitoredPolicyId INTEGER,               -- policy, status and technician after the rules ran at the last visit
  MonitoredStatusId INTEGER,
  MonitoredTechnicianId INTEGER
);
CREATE TABLE WorkOrderEvent (             -- named in code
  WorkOrderEventId     INTEGER PRIMARY KEY,
  WOID                 INTEGER NOT NULL,   -- named in code (woid)
  WorkOrderEventTypeId INTEGER NOT NULL,   -- named in code; WorkOrderEventType: 1 Escalated, 2 PolicyDue (overdue UPDATE), 3 ExpectedCompletion
  DATEOCCURRED         REAL
);
CREATE TABLE RulesPolicy (                -- one table for all policy contexts
  RulesPolicyId  INTEGER PRIMARY KEY,
  CONTEXT        TEXT NOT NULL,            -- 'WorkOrderLifecycle' | 'SkillRouting' | 'EmailRequestManagement'
  NAME           TEXT NOT NULL,
  MATCHINGORDINAL INTEGER NOT NULL DEFAULT 0, ISENABLED INTEGER NOT NULL DEFAULT 1, ISDEFAULTPOLICY INTEGER NOT NULL DEFAULT 0,
  CRITERIA       TEXT,                     -- match criteria, JSON [{"Kind":"Exact|RegEx|EmailAddress","Field":..,"Value":..}]
  -- WorkOrderLifecyclePolicy (times as TimeSpan "c" text, NULL = not defined)
  ServiceLevelAgreementId INTEGER, RequiredTimeToResolution TEXT, ExpectedTimeToResolution TEXT,
  ShouldObeyOperatingSchedule INTEGER NOT NULL DEFAULT 0,
  -- SkillRoutingPolicy / EmailRequestPolicy
  TechnicianId INTEGER, TemplateId INTEGER, AssignedTechnicianId INTEGER,
  SendAutoResponse INTEGER NOT NULL DEFAULT 0, UseToAddressForNotifications INTEGER NOT NULL DEFAULT 0,
  LOCKEDBY TEXT
);
CREATE TABLE RulesPolicyRule (RuleId INTEGER PRIMARY KEY, RulesPolicyId INTEGER NOT NULL, NAME TEXT NOT NULL);
CREATE TABLE RuleProperty (RuleId INTEGER NOT NULL, NAME TEXT NOT NULL, VALUE TEXT, PRIMARY KEY (RuleId, NAME)); -- e.g. AlarmOffset
CREATE TABLE RuleAction (ActionId INTEGER PRIMARY KEY, RuleId INTEGER NOT NULL, NAME TEXT NOT NULL); -- runs <NAME>ActionExecutor
-- the catch-all e-mail request policy (last by ordinal, no criteria; cannot be deleted)
INSERT INTO RulesPolicy (CONTEXT, NAME, MATCHINGORDINAL, ISENABLED, ISDEFAULTPOLICY, CRITERIA)
  VALUES ('EmailRequestManagement', 'Default', 2147483647, 1, 1, '[]');
CREATE TABLE ServiceLevelAgreement (ServiceLevelAgreementId INTEGER PRIMARY KEY, IDENTIFIERNAME TEXT, NAME TEXT, LOCKEDBY TEXT);
CREATE TABLE OperatingSchedule (OperatingScheduleId INTEGER PRIMARY KEY, NAME TEXT, ISMASTER INTEGER NOT NULL DEFAULT 0,
  OPERATINGDAYS INTEGER NOT NULL DEFAULT 0,          -- flags, bit (1 << DayOfWeek): Sunday 1, Monday 2 ... Saturday 64
  OPENINGTIME TEXT NOT NULL DEFAULT '00:00', CLOSINGTIME TEXT NOT NULL DEFAULT '24:00');   -- "HH:mm"
CREATE TABLE Holiday (HolidayId INTEGER PRIMARY KEY, OperatingScheduleId INTEGER NOT NULL, NAME TEXT, HOLIDAYDATE REAL NOT NULL);
INSERT INTO OperatingSchedule (NAME, ISMASTER, OPERATINGDAYS, OPENINGTIME, CLOSINGTIME)
  VALUES ('Master', 1, 62, '08:00', '17:00');      -- Monday-Friday 08:00-17:00, no holidays
CREATE TABLE NotificationTemplate (TemplateId INTEGER PRIMARY KEY, NAME TEXT NOT NULL, RECIPIENTTYPE INTEGER NOT NULL,
  LOCALIZEDNAME TEXT, SUBJECT TEXT, BODY TEXT);
-- Notification templates: one row per template name the code looks up and recipient type
-- (RECIPIENTTYPE: 0 Requestor, 1 AssignedTechnician, 2 ChangeManagement). {Name} placeholders are
-- filled by HelpDeskNotifier: WorkOrderId, Summary, Status, AssignedTechnician, Requestor,
-- RecipientName, PolicyName, ExpectedCompletionDate, ChangeRequestStatus.
INSERT INTO NotificationTemplate (NAME, RECIPIENTTYPE, LOCALIZEDNAME, SUBJECT, BODY) VALUES
  ('Created', 0, 'Work order created', 'Work order {WorkOrderId} was created', 'Work order {WorkOrderId} ({Summary}) was created.
Status: {Status}
Assigned technician: {AssignedTechnician}
Policy: {PolicyName}'),
  ('Created', 1, 'Work order created', 'Work order {WorkOrderId} was created', 'Work order {WorkOrderId} ({Summary}) was created.
Status: {Status}
Assigned technician: {AssignedTechnician}
Policy: {PolicyName}'),
  ('Completed', 0, 'Work order completed', 'Work order {WorkOrderId} was completed', 'Work order {WorkOrderId} ({Summary}) was completed.
Status: {Status}
Policy: {PolicyName}'),
  ('Completed', 1, 'Work order completed', 'Work order {WorkOrderId} was completed', 'Work order {WorkOrderId} ({Summary}) was completed.
Status: {Status}
Policy: {PolicyName}'),
  ('StatusModified', 0, 'Work order status changed', 'Work order {WorkOrderId} is now {Status}', 'The status of work order {WorkOrderId} ({Summary}) changed to {Status}.
Policy: {PolicyName}'),
  ('StatusModified', 1, 'Work order status changed', 'Work order {WorkOrderId} is now {Status}', 'The status of work order {WorkOrderId} ({Summary}) changed to {Status}.
Policy: {PolicyName}'),
  ('ExpectedCompletionPendingDue', 0, 'Expected completion pending', 'Work order {WorkOrderId} is due soon', 'Work order {WorkOrderId} ({Summary}) is expected to be completed by {ExpectedCompletionDate}.
Assigned technician: {AssignedTechnician}
Policy: {PolicyName}'),
  ('ExpectedCompletionPendingDue', 1, 'Expected completion pending', 'Work order {WorkOrderId} is due soon', 'Work order {WorkOrderId} ({Summary}) is expected to be completed by {ExpectedCompletionDate}.
Assigned technician: {AssignedTechnician}
Policy: {PolicyName}'),
  ('ExpectedCompletionOverdue', 0, 'Expected completion overdue', 'Work order {WorkOrderId} is overdue', 'Work order {WorkOrderId} ({Summary}) was expected to be completed by {ExpectedCompletionDate}.
Assigned technician: {AssignedTechnician}
Policy: {PolicyName}'),
  ('ExpectedCompletionOverdue', 1, 'Expected completion overdue', 'Work order {WorkOrderId} is overdue', 'Work order {WorkOrderId} ({Summary}) was expected to be completed by {ExpectedCompletionDate}.
Assigned technician: {AssignedTechnician}
Policy: {PolicyName}'),
  ('PolicyPendingDue', 0, 'Policy due date pending', 'Work order {WorkOrderId} is nearing its policy due date', 'Work order {WorkOrderId} ({Summary}) is nearing the due date of policy {PolicyName}.
Assigned technician: {AssignedTechnician}'),
  ('PolicyPendingDue', 1, 'Policy due date pending', 'Work order {WorkOrderId} is nearing its policy due date', 'Work order {WorkOrderId} ({Summary}) is nearing the due date of policy {PolicyName}.
Assigned technician: {AssignedTechnician}'),
  ('PolicyOverdue', 0, 'Policy due date overdue', 'Work order {WorkOrderId} is past its policy due date', 'Work order {WorkOrderId} ({Summary}) is past the due date of policy {PolicyName}.
Assigned technician: {AssignedTechnician}'),
  ('PolicyOverdue', 1, 'Policy due date overdue', 'Work order {WorkOrderId} is past its policy due date', 'Work order {WorkOrderId} ({Summary}) is past the due date of policy {PolicyName}.
Assigned technician: {AssignedTechnician}'),
  ('EmailRequestReceipt', 0, 'E-mail request receipt', 'Your request was received as work order {WorkOrderId}', 'Dear {RecipientName},

your e-mail request was received as work order {WorkOrderId}: {Summary}
Status: {Status}'),
  ('ManualNotification', 0, 'Manual notification', 'Work order {WorkOrderId}: {Summary}', 'Dear {RecipientName},

work order {WorkOrderId}: {Summary}
Status: {Status}
Requestor: {Requestor}
Assigned technician: {AssignedTechnician}'),
  ('ManualNotification', 1, 'Manual notification', 'Work order {WorkOrderId}: {Summary}', 'Dear {RecipientName},

work order {WorkOrderId}: {Summary}
Status: {Status}
Requestor: {Requestor}
Assigned technician: {AssignedTechnician}'),
  ('ManualNotification', 2, 'Manual notification', 'Work order {WorkOrderId}: {Summary}', 'Dear {RecipientName},

work order {WorkOrderId}: {Summary}
Status: {Status}
Requestor: {Requestor}
Assigned technician: {AssignedTechnician}'),
  ('ManualRequestForChange', 0, 'Manual request for change notification', 'Request for change {WorkOrderId}: {Summary}', 'Dear {RecipientName},

request for change {WorkOrderId}: {Summary}
Change request status: {ChangeRequestStatus}
Status: {Status}');

CREATE TABLE WorkOrderSchedule (
  WorkOrderScheduleId INTEGER PRIMARY KEY,
  WorkOrderTemplateId INTEGER NOT NULL, TechnicianId INTEGER,
  ISENABLED INTEGER NOT NULL DEFAULT 1,
  FREQUENCYTYPE INTEGER NOT NULL DEFAULT 1,  -- WorkOrderScheduleFrequencyType: 0 Hourly, 1 Daily, 2 Weekly, 3 Monthly
  INTERVAL INTEGER,
  WEEKDAYS INTEGER NOT NULL DEFAULT 0,       -- WorkOrderScheduleWeekDays flags: 1 Sunday .. 64 Saturday
  STARTDATE REAL, STARTTIME REAL, ENDTIME REAL, -- STARTTIME/ENDTIME: only the time of day counts
  OBEYOPERATINGHOURS INTEGER, EXECUTEONWORKORDERCOMPLETION INTEGER,
  LASTWOID INTEGER                         -- LastWorkOrder (ScheduledWorkOrderInfo: id, CreatedDate, CompletedDate via TASKS)
);
CREATE TABLE EmailMonitorAddress (EmailMonitorAddressId INTEGER PRIMARY KEY, EMAILADDRESS TEXT NOT NULL, DISPLAYNAME TEXT);
CREATE TABLE WorkOrderAutoLogEntry (AutoLogEntryId INTEGER PRIMARY KEY, WOID INTEGER NOT NULL, ENTRYDATE REAL,
  LOGGEDBY TEXT, ACTIVITYTYPE INTEGER, ACTIVITY TEXT, DESCRIPTION TEXT);


CREATE TRIGGER TASKS_AD AFTER DELETE ON TASKS          -- clean the child tables not covered by the component's delete SQL
BEGIN
  DELETE FROM TaskUserDefinedField    WHERE WOID = OLD.WOID;
  DELETE FROM WorkOrderEvent          WHERE WOID = OLD.WOID;
  DELETE FROM WorkOrderLifecycleState WHERE WOID = OLD.WOID;
  DELETE FROM WorkOrderAutoLogEntry   WHERE WOID = OLD.WOID;
END;

-- ---------------------------------------------------------------- views
CREATE VIEW vWorkOrderLifecycleState AS    -- named in code (WOID, LastMonitoredDate); WorkOrderLifecycleState reads it
SELECT t.WOID, t.PolicyId, t.OPENDATE AS CreatedDate, t.COMPLETED AS CompletedStatusDate,
       (t.COMPFLAG IS NOT NULL OR t.COMPLETED IS NOT NULL) AS IsCompleted,
       t.PolicyDueDate, t.EXPECTEDCOMPLETIONDATE AS ExpectedCompletionDate,
       t.PolicyPendingDueAlarmDate, t.PolicyOverdueAlarmDate,
       t.ExpectedCompletionPendingDueAlarmDate, t.ExpectedCompletionOverdueAlarmDate,
       t.WorkOrderStatusId, t.WS_NUM AS TechnicianId,
       s.LastMonitoredDate, s.PolicyAppliedDate, s.MonitoredPolicyId, s.MonitoredStatusId, s.MonitoredTechnicianId
  FROM TASKS t LEFT JOIN WorkOrderLifecycleState s ON s.WOID = t.WOID
 WHERE t.WorkOrderTypeId IN (0,1);
-- Is*SinceLastMonitor flags: computed by WorkOrderLifecycleState from these dates and values
-- against the last visit.

CREATE VIEW vtasks_browse AS               -- named in code (WOID, WS_NUM, USERID, WorkOrderStatusId, OPENDATE)
SELECT t.WOID, t.WO_NUM, t.PARENTWOID, t.WorkOrderTypeId, t.SUMMARY, t.WS_NUM, w.NAME AS TECHNICIAN,
       t.USERID, u.FULLNAME AS REQUESTOR, t.WorkOrderStatusId, st.NAME AS STATUS, t.PRIORITY,
       t.OPENDATE, t.COMPLETED, t.EXPECTEDCOMPLETIONDATE, t.LOCKEDBY
  FROM TASKS t
  LEFT JOIN WORKSTAT w ON w.WS_NUM = t.WS_NUM
  LEFT JOIN TIUSER u ON u.USERID = t.USERID
  LEFT JOIN WorkOrderStatus st ON st.WorkOrderStatusId = t.WorkOrderStatusId
 WHERE t.WorkOrderTypeId IN (0,1);

-- ---------------------------------------------------------------- security, field metadata, system log (foundation)
CREATE TABLE SECUSER (                  -- logins (Security.Authenticate(loginName, password))
  SECUSERID       INTEGER PRIMARY KEY,
  LOGINNAME       TEXT NOT NULL UNIQUE COLLATE NOCASE,
  FULLNAME        TEXT,
  PASSWORDHASH    TEXT NOT NULL,            -- PasswordEncryptor: pbkdf2-sha256$iterations$salt$hash
  WS_NUM          INTEGER,                  -- technician of this login (SessionManagement.GetClientSessionInfo)
  ISADMINISTRATOR INTEGER NOT NULL DEFAULT 0,   -- 1: holds every right
  ISENABLED       INTEGER NOT NULL DEFAULT 1
);
CREATE TABLE SECCOMPONENT (             -- component accounts (Security.Authenticate(ComponentName)); no secret is stored:
  NAME      TEXT PRIMARY KEY COLLATE NOCASE,  -- the password is ComponentEncryption.CreateComponentPassword(NAME)
  FULLNAME  TEXT
);
CREATE TABLE SECRIGHT (                 -- rights by operation name (SecurableOperation.Name) of a login or component
  PRINCIPALNAME TEXT NOT NULL COLLATE NOCASE,   -- SECUSER.LOGINNAME or SECCOMPONENT.NAME
  ISCOMPONENT   INTEGER NOT NULL DEFAULT 0,
  OPERATION     TEXT NOT NULL COLLATE NOCASE,
  PERMISSION    INTEGER NOT NULL DEFAULT 0,     -- SecurableOperationPermission (0 = Use)
  PRIMARY KEY (PRINCIPALNAME, ISCOMPONENT, OPERATION, PERMISSION)
);
INSERT INTO SECUSER (LOGINNAME, FULLNAME, PASSWORDHASH, WS_NUM, ISADMINISTRATOR)
  VALUES ('admin', 'Administrator', 'pbkdf2-sha256$100000$CjnszqCK09GK9SdDR0R0yw==$X+NyPf4T3iwZ2YpHy5xOHLRnaDuF6Mjgc7L8MWMtgZA=', 1, 1);  -- password "admin"
INSERT INTO SECCOMPONENT (NAME, FULLNAME) VALUES
  ('HelpDesk', 'Help Desk'),
  ('WorkOrderLifecycleMonitor', 'Work Order Lifecycle Monitor'),
  ('WorkOrderScheduleMonitor', 'Work Order Schedule Monitor');
INSERT INTO SECRIGHT (PRINCIPALNAME, ISCOMPONENT, OPERATION, PERMISSION) VALUES
  ('HelpDesk', 1, 'AddWorkOrder', 0), ('HelpDesk', 1, 'ModifyWorkOrder', 0),
  ('WorkOrderLifecycleMonitor', 1, 'AddWorkOrder', 0), ('WorkOrderLifecycleMonitor', 1, 'ModifyWorkOrder', 0),
  ('WorkOrderScheduleMonitor', 1, 'AddWorkOrder', 0), ('WorkOrderScheduleMonitor', 1, 'ModifyWorkOrder', 0);

CREATE TABLE FIELDMETADATA (            -- work order field metadata (ILocalizer.GetLocalizedMetadata / HasDefaultValue)
  METADATAID    INTEGER PRIMARY KEY,        -- WorkOrderMetadataName values (DateRequested = 1252) and 1251
  NAME          TEXT NOT NULL,
  DEFAULTVALUE  TEXT                        -- NULL or '': no default
);
INSERT INTO FIELDMETADATA (METADATAID, NAME) VALUES
  (1201, 'Asset'), (1202, 'Requestor'), (1203, 'Summary'), (1204, 'Priority'), (1205, 'Hours'), (1206, 'Charge'),
  (1207, 'Location'), (1208, 'Department'),
  (1211, 'UserLookup1'), (1212, 'UserLookup2'), (1213, 'UserLookup3'), (1214, 'UserLookup4'),
  (1215, 'UserLookup5'), (1216, 'UserLookup6'), (1217, 'UserLookup7'), (1218, 'UserLookup8'),
  (1221, 'DateTimeField1'), (1222, 'DateTimeField2'), (1223, 'DateTimeField3'), (1224, 'DateTimeField4'),
  (1231, 'SingleLineTextField1'), (1232, 'SingleLineTextField2'), (1233, 'SingleLineTextField3'),
  (1234, 'SingleLineTextField4'), (1235, 'SingleLineTextField5'), (1236, 'SingleLineTextField6'),
  (1241, 'NumericField1'), (1242, 'NumericField2'), (1243, 'TypeMenu'), (1244, 'SubtypeMenu'), (1245, 'CategoryMenu'),
  (1251, 'AssignedTechnician'), (1252, 'ExpectedCompletionDate'), (1253, 'EnterCompletionDate');
INSERT INTO FIELDMETADATA (METADATAID, NAME, DEFAULTVALUE) VALUES (1254, 'Status', 'Open');  -- the seeded open status

CREATE TABLE SystemLog (                -- SystemLogHelper (BOM Core.BOM.SystemLog.Event.SystemLogEvent)
  SystemLogId INTEGER PRIMARY KEY,
  LOGDATE     REAL NOT NULL,                -- julian day of the local time
  CONTEXT     INTEGER NOT NULL,             -- Core.BOM.SystemLog.Context
  EVENTTYPE   INTEGER NOT NULL,             -- Core.BOM.SystemLog.EventType
  MESSAGEID   INTEGER,                      -- SystemMessage text id; NULL for pre-localized text
  MESSAGE     TEXT,
  DETAILS     TEXT,
  MACHINENAME TEXT
);
