/*
 * Writes an indented text log to a single file through static state shared by every caller: one
 * open writer, a path and an indent level. The writer opens lazily on the first Write, or at once
 * when the path is set or the file is emptied, and each opening writes a timestamp banner. The
 * paired WriteElement…ing and …ed methods move the level in opposite directions, so an element's
 * start and end lines line up and its nested lines sit one step further in.
 */
using System;
using System.IO;

namespace RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL
{
    public class Log
    {
        private static StreamWriter logFile = null;
        private static int Level = 0;
        /// <summary>
        /// Default path used until FileLogPath is assigned.
        /// </summary>
        private static string fileLogPath = "d:\\temp\\xml\\update.log";

        public static string FileLogPath
        {
            get { return fileLogPath; }
            set { 
                fileLogPath = value; 
                // Setting the path reopens the log at once in append mode, closing any writer
                // already open, so a banner is written to the new file straight away.
                OpenLogFile(true);
            }
        }

        ~Log()
        {
            CloseLogFile();
        }

        private static void CloseLogFile()
        {
            logFile.Flush();
            logFile.WriteLine(string.Empty);
            logFile.WriteLine(string.Empty);
            logFile.Flush();
            logFile.Close();
        }

        public static void EmptyLogFile()
        {
            // Opening with append false replaces the file's content with a fresh banner.
            OpenLogFile(false);
        }

        private static void OpenLogFile(bool append)
        {
            if (logFile != null)
                CloseLogFile();
            // The closed writer is dropped: when the new path cannot be opened, a later write or
            // path opens the file again instead of writing to a closed writer.
            logFile = null;

            logFile = new StreamWriter(FileLogPath, append);
            DateTime date = DateTime.Now;
            string output = date.ToLongDateString() + " " + date.ToLongTimeString();
            logFile.WriteLine("");
            // The dash lines match the banner text's length: a date and time text of 40 characters
            // gets two rules of 40 dashes around it.
            logFile.WriteLine(string.Empty.PadLeft(output.Length, '-'));
            logFile.WriteLine(output);
            logFile.WriteLine(string.Empty.PadLeft(output.Length, '-'));
            logFile.WriteLine(string.Empty);
        }

        public static void IndentLeft()
        {
            Indent(-1);
        }

        public static void IndentRight()
        {
            Indent(1);
        }

        private static void Indent(int value)
        {
            Level += value;
        }

        public static void WriteElementLoaded(string elementName)
        {
            Write(string.Format("{0} loaded", elementName));
            IndentLeft();
        }

        public static void WriteElementLoading(string elementName)
        {
            // The level rises before the line is written and, in WriteElementLoaded, falls after
            // it, so both lines print at the same indent.
            IndentRight();
            Write(string.Format("Loading {0}", elementName));
        }

        public static void WriteElementCreated(string elementName)
        {
            Write(string.Format("{0} created", elementName));
            IndentLeft();
        }

        public static void WriteElementCreating(string elementName)
        {
            IndentRight();
            Write(string.Format("Creating {0}", elementName));
        }

        public static void WriteElementUpgraded(string elementName)
        {
            Write(string.Format("{0} upgraded", elementName));
            IndentLeft();
        }

        public static void WriteElementUpgrading(string elementName)
        {
            IndentRight();
            Write(string.Format("Upgrading {0}", elementName));
        }

        public static void WriteException(Exception ex, string userMessage, string additionalData)
        {
            if (ex == null)
                return;

            IndentLeft();
            Write(string.Empty);
            Write(string.Empty);
            Write("***************************************************************");
            if (userMessage != null)
                Write("EXCEPTION: " + userMessage);
            else
                Write("EXCEPTION:");
            if (additionalData != null)
                Write(additionalData);
            Write(string.Format("{0} {1}", ex.Message, ex.StackTrace));
            Write("***************************************************************");
            Write(string.Empty);
            Write(string.Empty);
            IndentRight();
            IndentLeft();
        }
        
        public static void Write(string value)
        {
            Write(value, LogType.Information);
        }

        public static void Write(string value, LogType type)
        {
            if (logFile == null)
                OpenLogFile(true);

            // An empty value becomes a blank line with no indent prefix and no flush.
            if (value == string.Empty)
            {
                logFile.WriteLine(string.Empty);
                return;
            }

            if (Level > 0)
                value = ".  " + value;

            // The indent is three spaces per level above the first. At level 3 a line gets the ".
            // " prefix and six spaces before it; at level 1 it gets only the prefix; at zero or
            // below it gets neither.
            logFile.WriteLine(value.PadLeft(value.Length + ((CorrectLevel(Level) - 1) * 3), ' '));
            // Every line is flushed, so the file is current even if the writer is never closed.
            logFile.Flush();
        }

        private static int CorrectLevel(int level)
        {
            if (level < 1)
                return 1;
            else
                return level;
        }

        internal static void WriteImportant(string value)
        {
            // The banner is written one level further out, and the level is restored afterwards.
            IndentLeft();
            Write("++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
            Write("IMPORTANT: " + value);
            Write("++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
            IndentRight();
        }
    }
}
