// Stands in for inkle's ink runtime: StoryState (save/load as JSON) and VariablesState (global VARs).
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
            // The JSON written here uses this class's own layout, not ink's save format, so only
            // LoadJson below can read it back.
            var container = _story.Program.Containers[_story.Program.Statements[_story.Pointer].Container];
            var json = new JObject
            {
                ["ended"] = _story.Ended,
                ["container"] = container.Path,
                ["offset"] = _story.Pointer - container.Start,
                ["variables"] = JObject.FromObject(_story.Globals),
                ["onceOnlyChoicesTaken"] = new JArray(_story.OnceOnlyTaken),
                ["currentText"] = _story.Text,
                ["currentTags"] = new JArray(_story.Tags),
                ["currentChoices"] = new JArray(_story.Choices.Select(c => c.pathStringOnChoice))
            };
            return json.ToString(Newtonsoft.Json.Formatting.None);
        }

        public void LoadJson(string json)
        {
            var data = JObject.Parse(json);
            _story.Pointer = _story.Program.Containers[(string)data["container"]].Start + (int)data["offset"];
            _story.Ended = (bool)data["ended"];
            foreach (var variable in (JObject)data["variables"])
            {
                // Variables come back only as ints or strings, unlike ink's state, which holds
                // other value types too.
                _story.Globals[variable.Key] = variable.Value.Type == JTokenType.Integer ? (object)(int)variable.Value : (string)variable.Value;
            }

            _story.OnceOnlyTaken.Clear();
            _story.OnceOnlyTaken.UnionWith(data["onceOnlyChoicesTaken"].Values<string>());
            _story.Text = (string)data["currentText"];
            _story.Tags = data["currentTags"].Values<string>().ToList();
            var saved = _story.Program.Statements[_story.Pointer].Choices;
            _story.SetChoices(data["currentChoices"].Values<string>().Select(path => saved.First(c => c.Path == path)));
        }
    }

    public class VariablesState : IEnumerable<string>
    {
        private readonly Story _story;

        internal VariablesState(Story story)
        {
            _story = story;
        }

        public object this[string variableName] => _story.Globals.TryGetValue(variableName, out var value) ? value : null;

        public IEnumerator<string> GetEnumerator()
        {
            return _story.Globals.Keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
