using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZalreRen.Library.Dtos
{
    /// <summary>
    /// Result of a call to the backend: the parsed body in Result, or the failure.
    /// </summary>
    public class ApiResponse<T>
    {
        [JsonProperty(PropertyName = "isSuccess")]
        public bool IsSuccess { get; set; }

        [JsonProperty(PropertyName = "result")]
        public T Result { get; set; }

        /// <summary>
        /// Set by the client when the call fails; not read from JSON.
        /// </summary>
        [JsonIgnore]
        public Exception Exception { get; set; }

        /// <summary>
        /// HTTP status of the response; not read from JSON.
        /// </summary>
        [JsonIgnore]
        public int StatusCode { get; set; }

        [JsonProperty(PropertyName = "errorMessages")]
        public List<string> ErrorMessages { get; set; }
    }
}
