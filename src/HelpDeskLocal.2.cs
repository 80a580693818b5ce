/*
 * Each help desk operation here runs inside the same wrapper: start a trace, let the optional
 * Observer see the call beforehand, hand the real work to _interceptor, let the Observer see it
 * afterwards, then end the trace. Arguments are passed through unchanged, so any result a method
 * returns is exactly the interceptor's value. The order within each method is fixed: Pre hook,
 * interceptor, Post hook, TraceOut. A failure at any step skips the steps after it. Exceptions of
 * type BaseException leave unchanged, and any other exception leaves wrapped in a
 * HelpDeskException.
 */
#region Using Directives
using System;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Inventory;
using BrariVan.Core.BOM.SupportingEntities;
using BrariVan.Core.BOM.Tasking;
using BrariVan.Core.DataAccess;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;
#endregion

namespace BrariVan.Business.HelpDesk.HelpDeskImpl
{
   public sealed partial class HelpDeskLocal : HelpDesk
   {
      #region IHelpDesk Members
      /// <summary>
      /// Closes an assignment given by its id, with a Technician rather than a TechnicianInfo. The
      /// three CloseAssignment overloads differ only in how the assignment is identified (id or
      /// object) and in the technician type. Each one forwards its own argument set to the matching
      /// interceptor and observer overloads.
      /// </summary>
      public override void CloseAssignment(DBSession session, int assignmentId, WorkOrderStatus status, DateTime? enteredCompletionDate, Technician technician, WorkOrderNote note, bool closeParent)
      {
         // The try covers tracing and both hooks as well as the interceptor, so an exception
         // thrown by the Observer is handled exactly like one thrown by the interceptor.
         try
         {
            // The value TraceIn returns is kept so that TraceOut at the end of the try receives
            // the same one. It is scoped to the try, so neither catch block can reach it.
            Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

            // Observer is optional. When it is null, both hooks are skipped and only the
            // interceptor runs. The Pre hook runs before any work, so if it throws, the
            // interceptor is never called for this request.
            if (null != Observer)
               Observer.PreCloseAssignment(session,assignmentId,status,enteredCompletionDate,technician,note,closeParent);

            // All of the closing work happens in _interceptor. This method adds nothing to the
            // arguments: for example, closeParent and a null enteredCompletionDate reach it
            // exactly as the caller passed them.
            _interceptor.CloseAssignment(session,assignmentId,status,enteredCompletionDate,technician,note,closeParent);
            
            // This is reached only if the interceptor returned normally, so the Post hook runs
            // after completed work and never after a failed call.
            if (null != Observer)
               Observer.PostCloseAssignment(session,assignmentId,status,enteredCompletionDate,technician,note,closeParent);

            // TraceOut runs only on the success path. Any exception above jumps to the catch
            // blocks, so the trace is not closed for that call.
            Log.TraceOut(ServiceLoggingCategory, sw);
         }
         catch (BaseException)
         {
            // A bare throw keeps the original stack trace. Exceptions that are already a
            // BaseException, or derive from it, are not wrapped a second time.
            throw;
         }
         catch (Exception e)
         {
            // Any other exception is wrapped, with the original as the constructor argument. This
            // clause must follow the BaseException one, because C# rejects a general catch placed
            // before a more specific one.
            throw new HelpDeskException(e);
         }
      }

      /// <summary>
      /// Takes the assignment object instead of its id, together with a TechnicianInfo. The object
      /// is handed to the observer and the interceptor as given, without being looked up again by
      /// id here.
      /// </summary>
      public override void CloseAssignment(DBSession session, Assignment lockedAssignment, WorkOrderStatus status, DateTime? enteredCompletionDate, TechnicianInfo technicianInfo, WorkOrderNote note, bool closeParent)
      {
         try
         {
            Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

            // The arguments are in the same order and have the same types as in the interceptor
            // call, so the observer overload chosen matches the interceptor overload chosen.
            if (null != Observer)
               Observer.PreCloseAssignment(session,lockedAssignment,status,enteredCompletionDate,technicianInfo,note,closeParent);

            _interceptor.CloseAssignment(session,lockedAssignment,status,enteredCompletionDate,technicianInfo,note,closeParent);

            if (null != Observer)
               Observer.PostCloseAssignment(session,lockedAssignment,status,enteredCompletionDate,technicianInfo,note,closeParent);

            // Same rule as in the other overloads: an exception raised by the Post hook skips this
            // TraceOut too.
            Log.TraceOut(ServiceLoggingCategory, sw);
         }
         catch (BaseException)
         {
            // BaseException is rethrown unchanged, so callers see the same exception types from
            // every CloseAssignment overload.
            throw;
         }
         catch (Exception e)
         {
            throw new HelpDeskException(e);
         }
      }

      /// <summary>
      /// Differs from the first overload only in taking a TechnicianInfo. The compile-time type of
      /// the technician argument decides which of the two id-based overloads a caller gets.
      /// </summary>
      public override void CloseAssignment(DBSession session, int assignmentId, WorkOrderStatus status, DateTime? enteredCompletionDate, TechnicianInfo technicianInfo, WorkOrderNote note, bool closeParent)
      {
         try
         {
            Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

            if (null != Observer)
               Observer.PreCloseAssignment(session,assignmentId,status,enteredCompletionDate,technicianInfo,note,closeParent);

            _interceptor.CloseAssignment(session,assignmentId,status,enteredCompletionDate,technicianInfo,note,closeParent);

            if (null != Observer)
               Observer.PostCloseAssignment(session,assignmentId,status,enteredCompletionDate,technicianInfo,note,closeParent);

            Log.TraceOut(ServiceLoggingCategory, sw);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new HelpDeskException(e);
         }
      }

      /// <summary>
      /// Reopens an incident given as an object. Whatever reopenAssignments controls is decided
      /// inside the interceptor; this method only forwards it.
      /// </summary>
      public override void ReopenIncident(DBSession session, Incident lockedIncident, WorkOrderStatus status, WorkOrderNote note, bool reopenAssignments)
      {
          try
          {
              Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

              if (null != Observer)
                  Observer.PreReopenIncident(session, lockedIncident, status, note, reopenAssignments);

              // The status and note are passed unchecked, so a null note reaches the interceptor
              // and both hooks as is.
              _interceptor.ReopenIncident(session, lockedIncident, status, note, reopenAssignments);

              if (null != Observer)
                  Observer.PostReopenIncident(session, lockedIncident, status, note, reopenAssignments);

              Log.TraceOut(ServiceLoggingCategory, sw);
          }
          catch (BaseException)
          {
              throw;
          }
          catch (Exception e)
          {
              throw new HelpDeskException(e);
          }
      }

      /// <summary>
      /// Same as the object overload, but the incident is given by id. The observer gets the id
      /// too, not an incident object.
      /// </summary>
      public override void ReopenIncident(DBSession session, int incidentId, WorkOrderStatus status, WorkOrderNote note, bool reopenAssignments)
      {
          try
          {
              Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

              if (null != Observer)
                  Observer.PreReopenIncident(session, incidentId, status, note, reopenAssignments);

              _interceptor.ReopenIncident(session, incidentId, status, note, reopenAssignments);

              if (null != Observer)
                  Observer.PostReopenIncident(session, incidentId, status, note, reopenAssignments);

              Log.TraceOut(ServiceLoggingCategory, sw);
          }
          catch (BaseException)
          {
              throw;
          }
          catch (Exception e)
          {
              throw new HelpDeskException(e);
          }
      }

      /// <summary>
      /// Reopens one assignment given as an object. Unlike ReopenIncident, this takes no flag, so
      /// the only inputs are the assignment, status and note.
      /// </summary>
      public override void ReopenAssignment(DBSession session, Assignment lockedAssignment, WorkOrderStatus status, WorkOrderNote note)
      {
          try
          {
              Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

              if (null != Observer)
                  Observer.PreReopenAssignment(session, lockedAssignment, status, note);

              _interceptor.ReopenAssignment(session, lockedAssignment, status, note);

              if (null != Observer)
                  Observer.PostReopenAssignment(session, lockedAssignment, status, note);

              Log.TraceOut(ServiceLoggingCategory, sw);
          }
          catch (BaseException)
          {
              throw;
          }
          catch (Exception e)
          {
              throw new HelpDeskException(e);
          }
      }

      /// <summary>
      /// Id-based counterpart of the overload above, with the same ordering of hooks, work and
      /// tracing.
      /// </summary>
      public override void ReopenAssignment(DBSession session, int assignmentId, WorkOrderStatus status, WorkOrderNote note)
      {
          try
          {
              Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

              if (null != Observer)
                  Observer.PreReopenAssignment(session, assignmentId, status, note);

              _interceptor.ReopenAssignment(session, assignmentId, status, note);

              if (null != Observer)
                  Observer.PostReopenAssignment(session, assignmentId, status, note);

              Log.TraceOut(ServiceLoggingCategory, sw);
          }
          catch (BaseException)
          {
              throw;
          }
          catch (Exception e)
          {
              throw new HelpDeskException(e);
          }
      }

      /// <summary>
      /// Returns the interceptor's summary string unchanged. A null or empty result passes straight
      /// through without any check here.
      /// </summary>
      public override string GetAssignToIncidentSummary(DBSession session, int incidentId)
      {
         // Declared outside the try so it can be returned after it. The compiler accepts the
         // return because every catch path throws, so code only gets past the try with summary
         // assigned.
         string summary;
         try
         {
            Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

            if (null != Observer)
               Observer.PreGetAssignToIncidentSummary(session,incidentId);

            summary = _interceptor.GetAssignToIncidentSummary(session,incidentId);

            // The Post hook receives only the inputs, not the summary, so an observer can neither
            // see nor replace the string being returned.
            if (null != Observer)
               Observer.PostGetAssignToIncidentSummary(session,incidentId);

            Log.TraceOut(ServiceLoggingCategory, sw);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new HelpDeskException(e);
         }

         // Reached only when the interceptor and both hooks succeeded.
         return summary;
      }


      /// <summary>
      /// Hands the whole workOrderIds collection to the interceptor together with the parent
      /// incident id. An empty or null collection is not checked here and reaches the interceptor
      /// and the hooks as is.
      /// </summary>
      public override AssignToIncidentResult AssignToIncident(DBSession session, IdCollection workOrderIds, int parentIncidentId, TechnicianInfo technicianInfo)
      {
         AssignToIncidentResult retResult;
         try
         {
            Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

            if (null != Observer)
               Observer.PreAssignToIncident(session,workOrderIds,parentIncidentId,technicianInfo);

            // The interceptor's result object is returned as is. The Post hook below is given the
            // original arguments, not retResult.
            retResult = _interceptor.AssignToIncident(session,workOrderIds,parentIncidentId,technicianInfo);

            if (null != Observer)
               Observer.PostAssignToIncident(session,workOrderIds,parentIncidentId,technicianInfo);

            Log.TraceOut(ServiceLoggingCategory, sw);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new HelpDeskException(e);
         }
         // Every failure path above throws, so retResult is always assigned by the time control
         // gets here.
         return retResult;
      }

      /// <summary>
      /// Forwards both incidents to the interceptor, which produces the Assignment returned.
      /// parentIncident is passed even when null, since nothing here checks it.
      /// </summary>
      public override Assignment ConvertIncidentToAssignment(DBSession session, Incident lockedIncident, Incident parentIncident)
      {
         Assignment retAssignment;
         try
         {
            Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

            if (null != Observer)
               Observer.PreConvertIncidentToAssignment(session,lockedIncident,parentIncident);

            retAssignment = _interceptor.ConvertIncidentToAssignment(session,lockedIncident,parentIncident);
               
            // Called after retAssignment is set, but without it, so the observer cannot see the
            // new assignment through this hook.
            if (null != Observer)
               Observer.PostConvertIncidentToAssignment(session,lockedIncident,parentIncident);

            Log.TraceOut(ServiceLoggingCategory, sw);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new HelpDeskException(e);
         }
         return retAssignment;
      }

      /// <summary>
      /// Returns the Incident the interceptor builds from the given assignment. The observer hooks
      /// see only the assignment.
      /// </summary>
      public override Incident CreateIncidentFromAssignment(DBSession session, Assignment lockedAssignment)
      {
         Incident retIncident;
         try
         {
            Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

            if (null != Observer)
               Observer.PreCreateIncidentFromAssignment(session,lockedAssignment);

            retIncident = _interceptor.CreateIncidentFromAssignment(session,lockedAssignment);

            if (null != Observer)
               Observer.PostCreateIncidentFromAssignment(session,lockedAssignment);

            Log.TraceOut(ServiceLoggingCategory, sw);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new HelpDeskException(e);
         }
         return retIncident;
      }

      /// <summary>
      /// This is the only method here without a DBSession: the hooks and the interceptor receive
      /// just parentIncident.
      /// </summary>
      public override Assignment BuildAssignment(Incident parentIncident)
      {
         Assignment retAssignment;
         try
         {
            Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

            if (null != Observer)
               Observer.PreBuildAssignment(parentIncident);

            // The assignment comes entirely from the interceptor. This wrapper neither copies nor
            // alters it before returning it.
            retAssignment = _interceptor.BuildAssignment(parentIncident);

            if (null != Observer)
               Observer.PostBuildAssignment(parentIncident);

            Log.TraceOut(ServiceLoggingCategory,sw);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new HelpDeskException(e);
         }
         return retAssignment;
      }

      /// <summary>
      /// The template, the logged-in technician and applyAllTemplateFields all pass straight
      /// through. Which fields are applied is decided inside the interceptor.
      /// </summary>
      public override void ApplyIncidentTemplate(DBSession session, Incident lockedIncident, IncidentTemplate incidentTemplate, TechnicianInfo loggedInTechnician, bool applyAllTemplateFields)
      {
         try
         {
            Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

            if (null != Observer)
               Observer.PreApplyIncidentTemplate(session,lockedIncident,incidentTemplate,loggedInTechnician,applyAllTemplateFields);

            _interceptor.ApplyIncidentTemplate(session,lockedIncident,incidentTemplate,loggedInTechnician,applyAllTemplateFields);

            if (null != Observer)
               Observer.PostApplyIncidentTemplate(session,lockedIncident,incidentTemplate,loggedInTechnician,applyAllTemplateFields);

            Log.TraceOut(ServiceLoggingCategory, sw);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new HelpDeskException(e);
         }
      }

      /// <summary>
      /// Forwards the incident unchanged. What counts as pending, and how it is persisted, is left
      /// to the interceptor.
      /// </summary>
      public override void PersistPendingAssignments(DBSession session, Incident lockedIncident)
      {
         try
         {
            Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

            if (null != Observer)
               Observer.PrePersistPendingAssignments(session,lockedIncident);

            _interceptor.PersistPendingAssignments(session,lockedIncident);

            if (null != Observer)
               Observer.PostPersistPendingAssignments(session,lockedIncident);

            Log.TraceOut(ServiceLoggingCategory, sw);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new HelpDeskException(e);
         }
      }

      /// <summary>
      /// The first of two CalculateBilling overloads, taking an IWorkOrderPolicyFields. The second
      /// takes a WorkOrder. Each reaches the interceptor and observer overload with the same
      /// parameter types.
      /// </summary>
      public override void CalculateBilling(DBSession session, IWorkOrderPolicyFields workOrderPolicyFields)
      {
         try
         {
            Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

            if (null != Observer)
               Observer.PreCalculateBilling(session,workOrderPolicyFields);

            _interceptor.CalculateBilling(session,workOrderPolicyFields);

            if (null != Observer)
               Observer.PostCalculateBilling(session,workOrderPolicyFields);

            Log.TraceOut(ServiceLoggingCategory, sw);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new HelpDeskException(e);
         }
      }

      /// <summary>
      /// Work-order variant of CalculateBilling. The only difference from the overload above is the
      /// type of its second argument.
      /// </summary>
      public override void CalculateBilling(DBSession session, WorkOrder lockedWorkOrder)
      {
         try
         {
            Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

            if (null != Observer)
               Observer.PreCalculateBilling(session,lockedWorkOrder);

            _interceptor.CalculateBilling(session,lockedWorkOrder);

            if (null != Observer)
               Observer.PostCalculateBilling(session,lockedWorkOrder);

            Log.TraceOut(ServiceLoggingCategory, sw);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new HelpDeskException(e);
         }
      }

      /// <summary>
      /// Deletes a solution by id. A solution that does not exist is not detected here, so any
      /// error comes from the interceptor.
      /// </summary>
      public override void DeleteSolution(DBSession session, int solutionId)
      {
         try
         {
            Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);
            
            if (null != Observer)
               Observer.PreDeleteSolution(session,solutionId);

            _interceptor.DeleteSolution(session,solutionId);

            if (null != Observer)
               Observer.PostDeleteSolution(session,solutionId);

            Log.TraceOut(ServiceLoggingCategory, sw);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new HelpDeskException(e);
         }
      }

      /// <summary>
      /// Object-based counterpart of DeleteSolution. The Pre hook runs before the deletion, and the
      /// Post hook only after it succeeds.
      /// </summary>
      public override void DeleteSolution(DBSession session, Solution lockedSolution)
      {
         try
         {
            Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

            if (null != Observer)
               Observer.PreDeleteSolution(session,lockedSolution);

            _interceptor.DeleteSolution(session,lockedSolution);

            if (null != Observer)
               Observer.PostDeleteSolution(session,lockedSolution);

            Log.TraceOut(ServiceLoggingCategory, sw);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new HelpDeskException(e);
         }
      }

      /// <summary>
      /// Passes the work order to the interceptor when its requestor changes. The paired overload
      /// below accepts IWorkOrderPolicyFields instead.
      /// </summary>
      public override void HandleWorkOrderRequestorChanged(DBSession session, WorkOrder workOrder)
      {
         try
         {
            Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

            if (null != Observer)
               Observer.PreHandleWorkOrderRequestorChanged(session,workOrder);

            _interceptor.HandleWorkOrderRequestorChanged(session,workOrder);

            if (null != Observer)
               Observer.PostHandleWorkOrderRequestorChanged(session,workOrder);

            Log.TraceOut(ServiceLoggingCategory, sw);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new HelpDeskException(e);
         }
      }

      /// <summary>
      /// Same sequence as the WorkOrder overload, with the policy-fields object forwarded in its
      /// place.
      /// </summary>
      public override void HandleWorkOrderRequestorChanged(DBSession session, IWorkOrderPolicyFields workOrderPolicyFields)
      {
         try
         {
            Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

            if (null != Observer)
               Observer.PreHandleWorkOrderRequestorChanged(session,workOrderPolicyFields);

            _interceptor.HandleWorkOrderRequestorChanged(session,workOrderPolicyFields);

            if (null != Observer)
               Observer.PostHandleWorkOrderRequestorChanged(session,workOrderPolicyFields);

            Log.TraceOut(ServiceLoggingCategory, sw);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new HelpDeskException(e);
         }
      }

      /// <summary>
      /// Only a WorkOrder form of this handler exists here. It follows the same Pre, work, Post,
      /// TraceOut order.
      /// </summary>
      public override void HandleAssignedTechnicianChanged(DBSession session, WorkOrder workOrder)
      {
         try
         {
            Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

            if (null != Observer)
               Observer.PreHandleAssignedTechnicianChanged(session,workOrder);

            _interceptor.HandleAssignedTechnicianChanged(session,workOrder);

            if (null != Observer)
               Observer.PostHandleAssignedTechnicianChanged(session,workOrder);

            Log.TraceOut(ServiceLoggingCategory, sw);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new HelpDeskException(e);
         }
      }

      /// <summary>
      /// Forwards the hours change to the interceptor. No hours value is read or validated in this
      /// method.
      /// </summary>
      public override void HandleHoursChange(DBSession session, WorkOrder workOrder)
      {
         try
         {
            Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

            if (null != Observer)
               Observer.PreHandleHoursChange(session,workOrder);

            _interceptor.HandleHoursChange(session,workOrder);

            if (null != Observer)
               Observer.PostHandleHoursChange(session,workOrder);

            Log.TraceOut(ServiceLoggingCategory, sw);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new HelpDeskException(e);
         }
      }

      /// <summary>
      /// Billing-change handler for a work order. It is forwarded exactly like the others, with no
      /// result returned.
      /// </summary>
      public override void HandleAssignmentBillingChanged(DBSession session, WorkOrder workOrder)
      {
         try
         {
            Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

            if (null != Observer)
               Observer.PreHandleAssignmentBillingChanged(session,workOrder);

            _interceptor.HandleAssignmentBillingChanged(session,workOrder);

            if (null != Observer)
               Observer.PostHandleAssignmentBillingChanged(session,workOrder);

            Log.TraceOut(ServiceLoggingCategory, sw);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new HelpDeskException(e);
         }
      }

      /// <summary>
      /// WorkOrder form of the asset-change handler.
      /// </summary>
      public override void HandleWorkOrderAssetChanged(DBSession session, WorkOrder workOrder)
      {
         try
         {
            Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

            if (null != Observer)
               Observer.PreHandleWorkOrderAssetChanged(session,workOrder);

            _interceptor.HandleWorkOrderAssetChanged(session, workOrder);

            if (null != Observer)
               Observer.PostHandleWorkOrderAssetChanged(session,workOrder);

            Log.TraceOut(ServiceLoggingCategory, sw);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new HelpDeskException(e);
         }
      }

      /// <summary>
      /// IWorkOrderPolicyFields form of the asset-change handler. It matches the WorkOrder overload
      /// in every step except the argument type.
      /// </summary>
      public override void HandleWorkOrderAssetChanged(DBSession session, IWorkOrderPolicyFields workOrderPolicyFields)
      {
         try
         {
            Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

            if (null != Observer)
               Observer.PreHandleWorkOrderAssetChanged(session,workOrderPolicyFields);

            _interceptor.HandleWorkOrderAssetChanged(session,workOrderPolicyFields);

            if (null != Observer)
               Observer.PostHandleWorkOrderAssetChanged(session,workOrderPolicyFields);

            Log.TraceOut(ServiceLoggingCategory, sw);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new HelpDeskException(e);
         }
      }

      /// <summary>
      /// The new department and both lookup collections are passed in the same order to all three
      /// calls. Swapping departmentInfos and departmentNumberInfos would not compile, because their
      /// types differ.
      /// </summary>
      public override void HandleWorkOrderDepartmentChanged(DBSession session, WorkOrder workOrder, DepartmentInfo department, DepartmentInfoCollection departmentInfos, DepartmentNumberInfoCollection departmentNumberInfos)
      {
         try
         {
            Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

            if (null != Observer)
               Observer.PreHandleWorkOrderDepartmentChanged(session,workOrder,department,departmentInfos,departmentNumberInfos);

            _interceptor.HandleWorkOrderDepartmentChanged(session,workOrder,department,departmentInfos,departmentNumberInfos);

            if (null != Observer)
               Observer.PostHandleWorkOrderDepartmentChanged(session,workOrder,department,departmentInfos,departmentNumberInfos);

            Log.TraceOut(ServiceLoggingCategory, sw);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new HelpDeskException(e);
         }
      }

      /// <summary>
      /// Policy-fields form of the department handler. The department and both collections are
      /// forwarded exactly as in the WorkOrder overload.
      /// </summary>
      public override void HandleWorkOrderDepartmentChanged(DBSession session, IWorkOrderPolicyFields workOrderPolicyFields, DepartmentInfo department, DepartmentInfoCollection departmentInfos, DepartmentNumberInfoCollection departmentNumberInfos)
      {
         try
         {
            Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

            if (null != Observer)
               Observer.PreHandleWorkOrderDepartmentChanged(session, workOrderPolicyFields, department, departmentInfos, departmentNumberInfos);

            _interceptor.HandleWorkOrderDepartmentChanged(session, workOrderPolicyFields, department, departmentInfos, departmentNumberInfos);

            if (null != Observer)
               Observer.PostHandleWorkOrderDepartmentChanged(session, workOrderPolicyFields, department, departmentInfos, departmentNumberInfos);

            Log.TraceOut(ServiceLoggingCategory, sw);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new HelpDeskException(e);
         }
      }

      /// <summary>
      /// Like the department handler, but the changed value is a DepartmentNumberInfo. Both
      /// collections are still forwarded alongside it.
      /// </summary>
      public override void HandleWorkOrderDepartmentNumberChanged(DBSession session, WorkOrder workOrder, DepartmentNumberInfo departmentNumberInfo, DepartmentInfoCollection departmentInfos, DepartmentNumberInfoCollection departmentNumberInfos)
      {
         try
         {
            Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

            if (null != Observer)
               Observer.PreHandleWorkOrderDepartmentNumberChanged(session,workOrder,departmentNumberInfo,departmentInfos,departmentNumberInfos);

            _interceptor.HandleWorkOrderDepartmentNumberChanged(session,workOrder,departmentNumberInfo,departmentInfos,departmentNumberInfos);

            if (null != Observer)
               Observer.PostHandleWorkOrderDepartmentNumberChanged(session,workOrder,departmentNumberInfo,departmentInfos,departmentNumberInfos);

            Log.TraceOut(ServiceLoggingCategory, sw);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            // As in every method here, a non-BaseException failure from any step, including the
            // hooks, reaches the caller as a HelpDeskException.
            throw new HelpDeskException(e);
         }
      }

      #endregion
   }
}
