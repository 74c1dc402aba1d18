/*
 * Defines the logging contract and a file logger that writes each entry as one appended line. All
 * Logger instances share one file and one lock, and each tags its lines with the full name of the
 * type it was made for.
 */
using System;
using System.IO;
using Logging.Interfaces;
using Newtonsoft.Json;

namespace Logging.Interfaces
{
    public interface ILogger
    {
        void Debug(string message);

        void Warn(string message);

        void Error(string message, object details);

        void Error(Exception exception);
    }
}

namespace Logging
{
    /// <summary>
    /// Appends one line per entry, with time, level, type and message, to ValneTia.log in the
    /// user's temp folder.
    /// </summary>
    public class Logger : ILogger
    {
        public static readonly string LogFile = Path.Combine(Path.GetTempPath(), "ValneTia.log");
        /// <summary>
        /// Static so every Logger, whatever its type, takes the same lock, and appends from threads
        /// in this process do not run at once.
        /// </summary>
        private static readonly object fileLock = new object();
        private readonly string typeName;

        public Logger(Type type)
        {
            typeName = type.FullName;
        }

        public void Debug(string message)
        {
            write("DEBUG", message);
        }

        public void Warn(string message)
        {
            write("WARN", message);
        }

        public void Error(string message, object details)
        {
            string detailText;
            // Details that Json.NET cannot serialize fall back to their ToString text, so logging
            // an error does not throw for that reason.
            try
            {
                detailText = JsonConvert.SerializeObject(details);
            }
            catch (Exception)
            {
                detailText = Convert.ToString(details);
            }
            write("ERROR", message + " " + detailText);
        }

        public void Error(Exception exception)
        {
            write("ERROR", exception.ToString());
        }

        private void write(string level, string message)
        {
            // The round-trip format o writes the local time with its UTC offset.
            string line = string.Format("{0:o} {1} {2}: {3}{4}", DateTime.Now, level, typeName, message, Environment.NewLine);
            try
            {
                lock (fileLock)
                {
                    File.AppendAllText(LogFile, line);
                }
            }
            catch (IOException)
            {
                // When the file cannot be written, the line goes to standard error instead of
                // being lost.
                Console.Error.Write(line);
            }
        }
    }
}
