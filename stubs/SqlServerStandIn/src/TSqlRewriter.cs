// SqlServerStandIn: a stand-in for the SQL Server server on this machine, on SQLite (not Microsoft's product).
// This file rewrites the T-SQL that the program sends into SQLite's dialect, changing only what SQLite lacks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    /// <summary>
    /// T-SQL text with its string literals taken out and replaced by marks (\u0001n\u0002) and its comments dropped,
    /// so that the rewrites never touch the inside of a literal.
    /// </summary>
    internal sealed class ProtectedSql
    {
        private static readonly Regex DateLiteral = new Regex(@"^\d{1,2}/\d{1,2}/\d{4}( \d{1,2}:\d{2}(:\d{2})?( ?[AaPp][Mm])?)?$");
        private static readonly Regex Mark = new Regex("\u0001(\\d+)\u0002");

        public readonly List<string> Literals = new List<string>();

        /// <summary>Takes the literals and comments out of <paramref name="sql"/>; returns the remaining text.</summary>
        public string Protect(string sql)
        {
            var sb = new StringBuilder(sql.Length);
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                if (c == '\'')
                {
                    int j = i + 1;
                    var value = new StringBuilder();
                    while (j < sql.Length)
                    {
                        if (sql[j] == '\'' && j + 1 < sql.Length && sql[j + 1] == '\'') { value.Append('\''); j += 2; continue; }
                        if (sql[j] == '\'') break;
                        value.Append(sql[j++]);
                    }
                    // N'...' is a plain literal here.
                    if (sb.Length > 0 && (sb[sb.Length - 1] == 'N' || sb[sb.Length - 1] == 'n') && (sb.Length == 1 || !IsWordChar(sb[sb.Length - 2])))
                        sb.Length--;
                    sb.Append(AddLiteral(NormaliseDate(value.ToString())));
                    i = j + 1;
                }
                else if (c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : '"';
                    int j = sql.IndexOf(close, i + 1);
                    if (j < 0) j = sql.Length - 1;
                    sb.Append(sql, i, j - i + 1);
                    i = j + 1;
                }
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    while (i < sql.Length && sql[i] != '\n') i++;
                }
                else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    int j = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = j < 0 ? sql.Length : j + 2;
                    sb.Append(' ');
                }
                else
                {
                    sb.Append(c);
                    i++;
                }
            }
            return sb.ToString();
        }

        /// <summary>Adds a literal (its text without quotes) and returns its mark.</summary>
        public string AddLiteral(string value)
        {
            Literals.Add("'" + value.Replace("'", "''") + "'");
            return "\u0001" + (Literals.Count - 1) + "\u0002";
        }

        /// <summary>The value of a literal mark, or null when <paramref name="text"/> is no single mark.</summary>
        public string LiteralValue(string text)
        {
            Match m = Mark.Match(text.Trim());
            if (!m.Success || m.Length != text.Trim().Length) return null;
            string quoted = Literals[int.Parse(m.Groups[1].Value)];
            return quoted.Substring(1, quoted.Length - 2).Replace("''", "'");
        }

        /// <summary>Puts the literals back.</summary>
        public string Restore(string text)
        {
            return Mark.Replace(text, m => Literals[int.Parse(m.Groups[1].Value)]);
        }

        /// <summary>SQL Server reads a date written in the local culture; SQLite keeps text, so store it as ISO.</summary>
        private static string NormaliseDate(string value)
        {
            DateTime date;
            // A date literal is read with this machine's current culture. SQL Server reads such
            // text by the session's DATEFORMAT and language setting instead. Any fraction of a
            // second is dropped when the date is stored as ISO text.
            if (DateLiteral.IsMatch(value) && DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
                return date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            return value;
        }

        internal static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#' || c == '$';
        }
    }

    /// <summary>A procedure or function that CREATE PROCEDURE/CREATE FUNCTION stored (kind P, IF table or FN scalar).</summary>
    internal sealed class Routine
    {
        public string Name;
        public string Kind;
        public string Parameters;
        public string Body;

        /// <summary>The declared parameters: name, and default value text (null when none).</summary>
        public List<KeyValuePair<string, string>> ParameterList()
        {
            var list = new List<KeyValuePair<string, string>>();
            var p = new ProtectedSql();
            string text = p.Protect(Parameters ?? string.Empty).Trim();
            if (text.StartsWith("(") && text.EndsWith(")")) text = text.Substring(1, text.Length - 2);
            foreach (string piece in TSqlRewriter.SplitTopLevel(text, ','))
            {
                Match m = Regex.Match(piece, @"^\s*(@\w+)[^=]*(?:=\s*(.+?))?\s*(?:\bOUT(?:PUT)?\b)?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (m.Success)
                    list.Add(new KeyValuePair<string, string>(m.Groups[1].Value, m.Groups[2].Success ? p.Restore(m.Groups[2].Value) : null));
            }
            return list;
        }
    }

    /// <summary>Rewrites one T-SQL statement into SQLite's dialect.</summary>
    internal static class TSqlRewriter
    {
        private const RegexOptions IC = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        /// <summary>The objects of a database as SQL Server's sys.objects shows them (object_id is the name).</summary>
        internal const string ObjectsQuery =
            "(SELECT name COLLATE NOCASE AS name, name COLLATE NOCASE AS object_id, CASE type WHEN 'table' THEN 'U' WHEN 'view' THEN 'V' WHEN 'index' THEN 'IX' WHEN 'trigger' THEN 'TR' ELSE type END AS type, type AS type_desc " +
            "FROM sqlite_master WHERE name NOT LIKE 'sqlite!_%' ESCAPE '!' AND name NOT LIKE '!_!_standin%' ESCAPE '!' " +
            "UNION ALL SELECT name, name, kind, kind FROM __standin_routines)";

        /// <summary>
        /// Unlike SQL Server's catalog, object_id here is the object's name as text, not an
        /// integer, and type_desc is SQLite's own word such as 'table'. Indexes also appear as rows
        /// of type 'IX', which SQL Server keeps out of sys.objects.
        /// </summary>
        private static readonly Dictionary<string, string> Catalog = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "objects", ObjectsQuery },
            { "tables", "(SELECT * FROM " + ObjectsQuery + " WHERE type = 'U')" },
            { "views", "(SELECT * FROM " + ObjectsQuery + " WHERE type = 'V')" },
            { "procedures", "(SELECT * FROM " + ObjectsQuery + " WHERE type = 'P')" },
            { "databases", "(SELECT name, database_id FROM temp.__standin_databases)" },
        };

        /// <summary>Rewrites <paramref name="tsql"/>; <paramref name="functions"/> are the stored functions to inline.</summary>
        public static string ToSqlite(string tsql, IDictionary<string, Routine> functions)
        {
            var p = new ProtectedSql();
            string s = p.Protect(tsql).Trim();
            s = s.TrimStart(';', ' ', '\t', '\r', '\n');
            s = InlineFunctions(s, p, functions);
            // These session options are removed and have no effect here. In SQL Server, SET
            // NOCOUNT, XACT_ABORT and the others change how later statements behave.
            s = Regex.Replace(s, @"\bSET\s+(NOCOUNT|ANSI_NULLS|QUOTED_IDENTIFIER|ANSI_PADDING|ANSI_WARNINGS|ARITHABORT|XACT_ABORT|CONCAT_NULL_YIELDS_NULL)\s+(ON|OFF)\b\s*;?", "", IC);
            // Schema and database prefixes are dropped, so a three-part name such as otherdb.dbo.T
            // resolves to T in the current database. SQL Server would read the other database.
            // Only msdb keeps its prefix.
            s = Regex.Replace(s, @"(?:(\[\w+\]|\b\w+)\s*\.\s*)?(?:\[dbo\]|\bdbo\b)\s*\.\s*", m => IsMsdb(m.Groups[1].Value) ? "msdb." : "", IC);
            s = Regex.Replace(s, @"(\[\w+\]|\b\w+)\s*\.\.\s*", m => IsMsdb(m.Groups[1].Value) ? "msdb." : "", IC);
            // SQL Server's TRUNCATE TABLE resets the IDENTITY seed. A plain DELETE in SQLite
            // leaves the AUTOINCREMENT counter where it was, so new keys continue from the old
            // highest value.
            s = Regex.Replace(s, @"\bTRUNCATE\s+TABLE\b", "DELETE FROM", IC);
            // SQL Server's ISNULL returns the type of its first argument and can shorten the
            // replacement to fit it. SQLite's IFNULL returns the second value unchanged.
            s = Regex.Replace(s, @"\bISNULL\s*\(", "IFNULL(", IC);
            // SQL Server's LEN does not count trailing spaces. SQLite's LENGTH counts every
            // character, so 'ab  ' gives 4 here instead of 2.
            s = Regex.Replace(s, @"\bLEN\s*\(", "LENGTH(", IC);
            // Both forms become the same connection-wide value, with no separation by scope or by
            // trigger. When nothing has been inserted, SQLite returns 0 where SQL Server returns
            // NULL.
            s = Regex.Replace(s, @"(@@IDENTITY\b|\bSCOPE_IDENTITY\s*\(\s*\))", "last_insert_rowid()", IC);
            // The optional style argument of CONVERT is discarded, so date and number formats
            // chosen by style numbers are lost and the value is only cast.
            s = RewriteConvert(s);
            s = RewriteTop(s);
            if (Regex.IsMatch(s, @"^\s*(CREATE\s+TABLE|ALTER\s+TABLE|CREATE\s+(UNIQUE\s+)?((NON)?CLUSTERED\s+)?INDEX)\b", IC)) s = RewriteCreateTable(s);
            s = RewriteConcatenation(s, p);
            s = RewriteUpdateFrom(s);
            s = RewriteObjectId(s, p);
            // The result is text with whole seconds, such as '2000-01-31 14:05:09'. SQL Server's
            // GETDATE is a datetime value with fractions of a second.
            s = Regex.Replace(s, @"\bGETDATE\s*\(\s*\)", "datetime('now','localtime')", IC);
            s = Regex.Replace(s, @"\bGETUTCDATE\s*\(\s*\)", "datetime('now')", IC);
            s = Regex.Replace(s, @"\bsys\s*\.\s*(objects|tables|views|procedures|databases)\b", m => Catalog[m.Groups[1].Value], IC);
            // TABLE_SCHEMA is always 'dbo', and DATA_TYPE is the column's declared type as
            // written, including any size. Only the listed columns exist, unlike SQL Server's full
            // views.
            s = Regex.Replace(s, @"\bINFORMATION_SCHEMA\s*\.\s*(TABLES|COLUMNS)\b", m => m.Groups[1].Value.ToUpperInvariant() == "TABLES"
                ? "(SELECT 'dbo' AS TABLE_SCHEMA, name COLLATE NOCASE AS TABLE_NAME, CASE type WHEN 'view' THEN 'VIEW' ELSE 'BASE TABLE' END AS TABLE_TYPE FROM sqlite_master WHERE type IN ('table','view') AND name NOT LIKE 'sqlite!_%' ESCAPE '!' AND name NOT LIKE '!_!_standin%' ESCAPE '!')"
                : "(SELECT 'dbo' AS TABLE_SCHEMA, m.name COLLATE NOCASE AS TABLE_NAME, c.name COLLATE NOCASE AS COLUMN_NAME, c.type || '' AS DATA_TYPE, c.cid + 1 AS ORDINAL_POSITION FROM sqlite_master m JOIN pragma_table_info(m.name) c WHERE m.type IN ('table','view'))", IC);
            return p.Restore(s);
        }

        private static bool IsMsdb(string name)
        {
            return string.Equals(name.Trim('[', ']'), "msdb", StringComparison.OrdinalIgnoreCase);
        }

        #region Helpers on protected text

        /// <summary>Splits at <paramref name="separator"/> outside parentheses.</summary>
        internal static List<string> SplitTopLevel(string s, char separator)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '(') depth++;
                else if (s[i] == ')') depth--;
                else if (s[i] == separator && depth == 0) { parts.Add(s.Substring(start, i - start)); start = i + 1; }
            }
            if (s.Substring(start).Trim().Length > 0 || parts.Count > 0) parts.Add(s.Substring(start));
            return parts;
        }

        /// <summary>Splits a batch at the semicolons outside parentheses and BEGIN/CASE ... END blocks.</summary>
        internal static List<string> SplitStatements(string s)
        {
            var statements = new List<string>();
            int depth = 0, nesting = 0, start = 0;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '(') depth++;
                else if (c == ')') depth--;
                else if (c == ';' && depth == 0 && nesting == 0)
                {
                    if (s.Substring(start, i - start).Trim().Length > 0) statements.Add(s.Substring(start, i - start));
                    start = i + 1;
                }
                else if (char.IsLetter(c) && (i == 0 || !ProtectedSql.IsWordChar(s[i - 1])))
                {
                    int end = i;
                    while (end < s.Length && ProtectedSql.IsWordChar(s[end])) end++;
                    string word = s.Substring(i, end - i).ToUpperInvariant();
                    if (word == "CASE" || (word == "BEGIN" && !Regex.IsMatch(s.Substring(end), @"^\s+(TRAN|TRANSACTION)\b", IC))) nesting++;
                    else if (word == "END" && nesting > 0) nesting--;
                    i = end - 1;
                }
            }
            if (s.Substring(start).Trim().Length > 0) statements.Add(s.Substring(start));
            return statements;
        }

        /// <summary>The index of the parenthesis that closes the one at <paramref name="open"/>.</summary>
        internal static int MatchingParen(string s, int open)
        {
            int depth = 0;
            for (int i = open; i < s.Length; i++)
            {
                if (s[i] == '(') depth++;
                else if (s[i] == ')' && --depth == 0) return i;
            }
            return s.Length - 1;
        }

        /// <summary>The first match of keyword <paramref name="word"/> outside parentheses, from <paramref name="from"/>; -1 if none.</summary>
        internal static int FindTopLevel(string s, string word, int from)
        {
            int depth = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '(') depth++;
                else if (s[i] == ')') depth--;
                else if (i >= from && depth == 0 && string.Compare(s, i, word, 0, word.Length, StringComparison.OrdinalIgnoreCase) == 0
                         && (i == 0 || !ProtectedSql.IsWordChar(s[i - 1])) && (i + word.Length >= s.Length || !ProtectedSql.IsWordChar(s[i + word.Length])))
                    return i;
            }
            return -1;
        }

        #endregion

        #region Rewrites

        /// <summary>dbo.FN_x(@a, 8): the stored function's body as a sub-query with the arguments put in for its parameters.</summary>
        private static string InlineFunctions(string s, ProtectedSql p, IDictionary<string, Routine> functions)
        {
            if (functions == null || functions.Count == 0) return s;
            var call = new Regex(@"(?<![\w.\]])(?:(?:\[dbo\]|dbo)\s*\.\s*)?\[?(\w+)\]?\s*\(", IC);
            // Each round inlines a single call. After 20 rounds any remaining calls are left as
            // they are, a limit that SQL Server does not have.
            for (int round = 0; round < 20; round++)
            {
                bool changed = false;
                foreach (Match m in call.Matches(s))
                {
                    Routine fn;
                    if (!functions.TryGetValue(m.Groups[1].Value, out fn)) continue;
                    int close = MatchingParen(s, m.Index + m.Length - 1);
                    List<string> args = SplitTopLevel(s.Substring(m.Index + m.Length, close - m.Index - m.Length), ',');
                    List<KeyValuePair<string, string>> declared = fn.ParameterList();
                    string body = p.Protect(fn.Body);
                    for (int i = 0; i < declared.Count; i++)
                    {
                        string arg = i < args.Count && !Regex.IsMatch(args[i], @"^\s*DEFAULT\s*$", IC) ? args[i].Trim() : p.Protect(declared[i].Value ?? "NULL");
                        body = Regex.Replace(body, Regex.Escape(declared[i].Key) + @"\b", "(" + arg.Replace("$", "$$") + ")", RegexOptions.IgnoreCase);
                    }
                    string rest = s.Substring(close + 1);
                    string replacement = "(" + body + ")";
                    if (fn.Kind == "IF" && !Regex.IsMatch(rest, @"^\s*(AS\b|(?!(WHERE|JOIN|INNER|LEFT|RIGHT|FULL|CROSS|OUTER|ON|ORDER|GROUP|HAVING|UNION|EXCEPT|INTERSECT|LIMIT)\b)\[?\w)", IC))
                        replacement += " AS " + fn.Name;
                    s = s.Substring(0, m.Index) + replacement + rest;
                    changed = true;
                    break;
                }
                if (!changed) break;
            }
            return s;
        }

        /// <summary>CONVERT(type, expr[, style]) becomes CAST(expr AS type).</summary>
        private static string RewriteConvert(string s)
        {
            Match m;
            while ((m = Regex.Match(s, @"\bCONVERT\s*\(", IC)).Success)
            {
                int close = MatchingParen(s, m.Index + m.Length - 1);
                List<string> args = SplitTopLevel(s.Substring(m.Index + m.Length, close - m.Index - m.Length), ',');
                if (args.Count < 2) break;
                s = s.Substring(0, m.Index) + "CAST(" + args[1].Trim() + " AS " + args[0].Trim() + ")" + s.Substring(close + 1);
            }
            return s;
        }

        /// <summary>SELECT TOP n ... becomes SELECT ... LIMIT n (at the end of that SELECT or sub-query).</summary>
        private static string RewriteTop(string s)
        {
            var top = new Regex(@"\bSELECT(\s+DISTINCT)?\s+TOP\s*(?:\(\s*(\w+|@\w+)\s*\)|(\d+|@\w+))\s+", IC);
            Match m;
            while ((m = top.Match(s)).Success)
            {
                string count = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
                int end = m.Index + m.Length, depth = 0;
                for (; end < s.Length; end++)
                {
                    if (s[end] == '(') depth++;
                    else if (s[end] == ')') { if (depth == 0) break; depth--; }
                    else if (s[end] == ';' && depth == 0) break;
                }
                string select = "SELECT" + m.Groups[1].Value + " " + s.Substring(m.Index + m.Length, end - m.Index - m.Length).TrimEnd();
                s = s.Substring(0, m.Index) + select + " LIMIT " + count + s.Substring(end);
            }
            return s;
        }

        /// <summary>CREATE TABLE, ALTER TABLE, CREATE INDEX: (max) sizes, IDENTITY keys, CLUSTERED and file-group clauses.</summary>
        private static string RewriteCreateTable(string s)
        {
            // SQLite does not enforce the declared sizes, so varchar(50) accepts longer text where
            // SQL Server would reject it. The NOCASE collation added below folds only ASCII
            // letters, while SQL Server's default collation also ignores case in other alphabets.
            s = Regex.Replace(s, @"\[?\b(n?varchar|varbinary|n?char)\b\]?\s*\(\s*max\s*\)", "$1", IC);
            s = Regex.Replace(s, @"\bWITH\s*\(\s*PAD_INDEX[^)]*\)", "", IC);
            s = Regex.Replace(s, @"\b(TEXTIMAGE_ON\s+|ON\s+)\[PRIMARY\]", "", IC);
            s = Regex.Replace(s, @"\b(NON)?CLUSTERED\b", "", IC);
            // SQL Server's default collation compares text without regard to case.
            s = Regex.Replace(s, @"\[?\b(n?varchar|n?char|n?text)\b\]?(\s*\(\s*\d+\s*\))?", "$1$2 COLLATE NOCASE", IC);
            // Any IDENTITY(seed, increment) values are dropped, so keys always start at 1 and rise
            // by 1 whatever the table declared.
            Match m = Regex.Match(s, @"(\[\w+\]|\b\w+)\s+(?:\[\w+\]|\w+)(\s*\([^)]*\))?\s+IDENTITY\b(\s*\(\s*\d+\s*,\s*\d+\s*\))?", IC);
            if (m.Success)
            {
                string column = m.Groups[1].Value.Trim('[', ']');
                int defEnd = m.Index + m.Length, depth = 0;
                for (; defEnd < s.Length; defEnd++)
                {
                    if (s[defEnd] == '(') depth++;
                    else if (s[defEnd] == ')') { if (depth == 0) break; depth--; }
                    else if (s[defEnd] == ',' && depth == 0) break;
                }
                string rest = Regex.Replace(s.Substring(m.Index + m.Length, defEnd - m.Index - m.Length), @"\bPRIMARY\s+KEY\b", "", IC);
                string tail = Regex.Replace(s.Substring(defEnd), @",\s*(CONSTRAINT\s+\S+\s+)?PRIMARY\s+KEY\s*\(\s*\[?" + Regex.Escape(column) + @"\]?\s*(ASC|DESC)?\s*\)", "", IC);
                s = s.Substring(0, m.Index) + m.Groups[1].Value + " INTEGER PRIMARY KEY AUTOINCREMENT" + rest + tail;
            }
            return s;
        }

        /// <summary>+ between strings becomes ||: in a chain of + where one operand is a string literal or a CAST/CONVERT to text.</summary>
        private static string RewriteConcatenation(string s, ProtectedSql p)
        {
            var ops = new List<int[]>(); // position, left operand start, right operand end, is text
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '+') continue;
                int ls = OperandStart(s, i), re = OperandEnd(s, i + 1);
                if (ls < 0 || re < 0) continue;
                // A + becomes || only when an operand is a literal or a cast to text, or the + is
                // chained to such an operand. So column + column of two text columns stays numeric
                // addition in SQLite, where SQL Server would join the strings.
                bool text = IsText(s.Substring(ls, i - ls), p) || IsText(s.Substring(i + 1, re - i - 1), p);
                ops.Add(new[] { i, ls, re, text ? 1 : 0 });
            }
            for (bool changed = true; changed; )
            {
                changed = false;
                for (int k = 0; k + 1 < ops.Count; k++)
                {
                    int[] a = ops[k], b = ops[k + 1];
                    bool chained = s.Substring(a[0] + 1, b[0] - a[0] - 1).Trim().Length > 0 && a[2] >= b[1] && a[2] <= b[0];
                    if (chained && a[3] != b[3]) { a[3] = b[3] = 1; changed = true; }
                }
            }
            var sb = new StringBuilder(s);
            for (int k = ops.Count - 1; k >= 0; k--)
                if (ops[k][3] == 1) { sb.Remove(ops[k][0], 1); sb.Insert(ops[k][0], "||"); }
            return sb.ToString();
        }

        private static bool IsText(string operand, ProtectedSql p)
        {
            operand = operand.Trim();
            return p.LiteralValue(operand) != null
                || Regex.IsMatch(operand, @"^(CAST\s*\(.*\bAS\s+(n?varchar|n?char|n?text)\b.*\)|CONVERT\s*\(\s*(n?varchar|n?char|n?text)\b.*\))$", IC);
        }

        private static int OperandStart(string s, int plus)
        {
            int i = plus - 1;
            while (i >= 0 && char.IsWhiteSpace(s[i])) i--;
            if (i < 0) return -1;
            if (s[i] == ')')
            {
                int depth = 0;
                for (; i >= 0; i--)
                {
                    if (s[i] == ')') depth++;
                    else if (s[i] == '(' && --depth == 0) break;
                }
                int j = i - 1;
                while (j >= 0 && char.IsWhiteSpace(s[j])) j--;
                while (j >= 0 && ProtectedSql.IsWordChar(s[j])) { i = j; j--; }
                return i < 0 ? -1 : i;
            }
            if (s[i] == '\u0002') return s.LastIndexOf('\u0001', i);
            if (!ProtectedSql.IsWordChar(s[i]) && s[i] != ']') return -1;
            while (i > 0 && (ProtectedSql.IsWordChar(s[i - 1]) || s[i - 1] == '.' || s[i - 1] == '[' || s[i - 1] == ']' || (s[i] == ']' && s[i - 1] != '['))) i--;
            return i;
        }

        private static int OperandEnd(string s, int from)
        {
            int i = from;
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
            if (i >= s.Length) return -1;
            if (s[i] == '\u0001') return s.IndexOf('\u0002', i) + 1;
            if (s[i] == '(') return MatchingParen(s, i) + 1;
            if (!ProtectedSql.IsWordChar(s[i]) && s[i] != '[') return -1;
            while (i < s.Length && (ProtectedSql.IsWordChar(s[i]) || s[i] == '.' || s[i] == '[' || s[i] == ']')) i++;
            int k = i;
            while (k < s.Length && char.IsWhiteSpace(s[k])) k++;
            if (k < s.Length && s[k] == '(') return MatchingParen(s, k) + 1;
            return i;
        }

        /// <summary>
        /// UPDATE t SET ... FROM ... t ... (t in the FROM list, or an alias of it) becomes SQLite's UPDATE ... FROM:
        /// t leaves the FROM list and becomes the target, and the ON conditions of the inner joins go to the WHERE clause.
        /// </summary>
        private static string RewriteUpdateFrom(string s)
        {
            Match m = Regex.Match(s, @"^\s*UPDATE\s+(\[\w+\]|\w+)\s+SET\s", IC);
            if (!m.Success) return s;
            int from = FindTopLevel(s, "FROM", m.Index + m.Length);
            if (from < 0) return s;
            string target = m.Groups[1].Value.Trim('[', ']');
            int where = FindTopLevel(s, "WHERE", from);
            string sets = s.Substring(m.Index + m.Length, from - m.Index - m.Length);
            string fromList = where < 0 ? s.Substring(from + 4) : s.Substring(from + 4, where - from - 4);
            var conditions = new List<string>();
            if (where >= 0) conditions.Add("(" + s.Substring(where + 5).Trim().TrimEnd(';') + ")");

            // The FROM list as items: join kind, table reference, ON condition.
            var joins = new List<string[]>();
            var join = new Regex(@"\b((?:INNER\s+|CROSS\s+|(?:LEFT|RIGHT|FULL)\s+(?:OUTER\s+)?)?JOIN)\b", IC);
            int depth = 0, start = 0;
            string kind = null;
            for (int i = 0; i <= fromList.Length; i++)
            {
                Match j = i < fromList.Length && depth == 0 ? join.Match(fromList, i) : Match.Empty;
                if (i == fromList.Length || (j.Success && j.Index == i && (i == 0 || !ProtectedSql.IsWordChar(fromList[i - 1]))))
                {
                    string item = fromList.Substring(start, i - start);
                    int on = FindTopLevel(item, "ON", 0);
                    joins.Add(new[] { kind, on < 0 ? item.Trim() : item.Substring(0, on).Trim(), on < 0 ? null : item.Substring(on + 2).Trim() });
                    if (i == fromList.Length) break;
                    kind = Regex.Replace(j.Value, @"\s+", " ").ToUpperInvariant();
                    start = i + j.Length;
                    i = start - 1;
                    continue;
                }
                if (fromList[i] == '(') depth++;
                else if (fromList[i] == ')') depth--;
            }
            var itself = new Regex(@"^(?:(\[?\w+\]?)\s+(?:AS\s+)?)?\[?" + Regex.Escape(target) + @"\]?$", IC);
            int found = joins.FindIndex(x => itself.IsMatch(x[1]));
            if (found < 0) return s; // already SQLite's form: the target is not in the FROM list
            Match t = itself.Match(joins[found][1]);
            string table = t.Groups[1].Success ? t.Groups[1].Value + " AS " + target : target;
            if (joins[found][2] != null) conditions.Insert(0, "(" + joins[found][2] + ")");
            joins.RemoveAt(found);

            var sb = new StringBuilder();
            foreach (string[] x in joins)
            {
                bool inner = x[0] == null || x[0] == "JOIN" || x[0] == "INNER JOIN" || x[0] == "CROSS JOIN";
                if (sb.Length == 0) sb.Append(x[1]);
                else if (inner) sb.Append(", ").Append(x[1]);
                else sb.Append(' ').Append(x[0]).Append(' ').Append(x[1]).Append(" ON ").Append(x[2]);
                if (inner && x[2] != null) conditions.Add("(" + x[2] + ")");
            }
            var assignments = new List<string>();
            foreach (string a in SplitTopLevel(sets, ','))
                assignments.Add(Regex.Replace(a, @"^\s*(?:\[?\w+\]?\s*\.\s*)?(\[?\w+\]?\s*=)", " $1"));
            return "UPDATE " + table + " SET" + string.Join(",", assignments) + (sb.Length > 0 ? " FROM " + sb : "")
                + (conditions.Count > 0 ? " WHERE " + string.Join(" AND ", conditions) : "");
        }

        /// <summary>OBJECT_ID('name'[, 'type']) is the name itself when such an object exists, else NULL.</summary>
        private static string RewriteObjectId(string s, ProtectedSql p)
        {
            Match m;
            // The result is the object's name rather than an integer id, and any schema or
            // database part of the name is ignored. IS NULL tests behave as in SQL Server, but
            // comparing or storing the value as a number does not.
            while ((m = Regex.Match(s, @"\bOBJECT_ID\s*\(", IC)).Success)
            {
                int close = MatchingParen(s, m.Index + m.Length - 1);
                List<string> args = SplitTopLevel(s.Substring(m.Index + m.Length, close - m.Index - m.Length), ',');
                string name = p.LiteralValue(args[0]);
                string nameSql = name != null ? p.AddLiteral(Regex.Replace(name, @"^.*\.", "").Trim('[', ']')) : args[0];
                string typeSql = args.Count > 1 ? " AND type = " + args[1].Trim() : "";
                s = s.Substring(0, m.Index) + "(SELECT object_id FROM " + ObjectsQuery + " WHERE lower(name) = lower(" + nameSql + ")" + typeSql + ")" + s.Substring(close + 1);
            }
            return s;
        }

        #endregion
    }
}
