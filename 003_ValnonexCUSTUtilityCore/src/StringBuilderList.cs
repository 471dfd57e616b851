/*
 * Writes the same text to every builder it holds, so several outputs can be built in one pass. An
 * empty list ignores appends.
 */
using System.Collections.Generic;
using System.Text;

namespace Valnonex.CUSTUtility.Core
{
    public class StringBuilderList : List<StringBuilder>
    {
        public StringBuilderList() { }

        public StringBuilderList(params StringBuilder[] builders)
        {
            AddRange(builders);
        }

        public void Append(string line)
        {
            foreach (var builder in this)
                builder.Append(line);
        }

        public void AppendLine(string line)
        {
            foreach (var builder in this)
                builder.AppendLine(line);
        }
    }
}
