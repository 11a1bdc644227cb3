// Stands in for inkle's ink runtime: Story, which runs a story read from ink source text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ink.Runtime
{
    public class Story
    {
        internal readonly InkProgram Program;
        internal readonly Dictionary<string, object> Globals;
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
            Globals = new Dictionary<string, object>(Program.Globals);
            variablesState = new VariablesState(this);
            state = new StoryState(this);
            Pointer = Program.Containers[""].Start;
        }

        public VariablesState variablesState { get; }

        public StoryState state { get; }

        public bool canContinue => !Ended && Choices.Count == 0;

        public string currentText => Text;

        public List<string> currentTags => new List<string>(Tags);

        public List<Choice> currentChoices => new List<Choice>(Choices);

        // One line of text (or "" when the tags reach choices or the end), with the tags met on the way.
        public string Continue()
        {
            if (!canContinue)
            {
                throw new InvalidOperationException("ink: Continue() called while canContinue is false");
            }

            var tags = new List<string>();
            var text = "";
            LookAhead();
            while (text.Length == 0 && canContinue)
            {
                var statement = Program.Statements[Pointer++];
                tags.AddRange(statement.Tags);
                if (statement.Kind == InkStatementKind.Call)
                {
                    // An external called here without a binding throws the dictionary's
                    // KeyNotFoundException, and a Branch in LookAhead does the same, while ink's
                    // runtime reports a missing binding with its own exception unless fallbacks
                    // are allowed.
                    _externals[statement.Name](statement.Args);
                }
                else if (statement.Kind == InkStatementKind.Text)
                {
                    text = statement.Text + "\n";
                }

                LookAhead();
            }

            Text = text;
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
            var source = Choices[choiceIdx].Source;
            if (!source.Sticky)
            {
                OnceOnlyTaken.Add(source.Path);
            }

            Pointer = source.TargetIndex;
            Choices = new List<Choice>();
        }

        public void ChoosePathString(string path)
        {
            var index = Program.ResolveAbsolute(path);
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

        public void BindExternalFunction(string funcName, Func<object> func)
        {
            // Binding the same name again silently replaces the earlier function here, whereas
            // ink's runtime refuses a second binding of a name.
            _externals[funcName] = args => func();
        }

        public void BindExternalFunction<T1, T2>(string funcName, Action<T1, T2> func)
        {
            _externals[funcName] = args =>
            {
                func((T1)args[0], (T2)args[1]);
                return null;
            };
        }

        public void BindExternalFunction<T1, T2, T3>(string funcName, Action<T1, T2, T3> func)
        {
            _externals[funcName] = args =>
            {
                func((T1)args[0], (T2)args[1], (T3)args[2]);
                return null;
            };
        }

        // The value of a one-line ink function; the story's position and output stay as they were.
        public object EvaluateFunction(string functionName)
        {
            // Nothing runs here and no arguments are taken: the result is the literal stored from
            // the function's '~ return' line, or null if it had none, and an unknown name throws
            // KeyNotFoundException. Ink's runtime actually runs the function.
            return Program.Functions[functionName];
        }

        internal void SetChoices(IEnumerable<InkChoiceSource> visible)
        {
            Choices = visible.Select((source, i) => new Choice
            {
                text = source.Text,
                index = i,
                pathStringOnChoice = source.Path,
                sourcePath = "line " + source.Line,
                Source = source
            }).ToList();
        }

        // Follows diverts (conditional ones too) and runs assignments up to the next content, so
        // that canContinue is already false when a choice set or the end comes next.
        private void LookAhead()
        {
            while (true)
            {
                var statement = Program.Statements[Pointer];
                switch (statement.Kind)
                {
                    case InkStatementKind.Divert:
                        Pointer = statement.TargetIndex;
                        continue;
                    case InkStatementKind.Assign:
                        Globals[statement.Name] = statement.Value;
                        Pointer++;
                        continue;
                    case InkStatementKind.Branch:
                        Pointer = _externals[statement.Name](statement.Args) is true ? statement.TargetIndex : Pointer + 1;
                        continue;
                    case InkStatementKind.Choices:
                        SetChoices(statement.Choices.Where(c => c.Sticky || !OnceOnlyTaken.Contains(c.Path)));
                        Ended = Choices.Count == 0;
                        return;
                    case InkStatementKind.End:
                        Ended = true;
                        return;
                    default:
                        return;
                }
            }
        }
    }
}
