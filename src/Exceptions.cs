using System;

namespace FreeGo
{
	/// <summary>An exception thrown when the function arguments are incorrect.</summary>
	public class InvalidArgumentException : System.Exception
	{
		/// <summary>
		/// Signals a caller error, as opposed to BugException.
		/// </summary>
		public InvalidArgumentException(string message) : base(message)
		{
		}
	}

	/// <summary>An exception thrown when a bug is found.</summary>
	public class BugException : System.Exception
	{
		/// <summary>
		/// Signals an internal state that the code treats as impossible.
		/// </summary>
		public BugException(string message) : base(message)
		{
		}
	}
}
