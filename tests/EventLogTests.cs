/*
 * Checks CustomEventLog and EventLogLogger against a throwaway event source: entries written
 * directly and through the logger arrive with the expected type, id, category and message, and
 * message strings are built from a message file.
 */
using System;
using System.Diagnostics;
using System.IO;
using Quariza.Utils;
using Quariza.Utils.Diagnostics;
using Xunit;

namespace Quariza.Tests
{
	public class EventLogTests
	{
		private class LoggedException : Exception, IEventLoggedException
		{
			public uint MessageId { get { return 300; } }
			public short CategoryId { get { return 4; } }
			public string[] InsertionStrings { get { return new string[] { "disk", "full" }; } }
		}

		/// <summary>
		/// A new source name for each test instance keeps runs from seeing each other's entries.
		/// </summary>
		private readonly string m_Source = "QuarizaTest" + Guid.NewGuid().ToString("N");

		public EventLogTests()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			// Under Mono this sends the event log to a fresh local folder, so no system log is
			// touched.
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + folder);
		}

		[Fact]
		public void EntriesAreWrittenToTheNewSource()
		{
			CustomEventLog log = new CustomEventLog(m_Source, "Messages.dll");
			Assert.True(EventLog.SourceExists(m_Source));

			log.WriteSuccess(2, 100, new string[] { "a", "b" });
			// The source exists now, so a second log on it registers nothing.
			new CustomEventLog(m_Source, "Messages.dll").WriteError(3, 200, null);

			EventLogLogger logger = new EventLogLogger(log);
			logger.OnError(new LoggedException());
			// An exception that is not an IEventLoggedException writes nothing, so the log holds
			// three entries, not four.
			logger.OnError(new InvalidOperationException("not logged"));

			EventLogEntryCollection entries = new EventLog(m_Source).Entries;
			Assert.Equal(3, entries.Count);
			// The entry message joins the insertion strings with newlines, and a null array gives
			// an empty message.
			AssertEntry(entries[0], EventLogEntryType.Information, 100, 2, "a\nb");
			AssertEntry(entries[1], EventLogEntryType.Error, 200, 3, "");
			AssertEntry(entries[2], EventLogEntryType.Error, 300, 4, "disk\nfull");
		}

		[Fact]
		public void GetMessageStringForMessageIDFillsTheInsertionStrings()
		{
			string messages = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Messages.dll");
			CustomEventLog log = new CustomEventLog(m_Source, messages);

			// The filled text keeps the message file's line endings, while message 101 and a
			// missing file both give an empty string.
			Assert.Equal("Disk C: is 90% full.\r\nCheck C:.\n", log.GetMessageStringForMessageID(100, new string[] { "C:", "90" }));
			Assert.Equal("", CustomEventLog.GetMessageStringForMessageID(101, messages, new string[0]));
			Assert.Equal("", CustomEventLog.GetMessageStringForMessageID(100, messages + ".missing", new string[0]));
		}

		private static void AssertEntry(EventLogEntry entry, EventLogEntryType type, long id, short category, string message)
		{
			Assert.Equal(type, entry.EntryType);
			Assert.Equal(id, entry.InstanceId);
			Assert.Equal(category, entry.CategoryNumber);
			Assert.Equal(message, entry.Message);
		}
	}
}
