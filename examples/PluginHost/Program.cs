// Example host for the risk plug-in (part 002). It does the host's part and no more: it loads the plug-in
// assembly, creates the class named by its settings with a connection string and the engine type, calls a
// method by name with its parameter as Base64 JSON, as the remote "DLLExecutor" host does, and prints the
// decoded reply.
//
// Usage: mono PluginHost.exe <method> <JSON parameter>
using System;
using System.Configuration;
using System.Reflection;
using System.Text;

namespace PluginHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var settings = ConfigurationManager.AppSettings;
            Assembly plugin = Assembly.LoadFrom(settings["PluginAssembly"]);
            Type type = plugin.GetType(settings["PluginType"], true);

            var parameters = new object[] { settings["ConnectionString"], int.Parse(settings["TipoDB"]), AppDomain.CurrentDomain.BaseDirectory, "HOST" };
            if (!string.IsNullOrEmpty(settings["AnonymizationServiceAddress"]))
                parameters = new object[] { parameters[0], parameters[1], parameters[2], parameters[3], settings["AnonymizationServiceToken"], settings["AnonymizationServiceAddress"] };
            object instance = Activator.CreateInstance(type, parameters);

            string argument = Convert.ToBase64String(Encoding.UTF8.GetBytes(args[1]));
            string reply = (string)type.GetMethod(args[0], new[] { typeof(string) }).Invoke(instance, new object[] { argument });
            Console.WriteLine(Encoding.UTF8.GetString(Convert.FromBase64String(reply)));
            return 0;
        }
    }
}
