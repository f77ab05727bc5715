/*
 * Slide-show window that fades pictures when its view model raises events. Once MainGrid loads,
 * the view model is resolved from the view and its StartSlideShow and ResetSlideShow events are
 * wired to PlaySlideShow. _isStarted separates the first play, which fades the grid and
 * FirstPicture in, from later plays, which cross-fade SecondPicture out and FirstPicture in.
 */
namespace LannoLia.DraraZo.Presentation.Views;

using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Waf.Applications;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Input;
using LannoLia.DraraZo.Applications.Views;

[Export(typeof(ISlideShowView))]
public partial class SlideShowWindow : ISlideShowView
{
    /// <summary>
    /// Valid only after MainGrid_OnLoaded has created _viewModel; reading it earlier dereferences a
    /// null field.
    /// </summary>
    private Applications.ViewModels.SlideShowViewModel ViewModel
    {
        get
        {
            return this._viewModel.Value;
        }
    }

    private Lazy<Applications.ViewModels.SlideShowViewModel> _viewModel;

    public SlideShowWindow()
    {
        this.InitializeComponent();
    }

    public void PlaySlideShow()
    {
        if (this._isStarted)
        {
            var hideFirstPicture = new DoubleAnimation(1.0, 0.0, new Duration(TimeSpan.FromSeconds(1.5)));
            // Passing null first removes any running opacity animation so the new one starts from
            // its own From value. Both fades last 1.5 seconds, SecondPicture going from 1 to 0
            // while FirstPicture goes from 0 to 1.
            this.SecondPicture.BeginAnimation(OpacityProperty, null);
            this.SecondPicture.BeginAnimation(OpacityProperty, hideFirstPicture);
        }

        var showSecondPicture = new DoubleAnimation(0.0, 1.0, new Duration(TimeSpan.FromSeconds(1.5)));

        FirstPicture.BeginAnimation(OpacityProperty, null);
        FirstPicture.BeginAnimation(OpacityProperty, showSecondPicture);

        if (!this._isStarted)
        {
            MainGrid.BeginAnimation(OpacityProperty, null);
            // On the first play the same 0 to 1 animation also fades the whole grid in, over the
            // same 1.5 seconds.
            MainGrid.BeginAnimation(OpacityProperty, showSecondPicture);
        }
        this._isStarted = true;
    }

    private void Picture_MouseMove(object sender, MouseEventArgs e)
    {

    }

    private void DoubleAnimation_Completed(object sender, EventArgs e)
    {

    }

    #region ISlideShowView Members

    void ISlideShowView.Show()
    {
        Show();
    }

    void ISlideShowView.Close()
    {
        Close();
    }

    void ISlideShowView.Hide()
    {
        Hide();
    }

    event CancelEventHandler ISlideShowView.Closing
    {
        add { Closing += value; }
        remove { Closing -= value; }
    }

    event EventHandler ISlideShowView.Closed
    {
        add { Closed += value; }
        remove { Closed -= value; }
    }

    #endregion

    private bool _isStarted;
    private void MainGrid_OnLoaded(object sender, RoutedEventArgs e)
    {
        // The view model is fetched on the first read of ViewModel, which the next line triggers
        // at once.
        this._viewModel = new Lazy<Applications.ViewModels.SlideShowViewModel>(() => ViewHelper.GetViewModel<Applications.ViewModels.SlideShowViewModel>(this));
        this.ViewModel.StartSlideShow += (o, args) => PlaySlideShow();
        this.ViewModel.ResetSlideShow += (o, args) =>
        {
            // Clearing _isStarted makes the next play take the first-show path, fading the grid in
            // again.
            this._isStarted = false;
            PlaySlideShow();
        };
        
    }
}
