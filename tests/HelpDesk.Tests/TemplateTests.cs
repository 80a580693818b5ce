/*
 * Runs incident and assignment templates through the help desk's whole cycle: create, save, read,
 * lock, count and delete. It also checks what applying a template copies into a new incident and
 * how notification templates are found. Writes go through one session. A second session reads them
 * back, which shows they were stored, and holds its own locks. Applying a template fills the
 * incident and queues its assignments as pending. A later persist step and an attachment step
 * store those assignments and copy the attachment bytes from the templates.
 */
using System;
using System.Collections;
using System.Linq;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.Common;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Notification;
using BrariVan.Core.DataAccess;
using BrariVan.Core.FileStorage;
using Xunit;

namespace HelpDesk.Tests
{
    public class TemplateTests : TestDatabase
    {
        private static readonly TechnicianInfo Admin = new TechnicianInfo("Administrator");

        /// <summary>
        /// Builds an unsaved template whose summary, "Onboarding", is the marker that later
        /// assertions use to show the template's fields were copied.
        /// </summary>
        private static IncidentTemplate NewIncidentTemplate(string name)
        {
            IncidentTemplate template = new IncidentTemplate();
            template.TemplateName = name;
            template.Summary = "Onboarding";
            return template;
        }

        /// <summary>
        /// Uses the summary text as the template name as well, so each child template can be told
        /// apart by either field.
        /// </summary>
        private static AssignmentTemplate NewAssignmentTemplate(int parentId, string summary)
        {
            AssignmentTemplate template = new AssignmentTemplate();
            template.ParentIncidentTemplateId = parentId;
            template.TemplateName = summary;
            template.Summary = summary;
            return template;
        }

        [Fact]
        public void IncidentTemplatesAreCreatedSavedFoundLockedAndDeleted()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                // The misspelt name is corrected and persisted below, so reading "New hire" from
                // the other session shows that the update was stored and not only the insert.
                IncidentTemplate template = helpDesk.CreateIncidentTemplate(session, NewIncidentTemplate("New hir"));
                Assert.NotEqual(0, template.Id);
                template.TemplateName = "New hire";
                helpDesk.PersistIncidentTemplate(session, template);
                // A child assignment template lets the final check show that deleting the incident
                // template also removed its assignment templates.
                helpDesk.CreateAssignmentTemplate(session, NewAssignmentTemplate(template.Id, "Order laptop"));

                using (DBSession other = Session())
                {
                    Assert.Equal("New hire", helpDesk.GetIncidentTemplate(other, template.Id).TemplateName);
                    IncidentTemplateInfo info = helpDesk.GetIncidentTemplateInfo(other, template.Id);
                    Assert.Equal("New hire", info.TemplateName);
                    Assert.Equal("Onboarding", helpDesk.ConvertTemplate(other, info).Summary);
                    Assert.Equal(new[] { "New hire" }, helpDesk.GetAllIncidentTemplates(other).Select(t => t.TemplateName));
                    Assert.Equal(new[] { template.Id }, helpDesk.GetAllIncidentTemplateInfos(other).Select(t => t.Id));

                    // Passing true fetches the template with a lock. The unlock, lock and unlock
                    // calls that follow each return true, and the relock records this session's
                    // lock owner.
                    IncidentTemplate locked = helpDesk.GetIncidentTemplate(other, template.Id, true);
                    Assert.True(locked.WasLocked);
                    Assert.True(helpDesk.UnlockIncidentTemplate(other, locked));
                    Assert.True(helpDesk.LockIncidentTemplate(other, locked));
                    Assert.Equal(other.LockOwner, locked.LockedBy);
                    Assert.True(helpDesk.UnlockIncidentTemplate(other, locked));

                    helpDesk.DeleteIncidentTemplate(other, locked);
                }
                using (DBSession other = Session())
                {
                    // A fresh session is opened so the empty results come from the database after
                    // the delete.
                    Assert.Empty(helpDesk.GetAllIncidentTemplateInfos(other));
                    Assert.Empty(helpDesk.GetAllAssignmentTemplateInfos(other));
                }
            }
        }

        [Fact]
        public void AssignmentTemplatesAreCreatedSavedFoundCountedLockedAndDeleted()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                int parent = helpDesk.CreateIncidentTemplate(session, NewIncidentTemplate("New hire")).Id;
                // Same correction pattern as for incident templates, this time on the summary.
                AssignmentTemplate laptop = helpDesk.CreateAssignmentTemplate(session, NewAssignmentTemplate(parent, "Order laptp"));
                laptop.Summary = "Order laptop";
                helpDesk.PersistAssignmentTemplate(session, laptop);
                AssignmentTemplate badge = NewAssignmentTemplate(parent, "Print badge");
                // Setting the completion flag makes this template the one left out of the open
                // count. With two templates, the total is 2 and the open count is 1.
                badge.CompletionFlag = "Y";
                badge = helpDesk.CreateAssignmentTemplate(session, badge);

                using (DBSession other = Session())
                {
                    Assert.Equal("Order laptop", helpDesk.GetAssignmentTemplate(other, laptop.Id).Summary);
                    // Both lists are expected in creation order, laptop first, for the same
                    // parent.
                    Assert.Equal(new[] { laptop.Id, badge.Id }, helpDesk.GetAllAssignmentTemplates(other).Select(t => t.Id));
                    Assert.Equal(new[] { laptop.Id, badge.Id }, helpDesk.FindAllAssignmentTemplates(other, parent).Select(t => t.Id));
                    AssignmentTemplateInfo info = helpDesk.GetAllAssignmentTemplateInfos(other)[0];
                    Assert.Equal(parent, info.ParentIncidentTemplateId);
                    Assert.Equal("Order laptop", helpDesk.ConvertTemplate(other, info).Summary);
                    Assert.Equal(2, helpDesk.GetAssignmentTemplateCount(other, parent));
                    Assert.Equal(1, helpDesk.GetOpenAssignmentTemplateCount(other, parent));
                    // Each entry is an object array holding the assignment template id at index 0
                    // and its parent incident template id at index 1.
                    IList pairs = helpDesk.GetAssignmentsForTemplateList(other, new IdCollection { parent });
                    Assert.Equal(new[] { laptop.Id, badge.Id }, pairs.Cast<object[]>().Select(p => (int)p[0]));
                    Assert.All(pairs.Cast<object[]>(), p => Assert.Equal(parent, p[1]));

                    AssignmentTemplate locked = helpDesk.GetAssignmentTemplate(other, laptop.Id, true);
                    Assert.True(locked.WasLocked);
                    Assert.True(helpDesk.UnlockAssignmentTemplate(other, locked));
                    Assert.True(helpDesk.LockAssignmentTemplate(other, locked));
                    Assert.True(helpDesk.UnlockAssignmentTemplate(other, locked));

                    helpDesk.DeleteAssignmentTemplate(other, locked);
                }
                using (DBSession other = Session())
                {
                    // After the laptop template is deleted, the count for the parent falls from 2
                    // to 1.
                    Assert.Equal(1, helpDesk.GetAssignmentTemplateCount(other, parent));
                }
            }
        }

        [Fact]
        public void ApplyIncidentTemplateCopiesFieldsNotesAssignmentsAndAttachments()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                // The template is given a value in every copied category (priority, invoice hours,
                // an extended user-defined field, a technician note and an attachment) so each can
                // be checked after applying it.
                IncidentTemplate template = NewIncidentTemplate("New hire");
                template.Priority = new PriorityInfo("High");
                template.Invoice.LineItems[0].Hours = 2;
                template.UserDefinedFields[UserDefinedFieldType.ExtendedUDF][1].Value = "Desk 12";
                TechnicianWorkOrderNote templateNote = new TechnicianWorkOrderNote("Someone");
                templateNote.Text = "Check the checklist";
                template.TechnicianNotes.Add(templateNote);
                template.Attachments.Add(new WorkOrderAttachment { Name = "checklist.txt", Size = 3 });
                template = helpDesk.CreateIncidentTemplate(session, template);
                // The attachment's bytes are stored under the template id, which exists only once
                // the template is created, so this follows the create call.
                helpDesk.AddWorkOrderAttachment(session, template.Id, "checklist.txt", new FileContent(new byte[] { 1, 2, 3 }));
                AssignmentTemplate laptop = NewAssignmentTemplate(template.Id, "Order laptop");
                laptop.Attachments.Add(new WorkOrderAttachment { Name = "specs.txt", Size = 1 });
                laptop = helpDesk.CreateAssignmentTemplate(session, laptop);
                helpDesk.AddWorkOrderAttachment(session, laptop.Id, "specs.txt", new FileContent(new byte[] { 9 }));
                helpDesk.CreateAssignmentTemplate(session, NewAssignmentTemplate(template.Id, "Print badge"));

                // The summary set here is expected to be overwritten by the template's summary.
                Incident incident = (Incident)helpDesk.BuildWorkOrder(new Incident(), null);
                incident.Summary = "Replaced";
                helpDesk.ApplyIncidentTemplate(session, incident, helpDesk.GetIncidentTemplate(session, template.Id), Admin, true);

                Assert.Equal("Onboarding", incident.Summary);
                Assert.Equal("High", incident.Priority.Name);
                Assert.Equal(2, incident.Invoice.LineItems[0].Hours);
                Assert.Equal("Desk 12", incident.UserDefinedFields[UserDefinedFieldType.ExtendedUDF][1].Value);
                // The copied note is credited to the technician applying the template, not to the
                // note's original author.
                Assert.Equal("Administrator", Assert.Single(incident.TechnicianNotes).CreatedBy);
                // The copied attachment is only marked as copied at this point; its bytes are
                // written by the attachment step further down.
                Assert.True(Assert.Single(incident.Attachments).IsCopied);
                Assert.Equal(new[] { "Order laptop", "Print badge" }, incident.PendingAssignments.Select(a => a.Summary));
                Assert.All(incident.PendingAssignments, a => Assert.Equal(Admin, a.AssignedTechnician));

                // Persisting the pending assignments first gives them ids, which the lookup of the
                // copied attachment bytes below relies on.
                helpDesk.PersistPendingAssignments(session, incident);
                helpDesk.StoreAttachmentsFromTemplate(incident, incident.PendingAssignments);

                Assert.Equal(new byte[] { 1, 2, 3 }, helpDesk.GetWorkOrderAttachment(session, incident.Id, "checklist.txt").RawBytes);
                Assert.Equal(new byte[] { 9 }, helpDesk.GetWorkOrderAttachment(session, incident.PendingAssignments[0].Id, "specs.txt").RawBytes);
                // After storing, the attachment no longer points at the template copy source.
                Assert.Null(incident.Attachments[0].CopyFromURI);
                Assert.Equal(2, helpDesk.GetAssignmentsForIncidentList(session, new IdCollection { incident.Id }).Count);
            }
        }

        [Fact]
        public void ApplyingATemplateKeepsTheDefaultStatusAndTechnicianItDoesNotSet()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                // Adds a status and sets it as a field-metadata default; the first assertion shows
                // that new work orders then start as "Waiting".
                session.Execute("INSERT INTO WorkOrderStatus (NAME, SYSTEMSTATUS) VALUES ('Waiting', 0)");
                session.Execute("UPDATE FIELDMETADATA SET DEFAULTVALUE = 'Waiting' WHERE METADATAID = 1254");
                IncidentTemplate template = helpDesk.CreateIncidentTemplate(session, NewIncidentTemplate("New hire"));

                Incident incident = (Incident)helpDesk.BuildWorkOrder(new Incident(), Admin, true);
                Assert.Equal("Waiting", incident.Status.Name);
                // This template sets neither status nor technician, so both defaults survive even
                // though a different technician applies it.
                helpDesk.ApplyIncidentTemplate(session, incident, template, new TechnicianInfo("Someone"), false);

                Assert.Equal("Onboarding", incident.Summary);
                Assert.Equal("Waiting", incident.Status.Name);
                Assert.Equal(Admin, incident.AssignedTechnician);
            }
        }

        [Fact]
        public void GetTemplateGivesTheNotificationTemplateOfTheRecipientType()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                // The recipient type is passed as its integer value, and the template returned for
                // it carries the same type back.
                Template template = helpDesk.GetTemplate(session, "Completed", (int)RecipientType.AssignedTechnician);

                Assert.Equal(RecipientType.AssignedTechnician, template.RecipientType);
                Assert.Equal("Work order {WorkOrderId} was completed", template.Subject);
            }
        }
    }
}
