/*
 * Every public logging call goes through Emit, which reads the LogLevel setting on each call,
 * filters by level, formats the message and passes it to Write. Write builds a single line and
 * appends it under one shared lock. That line holds a timestamp, the padded level, the thread id,
 * the optional category and any exception text. TraceIn and TraceOut are used as a pair: TraceIn
 * may record the caller's name and returns a running Stopwatch, and TraceOut stops it and reports
 * the elapsed milliseconds. The level is not cached here.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using BrariVan.Core.Configuration;

namespace BrariVan.Utility.Common.Logging
{
    /// <summary>
    /// Names the part of the program a log line comes from.
    /// </summary>
    public class LoggingCategory
    {
        public LoggingCategory(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Write puts this in brackets after the thread id; a null Name gives "[]".
        /// </summary>
        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Levelled logging to the file named by the LogFile setting, or to the console (standard error) when it is
    /// empty. The LogLevel setting (Trace, Debug, Info, Warn, Error, Off; default Info) sets the lowest level
    /// written; the Force variants are written at any level but Off.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// The numeric order matters: a level passes when its value is at least the configured one,
        /// so Off, the highest value, passes nothing. The names must match the LogLevel setting
        /// text, since ConfiguredLevel parses it by name, ignoring case.
        /// </summary>
        private enum Level
        {
            Trace = 0,
            Debug = 1,
            Info = 2,
            Warn = 3,
            Error = 4,
            Off = 5
        }

        /// <summary>
        /// Static, so it serializes writes from every thread in the process and two lines never
        /// overlap in the same append.
        /// </summary>
        private static readonly object WriteLock = new object();

        /// <summary>
        /// Lets callers skip building costly messages; false when LogLevel is Info or higher.
        /// </summary>
        public static bool IsDebugLoggingEnabled
        {
            get { return IsEnabled(Level.Debug); }
        }

        public static bool IsInfoLoggingEnabled
        {
            get { return IsEnabled(Level.Info); }
        }

        /// <summary>
        /// Starts timing a call; the entry is logged at Trace level with the calling method's name.
        /// </summary>
        public static Stopwatch TraceIn(LoggingCategory category)
        {
            // When Trace is off, method stays null and no stack walk is paid, but a watch is still
            // returned so TraceOut can be called without a check.
            string method = null;
            if (IsEnabled(Level.Trace))
            {
                // CallerName skips its own frame and TraceIn's, so this names the method that
                // called TraceIn.
                method = CallerName();
                Write(Level.Trace, category, null, "Enter " + method);
            }
            return Stopwatch.StartNew(method);
        }

        public static void TraceOut(LoggingCategory category, Stopwatch watch)
        {
            // A null watch returns quietly.
            if (watch == null)
            {
                return;
            }
            watch.Stop();
            if (IsEnabled(Level.Trace))
            {
                // MethodName is null when Trace was off at TraceIn but is on now; the fallback
                // then names the caller of TraceOut. A time of 1.23456 ms is written as "1.235
                // ms".
                string method = watch.MethodName ?? CallerName();
                Write(Level.Trace, category, null,
                    string.Format(CultureInfo.InvariantCulture, "Exit {0} ({1:0.###} ms)", method, watch.Elapsed.TotalMilliseconds));
            }
        }

        public static void Debug(string format, params object[] args)
        {
            Emit(Level.Debug, false, null, null, format, args);
        }

        public static void Debug(LoggingCategory category, string format, params object[] args)
        {
            Emit(Level.Debug, false, category, null, format, args);
        }

        public static void Info(string format, params object[] args)
        {
            Emit(Level.Info, false, null, null, format, args);
        }

        public static void InfoForce(string format, params object[] args)
        {
            Emit(Level.Info, true, null, null, format, args);
        }

        public static void InfoForce(LoggingCategory category, string format, params object[] args)
        {
            Emit(Level.Info, true, category, null, format, args);
        }

        public static void Warn(string format, params object[] args)
        {
            Emit(Level.Warn, false, null, null, format, args);
        }

        public static void Warn(Exception exception, string format, params object[] args)
        {
            Emit(Level.Warn, false, null, exception, format, args);
        }

        public static void Warn(LoggingCategory category, string format, params object[] args)
        {
            Emit(Level.Warn, false, category, null, format, args);
        }

        public static void WarnForce(string format, params object[] args)
        {
            Emit(Level.Warn, true, null, null, format, args);
        }

        public static void WarnForce(LoggingCategory category, Exception exception, string format, params object[] args)
        {
            Emit(Level.Warn, true, category, exception, format, args);
        }

        public static void Error(Exception exception)
        {
            // Args are null, so FormatMessage returns the message as is and braces inside it are
            // not read as placeholders.
            Emit(Level.Error, false, null, exception, exception == null ? string.Empty : exception.Message, null);
        }

        public static void Error(string format, params object[] args)
        {
            Emit(Level.Error, false, null, null, format, args);
        }

        public static void Error(Exception exception, string format, params object[] args)
        {
            Emit(Level.Error, false, null, exception, format, args);
        }

        public static void Error(LoggingCategory category, Exception exception, string format, params object[] args)
        {
            Emit(Level.Error, false, category, exception, format, args);
        }

        private static void Emit(Level level, bool force, LoggingCategory category, Exception exception, string format, object[] args)
        {
            // Force skips only the level comparison; Off still silences everything. With
            // LogLevel=Error, WarnForce (3) is written and Warn returns.
            Level configured = ConfiguredLevel();
            if (configured == Level.Off || (!force && level < configured))
            {
                return;
            }
            Write(level, category, exception, FormatMessage(format, args));
        }

        private static bool IsEnabled(Level level)
        {
            Level configured = ConfiguredLevel();
            // The same test as Emit without force.
            return configured != Level.Off && level >= configured;
        }

        private static Level ConfiguredLevel()
        {
            string text = SystemSettings.Get("LogLevel");
            Level level;
            // Missing, empty or unknown text such as "Verbose" falls back to Info. Numeric text
            // also parses, so "4" gives Error.
            if (string.IsNullOrEmpty(text) || !Enum.TryParse(text.Trim(), true, out level))
            {
                return Level.Info;
            }
            return level;
        }

        private static string FormatMessage(string format, object[] args)
        {
            if (format == null)
            {
                return string.Empty;
            }
            // With no args the format is returned untouched, so a plain message with literal
            // braces does not throw.
            if (args == null || args.Length == 0)
            {
                return format;
            }
            try
            {
                return string.Format(CultureInfo.InvariantCulture, format, args);
            }
            catch (FormatException)
            {
                // A bad format such as "bad {x}" with args 5 and "abc" does not throw out of the
                // logger; it is written as "bad {x} [5, abc]".
                return format + " [" + string.Join(", ", args) + "]";
            }
        }

        private static void Write(Level level, LoggingCategory category, Exception exception, string message)
        {
            StringBuilder line = new StringBuilder();
            line.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
            // Padding to five letters aligns "INFO " and "WARN " with "DEBUG", "TRACE" and
            // "ERROR".
            line.Append(' ').Append(level.ToString().ToUpperInvariant().PadRight(5));
            line.Append(" [").Append(SystemUtility.CurrentThreadId).Append(']');
            if (category != null)
            {
                line.Append(" [").Append(category.Name).Append(']');
            }
            line.Append(' ').Append(message);
            if (exception != null)
            {
                // The exception's ToString, with its type, message and stack trace, goes on the
                // following lines.
                line.AppendLine();
                line.Append(exception.ToString());
            }
            string text = line.ToString();
            // The path is looked up on every write.
            string file = SystemSettings.GetPath("LogFile");
            lock (WriteLock)
            {
                if (string.IsNullOrEmpty(file))
                {
                    Console.Error.WriteLine(text);
                    return;
                }
                try
                {
                    // A bare file name has no folder, so no folder is created and the file is
                    // relative to the current directory.
                    string folder = Path.GetDirectoryName(file);
                    if (!string.IsNullOrEmpty(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }
                    File.AppendAllText(file, text + Environment.NewLine);
                }
                catch (IOException)
                {
                    // On I/O or permission failure the line goes to standard error instead of
                    // being lost; any other exception propagates to the caller.
                    Console.Error.WriteLine(text);
                }
                catch (UnauthorizedAccessException)
                {
                    Console.Error.WriteLine(text);
                }
            }
        }

        private static string CallerName()
        {
            System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace(2, false);
            MethodBase method = trace.FrameCount > 0 ? trace.GetFrame(0).GetMethod() : null;
            if (method == null)
            {
                // An empty stack gives "?".
                return "?";
            }
            // Short type name and method, without the namespace, e.g. "Handler.Run".
            return (method.DeclaringType == null ? string.Empty : method.DeclaringType.Name + ".") + method.Name;
        }
    }
}
