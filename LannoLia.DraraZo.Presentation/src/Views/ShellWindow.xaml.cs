/*
 * Main window, exported to the application layer as IShellView, whose members are implemented
 * explicitly by forwarding to the Window's own show, close, position and closing members.
 * IsMaximized maps a flag onto WindowState.
 */
namespace LannoLia.DraraZo.Presentation.Views;

using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Waf.Applications;
using System.Windows;
using System.Windows.Controls;
using Applications.Views;

[Export(typeof(IShellView))]
public partial class ShellWindow : Window, IShellView
{
    public ShellWindow()
    {
        this.InitializeComponent();
    }

    public bool IsMaximized
    {
        get { return WindowState == WindowState.Maximized; }
        set
        {
            // Setting the flag maximizes from any state, but clearing it restores to Normal only
            // from Maximized, so a minimized window stays minimized.
            if (value)
            {
                WindowState = WindowState.Maximized;
            }
            else if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
            }
        }
    }

    private void ShellWindow_OnActivated(object sender, EventArgs e)
    {
        
    }

    #region IShellView Members

    void IShellView.Show()
    {
        this.Show();
    }

    void IShellView.Close()
    {
        this.Close();
    }

    double IShellView.Left
    {
        get => this.Left;
        set => this.Left = value;
    }

    double IShellView.Top
    {
        get => this.Top;
        set => this.Top = value;
    }

    event CancelEventHandler IShellView.Closing
    {
        // Handlers attach to the Window's own Closing event, so one that sets Cancel keeps the
        // window open.
        add => this.Closing += value;
        remove => this.Closing -= value;
    }

    event EventHandler IShellView.Closed
    {
        add => this.Closed += value;
        remove => this.Closed -= value;
    }

    #endregion
}
