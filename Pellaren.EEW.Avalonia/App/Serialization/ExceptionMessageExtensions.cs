/*
 * Joins an exception's message with the messages of its inner exceptions, recursing through nested
 * chains and through every inner exception of an AggregateException.
 */
using System;
using System.Linq;

namespace App.Serialization {
	internal static class ExceptionMessageExtensions {
		public static string GetFullMessage(this Exception ex) => ex.BuildMessage(_ => null);

		public static string BuildMessage(this Exception ex, Func<Exception, string> selector) {
			// A null from the selector falls back to Message; GetFullMessage's selector always
			// returns null.
			string message = selector(ex) ?? ex.Message;
			if (ex is AggregateException aggregate)
				return message + "<unreadable>" + string.Join("<unreadable>", aggregate.InnerExceptions.Select(inner => "<unreadable>" + inner.BuildMessage(selector) + "<unreadable>"));
			if (ex.InnerException != null)
				return message + "<unreadable>" + ex.InnerException.BuildMessage(selector);
			return message;
		}
	}
}
