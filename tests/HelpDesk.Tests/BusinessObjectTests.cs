/*
 * Tests how work-order business objects behave through the help desk and the test database. It
 * checks which stored skill-routing policies a work order's policy query matches, and whether
 * notes read back follow the configured sort and are not marked dirty. It also checks that saving
 * pushes the new work-order id into notes and attachments, and that a read line item keeps its
 * loaded values as originals. Each test opens its own help desk and session, and uses a second
 * session when it needs to read stored data back.
 */
using System;
using System.Linq;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.Configuration;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Rules;
using Xunit;
using HD = BrariVan.Business.HelpDesk.HelpDesk;

namespace HelpDesk.Tests
{
    public class BusinessObjectTests : TestDatabase
    {
        /// <summary>
        /// The technician every built work order is assigned to in these tests.
        /// </summary>
        private static readonly TechnicianInfo Admin = new TechnicianInfo("Administrator", "admin");

        /// <summary>
        /// Builds a note of the given kind with its creation time set to minutesAgo minutes before
        /// now. The tests can therefore fix the notes' age order apart from the order in which they
        /// are added.
        /// </summary>
        private static T Note<T>(string text, int minutesAgo) where T : WorkOrderNote, new()
        {
            T note = new T();
            note.Text = text;
            note.CreatedDate = DateTime.Now.AddMinutes(-minutesAgo);
            return note;
        }

        /// <summary>The criteria names of a work order's policy query are those stored policies match on.</summary>
        [Fact]
        public void WorkOrderPolicyQueryMatchesStoredPoliciesOnEachOfItsFields()
        {
            // The two arrays run in parallel: policy i matches field i against value i, and the
            // incident below is filled with exactly these values.
            string[] fields = { "Requestor", "Department", "Location", "Type", "SubType", "Category", "Priority" };
            string[] values = { "Ann Smith", "Sales", "Berlin", "Hardware", "Printer", "Jam", "High" };
            using (HD helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                for (int i = 0; i < fields.Length; i++)
                {
                    // MatchingOrdinal i gives each policy the position in which the assertion
                    // expects FindPolicies to return it.
                    SkillRoutingPolicy policy = new SkillRoutingPolicy { Name = fields[i], MatchingOrdinal = i };
                    policy.MatchCriteria.Add(new ExactMatchCriteriaElement(fields[i], true, values[i]));
                    helpDesk.PersistSkillRoutingPolicy(session, policy);
                }
                // This policy wants Priority Low, while the incident's priority is High, so it
                // must not appear in any result.
                SkillRoutingPolicy low = new SkillRoutingPolicy { Name = "Low" };
                low.MatchCriteria.Add(new ExactMatchCriteriaElement("Priority", true, "Low"));
                helpDesk.PersistSkillRoutingPolicy(session, low);

                Incident incident = new Incident();
                // The requestor's own name differs from the wrapper user's full name, so the
                // Requestor policy matches only if the query takes the requestor from the user's
                // full name.
                incident.Requestor.Name = "Not the user's name";
                incident.WorkOrderPolicyFieldsWrapper.RequestorUser = new User { FullName = "Ann Smith" };
                // Department and Location are read from the first invoice line item, not from the
                // work order itself.
                incident.Invoice.LineItems[0].Department = new DepartmentInfo("Sales");
                incident.Invoice.LineItems[0].Location = new LocationInfo("Berlin");
                incident.Type = new WorkOrderTypeInfo("Hardware");
                incident.SubType = new WorkOrderTypeInfo("Printer");
                incident.Category = new WorkOrderTypeInfo("Jam");
                incident.Priority = new PriorityInfo("High");

                using (Rules rules = RulesFactory.GetInstance(session.Credentials))
                {
                    PolicyQuery query = incident.WorkOrderPolicyFieldsWrapper.GetPolicyQuery();
                    Assert.Equal(fields, rules.FindPolicies(session, "SkillRouting", query).Select(p => p.Name));
                    // A query built directly from the seven values in field order must match the
                    // same policies as the one built from the incident.
                    PolicyQuery same = WorkOrder.CreatePolicyQuery("Ann Smith", "Sales", "Berlin", "Hardware", "Printer", "Jam", "High");
                    Assert.Equal(fields, rules.FindPolicies(session, "SkillRouting", same).Select(p => p.Name));
                    // A new incident with no field values matches no policy, not even Low.
                    Assert.Empty(rules.FindPolicies(session, "SkillRouting", new Incident().WorkOrderPolicyFieldsWrapper.GetPolicyQuery()));
                }
            }
        }

        [Fact]
        public void NotesOfAReadWorkOrderFollowTheConfiguredSortAndAreNotDirty()
        {
            // The setting is process-wide, so the finally block resets it to null to keep other
            // tests unaffected.
            SystemSettings.Set("HelpDesk.Notes/NotesSort", "Ascending");
            try
            {
                using (HD helpDesk = HelpDesk())
                using (DBSession session = Session())
                {
                    Incident incident = (Incident)helpDesk.BuildWorkOrder(new Incident(), Admin);
                    incident.Summary = "Sorted";
                    // The notes are added in the order second, first, third but are 20, 30 and 10
                    // minutes old. The ascending sort therefore yields first, second, third.
                    incident.AddNote(Note<TechnicianWorkOrderNote>("second", 20));
                    incident.AddNote(Note<IssueDescriptionWorkOrderNote>("first", 30));
                    incident.AddNote(Note<TechnicianWorkOrderNote>("third", 10));
                    helpDesk.PersistWorkOrder(session, incident);

                    using (DBSession other = Session())
                    {
                        WorkOrder read = helpDesk.GetWorkOrder(other, incident.Id);
                        // TechnicianNotes leaves out the issue-description note, while the
                        // combined list holds all three in age order.
                        Assert.Equal(new[] { "second", "third" }, read.TechnicianNotes.Select(n => n.Text));
                        Assert.Equal(new[] { "first", "second", "third" }, read.IssueDescriptionAndTechnicianNotes.Select(n => n.Text));
                        // A collection loaded from the store counts as unchanged, so reading a
                        // work order alone does not mark it dirty.
                        Assert.False(read.TechnicianNotes.IsDirty);
                    }
                }
            }
            finally
            {
                SystemSettings.Set("HelpDesk.Notes/NotesSort", null);
            }
        }

        [Fact]
        public void SavedWorkOrderPublishesItsIdAndReadLineItemKeepsItsOriginalValues()
        {
            using (HD helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                Incident incident = (Incident)helpDesk.BuildWorkOrder(new Incident(), Admin);
                incident.Summary = "Billed";
                TechnicianWorkOrderNote note = Note<TechnicianWorkOrderNote>("note", 0);
                incident.AddNote(note);
                WorkOrderAttachment attachment = new WorkOrderAttachment { Name = "log.txt" };
                incident.Attachments.Add(attachment);
                WorkOrderLineItem line = incident.Invoice.LineItems[0];
                line.Hours = 2;
                line.Rate = 10;
                line.Charge = 20;
                helpDesk.PersistWorkOrder(session, incident);
                // Saving assigns the new incident id and writes it into the note and the
                // attachment that were added before the save.
                Assert.Equal(incident.Id, note.WorkOrderId);
                Assert.Equal(incident.Id, attachment.AttachmentOwnerId);

                using (DBSession other = Session())
                {
                    WorkOrderLineItem read = helpDesk.GetWorkOrder(other, incident.Id).Invoice.LineItems[0];
                    read.Hours = 3;
                    read.Charge = 30;
                    // The changes made after loading (hours 3, charge 30) leave the originals at
                    // the loaded 2, 10 and 20; the rate was not touched and stays 10.
                    Assert.Equal(new double?[] { 2, 10, 20 }, new[] { read.OriginalHours, read.OriginalRate, read.OriginalCharge });
                }
            }
        }
    }
}
