// Part of the data stand-in (no platform type): turns the SQL Server syntax that the given SQL uses into PostgreSQL's,
// just before the SQL runs. Literals and comments are left as they are. [Name] -> "name" (the tables are lower case),
// N'..' -> '..', '{GUID}' -> 'GUID', #name -> "#name", dbo.name and [dbo].[name] -> name, with (nolock) -> nothing, select top n -> ... limit n, select item alias='text' -> 'text' as alias, dateadd(day, ..) -> dateadd('day', ..),
// convert(type, x[, style]) -> cast(x as type) or to_char(x, format), nvarchar/datetime/... -> PostgreSQL's types,
// CREATE TABLE ... ON [PRIMARY] -> CREATE TABLE ... , insert T -> insert into T, exec procedure -> call procedure(), select alias=Identity(int,1,1) ... into -> row_number() over () as alias
// (over the statement's order by where the row number stands before *, or where that sorts on select items, by their expressions),
// top 100 percent -> nothing, a batch of updates or deletes (and an insert after a literal) -> each ended by ";", a select item '2031-01-01 00:00:00' alias -> a timestamp, a group by or order by with nothing after it
// -> nothing, and a statement if [not] exists (...) <statement> or if [not] exists (...) begin ... end -> a DO block that runs it
// under that condition, the column name notnull (a keyword of PostgreSQL only) -> "notnull", order by ... desc -> desc nulls last
// (SQL Server sorts nulls as the lowest values), a name longer than 63 characters -> a shorter one kept apart by a hash,
// count(..) -> cast(count(..) as int) (an int, as SQL Server gives it), master..sysdatabases -> the server's databases from pg_database,
// a number run into a keyword (1union) -> the two apart, alter table ... alter column C type [not null] and add default (x) for C -> PostgreSQL's.
// The functions (isnull, getdate, len, ...) and + between strings are defined by stubs/db/sqlserver_functions.sql.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ufida.T.EAP.Dal.Common
{
    public static class SqlRewriter
    {
        private enum Kind { Space, Word, Str, Ident, Other }

        private class Tok
        {
            public Kind Kind;
            public string Text;
            public Tok(Kind kind, string text) { Kind = kind; Text = text; }
        }

        private static readonly Dictionary<string, string> types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "nvarchar", "varchar" }, { "nchar", "char" }, { "ntext", "text" }, { "datetime", "timestamp" },
            { "smalldatetime", "timestamp" }, { "datetime2", "timestamp" }, { "uniqueidentifier", "uuid" }, { "tinyint", "smallint" }
        };

        /// <summary>Type names that may also name a column: changed only after "as" (cast, convert).</summary>
        private static readonly Dictionary<string, string> castTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "money", "numeric" }, { "image", "bytea" }, { "varbinary", "bytea" }, { "bit", "smallint" }
        };

        private static readonly Dictionary<string, string> dateStyles = new Dictionary<string, string>
        {
            { "120", "YYYY-MM-DD HH24:MI:SS" }, { "20", "YYYY-MM-DD HH24:MI:SS" }, { "121", "YYYY-MM-DD HH24:MI:SS.MS" },
            { "23", "YYYY-MM-DD" }, { "111", "YYYY/MM/DD" }, { "112", "YYYYMMDD" }, { "108", "HH24:MI:SS" },
            { "102", "YYYY.MM.DD" }, { "101", "MM/DD/YYYY" }
        };

        public static string Rewrite(string sql)
        {
            if (string.IsNullOrEmpty(sql))
                return sql;
            List<Tok> toks = Tokenize(sql);
            for (int i = 0; i < toks.Count; i++)
            {
                if (toks[i].Kind == Kind.Word && toks[i].Text.Length > 63)
                    toks[i].Text = ShortName(toks[i].Text);
                else if (toks[i].Kind == Kind.Str && toks[i].Text.Length > 65 && IsOther(toks, Prev(toks, i), "(") && IsWord(toks, Prev(toks, Prev(toks, i)), "object_id"))
                    toks[i].Text = "'" + ShortName(toks[i].Text.Substring(1, toks[i].Text.Length - 2)) + "'";
            }
            Identities(toks);
            SelectAliases(toks);
            DateItems(toks);
            EmptyClauses(toks);
            var limits = new Dictionary<int, string>();
            int depth = 0;
            for (int i = 0; i < toks.Count; i++)
            {
                Tok t = toks[i];
                if (t.Kind == Kind.Other && t.Text == "(")
                {
                    int close = Next(toks, i);
                    if (IsWord(toks, close, "nolock") && IsOther(toks, Next(toks, close), ")"))
                    {
                        int end = Next(toks, close), start = i;
                        int prev = Prev(toks, i);
                        if (IsWord(toks, prev, "with"))
                            start = prev;
                        toks.RemoveRange(start, end - start + 1);
                        toks.Insert(start, new Tok(Kind.Space, " "));
                        i = start;
                        continue;
                    }
                    depth++;
                }
                else if (t.Kind == Kind.Other && t.Text == ")")
                {
                    string n;
                    if (limits.TryGetValue(depth, out n))
                    {
                        toks.Insert(i, new Tok(Kind.Space, " limit " + n + " "));
                        limits.Remove(depth);
                        i++;
                    }
                    depth--;
                }
                else if (t.Kind == Kind.Ident && t.Text == "\"dbo\"" && IsOther(toks, i + 1, "."))
                {
                    // [dbo].[Table], as dbo.Table below
                    toks.RemoveRange(i, 2);
                    i--;
                }
                else if (t.Kind == Kind.Word)
                {
                    string word = t.Text.ToLowerInvariant();
                    string type;
                    if (word == "top" && (IsWord(toks, Prev(toks, i), "select") || IsWord(toks, Prev(toks, i), "distinct")))
                    {
                        int n = Next(toks, i), end = n;
                        string count = n < toks.Count ? toks[n].Text : "";
                        if (count == "(")
                        {
                            end = Next(toks, Next(toks, n));
                            count = toks[Next(toks, n)].Text;
                        }
                        if (IsWord(toks, Next(toks, end), "percent") && count == "100")
                            end = Next(toks, end);
                        else
                            limits[depth] = count;
                        toks.RemoveRange(i, end - i + 1);
                        toks.Insert(i, new Tok(Kind.Space, " "));
                    }
                    else if ((word == "dateadd" || word == "datediff" || word == "datepart") && IsOther(toks, Next(toks, i), "("))
                    {
                        int part = Next(toks, Next(toks, i));
                        if (part < toks.Count && toks[part].Kind == Kind.Word && IsOther(toks, Next(toks, part), ","))
                            toks[part] = new Tok(Kind.Str, "'" + toks[part].Text + "'");
                    }
                    else if (word == "insert" && Next(toks, i) < toks.Count && (toks[Next(toks, i)].Kind == Kind.Word || toks[Next(toks, i)].Kind == Kind.Ident)
                        && !IsWord(toks, Next(toks, i), "into"))
                    {
                        // insert T ... (into left out) -> insert into T ...
                        toks.Insert(i + 1, new Tok(Kind.Space, " into"));
                    }
                    else if (word == "exec" && Prev(toks, i) < 0 && Next(toks, i) < toks.Count && toks[Next(toks, i)].Kind == Kind.Word)
                    {
                        // exec procedure [arguments] -> call procedure([arguments])
                        toks[i] = new Tok(Kind.Word, "call");
                        toks.Insert(Next(toks, i) + 1, new Tok(Kind.Other, "("));
                        toks.Add(new Tok(Kind.Other, ")"));
                    }
                    else if (((word == "update" || word == "delete") && depth == 0 && StatementEnds(toks, Prev(toks, i)))
                        || (word == "insert" && depth == 0 && Prev(toks, i) >= 0 && toks[Prev(toks, i)].Kind == Kind.Str))
                    {
                        // a batch of updates or deletes with no ";" between them -> one ";" before each next one, and before an
                        // insert that follows a statement ending in a literal (delete ... where id = '..' insert into ...)
                        toks.Insert(i, new Tok(Kind.Other, ";"));
                        i++;
                    }
                    else if (word == "dbo" && IsOther(toks, i + 1, "."))
                    {
                        // the owner before a table name (dbo.Table): PostgreSQL keeps the tables in its default schema
                        toks.RemoveRange(i, 2);
                        i--;
                    }
                    else if (word == "then")
                    {
                        CaseParameter(toks, i);
                    }
                    else if (word == "on" && Next(toks, i) < toks.Count && toks[Next(toks, i)].Kind == Kind.Ident && toks[Next(toks, i)].Text == "\"primary\"")
                    {
                        // CREATE TABLE ... ON [PRIMARY]: the filegroup, which PostgreSQL has not
                        toks.RemoveRange(i, Next(toks, i) - i + 1);
                        toks.Insert(i, new Tok(Kind.Space, " "));
                    }
                    else if (word == "desc" && !IsWord(toks, Next(toks, i), "nulls"))
                    {
                        t.Text += " nulls last";
                    }
                    else if (word == "notnull")
                    {
                        t.Text = "\"notnull\"";
                    }
                    else if (word == "count" && IsOther(toks, Next(toks, i), "(") && !IsOther(toks, Prev(toks, i), "."))
                    {
                        // count(..) [over (..)] -> cast(count(..) [over (..)] as int): SQL Server's count is an int
                        int close = Close(toks, Next(toks, i));
                        if (close >= 0 && IsWord(toks, Next(toks, close), "over") && IsOther(toks, Next(toks, Next(toks, close)), "("))
                            close = Close(toks, Next(toks, Next(toks, close)));
                        if (close >= 0)
                        {
                            t.Text = "cast(" + t.Text;
                            toks.Insert(close + 1, new Tok(Kind.Other, " as int)"));
                        }
                    }
                    else if (word == "sysdatabases" && IsOther(toks, i - 1, ".") && IsOther(toks, i - 2, ".") && IsWord(toks, i - 3, "master"))
                    {
                        // master..sysdatabases, SQL Server's list of the server's databases -> PostgreSQL's
                        toks.RemoveRange(i - 3, 3);
                        i -= 3;
                        toks[i] = new Tok(Kind.Other, "(select datname as name, oid as dbid from pg_database where not datistemplate) sysdatabases");
                    }
                    else if (word == "convert" && IsOther(toks, Next(toks, i), "("))
                    {
                        Convert(toks, i);
                    }
                    else if (types.TryGetValue(word, out type) || (IsWord(toks, Prev(toks, i), "as") && castTypes.TryGetValue(word, out type)))
                    {
                        t.Text = type;
                    }
                }
            }
            Conditions(toks);
            AlterColumn(toks);
            var sb = new StringBuilder();
            foreach (Tok t in toks)
                sb.Append(t.Text);
            string n0;
            if (limits.TryGetValue(0, out n0))
            {
                string s = sb.ToString().TrimEnd();
                bool semicolon = s.EndsWith(";");
                return (semicolon ? s.Substring(0, s.Length - 1) : s) + " limit " + n0 + (semicolon ? ";" : "");
            }
            return sb.ToString();
        }

        /// <summary>Identity(int,1,1) (a row number of select ... into) -> row_number() over (), numbered in the order by of the statement
        /// where it stands before * (the columns it sorts on are the selected ones); alias=Identity(...) -> row_number() over () as alias.</summary>
        private static void Identities(List<Tok> toks)
        {
            for (int i = 0; i < toks.Count; i++)
            {
                if (!IsWord(toks, i, "identity") || !IsOther(toks, Next(toks, i), "("))
                    continue;
                int close = Close(toks, Next(toks, i));
                if (close < 0)
                    return;
                toks.RemoveRange(i, close - i + 1);
                toks.Insert(i, new Tok(Kind.Other, "row_number() over (" + (IsOther(toks, i, ",") && IsOther(toks, Next(toks, i), "*") ? OrderOf(toks, i) : ItemOrder(toks, i)) + ")"));
                int eq = Prev(toks, i), alias = Prev(toks, eq);
                if (IsOther(toks, eq, "=") && alias >= 0 && toks[alias].Kind != Kind.Other)
                {
                    Tok name = toks[alias];
                    toks.RemoveRange(alias, i - alias);
                    i = alias;
                    toks.Insert(i + 1, new Tok(Kind.Space, " as " + name.Text));
                }
            }
        }

        /// <summary>The order by of the statement from the token given on when every name it sorts on is that of a select item after that
        /// token (expression as name), with each written as the item's expression (a row number's order can't name the items); else empty.</summary>
        private static string ItemOrder(List<Tok> toks, int from)
        {
            var items = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            int level = 0, start = from;
            for (int j = from; j < toks.Count && level >= 0; j++)
            {
                level += IsOther(toks, j, "(") ? 1 : IsOther(toks, j, ")") ? -1 : 0;
                if (level != 0 || !(IsOther(toks, j, ",") || IsWord(toks, j, "into") || IsWord(toks, j, "from")))
                    continue;
                int name = Prev(toks, j), asWord = Prev(toks, name);
                if (IsWord(toks, asWord, "as") && asWord > start)
                    items[toks[name].Text] = "(" + string.Concat(toks.GetRange(start, asWord - start).Select(t => t.Text)) + ")";
                if (!IsOther(toks, j, ","))
                    break;
                start = j + 1;
            }
            string order = OrderOf(toks, from), expression = null;
            var names = System.Text.RegularExpressions.Regex.Matches(order, @"(?<=^order\s+by\s+|,\s*)\w+\b(?!\s*[.(])", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (names.Count == 0 || names.Cast<System.Text.RegularExpressions.Match>().Any(m => !items.TryGetValue(m.Value, out expression)))
                return string.Empty;
            for (int k = names.Count - 1; k >= 0; k--)
                order = order.Substring(0, names[k].Index) + items[names[k].Value] + order.Substring(names[k].Index + names[k].Length);
            return order;
        }

        /// <summary>The order by of the statement from the token given on (at its level), as its text; else empty.</summary>
        private static string OrderOf(List<Tok> toks, int from)
        {
            int level = 0, start = -1;
            var text = new StringBuilder();
            for (int j = from; j < toks.Count; j++)
            {
                if (IsOther(toks, j, "("))
                    level++;
                else if (IsOther(toks, j, ")") && --level < 0 || level == 0 && IsOther(toks, j, ";"))
                    break;
                else if (start < 0 && level == 0 && IsWord(toks, j, "order") && IsWord(toks, Next(toks, j), "by"))
                    start = j;
                if (start >= 0)
                    text.Append(toks[j].Text);
            }
            return text.ToString();
        }

        /// <summary>A select item that is a date and time literal with an alias ('1900-01-01 00:00:00' as CreateTime) -> a timestamp,
        /// the type SQL Server gives it beside a date column of another branch of a union.</summary>
        private static void DateItems(List<Tok> toks)
        {
            for (int i = 0; i < toks.Count; i++)
            {
                if (toks[i].Kind != Kind.Str || !System.Text.RegularExpressions.Regex.IsMatch(toks[i].Text, @"^'\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}'$"))
                    continue;
                int prev = Prev(toks, i), next = Next(toks, i);
                if ((IsOther(toks, prev, ",") || IsWord(toks, prev, "select") || IsWord(toks, prev, "distinct"))
                    && next < toks.Count && toks[next].Kind == Kind.Word && !IsWord(toks, next, "from"))
                    toks[i] = new Tok(Kind.Other, "cast(" + toks[i].Text + " as timestamp)");
            }
        }

        /// <summary>A group by or order by with nothing after it (before the end, a ")", ";", union or another clause) is dropped.</summary>
        private static void EmptyClauses(List<Tok> toks)
        {
            for (int i = 0; i < toks.Count; i++)
            {
                if (!(IsWord(toks, i, "group") || IsWord(toks, i, "order")) || !IsWord(toks, Next(toks, i), "by"))
                    continue;
                int after = Next(toks, Next(toks, i));
                if (after >= toks.Count || IsOther(toks, after, ")") || IsOther(toks, after, ";") || IsWord(toks, after, "union")
                    || IsWord(toks, after, "order") || IsWord(toks, after, "having"))
                {
                    toks.RemoveRange(i, Next(toks, i) - i + 1);
                    toks.Insert(i, new Tok(Kind.Space, " "));
                }
            }
        }

        /// <summary>A statement if [not] exists (...) followed by one statement (to the next ";") or by begin ... end ->
        /// do $$begin if [not] exists (...) then ...; end if; end$$.</summary>
        private static void Conditions(List<Tok> toks)
        {
            for (int i = 0; i < toks.Count; i++)
            {
                int prev = Prev(toks, i);
                if (!IsWord(toks, i, "if") || (prev >= 0 && !IsOther(toks, prev, ";")))
                    continue;
                int exists = Next(toks, i);
                if (IsWord(toks, exists, "not"))
                    exists = Next(toks, exists);
                if (!IsWord(toks, exists, "exists") || !IsOther(toks, Next(toks, exists), "("))
                    continue;
                int condEnd = Close(toks, Next(toks, exists));
                if (condEnd < 0)
                    return;
                int body = Next(toks, condEnd), bodyEnd, end;
                if (IsWord(toks, body, "begin"))
                {
                    end = BlockEnd(toks, body);
                    if (end < 0)
                        return;
                    body++;
                    bodyEnd = end;
                }
                else
                {
                    end = body;
                    while (end < toks.Count && !IsOther(toks, end, ";"))
                        end = IsOther(toks, end, "(") ? Close(toks, end) + 1 : end + 1;
                    bodyEnd = end;
                    end = Math.Min(end, toks.Count - 1);
                }
                string statements = string.Concat(toks.GetRange(body, bodyEnd - body).Select(x => x.Text)).Trim().TrimEnd(';');
                string condition = string.Concat(toks.GetRange(Next(toks, i), condEnd - Next(toks, i) + 1).Select(x => x.Text));
                toks.RemoveRange(i, end - i + 1);
                toks.Insert(i, new Tok(Kind.Other, "do $$begin if " + condition + " then " + statements + "; end if; end$$;"));
            }
        }

        /// <summary>alter table T alter column C type [not null] -> alter table T alter column C type type using C::type, alter column C
        /// set (or drop) not null, as SQL Server gives the column its type and nullability; alter table T add default (x) for C [with values]
        /// -> alter table T alter column C set default (x).</summary>
        private static void AlterColumn(List<Tok> toks)
        {
            int first = Next(toks, -1), action = Next(toks, Next(toks, Next(toks, first)));
            if (!IsWord(toks, first, "alter") || !IsWord(toks, Next(toks, first), "table") || action >= toks.Count)
                return;
            if (IsWord(toks, action, "alter") && IsWord(toks, Next(toks, action), "column"))
            {
                int column = Next(toks, Next(toks, action)), end = Prev(toks, toks.Count);
                bool notNull = IsWord(toks, end, "null") && IsWord(toks, Prev(toks, end), "not");
                if (IsWord(toks, end, "null"))
                    end = notNull ? Prev(toks, Prev(toks, end)) : Prev(toks, end);
                if (column >= end)
                    return;
                string name = toks[column].Text, type = string.Concat(toks.GetRange(column + 1, end - column).Select(x => x.Text)).Trim();
                toks.RemoveRange(column + 1, toks.Count - column - 1);
                toks.Add(new Tok(Kind.Other, " type " + type + " using " + name + "::" + type + ", alter column " + name + (notNull ? " set" : " drop") + " not null"));
            }
            else if (IsWord(toks, action, "add") && IsWord(toks, Next(toks, action), "default"))
            {
                int at = Next(toks, action);
                while (at < toks.Count && !IsWord(toks, at, "for"))
                    at = IsOther(toks, at, "(") ? Close(toks, at) + 1 : at + 1;
                int column = Next(toks, at);
                if (column >= toks.Count)
                    return;
                string value = string.Concat(toks.GetRange(Next(toks, action) + 1, at - Next(toks, action) - 1).Select(x => x.Text)).Trim();
                string name = toks[column].Text;
                toks.RemoveRange(action, toks.Count - action);
                toks.Add(new Tok(Kind.Other, "alter column " + name + " set default " + value));
            }
        }

        /// <summary>A name longer than PostgreSQL keeps (63 characters; SQL Server's go to 128, as a work table named after its report
        /// and user): its first 50 characters and a hash of the whole, so that two such names stay apart.</summary>
        private static string ShortName(string name)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(name.ToLowerInvariant()));
                return name.Substring(0, 50) + "_" + BitConverter.ToString(hash, 0, 6).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        /// <summary>The ")" that closes the "(" at open, -1 if none.</summary>
        private static int Close(List<Tok> toks, int open)
        {
            int level = 0;
            for (int j = open; j < toks.Count; j++)
            {
                if (IsOther(toks, j, "(")) level++;
                else if (IsOther(toks, j, ")") && --level == 0) return j;
            }
            return -1;
        }

        /// <summary>The "end" that closes the "begin" at from (case ... end and nested begin ... end counted), -1 if none.</summary>
        private static int BlockEnd(List<Tok> toks, int from)
        {
            int level = 0;
            for (int j = from; j < toks.Count; j++)
            {
                if (IsWord(toks, j, "begin") || IsWord(toks, j, "case")) level++;
                else if (IsWord(toks, j, "end") && --level == 0) return j;
            }
            return -1;
        }

        /// <summary>In a select list, an item alias = 'literal' (SQL Server's alias form) -> 'literal' as alias.</summary>
        private static void SelectAliases(List<Tok> toks)
        {
            var inSelect = new Stack<bool>();
            inSelect.Push(false);
            for (int i = 0; i < toks.Count; i++)
            {
                Tok t = toks[i];
                if (IsOther(toks, i, "(")) { inSelect.Push(false); continue; }
                if (IsOther(toks, i, ")")) { if (inSelect.Count > 1) inSelect.Pop(); continue; }
                if (t.Kind != Kind.Word)
                    continue;
                string word = t.Text.ToLowerInvariant();
                if (word == "select") { inSelect.Pop(); inSelect.Push(true); continue; }
                if (word == "from" || word == "into" || word == "where" || word == "union") { inSelect.Pop(); inSelect.Push(false); continue; }
                int prev = Prev(toks, i), eq = Next(toks, i), value = Next(toks, eq);
                if (inSelect.Peek() && (IsOther(toks, prev, ",") || IsWord(toks, prev, "select") || IsWord(toks, prev, "distinct"))
                    && IsOther(toks, eq, "=") && value < toks.Count && toks[value].Kind == Kind.Str
                    && (IsOther(toks, Next(toks, value), ",") || IsWord(toks, Next(toks, value), "from") || Next(toks, value) >= toks.Count))
                {
                    Tok alias = toks[i];
                    toks.RemoveRange(i, value - i);
                    toks.Insert(i + 1, new Tok(Kind.Space, " "));
                    toks.Insert(i + 2, new Tok(Kind.Word, "as"));
                    toks.Insert(i + 3, new Tok(Kind.Space, " "));
                    toks.Insert(i + 4, alias);
                    i += 4;
                }
            }
        }

        /// <summary>then X else @p end / then @p else X end (X no string) -> the @p branch as sqlserver_as(X, cast(@p as text)): a parameter
        /// takes the other branch's type, as SQL Server converts it.</summary>
        private static void CaseParameter(List<Tok> toks, int then)
        {
            int els = Branch(toks, then, "else");
            int end = els < 0 ? -1 : Branch(toks, els, "end");
            if (end < 0)
                return;
            int first = Next(toks, then), last = Next(toks, els);
            bool paramFirst = IsParameter(toks, first) && Next(toks, first) == els;
            bool paramLast = IsParameter(toks, last) && Next(toks, last) == end;
            if (paramFirst == paramLast)
                return;
            int from = paramFirst ? last : first, to = paramFirst ? end : els, at = paramFirst ? first : last;
            string other = string.Concat(toks.GetRange(from, to - from).Select(x => x.Text)).Trim();
            toks[at] = new Tok(Kind.Other, "sqlserver_as(" + other + ", cast(" + toks[at].Text + " as text))");
        }

        /// <summary>The next token that is the word at the same level, or -1 when a string, case, when or end comes first.</summary>
        private static int Branch(List<Tok> toks, int from, string word)
        {
            int level = 0;
            for (int i = Next(toks, from); i < toks.Count; i = Next(toks, i))
            {
                if (level == 0 && IsWord(toks, i, word))
                    return i;
                if (toks[i].Kind == Kind.Str || IsWord(toks, i, "case") || IsWord(toks, i, "when") || IsWord(toks, i, "end") || IsWord(toks, i, "else"))
                    return -1;
                if (IsOther(toks, i, "(")) level++;
                if (IsOther(toks, i, ")") && --level < 0) return -1;
            }
            return -1;
        }

        private static bool IsParameter(List<Tok> toks, int i)
        {
            return i < toks.Count && toks[i].Kind == Kind.Word && toks[i].Text.StartsWith("@");
        }

        /// <summary>convert(type, x) -> cast(x as type); convert(char type, x, style) -> to_char(x, format).</summary>
        private static void Convert(List<Tok> toks, int at)
        {
            int open = Next(toks, at), level = 0, close = -1;
            var commas = new List<int>();
            for (int j = open; j < toks.Count && close < 0; j++)
            {
                if (toks[j].Kind != Kind.Other) continue;
                if (toks[j].Text == "(") level++;
                else if (toks[j].Text == ")" && --level == 0) close = j;
                else if (toks[j].Text == "," && level == 1) commas.Add(j);
            }
            if (close < 0 || commas.Count == 0)
                return;
            List<Tok> type = toks.GetRange(open + 1, commas[0] - open - 1);
            int exprEnd = commas.Count > 1 ? commas[1] : close;
            List<Tok> expr = toks.GetRange(commas[0] + 1, exprEnd - commas[0] - 1);
            string style = commas.Count > 1 ? string.Concat(toks.GetRange(commas[1] + 1, close - commas[1] - 1).Select(x => x.Text)).Trim() : null;
            string format;
            var result = new List<Tok>();
            if (style != null && dateStyles.TryGetValue(style, out format)
                && type.Any(x => x.Kind == Kind.Word && x.Text.ToLowerInvariant().Contains("char")))
            {
                result.Add(new Tok(Kind.Word, "to_char"));
                result.Add(new Tok(Kind.Other, "("));
                result.AddRange(expr);
                result.Add(new Tok(Kind.Other, ","));
                result.Add(new Tok(Kind.Str, "'" + format + "'"));
                result.Add(new Tok(Kind.Other, ")"));
            }
            else
            {
                result.Add(new Tok(Kind.Word, "cast"));
                result.Add(new Tok(Kind.Other, "("));
                result.AddRange(expr);
                result.Add(new Tok(Kind.Space, " "));
                result.Add(new Tok(Kind.Word, "as"));
                result.Add(new Tok(Kind.Space, " "));
                result.AddRange(type);
                result.Add(new Tok(Kind.Other, ")"));
            }
            toks.RemoveRange(at, close - at + 1);
            toks.InsertRange(at, result);
        }

        private static int Next(List<Tok> toks, int i)
        {
            i++;
            while (i < toks.Count && toks[i].Kind == Kind.Space) i++;
            return i;
        }

        private static int Prev(List<Tok> toks, int i)
        {
            i--;
            while (i >= 0 && toks[i].Kind == Kind.Space) i--;
            return i;
        }

        private static bool IsWord(List<Tok> toks, int i, string word)
        {
            return i >= 0 && i < toks.Count && toks[i].Kind == Kind.Word && string.Equals(toks[i].Text, word, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Whether the token ends a statement (a value, a number, a name or ")"; no keyword that an update or delete may follow in one statement).</summary>
        private static bool StatementEnds(List<Tok> toks, int i)
        {
            if (i < 0)
                return false;
            Tok t = toks[i];
            return t.Kind == Kind.Str || t.Kind == Kind.Ident || (t.Kind == Kind.Other && (t.Text == ")" || char.IsDigit(t.Text[0]))) || (t.Kind == Kind.Word
                && Array.IndexOf(new[] { "for", "do", "begin", "then", "else", "before", "after", "of", "or", "and", "instead", "on", "as" }, t.Text.ToLowerInvariant()) < 0);
        }

        private static bool IsOther(List<Tok> toks, int i, string text)
        {
            return i >= 0 && i < toks.Count && toks[i].Kind == Kind.Other && toks[i].Text == text;
        }

        private static List<Tok> Tokenize(string sql)
        {
            var toks = new List<Tok>();
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                int start = i;
                if ((c == 'N' || c == 'n') && i + 1 < sql.Length && sql[i + 1] == '\'' && (i == 0 || !IsWordChar(sql[i - 1])))
                {
                    i++;
                    continue;
                }
                if (c == '\'')
                {
                    i++;
                    while (i < sql.Length && !(sql[i] == '\'' && !(i + 1 < sql.Length && sql[i + 1] == '\'')))
                        i += sql[i] == '\'' ? 2 : 1;
                    i = Math.Min(i + 1, sql.Length);
                    string literal = sql.Substring(start, i - start);
                    // a uniqueidentifier literal in braces ('{GUID}') compares as the GUID itself
                    if (literal.Length == 40 && literal[1] == '{' && literal[38] == '}')
                        literal = "'" + literal.Substring(2, 36) + "'";
                    toks.Add(new Tok(Kind.Str, literal));
                }
                else if (c == '[' || c == '"')
                {
                    int end = sql.IndexOf(c == '[' ? ']' : '"', i + 1);
                    i = end < 0 ? sql.Length : end + 1;
                    string name = sql.Substring(start + 1, Math.Max(0, i - start - 2));
                    toks.Add(new Tok(Kind.Ident, c == '[' ? "\"" + name.ToLowerInvariant() + "\"" : sql.Substring(start, i - start)));
                }
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    while (i < sql.Length && sql[i] != '\n') i++;
                    toks.Add(new Tok(Kind.Space, sql.Substring(start, i - start)));
                }
                else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? sql.Length : end + 2;
                    toks.Add(new Tok(Kind.Space, sql.Substring(start, i - start)));
                }
                else if (char.IsWhiteSpace(c))
                {
                    while (i < sql.Length && char.IsWhiteSpace(sql[i])) i++;
                    toks.Add(new Tok(Kind.Space, sql.Substring(start, i - start)));
                }
                else if (IsWordChar(c) && !char.IsDigit(c))
                {
                    while (i < sql.Length && IsWordChar(sql[i])) i++;
                    string word = sql.Substring(start, i - start);
                    // a name that starts with # (1 as #a, #temp): a quoted name in PostgreSQL
                    toks.Add(c == '#' && word.Length > 1 ? new Tok(Kind.Ident, "\"" + word.ToLowerInvariant() + "\"") : new Tok(Kind.Word, word));
                }
                else if (char.IsDigit(c))
                {
                    while (i < sql.Length && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
                    toks.Add(new Tok(Kind.Other, sql.Substring(start, i - start)));
                    // a number run into a keyword (1union): set apart, unless it is an exponent (1e5)
                    if (i < sql.Length && char.IsLetter(sql[i]) && !((sql[i] == 'e' || sql[i] == 'E') && i + 1 < sql.Length && char.IsDigit(sql[i + 1])))
                        toks.Add(new Tok(Kind.Space, " "));
                }
                else
                {
                    i++;
                    toks.Add(new Tok(Kind.Other, c.ToString()));
                }
            }
            return toks;
        }

        private static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#' || c == '$';
        }
    }
}
