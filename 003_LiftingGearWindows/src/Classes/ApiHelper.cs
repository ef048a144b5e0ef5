/*
 * Sends REST requests to the configured base URL, turns JSON responses into typed objects, and
 * keeps the last failure in a shared message guarded by a lock. Both public Execute methods call
 * ExecuteWithRetry. It builds a new client and request for each attempt and raises an exception
 * for transport errors and for non-2xx statuses. Only GET calls are retried, and only when the
 * failure looks transient. When the attempts run out, the combined message is stored and then
 * rethrown, with the last exception as its inner exception.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;

namespace LiftingGear_Windows.Classes
{
    public class ApiHelper
    {
        /// <summary>
        /// Timeouts are in milliseconds: 120000 (two minutes) for GET and 300000 (five minutes) for
        /// any other method. GET calls get at most three attempts.
        /// </summary>
        private const int DefaultGetTimeoutMilliseconds = 120000;
        private const int DefaultPostTimeoutMilliseconds = 300000;
        private const int DefaultGetRetryCount = 3;

        /// <summary>
        /// The message is static, so every call on every thread shares it. The lock stops reads and
        /// writes from interleaving, and a later call's success can clear an earlier call's
        /// failure.
        /// </summary>
        private static readonly object _lastApiErrorLock = new object();
        private static string _lastApiErrorMessage = string.Empty;

        public static void ClearLastApiError()
        {
            lock (_lastApiErrorLock)
            {
                _lastApiErrorMessage = string.Empty;
            }
        }

        public static bool HasLastApiError()
        {
            lock (_lastApiErrorLock)
            {
                return !string.IsNullOrWhiteSpace(_lastApiErrorMessage);
            }
        }

        public static string GetLastApiErrorMessage()
        {
            lock (_lastApiErrorLock)
            {
                return _lastApiErrorMessage;
            }
        }

        private static void SetLastApiError(string message)
        {
            lock (_lastApiErrorLock)
            {
                // Blank input is replaced with a fixed text, so after any recorded failure
                // HasLastApiError returns true.
                _lastApiErrorMessage = string.IsNullOrWhiteSpace(message) ? "Unknown API error." : message;
            }
        }

        /// <summary>
        /// Takes the same path as Execute2; the only difference is that payload is optional here.
        /// </summary>
        public static T Execute<T>(string endPoint, Method apiMethod, string payload = null, Dictionary<string, object> parameters = null) where T : new()
        {
            return ExecuteWithRetry<T>(endPoint, apiMethod, payload, parameters);
        }

        public static T Execute2<T>(string endPoint, Method apiMethod, string payload, Dictionary<string, object> parameters = null) where T : new()
        {
            return ExecuteWithRetry<T>(endPoint, apiMethod, payload, parameters);
        }

        private static T ExecuteWithRetry<T>(string endPoint, Method apiMethod, string payload, Dictionary<string, object> parameters = null) where T : new()
        {
            // Non-GET methods get one attempt, so a POST that times out is never sent again.
            int maxAttempts = ShouldRetry(apiMethod) ? DefaultGetRetryCount : 1;
            Exception lastException = null;
            IRestResponse lastResponse = null;

            for (int attempt = 1; attempt <= maxAttempts; attempt++)
            {
                try
                {
                    RestClient rest = CreateClient(apiMethod);
                    RestRequest request = CreateRequest(endPoint, apiMethod, payload, parameters);

                    IRestResponse response = rest.Execute(request);
                    lastResponse = response;

                    // Transport failures arrive as ErrorException and are rethrown so that the
                    // catch block decides whether to retry.
                    if (response.ErrorException != null)
                        throw response.ErrorException;

                    if (!IsSuccessfulResponse(response))
                        throw new Exception(BuildResponseErrorMessage(endPoint, response));

                    if (string.IsNullOrWhiteSpace(response.Content))
                        return new T();

                    // Unknown JSON members and null values are ignored, so extra server fields
                    // don't break deserialization. A body that deserializes to null still yields a
                    // new T.
                    T result = JsonConvert.DeserializeObject<T>(response.Content, new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore,
                        MissingMemberHandling = MissingMemberHandling.Ignore
                    });

                    // A success wipes any error message left by an earlier call.
                    ClearLastApiError();
                    return result == null ? new T() : result;
                }
                catch (Exception ex)
                {
                    lastException = ex;

                    CommonMethods.LogError(
                        $"Attempt {attempt} of {maxAttempts}, Endpoint={endPoint}, Method={apiMethod}, Error={ex.Message}",
                        "ApiHelper.ExecuteWithRetry",
                        false
                    );

                    // Example: a GET that returns 503 on attempt 1 waits 2 s and tries again. A
                    // 404, or a 200 whose body fails to deserialize, is not transient and ends the
                    // loop at once.
                    bool shouldRetry = attempt < maxAttempts && IsTransientFailure(lastResponse, ex);
                    if (!shouldRetry)
                        break;

                    // Blocks the calling thread for 2000 ms after attempt 1 and 5000 ms after
                    // attempt 2. Three failed GETs therefore wait 7 s on top of their own
                    // timeouts.
                    Thread.Sleep(GetRetryDelayMilliseconds(attempt));
                }
            }

            // Reflects only the last attempt, since lastResponse and lastException are overwritten
            // on each pass. When no response was ever recorded, the status part is left out.
            string finalMessage = BuildFinalErrorMessage(endPoint, apiMethod, lastResponse, lastException);
            SetLastApiError(finalMessage);

            throw new Exception(finalMessage, lastException);
        }

        private static RestClient CreateClient(Method apiMethod)
        {
            return new RestClient
            {
                BaseUrl = new Uri(Globals.BASE_URL),
                Timeout = GetTimeoutMilliseconds(apiMethod)
            };
        }

        private static RestRequest CreateRequest(string endPoint, Method apiMethod, string payload, Dictionary<string, object> parameters)
        {
            RestRequest request = new RestRequest(endPoint, apiMethod);

            // A null or empty payload sends no body, and a null dictionary adds no parameters.
            if (!string.IsNullOrEmpty(payload))
                request.AddJsonBody(payload);

            if (parameters != null)
            {
                foreach (KeyValuePair<string, object> keyValuePair in parameters)
                {
                    request.AddParameter(keyValuePair.Key, keyValuePair.Value);
                }
            }

            return request;
        }

        private static int GetTimeoutMilliseconds(Method apiMethod)
        {
            return apiMethod == Method.GET ? DefaultGetTimeoutMilliseconds : DefaultPostTimeoutMilliseconds;
        }

        private static bool ShouldRetry(Method apiMethod)
        {
            return apiMethod == Method.GET;
        }

        private static int GetRetryDelayMilliseconds(int attempt)
        {
            if (attempt <= 1)
                return 2000;

            return 5000;
        }

        private static bool IsSuccessfulResponse(IRestResponse response)
        {
            if (response == null)
                return false;

            int statusCodeNumber = (int)response.StatusCode;
            // Any status from 200 to 299 counts as success even when IsSuccessful is false.
            return response.IsSuccessful || (statusCodeNumber >= 200 && statusCodeNumber <= 299);
        }

        private static bool IsTransientFailure(IRestResponse response, Exception exception)
        {
            // If no response has been recorded yet, the failure counts as transient, so an error
            // raised before any request went out can still be retried.
            if (response == null)
                return true;

            if (response.ResponseStatus == ResponseStatus.TimedOut ||
                response.ResponseStatus == ResponseStatus.Aborted ||
                response.ResponseStatus == ResponseStatus.Error)
            {
                return true;
            }

            // The retried codes are 408, 429, 500, 502, 503 and 504. Every other status, including
            // other 4xx codes, stops the retries.
            int statusCodeNumber = (int)response.StatusCode;
            return statusCodeNumber == 408 ||
                   statusCodeNumber == 429 ||
                   statusCodeNumber == 500 ||
                   statusCodeNumber == 502 ||
                   statusCodeNumber == 503 ||
                   statusCodeNumber == 504;
        }

        private static string BuildResponseErrorMessage(string endPoint, IRestResponse response)
        {
            if (response == null)
                return "No response received from API. Endpoint: " + endPoint;

            string rawResponse = response.Content;
            // Only the first 500 characters of the body go into the message, so a 1200-character
            // error page is cut to 500.
            if (!string.IsNullOrWhiteSpace(rawResponse) && rawResponse.Length > 500)
                rawResponse = rawResponse.Substring(0, 500);

            return "API request failed. Endpoint: " + endPoint +
                   ", StatusCode: " + ((int)response.StatusCode) +
                   ", ResponseStatus: " + response.ResponseStatus +
                   (string.IsNullOrWhiteSpace(response.ErrorMessage) ? "" : ", Error: " + response.ErrorMessage) +
                   (string.IsNullOrWhiteSpace(rawResponse) ? "" : ", Response: " + rawResponse);
        }

        private static string BuildFinalErrorMessage(string endPoint, Method apiMethod, IRestResponse response, Exception exception)
        {
            string message = "API call failed after retry/timeout handling. Endpoint: " + endPoint + ", Method: " + apiMethod;

            if (response != null)
            {
                message += ", StatusCode: " + ((int)response.StatusCode) + ", ResponseStatus: " + response.ResponseStatus;
            }

            if (exception != null && !string.IsNullOrWhiteSpace(exception.Message))
            {
                message += ", Error: " + exception.Message;
            }

            return message;
        }
    }
}
