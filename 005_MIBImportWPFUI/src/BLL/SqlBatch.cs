using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DataProvider;

namespace MIBImport_BLL
{
    /// <summary>
    /// T-SQL statements with their values. Run, the values are bound as parameters; written to a
    /// script, they stand in the text as literals.
    /// </summary>
    public class SqlBatch
    {
        private readonly StringBuilder _text = new StringBuilder();
        private readonly List<object> _values = new List<object>();

        /// <summary>
        /// The statements, with @p0, @p1, ... where the values go.
        /// </summary>
        public string Text
        {
            get { return _text.ToString(); }
        }

        /// <summary>
        /// The value of each parameter, @p0 first.
        /// </summary>
        public IList<object> Values
        {
            get { return _values; }
        }

        /// <summary>
        /// Appends a statement; {0}, {1}, ... in it stand for the values, each bound as a parameter.
        /// </summary>
        public void Add(string strStatement, params object[] objValues)
        {
            object[] names = objValues.Select(v => (object)AddValue(v)).ToArray();
            _text.AppendLine(string.Format(CultureInfo.InvariantCulture, strStatement, names));
        }

        private string AddValue(object objValue)
        {
            _values.Add(objValue);
            return "@p" + (_values.Count - 1).ToString(CultureInfo.InvariantCulture);
        }

        public SqlCommand ToCommand(SqlConnection objConnection)
        {
            SqlCommand objCommand = new SqlCommand(Text, objConnection);
            for (int i = 0; i < _values.Count; i++)
            {
                objCommand.Parameters.AddWithValue("@p" + i.ToString(CultureInfo.InvariantCulture), _values[i] ?? DBNull.Value);
            }
            return objCommand;
        }

        /// <summary>
        /// The statements as a script, each value written as a literal.
        /// </summary>
        public string ToScript()
        {
            return Regex.Replace(Text, @"@p(\d+)\b", m => Literal(_values[int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)]));
        }

        private static string Literal(object objValue)
        {
            if (objValue == null)
            {
                return "NULL";
            }
            string strValue = objValue as string;
            if (strValue != null)
            {
                return "N'" + strValue.Replace("'", "''") + "'";
            }
            return Convert.ToString(objValue, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Runs the statements in one transaction on a pooled connection and gives it back.
        /// </summary>
        public void Execute()
        {
            SqlConnection objConnection = ConnectionPool.Checkout();
            try
            {
                using (SqlTransaction objTransaction = objConnection.BeginTransaction())
                using (SqlCommand objCommand = ToCommand(objConnection))
                {
                    objCommand.Transaction = objTransaction;
                    objCommand.ExecuteNonQuery();
                    objTransaction.Commit();
                }
            }
            finally
            {
                ConnectionPool.Checkin(objConnection);
            }
        }
    }
}
