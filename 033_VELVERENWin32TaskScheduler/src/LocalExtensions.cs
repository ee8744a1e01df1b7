namespace VELVEREN.Win32.TaskScheduler
{
    using System;
    using System.Collections.Generic;
    using Utilities;

    /// <summary>
    /// Local extensions for collections.
    /// </summary>
    internal static class LocalExtensions
    {
        /// <summary>
        /// Triple tuple list extension.
        /// </summary>
        /// <param name="list">List of tuples.</param>
        /// <param name="type">Type parameter.</param>
        public static void Add(this List<(Type type, Win32AgentEvent agentEvent, bool inProgress)> list, Type type)
        {
            list.Add((type, Win32AgentEvent.Initialize_PreSetup, false));
        }

        /// <summary>
        /// Triple tuple list extension.
        /// </summary>
        /// <param name="list">List of tuples.</param>
        /// <param name="type">Type parameter.</param>
        /// <param name="agentEvent">Win32 agent event.</param>
        public static void Add(this List<(Type type, Win32AgentEvent agentEvent, bool inProgress)> list, Type type, Win32AgentEvent agentEvent)
        {
            list.Add((type, agentEvent, false));
        }
    }
}
