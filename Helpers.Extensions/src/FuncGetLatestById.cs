/*
 * Like FuncGetLatest, but it also passes a nullable id beside the timestamp it takes by reference.
 */
using System.Data.Linq;

namespace Helpers.Extensions
{
    public delegate TResult FuncGetLatestById<out TResult>(ref Binary value, int? id);
}
