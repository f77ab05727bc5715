using System.ComponentModel.Composition.Hosting;
using System.Windows;
using LannoLia.DraraZo.Applications.Controllers;

namespace LannoLia.DraraZo.Presentation
{
    /// <summary>
    /// The DraraZo client: composes the Applications and Presentation parts with MEF and runs the
    /// application controller.
    /// </summary>
    public partial class App : Application
    {
        private CompositionContainer _container;
        private ApplicationController _controller;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            _container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(ApplicationController).Assembly),
                new AssemblyCatalog(typeof(App).Assembly)));
            _controller = _container.GetExportedValue<ApplicationController>();
            _controller.Run();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            _controller?.Shutdown();
            _container?.Dispose();
            base.OnExit(e);
        }
    }
}
