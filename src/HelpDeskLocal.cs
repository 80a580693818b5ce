/*
 * Implements the in-process form of the help desk component by wrapping every work order, incident
 * and assignment operation in one fixed sequence and handing the real work to _interceptor. Each
 * call starts a stopwatch with Log.TraceIn, runs the observer's Pre hook, calls the interceptor,
 * runs the observer's Post hook, then passes the same stopwatch to Log.TraceOut before returning
 * the interceptor's result. Exceptions that already derive from BaseException propagate unchanged;
 * any other exception is wrapped in a HelpDeskException, so callers see either a BaseException or
 * a HelpDeskException. Host and Port report fixed local values and ignore assignment, and
 * GetInstanceInformation describes the component through one record cached for the whole process.
 */
namespace BrariVan.Business.HelpDesk.HelpDeskImpl
{
    using System;

    using BrariVan.Business.HelpDesk;
    using BrariVan.Core.BOM;
    using BrariVan.Core.Configuration;
    using BrariVan.Core.Credential;
    using BrariVan.Core.DataAccess;
    using BrariVan.Framework.Component;
    using BrariVan.Utility.Common;
    using BrariVan.Utility.Common.Logging;
	using BrariVan.Core.BOM.Administration;
    using BrariVan.Core.BOM.ChangeManagement;
    using BrariVan.Core.BOM.HelpDesk;
	using BrariVan.Framework.ErrorHandling;

	[System.Diagnostics.DebuggerNonUserCode]
	public sealed partial class HelpDeskLocal : HelpDesk
    {
		/// <summary>
		/// Static, so shared by every instance; GetInstanceInformation copies its value into the
		/// cached InstanceInfo on its first run, and a later change to this field is not reflected
		/// in that record.
		/// </summary>
		private static string ImplementationClassName;
		/// <summary>
		/// Static cache filled by the first GetInstanceInformation call from any instance and
		/// returned unchanged to every later caller.
		/// </summary>
		private static InstanceInformation InstanceInfo;
		private static IInstanceCreationStrategy CreationStrategy;
		private static bool IsCreationStrategyInitialized;

        // Data members

        private bool _disposed;
        private SecurityCredentials _credentials;

	    /// <summary>
	    /// Every public method dereferences this object to do its work, so it must be set before
	    /// any of them is called; a null here raises NullReferenceException, which the catch blocks
	    /// wrap in HelpDeskException.
	    /// </summary>
	    private HelpDeskInterceptor _interceptor;

        /// <summary>
        /// Optional; when null, each method skips both hooks and only traces and delegates to the
        /// interceptor.
        /// </summary>
        private AbstractHelpDeskObserver _observer;

	    /// <summary>
	    /// Stays null until ImplementationAssemblyVersion is first read, then holds the cached
	    /// version string.
	    /// </summary>
	    private string _implementationAssemblyVersion;

        // Property members
        public override AbstractHelpDeskObserver Observer
        {
            // Can be replaced at any time; each method checks the observer separately before its
            // Pre and its Post hook, so one call may send its Pre and Post hooks to different
            // observers if the value changes in between.
            set { _observer = value; }
            get { return _observer; }
        }

        public override string Host
        {
            get
            {
                // Recomputed on every read from the current process's machine; whatever was passed
                // to the setter is discarded.
                return Environment.MachineName;
            }

            set
            {
                // Host and Port are ignored for local component
            }
        }

        /// <summary>
        /// The fixed -1 lies outside the valid 0 to 65535 port range, so it cannot be mistaken for
        /// a real port number.
        /// </summary>
        public override int Port
        {
            get
            {
                // This is ignored for local component
                return -1;
            }

            set
            {
                // Host and Port are ignored for local component
            }
        }

	    /// <summary>
	    /// Builds the description once and returns that same static object afterwards: "HelpDesk",
	    /// "Component", "localhost" and the "N/A" entries are constants, while the class name, the
	    /// Local instance type name and the assembly version are read at that first call only.
	    /// </summary>
	    public override InstanceInformation GetInstanceInformation()
	    {
		    if (InstanceInfo == null)
		    {
					// ImplementationAssemblyVersion is taken from whichever instance calls first,
					// so that instance decides the version stored for all instances.
					InstanceInfo = new InstanceInformation(
						"N/A",
						"HelpDesk",
						"Component",
						"N/A",
						"localhost",
						"N/A",
						"N/A",
						ImplementationClassName,
						ComponentInstanceType.Local.ToString(),
                        ImplementationAssemblyVersion);
			}
			return InstanceInfo;
		}

		#region Version info
		/// <summary>
		/// Lazily loaded per instance so the assembly lookup runs only when instance information is
		/// first requested.
		/// </summary>
		private string ImplementationAssemblyVersion
		{
			get
			{
				// Null doubles as the not-yet-loaded marker, so if SystemUtility returns null the
				// lookup is repeated on the next read.
				if (_implementationAssemblyVersion == null)
				{
					_implementationAssemblyVersion = SystemUtility.GetAssemblyVersionAsString(this);
				}
				return _implementationAssemblyVersion;
			}			
		}
		#endregion

        // Method members

        #region Constructors and Finalizers

        /// <summary>
        ///     HelpDeskLocal's default constructor
        /// </summary>
        public HelpDeskLocal() 
		{
		}

        /// <summary>
        ///     Cleans up unmanaged resources.
        /// </summary>
        ~HelpDeskLocal()
        {
            // Passes false, following the .NET dispose pattern in which false marks a call from
            // the finalizer rather than from Dispose().
            Dispose(false);
        }

        #endregion Constructors and Finalizers

        #region Public Methods

		#region GetWorkOrder		

		/// <summary>
		/// Passes lockWorkOrder through to the observer and the interceptor unchanged; whether a
		/// lock is taken is decided by the interceptor, not here.
		/// </summary>
		public override WorkOrder GetWorkOrder(DBSession session, int workOrderId, bool lockWorkOrder)
		{
			try
			{
				// The stopwatch reaches TraceOut only on the success path, so a call that throws
				// leaves no trace-out entry for that call.
				Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);

				if (this.Observer != null)
				{
					this.Observer.PreGetWorkOrder(session, workOrderId, lockWorkOrder);
				}
				// The returned WorkOrder comes entirely from the interceptor; this class adds no
				// checks on it.
				WorkOrder result = _interceptor.GetWorkOrder(session, workOrderId, lockWorkOrder);

				if (this.Observer != null)
				{
					// The Post hook gets the same inputs as the Pre hook, not the result, so an
					// observer can neither see nor replace the returned work order here.
					this.Observer.PostGetWorkOrder(session, workOrderId, lockWorkOrder);
				}

				Log.TraceOut(ServiceLoggingCategory, stopwatch);

				return result;
			}
			catch (BaseException)
			{
				// A bare throw keeps the original exception type and stack trace for errors that
				// already belong to the BaseException hierarchy.
				throw;
			}
			catch (Exception ex)
			{
				// Any other exception is handed to the HelpDeskException constructor, so
				// unexpected failures reach callers as one help desk exception type.
				throw new HelpDeskException(ex);
			}
		}

		/// <summary>
		/// Same sequence as the locking overload, without the lock flag.
		/// </summary>
		public override WorkOrder GetWorkOrder(DBSession session, int workOrderId)
		{
			try
			{
				Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);

				if (this.Observer != null)
				{
					this.Observer.PreGetWorkOrder(session, workOrderId);
				}
				WorkOrder result = _interceptor.GetWorkOrder(session, workOrderId);

				if (this.Observer != null)
				{
					this.Observer.PostGetWorkOrder(session, workOrderId);
				}

				Log.TraceOut(ServiceLoggingCategory, stopwatch);

				return result;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
		}
		#endregion GetWorkOrder

		#region BuildWorkOrder		

		/// <summary>
		/// Takes no DBSession, so the observer and interceptor receive only the source work order
		/// and the technician details; the new object returned is the interceptor's.
		/// </summary>
		public override WorkOrder BuildWorkOrder(WorkOrder workOrder, TechnicianInfo technicianInfo) 
		{
			try 
			{
				Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);
				if (this.Observer != null)
				{
					this.Observer.PreBuildWorkOrder(workOrder, technicianInfo);
				}
				WorkOrder wo = _interceptor.BuildWorkOrder(workOrder, technicianInfo);
				if (this.Observer != null)
				{
					// The Post hook receives the input workOrder, not the built wo, so observers
					// cannot inspect the built object through this hook.
					this.Observer.PostBuildWorkOrder(workOrder, technicianInfo);
				}
				Log.TraceOut(ServiceLoggingCategory, sw);
				
				return wo;
			} 
			catch (BaseException) 
			{
				throw;
			} 
			catch (Exception ex) 
			{
				throw new HelpDeskException(ex);
			}
		}

		/// <summary>
		/// Build the work order object and its corresponing assignement and attachment, based on the work order type
		/// </summary>
		/// <param name="workOrder">The original work order</param>
		/// <param name="technicianInfo">The technician Info</param>
		/// <param name="useMetadataDefaultValues">
		///     When true, will get default values for createdate, duedate, completiondate, requestedcompletiondate by calling meta data service
		///     When false, will set createdate = utcnow, duedate = utcnow + estimated time, completiondate= requestedcompletiondate = null
		/// </param>
		/// <returns>A new work order object</returns>
		public override WorkOrder BuildWorkOrder(WorkOrder workOrder, TechnicianInfo technicianInfo, bool useMetadataDefaultValues) 
		{
			try 
			{
				Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);
				if (this.Observer != null)
				{
					this.Observer.PreBuildWorkOrder(workOrder, technicianInfo, useMetadataDefaultValues);
				}
				// useMetadataDefaultValues is forwarded unchanged; choosing between metadata
				// defaults and the current-time defaults happens inside the interceptor.
				WorkOrder wo = _interceptor.BuildWorkOrder(workOrder, technicianInfo, useMetadataDefaultValues);
				if (this.Observer != null)
				{
					this.Observer.PostBuildWorkOrder(workOrder, technicianInfo, useMetadataDefaultValues);
				}
				Log.TraceOut(ServiceLoggingCategory, sw);
				
				return wo;
			} 
			catch (BaseException) 
			{
				throw;
			} 
			catch (Exception ex) 
			{
				throw new HelpDeskException(ex);
			}
		}
		#endregion BuildWorkOrder

		#region TrySetWorkOrderStatusByLocalizedName

		/// <summary>
		/// The interceptor's boolean is returned as is; a false result is not turned into an
		/// exception, only thrown failures are wrapped.
		/// </summary>
		public override bool TrySetWorkOrderStatusByLocalizedName(DBSession session, WorkOrder workOrder, string localizedStatusName)
		{
			try
			{
				Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

				if (this.Observer != null)
				{
					this.Observer.PreTrySetWorkOrderStatusByLocalizedName(session, workOrder, localizedStatusName);
				}
				bool result = _interceptor.TrySetWorkOrderStatusByLocalizedName(session, workOrder, localizedStatusName);

				if (this.Observer != null)
				{
					this.Observer.PostTrySetWorkOrderStatusByLocalizedName(session, workOrder, localizedStatusName);
				}
				Log.TraceOut(ServiceLoggingCategory, sw);

				return result;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
		}

		#endregion TrySetWorkOrderStatusByLocalizedName

		#region PersistWorkOrder		
		/// <summary>
		/// Forwards the change management policy alongside the locked work order; nothing is
		/// returned, so a failure surfaces only as an exception.
		/// </summary>
		public override void PersistWorkOrder(DBSession session, WorkOrder lockedWorkOrder, ChangeManagementPolicy changeManagementPolicy) 
		{
			try 
			{
				Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);
				if (this.Observer != null)
				{
					this.Observer.PrePersistWorkOrder(session, lockedWorkOrder, changeManagementPolicy);
				}
				_interceptor.PersistWorkOrder(session, lockedWorkOrder, changeManagementPolicy);
				if (this.Observer != null)
				{
					this.Observer.PostPersistWorkOrder(session, lockedWorkOrder, changeManagementPolicy);
				}
				Log.TraceOut(ServiceLoggingCategory, sw);
			}
			catch (BaseException) 
			{
				throw;
			} 
			catch (Exception ex) 
			{
				throw new HelpDeskException(ex);
			}
		}

		/// <summary>
		/// Same persistence path without a change management policy argument; the interceptor
		/// decides what that absence means.
		/// </summary>
		public override void PersistWorkOrder(DBSession session, WorkOrder lockedWorkOrder) 
		{
			try 
			{
				Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);
				if (this.Observer != null)
				{
					this.Observer.PrePersistWorkOrder(session, lockedWorkOrder);
				}
				_interceptor.PersistWorkOrder(session, lockedWorkOrder);
				if (this.Observer != null)
				{
					this.Observer.PostPersistWorkOrder(session, lockedWorkOrder);
				}
				Log.TraceOut(ServiceLoggingCategory, sw);
			}
			catch (BaseException) 
			{
				throw;
			} 
			catch (Exception ex) 
			{
				throw new HelpDeskException(ex);
			}
		}
		#endregion PersistWorkOrder

		#region DeleteWorkOrderType
		/// <summary>
		/// Passes the whole WorkOrderType object, not an id, to both observer hooks and the
		/// interceptor.
		/// </summary>
		public override void DeleteWorkOrderType(DBSession dbSession, WorkOrderType workOrderType)
		{
			try 
			{
				Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);
				if (this.Observer != null)
				{
					this.Observer.PreDeleteWorkOrderType(dbSession, workOrderType);
				}
				_interceptor.DeleteWorkOrderType(dbSession, workOrderType);
				if (this.Observer != null)
				{
					this.Observer.PostDeleteWorkOrderType(dbSession, workOrderType);
				}
				Log.TraceOut(ServiceLoggingCategory, sw);
			}
			catch (BaseException) 
			{
				throw;
			} 
			catch (Exception ex) 
			{
				throw new HelpDeskException(ex);
			}			
		}

		#endregion DeleteWorkOrderType

		#region TryCopyWorkOrder

		/// <summary>
		/// Copies a work order object; newWorkOrderIds and copyWorkOrderResult are out parameters
		/// assigned by the interceptor call, and the observer may replace them afterwards.
		/// </summary>
		public override bool TryCopyWorkOrder(DBSession session, WorkOrder sourceWorkOrder, int numberOfCopies, bool copyAssignments,
																		  bool copyAttachments, ChangeManagementPoliciesByWorkOrder changeManagementPoliciesByWorkOrder,
																		  out IdCollection newWorkOrderIds, out CopyWorkOrderResult copyWorkOrderResult)
		{
			try
			{
				var sw = Log.TraceIn(ServiceLoggingCategory);

				if (this.Observer != null)
				{
					// The Pre hook takes the out parameters, so the observer has to assign them,
					// but the interceptor call that follows assigns them again and overwrites
					// whatever the observer wrote.
					this.Observer.PreTryCopyWorkOrder(session, sourceWorkOrder, numberOfCopies, copyAssignments, copyAttachments, changeManagementPoliciesByWorkOrder, out newWorkOrderIds, out copyWorkOrderResult);
				}
				bool result = _interceptor.TryCopyWorkOrder(session, sourceWorkOrder, numberOfCopies, copyAssignments, copyAttachments, changeManagementPoliciesByWorkOrder, out newWorkOrderIds, out copyWorkOrderResult);

				if (this.Observer != null)
				{
					// Passed by ref, so an observer can replace the new ids or the result object
					// the caller finally receives; the boolean return value still comes from the
					// interceptor alone.
					this.Observer.PostTryCopyWorkOrder(session, sourceWorkOrder, numberOfCopies, copyAssignments, copyAttachments, changeManagementPoliciesByWorkOrder, ref newWorkOrderIds, ref copyWorkOrderResult);
				}
				Log.TraceOut(ServiceLoggingCategory, sw);

				return result;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
		}

		/// <summary>
		/// Same out and ref handling as the overload above, but identifies the source by
		/// workOrderId and takes no change management policies.
		/// </summary>
		public override bool TryCopyWorkOrder(DBSession session, int workOrderId, int numberOfCopies, bool copyAssignments,
																		  bool copyAttachments, out IdCollection newWorkOrderIds, out CopyWorkOrderResult copyWorkOrderResult)
		{
			try
			{
				var sw = Log.TraceIn(ServiceLoggingCategory);

				if (this.Observer != null)
				{
					this.Observer.PreTryCopyWorkOrder(session, workOrderId, numberOfCopies, copyAssignments, copyAttachments, out newWorkOrderIds, out copyWorkOrderResult);
				}
				bool result = _interceptor.TryCopyWorkOrder(session, workOrderId, numberOfCopies, copyAssignments, copyAttachments, out newWorkOrderIds, out copyWorkOrderResult);

				if (this.Observer != null)
				{
					this.Observer.PostTryCopyWorkOrder(session, workOrderId, numberOfCopies, copyAssignments, copyAttachments, ref newWorkOrderIds, ref copyWorkOrderResult);
				}
				Log.TraceOut(ServiceLoggingCategory, sw);

				return result;
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
		}
		#endregion TryCopyWorkOrder

		#region DeleteWorkOrders
		/// <summary>
		/// outcome follows the same pattern: assigned in the Pre hook, overwritten by the
		/// interceptor, then open to replacement by the Post hook through ref.
		/// </summary>
		public override void DeleteWorkOrders(DBSession session, IdCollection workOrderIds, out DeleteWorkOrdersOutcome outcome) 
	    {
			try 
			{
				Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);
				if (this.Observer != null)
				{
					this.Observer.PreDeleteWorkOrders(session, workOrderIds, out outcome);
				}
				_interceptor.DeleteWorkOrders(session, workOrderIds, out outcome);
				if (this.Observer != null)
				{
					this.Observer.PostDeleteWorkOrders(session, workOrderIds, ref outcome);
				}
				Log.TraceOut(ServiceLoggingCategory, sw);
			}
			catch (BaseException) 
			{
				throw;
			} 
			catch (Exception ex) 
			{
				throw new HelpDeskException(ex);
			}			
		}

		/// <summary>
		/// acquireLockFirst is forwarded unchanged; failedToLockIds is produced by the interceptor
		/// and may then be replaced by the observer before it reaches the caller.
		/// </summary>
		public override void DeleteWorkOrdersInBatch(DBSession session, IdCollection workOrderIdsToDelete, bool acquireLockFirst, out IdCollection failedToLockIds)
		{
			try
			{
				Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);
				if (this.Observer != null)
				{
					this.Observer.PreDeleteWorkOrdersInBatch(session, workOrderIdsToDelete, acquireLockFirst, out failedToLockIds);
				}
				_interceptor.DeleteWorkOrdersInBatch(session, workOrderIdsToDelete, acquireLockFirst, out failedToLockIds);
				if (this.Observer != null)
				{
					// Whatever the observer leaves in failedToLockIds is the value the caller
					// receives.
					this.Observer.PostDeleteWorkOrdersInBatch(session, workOrderIdsToDelete, acquireLockFirst, ref failedToLockIds);
				}
				Log.TraceOut(ServiceLoggingCategory, sw);
			}
			catch (BaseException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new HelpDeskException(ex);
			}
		}
		#endregion DeleteWorkOrders

		#region PromoteAssignment
		/// <summary>
		/// The Incident returned is the interceptor's; the observer hooks receive only the session
		/// and the assignment id.
		/// </summary>
		public override Incident PromoteAssignment(DBSession session, int assignmentId) 
		{
			try 
			{
				Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);
				if (this.Observer != null)
				{
					this.Observer.PrePromoteAssignment(session, assignmentId);
				}
				Incident i = _interceptor.PromoteAssignment(session, assignmentId);
				if (this.Observer != null)
				{
					this.Observer.PostPromoteAssignment(session, assignmentId);
				}
				Log.TraceOut(ServiceLoggingCategory, sw);
				
				return i;
			} 
			catch (BaseException) 
			{
				throw;
			} 
			catch (Exception ex) 
			{
				throw new HelpDeskException(ex);
			}			
		}
		#endregion PromoteAssignment		

        #region IsLastOpenAssignment
		/// <summary>
		/// The answer is computed by the interceptor from the session and assignment; the observer
		/// hooks cannot change it.
		/// </summary>
		public override bool IsLastOpenAssignment(DBSession session, Assignment assignment) 
		{
			try 
			{
				Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);				
				if (this.Observer != null) 
				{
					this.Observer.PreIsLastOpenAssignment(session, assignment);
				}
				bool result = _interceptor.IsLastOpenAssignment(session, assignment);

				if (this.Observer != null) 
				{
					this.Observer.PostIsLastOpenAssignment(session, assignment);
				}				
				Log.TraceOut(ServiceLoggingCategory, sw);
				
				return result;
			} 
			catch (BaseException) 
			{
				throw;
			} 
			catch (Exception ex) 
			{
				throw new HelpDeskException(ex);
			}
		}
        #endregion IsLastOpenAssignment

		#region GetAllOpenAssignmentIds
		/// <summary>
		/// Takes no DBSession, so the interceptor works from the parent incident id alone.
		/// </summary>
		public override IdCollection GetAllOpenAssignmentIds(int parentIncidentId)
		{
			try 
			{
				Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);
				if (this.Observer != null) 
				{
					this.Observer.PreGetAllOpenAssignmentIds(parentIncidentId);
				}
				IdCollection result = _interceptor.GetAllOpenAssignmentIds(parentIncidentId);

				if (this.Observer != null) 
				{
					this.Observer.PostGetAllOpenAssignmentIds(parentIncidentId);
				}				
				Log.TraceOut(ServiceLoggingCategory, sw);
				
				return result;
			} 
			catch (BaseException) 
			{
				throw;
			} 
			catch (Exception ex) 
			{
				throw new HelpDeskException(ex);
			}			
		}
		#endregion GetAllOpenAssignmentIds
    
		#region ChangeWorkOrderStatus

		/// <summary>
		/// One of four overloads that differ only in identifying the work order by a locked object
		/// or by id and the technician by Technician or TechnicianInfo; all four follow the same
		/// wrapper sequence.
		/// </summary>
		public override void ChangeWorkOrderStatus(
			DBSession session,
			WorkOrder lockedWorkOrder,
			Technician technician,
			WorkOrderStatus newStatus,
			WorkOrderNote note,
			DateTime? enteredCompletionDate)
		{
			try 
			{
				Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

				if (this.Observer != null)
				{
					this.Observer.PreChangeWorkOrderStatus(session, lockedWorkOrder, technician, newStatus, note, enteredCompletionDate);
				}
				_interceptor.ChangeWorkOrderStatus(session, lockedWorkOrder, technician, newStatus, note, enteredCompletionDate);
				if (this.Observer != null)
				{
					this.Observer.PostChangeWorkOrderStatus(session, lockedWorkOrder, technician, newStatus, note, enteredCompletionDate);
				}
				Log.TraceOut(ServiceLoggingCategory, sw);
			}
			catch (BaseException) 
			{
				throw;
			} 
			catch (Exception ex) 
			{
				throw new HelpDeskException(ex);
			}
		}

		/// <summary>
		/// Identifies the work order by id instead of a locked object; the interceptor handles the
		/// lookup.
		/// </summary>
		public override void ChangeWorkOrderStatus(
			DBSession session,
			int workOrderId,
			Technician technician,
			WorkOrderStatus newStatus,
			WorkOrderNote note,
			DateTime? enteredCompletionDate)
		{
			try 
			{
				Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

				if (this.Observer != null)
				{
					this.Observer.PreChangeWorkOrderStatus(session, workOrderId, technician, newStatus, note, enteredCompletionDate);
				}
				_interceptor.ChangeWorkOrderStatus(session, workOrderId, technician, newStatus, note, enteredCompletionDate);
				if (this.Observer != null)
				{
					this.Observer.PostChangeWorkOrderStatus(session, workOrderId, technician, newStatus, note, enteredCompletionDate);
				}
				Log.TraceOut(ServiceLoggingCategory, sw);
			}
			catch (BaseException) 
			{
				throw;
			} 
			catch (Exception ex) 
			{
				throw new HelpDeskException(ex);
			}
		}

		/// <summary>
		/// Takes TechnicianInfo instead of a Technician; enteredCompletionDate may be null and is
		/// forwarded as is.
		/// </summary>
		public override void ChangeWorkOrderStatus(
			DBSession session,
			WorkOrder lockedWorkOrder,
			TechnicianInfo technicianInfo,
			WorkOrderStatus newStatus,
			WorkOrderNote note,
			DateTime? enteredCompletionDate)
		{
			try 
			{
				Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

				if (this.Observer != null)
				{
					this.Observer.PreChangeWorkOrderStatus(session, lockedWorkOrder, technicianInfo, newStatus, note, enteredCompletionDate);
				}
				_interceptor.ChangeWorkOrderStatus(session, lockedWorkOrder, technicianInfo, newStatus, note, enteredCompletionDate);
				if (this.Observer != null)
				{
					this.Observer.PostChangeWorkOrderStatus(session, lockedWorkOrder, technicianInfo, newStatus, note, enteredCompletionDate);
				}
				Log.TraceOut(ServiceLoggingCategory, sw);
			}
			catch (BaseException) 
			{
				throw;
			} 
			catch (Exception ex) 
			{
				throw new HelpDeskException(ex);
			}
		}

		/// <summary>
		/// Combines the id form with TechnicianInfo; otherwise identical to the other three
		/// overloads.
		/// </summary>
		public override void ChangeWorkOrderStatus(
			DBSession session,
			int workOrderId,
			TechnicianInfo technicianInfo,
			WorkOrderStatus newStatus,
			WorkOrderNote note,
			DateTime? enteredCompletionDate)
		{
			try 
			{
				Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

				if (this.Observer != null)
				{
					this.Observer.PreChangeWorkOrderStatus(session, workOrderId, technicianInfo, newStatus, note, enteredCompletionDate);
				}
				_interceptor.ChangeWorkOrderStatus(session, workOrderId, technicianInfo, newStatus, note, enteredCompletionDate);
				if (this.Observer != null)
				{
					this.Observer.PostChangeWorkOrderStatus(session, workOrderId, technicianInfo, newStatus, note, enteredCompletionDate);
				}
				Log.TraceOut(ServiceLoggingCategory, sw);
			}
			catch (BaseException) 
			{
				throw;
			} 
			catch (Exception ex) 
			{
				throw new HelpDeskException(ex);
			}
		}
		#endregion ChangeWorkOrderStatus

		#region CloseIncident

		/// <summary>
		/// One of four CloseIncident overloads varying the same two choices as
		/// ChangeWorkOrderStatus: locked incident or id, and Technician or TechnicianInfo.
		/// </summary>
		public override void CloseIncident(DBSession session,
										   Incident lockedIncident,
										   WorkOrderStatus status, 
										   DateTime? enteredCompletionDate, 
										   Technician technician,
										   WorkOrderNote note)
		{
			try 
			{
				Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

				if (this.Observer != null)
				{
					this.Observer.PreCloseIncident(session, lockedIncident, status, enteredCompletionDate, technician, note);
				}
				_interceptor.CloseIncident(session, lockedIncident, status, enteredCompletionDate, technician, note);
				if (this.Observer != null)
				{
					this.Observer.PostCloseIncident(session, lockedIncident, status, enteredCompletionDate, technician, note);
				}
				Log.TraceOut(ServiceLoggingCategory, sw);
			}
			catch (BaseException) 
			{
				throw;
			} 
			catch (Exception ex) 
			{
				throw new HelpDeskException(ex);
			}
		}

		/// <summary>
		/// Closes by incident id instead of a locked Incident object.
		/// </summary>
		public override void CloseIncident(DBSession session,
										   int incidentId,
										   WorkOrderStatus status,
										   DateTime? enteredCompletionDate,
										   Technician technician,
										   WorkOrderNote note)
		{
			try 
			{
				Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

				if (this.Observer != null)
				{
					this.Observer.PreCloseIncident(session, incidentId, status, enteredCompletionDate, technician, note);
				}
				_interceptor.CloseIncident(session, incidentId, status, enteredCompletionDate, technician, note);
				if (this.Observer != null)
				{
					this.Observer.PostCloseIncident(session, incidentId, status, enteredCompletionDate, technician, note);
				}
				Log.TraceOut(ServiceLoggingCategory, sw);
			}
			catch (BaseException) 
			{
				throw;
			} 
			catch (Exception ex) 
			{
				throw new HelpDeskException(ex);
			}
		}

		/// <summary>
		/// Locked incident with TechnicianInfo; status, completion date and note pass through
		/// unchanged.
		/// </summary>
		public override void CloseIncident(DBSession session,
										   Incident lockedIncident,
										   WorkOrderStatus status, 
										   DateTime? enteredCompletionDate, 
										   TechnicianInfo technicianInfo,
										   WorkOrderNote note)
		{
			try 
			{
				Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

				if (this.Observer != null)
				{
					this.Observer.PreCloseIncident(session, lockedIncident, status, enteredCompletionDate, technicianInfo, note);
				}
				_interceptor.CloseIncident(session, lockedIncident, status, enteredCompletionDate, technicianInfo, note);
				if (this.Observer != null)
				{
					this.Observer.PostCloseIncident(session, lockedIncident, status, enteredCompletionDate, technicianInfo, note);
				}
				Log.TraceOut(ServiceLoggingCategory, sw);
			}
			catch (BaseException) 
			{
				throw;
			} 
			catch (Exception ex) 
			{
				throw new HelpDeskException(ex);
			}
		}

		/// <summary>
		/// Incident id with TechnicianInfo; the last of the four CloseIncident variants.
		/// </summary>
		public override void CloseIncident(DBSession session,
										   int incidentId,
										   WorkOrderStatus status,
										   DateTime? enteredCompletionDate,
										   TechnicianInfo technicianInfo,
										   WorkOrderNote note)
		{
			try 
			{
				Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

				if (this.Observer != null)
				{
					this.Observer.PreCloseIncident(session, incidentId, status, enteredCompletionDate, technicianInfo, note);
				}
				_interceptor.CloseIncident(session, incidentId, status, enteredCompletionDate, technicianInfo, note);
				if (this.Observer != null)
				{
					this.Observer.PostCloseIncident(session, incidentId, status, enteredCompletionDate, technicianInfo, note);
				}
				Log.TraceOut(ServiceLoggingCategory, sw);
			}
			catch (BaseException) 
			{
				throw;
			} 
			catch (Exception ex) 
			{
				throw new HelpDeskException(ex);
			}
		}

		/// <summary>
		/// closeParent is forwarded unchanged to both hooks and the interceptor; whether the parent
		/// incident is also closed is decided there.
		/// </summary>
		public override void CloseAssignment(DBSession session,
											 Assignment lockedAssignment,
											 WorkOrderStatus status, 
											 DateTime? enteredCompletionDate, 
											 Technician technician,
											 WorkOrderNote note,
											 bool closeParent)
		{
			try 
			{
				Stopwatch sw = Log.TraceIn(ServiceLoggingCategory);

				if (this.Observer != null)
				{
					this.Observer.PreCloseAssignment(session, lockedAssignment, status, enteredCompletionDate, technician, note, closeParent);
				}
				_interceptor.CloseAssignment(session, lockedAssignment, status, enteredCompletionDate, technician, note, closeParent);
				if (this.Observer != null)
				{
					this.Observer.PostCloseAssignment(session, lockedAssignment, status, enteredCompletionDate, technician, note, closeParent);
				}
				// Reached only if the interceptor and both hooks complete without throwing.
				Log.TraceOut(ServiceLoggingCategory, sw);
			}
			catch (BaseException) 
			{
				throw;
			} 
			catch (Exception ex) 
			{
				throw new HelpDeskException(ex);
			}
		}
		#endregion CloseIncident

		#endregion Public Methods
	}
}
