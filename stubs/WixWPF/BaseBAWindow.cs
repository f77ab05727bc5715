// Stand-in for WixWPF (a WiX Burn WPF bootstrapper library that no package registry serves): the
// members the installer UI calls, written from its callers.
using System;
using System.Windows;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using ErrorEventArgs = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs;
using StartupEventArgs = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.StartupEventArgs;

namespace WixWPF
{
    /// <summary>
    /// The installer window. The bootstrapper sets Bootstrapper after creating it and calls the
    /// On… handler of each engine event on the window's dispatcher.
    /// </summary>
    public class BaseBAWindow : Window
    {
        public virtual WPFBootstrapper Bootstrapper { get; internal set; }

        protected bool IsValid<T>(WPFBootstrapperEventArgs<T> args) where T : EventArgs
        {
            return args != null && args.Arguments != null;
        }

        public virtual void OnStartup(WPFBootstrapperEventArgs<StartupEventArgs> args)
        {
        }

        public virtual void OnDetectBegin(WPFBootstrapperEventArgs<DetectBeginEventArgs> args)
        {
        }

        public virtual void OnDetectForwardCompatibleBundle(WPFBootstrapperEventArgs<DetectForwardCompatibleBundleEventArgs> args)
        {
        }

        public virtual void OnDetectUpdateBegin(WPFBootstrapperEventArgs<DetectUpdateBeginEventArgs> args)
        {
        }

        public virtual void OnDetectUpdateComplete(WPFBootstrapperEventArgs<DetectUpdateCompleteEventArgs> args)
        {
        }

        public virtual void OnDetectRelatedBundle(WPFBootstrapperEventArgs<DetectRelatedBundleEventArgs> args)
        {
        }

        public virtual void OnDetectPackageBegin(WPFBootstrapperEventArgs<DetectPackageBeginEventArgs> args)
        {
        }

        public virtual void OnDetectPackageComplete(WPFBootstrapperEventArgs<DetectPackageCompleteEventArgs> args)
        {
        }

        public virtual void OnDetectComplete(WPFBootstrapperEventArgs<DetectCompleteEventArgs> args)
        {
        }

        public virtual void OnPlanBegin(WPFBootstrapperEventArgs<PlanBeginEventArgs> args)
        {
        }

        public virtual void OnPlanRelatedBundle(WPFBootstrapperEventArgs<PlanRelatedBundleEventArgs> args)
        {
        }

        public virtual void OnPlanPackageBegin(WPFBootstrapperEventArgs<PlanPackageBeginEventArgs> args)
        {
        }

        public virtual void OnPlanPackageComplete(WPFBootstrapperEventArgs<PlanPackageCompleteEventArgs> args)
        {
        }

        public virtual void OnPlanComplete(WPFBootstrapperEventArgs<PlanCompleteEventArgs> args)
        {
        }

        public virtual void OnApplyBegin(WPFBootstrapperEventArgs<ApplyBeginEventArgs> args)
        {
        }

        public virtual void OnElevate(WPFBootstrapperEventArgs<ElevateEventArgs> args)
        {
        }

        public virtual void OnCacheAcquireBegin(WPFBootstrapperEventArgs<CacheAcquireBeginEventArgs> args)
        {
        }

        public virtual void OnResolveSource(WPFBootstrapperEventArgs<ResolveSourceEventArgs> args)
        {
        }

        public virtual void OnError(WPFBootstrapperEventArgs<ErrorEventArgs> args)
        {
        }

        public virtual void OnProgress(WPFBootstrapperEventArgs<ProgressEventArgs> args)
        {
        }

        public virtual void OnExecuteMsiMessage(WPFBootstrapperEventArgs<ExecuteMsiMessageEventArgs> args)
        {
        }

        public virtual void OnExecuteProgress(WPFBootstrapperEventArgs<ExecuteProgressEventArgs> args)
        {
        }

        public virtual void OnExecuteComplete(WPFBootstrapperEventArgs<ExecuteCompleteEventArgs> args)
        {
        }

        public virtual void OnApplyComplete(WPFBootstrapperEventArgs<ApplyCompleteEventArgs> args)
        {
        }
    }
}
