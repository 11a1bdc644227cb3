// Stands in for inkle's ink compiler: reads the subset of ink source this game's stories use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Ink
{
    internal enum InkStatementKind
    {
        Text,
        Tags,
        Call,
        Assign,
        Divert,
        Choices,
        End
    }

    internal sealed class InkExpression
    {
        public object Literal;
        public string Name;
    }

    internal sealed class InkChoiceSource
    {
        public bool Sticky;
        public string Text;
        public string Target;
        public int TargetIndex;
        public string Path;
        public int Line;
    }

    internal sealed class InkStatement
    {
        public InkStatementKind Kind;
        public int Line;
        public string Container;
        public string Text;
        public List<string> Tags = new List<string>();
        public string Name;
        public List<InkExpression> Args = new List<InkExpression>();
        public InkExpression Value;
        public string Target;
        public int TargetIndex;
        public List<InkChoiceSource> Choices = new List<InkChoiceSource>();
    }

    internal sealed class InkContainer
    {
        public string Path;
        public string Knot;
        public int Start;
        public int Count;
    }

    internal sealed class InkFunction
    {
        public string Name;
        public List<string> Parameters = new List<string>();
        public InkExpression Return;
    }

    internal sealed class InkProgram
    {
        public const string EndPath = "END";
        public readonly List<InkStatement> Statements = new List<InkStatement>();
        public readonly Dictionary<string, InkContainer> Containers = new Dictionary<string, InkContainer>();
        public readonly List<string> Knots = new List<string>();
        public readonly List<KeyValuePair<string, object>> Globals = new List<KeyValuePair<string, object>>();
        public readonly Dictionary<string, int> Externals = new Dictionary<string, int>();
        public readonly Dictionary<string, InkFunction> Functions = new Dictionary<string, InkFunction>();
        public int EndIndex;

        // "Knot" (its own content, else its first stitch) or "Knot.stitch"; -1 when unknown.
        public int ResolveAbsolute(string path)
        {
            if (path == "END" || path == "DONE")
            {
                return EndIndex;
            }

            if (path.Contains('.'))
            {
                return Containers.TryGetValue(path, out var stitch) ? stitch.Start : -1;
            }

            if (!Knots.Contains(path))
            {
                return -1;
            }

            var own = Containers[path];
            if (own.Count > 1)
            {
                return own.Start;
            }

            var first = Containers.Values.FirstOrDefault(c => c.Knot == path && c.Path != path);
            return first != null ? first.Start : own.Start;
        }

        public int Resolve(string target, string knot)
        {
            if (knot != null && !target.Contains('.') && Containers.ContainsKey(knot + "." + target))
            {
                return Containers[knot + "." + target].Start;
            }

            return ResolveAbsolute(target);
        }
    }

    internal static class InkParser
    {
        private const string Id = @"[A-Za-z0-9_]+";
        private static readonly Regex KnotHeader = new Regex(@"^={2,}\s*(function\s+)?(" + Id + @")\s*(\(([^)]*)\))?\s*=*$");
        private static readonly Regex StitchHeader = new Regex(@"^=\s*(" + Id + @")\s*$");
        private static readonly Regex External = new Regex(@"^EXTERNAL\s+(" + Id + @")\s*\(([^)]*)\)\s*$");
        private static readonly Regex VarDecl = new Regex(@"^VAR\s+(" + Id + @")\s*=\s*(.+)$");
        private static readonly Regex CallStmt = new Regex(@"^~\s*(" + Id + @")\s*\((.*)\)\s*$");
        private static readonly Regex AssignStmt = new Regex(@"^~\s*(" + Id + @")\s*=\s*(.+)$");
        private static readonly Regex ReturnStmt = new Regex(@"^~\s*return(\s+(.+))?$");
        private static readonly Regex ChoiceLine = new Regex(@"^([*+])\s*\[([^\[\]]*)\]\s*->\s*(" + Id + @"(\." + Id + @")?)\s*$");
        private static readonly Regex DivertLine = new Regex(@"^->\s*(" + Id + @"(\." + Id + @")?)\s*$");
        private static readonly Regex Identifier = new Regex(@"^" + Id + "$");
        private static readonly Regex Number = new Regex(@"^-?\d+(\.\d+)?$");

        public static InkProgram Parse(string source)
        {
            var program = new InkProgram();
            string knot = null;
            string container = null;
            InkFunction function = null;
            InkStatement choiceSet = null;
            var choiceCount = 0;
            var lines = StripComments(source ?? "").Split('\n');

            void Open(string path, string knotName)
            {
                Close();
                program.Containers[path] = new InkContainer { Path = path, Knot = knotName, Start = program.Statements.Count };
                container = path;
                choiceSet = null;
                choiceCount = 0;
            }

            void Close()
            {
                if (container == null)
                {
                    return;
                }

                program.Statements.Add(new InkStatement { Kind = InkStatementKind.End, Container = container });
                var c = program.Containers[container];
                c.Count = program.Statements.Count - c.Start;
                container = null;
            }

            void Add(InkStatement statement, int line)
            {
                if (function != null)
                {
                    throw Error(line, "only '~ return' lines may stand in a function");
                }

                if (choiceSet != null && statement.Kind != InkStatementKind.Choices)
                {
                    throw Error(line, "content after a choice set needs its own knot or stitch");
                }

                statement.Line = line;
                statement.Container = container;
                program.Statements.Add(statement);
            }

            Open("", null);
            for (var i = 0; i < lines.Length; i++)
            {
                var line = i + 1;
                var text = lines[i].Trim();
                if (text.Length == 0)
                {
                    continue;
                }

                Match m;
                if ((m = KnotHeader.Match(text)).Success)
                {
                    var name = m.Groups[2].Value;
                    if (program.Knots.Contains(name) || program.Functions.ContainsKey(name))
                    {
                        throw Error(line, $"knot '{name}' is defined twice");
                    }

                    if (m.Groups[1].Success)
                    {
                        Close();
                        function = new InkFunction { Name = name };
                        function.Parameters.AddRange(SplitArgs(m.Groups[4].Value, line).Select(p => ParameterName(p, line)));
                        program.Functions[name] = function;
                        knot = null;
                        continue;
                    }

                    if (m.Groups[3].Success)
                    {
                        throw Error(line, "knot parameters are not supported");
                    }

                    function = null;
                    knot = name;
                    program.Knots.Add(name);
                    Open(name, name);
                    continue;
                }

                if (text.StartsWith("==", StringComparison.Ordinal))
                {
                    throw Error(line, "malformed knot header");
                }

                if ((m = StitchHeader.Match(text)).Success)
                {
                    if (knot == null)
                    {
                        throw Error(line, "a stitch must stand inside a knot");
                    }

                    var path = knot + "." + m.Groups[1].Value;
                    if (program.Containers.ContainsKey(path))
                    {
                        throw Error(line, $"stitch '{path}' is defined twice");
                    }

                    Open(path, knot);
                    continue;
                }

                if (text.StartsWith("=", StringComparison.Ordinal))
                {
                    throw Error(line, "malformed stitch header");
                }

                if ((m = External.Match(text)).Success)
                {
                    program.Externals[m.Groups[1].Value] = SplitArgs(m.Groups[2].Value, line).Count;
                    continue;
                }

                if (text.StartsWith("EXTERNAL", StringComparison.Ordinal))
                {
                    throw Error(line, "malformed EXTERNAL declaration");
                }

                if ((m = VarDecl.Match(text)).Success)
                {
                    var name = ParameterName(m.Groups[1].Value, line);
                    if (program.Globals.Any(g => g.Key == name))
                    {
                        throw Error(line, $"VAR '{name}' is declared twice");
                    }

                    var value = ParseExpression(m.Groups[2].Value, line);
                    if (value.Name != null)
                    {
                        throw Error(line, "a VAR must be given a literal value");
                    }

                    program.Globals.Add(new KeyValuePair<string, object>(name, value.Literal));
                    continue;
                }

                if (Regex.IsMatch(text, @"^(VAR|CONST|LIST|INCLUDE|temp)\b"))
                {
                    throw Error(line, $"'{text.Split(' ')[0]}' is not supported here");
                }

                if (text.StartsWith("~", StringComparison.Ordinal))
                {
                    if ((m = ReturnStmt.Match(text)).Success)
                    {
                        if (function == null)
                        {
                            throw Error(line, "'~ return' outside a function");
                        }

                        if (function.Return == null && m.Groups[2].Success)
                        {
                            function.Return = ParseExpression(m.Groups[2].Value, line);
                        }

                        continue;
                    }

                    if ((m = CallStmt.Match(text)).Success)
                    {
                        var call = new InkStatement { Kind = InkStatementKind.Call, Name = m.Groups[1].Value };
                        call.Args.AddRange(SplitArgs(m.Groups[2].Value, line).Select(a => ParseExpression(a, line)));
                        Add(call, line);
                        continue;
                    }

                    if ((m = AssignStmt.Match(text)).Success && !m.Groups[2].Value.StartsWith("=", StringComparison.Ordinal))
                    {
                        Add(new InkStatement { Kind = InkStatementKind.Assign, Name = m.Groups[1].Value, Value = ParseExpression(m.Groups[2].Value, line) }, line);
                        continue;
                    }

                    throw Error(line, "unsupported logic line");
                }

                if (text.StartsWith("*", StringComparison.Ordinal) || text.StartsWith("+", StringComparison.Ordinal))
                {
                    if ((m = ChoiceLine.Match(text)).Success)
                    {
                        if (choiceSet == null)
                        {
                            choiceSet = new InkStatement { Kind = InkStatementKind.Choices };
                            Add(choiceSet, line);
                        }

                        choiceSet.Choices.Add(new InkChoiceSource
                        {
                            Sticky = m.Groups[1].Value == "+",
                            Text = m.Groups[2].Value.Trim(' ', '\t'),
                            Target = m.Groups[3].Value,
                            Path = ChoicePath(container, choiceCount++),
                            Line = line
                        });
                        continue;
                    }

                    throw Error(line, "a choice must read '* [text] -> target' or '+ [text] -> target'");
                }

                if (text.StartsWith("->", StringComparison.Ordinal))
                {
                    if ((m = DivertLine.Match(text)).Success)
                    {
                        Add(new InkStatement { Kind = InkStatementKind.Divert, Target = m.Groups[1].Value }, line);
                        continue;
                    }

                    throw Error(line, "malformed divert");
                }

                if (text.StartsWith("-", StringComparison.Ordinal))
                {
                    throw Error(line, "gathers are not supported");
                }

                var hash = text.IndexOf('#');
                var body = (hash < 0 ? text : text.Substring(0, hash)).Trim();
                var tags = hash < 0 ? new List<string>() : text.Substring(hash + 1).Split('#').Select(t => t.Trim()).Where(t => t.Length > 0).ToList();
                if (Regex.IsMatch(body, @"[{}]|->|<-|<>"))
                {
                    throw Error(line, "inline logic, diverts, threads and glue are not supported in text");
                }

                Add(new InkStatement { Kind = body.Length == 0 ? InkStatementKind.Tags : InkStatementKind.Text, Text = body, Tags = tags }, line);
            }

            Close();
            program.EndIndex = program.Statements.Count;
            program.Statements.Add(new InkStatement { Kind = InkStatementKind.End, Container = InkProgram.EndPath });
            program.Containers[InkProgram.EndPath] = new InkContainer { Path = InkProgram.EndPath, Start = program.EndIndex, Count = 1 };

            foreach (var statement in program.Statements)
            {
                var knotName = statement.Container == null ? null : program.Containers[statement.Container].Knot;
                if (statement.Kind == InkStatementKind.Divert)
                {
                    statement.TargetIndex = ResolveOrThrow(program, statement.Target, knotName, statement.Line);
                }

                foreach (var choice in statement.Choices)
                {
                    choice.TargetIndex = ResolveOrThrow(program, choice.Target, knotName, choice.Line);
                }

                if (statement.Kind == InkStatementKind.Call && program.Externals.TryGetValue(statement.Name, out var arity) && arity != statement.Args.Count)
                {
                    throw Error(statement.Line, $"{statement.Name} takes {arity} argument(s)");
                }

                if (statement.Kind == InkStatementKind.Call && !program.Externals.ContainsKey(statement.Name))
                {
                    throw Error(statement.Line, $"'{statement.Name}' is not declared EXTERNAL");
                }

                if (statement.Kind == InkStatementKind.Assign && program.Globals.All(g => g.Key != statement.Name))
                {
                    throw Error(statement.Line, $"'{statement.Name}' is not a declared VAR");
                }
            }

            return program;
        }

        public static InkExpression ParseExpression(string text, int line)
        {
            text = text.Trim();
            if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"' && text.IndexOf('"', 1) == text.Length - 1)
            {
                return new InkExpression { Literal = text.Substring(1, text.Length - 2) };
            }

            if (text == "true" || text == "false")
            {
                return new InkExpression { Literal = text == "true" };
            }

            if (Number.IsMatch(text))
            {
                return text.Contains('.')
                    ? new InkExpression { Literal = float.Parse(text, CultureInfo.InvariantCulture) }
                    : new InkExpression { Literal = int.Parse(text, CultureInfo.InvariantCulture) };
            }

            if (IsIdentifier(text))
            {
                return new InkExpression { Name = text };
            }

            throw Error(line, $"unsupported value '{text}'");
        }

        private static int ResolveOrThrow(InkProgram program, string target, string knot, int line)
        {
            var index = program.Resolve(target, knot);
            if (index < 0)
            {
                throw Error(line, $"divert target '{target}' not found");
            }

            return index;
        }

        private static string ChoicePath(string container, int number)
        {
            if (container.Length == 0)
            {
                return "0.c-" + number;
            }

            return (container.Contains('.') ? container : container + ".0") + ".c-" + number;
        }

        private static bool IsIdentifier(string text)
        {
            return Identifier.IsMatch(text) && !text.All(char.IsDigit);
        }

        private static string ParameterName(string text, int line)
        {
            text = text.Trim();
            if (!IsIdentifier(text))
            {
                throw Error(line, $"'{text}' is not a valid name");
            }

            return text;
        }

        private static List<string> SplitArgs(string text, int line)
        {
            var args = new List<string>();
            if (text.Trim().Length == 0)
            {
                return args;
            }

            var current = new StringBuilder();
            var quoted = false;
            foreach (var ch in text)
            {
                if (ch == '"')
                {
                    quoted = !quoted;
                }

                if (ch == ',' && !quoted)
                {
                    args.Add(current.ToString().Trim());
                    current.Clear();
                    continue;
                }

                current.Append(ch);
            }

            if (quoted)
            {
                throw Error(line, "unterminated string");
            }

            args.Add(current.ToString().Trim());
            return args;
        }

        // Removes // and /* */ comments outside string literals, keeping the line breaks.
        private static string StripComments(string source)
        {
            var result = new StringBuilder(source.Length);
            var quoted = false;
            var block = false;
            for (var i = 0; i < source.Length; i++)
            {
                var ch = source[i];
                var next = i + 1 < source.Length ? source[i + 1] : '\0';
                if (block)
                {
                    if (ch == '*' && next == '/')
                    {
                        block = false;
                        i++;
                    }
                    else if (ch == '\n')
                    {
                        result.Append('\n');
                    }

                    continue;
                }

                if (ch == '\n' || ch == '\r')
                {
                    quoted = false;
                    if (ch == '\n')
                    {
                        result.Append('\n');
                    }

                    continue;
                }

                if (!quoted && ch == '/' && next == '/')
                {
                    while (i + 1 < source.Length && source[i + 1] != '\n')
                    {
                        i++;
                    }

                    continue;
                }

                if (!quoted && ch == '/' && next == '*')
                {
                    block = true;
                    i++;
                    continue;
                }

                if (ch == '"')
                {
                    quoted = !quoted;
                }

                result.Append(ch);
            }

            return result.ToString();
        }

        private static Exception Error(int line, string message)
        {
            return new FormatException($"ink: line {line}: {message}");
        }
    }
}
