/*
 * Static logging front end. Info and Warning only forward to the debug-console helpers, which do
 * nothing as written. Error also reports to every registered analytics sink, so it is the only
 * call here with an observable effect.
 */
using System;
using System.Threading.Tasks;
using ZalreRen.Library.Contracts;
using CommonServiceLocator;

namespace ZalreRen.Library.Logging
{
    public static class Log
    {
        public static void Initialize()
        {
        }

        public static void Info(string message, bool logToDebugConsole = false)
        {
            LogToDebugConsoleIfNeeded(message, LogLevel.Info, logToDebugConsole);
        }

        public static void Warning(string message, bool logToDebugConsole = false)
        {
            LogToDebugConsoleIfNeeded(message, LogLevel.Warning, logToDebugConsole);
        }

        public static void Warning(string message, Exception exception, bool logToDebugConsole = false)
        {
            LogToDebugConsoleIfNeeded(message, exception, LogLevel.Warning, logToDebugConsole);
        }

        /// <summary>
        /// Sinks are resolved from the service locator on every call and run on a thread-pool task
        /// that is not awaited. Error returns before they log, and any exception from resolution or
        /// from a sink stays on that task.
        /// </summary>
        public static void Error(string name, string message, Exception exception, bool logToDebugConsole = false)
        {
            Task.Run(() =>
            {
                var analyticsEntities = ServiceLocator.Current.GetAllInstances<IAnalytics>();
                foreach (var analytic in analyticsEntities)
                {
                    analytic.LogError(name, message, exception);
                }
            });
            LogToDebugConsoleIfNeeded(message, exception, LogLevel.Error, logToDebugConsole);
        }

        static void LogToDebugConsoleIfNeeded(string message, LogLevel level, bool logConsole)
        {
        }

        static void LogToDebugConsoleIfNeeded(string message, Exception exception, LogLevel level, bool logConsole)
        {
        }
    }
}
