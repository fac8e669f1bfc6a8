/*
 * Delegate taking a LINQ to SQL Binary timestamp by reference, so the callee can replace it.
 */
using System.Data.Linq;

namespace Helpers.Extensions
{
	public delegate TResult FuncGetLatest<out TResult>(ref Binary timestamp);
}
