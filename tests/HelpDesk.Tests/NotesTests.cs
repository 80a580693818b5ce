/*
 * Exercises work order notes, note categories, auto-log entries, attachments and asset lookup
 * through the help desk against the database set up by TestDatabase. Most tests build an incident
 * with CreateIncident, passing notes made by the generic Note helper, and persist it in one
 * DBSession. Several tests then read the data back through a second session, which checks what was
 * stored rather than the objects the first session built. Every HelpDesk and DBSession is disposed
 * by a using block, and where two sessions appear the writing one is opened first.
 */
using System;
using System.Linq;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.DataAccess;
using BrariVan.Core.FileStorage;
using Xunit;

namespace HelpDesk.Tests
{
    public class NotesTests : TestDatabase
    {
        /// <summary>
        /// Technician identity handed to BuildWorkOrder for every incident here; its name matches
        /// the CreatedBy value that Note stamps on each note.
        /// </summary>
        private static readonly TechnicianInfo Admin = new TechnicianInfo("Administrator");

        /// <summary>
        /// Builds an incident for Admin, sets a summary and the open status looked up in the same
        /// session, attaches the notes in argument order and persists it. With no notes it persists
        /// an incident with none added. Callers read Id from the returned object after the save.
        /// </summary>
        private Incident CreateIncident(BrariVan.Business.HelpDesk.HelpDesk helpDesk, DBSession session, params WorkOrderNote[] notes)
        {
            Incident incident = (Incident)helpDesk.BuildWorkOrder(new Incident(), Admin);
            incident.Summary = "Printer jams";
            incident.Status = helpDesk.GetOpenWorkOrderStatus(session);
            foreach (WorkOrderNote note in notes)
            {
                incident.AddNote(note);
            }
            helpDesk.PersistWorkOrder(session, incident);
            return incident;
        }

        /// <summary>
        /// Makes a note of the requested subclass dated minutesAgo minutes before the local clock,
        /// so a larger value gives an older note. Tests pass distinct values to fix the
        /// newest-first order they assert: with 30, 20 and 10, the 10-minute note is newest.
        /// </summary>
        private static T Note<T>(string text, int minutesAgo) where T : WorkOrderNote, new()
        {
            T note = new T();
            note.Text = text;
            note.CreatedBy = "Administrator";
            note.CreatedDate = DateTime.Now.AddMinutes(-minutesAgo);
            return note;
        }

        /// <summary>
        /// Saves one issue-description note and two technician notes, then reloads the work order
        /// in a fresh session. TechnicianNotes is expected to hold only the technician notes, and
        /// IssueDescriptionAndTechnicianNotes all three, both ordered newest first by CreatedDate.
        /// </summary>
        [Fact]
        public void AddedNotesAreSavedWithTheWorkOrderAndComeBackNewestFirst()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            {
                int id;
                using (DBSession session = Session())
                {
                    // The notes are dated 30, 20 and 10 minutes ago, so 'Replaced roller' is
                    // newest and 'It jams' oldest.
                    id = CreateIncident(helpDesk, session,
                        Note<IssueDescriptionWorkOrderNote>("It jams", 30),
                        Note<TechnicianWorkOrderNote>("Looked at it", 20),
                        Note<TechnicianWorkOrderNote>("Replaced roller", 10)).Id;
                }
                // A second session reads the stored work order, not the object built above.
                using (DBSession session = Session())
                {
                    WorkOrder workOrder = helpDesk.GetWorkOrder(session, id);
                    Assert.Equal(new[] { "Replaced roller", "Looked at it" }, workOrder.TechnicianNotes.Select(n => n.Text));
                    Assert.Equal(new[] { "Replaced roller", "Looked at it", "It jams" }, workOrder.IssueDescriptionAndTechnicianNotes.Select(n => n.Text));

                    // Index 1 is the older technician note, because the list is newest first.
                    int noteId = workOrder.TechnicianNotes[1].Id;
                    Assert.Equal("Looked at it", helpDesk.GetWorkOrderNote(session, noteId).Text);
                    // The notes fetched by id are expected older note first, matching the order
                    // the ids are listed. They are also expected to hang off the very WorkOrder
                    // instance this session already loaded, which Assert.Same checks.
                    WorkOrderNoteCollection notes = helpDesk.GetWorkOrderNotes(session, new IdCollection { noteId, workOrder.TechnicianNotes[0].Id });
                    Assert.Equal(new[] { "Looked at it", "Replaced roller" }, notes.Select(n => n.Text));
                    Assert.Same(workOrder, notes[0].Parent);

                    // Both lookups take the work order id: one yields the issue-description note,
                    // the other the newest note.
                    Assert.Equal("It jams", helpDesk.FindWorkOrderDescription(session, id).Text);
                    Assert.Equal("Replaced roller", helpDesk.FindLastWorkOrderNote(session, id).Text);
                }
            }
        }

        /// <summary>
        /// The note still reports IsNew after the save, yet it has a stored row.
        /// RefreshWorkOrderNotes is expected to pull that row's edited text back into the same
        /// object and clear IsNew.
        /// </summary>
        [Fact]
        public void RefreshWorkOrderNotesReloadsNewAndEditedNotes()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                TechnicianWorkOrderNote note = Note<TechnicianWorkOrderNote>("Draft", 5);
                Incident incident = CreateIncident(helpDesk, session, note);
                Assert.True(note.IsNew);
                // Changes the stored text outside the help desk, so the assertions below only pass
                // if the refresh reads from the database.
                session.Execute("UPDATE TASKNOTE SET NOTETEXT = 'Stored' WHERE TaskNoteId = @p0", note.Id);

                helpDesk.RefreshWorkOrderNotes(session, incident);

                Assert.False(note.IsNew);
                Assert.Equal("Stored", note.Text);
            }
        }

        /// <summary>
        /// There are three e-mail notes and one technician note. Only the e-mail note left at its
        /// default MessageNoteState counts as queued; the Sent and SendFailure notes are excluded,
        /// and so is the note that is not a message.
        /// </summary>
        [Fact]
        public void GetQueuedMessageNotesReturnsOnlyQueuedMessagesUntilTheyAreMarkedSent()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                EmailMessageWorkOrderNote queued = Note<EmailMessageWorkOrderNote>("Please reply", 3);
                queued.ToAddress = "user@example.com";
                EmailMessageWorkOrderNote sent = Note<EmailMessageWorkOrderNote>("Done", 2);
                sent.MessageNoteState = MessageNoteState.Sent;
                EmailMessageWorkOrderNote failed = Note<EmailMessageWorkOrderNote>("Bounced", 1);
                failed.MessageNoteState = MessageNoteState.SendFailure;
                CreateIncident(helpDesk, session, queued, sent, failed, Note<TechnicianWorkOrderNote>("Internal", 1));

                WorkOrderNoteCollection notes = helpDesk.GetQueuedMessageNotes(session);

                // Assert.Single fails if any other note leaks in. IsType checks that the e-mail
                // subclass comes back with its ToAddress intact.
                EmailMessageWorkOrderNote only = Assert.IsType<EmailMessageWorkOrderNote>(Assert.Single(notes));
                Assert.Equal("Please reply", only.Text);
                Assert.Equal("user@example.com", only.ToAddress);

                // The note is marked Sent, saved through the session and queried from a new
                // session. This shows the state is persisted and the note leaves the queue.
                only.MessageNoteState = MessageNoteState.Sent;
                session.SaveChanges();
                using (DBSession other = Session())
                {
                    Assert.Empty(helpDesk.GetQueuedMessageNotes(other));
                }
            }
        }

        /// <summary>
        /// Creating a category is expected to assign a nonzero Id. The misspelled name is then
        /// corrected and persisted, so the reads in a second session prove the update was stored.
        /// The last lookup expects name search to ignore case, since 'hardware' finds 'Hardware'.
        /// </summary>
        [Fact]
        public void NoteCategoriesAreCreatedSavedAndFound()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                WorkOrderNoteCategory category = helpDesk.CreateWorkOrderNoteCategory(session, new WorkOrderNoteCategory { Name = "Hardwar" });
                Assert.NotEqual(0, category.Id);
                category.Name = "Hardware";
                helpDesk.PersistWorkOrderNoteCategory(session, category);

                using (DBSession other = Session())
                {
                    Assert.Equal("Hardware", helpDesk.GetWorkOrderNoteCategory(other, category.Id).Name);
                    Assert.Equal("Hardware", helpDesk.GetWorkOrderNoteCategoryInfo(other, category.Id).Name);
                    Assert.Contains(helpDesk.GetAllWorkOrderNoteCategories(other), c => c.Name == "Hardware");
                    Assert.Equal(category.Id, Assert.Single(helpDesk.FindWorkOrderNoteCategoriesByName(other, "hardware")).Id);
                }
            }
        }

        /// <summary>
        /// Creates one category of each of three kinds. For each kind it checks that the getters,
        /// the list and the name search see only that kind, then deletes the category through that
        /// kind's own delete method. The final empty list shows the three deletes removed
        /// everything and that this database started with no categories.
        /// </summary>
        [Fact]
        public void EachKindOfNoteCategoryIsFoundAndDeletedOnItsOwn()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                int technician = helpDesk.CreateWorkOrderNoteCategory(session, new TechnicianWorkOrderNoteCategory { Name = "Visit" }).Id;
                int resolution = helpDesk.CreateWorkOrderNoteCategory(session, new ResolutionWorkOrderNoteCategory { Name = "Fixed" }).Id;
                int issue = helpDesk.CreateWorkOrderNoteCategory(session, new IssueDescriptionWorkOrderNoteCategory { Name = "Symptom" }).Id;

                using (DBSession other = Session())
                {
                    Assert.Equal("Visit", helpDesk.GetTechnicianNoteCategory(other, technician).Name);
                    Assert.Equal("Visit", helpDesk.GetTechnicianNoteCategoryInfo(other, technician).Name);
                    // The list holds exactly the one technician category, not the resolution or
                    // issue categories created alongside it.
                    Assert.Equal(new[] { technician }, helpDesk.GetTechnicianNoteCategories(other).Select(c => c.Id));
                    // A name that belongs to another kind finds nothing through this kind's
                    // search.
                    Assert.Empty(helpDesk.FindTechnicianWorkOrderNoteCategoriesByName(other, "Fixed"));
                    // Single throws unless the search finds exactly one category, so the delete
                    // receives the one just found.
                    helpDesk.DeleteTechnicianWorkOrderNoteCategory(other, helpDesk.FindTechnicianWorkOrderNoteCategoriesByName(other, "Visit").Single());

                    Assert.Equal("Fixed", helpDesk.GetResolutionNoteCategory(other, resolution).Name);
                    Assert.Equal("Fixed", helpDesk.GetResolutionNoteCategoryInfo(other, resolution).Name);
                    Assert.Equal(new[] { resolution }, helpDesk.GetResolutionNoteCategories(other).Select(c => c.Id));
                    Assert.Empty(helpDesk.FindResolutionWorkOrderNoteCategoriesByName(other, "Symptom"));
                    helpDesk.DeleteResolutionWorkOrderNoteCategory(other, helpDesk.FindResolutionWorkOrderNoteCategoriesByName(other, "Fixed").Single());

                    Assert.Equal("Symptom", helpDesk.GetIssueDescriptionNoteCategory(other, issue).Name);
                    Assert.Equal("Symptom", helpDesk.GetIssueDescriptionNoteCategoryInfo(other, issue).Name);
                    Assert.Equal(new[] { issue }, helpDesk.GetIssueDescriptionNoteCategories(other).Select(c => c.Id));
                    Assert.Empty(helpDesk.FindIssueDescriptionWorkOrderNoteCategoriesByName(other, "Visit"));
                    helpDesk.DeleteIssueDescriptionWorkOrderNoteCategory(other, helpDesk.FindIssueDescriptionWorkOrderNoteCategoriesByName(other, "Symptom").Single());
                }
                // A fresh session checks that the deletes were stored.
                using (DBSession other = Session())
                {
                    Assert.Empty(helpDesk.GetAllWorkOrderNoteCategories(other));
                }
            }
        }

        /// <summary>
        /// Each PersistWorkOrder call is expected to log one entry: Created for a new work order
        /// and Modified for a later save. The global list is expected in write order, two entries
        /// for the first incident then one for the second, which also means the database holds no
        /// earlier entries.
        /// </summary>
        [Fact]
        public void SavingWorkOrdersWritesAutoLogEntries()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                Incident first = CreateIncident(helpDesk, session);
                first.Summary = "Printer jams again";
                helpDesk.PersistWorkOrder(session, first);
                Incident second = CreateIncident(helpDesk, session);

                AutoLogEntryCollection entries = helpDesk.GetAllWorkOrderAutoLogEntries(session, first.Id);
                Assert.Equal(new[] { WorkOrderAutoLogEntry.Created, WorkOrderAutoLogEntry.Modified },
                    entries.Cast<WorkOrderAutoLogEntry>().Select(e => e.ActivityType));
                Assert.Equal(new[] { first.Id, first.Id, second.Id },
                    helpDesk.GetAllAutoLogEntries(session).Cast<WorkOrderAutoLogEntry>().Select(e => e.WorkOrderId));
            }
        }

        /// <summary>
        /// Bytes saved as a named attachment are expected back byte for byte when fetched by work
        /// order id and file name. The value 250 puts a byte above 127 in the data.
        /// </summary>
        [Fact]
        public void AttachmentFileRoundTripsThroughFileStorage()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                int id = CreateIncident(helpDesk, session).Id;
                byte[] bytes = { 1, 2, 3, 250 };

                helpDesk.AddWorkOrderAttachment(session, id, "log.txt", new FileContent(bytes));

                Assert.Equal(bytes, helpDesk.GetWorkOrderAttachment(session, id, "log.txt").RawBytes);
            }
        }

        /// <summary>
        /// Inserts an asset row directly with raw SQL and links the incident to it by AssetId.
        /// GetWorkOrderAssetInfo is expected to return both the id and the stored name.
        /// </summary>
        [Fact]
        public void GetWorkOrderAssetInfoGivesTheWorkOrdersAsset()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                session.Execute("INSERT INTO ASSET (ASSETID, NAME) VALUES (7, 'Laser printer')");
                // Built without CreateIncident so that AssetId can be set before the first save.
                Incident incident = (Incident)helpDesk.BuildWorkOrder(new Incident(), Admin);
                incident.AssetId = 7;
                helpDesk.PersistWorkOrder(session, incident);

                WorkOrderAssetInfo info = helpDesk.GetWorkOrderAssetInfo(session, incident.Id);

                Assert.Equal(7, info.AssetId);
                Assert.Equal("Laser printer", info.AssetName);
            }
        }
    }
}
