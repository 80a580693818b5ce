using System;
using System.Text;

namespace BrariVan.Framework.ErrorHandling
{
    /// <summary>
    /// An error code: a name and a numeric id. Sets of codes derive from this class and declare static instances
    /// (ErrorCode 1000s, DataAccessErrorCode 2000s, CredentialsErrorCode 3000s, HelpDeskErrorCode 4000s,
    /// ServiceManagementErrorCode 5000s, others 6000s and up). Two codes are equal when their ids are equal.
    /// </summary>
    public class ErrorCode
    {
        public static readonly ErrorCode ComponentInitializationError = new ErrorCode("ComponentInitializationError", 1001);

        public ErrorCode(string name, int id)
        {
            Name = name;
            Id = id;
        }

        public string Name { get; private set; }

        public int Id { get; private set; }

        public override bool Equals(object obj)
        {
            ErrorCode other = obj as ErrorCode;
            return other != null && other.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Root of the product's exceptions. The message is the code name followed by the arguments.
    /// </summary>
    public class BaseException : Exception
    {
        public BaseException(ErrorCode code, params object[] args)
            : base(BuildMessage(code, args))
        {
            ErrorCode = code;
            Arguments = args ?? new object[0];
        }

        public BaseException(Exception inner, ErrorCode code, params object[] args)
            : base(BuildMessage(code, args), inner)
        {
            ErrorCode = code;
            Arguments = args ?? new object[0];
        }

        public BaseException(string message)
            : base(message)
        {
            Arguments = new object[0];
        }

        public BaseException(string message, Exception inner)
            : base(message, inner)
        {
            Arguments = new object[0];
        }

        public ErrorCode ErrorCode { get; private set; }

        public object[] Arguments { get; private set; }

        private static string BuildMessage(ErrorCode code, object[] args)
        {
            string name = code == null ? "UnknownError" : code.Name;
            if (args == null || args.Length == 0)
            {
                return name;
            }
            string[] texts = new string[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                texts[i] = args[i] == null ? "null" : args[i].ToString();
            }
            return name + ": " + string.Join(", ", texts);
        }
    }

    public static class ErrorUtility
    {
        /// <summary>
        /// A readable report of an exception and its inner exceptions: type, error code, message and stack trace of each.
        /// </summary>
        public static string GetExceptionReport(Exception exception)
        {
            if (exception == null)
            {
                return string.Empty;
            }
            StringBuilder report = new StringBuilder();
            int level = 0;
            for (Exception current = exception; current != null; current = current.InnerException, level++)
            {
                if (level > 0)
                {
                    report.AppendLine();
                    report.AppendLine("--- Inner exception (" + level + ") ---");
                }
                report.AppendLine("Type: " + current.GetType().FullName);
                BaseException baseException = current as BaseException;
                if (baseException != null && baseException.ErrorCode != null)
                {
                    report.AppendLine("Error code: " + baseException.ErrorCode.Name + " (" + baseException.ErrorCode.Id + ")");
                }
                report.AppendLine("Message: " + current.Message);
                if (current.StackTrace != null)
                {
                    report.AppendLine("Stack trace:");
                    report.AppendLine(current.StackTrace);
                }
            }
            return report.ToString().TrimEnd();
        }
    }
}
