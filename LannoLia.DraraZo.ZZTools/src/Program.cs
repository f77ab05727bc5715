/*
 * Starts the ZZTools host. It takes the listen address from app settings, or a local net.tcp
 * address if the key is absent. It builds a MEF container over this assembly, takes the exported
 * IZZToolsService, and opens a ServiceHost for that one instance. The main thread then blocks
 * until Ctrl+C, after which the using blocks dispose the host first and then the container.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.Configuration;
using System.ServiceModel;
using System.Threading;
using LannoLia.DraraZo.Applications.Common;
using LannoLia.DraraZo.Applications.Common.ZZTools;

namespace LannoLia.DraraZo.ZZTools
{
    /// <summary>
    /// The ZZTools service program: composes the service's parts with MEF and hosts the
    /// IZZToolsService singleton on a duplex net.tcp endpoint (appSetting ServiceAddress) until it
    /// is stopped with Ctrl+C.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string address = ConfigurationManager.AppSettings["ServiceAddress"];
            address = address != null ? address : "net.tcp://localhost:8733/ZZTools";
            using (CompositionContainer container = CreateContainer())
            using (ServiceHost host = CreateHost(container.GetExportedValue<IZZToolsService>(), address))
            {
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) =>
                {
                    // Without Cancel the process would end at once. Setting it lets WaitOne
                    // return, so the host closes and the container disposes its parts in order.
                    e.Cancel = true;
                    stop.Set();
                };
                host.Open();
                // Endpoints[0] is the single endpoint that CreateHost added.
                WriteLog("ZZTools listens on " + host.Description.Endpoints[0].Address);
                Console.WriteLine("ZZTools listens on " + host.Description.Endpoints[0].Address + "; Ctrl+C stops it.");
                stop.WaitOne();
            }
        }

        public static CompositionContainer CreateContainer()
        {
            // The AssemblyCatalog finds every [Export] in this assembly. Shared parts such as
            // PhotoThisDay and ScanMedia get one instance each, owned and disposed by the
            // container.
            return new CompositionContainer(new AssemblyCatalog(typeof(Program).Assembly));
        }

        public static ServiceHost CreateHost(IZZToolsService service, string address)
        {
            // A ServiceHost built from an instance serves that object to every caller. WCF accepts
            // this only when the service is configured as single-instance; otherwise Open throws.
            var host = new ServiceHost(service);
            // The contract is IZZToolsService and the binding object comes from
            // ZZToolsClient.Binding().
            host.AddServiceEndpoint(typeof(IZZToolsService), ZZToolsClient.Binding(), address);
            return host;
        }

        /// <summary>
        /// Both overloads write to the event log under ELS.NetServices.
        /// </summary>
        public static void WriteLog(Exception exception)
        {
            EventLogs.WriteLog(exception, ELS.NetServices);
        }

        public static void WriteLog(string message)
        {
            EventLogs.WriteLog(message, ELS.NetServices);
        }
    }
}
