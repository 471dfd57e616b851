// Stand-in for the application platform: hands commands to the data-processing agents (no agent runs here: the commands are kept in order).
using System;
using System.Collections.Concurrent;

namespace Valnonex.DataProcessing.Core
{
    public static class MessageCommandBroker
    {
        private static readonly ConcurrentQueue<RegisteredCommand> Commands = new ConcurrentQueue<RegisteredCommand>();

        public static void RegisterCommand(object command, Guid configurationId, Guid agentId, string correlationKey)
            => Commands.Enqueue(new RegisteredCommand { Command = command, ConfigurationId = configurationId, AgentId = agentId, CorrelationKey = correlationKey });

        /// <summary>The commands registered so far, oldest first.</summary>
        public static RegisteredCommand[] Registered => Commands.ToArray();

        public class RegisteredCommand
        {
            public object Command { get; set; }
            public Guid ConfigurationId { get; set; }
            public Guid AgentId { get; set; }
            public string CorrelationKey { get; set; }
        }
    }
}
