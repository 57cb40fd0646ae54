using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using Microsoft.CSharp;
using System.CodeDom.Compiler;
using System.Reflection;

namespace Quariza.Utils.Diagnostics
{
	/// <summary>
	/// Class used to write trace messages within a method boundary, it will automatically flush the trace writer
	/// output to insure timely capture of methods within the trace file.
	/// Caller must perform Logging within a using block:
	/// using (MethodTracer tracer = new MethodTracer(source, stackFrame))
	/// {//do stuff in my method}
	/// </summary>
	public class MethodTracer: IDisposable, IExceptionSubscriber
	{
		/// <summary>
		/// Reads its level from the MethodTraceLevel switch in the configuration file; entry, exit
		/// and message lines need Info, exception lines need Error.
		/// </summary>
		private static TraceSwitch sm_TraceLevel = new TraceSwitch("MethodTraceLevel", "Account Management Service");  

		/// <summary>
		/// instantiates the number of traces that can happen before execution 
		/// is considered 'too long' - forcing a flush to the log listener.
		/// </summary>
		private static long sm_BufferSize = 0;	

		/// <summary>
		/// Reference to stack frame for fully qualifying method names in the log
		/// </summary>
		private StackFrame m_StackFrame;

		/// <summary>
		/// For buffering statistics
		/// </summary>
		private long m_TraceCount = 0;

		/// <summary>
		/// Tracer needs a reference to its source class name.
		/// </summary>
		private Type m_Source;

		/// <summary>
		/// Static initilization to set the trace buffer count
		/// </summary>
		/// <param name="bufferSize">Trace count after which trace is flushed</param>
		public static void InitializeClass(int bufferSize)
		{
			// With the default of 0 every trace line is flushed; with 10 a tracer flushes on its
			// 11th write.
			sm_BufferSize = bufferSize;		
		}

		/// <summary>
		/// Constructor, takes a stack frame and Type of the class this is tracking for
		/// </summary>
		/// <param name="source">Type of class instance thats being traced</param>
		/// <param name="frame">StackFrame around the block being traced</param>
		public MethodTracer(Type source, StackFrame frame)
		{
			this.m_StackFrame = frame;
			this.m_Source = source;

			//Write the trace message, wrapped with a thread ID
			Trace.WriteLineIf(sm_TraceLevel.TraceInfo, GetTraceMessage(source, frame, ">>"));

			//Iterate the trace buffer, flush if needed
			if(++m_TraceCount > MethodTracer.sm_BufferSize)
			{
				Trace.Flush();
				m_TraceCount = 0;
			}
		}

		/// <summary>
		/// Default constructor, without a stack frame or source type
		/// </summary>
		public MethodTracer()
		{
			// A tracer built this way must not call TraceVerbose or Dispose when Info tracing is
			// on, because the message formatting uses the null source and frame.
			m_StackFrame = null;
			m_Source = null;
		}

		/// <summary>
		/// Blocks should use this to trace logging otuput that intercepts a try/catch, this should be called
		/// before the end of the method or against break points
		/// </summary>
		/// <param name="traceMessage"></param>
		public void TraceVerbose(string traceMessage)
		{
			// Verbose lines are indented one level under the method's entry line; the finally
			// keeps the indent level right even if the write throws.
			Trace.Indent();

			try
			{
				Trace.WriteLineIf(sm_TraceLevel.TraceInfo
					, GetTraceMessage(this.m_Source
						, this.m_StackFrame
						, "++"
						, traceMessage));
			}
			finally
			{
				Trace.Unindent();
			}

			//Iterate the trace buffer, flush if needed
			if(++m_TraceCount > MethodTracer.sm_BufferSize)
			{
				Trace.Flush();
				m_TraceCount = 0;
			}
		}


		/// <summary>
		/// TraceError should be called when fully catching an exception within a try-catch block
		/// and you want to have it traced.
		/// </summary>
		/// <param name="exception"></param>
		public void TraceError(Exception exception)
		{
			Trace.Indent();

			try
			{
				Trace.WriteLineIf(sm_TraceLevel.TraceError
					, GetTraceMessage(exception));
			
			}
			finally
			{
				Trace.Unindent();
			}

			//Iterate the trace buffer, flush if needed
			if(++m_TraceCount > MethodTracer.sm_BufferSize)
			{
				Trace.Flush();
				m_TraceCount = 0;
			}
		}

		/// <summary>
		/// Formats and returns an exception message and stack frame for error output
		/// </summary>
		/// <param name="exception">Exception to be traced and formatted</param>
		/// <returns>String representing the formatted exception</returns>
		private string GetTraceMessage(Exception exception)
		{

			DateTime eventDate = DateTime.Now;

			// Format is thread:date time:tick count:working set, which lets lines from different
			// threads be told apart.
			return Thread.CurrentThread.ManagedThreadId +
				":" +
				eventDate.ToShortDateString() + " " + 
				eventDate.ToShortTimeString() + 
				":" + Environment.TickCount + ":" + Environment.WorkingSet + "  ERROR!! " + 
				exception.ToString();
		}
			/// <summary>
		/// Formats and returns a trace message for the traced class and method
		/// </summary>
		/// <param name="source">Type of the traced class</param>
		/// <param name="frame">Stack frame of the traced method</param>
		/// <param name="prefix">Prefix marking the kind of trace</param>
		/// <returns>String representing the formatted trace message</returns>
		private string GetTraceMessage(Type source, StackFrame frame, string prefix)
		{

			DateTime eventDate = DateTime.Now;

			return Thread.CurrentThread.ManagedThreadId +
				":" +
				eventDate.ToShortDateString() + " " + 
				eventDate.ToShortTimeString() + 
				":" + Environment.TickCount + ":" + Environment.WorkingSet + " " +
				prefix + " Class: " + source.Name +
				" Method: " + frame.GetMethod();
		}



		/// <summary>
		/// Formats and returns a trace message with an appended message text
		/// </summary>
		/// <param name="source">Type of the traced class</param>
		/// <param name="frame">Stack frame of the traced method</param>
		/// <param name="prefix">Prefix marking the kind of trace</param>
		/// <param name="message">Message text to append</param>
		/// <returns>String representing the formatted trace message</returns>
		private string GetTraceMessage(Type source, StackFrame frame, string prefix, string message)
		{

			return GetTraceMessage(source, frame, prefix) + " - " + message;
		}

		#region IExceptionSubscriber Members

		public void OnError(Exception source)
		{
			TraceError(source);
		}

		#endregion
		#region IDisposable Members

		public void Dispose()
		{
			// Writes the "<<" exit line, which pairs with the ">>" entry line from the
			// constructor.
			Trace.WriteLineIf(sm_TraceLevel.TraceInfo
				, GetTraceMessage(this.m_Source, this.m_StackFrame, "<<"));
			//Iterate the trace buffer, flush if needed
			if(++m_TraceCount > MethodTracer.sm_BufferSize)
			{
				Trace.Flush();
				m_TraceCount = 0;
			}
		}

		#endregion
	}
}
