// Part of the SQL Server stand-in: rewrites the T-SQL that the app sends into SQLite's dialect.
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public class Translator
    {
        const RegexOptions I = RegexOptions.IgnoreCase;
        static readonly Regex Token = new Regex(@"\s+|--[^\n]*|/\*.*?\*/|N?'(?:[^']|'')*'|\[[^\]]*\]|[A-Za-z_@#][\w@#$]*|\d+(?:\.\d+)?|.", RegexOptions.Singleline);
        static readonly Regex ForXml = new Regex(@"\(\s*select\s+(.+?)\s+from\s+((?:(?!\(\s*select).)+?)\s*for\s+xml\s+path\s*\(\s*''\s*\)\s*\)", I | RegexOptions.Singleline);
        readonly HashSet<string> textColumns;

        public Translator(string schema)
        {
            // Text columns are known by name alone, from any table. SQL Server types each '+'
            // operand itself, so here a numeric column that shares a name with a char column is
            // joined with || instead of added.
            textColumns = Regex.Matches(schema, @"(\w+)\s+n?(?:var)?char\b", I).Select(m => m.Groups[1].Value).ToHashSet(StringComparer.OrdinalIgnoreCase);
        }

        // CREATE TABLE statements: identity, decimals kept as REAL and rounded to their scale when written
        // (half away from zero, by a trigger on the table), text compared without regard to case.
        public string Schema(string ddl)
        {
            string triggers = "";
            foreach (Match table in Regex.Matches(ddl, @"CREATE\s+TABLE\s+(\w+)\s*\(((?:[^()]|\([^()]*\))*)\)", I))
            {
                string name = table.Groups[1].Value;
                string set = string.Join(", ", Regex.Matches(table.Groups[2].Value, @"(\w+)\s+decimal\s*\(\s*\d+\s*,\s*(\d+)\s*\)", I).Select(c => c.Groups[1].Value + " = round(" + c.Groups[1].Value + ", " + c.Groups[2].Value + ")"));
                foreach (string e in set == "" ? new string[0] : new[] { "INSERT", "UPDATE" })
                {
                    triggers += "\nCREATE TRIGGER " + name + "_" + e + " AFTER " + e + " ON " + name + " BEGIN UPDATE " + name + " SET " + set + " WHERE rowid = NEW.rowid; END;";
                }
            }
            ddl = Regex.Replace(ddl, @"\bint\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)\s+PRIMARY\s+KEY", "INTEGER PRIMARY KEY AUTOINCREMENT", I);
            ddl = Regex.Replace(ddl, @"\bdecimal\s*\(", "real(", I);
            return Regex.Replace(ddl, @"\bn?(?:var)?char\s*\(\s*\d+\s*\)", "$0 COLLATE NOCASE", I) + triggers;
        }

        public string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"(\[\w+\]|\b\w+)\s*\.\s*(\[dbo\]|dbo)\s*\.", "", I);
            sql = Regex.Replace(sql, @"\bn?varchar\s*\(\s*max\s*\)", "text", I);
            sql = Regex.Replace(sql, @"\bISNULL\s*\(", "IFNULL(", I);
            sql = ForXml.Replace(sql, "(select group_concat($1, '') from $2)");
            List<string> tokens = Token.Matches(sql).Select(m => m.Value).ToList();
            // TOP n: LIMIT n at the end of its select, before the parenthesis that closes a subquery.
            for (int i = 0; i < tokens.Count; i++)
            {
                int n = Significant(tokens, i, 1);
                // Only TOP followed by a bare number is rewritten. TOP (n), which SQL Server also
                // accepts, passes through unchanged.
                if (tokens[i].Equals("TOP", StringComparison.OrdinalIgnoreCase) && n >= 0 && char.IsDigit(tokens[n][0]))
                {
                    int end = n + 1;
                    for (int depth = 0; end < tokens.Count && (depth > 0 || tokens[end] != ")"); end++)
                    {
                        depth += tokens[end] == "(" ? 1 : tokens[end] == ")" ? -1 : 0;
                    }
                    tokens.Insert(end, " LIMIT " + tokens[n] + " ");
                    tokens[i] = tokens[n] = " ";
                }
            }
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < tokens.Count; i++)
            {
                string t = tokens[i];
                int prev = Significant(tokens, i, -1);
                int next = Significant(tokens, i, 1);
                if (t == "+" && (IsText(tokens, prev, false) || IsText(tokens, next, true)))
                {
                    t = "||";
                }
                else if (t.Equals("UPDATE", StringComparison.OrdinalIgnoreCase) && prev >= 0 && tokens[prev] != ";")
                {
                    // A ';' is put in front of UPDATE only. Other statements of a batch that SQL
                    // Server takes without semicolons are not split here.
                    t = ";" + t;
                }
                else if (t.Equals("DELETE", StringComparison.OrdinalIgnoreCase) && next >= 0 && !tokens[next].Equals("FROM", StringComparison.OrdinalIgnoreCase))
                {
                    t += " FROM";
                }
                result.Append(t);
            }
            return result.ToString();
        }

        static int Significant(List<string> tokens, int i, int step)
        {
            for (i += step; i >= 0 && i < tokens.Count; i += step)
            {
                string t = tokens[i];
                if (!(char.IsWhiteSpace(t[0]) || t.StartsWith("--") || t.StartsWith("/*")))
                {
                    return i;
                }
            }
            return -1;
        }

        // A string literal or a character column (the last part of a t1.COLUMN chain) next to a '+'.
        bool IsText(List<string> tokens, int i, bool forward)
        {
            if (i < 0)
            {
                return false;
            }
            if (tokens[i].StartsWith("'") || tokens[i].StartsWith("N'"))
            {
                return true;
            }
            while (forward && Significant(tokens, i, 1) is int dot && dot >= 0 && tokens[dot] == ".")
            {
                i = Significant(tokens, dot, 1);
            }
            int after = Significant(tokens, i, 1);
            return i >= 0 && textColumns.Contains(tokens[i].Trim('[', ']')) && !(after >= 0 && tokens[after] == "(");
        }
    }
}
