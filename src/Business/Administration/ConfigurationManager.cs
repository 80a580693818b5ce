/*
 * Builds the administration settings from two sources: the e-mail sender comes from the
 * "EmailNotification" system settings section, while notification templates and the operating
 * schedule come from the database. The e-mail getter reads the section again on each call. The
 * template configuration keeps the caller's session and queries it on each lookup. The operating
 * schedule opens and closes a session of its own, reads the master schedule, and turns its weekday
 * flags, holidays and opening and closing times into an OperatingScheduleConfiguration. A missing
 * section or schedule yields defaults rather than an error.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.Notification;
using BrariVan.Core.Configuration;
using BrariVan.Core.Credential;
using BrariVan.Core.DAO.Administration;
using BrariVan.Core.DAO.Notification;
using BrariVan.Core.DataAccess;
using BrariVan.Utility.Common;

namespace BrariVan.Business.Administration
{
    public partial class Administration
    {
        /// <summary>
        /// The administration settings: e-mail notification (section "EmailNotification" of
        /// system.config), notification templates and the operating schedule (database).
        /// </summary>
        public static class ConfigurationManager
        {
            public const string EmailNotificationSectionName = "EmailNotification";

            public static EmailNotificationsConfiguration EmailNotificationConfiguration
            {
                get
                {
                    ConfigurationSection section = SystemSettings.GetSection(EmailNotificationSectionName);
                    // With no section, the constructor turns the nulls into a null sender address
                    // and an empty display name.
                    if (section == null)
                    {
                        return new EmailNotificationsConfiguration(null, null);
                    }
                    return new EmailNotificationsConfiguration(section.GetStringParameterValue("FromAddress"),
                                                               section.GetStringParameterValue("FromAddressDisplayName"));
                }
            }

            public static NotificationTemplateConfiguration GetNotificationTemplateConfiguration(DBSession session)
            {
                // Every later GetTemplate call on the returned object queries through this same
                // session.
                return new NotificationTemplateConfiguration(session);
            }

            /// <summary>
            /// The master operating schedule. Without one, every day is an operating day from
            /// 00:00 to 24:00.
            /// </summary>
            public static OperatingScheduleConfiguration GetOperatingScheduleConfiguration(SecurityCredentials credentials)
            {
                OperatingSchedule schedule = null;
                // The session belongs to this method, and the finally block closes it even when
                // the query throws.
                DBSession session = DBSession.OpenNew(credentials);
                try
                {
                    using (session.Connect())
                    {
                        try
                        {
                            // Only ObjectNotFoundException is swallowed; it leaves schedule null,
                            // which selects the every-day, 00:00 to 24:00 defaults below.
                            schedule = OperatingScheduleDAO.Instance().GetMasterSchedule(session);
                        }
                        catch (ObjectNotFoundException)
                        {
                        }
                    }
                }
                finally
                {
                    session.Close();
                }

                OperatingScheduleConfiguration configuration = new OperatingScheduleConfiguration();
                foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
                {
                    // Bit n of OperatingDays stands for DayOfWeek n, which runs from Sunday 0 to
                    // Saturday 6; for example, Wednesday (3) is tested against flag 8.
                    OperatingWeekDays flag = (OperatingWeekDays)(1 << (int)day);
                    if (schedule == null || (schedule.OperatingDays & flag) == flag)
                    {
                        configuration.OperatingDaysOfWeek.Add(day);
                    }
                }
                if (schedule == null)
                {
                    configuration.OperatingHours = new Range<TimeSpan>(TimeSpan.Zero, TimeSpan.FromDays(1));
                    return configuration;
                }

                foreach (Holiday holiday in schedule.Holidays)
                {
                    // Holidays are keyed by day of the year, and only the date part is kept. A
                    // later holiday with the same day number replaces the earlier one, so
                    // 2024-02-29 and 2023-03-01, both day 60, share one slot.
                    configuration.Holidays[holiday.Date.DayOfYear] = holiday.Date.Date;
                }
                // Opening and closing fall back independently, so a schedule with only a closing
                // time opens at 00:00.
                configuration.OperatingHours = new Range<TimeSpan>(ParseTimeOfDay(schedule.OpeningTime, TimeSpan.Zero),
                                                                   ParseTimeOfDay(schedule.ClosingTime, TimeSpan.FromDays(1)));
                return configuration;
            }

            /// <summary>"HH:mm" (up to "24:00"); empty gives the default.</summary>
            private static TimeSpan ParseTimeOfDay(string text, TimeSpan defaultValue)
            {
                if (String.IsNullOrWhiteSpace(text))
                {
                    return defaultValue;
                }
                // For example, "08:30" gives 8 h 30 min, "24:00" gives one whole day, and "9"
                // gives 9:00. Anything after a second colon is ignored, and non-numeric parts make
                // Int32.Parse throw.
                string[] parts = text.Trim().Split(':');
                int hours = Int32.Parse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture);
                int minutes = parts.Length > 1 ? Int32.Parse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture) : 0;
                return new TimeSpan(hours, minutes, 0);
            }
        }
    }

    public class EmailNotificationsConfiguration
    {
        public EmailNotificationsConfiguration(string fromAddress, string fromAddressDisplayName)
        {
            // A blank or whitespace-only address becomes null; any other address loses its
            // surrounding spaces.
            FromAddress = String.IsNullOrWhiteSpace(fromAddress) ? null : fromAddress.Trim();
            // A null display name becomes empty, and the name is not trimmed.
            FromAddressDisplayName = fromAddressDisplayName ?? String.Empty;
        }

        /// <summary>The system's sender address; null when none is configured.</summary>
        public string FromAddress { get; private set; }

        public string FromAddressDisplayName { get; private set; }
    }

    /// <summary>The notification templates, looked up in the database of the session.</summary>
    public class NotificationTemplateConfiguration
    {
        private readonly DBSession _session;

        public NotificationTemplateConfiguration(DBSession session)
        {
            _session = session;
        }

        /// <summary>The template with that name for the recipient type, or null.</summary>
        public Template GetTemplate(string name, RecipientType recipientType)
        {
            return TemplateDAO.Instance().GetTemplate(_session, name, (int)recipientType);
        }
    }

    public class OperatingScheduleConfiguration
    {
        /// <summary>
        /// This list starts empty and has no setter, so GetOperatingScheduleConfiguration fills it
        /// in place through the getter.
        /// </summary>
        private readonly ICollection<DayOfWeek> _operatingDaysOfWeek = new List<DayOfWeek>();
        /// <summary>
        /// Day-of-year numbers map to holiday dates; the dictionary is filled in place like the
        /// weekday list.
        /// </summary>
        private readonly IDictionary<int, DateTime> _holidays = new Dictionary<int, DateTime>();

        /// <summary>The operating weekdays.</summary>
        public ICollection<DayOfWeek> OperatingDaysOfWeek
        {
            get { return _operatingDaysOfWeek; }
        }

        /// <summary>The holidays, keyed by day of the year.</summary>
        public IDictionary<int, DateTime> Holidays
        {
            get { return _holidays; }
        }

        /// <summary>
        /// When the schedule is built by GetOperatingScheduleConfiguration, this is set on both the
        /// default and the scheduled path.
        /// </summary>
        public Range<TimeSpan> OperatingHours { get; set; }
    }
}
