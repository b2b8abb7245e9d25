// Stand-in for the MySQL client library's MySqlConnection and MySqlScript, the members the
// plug-ins call; the database work is handed on to the MySqlConnector package.
using System;
using System.Collections.Generic;
using System.Text;
using Connector = MySqlConnector;

namespace MySql.Data.MySqlClient
{
  public class MySqlConnection : IDisposable
  {
    internal readonly Connector.MySqlConnection Connection;

    public MySqlConnection(string connectionString)
    {
      // Scripts set and read user variables (@name), which are not command parameters.
      var builder = new Connector.MySqlConnectionStringBuilder(connectionString) { AllowUserVariables = true };
      Connection = new Connector.MySqlConnection(builder.ConnectionString);
    }

    public void Open()
    {
      Connection.Open();
    }

    public void Dispose()
    {
      Connection.Dispose();
    }
  }

  /// <summary>Runs a script of statements one by one: each ends with the current delimiter
  /// (";" until a DELIMITER line changes it), not counting delimiters inside quotes or comments.</summary>
  public class MySqlScript
  {
    readonly MySqlConnection connection;

    public MySqlScript(MySqlConnection connection)
    {
      this.connection = connection;
    }

    public string Query { get; set; }

    /// <summary>Returns the number of statements run; the first failing one throws.</summary>
    public int Execute()
    {
      int count = 0;
      foreach (string statement in Statements(Query))
      {
        using (var command = new Connector.MySqlCommand(statement, connection.Connection))
          command.ExecuteNonQuery();
        count++;
      }
      return count;
    }

    static IEnumerable<string> Statements(string script)
    {
      string delimiter = ";";
      var statement = new StringBuilder();
      // False while the statement holds nothing but blanks and comments.
      bool hasCode = false;
      int i = 0;
      while (i < script.Length)
      {
        char c = script[i];
        int end = i + 1;
        bool code = !char.IsWhiteSpace(c);
        if (!hasCode && string.Compare(script, i, "DELIMITER", 0, 9, StringComparison.OrdinalIgnoreCase) == 0 &&
          i + 9 < script.Length && char.IsWhiteSpace(script[i + 9]))
        {
          end = LineEnd(script, i);
          delimiter = script.Substring(i + 9, end - i - 9).Trim();
          statement.Clear();
          i = end;
          continue;
        }
        if (hasCode && string.CompareOrdinal(script, i, delimiter, 0, delimiter.Length) == 0)
        {
          yield return statement.ToString();
          statement.Clear();
          hasCode = false;
          i += delimiter.Length;
          continue;
        }
        if (c == '\'' || c == '"' || c == '`')
        {
          while (end < script.Length && script[end] != c)
            end += script[end] == '\\' && c != '`' ? 2 : 1;
          end = Math.Min(end + 1, script.Length);
        }
        else if (c == '#' || (c == '-' && i + 2 < script.Length && script[i + 1] == '-' && char.IsWhiteSpace(script[i + 2])))
        {
          end = LineEnd(script, i);
          code = false;
        }
        else if (c == '/' && i + 1 < script.Length && script[i + 1] == '*')
        {
          int close = script.IndexOf("*/", i + 2, StringComparison.Ordinal);
          end = close < 0 ? script.Length : close + 2;
          // A /*! ... */ comment is run by the server.
          code = i + 2 < script.Length && script[i + 2] == '!';
        }
        statement.Append(script, i, end - i);
        hasCode |= code;
        i = end;
      }
      if (hasCode)
        yield return statement.ToString();
    }

    static int LineEnd(string script, int start)
    {
      int end = script.IndexOf('\n', start);
      return end < 0 ? script.Length : end;
    }
  }
}
