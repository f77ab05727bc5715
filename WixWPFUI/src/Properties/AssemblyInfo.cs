using WixWPF;

// The window that the bootstrapper creates when Burn starts this UI.
[assembly: StartupWindow(typeof(WixWPFUI.MainWindow))]
