/*
 * Builds and saves the assignments that belong to an incident, and turns an incoming email into a
 * policy query. CreateIncidentTemplateAssignments makes one assignment per assignment template of
 * an incident template and queues it in the incident's PendingAssignments without saving it.
 * PersistPendingAssignments saves the incident and then, for each queued assignment, links it to
 * the incident, re-checks policy matching, saves it, and applies a change management policy if one
 * is found. GetPolicyQuery turns an email message into an ordered list of match criteria built
 * from its recipients, its subject and the sender's user record.
 */
using System;
using System.Collections.Generic;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.ChangeManagement;
using BrariVan.Core.BOM.Common;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.HelpDesk.Report;
using BrariVan.Core.BOM.Inventory;
using BrariVan.Core.BOM.Logging;
using BrariVan.Core.BOM.Notification;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.DAO;
using BrariVan.Core.DAO.Administration;
using BrariVan.Core.DAO.ChangeManagement;
using BrariVan.Core.DAO.Common;
using BrariVan.Core.DAO.HelpDesk;
using BrariVan.Core.DAO.Inventory;
using BrariVan.Core.DAO.SystemNotification;
using BrariVan.Core.DataAccess;
using BrariVan.Core.FileStorage;
using BrariVan.Core.Rules;
using BrariVan.Core.Search;
using BrariVan.Core.SystemHealth;
using BrariVan.Core.SystemNotification;
using BrariVan.Framework.Component;
using BrariVan.Framework.Cache;
using BrariVan.Utility.Common;
using BrariVan.Utility.Filter;
using BrariVan.Utility.URI;
using BrariVan.Business.ChangeManagement;
using BrariVan.Business.Administration;
using BrariVan.Core.SessionManagement;
using BrariVan.Core.SystemLog;
using BrariVan.Core.Security;
using System.Transactions;
using DBConnectionManager = BrariVan.Core.DataAccess.ConnectionManager;
using PasswordEncryptor = BrariVan.Utility.Encryption.PasswordEncryptor;
using BrariVan.Core.SessionManagement.Data;
using BrariVan.Core.Credential;
using BrariVan.Utility.Encryption;

namespace BrariVan.Business.HelpDesk.HelpDeskImpl
{
    internal sealed partial class HelpDeskImpl : HelpDesk
    {
        public override void PersistPendingAssignments(DBSession session, Incident lockedIncident)
        {
            // The incident is saved before the loop, so the Id it carries after saving is what
            // each assignment receives as its ParentIncidentId.
            IncidentDAO.Instance().Persist(session, lockedIncident);
            foreach (Assignment assignment in lockedIncident.PendingAssignments)
            {
                // The parent link is set before policy matching and before the assignment is
                // saved, so both steps see an assignment that already points at its incident.
                assignment.ParentIncidentId = lockedIncident.Id;
                //  Since assignments are created first then incidents linked to those assignments we have to 
                //  compare on policy/assignment basis and change the policy if required.
                HandlePolicyMatchingCriteriaChanged(session, assignment);
                // The assignment is saved before the change management lookup, so any policy is
                // found for, and applied to, an assignment that is already stored in this session.
                AssignmentDAO.Instance().Persist(session, assignment);
                ChangeManagementPolicy changeManagementPolicy = default(ChangeManagementPolicy);
                // A separate ChangeManagement instance is taken from the session credentials for
                // each assignment and disposed at the end of the block; ApplyChangeManagmentPolicy
                // opens one more of its own.
                using (ChangeManagement.ChangeManagement changeManagement = ChangeManagementFactory.GetInstance(session.Credentials))
                {
                    // When TryGetPolicy returns false, the assignment stays exactly as it was
                    // saved above.
                    if (changeManagement.TryGetPolicy(session, assignment, out changeManagementPolicy))
                    {
                        ApplyChangeManagmentPolicy(session, assignment, changeManagementPolicy);
                    }
                }
            }
        }

        private void CreateIncidentTemplateAssignments(DBSession session, Incident lockedIncident, IncidentTemplate incidentTemplate, TechnicianInfo loggedInTechnician)
        {
            // Only these three arguments are checked; loggedInTechnician is not checked but is
            // read below for note cloning and attachment authorship.
            ValueUtility.AssertNotNullObject("session", session);
            ValueUtility.AssertNotNullObject("lockedIncident", lockedIncident);
            ValueUtility.AssertNotNullObject("incidentTemplate", incidentTemplate);
            // Retrieve all available assignment templates
            AssignmentTemplateCollection assignmentTemplateCollection =
                AssignmentTemplateDAO.Instance().FindAllAssignmentTemplates(session, incidentTemplate.Id);
            // A null or empty template collection returns early, leaving PendingAssignments
            // unchanged.
            if (assignmentTemplateCollection == null || assignmentTemplateCollection.Count == 0)
            {
                return;
            }
            // Process each assignment template separately
            foreach (AssignmentTemplate assignmentTemplate in assignmentTemplateCollection)
            {
                // The result of BuildWorkOrder is cast back to Assignment. The copies below index
                // line item 0 and fixed user-defined field slots on both this object and the
                // template, so both must already hold those entries or the indexing throws.
                Assignment assignment = (Assignment)BuildWorkOrder(new Assignment(), null, true);
                assignment.Summary = assignmentTemplate.Summary;
                assignment.Type = assignmentTemplate.Type;
                assignment.SubType = assignmentTemplate.SubType;
                assignment.Category = assignmentTemplate.Category;
                assignment.Priority = assignmentTemplate.Priority;
                assignment.Status = assignmentTemplate.Status;
                assignment.Requestor.User = assignmentTemplate.Requestor.User;
                assignment.Requestor.Phone.Number = assignmentTemplate.Requestor.Phone.Number;
                assignment.Invoice.LineItems[0].Charge = assignmentTemplate.Invoice.LineItems[0].Charge;
                assignment.Invoice.LineItems[0].Hours = assignmentTemplate.Invoice.LineItems[0].Hours;
                assignment.Invoice.LineItems[0].Department = assignmentTemplate.Invoice.LineItems[0].Department;
                assignment.Invoice.LineItems[0].DepartmentNumber = assignmentTemplate.Invoice.LineItems[0].DepartmentNumber;
                assignment.Invoice.LineItems[0].Location = assignmentTemplate.Invoice.LineItems[0].Location;
                foreach (TechnicianWorkOrderNote technicianWorkOrderNote in assignmentTemplate.TechnicianNotes)
                {
                    // Each note is added as the object returned by CloneForTemplateApplication for
                    // the logged-in technician; the as-cast adds null if the clone is not of the
                    // matching note type.
                    assignment.TechnicianNotes.Add(technicianWorkOrderNote.CloneForTemplateApplication(true, true, loggedInTechnician) as TechnicianWorkOrderNote);
                }
                foreach (IssueDescriptionWorkOrderNote issueDescriptionWorkOrderNote in assignmentTemplate.IssueDescriptionNotes)
                {
                    assignment.IssueDescriptionNotes.Add(issueDescriptionWorkOrderNote.CloneForTemplateApplication(true, true, loggedInTechnician) as IssueDescriptionWorkOrderNote);
                }
                foreach (ResolutionWorkOrderNote resolutionWorkOrderNote in assignmentTemplate.ResolutionNotes)
                {
                    assignment.ResolutionNotes.Add(resolutionWorkOrderNote.CloneForTemplateApplication(true, true, loggedInTechnician) as ResolutionWorkOrderNote);
                }
                #region Set the User Defined fields to the values provided in the assignment template
                // Fields are copied slot by slot: six ticket, four assignment, one invoice, one
                // workaround and eight pending slots. Any slot beyond these counts is not copied
                // from the template.
                assignment.UserDefinedFields[UserDefinedFieldType.TICKET][0].Value = assignmentTemplate.UserDefinedFields[UserDefinedFieldType.TICKET][0].Value;
                assignment.UserDefinedFields[UserDefinedFieldType.TICKET][1].Value = assignmentTemplate.UserDefinedFields[UserDefinedFieldType.TICKET][1].Value;
                assignment.UserDefinedFields[UserDefinedFieldType.TICKET][2].Value = assignmentTemplate.UserDefinedFields[UserDefinedFieldType.TICKET][2].Value;
                assignment.UserDefinedFields[UserDefinedFieldType.TICKET][3].Value = assignmentTemplate.UserDefinedFields[UserDefinedFieldType.TICKET][3].Value;
                assignment.UserDefinedFields[UserDefinedFieldType.TICKET][4].Value = assignmentTemplate.UserDefinedFields[UserDefinedFieldType.TICKET][4].Value;
                assignment.UserDefinedFields[UserDefinedFieldType.TICKET][5].Value = assignmentTemplate.UserDefinedFields[UserDefinedFieldType.TICKET][5].Value;
                assignment.UserDefinedFields[UserDefinedFieldType.ASSIGNMENT][0].Value = assignmentTemplate.UserDefinedFields[UserDefinedFieldType.ASSIGNMENT][0].Value;
                assignment.UserDefinedFields[UserDefinedFieldType.ASSIGNMENT][1].Value = assignmentTemplate.UserDefinedFields[UserDefinedFieldType.ASSIGNMENT][1].Value;
                assignment.UserDefinedFields[UserDefinedFieldType.ASSIGNMENT][2].Value = assignmentTemplate.UserDefinedFields[UserDefinedFieldType.ASSIGNMENT][2].Value;
                assignment.UserDefinedFields[UserDefinedFieldType.ASSIGNMENT][3].Value = assignmentTemplate.UserDefinedFields[UserDefinedFieldType.ASSIGNMENT][3].Value;
                assignment.UserDefinedFields[UserDefinedFieldType.INVOICE][0].Value = assignmentTemplate.UserDefinedFields[UserDefinedFieldType.INVOICE][0].Value;
                assignment.UserDefinedFields[UserDefinedFieldType.WORKAROUND][0].Value = assignmentTemplate.UserDefinedFields[UserDefinedFieldType.WORKAROUND][0].Value;
                assignment.UserDefinedFields[UserDefinedFieldType.PENDING][0].Value = assignmentTemplate.UserDefinedFields[UserDefinedFieldType.PENDING][0].Value;
                assignment.UserDefinedFields[UserDefinedFieldType.PENDING][1].Value = assignmentTemplate.UserDefinedFields[UserDefinedFieldType.PENDING][1].Value;
                assignment.UserDefinedFields[UserDefinedFieldType.PENDING][2].Value = assignmentTemplate.UserDefinedFields[UserDefinedFieldType.PENDING][2].Value;
                assignment.UserDefinedFields[UserDefinedFieldType.PENDING][3].Value = assignmentTemplate.UserDefinedFields[UserDefinedFieldType.PENDING][3].Value;
                assignment.UserDefinedFields[UserDefinedFieldType.PENDING][4].Value = assignmentTemplate.UserDefinedFields[UserDefinedFieldType.PENDING][4].Value;
                assignment.UserDefinedFields[UserDefinedFieldType.PENDING][5].Value = assignmentTemplate.UserDefinedFields[UserDefinedFieldType.PENDING][5].Value;
                assignment.UserDefinedFields[UserDefinedFieldType.PENDING][6].Value = assignmentTemplate.UserDefinedFields[UserDefinedFieldType.PENDING][6].Value;
                assignment.UserDefinedFields[UserDefinedFieldType.PENDING][7].Value = assignmentTemplate.UserDefinedFields[UserDefinedFieldType.PENDING][7].Value;
                #endregion
                #region Loop through all the Attachments to be added to the assignment.  
                foreach (WorkOrderAttachment assignmentTemplateAttachment in assignmentTemplate.Attachments)
                {
                    // Only attachment metadata is created here. IsCopied and CopyFromURI record
                    // the template attachment's URI as the source, and the file content itself is
                    // not touched in this loop.
                    WorkOrderAttachment assignmentAttachment = new WorkOrderAttachment();
                    assignmentAttachment.Size = assignmentTemplateAttachment.Size;
                    assignmentAttachment.Name = assignmentTemplateAttachment.Name;
                    // LastModifiedDate and CreationDate come from two separate DateTime.Now calls
                    // in local time, so they can differ by a few ticks.
                    assignmentAttachment.LastModifiedDate = DateTime.Now;
                    assignmentAttachment.LastModifiedBy = loggedInTechnician.Name;
                    assignmentAttachment.CreatedBy = loggedInTechnician.Name;
                    assignmentAttachment.CreationDate = DateTime.Now;
                    assignmentAttachment.IsCopied = true;
                    assignmentAttachment.CopyFromURI = assignmentTemplateAttachment.URI;
                    assignment.Attachments.Add(assignmentAttachment);
                }
                #endregion
                // The incident's requestor is used only when the template left the user null; a
                // user set on the template wins.
                if (assignment.Requestor.User == null)
                {
                    assignment.Requestor.User = lockedIncident.Requestor.User;
                }
                // The same fallback applies to the phone number, but only for null: an empty
                // string copied from the template is kept.
                if (assignment.Requestor.Phone.Number == null)
                {
                    assignment.Requestor.Phone.Number = lockedIncident.Requestor.Phone.Number;
                }
                // Unlike the requestor, these fields always come from the incident or the
                // logged-in technician, whatever the template holds.
                assignment.AssetId = lockedIncident.AssetId;
                assignment.AssignedTechnician = loggedInTechnician;
                assignment.ExpectedCompletionDate = lockedIncident.ExpectedCompletionDate;
                // CreatedBy and LastModifiedBy receive the same technician through one chained
                // assignment.
                assignment.CreatedBy = assignment.LastModifiedBy = loggedInTechnician;
                // The assignment is only queued here; saving it and linking it to the incident
                // happen when PersistPendingAssignments walks PendingAssignments.
                lockedIncident.PendingAssignments.Add(assignment);
            }
        }

        /// <summary>
        /// Opens its own ChangeManagement instance from the session credentials, applies the given
        /// policy to the assignment, and disposes the instance when the using block ends.
        /// </summary>
        private void ApplyChangeManagmentPolicy(DBSession dbSession, Assignment assignment, ChangeManagementPolicy changeManagementPolicy)
        {
            using (ChangeManagement.ChangeManagement changeManagement = ChangeManagementFactory.GetInstance(dbSession.Credentials))
            {
                changeManagement.ApplyPolicy(dbSession, assignment, changeManagementPolicy);
            }
        }

        /// <summary>
        /// Builds five match criteria from the message and wraps them in a PolicyQuery. Values that
        /// cannot be found are still included, as elements that carry only a field name.
        /// </summary>
        private PolicyQuery GetPolicyQuery(DBSession session, Message message)
        {
            IList<MatchCriteriaElement> matchCriteriaElementCollection = new List<MatchCriteriaElement>();
            // All recipient addresses are joined into one delimited string, so a single email
            // address element covers every recipient.
            string delimitedEmailAddresses = GetDelimitedEmailAddresses(message);
            MatchCriteriaElement toAddressMatchCriteriaElement = new EmailAddressMatchCriteriaElement("ToAddress", true, delimitedEmailAddresses);
            // The subject is placed in a regular expression element rather than an exact one.
            MatchCriteriaElement subjectMatchCriteriaElement = new RegExMatchCriteriaElement("Subject", true, message.Subject);
            MatchCriteriaElement requestorMatchCriteriaElement = null;
            MatchCriteriaElement requestorDepartmentMatchCriteriaElement = null;
            MatchCriteriaElement requestorLocationMatchCriteriaElement = null;
            // The sender's address is the only key used to find a requestor; the result's Count is
            // read directly, so a null collection is not handled here.
            UserCollection userCollection = UserDAO.Instance().FindByEmailAddress(session, message.FromAddress.Address);
            // With no matching user, the requestor, department and location elements are built
            // from the field name alone, with no value to compare.
            if (userCollection.Count == 0)
            {
                requestorMatchCriteriaElement = new ExactMatchCriteriaElement("Requestor");
                requestorDepartmentMatchCriteriaElement = new ExactMatchCriteriaElement("RequestorDepartment");
                requestorLocationMatchCriteriaElement = new ExactMatchCriteriaElement("RequestorLocation");
            }
            else
            {
                // When several users share the sender's address, only the first one returned
                // supplies the requestor, department and location values.
                User requestor = userCollection[0];
                requestorMatchCriteriaElement = new ExactMatchCriteriaElement("Requestor", true, requestor.FullName);
                // A user with no department gets a name-only department element instead of a
                // dereference of null.
                if (requestor.Department == null)
                {
                    requestorDepartmentMatchCriteriaElement = new ExactMatchCriteriaElement("RequestorDepartment");
                }
                else
                {
                    requestorDepartmentMatchCriteriaElement = new ExactMatchCriteriaElement("RequestorDepartment", true, requestor.Department.Name);
                }
                // Location follows the same null rule as department.
                if (requestor.Location == null)
                {
                    requestorLocationMatchCriteriaElement = new ExactMatchCriteriaElement("RequestorLocation");
                }
                else
                {
                    requestorLocationMatchCriteriaElement = new ExactMatchCriteriaElement("RequestorLocation", true, requestor.Location.Name);
                }
            }
            // Always do in reverse order for performance reason
            matchCriteriaElementCollection.Add(requestorLocationMatchCriteriaElement);
            matchCriteriaElementCollection.Add(requestorDepartmentMatchCriteriaElement);
            matchCriteriaElementCollection.Add(requestorMatchCriteriaElement);
            matchCriteriaElementCollection.Add(subjectMatchCriteriaElement);
            matchCriteriaElementCollection.Add(toAddressMatchCriteriaElement);
            // The list always holds five elements, in this order: location, department, requestor,
            // subject, recipient addresses.
            return new PolicyQuery(matchCriteriaElementCollection);
        }
    }
}
