// Stand-in for WixWPF (a WiX Burn WPF bootstrapper library that no package registry serves): the
// members the installer UI calls, written from its callers.
using System;

namespace WixWPF
{
    /// <summary>
    /// An engine event handed to the window. A handler sets Cancel to stop what the bootstrapper
    /// would do after it.
    /// </summary>
    public class WPFBootstrapperEventArgs<T> where T : EventArgs
    {
        public T Arguments { get; set; }

        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Names the window class of a UI assembly that the bootstrapper creates at start.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class StartupWindowAttribute : Attribute
    {
        public StartupWindowAttribute(Type windowType)
        {
            WindowType = windowType;
        }

        public Type WindowType { get; }
    }
}
