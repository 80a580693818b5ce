using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.Credential;
using BrariVan.Core.DAO.Administration;
using BrariVan.Core.DataAccess;
using BrariVan.Framework.ErrorHandling;

namespace BrariVan.Business.Administration
{
    public static class AdministrationFactory
    {
        public static Administration GetInstance(SecurityCredentials credentials)
        {
            return new Administration();
        }
    }

    /// <summary>
    /// The administration component: departments, users, the department rules and the preview
    /// reports. Its configuration (e-mail notification, notification templates, operating
    /// schedule) is read through <see cref="ConfigurationManager"/>.
    /// </summary>
    public partial class Administration : IDisposable
    {
        /// <summary>Where each preview section reads its record and the rows listed under it.</summary>
        private static readonly Dictionary<string, PreviewSource> PreviewSources = new Dictionary<string, PreviewSource>(StringComparer.OrdinalIgnoreCase)
        {
            { "helpDesk", new PreviewSource("TASKS", "WOID", "TASKNOTE", "WOID", "TaskNoteId") },
            { "solution", new PreviewSource("SOLUTION", "SOLUTIONID", null, null, null) }
        };

        private static readonly ConcurrentDictionary<string, XslCompiledTransform> Transforms = new ConcurrentDictionary<string, XslCompiledTransform>(StringComparer.OrdinalIgnoreCase);

        internal Administration()
        {
        }

        public DepartmentCollection FindDepartmentsByName(DBSession session, string name)
        {
            return DepartmentDAO.Instance().GetDepartmentsByName(session, name);
        }

        public User GetUser(DBSession session, int id)
        {
            return UserDAO.Instance().Retrieve(session, id);
        }

        /// <summary>
        /// A department fills in the department number when it has a number of its own and the
        /// current number is missing or another one.
        /// </summary>
        public bool CanDepartmentPopulateDepartmentNumber(DepartmentInfo department, DepartmentNumberInfo currentDepartmentNumber)
        {
            if (department == null || String.IsNullOrEmpty(department.Number))
            {
                return false;
            }
            return currentDepartmentNumber == null || !currentDepartmentNumber.Equals(new DepartmentNumberInfo(department.Number));
        }

        /// <summary>
        /// A department number fills in the department when it is a real number and the current
        /// department is missing or does not carry that number.
        /// </summary>
        public bool CanDepartmentNumberPopulateDepartment(DepartmentInfo currentDepartment, DepartmentNumberInfo departmentNumber)
        {
            if (departmentNumber == null || String.IsNullOrEmpty(departmentNumber.Number))
            {
                return false;
            }
            return currentDepartment == null || !departmentNumber.Equals(new DepartmentNumberInfo(currentDepartment.Number));
        }

        /// <summary>
        /// Renders the preview of one record as HTML: the record of the section ("helpDesk" = the
        /// work order with its notes, "solution" = the solution) is written as XML and transformed
        /// with the XSL file of that name in the Data folder next to the program.
        /// </summary>
        public string GetPreviewReport(DBSession session, string resourceNamespace, string section, string name, string xslFileName, int id)
        {
            PreviewSource source = PreviewSources[section];

            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("preview");
            root.SetAttribute("resourceNamespace", resourceNamespace);
            root.SetAttribute("section", section);
            root.SetAttribute("name", name);
            root.SetAttribute("id", id.ToString(CultureInfo.InvariantCulture));
            document.AppendChild(root);

            DataTable record = session.Select("SELECT * FROM " + source.Table + " WHERE " + source.KeyColumn + " = @p0", id);
            if (record.Rows.Count == 0)
            {
                throw new ObjectNotFoundException(String.Format(CultureInfo.InvariantCulture, "No {0} row with {1} = {2} was found.", source.Table, source.KeyColumn, id));
            }
            root.AppendChild(CreateRecordElement(document, "record", record, record.Rows[0]));

            if (source.ChildTable != null)
            {
                XmlElement children = document.CreateElement("children");
                children.SetAttribute("table", source.ChildTable);
                DataTable rows = session.Select("SELECT * FROM " + source.ChildTable + " WHERE " + source.ChildKeyColumn + " = @p0 ORDER BY " + source.ChildOrderColumn, id);
                foreach (DataRow row in rows.Rows)
                {
                    children.AppendChild(CreateRecordElement(document, "record", rows, row));
                }
                root.AppendChild(children);
            }

            using (StringWriter writer = new Utf8StringWriter())
            {
                XslCompiledTransform transform = GetTransform(xslFileName);
                using (XmlWriter xmlWriter = XmlWriter.Create(writer, transform.OutputSettings))
                {
                    transform.Transform(document, xmlWriter);
                }
                return writer.ToString();
            }
        }

        public void Dispose()
        {
        }

        private static XmlElement CreateRecordElement(XmlDocument document, string elementName, DataTable table, DataRow row)
        {
            XmlElement element = document.CreateElement(elementName);
            foreach (DataColumn column in table.Columns)
            {
                object value = row[column];
                if (value == null || value == DBNull.Value)
                {
                    continue;
                }
                XmlElement field = document.CreateElement("field");
                field.SetAttribute("name", column.ColumnName);
                field.InnerText = FormatValue(column.ColumnName, value);
                element.AppendChild(field);
            }
            return element;
        }

        /// <summary>
        /// Dates are stored as julian day numbers; columns named as dates are shown as local
        /// date and time.
        /// </summary>
        private static string FormatValue(string columnName, object value)
        {
            if (value is double && IsDateColumn(columnName))
            {
                DateTime date = DatabaseDialectHelper.FromJulian((double)value);
                return date.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
            }
            if (value is byte[])
            {
                return String.Empty;
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static bool IsDateColumn(string columnName)
        {
            string upper = columnName.ToUpperInvariant();
            return upper.Contains("DATE") || upper == "COMPLETED" || upper == "LASTMODIFIED" || upper == "REQUESTORENTERED";
        }

        private static XslCompiledTransform GetTransform(string xslFileName)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Data", xslFileName);
            return Transforms.GetOrAdd(path, p =>
            {
                XslCompiledTransform transform = new XslCompiledTransform();
                transform.Load(p);
                return transform;
            });
        }

        /// <summary>The preview is handed on as text meant for UTF-8 pages, so the HTML declares UTF-8.</summary>
        private class Utf8StringWriter : StringWriter
        {
            public Utf8StringWriter()
                : base(CultureInfo.InvariantCulture)
            {
            }

            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }
        }

        private class PreviewSource
        {
            public PreviewSource(string table, string keyColumn, string childTable, string childKeyColumn, string childOrderColumn)
            {
                Table = table;
                KeyColumn = keyColumn;
                ChildTable = childTable;
                ChildKeyColumn = childKeyColumn;
                ChildOrderColumn = childOrderColumn;
            }

            public string Table { get; private set; }
            public string KeyColumn { get; private set; }
            public string ChildTable { get; private set; }
            public string ChildKeyColumn { get; private set; }
            public string ChildOrderColumn { get; private set; }
        }
    }

    public class AdministrationException : BaseException
    {
        public AdministrationException(Exception innerException, ErrorCode errorCode, params object[] args)
            : base(innerException, errorCode, args)
        {
        }
    }
}
