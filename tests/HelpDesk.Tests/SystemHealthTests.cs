/*
 * Tests the help desk's reaction when a system health item turns to Error. An incident is raised
 * only when generation is enabled and the item was not already in Error. The incident takes its
 * summary, description note, policy, technician and rate from the item, the settings and the saved
 * records. The Report helper reads back the newest work order to find what was created. The
 * settings written in the constructor are process-wide, so disposal resets them.
 */
using System;
using System.Data;
using System.Linq;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.SystemHealth;
using BrariVan.Core.Configuration;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Localization;
using Xunit;

namespace HelpDesk.Tests
{
    public class SystemHealthTests : TestDatabase, IDisposable
    {
        /// <summary>
        /// One shared item that is already in Error; Report passes only the old status, so the
        /// cases differ only in that value.
        /// </summary>
        private static readonly HealthItem Disk = new HealthItem
        {
            Name = "DiskSpace", LocalizedName = new LocalizedStringWithNoSubstitutions("Disk space"),
            StatusDescription = new LocalizedStringWithNoSubstitutions("The disk is full"), StatusType = HealthStatusType.Error
        };

        public SystemHealthTests()
        {
            // xUnit makes a new instance for each test, so every test starts with generation on
            // and a technician configured, and single tests override these.
            SystemSettings.Set("SystemHealth/WorkOrderGenerationEnabled", "true");
            SystemSettings.Set("SystemHealth/WorkOrderTechnician", "Harry");
        }

        /// <summary>
        /// Because the class lists IDisposable again, xUnit calls this explicit version, which
        /// clears both settings before the inherited Dispose deletes the folder.
        /// </summary>
        void IDisposable.Dispose()
        {
            SystemSettings.Set("SystemHealth/WorkOrderGenerationEnabled", null);
            SystemSettings.Set("SystemHealth/WorkOrderTechnician", null);
            Dispose();
        }

        /// <summary>Reports the item's change from oldStatus to Error; the incident it made, or null.</summary>
        private Incident Report(HealthStatusType oldStatus)
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                helpDesk.HandleHealthItemStatusChanged(session, Disk, oldStatus);
                // MAX over an empty table gives DBNull, so a null result means no work order
                // exists; in a fresh database any row comes from the call above.
                object id = session.Scalar("SELECT MAX(WOID) FROM TASKS");
                return id is DBNull ? null : helpDesk.GetIncident(session, Convert.ToInt32(id));
            }
        }

        [Fact]
        public void ItemTurningToErrorCreatesAnIncident()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                // The incident is expected to pick up this technician and its rate of 50 through
                // the technician setting.
                session.Save(new Technician { Name = "Harry", Rate = 50 });
                WorkOrderLifecyclePolicy policy = new WorkOrderLifecyclePolicy { Name = "Everything", RequiredTimeToResolution = TimeSpan.FromHours(2) };
                helpDesk.PersistWorkOrderLifecyclePolicy(session, policy);

                Incident incident = Report(HealthStatusType.OK);
                Assert.Equal("The disk is full", incident.Summary);
                Assert.Equal("The system health item \"Disk space\" reported an error: The disk is full\nMore information: https://support.example.com/healthitems/DiskSpace",
                    Assert.Single(incident.IssueDescriptionNotes).Text);
                Assert.Equal(policy.Id, incident.PolicyId);
                Assert.NotNull(incident.PolicyDueDate);
                Assert.Equal("Harry", incident.AssignedTechnician.Name);
                Assert.Equal(50, incident.LineItemRate);
                Assert.Contains(session.Select("SELECT MESSAGE FROM SystemLog").Rows.Cast<DataRow>(), r => ((string)r[0]).Contains("Work order " + incident.Id + " was created"));
            }
        }

        [Fact]
        public void NothingIsCreatedWhenGenerationIsDisabledOrTheItemWasInError()
        {
            // An old status of Error is no change, so nothing is created even with generation
            // enabled.
            Assert.Null(Report(HealthStatusType.Error));
            SystemSettings.Set("SystemHealth/WorkOrderGenerationEnabled", "false");
            Assert.Null(Report(HealthStatusType.Warning));
        }

        [Fact]
        public void WithoutAConfiguredTechnicianTheDefaultOneIsAssigned()
        {
            // With the setting cleared, the update gives a field-metadata row a default value,
            // which the assertion expects to become the assigned technician.
            SystemSettings.Set("SystemHealth/WorkOrderTechnician", null);
            using (DBSession session = Session())
                session.Execute("UPDATE FIELDMETADATA SET DEFAULTVALUE = 'Administrator' WHERE METADATAID = 1251");
            Assert.Equal("Administrator", Report(HealthStatusType.Warning).AssignedTechnician.Name);
        }
    }
}
