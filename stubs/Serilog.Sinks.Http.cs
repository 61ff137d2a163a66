// Replacement for the Serilog.Sinks.Http package: POSTs each batch of events as a JSON array.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting.Json;

namespace Serilog.Sinks.Http
{
    public sealed class HttpSink : IBatchedLogEventSink
    {
        private static readonly HttpClient _client = new HttpClient();
        private readonly JsonFormatter _formatter = new JsonFormatter("", true);
        private readonly string _requestUri;

        public HttpSink(string requestUri)
        {
            _requestUri = requestUri;
        }

        public async Task EmitBatchAsync(IReadOnlyCollection<LogEvent> batch)
        {
            var json = "[" + string.Join(",", batch.Select(Format)) + "]";
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            using (var response = await _client.PostAsync(_requestUri, content))
            {
                response.EnsureSuccessStatusCode();
            }
        }

        public Task OnEmptyBatchAsync()
        {
            return Task.CompletedTask;
        }

        private string Format(LogEvent logEvent)
        {
            var writer = new StringWriter();
            _formatter.Format(logEvent, writer);
            return writer.ToString();
        }
    }
}

namespace Serilog
{
    public static class HttpSinkExtensions
    {
        public static LoggerConfiguration Http(
            this LoggerSinkConfiguration loggerConfiguration,
            string requestUri,
            long? queueLimitBytes)
        {
            // queueLimitBytes is ignored and the queue left unbounded, whereas Serilog.Sinks.Http
            // caps its queue at that many bytes.
            var options = new BatchingOptions { QueueLimit = null };
            return loggerConfiguration.Sink(new Sinks.Http.HttpSink(requestUri), options);
        }
    }
}
