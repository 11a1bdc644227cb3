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
        Branch,
        Choices,
        End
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
        public object[] Args;
        public object Value;
        public string Target;
        public int TargetIndex;
        public List<InkChoiceSource> Choices = new List<InkChoiceSource>();
    }

    internal sealed class InkContainer
    {
        public string Path;
        public int Start;
    }

    internal sealed class InkProgram
    {
        public const string EndPath = "END";
        public readonly List<InkStatement> Statements = new List<InkStatement>();
        public readonly Dictionary<string, InkContainer> Containers = new Dictionary<string, InkContainer>();
        public readonly Dictionary<string, object> Globals = new Dictionary<string, object>();
        public readonly Dictionary<string, int> Externals = new Dictionary<string, int>();
        public readonly Dictionary<string, object> Functions = new Dictionary<string, object>();
        public int EndIndex;

        // "Knot" (its own content, else its first stitch) or "Knot.stitch"; -1 when unknown.
        public int ResolveAbsolute(string path)
        {
            if (path == EndPath)
            {
                return EndIndex;
            }

            if (!Containers.TryGetValue(path, out var container))
            {
                return -1;
            }

            var firstStitch = Containers.Values.FirstOrDefault(c => c.Path.StartsWith(path + ".", StringComparison.Ordinal));
            return Statements[container.Start].Kind != InkStatementKind.End || firstStitch == null ? container.Start : firstStitch.Start;
        }
    }

    internal static class InkParser
    {
        private const string Id = @"[A-Za-z0-9_]+";
        /// <summary>
        /// Ink lets a function take parameters in its header, but this pattern accepts only empty
        /// parentheses, and any other function header fails with "malformed knot or stitch header".
        /// </summary>
        private static readonly Regex KnotHeader = new Regex(@"^={2,}\s*(function\s+)?(" + Id + @")\s*(\(\s*\))?\s*=*$");
        private static readonly Regex StitchHeader = new Regex(@"^=\s*(" + Id + @")\s*$");
        private static readonly Regex External = new Regex(@"^EXTERNAL\s+(" + Id + @")\s*\(([^)]*)\)\s*$");
        private static readonly Regex VarDecl = new Regex(@"^VAR\s+(" + Id + @")\s*=\s*(.+)$");
        private static readonly Regex CallStmt = new Regex(@"^~\s*(" + Id + @")\s*\((.*)\)\s*$");
        private static readonly Regex AssignStmt = new Regex(@"^~\s*(" + Id + @")\s*=\s*(.+)$");
        private static readonly Regex ReturnStmt = new Regex(@"^~\s*return\s+(.+)$");
        /// <summary>
        /// Ink choices may have text outside the brackets, conditions, labels and content of their
        /// own, but here a choice must be one line with bracketed text and a divert, as the error
        /// message below says.
        /// </summary>
        private static readonly Regex ChoiceLine = new Regex(@"^([*+])\s*\[([^\[\]]*)\]\s*->\s*(" + Id + @"(\." + Id + @")?)\s*$");
        private static readonly Regex DivertLine = new Regex(@"^->\s*(" + Id + @"(\." + Id + @")?)\s*$");
        private static readonly Regex BranchLine = new Regex(@"^\{\s*(" + Id + @")\s*\((.*)\)\s*:\s*->\s*(" + Id + @"(\." + Id + @")?)\s*\}$");

        public static InkProgram Parse(string source)
        {
            var program = new InkProgram();
            string knot = null;
            string container = null;
            string function = null;
            InkStatement choiceSet = null;
            var lines = source.Split('\n');

            void Open(string path)
            {
                Close();
                program.Containers[path] = new InkContainer { Path = path, Start = program.Statements.Count };
                container = path;
                choiceSet = null;
            }

            void Close()
            {
                if (container == null)
                {
                    return;
                }

                program.Statements.Add(new InkStatement { Kind = InkStatementKind.End, Container = container });
                container = null;
            }

            void Add(InkStatement statement, int line)
            {
                if (function != null)
                {
                    // Ink allows any content in a function body, but here only a literal from a '~
                    // return' line is kept, and EvaluateFunction later returns it unchanged.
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

            Open("");
            for (var i = 0; i < lines.Length; i++)
            {
                var line = i + 1;
                var comment = lines[i].IndexOf("//", StringComparison.Ordinal);
                var text = (comment < 0 ? lines[i] : lines[i].Substring(0, comment)).Trim();
                if (text.Length == 0)
                {
                    continue;
                }

                Match m;
                if ((m = KnotHeader.Match(text)).Success)
                {
                    var name = m.Groups[2].Value;
                    if (program.Containers.ContainsKey(name) || program.Functions.ContainsKey(name))
                    {
                        throw Error(line, $"knot '{name}' is defined twice");
                    }

                    if (m.Groups[1].Success)
                    {
                        Close();
                        function = name;
                        program.Functions[name] = null;
                        knot = null;
                        continue;
                    }

                    function = null;
                    knot = name;
                    Open(name);
                    continue;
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

                    Open(path);
                    continue;
                }

                if (text.StartsWith("=", StringComparison.Ordinal))
                {
                    throw Error(line, "malformed knot or stitch header");
                }

                if ((m = External.Match(text)).Success)
                {
                    program.Externals[m.Groups[1].Value] = SplitArgs(m.Groups[2].Value, line).Count;
                    continue;
                }

                if ((m = VarDecl.Match(text)).Success)
                {
                    var name = m.Groups[1].Value;
                    if (name.All(char.IsDigit) || program.Globals.ContainsKey(name))
                    {
                        throw Error(line, $"VAR '{name}' is not a valid name or is declared twice");
                    }

                    program.Globals[name] = ParseLiteral(m.Groups[2].Value, line);
                    continue;
                }

                // The ink compiler reads CONST, LIST and INCLUDE lines, but this parser rejects
                // them.
                if (Regex.IsMatch(text, @"^(EXTERNAL|VAR|CONST|LIST|INCLUDE)\b"))
                {
                    throw Error(line, $"malformed or unsupported '{text.Split(' ')[0]}' line");
                }

                if (text.StartsWith("~", StringComparison.Ordinal))
                {
                    if (function != null && (m = ReturnStmt.Match(text)).Success)
                    {
                        program.Functions[function] = ParseLiteral(m.Groups[1].Value, line);
                    }
                    else if ((m = CallStmt.Match(text)).Success)
                    {
                        var args = SplitArgs(m.Groups[2].Value, line).Select(a => ParseLiteral(a, line)).ToArray();
                        Add(new InkStatement { Kind = InkStatementKind.Call, Name = m.Groups[1].Value, Args = args }, line);
                    }
                    else if ((m = AssignStmt.Match(text)).Success)
                    {
                        Add(new InkStatement { Kind = InkStatementKind.Assign, Name = m.Groups[1].Value, Value = ParseLiteral(m.Groups[2].Value, line) }, line);
                    }
                    else
                    {
                        throw Error(line, "unsupported logic line");
                    }

                    continue;
                }

                if (text.StartsWith("*", StringComparison.Ordinal) || text.StartsWith("+", StringComparison.Ordinal))
                {
                    if (!(m = ChoiceLine.Match(text)).Success)
                    {
                        throw Error(line, "a choice must read '* [text] -> target' or '+ [text] -> target'");
                    }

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
                        Path = container + ".c-" + choiceSet.Choices.Count,
                        Line = line
                    });
                    continue;
                }

                if (text.StartsWith("->", StringComparison.Ordinal))
                {
                    if (!(m = DivertLine.Match(text)).Success)
                    {
                        throw Error(line, "malformed divert");
                    }

                    Add(new InkStatement { Kind = InkStatementKind.Divert, Target = m.Groups[1].Value }, line);
                    continue;
                }

                if (text.StartsWith("-", StringComparison.Ordinal))
                {
                    // Ink supports gathers ("-" lines), but this parser rejects any such line.
                    throw Error(line, "gathers are not supported");
                }

                // "{ Ext(args): -> target }": diverts when the external function returns true.
                if ((m = BranchLine.Match(text)).Success)
                {
                    var args = SplitArgs(m.Groups[2].Value, line).Select(a => ParseLiteral(a, line)).ToArray();
                    Add(new InkStatement { Kind = InkStatementKind.Branch, Name = m.Groups[1].Value, Args = args, Target = m.Groups[3].Value }, line);
                    continue;
                }

                var hash = text.IndexOf('#');
                var body = (hash < 0 ? text : text.Substring(0, hash)).Trim();
                var tags = hash < 0 ? new List<string>() : text.Substring(hash + 1).Split('#').Select(t => t.Trim()).Where(t => t.Length > 0).ToList();
                if (Regex.IsMatch(body, @"[{}]|->|<-|<>"))
                {
                    // Ink allows inline logic, diverts, threads and glue inside text lines, but
                    // here any of their markers in the text makes parsing fail.
                    throw Error(line, "inline logic, diverts, threads and glue are not supported in text");
                }

                Add(new InkStatement { Kind = body.Length == 0 ? InkStatementKind.Tags : InkStatementKind.Text, Text = body, Tags = tags }, line);
            }

            Close();
            program.EndIndex = program.Statements.Count;
            program.Statements.Add(new InkStatement { Kind = InkStatementKind.End, Container = InkProgram.EndPath });
            program.Containers[InkProgram.EndPath] = new InkContainer { Path = InkProgram.EndPath, Start = program.EndIndex };

            foreach (var statement in program.Statements)
            {
                if (statement.Kind == InkStatementKind.Divert || statement.Kind == InkStatementKind.Branch)
                {
                    statement.TargetIndex = ResolveOrThrow(program, statement.Target, statement.Container, statement.Line);
                }

                foreach (var choice in statement.Choices)
                {
                    choice.TargetIndex = ResolveOrThrow(program, choice.Target, statement.Container, choice.Line);
                }

                if ((statement.Kind == InkStatementKind.Call || statement.Kind == InkStatementKind.Branch) && (!program.Externals.TryGetValue(statement.Name, out var arity) || arity != statement.Args.Length))
                {
                    throw Error(statement.Line, $"'{statement.Name}' is not declared EXTERNAL with {statement.Args.Length} argument(s)");
                }

                if (statement.Kind == InkStatementKind.Assign && !program.Globals.ContainsKey(statement.Name))
                {
                    throw Error(statement.Line, $"'{statement.Name}' is not a declared VAR");
                }
            }

            return program;
        }

        // A "string" (no escapes) or an int.
        private static object ParseLiteral(string text, int line)
        {
            // Ink also has floats and booleans, and its '~' lines may hold expressions, but here
            // only a quoted string without escapes or an int is accepted, and anything else throws
            // a FormatException.
            text = text.Trim();
            if (text.StartsWith("\"", StringComparison.Ordinal) && text.IndexOf('"', 1) == text.Length - 1)
            {
                return text.Substring(1, text.Length - 2);
            }

            if (int.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var number))
            {
                return number;
            }

            throw Error(line, $"unsupported value '{text}'");
        }

        // A stitch of the container's knot first, else an absolute path.
        private static int ResolveOrThrow(InkProgram program, string target, string container, int line)
        {
            var index = program.Containers.TryGetValue(container.Split('.')[0] + "." + target, out var stitch) ? stitch.Start : program.ResolveAbsolute(target);
            if (index < 0)
            {
                throw Error(line, $"divert target '{target}' not found");
            }

            return index;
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
                    args.Add(current.ToString());
                    current.Clear();
                    continue;
                }

                current.Append(ch);
            }

            if (quoted)
            {
                throw Error(line, "unterminated string");
            }

            args.Add(current.ToString());
            return args;
        }

        private static Exception Error(int line, string message)
        {
            return new FormatException($"ink: line {line}: {message}");
        }
    }
}
