/*
 * Logging contract: call Init once, then log views, events, errors and timings. Enabled lets
 * callers switch logging off, and PrestigeMiddlewareAnalytics posts nothing while it is false.
 */
using System;
using System.Collections.Generic;

namespace ZalreRen.Library.Contracts
{
    public interface IAnalytics
    {
        // properties
        bool Enabled { get; set; }

        void Init();

        // log methods
        void LogViewDisplayed(string viewName);
        void LogViewHidden(string viewName);
        void LogEvent(string viewName, string eventName, string eventData);
        void LogError(string viewName, string title, Exception exception);
        void LogPerformance(string category, TimeSpan performanceCounter, Dictionary<string, string> values = null);
    }
}
