using System;

namespace Quariza.Utils
{
	/// <summary>
	/// Access to configuration sections
	/// </summary>
	public interface IConfiguration
	{
		string Path
		{
			get;
		}

		object GetConfig(string section);
	}

	/// <summary>
	/// Exception that carries the data needed to be written to the event log
	/// </summary>
	public interface IEventLoggedException
	{
		/// <summary>
		/// Message id in the message resource file; EventLogLogger passes it on as the event id.
		/// </summary>
		uint MessageId
		{
			get;
		}

		short CategoryId
		{
			get;
		}

		/// <summary>
		/// Joined with newlines in the logged text and used to fill %1, %2 ... when the message is
		/// formatted.
		/// </summary>
		string[] InsertionStrings
		{
			get;
		}
	}

	/// <summary>
	/// Publisher of errors to registered subscribers
	/// </summary>
	public interface IExceptionPublisher
	{
		/// <summary>
		/// Registered subscribers are the ones told through OnError when FireOnError is called.
		/// </summary>
		void RegisterSubscriber(IExceptionSubscriber subscriber);

		void FireOnError();
	}

	/// <summary>
	/// Subscriber that is notified about errors
	/// </summary>
	public interface IExceptionSubscriber
	{
		void OnError(Exception source);
	}
}
