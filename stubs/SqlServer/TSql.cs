// Part of the SQL Server stand-in: translates the T-SQL that the project sends into MariaDB's dialect.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace SqlServerStandIn
{
    public static class TSql
    {
        private const RegexOptions I = RegexOptions.IgnoreCase;

        /// <summary>The MariaDB table that holds the columns of a user-defined table type.</summary>
        public static string TypeTable(string typeName) => "__tabletype_" + typeName.Trim('[', ']');

        /// <summary>SQL Server's error number for a MariaDB error.</summary>
        public static int ErrorNumber(MySqlException ex)
        {
            switch (ex.Number)
            {
                case 1062: return 2627;   // duplicate key
                case 1146: return 208;    // invalid object name
                case 1054: return 207;    // invalid column name
                case 1050: return 2714;   // object already exists
                case 1060: return 2705;   // column already exists
                case 1451: case 1452: return 547; // foreign key conflict
                case 1064: return 102;    // syntax error
                // Any MariaDB error not in this list comes back as 50000. SQL Server itself
                // reports each error under its own number and uses 50000 only for messages raised
                // without a number of their own.
                default: return 50000;
            }
        }

        /// <summary>Splits a batch at the semicolons that stand outside literals and identifiers.</summary>
        public static List<string> Split(string sql)
        {
            var statements = new List<string>();
            var current = new StringBuilder();
            char quote = '\0';
            foreach (char c in sql)
            {
                if (quote != '\0') { if (c == quote) quote = '\0'; }
                else if (c == '\'' || c == '"') quote = c;
                else if (c == '[') quote = ']';
                else if (c == ';') { statements.Add(current.ToString()); current.Clear(); continue; }
                current.Append(c);
            }
            statements.Add(current.ToString());
            return statements;
        }

        /// <summary>Applies a replacement to the text outside string literals only.</summary>
        private static string OutsideLiterals(string sql, System.Func<string, string> replace)
        {
            var result = new StringBuilder();
            var parts = Regex.Split(sql, "('(?:[^']|'')*')");
            for (int i = 0; i < parts.Length; i++)
                result.Append(i % 2 == 1 ? parts[i] : replace(parts[i]));
            return result.ToString();
        }

        public static string Translate(string statement)
        {
            string sql = OutsideLiterals(statement, part => Regex.Replace(part, "--[^\n]*", "")).Trim();
            if (sql.Length == 0) return null;
            bool ddl = Regex.IsMatch(sql, @"^(CREATE|ALTER)\s", I);

            sql = OutsideLiterals(sql, part =>
            {
                part = Regex.Replace(part, @"\[([^\]]*(?:\]\][^\]]*)*)\]", m => "`" + m.Groups[1].Value.Replace("]]", "]") + "`");
                part = Regex.Replace(part, @"\bdbo\.", "", I);
                part = Regex.Replace(part, @"\bISNULL\s*\(", "IFNULL(", I);
                part = Regex.Replace(part, @"\bGETDATE\s*\(\s*\)", "NOW()", I);
                part = Regex.Replace(part, @"\bLEN\s*\(", "CHAR_LENGTH(", I);
                part = Regex.Replace(part, @"\bINFORMATION_SCHEMA\.(\w+)(\s+(?:AS\s+)?(?!(?:WHERE|INNER|LEFT|RIGHT|JOIN|ON|ORDER|GROUP)\b)\w+)?",
                    m => $"(SELECT * FROM information_schema.{m.Groups[1].Value} WHERE {(Regex.IsMatch(m.Groups[1].Value, "^(TABLES|COLUMNS)$", I) ? "TABLE_SCHEMA" : "CONSTRAINT_SCHEMA")} = DATABASE())"
                         + (m.Groups[2].Success ? m.Groups[2].Value : " AS " + m.Groups[1].Value), I);
                if (ddl)
                {
                    part = Regex.Replace(part, @"^(\s*)CREATE\s+TYPE\s+(`?)(\w+)`?\s+AS\s+TABLE\b", m => m.Groups[1].Value + "CREATE TABLE `" + TypeTable(m.Groups[3].Value) + "`", I);
                    part = Regex.Replace(part, @"\bsmalldatetime\b", "DATETIME", I);
                    part = Regex.Replace(part, @"\bdatetime2\b(\s*\(\s*\d+\s*\))?", "DATETIME(6)", I);
                    part = Regex.Replace(part, @"\bn?varchar\s*\(\s*max\s*\)|\bn?text\b", "LONGTEXT", I);
                    part = Regex.Replace(part, @"\bvarbinary\s*\(\s*max\s*\)|\bimage\b", "LONGBLOB", I);
                    part = Regex.Replace(part, @"\buniqueidentifier\b", "CHAR(36)", I);
                    part = Regex.Replace(part, @"\bmoney\b", "DECIMAL(19,4)", I);
                    part = Regex.Replace(part, @"\bfloat\b", "DOUBLE", I);
                    part = Regex.Replace(part, @"\bbit\b", "TINYINT(1)", I);
                    part = Regex.Replace(part, @"\bIDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)", "AUTO_INCREMENT", I);
                    part = Regex.Replace(part, @"\b(NON)?CLUSTERED\b", "", I);
                }
                return part;
            });
            sql = TranslateTop(sql);
            // SQL Server accepts table-qualified columns in the ORDER BY of a UNION; MariaDB wants the bare names.
            int orderBy = sql.LastIndexOf("ORDER BY", System.StringComparison.OrdinalIgnoreCase);
            if (orderBy > 0 && Regex.IsMatch(sql.Substring(0, orderBy), @"\bUNION\b", I) && sql.IndexOf(')', orderBy) < 0)
                sql = sql.Substring(0, orderBy) + Regex.Replace(sql.Substring(orderBy), @"\b\w+\.(\w+)", "$1");
            return sql;
        }

        /// <summary>SELECT TOP n / TOP(n) becomes a LIMIT at the end of that SELECT's scope.</summary>
        private static string TranslateTop(string sql)
        {
            var top = new Regex(@"\bSELECT(\s+DISTINCT)?\s+TOP\s*(?:\(\s*(\w+)\s*\)|(\d+))\s", I);
            Match m;
            while ((m = top.Match(sql)).Success)
            {
                string count = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
                int end = sql.Length, depth = 0;
                bool inLiteral = false;
                for (int i = m.Index + m.Length; i < sql.Length; i++)
                {
                    char c = sql[i];
                    if (c == '\'') inLiteral = !inLiteral;
                    if (inLiteral) continue;
                    if (c == '(') depth++;
                    else if (c == ')') { if (depth == 0) { end = i; break; } depth--; }
                }
                string body = sql.Substring(m.Index + m.Length, end - m.Index - m.Length).TrimEnd();
                string replaced = "SELECT" + m.Groups[1].Value + " " + body + " LIMIT " + (Regex.IsMatch(count, @"^\d+$") ? count : "@" + count.TrimStart('@'));
                sql = sql.Substring(0, m.Index) + replaced + sql.Substring(end);
            }
            return sql;
        }
    }
}
