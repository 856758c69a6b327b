// Stand-in for System.Data.OleDb over SQLite (Mono.Data.Sqlite): OleDbException, the error that
// every failing SQL statement raises, carrying the SQLite message.
using System;
using System.Data.Common;

namespace System.Data.OleDb
{
	public sealed class OleDbException : DbException
	{
		internal OleDbException(string a_Message, Exception a_Inner)
			: base(a_Message, a_Inner)
		{
		}
	}
}
