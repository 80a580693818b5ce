/*
 * Exercises copying, deleting, batch deleting and batch locking of work orders through the help
 * desk component. Run opens a component, a session and a connection under the same optional
 * credentials, passes the first two to the test body, and disposes all three afterwards. Saved
 * builds and persists a work order. Attach stores a small file and records it on the work order.
 * Stored and Count look at the file store and the tables directly, not through the component. A
 * lock held by another owner is simulated by writing a foreign LOCKEDBY value with the Elsewhere
 * statement.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using BrariVan.Business.HelpDesk;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.ChangeManagement;
using BrariVan.Core.BOM.Common;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Core.FileStorage;
using BrariVan.Core.Security;
using Xunit;
using HD = BrariVan.Business.HelpDesk.HelpDesk;

namespace HelpDesk.Tests
{
    public class CopyAndBatchTests : TestDatabase
    {
        private const string Elsewhere = "UPDATE TASKS SET LOCKEDBY = 'someone@elsewhere' WHERE WOID = @p0";

        /// <summary>
        /// Component and session get the same credentials, so a body run under another user's
        /// sign-in acts as that user on both sides.
        /// </summary>
        private void Run(Action<HD, DBSession> test, SecurityCredentials credentials = null)
        {
            using (HD helpDesk = HelpDesk(credentials))
            using (DBSession session = Session(credentials))
            using (session.Connect())
                test(helpDesk, session);
        }

        /// <summary>
        /// Generic so that the caller gets back the concrete type it passed in, such as an Incident
        /// or an Assignment. It returns the same instance after persisting, and callers rely on its
        /// Id being set by that persist.
        /// </summary>
        private static T Saved<T>(HD helpDesk, DBSession session, T workOrder) where T : WorkOrder
        {
            helpDesk.BuildWorkOrder(workOrder, new TechnicianInfo("Administrator"));
            workOrder.Summary = "Printer jam";
            helpDesk.PersistWorkOrder(session, workOrder);
            return workOrder;
        }

        /// <summary>
        /// Writes three bytes to file storage and then adds a matching attachment record of size 3.
        /// The persist makes the database row agree with the stored file.
        /// </summary>
        private static void Attach(HD helpDesk, DBSession session, WorkOrder workOrder, string name)
        {
            helpDesk.AddWorkOrderAttachment(session, workOrder.Id, name, new FileContent(new byte[] { 1, 2, 3 }));
            workOrder.Attachments.Add(new WorkOrderAttachment { Name = name, Size = 3 });
            helpDesk.PersistWorkOrder(session, workOrder);
        }

        /// <summary>
        /// Checks only that a file exists at Folder/files/IncidentRepository/&lt;work order
        /// id&gt;/&lt;name&gt;; it does not read the content.
        /// </summary>
        private bool Stored(int workOrderId, string name)
        {
            return File.Exists(Path.Combine(Folder, "files", "IncidentRepository", workOrderId.ToString(), name));
        }

        /// <summary>
        /// The table name is concatenated into the SQL, so only fixed table names from these tests
        /// are passed in.
        /// </summary>
        private static int Count(DBSession session, string table)
        {
            return Convert.ToInt32(session.Scalar("SELECT COUNT(*) FROM " + table));
        }

        [Fact]
        public void CopiesAnIncidentWithOrWithoutItsAssignmentsAndAttachments() => Run((helpDesk, session) =>
        {
            Incident incident = Saved(helpDesk, session, new Incident());
            Saved(helpDesk, session, helpDesk.BuildAssignment(incident));
            Attach(helpDesk, session, incident, "log.txt");
            // Matches every work order, but change management is not licensed, so it is not looked up.
            session.Execute("INSERT INTO ChangeManagementPolicy (NAME) VALUES ('Every change')");

            IdCollection ids;
            CopyWorkOrderResult result;
            Assert.True(helpDesk.TryCopyWorkOrder(session, incident.Id, 2, true, true, out ids, out result));
            Assert.Equal(CopyWorkOrderResultType.None, result.CopyWorkOrderResultType);
            // Two copies, each carrying one copy of the single assignment, give 2 + 2 = 4 distinct
            // new ids, none of them the source.
            Assert.Equal(4, ids.Distinct().Count());
            Assert.DoesNotContain(incident.Id, ids);
            Assert.Equal(0, Count(session, "ChangeRequest"));
            int[] incidentCopies = ids.Where(id => helpDesk.GetWorkOrder(session, id) is Incident).ToArray();
            Assert.Equal(2, incidentCopies.Length);
            // Each incident copy must have its own assignment and its own stored copy of the
            // attachment file.
            Assert.All(incidentCopies, copyId => Assert.True(helpDesk.GetAssignmentsCount(session, copyId) == 1 && Stored(copyId, "log.txt")));

            // With both flags false, one copy comes back without assignments, without attachment
            // records and without a stored file.
            Assert.True(helpDesk.TryCopyWorkOrder(session, incident.Id, 1, false, false, out ids, out result));
            Assert.Equal(0, helpDesk.GetAssignmentsCount(session, Assert.Single(ids)));
            Assert.Empty(helpDesk.GetIncident(session, ids[0]).Attachments);
            Assert.False(Stored(ids[0], "log.txt"));
        });

        [Fact]
        public void CopiesALockedAssignmentUnderItsIncident() => Run((helpDesk, session) =>
        {
            Incident incident = Saved(helpDesk, session, new Incident());
            Assignment assignment = Saved(helpDesk, session, helpDesk.BuildAssignment(incident));
            // Reloading with lock set to true makes this session hold the assignment's lock before
            // the copy.
            assignment = helpDesk.GetAssignment(session, assignment.Id, true);

            IdCollection ids;
            CopyWorkOrderResult result;
            // This overload takes the loaded work order and an empty map of change management
            // policies instead of an id.
            Assert.True(helpDesk.TryCopyWorkOrder(session, assignment, 3, false, false, new ChangeManagementPoliciesByWorkOrder(), out ids, out result));
            Assert.Equal(3, ids.Count);
            // Three copies land under the same parent incident, so the original plus three gives
            // four assignments.
            Assert.Equal(4, helpDesk.GetAssignmentsCount(session, incident.Id));
            // Copying leaves the source assignment's lock with this session.
            Assert.Equal(session.LockOwner, session.Scalar("SELECT LOCKEDBY FROM TASKS WHERE WOID = @p0", assignment.Id));
        });

        [Fact]
        public void CopiesKeepTheStateOfSentMessageNotes() => Run((helpDesk, session) =>
        {
            Incident incident = Saved(helpDesk, session, new Incident());
            // The note is already marked Sent before the incident is persisted and copied.
            incident.AddNote(new EmailMessageWorkOrderNote("admin") { ToAddress = "ann@example.com", Text = "On it", MessageNoteState = MessageNoteState.Sent });
            helpDesk.PersistWorkOrder(session, incident);

            IdCollection ids;
            CopyWorkOrderResult result;
            Assert.True(helpDesk.TryCopyWorkOrder(session, incident.Id, 2, false, false, out ids, out result));
            session.SaveChanges();
            // After the copies are saved, no message note is queued, so the copies do not send the
            // message again.
            Assert.Empty(helpDesk.GetQueuedMessageNotes(session));
            // Each copy carries exactly one message note, still in the Sent state.
            Assert.All(ids, id => Assert.Equal(MessageNoteState.Sent, helpDesk.GetIncident(session, id).MessageNotes.Single().MessageNoteState));
        });

        [Fact]
        public void CopyIsRefusedOutsideTheRangeOrWhenTheSourceIsLockedElsewhere() => Run((helpDesk, session) =>
        {
            Incident incident = Saved(helpDesk, session, new Incident());
            IdCollection ids;
            CopyWorkOrderResult result;
            // Copy counts of 0 and 11 are refused, while counts of 1 to 3 succeed in the other
            // tests here.
            foreach (int copies in new[] { 0, 11 })
            {
                HelpDeskException refused = Assert.Throws<HelpDeskException>(() => helpDesk.TryCopyWorkOrder(session, incident.Id, copies, false, false, out ids, out result));
                Assert.IsType<ArgumentOutOfRangeException>(refused.InnerException);
            }

            session.Execute(Elsewhere, incident.Id);
            // A foreign lock makes the copy return false with WorkOrderNotLockable instead of
            // throwing.
            Assert.False(helpDesk.TryCopyWorkOrder(session, incident.Id, 1, false, false, out ids, out result));
            Assert.Equal(CopyWorkOrderResultType.WorkOrderNotLockable, result.CopyWorkOrderResultType);
            // TASKS still holds only the source row, so no partial copy was written.
            Assert.Equal(1, Count(session, "TASKS"));
        });

        [Fact]
        public void DeleteWorkOrdersReportsWhatItCouldNotDeleteAndWhy() => Run((helpDesk, session) =>
        {
            Incident incident = Saved(helpDesk, session, new Incident());
            Assignment assignment = Saved(helpDesk, session, helpDesk.BuildAssignment(incident));
            Incident locked = Saved(helpDesk, session, new Incident());
            session.Execute(Elsewhere, locked.Id);

            DeleteWorkOrdersOutcome outcome;
            // The id list holds a deletable incident, an incident locked elsewhere and 999, for
            // which no row exists.
            helpDesk.DeleteWorkOrders(session, new IdCollection { incident.Id, locked.Id, 999 }, out outcome);
            Assert.Equal(DeleteWorkOrderFailureReason.None, outcome[incident.Id]);
            // The assignment was not in the list, yet it gets an entry, so it is deleted with its
            // parent incident.
            Assert.Equal(DeleteWorkOrderFailureReason.None, outcome[assignment.Id]);
            Assert.Equal(DeleteWorkOrderFailureReason.WorkOrderLocked, outcome[locked.Id]);
            Assert.Equal(DeleteWorkOrderFailureReason.WorkOrderNotFound, outcome[999]);
            // Only the incident locked elsewhere remains.
            Assert.Equal(1, Count(session, "TASKS"));
        });

        [Fact]
        public void DeleteWorkOrdersNeedsTheDeleteRight()
        {
            // The id is captured from the first Run, because the second Run works under the
            // clerk's credentials and needs the same row.
            int incidentId = 0;
            Run((helpDesk, session) =>
            {
                incidentId = Saved(helpDesk, session, new Incident()).Id;
                // The clerk row takes the admin row's password hash.
                session.Execute("INSERT INTO SECUSER (LOGINNAME, FULLNAME, PASSWORDHASH, WS_NUM) SELECT 'clerk', 'Clerk', PASSWORDHASH, 1 FROM SECUSER WHERE LOGINNAME = 'admin'");
                // The clerk gets the add and modify rights but no delete right.
                session.Execute("INSERT INTO SECRIGHT (PRINCIPALNAME, OPERATION) VALUES ('clerk', 'AddWorkOrder'), ('clerk', 'ModifyWorkOrder')");
            });
            Run((helpDesk, session) =>
            {
                DeleteWorkOrdersOutcome outcome;
                HelpDeskException refused = Assert.Throws<HelpDeskException>(() => helpDesk.DeleteWorkOrders(session, new IdCollection { incidentId }, out outcome));
                // The missing right surfaces as an AuthorizationException wrapped in a
                // HelpDeskException, and the row survives.
                Assert.IsType<AuthorizationException>(refused.InnerException);
                Assert.Equal(1, Count(session, "TASKS"));
            }, SignIn("clerk", "admin"));
        }

        [Fact]
        public void BatchDeleteRemovesIncidentsAndAssignmentsWithTheirNotesAttachmentsAndRequestsForChange() => Run((helpDesk, session) =>
        {
            Incident first = Saved(helpDesk, session, new Incident()), second = Saved(helpDesk, session, new Incident());
            Assignment assignment = Saved(helpDesk, session, helpDesk.BuildAssignment(second));
            Incident kept = Saved(helpDesk, session, new Incident());
            Attach(helpDesk, session, first, "a.txt");
            session.Execute("INSERT INTO TASKNOTE (WOID, NOTETYPE, NOTETEXT) VALUES (@p0, 1, 'n')", assignment.Id);
            session.Execute("INSERT INTO ChangeRequest (ChangeRequestId, WOID) VALUES (7, @p0)", first.Id);
            // The decision hangs off change request 7, which hangs off the first incident, and the
            // decision note hangs off the decision; together they form a chain of dependents to be
            // removed.
            session.Execute("INSERT INTO Decision (DecisionId, ChangeRequestId) VALUES (8, 7); INSERT INTO DecisionNote (DecisionId) VALUES (8)");

            IdCollection failed;
            // The batch delete runs inside a transaction that the caller begins and commits.
            session.BeginTransaction();
            helpDesk.DeleteWorkOrdersInBatch(session, new IdCollection { first.Id, assignment.Id }, true, out failed);
            session.CommitTransaction();
            Assert.Empty(failed);
            // Deleting the assignment does not delete its parent incident, so the second incident
            // and the untouched one remain.
            Assert.Equal(new[] { second.Id, kept.Id }, session.Select("SELECT WOID FROM TASKS ORDER BY WOID").Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r[0])));
            // Every dependent table in the chain is empty afterwards, across all deleted work
            // orders.
            Assert.Equal(0, new[] { "TASKNOTE", "Attachment", "ChangeRequest", "Decision", "DecisionNote" }.Sum(table => Count(session, table)));
            Assert.False(Stored(first.Id, "a.txt"));
        });

        [Fact]
        public void BatchLockReturnsTheIdsAnotherOwnerHolds() => Run((helpDesk, session) =>
        {
            int free = Saved(helpDesk, session, new Incident()).Id, held = Saved(helpDesk, session, new Incident()).Id;
            session.Execute(Elsewhere, held);

            // BatchLock returns the ids it could not lock; the free row is now locked by this
            // session.
            Assert.Equal(new[] { held }, helpDesk.BatchLockWorkOrders(session, new IdCollection { free, held }));
            Assert.Equal(session.LockOwner, session.Scalar("SELECT LOCKEDBY FROM TASKS WHERE WOID = @p0", free));
            // Unlocking reports the foreign-held row again as a failure and sets the free row's
            // LOCKEDBY to NULL.
            Assert.Equal(new[] { held }, helpDesk.BatchUnlockWorkOrders(session, new IdCollection { free, held }));
            Assert.Equal(DBNull.Value, session.Scalar("SELECT LOCKEDBY FROM TASKS WHERE WOID = @p0", free));
        });
    }
}
