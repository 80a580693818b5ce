/*
 * Reads change management policies and requests for change through shared DAO instances. Enabled
 * policies come back in matching order. A work order's current request is its newest one that is
 * not cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Core.BOM.ChangeManagement;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.DAO.ChangeManagement
{
    public class ChangeManagementPolicyDAO : DAOBase<ChangeManagementPolicy>
    {
        private static readonly ChangeManagementPolicyDAO _instance = new ChangeManagementPolicyDAO();

        public static ChangeManagementPolicyDAO Instance()
        {
            return _instance;
        }

        /// <summary>The enabled policies in matching order.</summary>
        public List<ChangeManagementPolicy> FindEnabled(DBSession session)
        {
            // ChangeManagementPolicyId breaks ties between equal MATCHINGORDINAL values, so the
            // order is stable.
            return Query(session, "ISENABLED = 1 ORDER BY MATCHINGORDINAL, ChangeManagementPolicyId");
        }
    }

    public class RequestForChangeDAO : DAOBase<RequestForChange>
    {
        private static readonly RequestForChangeDAO _instance = new RequestForChangeDAO();

        public static RequestForChangeDAO Instance()
        {
            return _instance;
        }

        /// <summary>The latest request for change of the work order that was not cancelled, or null.</summary>
        public RequestForChange FindActiveByWorkOrder(DBSession session, int workOrderId)
        {
            // The cancelled status is bound as its int value. Because results come newest first,
            // FirstOrDefault gives the highest non-cancelled ChangeRequestId, or null when the
            // work order has no requests or all of them are cancelled.
            return Query(session, "WOID = @p0 AND STATUS <> @p1 ORDER BY ChangeRequestId DESC",
                         workOrderId, (int)RequestForChangeStatusType.Cancelled).FirstOrDefault();
        }
    }
}
