using System;
using System.Diagnostics;
using System.IO;
using Quariza.Utils;
using Quariza.Utils.Diagnostics;
using Utilities;

namespace Example
{
	/// <summary>
	/// A caller of both libraries: sets the UI culture, traces its work and logs to the event log.
	/// </summary>
	class Program
	{
		private class DiskFullException : Exception, IEventLoggedException
		{
			public uint MessageId { get { return 100; } }
			public short CategoryId { get { return 1; } }
			public string[] InsertionStrings { get { return new string[] { "C:", "99" }; } }
		}

		static void Main(string[] args)
		{
			using (MethodTracer tracer = new MethodTracer(typeof(Program), new StackFrame()))
			{
				Language.SetCultureInfo();
				Console.WriteLine("Culture: " + Language.GetCultureInfo().Name + ", help folder: " + Language.FigureOUTHelpFolder());
				tracer.TraceVerbose("culture set");

				// Message 100 has two insertion strings, %1 and %2.
				string[] insertionStrings = args.Length >= 2 ? args : new string[] { "D:", "75" };
				CustomEventLog log = new CustomEventLog("QuarizaExample", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Messages.dll"));
				log.WriteSuccess(1, 100, insertionStrings);
				new EventLogLogger(log).OnError(new DiskFullException());
				Console.WriteLine(log.GetMessageStringForMessageID(100, insertionStrings).TrimEnd());
			}
		}
	}
}
