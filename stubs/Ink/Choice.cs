// Stands in for inkle's ink runtime: a choice offered by the story.
namespace Ink.Runtime
{
    public class Choice
    {
        public string text { get; internal set; }
        public int index { get; internal set; }
        public string pathStringOnChoice { get; internal set; }
        public string sourcePath { get; internal set; }

        internal InkChoiceSource Source;
    }
}
