/*
 * Checks MethodTracer through a listener added to Trace for each test: entry, message, error and
 * exit lines appear in order, and flushes follow the buffer size set by InitializeClass. Dispose
 * removes the listener and resets that size to 0 for the next test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Quariza.Utils.Diagnostics;
using Xunit;

namespace Quariza.Tests
{
	public class MethodTracerTests : IDisposable
	{
		private class RecordingListener : TraceListener
		{
			public List<string> Lines = new List<string>();
			public int Flushes;
			/// <summary>
			/// Write calls build up until WriteLine, so each recorded line holds one whole traced
			/// line with its prefix.
			/// </summary>
			private string m_Pending = "";

			public override void Write(string message) { m_Pending += message; }
			public override void WriteLine(string message) { Lines.Add(m_Pending + message); m_Pending = ""; }
			public override void Flush() { Flushes++; }
		}

		private readonly RecordingListener m_Listener = new RecordingListener();

		public MethodTracerTests()
		{
			Trace.Listeners.Add(m_Listener);
		}

		public void Dispose()
		{
			Trace.Listeners.Remove(m_Listener);
			MethodTracer.InitializeClass(0);
		}

		[Fact]
		public void TracesEntryMessageErrorAndExitInOrder()
		{
			using (MethodTracer tracer = new MethodTracer(GetType(), new StackFrame()))
			{
				tracer.TraceVerbose("working");
				tracer.OnError(new InvalidOperationException("boom"));
			}

			// Each line ends with a marker and the class and method from the stack frame: >> on
			// entry, ++ for messages and << on dispose.
			string method = " Class: MethodTracerTests Method: Void TracesEntryMessageErrorAndExitInOrder()";
			Assert.Equal(4, m_Listener.Lines.Count);
			Assert.EndsWith(" >>" + method, m_Listener.Lines[0]);
			Assert.EndsWith(" ++" + method + " - working", m_Listener.Lines[1]);
			Assert.Contains("  ERROR!! System.InvalidOperationException: boom", m_Listener.Lines[2]);
			Assert.EndsWith(" <<" + method, m_Listener.Lines[3]);
		}

		[Fact]
		public void FlushesOnTheWriteAfterTheBufferSize()
		{
			// With size 2, the constructor's entry line and "second" make two writes without a
			// flush, and "third" triggers the first flush.
			MethodTracer.InitializeClass(2);
			MethodTracer tracer = new MethodTracer(GetType(), new StackFrame());
			tracer.TraceVerbose("second");
			Assert.Equal(0, m_Listener.Flushes);

			tracer.TraceVerbose("third");
			Assert.Equal(1, m_Listener.Flushes);
		}
	}
}
