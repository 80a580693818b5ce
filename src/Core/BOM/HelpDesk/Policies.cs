using System;
using System.Collections.Generic;
using BrariVan.Core.BOM.Rules;

namespace BrariVan.Core.BOM.HelpDesk
{
    /// <summary>
    /// A policy matched against a work order's policy query (requestor, department, location, type,
    /// subtype, category, priority).
    /// </summary>
    public abstract class WorkOrderPolicy : RulesPolicy
    {
        protected WorkOrderPolicy(string context) : base(context)
        {
        }
    }

    /// <summary>
    /// Service level policy ("WorkOrderLifecycle" context): due and expected-completion times, their
    /// alarm rules (AlarmOffset property) and the lifecycle rules the monitor runs.
    /// </summary>
    public class WorkOrderLifecyclePolicy : WorkOrderPolicy
    {
        public static readonly TimeSpan RequiredTimeToResolutionNotDefined = TimeSpan.MinValue;
        public static readonly TimeSpan ExpectedTimeToResolutionNotDefined = TimeSpan.MinValue;

        public WorkOrderLifecyclePolicy() : base("WorkOrderLifecycle")
        {
            RequiredTimeToResolution = RequiredTimeToResolutionNotDefined;
            ExpectedTimeToResolution = ExpectedTimeToResolutionNotDefined;
        }

        public TimeSpan RequiredTimeToResolution { get; set; }

        public TimeSpan ExpectedTimeToResolution { get; set; }

        public bool ShouldObeyOperatingSchedule { get; set; }

        public ServiceLevelAgreement ServiceLevelAgreement { get; set; }
    }

    public class WorkOrderLifecyclePolicyCollection : List<WorkOrderLifecyclePolicy>
    {
    }

    /// <summary>
    /// Assigns matching work orders to a technician ("SkillRouting" context).
    /// </summary>
    public class SkillRoutingPolicy : WorkOrderPolicy
    {
        public SkillRoutingPolicy() : base("SkillRouting")
        {
        }

        public int? TechnicianId { get; set; }
    }

    /// <summary>
    /// Turns matching incoming e-mail into an incident ("EmailRequestManagement" context).
    /// </summary>
    public class EmailRequestPolicy : RulesPolicy
    {
        public EmailRequestPolicy() : base("EmailRequestManagement")
        {
        }

        public int? TemplateId { get; set; }

        public int? AssignedTechnicianId { get; set; }

        public bool UseToAddressForNotifications { get; set; }

        public bool SendAutoResponse { get; set; }

        /// <summary>
        /// The catch-all policy shipped with the database; it cannot be deleted.
        /// </summary>
        public bool IsDefault { get; set; }

        public bool IsDefaultPolicy()
        {
            return IsDefault;
        }
    }

    public class EmailRequestPolicyCollection : List<EmailRequestPolicy>
    {
    }
}
