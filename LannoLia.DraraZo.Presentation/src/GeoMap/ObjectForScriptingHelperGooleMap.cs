/*
 * Exposes a COM-visible scripting object for the media map view. The constructor keeps the view,
 * and InvokeMeFromJavascript accepts a script string without acting on it. Callers must hold full
 * trust.
 */
using System.Windows;
using System.Windows.Threading;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using LannoLia.DraraZo.Applications.Common.Google.Api.Maps.Service.Geocoding;
using LannoLia.DraraZo.Applications.Properties;
using System.Device.Location;
using LannoLia.DraraZo.Presentation.Views;
using LannoLia.DraraZo.Applications.ViewModels;

namespace LannoLia.DraraZo.Presentation.GeoMap
{
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    [ComVisibleAttribute(true)]
    public class ObjectForScriptingHelperGooleMap
    {
        private MediaMapView mExternalWPF;
        public ObjectForScriptingHelperGooleMap(MediaMapView w)
        {
            mExternalWPF = w;
        }

        public void InvokeMeFromJavascript(string jsscript)
        {
        }
    }
}
