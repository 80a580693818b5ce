/*
 * Defines the help desk's error codes, its exception hierarchy and the names of the operations
 * whose rights are checked. Each HelpDeskErrorCode is a static singleton pairing a name with a
 * numeric id. These codes are passed, with optional arguments, into the exception constructors.
 * HelpDeskException is the base of every other exception here, and each subclass only forwards its
 * arguments to a HelpDeskException constructor, so catching HelpDeskException covers them all.
 * HelpDeskSecurableOperations holds one shared SecurableOperation per guarded operation.
 */
using System;
using BrariVan.Core.Security;
using BrariVan.Framework.ErrorHandling;

namespace BrariVan.Business.HelpDesk
{
    /// <summary>Error codes of the help desk component (ids 4000-4999).</summary>
    public class HelpDeskErrorCode : ErrorCode
    {
        /// <summary>
        /// Ids run from 4001 to 4027 in listing order, one step apart, so a new code takes the next
        /// free id, 4028, inside the 4000-4999 range; nothing here stops two codes from sharing an
        /// id.
        /// </summary>
        public static readonly HelpDeskErrorCode AssignWorkOrderToAssignmentError = new HelpDeskErrorCode("AssignWorkOrderToAssignmentError", 4001);
        public static readonly HelpDeskErrorCode AssignWorkOrderToItselfError = new HelpDeskErrorCode("AssignWorkOrderToItselfError", 4002);
        public static readonly HelpDeskErrorCode AssignmentCouldNotBeLockedError = new HelpDeskErrorCode("AssignmentCouldNotBeLockedError", 4003);
        public static readonly HelpDeskErrorCode AssignmentCouldNotBeReopenedError = new HelpDeskErrorCode("AssignmentCouldNotBeReopenedError", 4004);
        public static readonly HelpDeskErrorCode CategoryInfoObjectsError = new HelpDeskErrorCode("CategoryInfoObjectsError", 4005);
        public static readonly HelpDeskErrorCode CopyWorkOrderError = new HelpDeskErrorCode("CopyWorkOrderError", 4006);
        public static readonly HelpDeskErrorCode DeleteDefaultEmailRequestPolicyError = new HelpDeskErrorCode("DeleteDefaultEmailRequestPolicyError", 4007);
        /// <summary>
        /// DeleteWorkOrderType, PersistWorkOrder and UnexpectedBatchWorkOrderDeleteRowCount have no
        /// Error suffix, but as everywhere else the name string equals the field name, so a lookup
        /// by name must use it exactly as written.
        /// </summary>
        public static readonly HelpDeskErrorCode DeleteWorkOrderType = new HelpDeskErrorCode("DeleteWorkOrderType", 4008);
        public static readonly HelpDeskErrorCode IncidentCouldNotBeLockedError = new HelpDeskErrorCode("IncidentCouldNotBeLockedError", 4009);
        public static readonly HelpDeskErrorCode IncidentHasAssignmentsError = new HelpDeskErrorCode("IncidentHasAssignmentsError", 4010);
        public static readonly HelpDeskErrorCode InvalidClosedWorkOrderStatusError = new HelpDeskErrorCode("InvalidClosedWorkOrderStatusError", 4011);
        public static readonly HelpDeskErrorCode InvalidOpenWorkOrderStatusError = new HelpDeskErrorCode("InvalidOpenWorkOrderStatusError", 4012);
        public static readonly HelpDeskErrorCode InvalidRowCountWhenUpdatingAssignmentRecordError = new HelpDeskErrorCode("InvalidRowCountWhenUpdatingAssignmentRecordError", 4013);
        public static readonly HelpDeskErrorCode InvalidRowCountWhenUpdatingIncidentRecordError = new HelpDeskErrorCode("InvalidRowCountWhenUpdatingIncidentRecordError", 4014);
        public static readonly HelpDeskErrorCode NoEmailRequestPolicyMatchedError = new HelpDeskErrorCode("NoEmailRequestPolicyMatchedError", 4015);
        public static readonly HelpDeskErrorCode NoKnowledgeBaseLicenseError = new HelpDeskErrorCode("NoKnowledgeBaseLicenseError", 4016);
        public static readonly HelpDeskErrorCode ParentIncidentContainsMultipleOpenAssignmentsError = new HelpDeskErrorCode("ParentIncidentContainsMultipleOpenAssignmentsError", 4017);
        public static readonly HelpDeskErrorCode ParentIncidentLockingError = new HelpDeskErrorCode("ParentIncidentLockingError", 4018);
        public static readonly HelpDeskErrorCode ParentTypeInfoObjectsError = new HelpDeskErrorCode("ParentTypeInfoObjectsError", 4019);
        public static readonly HelpDeskErrorCode PersistWorkOrder = new HelpDeskErrorCode("PersistWorkOrder", 4020);
        public static readonly HelpDeskErrorCode SubTypeInfoObjectsError = new HelpDeskErrorCode("SubTypeInfoObjectsError", 4021);
        public static readonly HelpDeskErrorCode UnexpectedBatchSolutionDeleteError = new HelpDeskErrorCode("UnexpectedBatchSolutionDeleteError", 4022);
        public static readonly HelpDeskErrorCode UnexpectedBatchTopicOrderDeleteError = new HelpDeskErrorCode("UnexpectedBatchTopicOrderDeleteError", 4023);
        public static readonly HelpDeskErrorCode UnexpectedBatchWorkOrderDeleteError = new HelpDeskErrorCode("UnexpectedBatchWorkOrderDeleteError", 4024);
        public static readonly HelpDeskErrorCode UnexpectedBatchWorkOrderDeleteRowCount = new HelpDeskErrorCode("UnexpectedBatchWorkOrderDeleteRowCount", 4025);
        public static readonly HelpDeskErrorCode WorkOrderModifyPermissionError = new HelpDeskErrorCode("WorkOrderModifyPermissionError", 4026);
        public static readonly HelpDeskErrorCode WorkOrderNotFoundError = new HelpDeskErrorCode("WorkOrderNotFoundError", 4027);

        /// <summary>
        /// Public, so other code can also create codes of this type; the name and id go to
        /// ErrorCode unchanged, and this constructor checks neither uniqueness nor range.
        /// </summary>
        public HelpDeskErrorCode(string name, int id)
            : base(name, id)
        {
        }
    }

    /// <summary>
    /// The help desk component's exception. HelpDeskLocal wraps every non-BaseException in one; the error code
    /// may be a HelpDeskErrorCode or any other ErrorCode (data access, component initialisation...).
    /// </summary>
    public class HelpDeskException : BaseException
    {
        /// <summary>
        /// Wraps any exception without an error code and reuses its message: an inner
        /// InvalidOperationException("Queue empty") gives the message "Queue empty", while a null
        /// inner gives "HelpDesk error" instead of failing on inner.Message.
        /// </summary>
        public HelpDeskException(Exception inner)
            : base(inner == null ? "HelpDesk error" : inner.Message, inner)
        {
        }

        /// <summary>
        /// Carries a code but no cause; args reach BaseException as given, and a call with no extra
        /// arguments passes an empty array, not null.
        /// </summary>
        public HelpDeskException(ErrorCode code, params object[] args)
            : base(code, args)
        {
        }

        /// <summary>
        /// Keeps both the cause and the code; among the types shown, only WorkOrderException chains
        /// to this overload.
        /// </summary>
        public HelpDeskException(Exception inner, ErrorCode code, params object[] args)
            : base(inner, code, args)
        {
        }
    }

    /// <summary>Thrown when a work order could not be persisted; the cause is the inner exception.</summary>
    public class WorkOrderException : HelpDeskException
    {
        /// <summary>
        /// Passes no args, so the base receives an empty args array; inner goes through as the
        /// cause, so the underlying persistence failure stays reachable.
        /// </summary>
        public WorkOrderException(Exception inner, ErrorCode code)
            : base(inner, code)
        {
        }
    }

    /// <summary>Thrown when a work order or its parent could not be locked.</summary>
    public class WorkOrderLockingException : HelpDeskException
    {
        /// <summary>
        /// Like the subclasses below, this type adds no state: code and args reach
        /// HelpDeskException unchanged, and it exists so that a catch block can tell a locking
        /// failure apart by its type.
        /// </summary>
        public WorkOrderLockingException(ErrorCode code, params object[] args)
            : base(code, args)
        {
        }
    }

    /// <summary>Thrown when a work order's status could not be changed.</summary>
    public class WorkOrderStatusChangeException : HelpDeskException
    {
        public WorkOrderStatusChangeException(ErrorCode code, params object[] args)
            : base(code, args)
        {
        }
    }

    /// <summary>Thrown when a work order could not be closed.</summary>
    public class CloseWorkOrderException : HelpDeskException
    {
        public CloseWorkOrderException(ErrorCode code, params object[] args)
            : base(code, args)
        {
        }
    }

    /// <summary>Thrown when an assignment could not be created.</summary>
    public class CreateAssignmentException : HelpDeskException
    {
        public CreateAssignmentException(ErrorCode code, params object[] args)
            : base(code, args)
        {
        }
    }

    /// <summary>Thrown when an incident could not be created.</summary>
    public class CreateIncidentException : HelpDeskException
    {
        public CreateIncidentException(ErrorCode code, params object[] args)
            : base(code, args)
        {
        }
    }

    /// <summary>Thrown when an incoming e-mail request could not be handled.</summary>
    public class EmailRequestException : HelpDeskException
    {
        /// <summary>
        /// Any ErrorCode is accepted; NoEmailRequestPolicyMatchedError is one listed code that fits
        /// here, but the constructor does not enforce a match.
        /// </summary>
        public EmailRequestException(ErrorCode code, params object[] args)
            : base(code, args)
        {
        }
    }

    /// <summary>The operations of the help desk that UserSecurity checks rights for.</summary>
    public static class HelpDeskSecurableOperations
    {
        /// <summary>
        /// Each operation's name equals its field name; because the fields are static readonly,
        /// every rights check shares one instance per operation.
        /// </summary>
        public static readonly SecurableOperation AddWorkOrder = new SecurableOperation("AddWorkOrder");
        public static readonly SecurableOperation ModifyWorkOrder = new SecurableOperation("ModifyWorkOrder");
        public static readonly SecurableOperation DeleteWorkOrder = new SecurableOperation("DeleteWorkOrder");
        public static readonly SecurableOperation DeleteTopic = new SecurableOperation("DeleteTopic");
    }
}
