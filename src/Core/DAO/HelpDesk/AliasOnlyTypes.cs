namespace BrariVan.Core.DAO.HelpDesk
{
    // Named only by the aliases at the top of HelpDeskImpl.2.cs; no member of them is used.

    public class AssignmentStatistics
    {
    }

    public class AssignmentStatisticsDetail
    {
    }

    public class AssignmentUrgencyLevelCriteria
    {
    }

    public class Bulletin
    {
    }

    public class BulletinDAO
    {
    }

    public class BulletinGroup
    {
    }

    public class BulletinGroupMembershipDAO
    {
    }

    public class BulletinGroupSearchCriteria
    {
    }

    public class BulletinSearchCriteria
    {
    }

    public class EvaluatedIncident
    {
    }

    public class HelpDeskPredefinedConfiguration
    {
    }

    public class IncidentSearchCriteria
    {
    }

    public class RecentIncident
    {
    }

    public class RecentIncidentSearchCriteria
    {
    }
}
