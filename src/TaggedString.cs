/*
 * A display text paired with a value of any type, used as the item of the option lists. Items
 * compare by their text, so List.Sort orders a list by what the user sees, and a list control
 * shows the text.
 */
using System;

namespace mileto
{
    public class TaggedString : IComparable
    {
        public TaggedString(string Content, object Tag)
        {
            this.Content = Content;
            this.Tag = Tag;
        }

        public string Content { get; private set; }

        public object Tag { get; private set; }

        public int CompareTo(object obj)
        {
            TaggedString other = obj as TaggedString;
            return String.Compare(Content, other == null ? null : other.Content, StringComparison.CurrentCulture);
        }

        public override string ToString()
        {
            return Content;
        }
    }
}
