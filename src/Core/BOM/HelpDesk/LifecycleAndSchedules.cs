using System;
using System.Collections.Generic;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.BOM.HelpDesk
{
    /// <summary>
    /// Kinds of work order events (WorkOrderEvent.WorkOrderEventTypeId). PolicyDue is 2: the overdue
    /// alarm update of the lifecycle monitor joins on it.
    /// </summary>
    public enum WorkOrderEventType
    {
        Escalated = 1,
        PolicyDue = 2,
        ExpectedCompletion = 3
    }

    /// <summary>
    /// Something that happened to a work order during lifecycle monitoring (table WorkOrderEvent).
    /// </summary>
    [Table("WorkOrderEvent")]
    public class WorkOrderEvent
    {
        public WorkOrderEvent()
        {
        }

        public WorkOrderEvent(WorkOrderEventType eventType, DateTime dateOccurred)
        {
            EventType = eventType;
            DateOccurred = dateOccurred;
        }

        [Column("WorkOrderEventId", Key = true)]
        public int Id { get; set; }

        [Column("WOID")]
        public int WorkOrderId { get; set; }

        [Column("WorkOrderEventTypeId")]
        public WorkOrderEventType EventType { get; set; }

        [Column("DATEOCCURRED")]
        public DateTime DateOccurred { get; set; }
    }

    public class WorkOrderEventCollection : List<WorkOrderEvent>
    {
    }

    /// <summary>
    /// The monitoring state of one work order, read from the view vWorkOrderLifecycleState (work
    /// order dates joined with what the monitor recorded at its last visit). Id is the work order id.
    /// The Is...SinceLastMonitor flags tell what happened between the last visit and the time the
    /// state was loaded: a date that fell in that interval, or a status, technician or policy that
    /// differs from the one recorded at the last visit.
    /// </summary>
    [Table("vWorkOrderLifecycleState")]
    public class WorkOrderLifecycleState
    {
        private readonly WorkOrderEventCollection _workOrderEvents = new WorkOrderEventCollection();
        private DateTime _evaluatedAt = DateTime.Now;
        private DateTime? _previousMonitoredDate;
        private DateTime? _lastMonitoredDate;
        private bool _isLastMonitoredDateLoaded;

        [Column("WOID", Key = true)]
        public int Id { get; set; }

        [Column("PolicyId")]
        public int? PolicyId { get; set; }

        [Column("CreatedDate")]
        public DateTime? CreatedDate { get; set; }

        [Column("CompletedStatusDate")]
        public DateTime? CompletedStatusDate { get; set; }

        [Column("IsCompleted")]
        public bool IsCompleted { get; set; }

        [Column("PolicyDueDate")]
        public DateTime? PolicyDueDate { get; set; }

        [Column("ExpectedCompletionDate")]
        public DateTime? ExpectedCompletionDate { get; set; }

        [Column("PolicyPendingDueAlarmDate")]
        public DateTime? PolicyPendingDueAlarmDate { get; set; }

        [Column("PolicyOverdueAlarmDate")]
        public DateTime? PolicyOverdueAlarmDate { get; set; }

        [Column("ExpectedCompletionPendingDueAlarmDate")]
        public DateTime? ExpectedCompletionPendingDueAlarmDate { get; set; }

        [Column("ExpectedCompletionOverdueAlarmDate")]
        public DateTime? ExpectedCompletionOverdueAlarmDate { get; set; }

        [Column("WorkOrderStatusId")]
        public int? StatusId { get; set; }

        [Column("TechnicianId")]
        public int? TechnicianId { get; set; }

        /// <summary>
        /// The first value set (the one loaded) is kept as the last visit the flags look back to.
        /// </summary>
        [Column("LastMonitoredDate")]
        public DateTime? LastMonitoredDate
        {
            get { return _lastMonitoredDate; }
            set
            {
                if (!_isLastMonitoredDateLoaded)
                {
                    _previousMonitoredDate = value;
                    _isLastMonitoredDateLoaded = true;
                }
                _lastMonitoredDate = value;
            }
        }

        [Column("PolicyAppliedDate")]
        public DateTime? PolicyAppliedDate { get; set; }

        [Column("MonitoredPolicyId")]
        public int? MonitoredPolicyId { get; set; }

        [Column("MonitoredStatusId")]
        public int? MonitoredStatusId { get; set; }

        [Column("MonitoredTechnicianId")]
        public int? MonitoredTechnicianId { get; set; }

        /// <summary>
        /// Events recorded during this visit; persisting the state stores the new ones.
        /// </summary>
        public WorkOrderEventCollection WorkOrderEvents
        {
            get { return _workOrderEvents; }
        }

        public bool IsCreatedSinceLastMonitor
        {
            get { return _previousMonitoredDate == null || IsInInterval(CreatedDate); }
        }

        public bool IsAssignedSinceLastMonitor
        {
            get
            {
                return TechnicianId.HasValue
                    && (_previousMonitoredDate == null || TechnicianId != MonitoredTechnicianId);
            }
        }

        public bool IsStatusModifiedSinceLastMonitor
        {
            get { return _previousMonitoredDate != null && StatusId != MonitoredStatusId; }
        }

        public bool IsCompletedSinceLastMonitor
        {
            get
            {
                return IsCompleted && CompletedStatusDate.HasValue
                    && (_previousMonitoredDate == null || CompletedStatusDate.Value > _previousMonitoredDate.Value);
            }
        }

        public bool IsPolicyDueSinceLastMonitor
        {
            get { return IsInInterval(PolicyDueDate); }
        }

        public bool IsPolicyPendingDueAlarmSinceLastMonitor
        {
            get { return IsInInterval(PolicyPendingDueAlarmDate); }
        }

        public bool IsPolicyOverdueAlarmSinceLastMonitor
        {
            get { return IsInInterval(PolicyOverdueAlarmDate); }
        }

        public bool IsExpectedCompletionSinceLastMonitor
        {
            get { return IsInInterval(ExpectedCompletionDate); }
        }

        public bool IsExpectedCompletionPendingDueAlarmSinceLastMonitor
        {
            get { return IsInInterval(ExpectedCompletionPendingDueAlarmDate); }
        }

        public bool IsExpectedCompletionOverdueAlarmSinceLastMonitor
        {
            get { return IsInInterval(ExpectedCompletionOverdueAlarmDate); }
        }

        /// <summary>
        /// True when something the lifecycle rules react to happened since the last visit.
        /// </summary>
        internal bool NeedsMonitoring
        {
            get
            {
                return PolicyId.HasValue
                    && (IsCreatedSinceLastMonitor || IsAssignedSinceLastMonitor || IsStatusModifiedSinceLastMonitor
                        || IsCompletedSinceLastMonitor || IsPolicyDueSinceLastMonitor
                        || IsPolicyPendingDueAlarmSinceLastMonitor || IsPolicyOverdueAlarmSinceLastMonitor
                        || IsExpectedCompletionSinceLastMonitor || IsExpectedCompletionPendingDueAlarmSinceLastMonitor
                        || IsExpectedCompletionOverdueAlarmSinceLastMonitor
                        || PolicyId != MonitoredPolicyId);
            }
        }

        /// <summary>
        /// True when LastMonitoredDate was changed since the state was loaded.
        /// </summary>
        internal bool IsVisitRecorded
        {
            get { return LastMonitoredDate != _previousMonitoredDate; }
        }

        /// <summary>
        /// Sets the end of the interval the flags look at (last visit .. now), and dates a policy that
        /// differs from the one recorded at the last visit as applied at the last visit (none before a
        /// first visit): this visit is recorded at now, so retro rules see it as newly applied only once.
        /// </summary>
        internal void Evaluate(DateTime now)
        {
            _evaluatedAt = now;
            if (PolicyId.HasValue && PolicyId != MonitoredPolicyId)
            {
                PolicyAppliedDate = _previousMonitoredDate;
            }
        }

        /// <summary>
        /// Brings a visit stamped after the end of the interval the flags looked at back to that end, so the
        /// next visit looks on from there and no date falling between the two is missed; an earlier date
        /// is a visit the caller recorded and is kept as set.
        /// </summary>
        internal void RecordVisit()
        {
            if (IsVisitRecorded && LastMonitoredDate > _evaluatedAt)
            {
                LastMonitoredDate = _evaluatedAt;
            }
        }

        private bool IsInInterval(DateTime? date)
        {
            return date.HasValue && date.Value <= _evaluatedAt
                && (_previousMonitoredDate == null || date.Value > _previousMonitoredDate.Value);
        }
    }

    public class WorkOrderLifecycleStateCollection : List<WorkOrderLifecycleState>
    {
    }

    public enum WorkOrderScheduleFrequencyType
    {
        Hourly = 0,
        Daily = 1,
        Weekly = 2,
        Monthly = 3
    }

    [Flags]
    public enum WorkOrderScheduleWeekDays
    {
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64
    }

    /// <summary>
    /// The work order a schedule created last: its id and, as loaded by WorkOrderScheduleDAO, when
    /// it was created and completed.
    /// </summary>
    public class ScheduledWorkOrderInfo
    {
        public ScheduledWorkOrderInfo(int workOrderId)
        {
            Id = workOrderId;
        }

        public int Id { get; private set; }

        public DateTime? CreatedDate { get; set; }

        public DateTime? CompletedDate { get; set; }
    }

    /// <summary>
    /// Creates incidents from an incident template at a given frequency (table WorkOrderSchedule).
    /// Interval counts hours, days, weeks or months according to FrequencyType; StartTime and
    /// EndTime carry only a time of day.
    /// </summary>
    [Table("WorkOrderSchedule")]
    public class WorkOrderSchedule
    {
        public WorkOrderSchedule()
        {
            IsEnabled = true;
        }

        [Column("WorkOrderScheduleId", Key = true)]
        public int Id { get; set; }

        [Column("WorkOrderTemplateId")]
        public int WorkOrderTemplateId { get; set; }

        [Column("TechnicianId")]
        public int? TechnicianId { get; set; }

        [Column("ISENABLED")]
        public bool IsEnabled { get; set; }

        [Column("FREQUENCYTYPE")]
        public WorkOrderScheduleFrequencyType FrequencyType { get; set; }

        [Column("INTERVAL")]
        public int? Interval { get; set; }

        [Column("WEEKDAYS")]
        public WorkOrderScheduleWeekDays WeekDays { get; set; }

        [Column("STARTDATE")]
        public DateTime? StartDate { get; set; }

        [Column("STARTTIME")]
        public DateTime? StartTime { get; set; }

        [Column("ENDTIME")]
        public DateTime? EndTime { get; set; }

        [Column("OBEYOPERATINGHOURS")]
        public bool? ObeyOperatingHours { get; set; }

        [Column("EXECUTEONWORKORDERCOMPLETION")]
        public bool? ExecuteOnWorkOrderCompletion { get; set; }

        public ScheduledWorkOrderInfo LastWorkOrder { get; set; }

        /// <summary>
        /// The stored form of LastWorkOrder.
        /// </summary>
        [Column("LASTWOID")]
        public int? LastWorkOrderId
        {
            get { return LastWorkOrder == null ? (int?)null : LastWorkOrder.Id; }
            set
            {
                if (!value.HasValue)
                {
                    LastWorkOrder = null;
                }
                else if (LastWorkOrder == null || LastWorkOrder.Id != value.Value)
                {
                    LastWorkOrder = new ScheduledWorkOrderInfo(value.Value);
                }
            }
        }

        /// <summary>
        /// The given day at the time of day of time (midnight when time is null).
        /// </summary>
        public static DateTime MergeDateAndTime(DateTime date, DateTime? time)
        {
            return time.HasValue ? date.Date.Add(time.Value.TimeOfDay) : date.Date;
        }
    }

    public class WorkOrderScheduleCollection : List<WorkOrderSchedule>
    {
    }
}
