/*
 * Walks one incident through the help desk API: it authenticates, creates and saves an incident,
 * adds a technician note and closes it. It then reads the incident back in a second, separate
 * database session and prints what was stored. The credentials from the first step feed every
 * later factory and session call.
 */
using System;
using BrariVan.Business.HelpDesk;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Security;

namespace BrariVan.Example
{
    /// <summary>
    /// A caller of the help desk: signs in, creates an incident, adds a note, closes it and prints it.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            SecurityCredentials credentials;
            using (Security security = SecurityFactory.GetInstance())
            {
                // Only the returned credentials are kept; the Security instance is disposed as
                // soon as this using block ends.
                credentials = security.Authenticate("admin", "admin");
            }

            using (HelpDesk helpDesk = HelpDeskFactory.GetInstance(credentials))
            {
                int incidentId;
                using (DBSession session = DBSession.OpenNew(credentials))
                using (session.Connect())
                {
                    TechnicianInfo technician = new TechnicianInfo(credentials.FullName);
                    // The cast assumes BuildWorkOrder hands back an Incident for an Incident
                    // input; anything else throws InvalidCastException here.
                    Incident incident = (Incident)helpDesk.BuildWorkOrder(new Incident(), technician);
                    incident.Summary = "The printer on the second floor does not print";
                    helpDesk.PersistWorkOrder(session, incident);

                    // The incident is reloaded with true as the third argument, the obtainLock
                    // form of GetIncident, before the note is added.
                    incident = helpDesk.GetIncident(session, incident.Id, true);
                    incident.AddNote(new TechnicianWorkOrderNote(credentials.PrincipalName) { Text = "Replaced the toner." });
                    helpDesk.PersistWorkOrder(session, incident);

                    helpDesk.CloseIncident(session, incident.Id, helpDesk.GetClosedWorkOrderStatus(session), DateTime.Now, technician, null);
                    session.SaveChanges();
                    // The id is copied out because incident goes out of scope when this session
                    // block ends.
                    incidentId = incident.Id;
                }

                // What was stored, read back in a new session.
                using (DBSession session = DBSession.OpenNew(credentials))
                using (session.Connect())
                {
                    Incident closed = helpDesk.GetIncident(session, incidentId);
                    Console.WriteLine("Incident {0}: {1}", closed.Id, closed.Summary);
                    Console.WriteLine("Status: {0}", closed.Status.Name);
                    foreach (WorkOrderNote note in closed.TechnicianNotes)
                    {
                        Console.WriteLine("Note by {0}: {1}", note.CreatedBy, note.Text);
                    }
                }
            }
        }
    }
}
