// Stands in for the ACE OLE DB provider (Microsoft.ACE.OLEDB.12.0, the Excel driver behind OLE DB),
// which these machines lack. This command runs only this SQL (keywords in any case, any whitespace):
//   select <item> [, <item>]... from <source> [where <cond> [and <cond>]...] [;]
//   <item>   := * | <column> [as <name>] | <number> [as <name>] | '<text>' [as <name>]
//   <column> := [Name] | Name          <name> := [Name] | Name
//   <source> := [SHEET$] or SHEET$  (the used range: first to last non-empty row and column)
//             | [SHEET$A5:Z1000]  (that range, cut at its last non-empty row)
//   <cond>   := <column> is null | <column> is not null | <column> = '<text>' | <column> <> '<text>'
// With HDR=Yes the first row of the range names the columns (a blank or repeated name becomes F<n>, n its
// 1-based position in the range; '.' in a name becomes '#'); with HDR=No the columns are F1, F2, ... .
// Sheet columns and text literals are strings, a number literal is an int (or a double); text compares
// ignoring case. Anything else throws NotSupportedException naming what is not supported. The reader is the
// framework's DataTableReader over the result.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace AceOleDb
{
    public sealed class ClsAceOleDbCommand : DbCommand
    {
        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbTransaction DbTransaction { get; set; }
        /// <summary>
        /// Parameters throw in this stub, while the real OLE DB provider takes positional ?
        /// parameters.
        /// </summary>
        protected override DbParameterCollection DbParameterCollection { get { throw Unsupported("parameters"); } }
        protected override DbParameter CreateDbParameter() { throw Unsupported("parameters"); }
        /// <summary>
        /// Cancel does nothing here, while the real OLE DB command attempts to cancel a running
        /// command.
        /// </summary>
        public override void Cancel() { }
        public override void Prepare() { }
        /// <summary>
        /// Any statement other than SELECT throws here, while the real provider also runs INSERT
        /// INTO and UPDATE against a sheet.
        /// </summary>
        public override int ExecuteNonQuery() { throw Unsupported("statements other than SELECT"); }
        public override object ExecuteScalar() { DataTable t = Run(); return t.Rows.Count > 0 ? t.Rows[0][0] : null; }
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { return Run().CreateDataReader(); }

        private sealed class Tok { public char Kind; public string Text; } // Kind: b [name], s 'text', n number, w word, o other
        private sealed class Item { public Tok Expr; public string Alias; }
        private sealed class Cond { public Tok Column; public string Op; public string Value; }
        private static readonly Regex Lexer = new Regex(@"\G\s*(?:\[([^\]]*)\]|'((?:[^']|'')*)'|(\d+(?:\.\d+)?)(?![\w$])|([A-Za-z_][\w$#]*)|(<>|<=|>=|!=|\S))");
        private static readonly string[] Reserved = { "select", "from", "where", "as", "and", "or", "not", "is", "null", "distinct", "top", "in", "like" };
        private List<Tok> toks;
        private int pos;

        private NotSupportedException Unsupported(string what)
        {
            return new NotSupportedException("The ACE OLE DB stand-in does not support " + what + " (in: " + CommandText + ")");
        }

        private Tok Peek { get { return pos < toks.Count ? toks[pos] : null; } }
        private Tok Next() { Tok t = Peek; if (t != null) pos++; return t; }
        private bool Is(Tok t, string text) { return t != null && (t.Kind == 'w' || t.Kind == 'o') && string.Equals(t.Text, text, StringComparison.OrdinalIgnoreCase); }
        private bool Accept(string text) { if (!Is(Peek, text)) return false; pos++; return true; }
        private string Show(Tok t) { return t == null ? "the end of the statement" : "'" + t.Text + "'"; }
        private bool IsName(Tok t) { return t != null && (t.Kind == 'b' || t.Kind == 'w' && !Reserved.Contains(t.Text.ToLowerInvariant())); }

        private Tok Column(string where)
        {
            Tok t = Next();
            if (!IsName(t)) throw Unsupported(Show(t) + " " + where + " (only a column name)");
            // Calls such as Trim(x) or Format(x) throw here, though the real provider's Jet SQL
            // accepts functions in the select list and WHERE clause.
            if (Is(Peek, "(")) throw Unsupported("the function " + t.Text + "()");
            return t;
        }

        private DataTable Run()
        {
            var con = DbConnection as ClsAceOleDbConnection;
            if (con == null || con.State != ConnectionState.Open) throw new InvalidOperationException("The command needs an open ACE OLE DB stand-in connection.");
            toks = new List<Tok>();
            pos = 0;
            string sql = (CommandText ?? "").Trim().TrimEnd(';');
            for (Match m = Lexer.Match(sql); m.Success && m.Length > 0; m = Lexer.Match(sql, m.Index + m.Length))
            {
                int g = Enumerable.Range(1, 5).First(i => m.Groups[i].Success);
                toks.Add(new Tok { Kind = " bsnwo"[g], Text = g == 2 ? m.Groups[2].Value.Replace("''", "'") : m.Groups[g].Value });
            }

            // Parse.
            if (!Accept("select")) throw Unsupported(Show(Peek) + " (only SELECT statements)");
            // The real provider accepts DISTINCT and TOP n, which this stub rejects.
            if (Is(Peek, "distinct") || Is(Peek, "top")) throw Unsupported(Peek.Text.ToUpperInvariant());
            var items = new List<Item>();
            do
            {
                Tok t = Next();
                if (t == null || !(Is(t, "*") || t.Kind == 's' || t.Kind == 'n' || IsName(t))) throw Unsupported(Show(t) + " in the select list");
                if (IsName(t) && Is(Peek, "(")) throw Unsupported("the function " + t.Text + "()");
                var item = new Item { Expr = t };
                if (!Is(t, "*") && Accept("as"))
                {
                    Tok a = Next();
                    if (!IsName(a)) throw Unsupported(Show(a) + " as an alias");
                    item.Alias = a.Text;
                }
                items.Add(item);
            } while (Accept(","));
            if (!Accept("from")) throw Unsupported(Show(Peek) + " in the select list");
            Tok src = Next();
            // The real provider also reads named ranges of the workbook and allows joins and
            // subqueries, which this stub rejects.
            if (src == null || !(src.Kind == 'b' || src.Kind == 'w') || !src.Text.Contains("$"))
                throw Unsupported(Show(src) + " as the source (only [SHEET$] or [SHEET$A1:Z9], no named ranges or subqueries)");
            var conds = new List<Cond>();
            if (Accept("where"))
                do
                {
                    var c = new Cond { Column = Column("in the WHERE clause") };
                    if (Accept("is")) c.Op = Accept("not") ? "is not null" : "is null";
                    else if (Is(Peek, "=") || Is(Peek, "<>")) c.Op = Next().Text;
                    else throw Unsupported(Show(Peek) + " in the WHERE clause (only IS [NOT] NULL, = and <>)");
                    if (c.Op.StartsWith("is") && !Accept("null")) throw Unsupported(Show(Peek) + " after IS");
                    if (!c.Op.StartsWith("is"))
                    {
                        Tok v = Next();
                        if (v == null || v.Kind != 's') throw Unsupported("comparing with " + Show(v) + " (only a quoted text)");
                        c.Value = v.Text;
                    }
                    conds.Add(c);
                } while (Accept("and"));
            if (Peek != null) throw Unsupported(Show(Peek) + (conds.Count > 0 ? " in the WHERE clause (only conditions joined by AND)" : " after the source (only WHERE)"));

            // The range.
            int dollar = src.Text.LastIndexOf('$');
            string sheetName = src.Text.Substring(0, dollar), range = src.Text.Substring(dollar + 1);
            List<string[]> rows = con.Sheet(sheetName);
            if (rows == null)
                throw new ClsAceOleDbException("The Microsoft Access database engine could not find the object '" + src.Text + "'. Make sure the object exists and that you spell its name and the path name correctly.");
            Func<int, int, string> cell = (r, c) => r < rows.Count && c < rows[r].Length ? rows[r][c] : null;
            int r0 = int.MaxValue, c0 = int.MaxValue, r1 = -1, c1 = -1;
            if (range.Length == 0)
            {
                for (int r = 0; r < rows.Count; r++)
                    for (int c = 0; c < rows[r].Length; c++)
                        if (rows[r][c] != null) { r0 = Math.Min(r0, r); c0 = Math.Min(c0, c); r1 = Math.Max(r1, r); c1 = Math.Max(c1, c); }
                if (r1 < 0) { r0 = c0 = c1 = 0; }
            }
            else
            {
                Match m = Regex.Match(range, @"^([A-Za-z]{1,3})([0-9]+):([A-Za-z]{1,3})([0-9]+)$");
                if (!m.Success) throw Unsupported("the range '" + range + "' (only A5:Z1000 forms)");
                c0 = ColumnIndex(m.Groups[1].Value); r0 = int.Parse(m.Groups[2].Value) - 1;
                c1 = ColumnIndex(m.Groups[3].Value); int rEnd = int.Parse(m.Groups[4].Value) - 1;
                if (r0 < 0 || c1 < c0 || rEnd < r0) throw new ClsAceOleDbException("'" + src.Text + "' is not a valid name.");
                for (int r = Math.Min(rEnd, rows.Count - 1); r >= r0 && r1 < 0; r--)
                    for (int c = c0; c <= c1; c++)
                        if (cell(r, c) != null) { r1 = r; break; }
            }

            // The source columns and rows.
            bool hdr = con.Hdr && r1 >= r0;
            var names = new List<string>();
            for (int c = c0; c <= c1; c++)
            {
                string n = hdr ? cell(r0, c) : null;
                n = n == null ? null : n.Replace('.', '#');
                names.Add(n == null || names.Contains(n, StringComparer.OrdinalIgnoreCase) ? "F" + (c - c0 + 1) : n);
            }
            Func<Tok, int> find = t =>
            {
                int i = names.FindIndex(n => string.Equals(n, t.Text, StringComparison.OrdinalIgnoreCase));
                if (i < 0) throw new ClsAceOleDbException("No value given for one or more required parameters. (There is no column [" + t.Text + "] in " + src.Text + ".)");
                return i;
            };

            // The result.
            var result = new DataTable();
            var getters = new List<Func<int, object>>();
            int exprs = 1000;
            foreach (Item item in items)
            {
                Tok t = item.Expr;
                if (Is(t, "*"))
                {
                    for (int i = 0; i < names.Count; i++) { int ci = c0 + i; getters.Add(r => cell(r, ci)); result.Columns.Add(names[i], typeof(string)); }
                    continue;
                }
                object value = t.Text;
                if (t.Kind == 'n') { int n; value = int.TryParse(t.Text, out n) ? (object)n : double.Parse(t.Text, CultureInfo.InvariantCulture); }
                string name = item.Alias ?? (t.Kind == 'b' || t.Kind == 'w' ? names[find(t)] : "Expr" + exprs++);
                if (t.Kind == 'b' || t.Kind == 'w') { int ci = c0 + find(t); getters.Add(r => cell(r, ci)); }
                else getters.Add(r => value);
                // Every sheet column is typed string here, while with IMEX=1 the real provider
                // turns only columns of mixed types into text and can still type a purely numeric
                // column as double.
                result.Columns.Add(name, value.GetType());
            }
            var tests = conds.Select(c => new { Col = c0 + find(c.Column), c.Op, c.Value }).ToList();
            for (int r = r0 + (hdr ? 1 : 0); r <= r1; r++)
            {
                int row = r;
                if (!tests.All(c =>
                {
                    string v = cell(row, c.Col);
                    if (c.Op == "is null") return v == null;
                    if (c.Op == "is not null") return v != null;
                    return v != null && string.Equals(v, c.Value, StringComparison.OrdinalIgnoreCase) == (c.Op == "=");
                })) continue;
                result.Rows.Add(getters.Select(g => g(row) ?? DBNull.Value).ToArray());
            }
            return result;
        }

        private static int ColumnIndex(string letters)
        {
            int n = 0;
            foreach (char ch in letters.ToUpperInvariant()) n = n * 26 + ch - 'A' + 1;
            return n - 1;
        }
    }
}
