using System;
using System.Collections.Generic;
using BrariVan.Core.BOM.Notification;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.DAO.Notification
{
    /// <summary>
    /// Reads notification templates (table NotificationTemplate).
    /// </summary>
    public class TemplateDAO
    {
        private static readonly TemplateDAO _instance = new TemplateDAO();

        private TemplateDAO()
        {
        }

        public static TemplateDAO Instance()
        {
            return _instance;
        }

        /// <summary>
        /// The template with this name for the recipient type (a RecipientType value), or null.
        /// </summary>
        public Template GetTemplate(DBSession session, string templateName, int recipientType)
        {
            List<Template> templates = session.Query<Template>("NAME = @p0 AND RECIPIENTTYPE = @p1 ORDER BY TemplateId", templateName, recipientType);
            return templates.Count == 0 ? null : templates[0];
        }
    }
}
