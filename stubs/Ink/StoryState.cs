// Stands in for inkle's ink runtime: StoryState (save/load as JSON) and VariablesState (global VARs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Ink.Runtime
{
    public class StoryState
    {
        private readonly Story _story;

        internal StoryState(Story story)
        {
            _story = story;
        }

        public string ToJson()
        {
            var statement = _story.Program.Statements[_story.Pointer];
            var container = _story.Program.Containers[statement.Container];
            var variables = new JObject();
            foreach (var name in _story.variablesState)
            {
                variables[name] = _story.Globals[name] is InkList ? null : JToken.FromObject(_story.Globals[name]);
            }

            var json = new JObject
            {
                ["ended"] = _story.Ended,
                ["container"] = container.Path,
                ["offset"] = _story.Pointer - container.Start,
                ["variables"] = variables,
                ["onceOnlyChoicesTaken"] = new JArray(_story.OnceOnlyTaken.OrderBy(p => p, StringComparer.Ordinal)),
                ["currentText"] = _story.Text,
                ["currentTags"] = new JArray(_story.Tags),
                ["currentChoices"] = new JArray(_story.Choices.Select(c => c.pathStringOnChoice))
            };
            return json.ToString(Newtonsoft.Json.Formatting.None);
        }

        public void LoadJson(string json)
        {
            var data = JObject.Parse(json);
            var path = (string)data["container"];
            if (path == null || !_story.Program.Containers.TryGetValue(path, out var container) || (int)data["offset"] >= container.Count)
            {
                throw new ArgumentException($"ink: saved position '{path}' is not in this story");
            }

            _story.Pointer = container.Start + (int)data["offset"];
            _story.Ended = (bool)data["ended"];
            foreach (var variable in (JObject)data["variables"])
            {
                if (_story.Globals.ContainsKey(variable.Key) && variable.Value.Type != JTokenType.Null)
                {
                    _story.Globals[variable.Key] = FromToken(variable.Value);
                }
            }

            _story.OnceOnlyTaken.Clear();
            _story.OnceOnlyTaken.UnionWith(data["onceOnlyChoicesTaken"].Values<string>());
            _story.Text = (string)data["currentText"] ?? "";
            _story.Tags = data["currentTags"].Values<string>().ToList();
            var choicePaths = data["currentChoices"].Values<string>().ToList();
            var statement = _story.Program.Statements[_story.Pointer];
            if (choicePaths.Count == 0)
            {
                _story.Choices = new List<Choice>();
            }
            else if (statement.Kind == InkStatementKind.Choices)
            {
                _story.SetChoices(statement, choicePaths.Select(p => statement.Choices.First(c => c.Path == p)));
            }
            else
            {
                throw new ArgumentException("ink: saved choices do not match this story");
            }
        }

        private static object FromToken(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Integer:
                    return token.Value<int>();
                case JTokenType.Float:
                    return token.Value<float>();
                case JTokenType.Boolean:
                    return token.Value<bool>();
                default:
                    return token.Value<string>();
            }
        }
    }

    public class VariablesState : IEnumerable<string>
    {
        private readonly Story _story;

        internal VariablesState(Story story)
        {
            _story = story;
        }

        public object this[string variableName]
        {
            get => variableName != null && _story.Globals.TryGetValue(variableName, out var value) ? value : null;
            set
            {
                if (variableName == null || !_story.Globals.ContainsKey(variableName))
                {
                    throw new ArgumentException($"ink: cannot set '{variableName}', it is not a declared VAR");
                }

                if (!(value is int || value is float || value is string || value is bool || value is InkList))
                {
                    throw new ArgumentException($"ink: a VAR cannot hold a {value?.GetType().Name ?? "null"}");
                }

                _story.Globals[variableName] = value;
            }
        }

        public IEnumerator<string> GetEnumerator()
        {
            return _story.Program.Globals.Select(g => g.Key).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
