/*
 * Application exception that only carries the message given to it.
 */
using System;

namespace PolicyExecutor
{
	public class TelnetException : ApplicationException
	{
		public TelnetException(string message)
			: base(message)
		{
		}
	}
}
