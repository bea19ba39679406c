/*
 * Sends analytics records to a backend over HTTP. Each posting log call checks Enabled, builds a
 * JSON request from configuration values plus a record stamped with local time, and passes it to
 * IApiManagerService.PostAsync inside Task.Run without waiting. The caller therefore returns at
 * once, and a failed post only reaches the console. View shown and view hidden share the viewlogs
 * path, errors go to errorlogs and events to eventlogs. Enabled starts false and is set from
 * configuration only by Init, so Init must run before anything is posted.
 */
using CommonServiceLocator;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using ZalreRen.Library.Configuration;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;

namespace ZalreRen.Library.Analytics
{
    public class PrestigeMiddlewareAnalytics : IAnalytics
    {
        /// <summary>
        /// Its values are read inside each task as the request is built, not at construction, so a
        /// base URL changed later reaches later posts. The enabled flag is the exception: Init
        /// copies it once.
        /// </summary>
        readonly IPrestigeConfiguration _configuration;
        readonly IApiManagerService _apiManagerService;

        /// <summary>
        /// Defaults to false until Init runs. The setter is public, so a caller can switch logging
        /// on or off later. It is checked on the calling thread before any task starts.
        /// </summary>
        public bool Enabled { get; set; }

        // How many error posts the current flow is inside of: the error of a failed error post is
        // posted once more, an error of that post is not, so a backend that can't be reached
        // doesn't make the errors post each other for ever.
        static readonly AsyncLocal<int> _errorPostDepth = new AsyncLocal<int>();

        /// <summary>
        /// Both dependencies come from ServiceLocator.Current, so a locator provider with both
        /// types registered must be set before this class is constructed.
        /// </summary>
        public PrestigeMiddlewareAnalytics()
        {
            _configuration = ServiceLocator.Current.GetInstance<IPrestigeConfiguration>();
            _apiManagerService = ServiceLocator.Current.GetInstance<IApiManagerService>();
        }

        /// <summary>
        /// Until this runs, every Log call returns at once. Calling it again rereads the configured
        /// flag.
        /// </summary>
        public void Init()
        {
            Enabled = _configuration.PrestigeMiddlewareAnalyticsEnabled;
        }

        public void LogViewDisplayed(string viewName)
        {
            if (!Enabled) 
                return;

            // start and don't await
            Task.Run(async () =>
            {
                try
                {
                    // CreatedDate is local time with no offset, in the pattern
                    // yyyy-MM-dd@HH:mm:ss, where ':' is the current culture's time separator. The
                    // URL joins the base URL and the analytics endpoint with nothing between them,
                    // then appends '/viewlogs', so any slash needed must already be in those
                    // values.
                    var request =
                        new HttpRequest<AnalyticsViewLog>
                        {
                            ApiDefaultMediaType = _configuration.ApiDefaultMediaType,
                            ApiPlatformChannel = _configuration.ApiPlatformChannel,
                            JsonSerializerSettings = _configuration.DefaultJsonSerializerSettings,

                            Data = new AnalyticsViewLog
                            {
                                CreatedDate = DateTime.Now.ToString("yyyy-MM-dd@HH:mm:ss"),

                                Loaded = true,

                                Name = viewName,

                                DeviceId = DeviceInfo.DeviceId
                            },

                            Url = string.Format($"{_configuration.PrestigeBaseUrl}{_configuration.PrestigeAnalyticsEndpoint}/viewlogs")
                        };

                    var response = await _apiManagerService.PostAsync<AnalyticsViewLog, BasicResponse>(request);

                    // A failed response is thrown so it lands in the catch below. If Exception is
                    // null, the throw raises a NullReferenceException instead, which is caught the
                    // same way.
                    if (!response.IsSuccess)
                        throw response.Exception;
                }
                catch (Exception exception)
                {
                    // Nothing is rethrown, so the console line is the only trace of a failed post.
                    System.Console.WriteLine("Analytics - LogViewDisplayed: Error {0}", exception);
                }
            });
        }

        /// <summary>
        /// Same flow and viewlogs path as LogViewDisplayed. Only Unloaded = true, instead of Loaded
        /// = true, tells the two records apart.
        /// </summary>
        public void LogViewHidden(string viewName)
        {
            if (!Enabled)
                return;

            // start and don't await
            Task.Run(async () =>
            {
                try
                {
                    var request =
                        new HttpRequest<AnalyticsViewLog>
                        {
                            ApiDefaultMediaType = _configuration.ApiDefaultMediaType,
                            ApiPlatformChannel = _configuration.ApiPlatformChannel,
                            JsonSerializerSettings = _configuration.DefaultJsonSerializerSettings,

                            Data = new AnalyticsViewLog
                            {
                                CreatedDate = DateTime.Now.ToString("yyyy-MM-dd@HH:mm:ss"),

                                Unloaded = true,

                                Name = viewName,

                                DeviceId = DeviceInfo.DeviceId
                            },

                            Url = string.Format($"{_configuration.PrestigeBaseUrl}{_configuration.PrestigeAnalyticsEndpoint}/viewlogs")
                        };

                    var response = await _apiManagerService.PostAsync<AnalyticsViewLog, BasicResponse>(request);

                    if (!response.IsSuccess)
                        throw response.Exception;
                }
                catch (Exception exception)
                {
                    System.Console.WriteLine("Analytics - LogViewHidden: Error {0}", exception);
                }
            });
        }

        public void LogError(string viewName, string title, Exception exception)
        {
            // Reads the depth seen by the caller's flow. Trace: a top-level call sees 0, so its
            // post runs at depth 1. A LogError made from inside that post sees 1, passes, and runs
            // at depth 2. A LogError made from inside that one sees 2 and returns here.
            if (!Enabled || _errorPostDepth.Value > 1)
                return;

            // start and don't await
            Task.Run(async () =>
            {
                // The increment happens inside the task, so it stays in this task's flow and never
                // reaches the caller of LogError. No decrement is needed, because that flow ends
                // with the task.
                _errorPostDepth.Value++;
                try
                {
                    // Unlike view records, this one adds the device's manufacturer, model, version
                    // and platform. Message and StackTrace are read here: a null exception throws
                    // and is caught below, and an exception that was never thrown has a null
                    // StackTrace.
                    var request =
                        new HttpRequest<AnalyticsErrorLog>
                        {
                            ApiDefaultMediaType = _configuration.ApiDefaultMediaType,
                            ApiPlatformChannel = _configuration.ApiPlatformChannel,
                            JsonSerializerSettings = _configuration.DefaultJsonSerializerSettings,

                            Data = new AnalyticsErrorLog
                            {
                                CreatedDate = DateTime.Now.ToString("yyyy-MM-dd@HH:mm:ss"),

                                Name = viewName,

                                DeviceId = DeviceInfo.DeviceId,

                                Title = title,

                                Message = exception.Message,

                                StackTrace = exception.StackTrace,

                                Manufacturer = DeviceInfo.Manufacturer,

                                Model = DeviceInfo.Model,

                                Version = DeviceInfo.Version,

                                Platform = DeviceInfo.Platform
                            },

                            Url = string.Format($"{_configuration.PrestigeBaseUrl}{_configuration.PrestigeAnalyticsEndpoint}/errorlogs")
                        };

                    var response = await _apiManagerService.PostAsync<AnalyticsErrorLog, BasicResponse>(request);

                    if (!response.IsSuccess)
                        throw response.Exception;
                }
                catch (Exception exceptionAPI)
                {
                    System.Console.WriteLine("Analytics - LogError: Error {0}", exceptionAPI);
                }
            });
        }

        /// <summary>
        /// Event records carry no device fields, and eventData is sent as the plain string it was
        /// given.
        /// </summary>
        public void LogEvent(string viewName, string eventName, string eventData)
        {
            if (!Enabled)
                return;

            // start and don't await
            Task.Run(async () =>
            {
                try
                {
                    var request =
                        new HttpRequest<AnalyticsEventLog>
                        {
                            ApiDefaultMediaType = _configuration.ApiDefaultMediaType,
                            ApiPlatformChannel = _configuration.ApiPlatformChannel,
                            JsonSerializerSettings = _configuration.DefaultJsonSerializerSettings,

                            Data = new AnalyticsEventLog
                            {
                                CreatedDate = DateTime.Now.ToString("yyyy-MM-dd@HH:mm:ss"),

                                ViewName = viewName,

                                EventName = eventName,

                                EventData = eventData
                            },

                            Url = string.Format($"{_configuration.PrestigeBaseUrl}{_configuration.PrestigeAnalyticsEndpoint}/eventlogs")
                        };

                    var response = await _apiManagerService.PostAsync<AnalyticsEventLog, BasicResponse>(request);

                    if (!response.IsSuccess)
                        throw response.Exception;
                }
                catch (Exception exception)
                {
                    System.Console.WriteLine("Analytics - LogEvent: Error {0}", exception);
                }
            });
        }

        public void LogPerformance(string category, TimeSpan performanceCounter, Dictionary<string, string> values = null)
        {
            if (!Enabled)
                return;
        }
    }
}
