// Stand-in for WixWPF (a WiX Burn WPF bootstrapper library that no package registry serves): the
// bootstrapper application that Burn loads, written from the installer UI that it runs.
using System;
using System.Configuration;
using System.Reflection;
using System.Windows.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using ErrorEventArgs = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs;
using StartupEventArgs = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.StartupEventArgs;

[assembly: BootstrapperApplication(typeof(WixWPF.WPFBootstrapper))]

namespace WixWPF
{
    /// <summary>
    /// Creates the window that the UI assembly (appSetting BootstrapperUI) names with
    /// StartupWindowAttribute, hands each engine event to it, runs Detect and quits the engine when
    /// the window closes; a window closed while an apply runs still gets the engine's events, and
    /// the engine quits when the apply completes.
    /// </summary>
    public class WPFBootstrapper : BootstrapperApplication
    {
        private BaseBAWindow _window;
        private bool _isApplying;
        private bool _isClosed;

        protected override void Run()
        {
            Assembly ui = Assembly.Load(ConfigurationManager.AppSettings["BootstrapperUI"]);
            Type windowType = ui.GetCustomAttribute<StartupWindowAttribute>().WindowType;
            _window = (BaseBAWindow)Activator.CreateInstance(windowType);
            _window.Bootstrapper = this;
            _window.Closed += (sender, e) =>
            {
                _isClosed = true;
                // During an apply the window's cancel reaches the engine at its next progress
                // callback, and the engine quits when the apply completes.
                if (!_isApplying)
                {
                    Engine.Quit(0);
                    _window.Dispatcher.InvokeShutdown();
                }
            };

            Hand<StartupEventArgs>(h => Startup += h, a => _window.OnStartup(a));
            Hand<DetectBeginEventArgs>(h => DetectBegin += h, a => _window.OnDetectBegin(a));
            Hand<DetectForwardCompatibleBundleEventArgs>(h => DetectForwardCompatibleBundle += h, a => _window.OnDetectForwardCompatibleBundle(a));
            Hand<DetectUpdateBeginEventArgs>(h => DetectUpdateBegin += h, a => _window.OnDetectUpdateBegin(a));
            Hand<DetectUpdateCompleteEventArgs>(h => DetectUpdateComplete += h, a => _window.OnDetectUpdateComplete(a));
            Hand<DetectRelatedBundleEventArgs>(h => DetectRelatedBundle += h, a => _window.OnDetectRelatedBundle(a));
            Hand<DetectPackageBeginEventArgs>(h => DetectPackageBegin += h, a => _window.OnDetectPackageBegin(a));
            Hand<DetectPackageCompleteEventArgs>(h => DetectPackageComplete += h, a => _window.OnDetectPackageComplete(a));
            Hand<DetectCompleteEventArgs>(h => DetectComplete += h, a => _window.OnDetectComplete(a));
            Hand<PlanBeginEventArgs>(h => PlanBegin += h, a => _window.OnPlanBegin(a));
            Hand<PlanRelatedBundleEventArgs>(h => PlanRelatedBundle += h, a => _window.OnPlanRelatedBundle(a));
            Hand<PlanPackageBeginEventArgs>(h => PlanPackageBegin += h, a => _window.OnPlanPackageBegin(a));
            Hand<PlanPackageCompleteEventArgs>(h => PlanPackageComplete += h, a => _window.OnPlanPackageComplete(a));
            Hand<PlanCompleteEventArgs>(h => PlanComplete += h, a => _window.OnPlanComplete(a));
            Hand<ApplyBeginEventArgs>(h => ApplyBegin += h, a =>
            {
                _isApplying = true;
                _window.OnApplyBegin(a);
            });
            Hand<ElevateEventArgs>(h => Elevate += h, a => _window.OnElevate(a));
            Hand<CacheAcquireBeginEventArgs>(h => CacheAcquireBegin += h, a => _window.OnCacheAcquireBegin(a));
            Hand<ResolveSourceEventArgs>(h => ResolveSource += h, a => _window.OnResolveSource(a));
            Hand<ErrorEventArgs>(h => Error += h, a => _window.OnError(a));
            Hand<ProgressEventArgs>(h => Progress += h, a => _window.OnProgress(a));
            Hand<ExecuteMsiMessageEventArgs>(h => ExecuteMsiMessage += h, a => _window.OnExecuteMsiMessage(a));
            Hand<ExecuteProgressEventArgs>(h => ExecuteProgress += h, a => _window.OnExecuteProgress(a));
            Hand<ExecuteCompleteEventArgs>(h => ExecuteComplete += h, a => _window.OnExecuteComplete(a));
            Hand<ApplyCompleteEventArgs>(h => ApplyComplete += h, a =>
            {
                _isApplying = false;
                _window.OnApplyComplete(a);
                // A closed window no longer keeps the engine.
                if (_isClosed)
                {
                    a.Cancel = false;
                }
            }, QuitOnApplyComplete);

            _window.Show();
            Engine.Detect();
            Dispatcher.Run();
        }

        // What the engine does when the window lets a finished apply through: quit with its status.
        private void QuitOnApplyComplete(WPFBootstrapperEventArgs<ApplyCompleteEventArgs> args)
        {
            Engine.Quit(args.Arguments.Status);
            _window.Dispatcher.InvokeShutdown();
        }

        private void Hand<T>(Action<EventHandler<T>> subscribe, Action<WPFBootstrapperEventArgs<T>> handler,
            Action<WPFBootstrapperEventArgs<T>> whenNotCancelled = null) where T : EventArgs
        {
            subscribe((sender, e) => _window.Dispatcher.Invoke(() =>
            {
                var args = new WPFBootstrapperEventArgs<T> { Arguments = e };
                try
                {
                    handler(args);
                    if (!args.Cancel && whenNotCancelled != null)
                    {
                        whenNotCancelled(args);
                    }
                }
                catch (Exception ex)
                {
                    Engine.Log(LogLevel.Error, ex.ToString());
                }
            }));
        }
    }
}
