/*
 * Tests the plug-in against a fake host: each test instance registers itself as host log and
 * operation service and records every log call as a level-prefixed line in _lines, which the
 * assertions read. The third test checks that IikoSink turns Serilog levels into matching host log
 * calls.
 */
using System;
using System.Collections.Generic;
using Plugin.Extensions;
using Resto.Front.Api;
using Sentry;
using Serilog;
using Xunit;

namespace Plugin.Tests
{
    public class EntryPointTests : ILog, IOperationService
    {
        private readonly List<string> _lines = new List<string>();

        public EntryPointTests()
        {
            PluginContext.Log = this;
            PluginContext.Operations = this;
        }

        void ILog.Error(string message) => _lines.Add("Error " + message);
        /// <summary>
        /// Records only the exception type name, so assertions can match it with EndsWith.
        /// </summary>
        void ILog.Error(string message, Exception exception) => _lines.Add("Error " + message + " " + exception.GetType().Name);
        void ILog.Info(string message) => _lines.Add("Info " + message);
        void ILog.Warn(string message) => _lines.Add("Warn " + message);
        public Terminal GetHostTerminal() => new Terminal { Name = "Front 1" };
        public Restaurant GetHostRestaurant() => new Restaurant { Name = "Cafe", DepartmentCode = "D-7" };

        [Fact]
        public void StartsAndStops()
        {
            var plugin = new EntryPoint();
            Assert.Contains(_lines, l => l.StartsWith("Info ") && l.Contains("Front 1"));
            Log.Warning("low stock");
            // A non-empty LastEventId shows the warning was captured as a Sentry event.
            Assert.NotEqual(SentryId.Empty, SentrySdk.LastEventId);
            plugin.Dispose();
            Assert.Equal("Info Plugin stopped.", _lines[_lines.Count - 1]);
        }

        [Fact]
        public void FailedStartGoesToHostLog()
        {
            // With no operation service, start-up throws NullReferenceException; the test expects
            // that to be reported as the only host log line rather than escape the constructor.
            PluginContext.Operations = null;
            new EntryPoint();
            Assert.EndsWith("NullReferenceException", Assert.Single(_lines));
        }

        [Fact]
        public void IikoSinkMapsLevels()
        {
            var logger = new LoggerConfiguration().WriteTo.IikoSink().CreateLogger();
            logger.Error(new InvalidOperationException(), "a");
            logger.Error("b");
            logger.Information("c");
            logger.Warning("d");
            Assert.Equal(new[] { "Error a InvalidOperationException", "Error b", "Info c", "Warn d" }, _lines);
        }
    }
}
