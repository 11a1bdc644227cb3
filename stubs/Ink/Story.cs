// Stands in for inkle's ink runtime: Story, which runs a story read from ink source text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Ink.Runtime
{
    public class Story : Object
    {
        internal readonly InkProgram Program;
        internal readonly Dictionary<string, object> Globals = new Dictionary<string, object>();
        internal readonly HashSet<string> OnceOnlyTaken = new HashSet<string>();
        internal int Pointer;
        internal bool Ended;
        internal string Text = "";
        internal List<string> Tags = new List<string>();
        internal List<Choice> Choices = new List<Choice>();
        private readonly Dictionary<string, Func<object[], object>> _externals = new Dictionary<string, Func<object[], object>>();

        public Story(string source)
        {
            Program = InkParser.Parse(source);
            foreach (var global in Program.Globals)
            {
                Globals[global.Key] = global.Value;
            }

            variablesState = new VariablesState(this);
            state = new StoryState(this);
            Pointer = Program.Containers[""].Start;
            Ended = Program.Statements[FollowDiverts(Pointer)].Kind == InkStatementKind.End;
        }

        public VariablesState variablesState { get; }

        public StoryState state { get; }

        public bool canContinue => !Ended && Choices.Count == 0;

        public string currentText => Text;

        public List<string> currentTags => new List<string>(Tags);

        public List<Choice> currentChoices => new List<Choice>(Choices);

        public string Continue()
        {
            if (!canContinue)
            {
                throw new InvalidOperationException("ink: Continue() called while canContinue is false");
            }

            var tags = new List<string>();
            string text = null;
            for (var steps = 0; text == null && canContinue; steps++)
            {
                if (steps > 100000)
                {
                    throw new InvalidOperationException("ink: the story diverts in a loop without output");
                }

                var statement = Program.Statements[Pointer];
                switch (statement.Kind)
                {
                    case InkStatementKind.Tags:
                        tags.AddRange(statement.Tags);
                        Pointer++;
                        break;
                    case InkStatementKind.Call:
                        CallExternal(statement);
                        Pointer++;
                        break;
                    case InkStatementKind.Text:
                        text = statement.Text;
                        tags.AddRange(statement.Tags);
                        Pointer++;
                        LookAhead();
                        break;
                    default:
                        if (!StepWithoutOutput())
                        {
                            text = "";
                        }

                        break;
                }
            }

            Text = string.IsNullOrEmpty(text) ? "" : text + "\n";
            Tags = tags;
            return Text;
        }

        public string ContinueMaximally()
        {
            var result = new StringBuilder();
            while (canContinue)
            {
                result.Append(Continue());
            }

            return result.ToString();
        }

        public void ChooseChoiceIndex(int choiceIdx)
        {
            if (choiceIdx < 0 || choiceIdx >= Choices.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(choiceIdx), $"ink: no choice {choiceIdx} among {Choices.Count}");
            }

            var source = Choices[choiceIdx].Source;
            if (!source.Sticky)
            {
                OnceOnlyTaken.Add(source.Path);
            }

            Pointer = source.TargetIndex;
            Choices = new List<Choice>();
        }

        public void ChoosePathString(string path, bool resetCallstack = true, params object[] args)
        {
            if (args != null && args.Length > 0)
            {
                throw new NotSupportedException("ink: knot parameters are not supported");
            }

            var index = Program.ResolveAbsolute(path ?? "");
            if (index < 0)
            {
                throw new ArgumentException($"ink: path '{path}' not found", nameof(path));
            }

            Pointer = index;
            Ended = false;
            Choices = new List<Choice>();
            Text = "";
            Tags = new List<string>();
        }

        public void BindExternalFunction(string funcName, Action func, bool lookaheadSafe = false)
        {
            Bind(funcName, 0, args =>
            {
                func();
                return null;
            });
        }

        public void BindExternalFunction<T1, T2>(string funcName, Action<T1, T2> func, bool lookaheadSafe = false)
        {
            Bind(funcName, 2, args =>
            {
                func(ConvertArg<T1>(args[0]), ConvertArg<T2>(args[1]));
                return null;
            });
        }

        public void BindExternalFunction<T1, T2, T3>(string funcName, Action<T1, T2, T3> func, bool lookaheadSafe = false)
        {
            Bind(funcName, 3, args =>
            {
                func(ConvertArg<T1>(args[0]), ConvertArg<T2>(args[1]), ConvertArg<T3>(args[2]));
                return null;
            });
        }

        // Runs an ink function and returns its value; the story's position and output stay as they were.
        public object EvaluateFunction(string functionName, params object[] arguments)
        {
            if (!Program.Functions.TryGetValue(functionName ?? "", out var function))
            {
                throw new ArgumentException($"ink: function '{functionName}' not found", nameof(functionName));
            }

            arguments = arguments ?? new object[0];
            if (arguments.Length != function.Parameters.Count)
            {
                throw new ArgumentException($"ink: function '{functionName}' takes {function.Parameters.Count} argument(s)");
            }

            var locals = new Dictionary<string, object>();
            for (var i = 0; i < arguments.Length; i++)
            {
                locals[function.Parameters[i]] = arguments[i];
            }

            return function.Return == null ? null : Evaluate(function.Return, locals);
        }

        internal object Evaluate(InkExpression expression, Dictionary<string, object> locals = null)
        {
            if (expression.Name == null)
            {
                return expression.Literal;
            }

            if (locals != null && locals.TryGetValue(expression.Name, out var local))
            {
                return local;
            }

            if (Globals.TryGetValue(expression.Name, out var global))
            {
                return global;
            }

            throw new InvalidOperationException($"ink: unknown variable '{expression.Name}'");
        }

        internal void SetChoices(InkStatement choiceSet, IEnumerable<InkChoiceSource> visible)
        {
            Pointer = Program.Statements.IndexOf(choiceSet);
            Choices = visible.Select((source, i) => new Choice
            {
                text = source.Text,
                index = i,
                pathStringOnChoice = source.Path,
                sourcePath = "line " + source.Line,
                Source = source
            }).ToList();
            Ended = Choices.Count == 0;
        }

        // Follows diverts, runs assignments, and settles on a choice set or the end; false stops at other content.
        private bool StepWithoutOutput()
        {
            var statement = Program.Statements[Pointer];
            switch (statement.Kind)
            {
                case InkStatementKind.Divert:
                    Pointer = statement.TargetIndex;
                    return true;
                case InkStatementKind.Assign:
                    Globals[statement.Name] = Evaluate(statement.Value);
                    Pointer++;
                    return true;
                case InkStatementKind.Choices:
                    SetChoices(statement, statement.Choices.Where(c => c.Sticky || !OnceOnlyTaken.Contains(c.Path)));
                    return false;
                case InkStatementKind.End:
                    Ended = true;
                    return false;
                default:
                    return false;
            }
        }

        // After a line: look through diverts so that canContinue is already false before choices or the end.
        private void LookAhead()
        {
            for (var steps = 0; StepWithoutOutput() && canContinue; steps++)
            {
                if (steps > 100000)
                {
                    throw new InvalidOperationException("ink: the story diverts in a loop without output");
                }
            }
        }

        private int FollowDiverts(int index)
        {
            for (var steps = 0; Program.Statements[index].Kind == InkStatementKind.Divert && steps < 100000; steps++)
            {
                index = Program.Statements[index].TargetIndex;
            }

            return index;
        }

        private void Bind(string funcName, int arity, Func<object[], object> call)
        {
            if (_externals.ContainsKey(funcName))
            {
                throw new InvalidOperationException($"ink: function '{funcName}' is already bound");
            }

            if (Program.Externals.TryGetValue(funcName, out var declared) && declared != arity)
            {
                throw new ArgumentException($"ink: EXTERNAL {funcName} takes {declared} argument(s), the bound function {arity}");
            }

            _externals[funcName] = call;
        }

        private void CallExternal(InkStatement statement)
        {
            if (!_externals.TryGetValue(statement.Name, out var call))
            {
                throw new InvalidOperationException($"ink: line {statement.Line}: external function '{statement.Name}' is not bound");
            }

            call(statement.Args.Select(a => Evaluate(a)).ToArray());
        }

        private static T ConvertArg<T>(object value)
        {
            if (value is T typed)
            {
                return typed;
            }

            if (typeof(T) == typeof(string))
            {
                return (T)(object)Convert.ToString(value, CultureInfo.InvariantCulture);
            }

            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
