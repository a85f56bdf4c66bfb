// Stand-in for the Windows service control manager, whose custom control codes mono-service
// cannot deliver. It starts a service program the way mono-service does (ServiceBase's RunService
// hook, then the program's own Main), calls OnStart, hands each control code named on its command
// line to OnCustomCommand in turn, then calls OnStop. Nothing else.
// Usage: mono ServiceControlManager.exe <service exe> [control code]...
using System;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;

namespace ServiceControlManager
{
    static class Program
    {
        private static int[] _controlCodes;

        static void Main(string[] args)
        {
            _controlCodes = args.Skip(1).Select(int.Parse).ToArray();

            var runService = typeof(ServiceBase).GetField("RunService", BindingFlags.Static | BindingFlags.NonPublic);
            runService.SetValue(null, Delegate.CreateDelegate(runService.FieldType, typeof(Program).GetMethod("RunService", BindingFlags.Static | BindingFlags.NonPublic)));

            var main = Assembly.LoadFrom(args[0]).EntryPoint;
            main.Invoke(null, main.GetParameters().Length == 0 ? null : new object[] { new string[0] });
        }

        private static void RunService(ServiceBase[] services)
        {
            var service = services[0];
            Call(service, "OnStart", new object[] { new string[0] });
            foreach (var controlCode in _controlCodes)
            {
                Call(service, "OnCustomCommand", controlCode);
            }
            Call(service, "OnStop");
        }

        private static void Call(ServiceBase service, string method, params object[] arguments)
        {
            typeof(ServiceBase).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, arguments);
        }
    }
}
