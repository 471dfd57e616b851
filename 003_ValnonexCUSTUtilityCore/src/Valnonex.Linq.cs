/*
 * Event arguments that copy a sequence of messages into an array when they are constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valnonex.CUSTUtility.Core
{
    public class MessagesEventArgs : EventArgs
    {
        public string[] Messages { get; }
        public MessagesEventArgs(IEnumerable<string> messages)
        {
            Messages = messages.ToArray();
        }
    }
}
