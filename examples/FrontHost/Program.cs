/*
 * Runs the plug-in from a console: the arguments give terminal name, restaurant name and
 * department code, this object acts as host log and operation service, and the plug-in is disposed
 * once a line is read.
 */
using System;
using Plugin;
using Resto.Front.Api;

namespace FrontHost
{
    public class Program : ILog, IOperationService
    {
        private readonly Terminal _terminal;
        private readonly Restaurant _restaurant;

        private Program(string[] args)
        {
            _terminal = new Terminal { Id = Guid.NewGuid(), Name = args[0] };
            _restaurant = new Restaurant { Name = args[1], DepartmentCode = args[2] };
        }

        public static void Main(string[] args)
        {
            var host = new Program(args);
            // Both must be set before EntryPoint is constructed, since its start-up already logs
            // and reads the host terminal.
            PluginContext.Log = host;
            PluginContext.Operations = host;
            var plugin = new EntryPoint();
            Console.ReadLine();
            plugin.Dispose();
        }

        public void Error(string message) => Console.WriteLine("ERROR " + message);
        public void Error(string message, Exception exception) => Console.WriteLine("ERROR " + message + " " + exception);
        public void Info(string message) => Console.WriteLine("INFO " + message);
        public void Warn(string message) => Console.WriteLine("WARN " + message);
        public Terminal GetHostTerminal() => _terminal;
        public Restaurant GetHostRestaurant() => _restaurant;
    }
}
