using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using BrariVan.Core.Configuration;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.Localization
{
    /// <summary>
    /// The string tables of the string file (Data/strings.txt): labels, web-site texts and system-log messages.
    /// </summary>
    public enum LocalizerDataType
    {
        Label = 0,
        WebSiteDB = 1,
        SystemMessage = 2
    }

    /// <summary>
    /// Label ids the code names.
    /// </summary>
    public enum LabelIndex
    {
        Solution = 2101
    }

    /// <summary>
    /// Metadata ids of the work order fields that can have a configured default value (table FIELDMETADATA).
    /// </summary>
    public enum WorkOrderMetadataName
    {
        Asset = 1201,
        Requestor = 1202,
        Summary = 1203,
        Priority = 1204,
        Hours = 1205,
        Charge = 1206,
        Location = 1207,
        Department = 1208,
        UserLookup1 = 1211,
        UserLookup2 = 1212,
        UserLookup3 = 1213,
        UserLookup4 = 1214,
        UserLookup5 = 1215,
        UserLookup6 = 1216,
        UserLookup7 = 1217,
        UserLookup8 = 1218,
        DateTimeField1 = 1221,
        DateTimeField2 = 1222,
        DateTimeField3 = 1223,
        DateTimeField4 = 1224,
        SingleLineTextField1 = 1231,
        SingleLineTextField2 = 1232,
        SingleLineTextField3 = 1233,
        SingleLineTextField4 = 1234,
        SingleLineTextField5 = 1235,
        SingleLineTextField6 = 1236,
        NumericField1 = 1241,
        NumericField2 = 1242,
        TypeMenu = 1243,
        SubtypeMenu = 1244,
        CategoryMenu = 1245,
        DateRequested = 1252,
        EnterCompletionDate = 1253,
        Status = 1254
    }

    /// <summary>
    /// A field's stored metadata: its configured default value (null or empty when none).
    /// </summary>
    public class FieldMetadata
    {
        public FieldMetadata(string defaultValue)
        {
            DefaultValue = defaultValue;
        }

        public string DefaultValue { get; private set; }
    }

    /// <summary>
    /// A field's metadata as seen through a localizer.
    /// </summary>
    public class LocalizedMetadata
    {
        public LocalizedMetadata(FieldMetadata metadata)
        {
            Metadata = metadata;
        }

        public FieldMetadata Metadata { get; private set; }
    }

    /// <summary>
    /// A text to be localized later.
    /// </summary>
    public abstract class LocalizedString
    {
        public abstract string Localize(ILocalizer localizer);
    }

    /// <summary>
    /// A text that is already localized (or needs no localization), used as it is.
    /// </summary>
    public class LocalizedStringWithNoSubstitutions : LocalizedString
    {
        private readonly string _text;

        public LocalizedStringWithNoSubstitutions(string text)
        {
            _text = text;
        }

        public override string Localize(ILocalizer localizer)
        {
            return _text;
        }

        public override string ToString()
        {
            return _text;
        }
    }

    public interface ILocalizer
    {
        /// <summary>The label; "[id]" when the table has no such id.</summary>
        string this[int id] { get; }

        string GetLabelLocalized(int id);

        /// <summary>The label, or defaultText when the table has no such id.</summary>
        string GetLabelLocalized(int id, string defaultText);

        /// <summary>The text of the given table; "[id]" when the table has no such id.</summary>
        string GetLocalizedString(int id, LocalizerDataType dataType);

        /// <summary>The metadata of a field, or null when the field has none.</summary>
        LocalizedMetadata GetLocalizedMetadata(int metadataId);

        /// <summary>True when the field has metadata with a non-empty default value.</summary>
        bool HasDefaultValue(int metadataId, out LocalizedMetadata metadata);

        bool HasDefaultValue(WorkOrderMetadataName field, out LocalizedMetadata metadata);
    }

    public static class Localization
    {
        public const string StringFileName = "strings.txt";

        private static readonly object SyncRoot = new object();
        private static Dictionary<LocalizerDataType, Dictionary<int, string>> _tables;

        /// <summary>
        /// A localizer. Texts come from the string file; field metadata is read from the
        /// database the first time the localizer needs it.
        /// </summary>
        public static ILocalizer GetDefaultLocalizer()
        {
            return new Localizer(Tables());
        }

        public static string GetLocalizedString(ILocalizer localizer, LocalizedString text)
        {
            if (text == null)
            {
                return null;
            }
            return text.Localize(localizer ?? GetDefaultLocalizer());
        }

        /// <summary>
        /// string.Format in the current culture; a text whose placeholders do not fit the values keeps its
        /// placeholders and gets the values appended.
        /// </summary>
        internal static string Format(string text, object[] args)
        {
            if (text == null || args == null || args.Length == 0)
            {
                return text;
            }
            try
            {
                return string.Format(CultureInfo.CurrentCulture, text, args);
            }
            catch (FormatException)
            {
                return text + " (" + string.Join(", ", args) + ")";
            }
        }

        private static Dictionary<LocalizerDataType, Dictionary<int, string>> Tables()
        {
            lock (SyncRoot)
            {
                if (_tables == null)
                {
                    _tables = LoadTables(FindStringFile());
                }
                return _tables;
            }
        }

        private static string FindStringFile()
        {
            List<string> candidates = new List<string>();
            candidates.Add(Path.Combine(AppContext.BaseDirectory, "Data", StringFileName));
            string configFile = Environment.GetEnvironmentVariable(SystemSettings.ConfigFileVariable);
            if (!string.IsNullOrEmpty(configFile))
            {
                string folder = Path.GetDirectoryName(Path.GetFullPath(configFile));
                candidates.Add(Path.Combine(folder, "Data", StringFileName));
                candidates.Add(Path.Combine(folder, StringFileName));
            }
            candidates.Add(Path.Combine(AppContext.BaseDirectory, StringFileName));
            foreach (string candidate in candidates)
            {
                if (File.Exists(candidate))
                {
                    return candidate;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads "[Label]", "[WebSiteDB]", "[SystemMessage]" sections of "id=text" lines; "#" starts a comment line,
        /// and \n, \t and \\ in a text stand for a line break, a tab and a backslash.
        /// </summary>
        private static Dictionary<LocalizerDataType, Dictionary<int, string>> LoadTables(string file)
        {
            Dictionary<LocalizerDataType, Dictionary<int, string>> tables = new Dictionary<LocalizerDataType, Dictionary<int, string>>();
            foreach (LocalizerDataType type in Enum.GetValues(typeof(LocalizerDataType)))
            {
                tables[type] = new Dictionary<int, string>();
            }
            if (file == null)
            {
                return tables;
            }
            Dictionary<int, string> current = tables[LocalizerDataType.Label];
            foreach (string rawLine in File.ReadAllLines(file, Encoding.UTF8))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    LocalizerDataType type;
                    if (!Enum.TryParse(line.Substring(1, line.Length - 2), true, out type))
                    {
                        throw new InvalidDataException("Unknown string table " + line + " in " + file);
                    }
                    current = tables[type];
                    continue;
                }
                int separator = rawLine.IndexOf('=');
                int id;
                if (separator < 0 || !int.TryParse(rawLine.Substring(0, separator).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                {
                    throw new InvalidDataException("Bad line in " + file + ": " + rawLine);
                }
                current[id] = Unescape(rawLine.Substring(separator + 1));
            }
            return tables;
        }

        private static string Unescape(string text)
        {
            StringBuilder result = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    char next = text[i + 1];
                    if (next == 'n') { result.Append('\n'); i++; continue; }
                    if (next == 't') { result.Append('\t'); i++; continue; }
                    if (next == '\\') { result.Append('\\'); i++; continue; }
                }
                result.Append(c);
            }
            return result.ToString();
        }
    }

    internal sealed class Localizer : ILocalizer
    {
        private readonly Dictionary<LocalizerDataType, Dictionary<int, string>> _tables;
        private Dictionary<int, FieldMetadata> _metadata;

        public Localizer(Dictionary<LocalizerDataType, Dictionary<int, string>> tables)
        {
            _tables = tables;
        }

        public string this[int id]
        {
            get { return GetLabelLocalized(id); }
        }

        public string GetLabelLocalized(int id)
        {
            return GetLocalizedString(id, LocalizerDataType.Label);
        }

        public string GetLabelLocalized(int id, string defaultText)
        {
            string text;
            return _tables[LocalizerDataType.Label].TryGetValue(id, out text) ? text : defaultText;
        }

        public string GetLocalizedString(int id, LocalizerDataType dataType)
        {
            string text;
            Dictionary<int, string> table;
            if (_tables.TryGetValue(dataType, out table) && table.TryGetValue(id, out text))
            {
                return text;
            }
            return "[" + id.ToString(CultureInfo.InvariantCulture) + "]";
        }

        public LocalizedMetadata GetLocalizedMetadata(int metadataId)
        {
            FieldMetadata metadata;
            if (!Metadata().TryGetValue(metadataId, out metadata))
            {
                return null;
            }
            return new LocalizedMetadata(metadata);
        }

        public bool HasDefaultValue(int metadataId, out LocalizedMetadata metadata)
        {
            metadata = GetLocalizedMetadata(metadataId);
            return metadata != null && !string.IsNullOrEmpty(metadata.Metadata.DefaultValue);
        }

        public bool HasDefaultValue(WorkOrderMetadataName field, out LocalizedMetadata metadata)
        {
            return HasDefaultValue((int)field, out metadata);
        }

        private Dictionary<int, FieldMetadata> Metadata()
        {
            if (_metadata != null)
            {
                return _metadata;
            }
            Dictionary<int, FieldMetadata> metadata = new Dictionary<int, FieldMetadata>();
            DBSession session = DBSession.OpenNew(null);
            try
            {
                using (session.Connect())
                {
                    DataTable table = session.Select("SELECT METADATAID, DEFAULTVALUE FROM FIELDMETADATA");
                    foreach (DataRow row in table.Rows)
                    {
                        metadata[Convert.ToInt32(row["METADATAID"], CultureInfo.InvariantCulture)] = new FieldMetadata(row["DEFAULTVALUE"] as string);
                    }
                }
            }
            finally
            {
                session.Close();
            }
            _metadata = metadata;
            return metadata;
        }
    }
}
