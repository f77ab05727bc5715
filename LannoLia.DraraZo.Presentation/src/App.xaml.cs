using System.ComponentModel.Composition.Hosting;
using System.Windows;
using LannoLia.DraraZo.Applications.Common.Helpers;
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
            // An error nobody caught is offered to the user to send as a report.
            DispatcherUnhandledException += (sender, args) =>
            {
                args.Handled = true;
                new Views.EmailErrorReportingDialog(new ExceptionReportEntity(args.Exception)).ShowDialog();
            };
            _container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(ApplicationController).Assembly),
                new AssemblyCatalog(typeof(App).Assembly)));
            _controller = _container.GetExportedValue<ApplicationController>();
            _controller.Run();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (_controller != null)
            {
                _controller.Shutdown();
            }
            if (_container != null)
            {
                _container.Dispose();
            }
            base.OnExit(e);
        }
    }
}
