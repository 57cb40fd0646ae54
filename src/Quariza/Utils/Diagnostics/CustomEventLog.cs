using System;
using System.Diagnostics;
using System.Text;
using System.Runtime.InteropServices;

namespace Quariza.Utils.Diagnostics
{
	/// <summary>
	/// CustomEventLog class provides a mechanism for components to leverage a specific 
	/// message resource section within a message.dll, regardless of the executable name.
	/// </summary>
	public class CustomEventLog
	{
		private readonly string _eventLogSourceName;
		private readonly string _messageResourceFile;

		/// <summary>
		/// Constructors initializes an event log instance with a specified
		/// message resource.  If a source already exists, the event log will
		/// be assocaited with the existing source name.  If the source doesnt
		/// exist, it will be created.
		/// </summary>
		/// <param name="sourceName">Event Log SourceName</param>
		/// <param name="messageResourceFile">File containting event log message resource</param>
		/// <param name="categoryResourceFile">File containing event log category resources</param>
		/// <param name="categoryCount">Number of categories</param>
		/// <param name="parameterResourceFile">File containing parameter resource file</param>
		public CustomEventLog(string sourceName, string messageResourceFile, string categoryResourceFile = "", int categoryCount = 0, string parameterResourceFile = "")
		{
			_eventLogSourceName = sourceName;
			_messageResourceFile = messageResourceFile;

			//Only create event source if it doesnt already exist to avoid requiring elevated priviliges in every situation
			if (!EventLog.SourceExists(_eventLogSourceName))
			{
				// Source and log name are the same string, so a new source gets its own log of
				// that name.
				EventSourceCreationData eventLogCreationData = new EventSourceCreationData(sourceName, sourceName)
				{
					MessageResourceFile = messageResourceFile,
					CategoryResourceFile = categoryResourceFile,
					CategoryCount = categoryCount,
					ParameterResourceFile = parameterResourceFile
				};

				// Registering a source needs write access to the registry, so this can throw for a
				// user without administrator rights.
				EventLog.CreateEventSource(eventLogCreationData);
			}
		}


		/// <summary>
		/// Writes an information message 
		/// </summary>
		/// <param name="category">Category</param>
		/// <param name="eventId">Event ID</param>
		/// <param name="insertionStrings">Array of insertion strings</param>
		public void WriteSuccess(Int16 category, UInt32 eventId, string[] insertionStrings)
		{
			// A null array logs an empty message; the id and category still go in, so a viewer can
			// format text from the resource file.
			string insertionStrings2Print = (insertionStrings != null ? string.Join("\n", insertionStrings):"");
			// The id is cast from uint to int; the event log accepts only ids from 0 to 65535 and
			// throws outside that range.
			EventLog.WriteEntry(_eventLogSourceName, insertionStrings2Print, EventLogEntryType.Information, (int)eventId, category);
		}

		/// <summary>
		/// Writes an error message 
		/// </summary>
		/// <param name="category">Category</param>
		/// <param name="eventId">Event ID</param>
		/// <param name="insertionStrings">Array of insertion strings</param>
		public void WriteError(Int16 category, UInt32 eventId, string[] insertionStrings)
		{
			string insertionStrings2Print = (insertionStrings != null ? string.Join("\n", insertionStrings):"");
			EventLog.WriteEntry(_eventLogSourceName, insertionStrings2Print, EventLogEntryType.Error, (int)eventId, category);
		}

		/// <summary>
		/// Retrieves the message string for a message by loading the
		/// message resource file of this event log
		/// </summary>
		/// <returns>MessageString</returns>
		public string GetMessageStringForMessageID(uint eventId, string[] insertionStrings)
		{
			return GetMessageStringForMessageID(eventId, _messageResourceFile, insertionStrings);
		}
		/// <summary>
		/// Retrieves the message string for a message by loading the given
		/// message resource file
		/// </summary>
		/// <returns>MessageString</returns>
		public static string GetMessageStringForMessageID(uint eventId, string messageResourceFile, string[] insertionStrings)
		{	
			// Message text longer than the 1000-character capacity is not returned in full.
			StringBuilder sbMessage = new StringBuilder(1000);
			IntPtr libHandle = IntPtr.Zero;

			try
			{
				// If the file cannot be loaded the handle stays zero and an empty string is
				// returned.
				libHandle = NativeMethods.LoadLibraryW(messageResourceFile);

				if(libHandle != IntPtr.Zero)
				{
					// With ARGUMENT_ARRAY, %1 in the message takes insertionStrings[0], %2 takes
					// [1], and so on; a language id of 0 lets the system pick the language.
					NativeMethods.FormatMessage(
						NativeMethods.FORMAT_MESSAGE_FROM_HMODULE | NativeMethods.FORMAT_MESSAGE_ARGUMENT_ARRAY,
						libHandle,
						eventId,
						0,
						sbMessage,
						(uint)sbMessage.Capacity,
						insertionStrings);
				}
			}
			finally
			{
				// Always frees the module, even when FormatMessage throws.
				if(libHandle != IntPtr.Zero)
				{
					NativeMethods.FreeLibrary(libHandle);
				}
			}
			return sbMessage.ToString();
		}


		/// <summary>
		/// Class for firing native method calls to Load/Close Libraries/Retrieve Message Strings from message.dll files
		/// by passing a messageId and an array of insertion strings (if neccesary)
		/// </summary>
		internal class NativeMethods
		{
			//Native methods within kernel32.dll
			[ DllImport("kernel32.dll", SetLastError=true, CharSet=CharSet.Unicode) ]
			internal static extern IntPtr LoadLibraryW(string libFilename);

			[ DllImport("kernel32.dll", CharSet=CharSet.Auto) ]
			internal static extern Boolean FreeLibrary(IntPtr hModule);

            [DllImport("kernel32.dll", CharSet=CharSet.Auto)]
            internal static extern uint FormatMessage(uint dwFlags, IntPtr lpSource, uint dwMessageId, uint dwLanguageId, [Out] StringBuilder lpBuffer, uint nSize, String[] Arguments);

			internal const uint FORMAT_MESSAGE_FROM_SYSTEM 		= 0x00001000;
			internal const uint FORMAT_MESSAGE_FROM_HMODULE 	= 0x00000800;
			internal const uint FORMAT_MESSAGE_ARGUMENT_ARRAY 	= 0x00002000;
		}
	}
}
