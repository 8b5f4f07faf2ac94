// Part of the NVelocity stand-in (NVelocity is not served on NuGet): runs a template text against a context (see VelocityEngine).
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using NVelocity.Context;
using NVelocity.Exception;

namespace NVelocity.App
{
    internal class TemplateRunner
    {
        /// <summary>
        /// Only foreach, if, elseif, else, end and set are parsed; NVelocity's #macro, #parse,
        /// #include and #stop pass through as text.
        /// </summary>
        private static readonly Regex Directive = new Regex(@"#(foreach|if|elseif|else|end|set)\b\s*(\((?>[^()]+|\((?<d>)|\)(?<-d>))*\))?\n?", RegexOptions.Compiled);
        private static readonly Regex Reference = new Regex(@"\$(!)?(\{)?([A-Za-z_]\w*(?:\.\w+(?:\((?>[^()]*)\))?)*)(?(2)\})", RegexOptions.Compiled);
        private readonly IContext context;

        public TemplateRunner(IContext context)
        {
            this.context = context;
        }

        public void Run(string text, TextWriter writer)
        {
            // Only ## line comments are stripped; NVelocity's #* *# block comments stay in the
            // output.
            text = Regex.Replace(text, @"##[^\n]*", "");
            writer.Write(Block(text, 0, text.Length));
        }

        private string Block(string text, int start, int end)
        {
            var output = new StringBuilder();
            int at = start;
            while (at < end)
            {
                Match m = Directive.Match(text, at, end - at);
                if (!m.Success)
                {
                    output.Append(References(text.Substring(at, end - at)));
                    break;
                }
                output.Append(References(text.Substring(at, m.Index - at)));
                string args = m.Groups[2].Success ? m.Groups[2].Value.Substring(1, m.Groups[2].Value.Length - 2).Trim() : "";
                if (m.Groups[1].Value == "set")
                {
                    int eq = args.IndexOf('=');
                    context.Put(args.Substring(1, eq - 1).Trim(), Value(args.Substring(eq + 1).Trim()));
                    at = m.Index + m.Length;
                    continue;
                }
                if (m.Groups[1].Value != "foreach" && m.Groups[1].Value != "if")
                    throw new ParseErrorException("Unexpected #" + m.Groups[1].Value);
                var parts = new System.Collections.Generic.List<Match> { m };
                int depth = 0, blockEnd = -1;
                for (Match n = Directive.Match(text, m.Index + m.Length, end - m.Index - m.Length); n.Success; n = n.NextMatch())
                {
                    string name = n.Groups[1].Value;
                    if (name == "foreach" || name == "if") depth++;
                    else if (name == "end" && depth-- == 0) { parts.Add(n); blockEnd = n.Index + n.Length; break; }
                    else if (depth == 0 && (name == "elseif" || name == "else")) parts.Add(n);
                }
                if (blockEnd < 0)
                    throw new ParseErrorException("#" + m.Groups[1].Value + " has no #end");
                if (m.Groups[1].Value == "foreach")
                {
                    Match each = Regex.Match(args, @"^\$(\w+)\s+in\s+(.+)$");
                    foreach (object item in (Value(each.Groups[2].Value) as IEnumerable) ?? new object[0])
                    {
                        // NVelocity also sets $velocityCount on each pass; this stub sets only the
                        // loop variable.
                        context.Put(each.Groups[1].Value, item);
                        output.Append(Block(text, m.Index + m.Length, parts[1].Index));
                    }
                }
                else
                {
                    for (int i = 0; i < parts.Count - 1; i++)
                    {
                        string cond = parts[i].Groups[2].Success ? parts[i].Groups[2].Value.Substring(1, parts[i].Groups[2].Value.Length - 2) : "true";
                        if (Condition(cond.Trim()))
                        {
                            output.Append(Block(text, parts[i].Index + parts[i].Length, parts[i + 1].Index));
                            break;
                        }
                    }
                }
                at = blockEnd;
            }
            return output.ToString();
        }

        private string References(string text)
        {
            return Reference.Replace(text, m =>
            {
                object value = Resolve(m.Groups[3].Value);
                return value != null ? value.ToString() : (m.Groups[1].Success ? "" : m.Value);
            });
        }

        private bool Condition(string cond)
        {
            // Only ==, != and a leading ! are understood, by string comparison; NVelocity's &&,
            // ||, < and > are not parsed, so for "$a && $b" the outcome comes from $a alone.
            foreach (string op in new[] { "==", "!=" })
            {
                int at = cond.IndexOf(op);
                if (at >= 0)
                {
                    bool same = Equals(System.Convert.ToString(Value(cond.Substring(0, at).Trim())), System.Convert.ToString(Value(cond.Substring(at + 2).Trim())));
                    return op == "==" ? same : !same;
                }
            }
            bool not = cond.StartsWith("!");
            object value = Value(not ? cond.Substring(1).Trim() : cond);
            bool truth = value is bool ? (bool)value : value != null;
            return not ? !truth : truth;
        }

        private object Value(string expr)
        {
            // Quoted literals come back verbatim; NVelocity interpolates references inside double
            // quotes.
            if (expr.StartsWith("\"") || expr.StartsWith("'"))
                return expr.Substring(1, expr.Length - 2);
            if (expr == "true" || expr == "false")
                return expr == "true";
            int number;
            if (int.TryParse(expr, out number))
                return number;
            return expr.StartsWith("$") ? Resolve(expr.TrimStart('$', '!').Trim('{', '}')) : expr;
        }

        private object Resolve(string path)
        {
            Match first = Regex.Match(path, @"^\w+");
            object value = context.Get(first.Value);
            foreach (Match step in Regex.Matches(path.Substring(first.Length), @"\.(\w+)(?:\(((?>[^()]*))\))?"))
            {
                if (value == null)
                    return null;
                string name = step.Groups[1].Value;
                if (step.Groups[2].Success)
                {
                    object[] args = step.Groups[2].Value.Trim().Length == 0 ? new object[0] : step.Groups[2].Value.Split(',').Select(a => Value(a.Trim())).ToArray();
                    MethodInfo method = value.GetType().GetMethods().FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                    if (method == null)
                        throw new MethodInvocationException("No method " + name + " on " + value.GetType().Name);
                    try { value = method.Invoke(method.IsStatic ? null : value, method.GetParameters().Select((p, i) => args[i] == null || p.ParameterType.IsInstanceOfType(args[i]) ? args[i] : System.Convert.ChangeType(args[i], p.ParameterType)).ToArray()); }
                    catch (TargetInvocationException e) { throw new MethodInvocationException(e.InnerException.Message, e.InnerException); }
                }
                else
                {
                    PropertyInfo property = value.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    FieldInfo field = property == null ? value.GetType().GetField(name) : null;
                    value = property != null ? property.GetValue(value, null) : field != null ? field.GetValue(value) : value is IDictionary ? ((IDictionary)value)[name] : null;
                }
            }
            return value;
        }
    }
}
