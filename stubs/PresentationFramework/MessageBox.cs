// Stand-in for WPF's MessageBox (PresentationFramework), which Mono does not have: the test run
// loads it in place of WPF, so that view-model code that shows a message can run. The message
// goes to the standard error stream; nobody is there to answer it. The two controls that the
// client's view models name as property types are empty classes here, so that the view models
// load.
using System;

namespace System.Windows
{
    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            Console.Error.WriteLine(messageBoxText);
            return MessageBoxResult.OK;
        }
    }
}

namespace System.Windows.Controls
{
    public class ContentControl
    {
    }

    public class WebBrowser
    {
    }
}
