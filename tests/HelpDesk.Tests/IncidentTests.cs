/*
 * Integration tests that drive the help desk business object against a database, using the
 * HelpDesk() and Session() factories inherited from TestDatabase, each opened in a using block.
 * Most tests create incidents through NewIncident, act through the help desk API, and then check
 * the outcome either through the same API or with raw SQL on TASKS, TASKNOTE, ChangeRequest and
 * WorkOrderAutoLogEntry through Scalar. Many operations are called in pairs of overloads: by id or
 * with an object already fetched locked, and with a TechnicianInfo or a Technician for the same
 * administrator. Where a step only takes effect on SaveChanges, the test saves before its SQL
 * check reads the row.
 */
using System;
using BrariVan.Business.HelpDesk;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Security;
using Xunit;
using HD = BrariVan.Business.HelpDesk.HelpDesk;

namespace HelpDesk.Tests
{
    public class IncidentTests : TestDatabase
    {
        /// <summary>
        /// The same administrator in two shapes, so that tests can reach both the TechnicianInfo
        /// and the Technician overloads of close and status change calls.
        /// </summary>
        private static readonly TechnicianInfo Admin = new TechnicianInfo("Administrator", "admin");
        private static readonly Technician AdminTechnician = new Technician { Name = "Administrator", LoginName = "admin" };

        /// <summary>
        /// Builds an incident for the admin, gives it the open status, persists it, and then stages
        /// `assignments` child assignments whose summaries follow the pattern "&lt;summary&gt; task
        /// &lt;i&gt;". For example, "Parent" with 2 yields "Parent task 0" and "Parent task 1".
        /// PersistPendingAssignments runs even when the count is zero, with an empty pending list.
        /// </summary>
        private static Incident NewIncident(HD helpDesk, DBSession session, string summary, int assignments = 0)
        {
            Incident incident = (Incident)helpDesk.BuildWorkOrder(new Incident(), Admin);
            incident.Summary = summary;
            incident.Status = helpDesk.GetOpenWorkOrderStatus(session);
            helpDesk.PersistWorkOrder(session, incident);
            for (int i = 0; i < assignments; i++)
            {
                Assignment assignment = helpDesk.BuildAssignment(incident);
                assignment.Summary = summary + " task " + i;
                // Children take the parent's open status, so every assignment counts as open until
                // a test closes it.
                assignment.Status = incident.Status;
                incident.PendingAssignments.Add(assignment);
            }
            helpDesk.PersistPendingAssignments(session, incident);
            return incident;
        }

        /// <summary>
        /// Returns the raw boxed value, so expectations must match the provider's type: 2L for
        /// counts, 2.0 for HOURS and DBNull.Value for NULL. A boxed int would not equal a boxed
        /// long under Assert.Equal.
        /// </summary>
        private static object Scalar(DBSession session, string sql, params object[] args)
        {
            return session.Scalar(sql, args);
        }

        [Fact]
        public void BuildPersistAndReadAnIncident()
        {
            using (HD helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                // Passing true makes the built incident carry the admin as its assigned
                // technician, which the next assertion checks.
                Incident incident = (Incident)helpDesk.BuildWorkOrder(new Incident(), Admin, true);
                Assert.Equal("Administrator", incident.AssignedTechnician.Name);
                incident.Summary = "Printer jammed";
                incident.Status = helpDesk.GetOpenWorkOrderStatus(session);
                helpDesk.PersistWorkOrder(session, incident, null);
                // A positive Id shows that PersistWorkOrder wrote the row and copied the generated
                // key back onto the object.
                Assert.True(incident.Id > 0);

                // A second session reads the incident back without any SaveChanges call, so the
                // test expects PersistWorkOrder alone to make the row visible outside the writing
                // session.
                using (DBSession other = Session())
                {
                    Assert.Equal("Printer jammed", helpDesk.GetWorkOrder(other, incident.Id).Summary);
                    Assert.Equal("Printer jammed", helpDesk.GetIncident(other, incident.Id).Summary);
                    WorkOrderInfo info = helpDesk.GetWorkOrderInfo(other, incident.Id);
                    Assert.IsType<IncidentInfo>(info);
                    // Convert turns the IncidentInfo summary back into a full work order, and its
                    // Id must round-trip unchanged.
                    Assert.Equal(incident.Id, helpDesk.Convert(other, (IncidentInfo)info).Id);
                    Assert.Single(helpDesk.GetWorkOrderInfos(other, new IdCollection(new[] { incident.Id })));
                    Assert.True(helpDesk.GetWorkOrderPermission(other, incident.Id).CanBeModified);
                    Assert.Single(helpDesk.GetWorkOrderPermissions(other, new IdCollection(new[] { incident.Id })));
                    OpenWorkOrderFailureReason reason;
                    // For an existing, unlocked incident the verification succeeds and the out
                    // reason is None.
                    Assert.True(helpDesk.VerifyOpenWorkOrderAction(other, incident.Id, out reason));
                    Assert.Equal(OpenWorkOrderFailureReason.None, reason);
                }
            }
        }

        [Fact]
        public void VerifyOpenWorkOrderActionGivesTheFailureReason()
        {
            using (HD helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                OpenWorkOrderFailureReason reason;
                // 4711 is used as an id with no work order behind it, so the check must fail with
                // WorkOrderNotFound rather than throw.
                Assert.False(helpDesk.VerifyOpenWorkOrderAction(session, 4711, out reason));
                Assert.Equal(OpenWorkOrderFailureReason.WorkOrderNotFound, reason);
            }
        }

        [Fact]
        public void WorkOrderPreviewShowsTheWorkOrder()
        {
            using (HD helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                Incident incident = NewIncident(helpDesk, session, "Preview me");
                // The preview is checked only for containing the summary text, not for its markup.
                string html = helpDesk.GetWorkOrderPreview(session, incident.Id);
                Assert.Contains("Preview me", html);
            }
        }

        [Fact]
        public void LockAndUnlockWorkOrdersIncidentsAndAssignments()
        {
            using (HD helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                Incident incident = NewIncident(helpDesk, session, "Locks", 1);
                // The single assignment is fetched from the database so that it carries its stored
                // Id for the lock calls.
                Assignment assignment = helpDesk.FindAllAssignments(session, incident.Id)[0];

                Assert.True(helpDesk.LockWorkOrder(session, incident));
                // Locking is expected to record the session's LockOwner in the row's LOCKEDBY
                // column.
                Assert.Equal(session.LockOwner, Scalar(session, "SELECT LOCKEDBY FROM TASKS WHERE WOID = @p0", incident.Id));
                Assert.True(helpDesk.UnlockWorkOrder(session, incident));
                Assert.True(helpDesk.LockIncident(session, incident));
                Assert.True(helpDesk.UnlockIncident(session, incident));
                Assert.True(helpDesk.LockAssignment(session, assignment));
                Assert.True(helpDesk.UnlockAssignment(session, assignment));
                // Fetching with the lock flag set must report WasLocked, and must leave the row
                // locked afterwards, unlike the explicit lock and unlock pairs above.
                Assert.True(helpDesk.GetIncident(session, incident.Id, true).WasLocked);
                Assert.True(helpDesk.GetAssignment(session, assignment.Id, true).WasLocked);
                // GetWorkOrder is called with the assignment's id, so it locks the same row as the
                // call before it.
                Assert.True(helpDesk.GetWorkOrder(session, assignment.Id, true).WasLocked);
                // Only two rows end up locked, the incident and its one assignment. The third
                // locking read hits the assignment row again and adds no third row.
                Assert.Equal(2L, Scalar(session, "SELECT COUNT(*) FROM TASKS WHERE LOCKEDBY = @p0", session.LockOwner));
            }
        }

        [Fact]
        public void AssignmentsOfAnIncidentAreCreatedAndFound()
        {
            using (HD helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                Incident incident = NewIncident(helpDesk, session, "Parent", 2);
                // Both children were staged with the open status, so the total count and the open
                // count are both 2.
                Assert.Equal(2, helpDesk.GetAssignmentsCount(session, incident.Id));
                Assert.Equal(2, helpDesk.GetOpenAssignmentsCount(session, incident.Id));
                AssignmentCollection assignments = helpDesk.FindAllAssignments(session, incident.Id);
                Assert.Equal(2, assignments.Count);
                Assert.Equal(2, helpDesk.FindOpenAssignments(session, incident.Id).Count);
                Assert.Equal(2, helpDesk.FindAllAssignmentInfos(session, incident.Id).Count);
                Assert.Equal(2, helpDesk.FindAssignmentSummaries(session, incident.Id).Count);
                // Unlike its neighbours, GetAllOpenAssignmentIds takes no session argument.
                Assert.Equal(2, helpDesk.GetAllOpenAssignmentIds(incident.Id).Count);
                Assert.Equal(2, helpDesk.GetAssignmentsForIncidentList(session, new IdCollection(new[] { incident.Id })).Count);
                IdCollection assignmentIds = new IdCollection(new[] { assignments[0].Id, assignments[1].Id });
                // Two assignments of the same parent collapse to one parent id, so the result is
                // the one-element sequence {incident.Id}.
                Assert.Equal(new[] { incident.Id }, helpDesk.GetParentIncidents(session, assignmentIds));

                AssignmentInfo info = helpDesk.GetAssignmentInfo(session, assignments[0].Id);
                Assert.Equal(incident.Id, info.ParentIncidentId);
                // Converting the info of the first assignment yields the summary NewIncident gave
                // it, "Parent task 0".
                Assert.Equal("Parent task 0", helpDesk.Convert(session, info).Summary);
                Assert.Equal(incident.Id, helpDesk.GetAssignment(session, assignments[1].Id).ParentIncidentId);
                // The incident still has two open assignments, so the first one is not the last
                // open one.
                Assert.False(helpDesk.IsLastOpenAssignment(session, assignments[0]));
            }
        }

        [Fact]
        public void ChangeWorkOrderStatusClosesAndReopens()
        {
            using (HD helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                WorkOrderStatus open = helpDesk.GetOpenWorkOrderStatus(session);
                WorkOrderStatus closed = helpDesk.GetClosedWorkOrderStatus(session);
                Incident incident = NewIncident(helpDesk, session, "Status");

                // Closing by id with a resolution note sets COMPFLAG to "Y" and stores the note
                // text in TASKNOTE, but only after SaveChanges.
                helpDesk.ChangeWorkOrderStatus(session, incident.Id, Admin, closed, new ResolutionWorkOrderNote("Administrator") { Text = "done" }, null);
                session.SaveChanges();
                Assert.Equal("Y", Scalar(session, "SELECT COMPFLAG FROM TASKS WHERE WOID = @p0", incident.Id));
                Assert.Equal("done", Scalar(session, "SELECT NOTETEXT FROM TASKNOTE WHERE WOID = @p0", incident.Id));
                // Reopening goes through the Technician overload, and the expected result is
                // COMPFLAG cleared back to NULL.
                helpDesk.ChangeWorkOrderStatus(session, incident.Id, AdminTechnician, open, null, null);
                session.SaveChanges();
                Assert.Equal(DBNull.Value, Scalar(session, "SELECT COMPFLAG FROM TASKS WHERE WOID = @p0", incident.Id));

                // The object overloads work on an incident fetched locked, and the test checks
                // only IsClosed in memory, without saving.
                Incident locked = helpDesk.GetIncident(session, incident.Id, true);
                helpDesk.ChangeWorkOrderStatus(session, locked, Admin, closed, null, null);
                Assert.True(locked.IsClosed);
                helpDesk.ChangeWorkOrderStatus(session, locked, AdminTechnician, open, null, null);
                Assert.False(locked.IsClosed);
            }
        }

        [Fact]
        public void CloseIncidentClosesItsOpenAssignments()
        {
            using (HD helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                WorkOrderStatus closed = helpDesk.GetClosedWorkOrderStatus(session);
                // Four incidents with one assignment each, one per combination of id or locked
                // object and TechnicianInfo or Technician, with the last one also passing today's
                // date.
                Incident[] incidents = new Incident[4];
                for (int i = 0; i < 4; i++)
                {
                    incidents[i] = NewIncident(helpDesk, session, "Close " + i, 1);
                }
                helpDesk.CloseIncident(session, incidents[0].Id, closed, null, Admin, null);
                helpDesk.CloseIncident(session, incidents[1].Id, closed, null, AdminTechnician, null);
                helpDesk.CloseIncident(session, helpDesk.GetIncident(session, incidents[2].Id, true), closed, null, Admin, null);
                helpDesk.CloseIncident(session, helpDesk.GetIncident(session, incidents[3].Id, true), closed, DateTime.Today, AdminTechnician, null);
                session.SaveChanges();
                // Four incidents plus their four assignments give 8 closed rows, so each
                // CloseIncident call is expected to close its open assignment as well.
                Assert.Equal(8L, Scalar(session, "SELECT COUNT(*) FROM TASKS WHERE COMPFLAG = 'Y'"));
            }
        }

        [Fact]
        public void CloseAssignmentLeavesOrClosesTheParent()
        {
            using (HD helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                WorkOrderStatus closed = helpDesk.GetClosedWorkOrderStatus(session);
                // Four children, so the parent's closing can be watched as the open count falls
                // from 4 to 0.
                Incident incident = NewIncident(helpDesk, session, "Four tasks", 4);
                AssignmentCollection assignments = helpDesk.FindAllAssignments(session, incident.Id);
                // The final false argument is the one that differs from the last close below. With
                // it set to false, closing three of the four children leaves the parent open.
                helpDesk.CloseAssignment(session, assignments[0].Id, closed, null, Admin, null, false);
                helpDesk.CloseAssignment(session, assignments[1].Id, closed, null, AdminTechnician, null, false);
                helpDesk.CloseAssignment(session, helpDesk.GetAssignment(session, assignments[2].Id, true), closed, null, AdminTechnician, null, false);
                session.SaveChanges();
                Assert.Equal(1, helpDesk.GetOpenAssignmentsCount(session, incident.Id));
                // One child is still open and the parent's COMPFLAG is still NULL.
                Assert.Equal(DBNull.Value, Scalar(session, "SELECT COMPFLAG FROM TASKS WHERE WOID = @p0", incident.Id));

                Assignment last = helpDesk.GetAssignment(session, assignments[3].Id, true);
                Assert.True(helpDesk.IsLastOpenAssignment(session, last));
                // Closing the last open child with true also closes the parent, which the COMPFLAG
                // check after SaveChanges confirms.
                helpDesk.CloseAssignment(session, last, closed, null, Admin, null, true);
                session.SaveChanges();
                Assert.Equal("Y", Scalar(session, "SELECT COMPFLAG FROM TASKS WHERE WOID = @p0", incident.Id));
            }
        }

        [Fact]
        public void ReopenIncidentWithAndWithoutItsAssignments()
        {
            using (HD helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                WorkOrderStatus open = helpDesk.GetOpenWorkOrderStatus(session);
                WorkOrderStatus closed = helpDesk.GetClosedWorkOrderStatus(session);
                // Two incidents with one child each, closed the same way, so the only difference
                // is the final flag passed to ReopenIncident.
                Incident first = NewIncident(helpDesk, session, "Reopen alone", 1);
                Incident second = NewIncident(helpDesk, session, "Reopen all", 1);
                helpDesk.CloseIncident(session, first.Id, closed, null, Admin, null);
                helpDesk.CloseIncident(session, second.Id, closed, null, Admin, null);
                session.SaveChanges();

                helpDesk.ReopenIncident(session, first.Id, open, null, false);
                // Reopening with true also reopens the child. The check that follows expects that
                // child row to have no lock left on it.
                helpDesk.ReopenIncident(session, helpDesk.GetIncident(session, second.Id, true), open, null, true);
                session.SaveChanges();
                Assert.Equal(DBNull.Value, Scalar(session, "SELECT LOCKEDBY FROM TASKS WHERE PARENTWOID = @p0 AND WorkOrderTypeId = 1", second.Id));
                // The first incident was reopened with false, so its child stays closed. The
                // second incident's child is open again.
                Assert.Equal(0, helpDesk.GetOpenAssignmentsCount(session, first.Id));
                Assert.Equal(1, helpDesk.GetOpenAssignmentsCount(session, second.Id));
                // No row of type 0 may still be marked complete after both reopens.
                Assert.Equal(0L, Scalar(session, "SELECT COUNT(*) FROM TASKS WHERE WorkOrderTypeId = 0 AND COMPFLAG = 'Y'"));

                Assignment assignment = helpDesk.FindAllAssignments(session, first.Id)[0];
                // Reopening the first incident's child by id raises its open count from 0 to 1.
                helpDesk.ReopenAssignment(session, assignment.Id, open, null);
                session.SaveChanges();
                Assert.Equal(1, helpDesk.GetOpenAssignmentsCount(session, first.Id));
                helpDesk.CloseAssignment(session, assignment.Id, closed, null, Admin, null, false);
                // The same child is closed again by id and then reopened through the locked-object
                // overload, so the count returns to 1.
                helpDesk.ReopenAssignment(session, helpDesk.GetAssignment(session, assignment.Id, true), open, null);
                session.SaveChanges();
                Assert.Equal(1, helpDesk.GetOpenAssignmentsCount(session, first.Id));
            }
        }

        [Fact]
        public void PromoteAssignmentAndCreateIncidentFromAssignment()
        {
            using (HD helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                Incident incident = NewIncident(helpDesk, session, "Split", 2);
                AssignmentCollection assignments = helpDesk.FindAllAssignments(session, incident.Id);

                // With the parent locked elsewhere the promotion fails and leaves the assignment unlocked.
                session.Execute("UPDATE TASKS SET LOCKEDBY = 'someone@elsewhere' WHERE WOID = @p0", incident.Id);
                Assert.Throws<HelpDeskException>(() => helpDesk.PromoteAssignment(session, assignments[0].Id));
                // After the failed promotion, the assignment's own row must carry no lock.
                Assert.Equal(DBNull.Value, Scalar(session, "SELECT LOCKEDBY FROM TASKS WHERE WOID = @p0", assignments[0].Id));
                // The foreign lock is cleared so the next promotion can succeed.
                session.Execute("UPDATE TASKS SET LOCKEDBY = NULL WHERE WOID = @p0", incident.Id);

                // Promotion keeps the row's Id, so the promoted incident is the former assignment.
                Incident promoted = helpDesk.PromoteAssignment(session, assignments[0].Id);
                Assert.Equal(assignments[0].Id, promoted.Id);
                // CreateIncidentFromAssignment takes the locked-object route and also keeps the
                // Id.
                Incident created = helpDesk.CreateIncidentFromAssignment(session, helpDesk.GetAssignment(session, assignments[1].Id, true));
                Assert.Equal(assignments[1].Id, created.Id);
                session.SaveChanges();
                // Both children have left the parent, so its assignment count drops from 2 to 0.
                Assert.Equal(0, helpDesk.GetAssignmentsCount(session, incident.Id));
                Assert.IsType<IncidentInfo>(helpDesk.GetWorkOrderInfo(session, promoted.Id));
            }
        }

        [Fact]
        public void IncidentsBecomeAssignmentsOfAnotherIncident()
        {
            using (HD helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                Incident parent = NewIncident(helpDesk, session, "Main incident");
                Incident child = NewIncident(helpDesk, session, "Duplicate");
                Incident other = NewIncident(helpDesk, session, "Another duplicate");
                Assert.Equal("Main incident", helpDesk.GetAssignToIncidentSummary(session, parent.Id));

                // The converted incident is fetched locked and re-parented under `parent`, keeping
                // its data as an assignment.
                Assignment converted = helpDesk.ConvertIncidentToAssignment(session, helpDesk.GetIncident(session, child.Id, true), parent);
                session.SaveChanges();
                Assert.Equal(parent.Id, converted.ParentIncidentId);

                // 4711 has no work order behind it, so assigning under it throws HelpDeskException
                // with WorkOrderNotFoundError.
                HelpDeskException missing = Assert.Throws<HelpDeskException>(() => helpDesk.AssignToIncident(session, new IdCollection(new[] { other.Id }), 4711, Admin));
                Assert.Equal(HelpDeskErrorCode.WorkOrderNotFoundError, missing.ErrorCode);

                AssignToIncidentResult result = helpDesk.AssignToIncident(session, new IdCollection(new[] { other.Id }), parent.Id, Admin);
                session.SaveChanges();
                Assert.Equal(new[] { other.Id }, result.ModifiedWorkOrders);
                // The parent now holds two assignments: the converted child and `other`.
                Assert.Equal(2, helpDesk.GetAssignmentsCount(session, parent.Id));
            }
        }

        [Fact]
        public void AssignToIncidentStoresEveryIncidentUnderTheParent()
        {
            // The ids are kept outside the first using block so that a fresh session can check
            // PARENTWOID after the help desk is disposed.
            int parentId;
            IdCollection ids;
            using (HD helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                parentId = NewIncident(helpDesk, session, "Main incident").Id;
                ids = new IdCollection(new[] { NewIncident(helpDesk, session, "C").Id, NewIncident(helpDesk, session, "D").Id });
                helpDesk.AssignToIncident(session, ids, parentId, Admin);
                session.SaveChanges();
            }
            using (DBSession session = Session())
            {
                // parentId is cast to long because Scalar returns a boxed value, and a boxed int
                // would not equal it.
                Assert.All(ids, id => Assert.Equal((long)parentId, Scalar(session, "SELECT PARENTWOID FROM TASKS WHERE WOID = @p0", id)));
            }
        }

        [Fact]
        public void SaveRolledBackForALockedParentIsWrittenOnRetry()
        {
            using (HD helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                Incident incident = NewIncident(helpDesk, session, "Parent", 1);
                // The assignment is fetched locked and its parent is then locked by another owner,
                // so saving the assignment is expected to be refused.
                Assignment assignment = helpDesk.GetAssignment(session, helpDesk.FindAllAssignments(session, incident.Id)[0].Id, true);
                session.Execute("UPDATE TASKS SET LOCKEDBY = 'someone@elsewhere' WHERE WOID = @p0", incident.Id);
                assignment.Summary = "Two hours";
                // The assignment must carry at least one invoice line item, or this index would
                // throw before the save is attempted.
                assignment.Invoice.LineItems[0].Hours = 2;
                session.BeginTransaction();
                // PersistWorkOrder throws WorkOrderLockingException, and the transaction opened
                // just before is rolled back.
                Assert.Throws<WorkOrderLockingException>(() => helpDesk.PersistWorkOrder(session, assignment));
                session.RollbackTransaction();

                session.Execute("UPDATE TASKS SET LOCKEDBY = NULL WHERE WOID = @p0", incident.Id);
                // The in-memory assignment still holds the edits after the rollback, so the retry
                // must write both the summary and the 2 hours.
                helpDesk.PersistWorkOrder(session, assignment);
                session.SaveChanges();
                Assert.Equal(2.0, Scalar(session, "SELECT HOURS FROM TASKS WHERE WOID = @p0 AND SUMMARY = 'Two hours'", assignment.Id));
            }
        }

        [Fact]
        public void ReadingAWorkOrderWithSortedNotesChangesNothing()
        {
            int incidentId;
            using (HD helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                Incident incident = NewIncident(helpDesk, session, "Notes");
                // Two notes an hour apart, so reading the work order back has notes to order by
                // date.
                incident.AddNote(new TechnicianWorkOrderNote("admin") { Text = "First", CreatedDate = DateTime.Now.AddHours(-1) });
                incident.AddNote(new TechnicianWorkOrderNote("admin") { Text = "Second", CreatedDate = DateTime.Now });
                helpDesk.PersistWorkOrder(session, incident);
                session.SaveChanges();
                incidentId = incident.Id;
            }
            using (HD helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                // The auto-log row count is taken before the read, so any row the read adds would
                // show up as a difference.
                long entries = (long)Scalar(session, "SELECT COUNT(*) FROM WorkOrderAutoLogEntry");
                helpDesk.GetWorkOrder(session, incidentId);
                session.SaveChanges();
                // Reading and saving must add no WorkOrderAutoLogEntry rows.
                Assert.Equal(entries, Scalar(session, "SELECT COUNT(*) FROM WorkOrderAutoLogEntry"));
            }
        }

        [Fact]
        public void DeleteAnAssignmentAndAnIncident()
        {
            using (HD helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                Incident incident = NewIncident(helpDesk, session, "Delete me", 1);
                // Deleting the only assignment drops the parent's count to 0 before the parent
                // itself is deleted.
                helpDesk.DeleteAssignment(session, helpDesk.FindAllAssignments(session, incident.Id)[0]);
                Assert.Equal(0, helpDesk.GetAssignmentsCount(session, incident.Id));
                helpDesk.DeleteIncident(session, helpDesk.GetIncident(session, incident.Id));
                // This count only holds if the session's database had no other TASKS rows.
                Assert.Equal(0L, Scalar(session, "SELECT COUNT(*) FROM TASKS"));
            }
        }

        [Fact]
        public void SavingAWorkOrderThatMeetsAChangeManagementPolicyPutsItUnderChangeControl()
        {
            using (HD helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                // An enabled policy matching priority "Urgent" is inserted, so work orders with
                // that priority are put under change control when saved.
                session.Execute("INSERT INTO ChangeManagementPolicy (NAME, ISENABLED, MATCHINGORDINAL, PRIORITYNAME) VALUES ('Urgent changes', 1, 1, 'Urgent')");
                Incident incident = (Incident)helpDesk.BuildWorkOrder(new Incident(), Admin);
                incident.Summary = "Replace the server";
                incident.Priority = new PriorityInfo("Urgent");
                helpDesk.PersistWorkOrder(session, incident);
                // Saving twice must still leave exactly one change request with status 1 for the
                // incident.
                helpDesk.PersistWorkOrder(session, incident);
                Assert.Equal(1L, Scalar(session, "SELECT COUNT(*) FROM ChangeRequest WHERE WOID = @p0 AND STATUS = 1", incident.Id));
                incident.PendingAssignments.Add(helpDesk.BuildAssignment(incident));
                helpDesk.PersistPendingAssignments(session, incident);
                // The new child assignment gets its own request, making two rows with status 1.
                Assert.Equal(2L, Scalar(session, "SELECT COUNT(*) FROM ChangeRequest WHERE STATUS = 1"));

                helpDesk.CloseIncident(session, incident.Id, helpDesk.GetClosedWorkOrderStatus(session), null, Admin, null);
                session.SaveChanges();
                // Closing the incident moves both requests, the incident's and its child's, to
                // status 4.
                Assert.Equal(2L, Scalar(session, "SELECT COUNT(*) FROM ChangeRequest WHERE STATUS = 4"));
            }
        }
    }
}
