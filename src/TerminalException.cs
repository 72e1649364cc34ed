/*
 * Application exception that only carries the message given to it.
 */
using System;

namespace PolicyExecutor
{
	public class TerminalException : ApplicationException
	{
		public TerminalException(string message)
			: base(message)
		{
		}
	}
}
