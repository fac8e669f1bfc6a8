using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DataProvider;

namespace MIBImport_BLL
{
    /// <summary>
    /// T-SQL statements with their values. Run, the values are bound as parameters, and the
    /// statements are sent as one or more commands; written to a script, the values stand in the
    /// text as literals.
    /// </summary>
    public class SqlBatch
    {
        private readonly StringBuilder _text = new StringBuilder();
        private readonly List<object> _values = new List<object>();
        private readonly string[] _variables;

        /// <summary>
        /// Where each command begins: its position in the text and its first value.
        /// </summary>
        private readonly List<Tuple<int, int>> _commandStarts = new List<Tuple<int, int>> { Tuple.Create(0, 0) };

        /// <summary>
        /// The statements set and read the given int variables; run, each command hands their
        /// values on to the next.
        /// </summary>
        public SqlBatch(params string[] strVariables)
        {
            _variables = strVariables;
        }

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

        /// <summary>
        /// Run, the statements added after this are sent as a command of their own.
        /// </summary>
        public void NextCommand()
        {
            _commandStarts.Add(Tuple.Create(_text.Length, _values.Count));
        }

        /// <summary>
        /// The commands, in order, each with its own values and the variables as parameters.
        /// </summary>
        public IEnumerable<SqlCommand> ToCommands(SqlConnection objConnection)
        {
            for (int c = 0; c < _commandStarts.Count; c++)
            {
                Tuple<int, int> objStart = _commandStarts[c];
                Tuple<int, int> objEnd = c + 1 < _commandStarts.Count ? _commandStarts[c + 1] : Tuple.Create(_text.Length, _values.Count);
                SqlCommand objCommand = new SqlCommand(_text.ToString(objStart.Item1, objEnd.Item1 - objStart.Item1), objConnection);
                for (int i = objStart.Item2; i < objEnd.Item2; i++)
                {
                    objCommand.Parameters.AddWithValue("@p" + i.ToString(CultureInfo.InvariantCulture), _values[i] ?? DBNull.Value);
                }
                foreach (string strVariable in _variables)
                {
                    objCommand.Parameters.Add(strVariable, SqlDbType.Int).Direction = ParameterDirection.InputOutput;
                }
                yield return objCommand;
            }
        }

        /// <summary>
        /// The statements as a script, each value written as a literal.
        /// </summary>
        public string ToScript()
        {
            string strDeclare = _variables.Length == 0 ? "" : "DECLARE " + string.Join(", ", _variables.Select(v => v + " int")) + ";" + Environment.NewLine;
            return strDeclare + Regex.Replace(Text, @"@p(\d+)\b", m => Literal(_values[int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)]));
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
        /// Runs the commands in one transaction on a pooled connection and gives it back.
        /// </summary>
        public void Execute()
        {
            SqlConnection objConnection = ConnectionPool.Checkout();
            try
            {
                using (SqlTransaction objTransaction = objConnection.BeginTransaction())
                {
                    object[] objVariables = _variables.Select(v => (object)DBNull.Value).ToArray();
                    foreach (SqlCommand objCommand in ToCommands(objConnection))
                    {
                        using (objCommand)
                        {
                            objCommand.Transaction = objTransaction;
                            for (int i = 0; i < _variables.Length; i++)
                            {
                                objCommand.Parameters[_variables[i]].Value = objVariables[i];
                            }
                            objCommand.ExecuteNonQuery();
                            for (int i = 0; i < _variables.Length; i++)
                            {
                                objVariables[i] = objCommand.Parameters[_variables[i]].Value;
                            }
                        }
                    }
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
