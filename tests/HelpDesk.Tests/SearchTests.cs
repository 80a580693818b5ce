/*
 * Checks help desk search and the task browse view against six work orders built by one helper.
 * Five are incidents, each reachable only through a different place: its own text, a technician
 * note, the assigned technician's login, the requestor or the status. The sixth is an assignment
 * under the printer incident. Each test builds this data, runs a search or a paged query through
 * the help desk, and compares summaries or counts.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.View;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Search;
using BrariVan.Utility.Filter;
using Xunit;

namespace HelpDesk.Tests
{
    public class SearchTests : TestDatabase
    {
        /// <summary>
        /// Each term appears in only one place, so exactly one summary must come back, which proves
        /// that place is searched.
        /// </summary>
        [Theory]
        [InlineData("jams", "Printer jams")]               // the work order's text
        [InlineData("toner", "Pale prints")]               // a note
        [InlineData("hmiller", "Laptop will not boot")]    // the technician (login name)
        [InlineData("Brown", "Password reset")]            // the requestor
        [InlineData("parts", "Broken screen")]             // the status
        public void HelpDeskSearchFindsWorkOrders(string terms, string summary)
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                CreateWorkOrders(helpDesk, session);
                // The handler returned by SearchHelpDesk is what GetHelpDeskSearchResults reads
                // its rows from.
                SearchHandler search = helpDesk.SearchHelpDesk(session, terms);
                Assert.Equal(new[] { summary }, Summaries(helpDesk.GetHelpDeskSearchResults(session, search)));
            }
        }

        [Fact]
        public void IncidentSearchFindsIncidentsOnly()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                CreateWorkOrders(helpDesk, session);
                // The general search returns the assignment Printer tray along with the incident
                // Printer jams, in that order; Pale prints does not match printer.
                Assert.Equal(new[] { "Printer tray", "Printer jams" },
                    Summaries(helpDesk.GetHelpDeskSearchResults(session, helpDesk.SearchHelpDesk(session, "printer"))));

                // Searching incidents with the same term drops the assignment, leaving one row of
                // type 0.
                SearchHandler search = helpDesk.SearchIncidents(session, "printer");
                DataTable incidents = helpDesk.GetIncidentSearchResults(session, search).Tables[0];
                Assert.Equal(0, (int)incidents.Rows.Cast<DataRow>().Single()["WorkOrderTypeId"]);
            }
        }

        [Fact]
        public void SearchThatMatchesNothingReturnsNoRows()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                CreateWorkOrders(helpDesk, session);
                // When nothing matches, both searches still return a first table, and it has no
                // rows.
                Assert.Empty(helpDesk.GetHelpDeskSearchResults(session, helpDesk.SearchHelpDesk(session, "unicorn")).Tables[0].Rows);
                Assert.Empty(helpDesk.GetIncidentSearchResults(session, helpDesk.SearchIncidents(session, "unicorn")).Tables[0].Rows);
            }
        }

        [Fact]
        public void TaskBrowseViewsArePagedFilteredAndOrdered()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                CreateWorkOrders(helpDesk, session);
                // Five incidents plus one assignment.
                Assert.Equal(6, helpDesk.GetTaskBrowseViewCount(session));

                // Type 0 keeps the five incidents and drops the assignment.
                IList incidents = new[] { Parameter.Equal("WorkOrderTypeId", 0) };
                IList bySummary = new[] { new Order("Summary", "Descending") };
                // Sorted by summary in descending order, the incidents are Printer jams, Password
                // reset, Pale prints, Laptop will not boot and Broken screen; this call returns
                // the third and fourth.
                IList page = helpDesk.GetTaskBrowseViews(session, incidents, bySummary, 2, 2);
                Assert.Equal(new[] { "Pale prints", "Laptop will not boot" }, page.Cast<TaskBrowseView>().Select(v => v.Summary).ToArray());
                // The browse view shows the technician's full name, while the search matched the
                // login name.
                Assert.Equal("Hannah Miller", ((TaskBrowseView)page[1]).Technician);

                // With 4 in place of the last argument, the requested page lies past the fifth row
                // and is empty.
                Assert.Empty(helpDesk.GetTaskBrowseViews(session, incidents, bySummary, 2, 4));
            }
        }

        // Five incidents, each found through another table, and an assignment under the first.
        private static void CreateWorkOrders(BrariVan.Business.HelpDesk.HelpDesk helpDesk, DBSession session)
        {
            // The laptop incident is assigned to this technician by full name; hmiller is the term
            // that must find it.
            session.Execute("INSERT INTO WORKSTAT (NAME, LOGINNAME) VALUES ('Hannah Miller', 'hmiller')");
            session.Execute("INSERT INTO TIUSER (FULLNAME) VALUES ('Robert Brown')");
            // The requestor is linked by the generated user id, read back by name.
            int userId = Convert.ToInt32(session.Scalar("SELECT USERID FROM TIUSER WHERE FULLNAME = 'Robert Brown'"));
            WorkOrderStatus waiting = helpDesk.CreateWorkOrderStatus(session, new WorkOrderStatus { Name = "Waiting for parts" });

            Incident printer = new Incident { Summary = "Printer jams" };
            helpDesk.PersistWorkOrder(session, printer);
            Incident pale = new Incident { Summary = "Pale prints" };
            // Only the note holds the word toner.
            pale.TechnicianNotes.Add(new TechnicianWorkOrderNote { Text = "Replaced the toner." });
            helpDesk.PersistWorkOrder(session, pale);
            helpDesk.PersistWorkOrder(session, new Incident { Summary = "Laptop will not boot", AssignedTechnician = new TechnicianInfo("Hannah Miller") });
            helpDesk.PersistWorkOrder(session, new Incident { Summary = "Password reset", RequestorUserId = userId });
            helpDesk.PersistWorkOrder(session, new Incident { Summary = "Broken screen", Status = waiting });
            // Saving the printer incident first gives it the id that the assignment names as its
            // parent.
            helpDesk.PersistWorkOrder(session, new Assignment { Summary = "Printer tray", ParentIncidentId = printer.Id });
        }

        private static string[] Summaries(DataSet results)
        {
            // Reads SUMMARY from the first table in row order, so the assertions also check order.
            return results.Tables[0].Rows.Cast<DataRow>().Select(r => (string)r["SUMMARY"]).ToArray();
        }
    }
}
