/*
 * WPF timeline control, exported through MEF as IMediaTimelineView, that forwards selection and
 * double clicks to the MediaTimelineViewModel held in its DataContext. Each group in pan has its
 * own ListBox; a selection change in one resets SelectedMediaIndex on the other groups and copies
 * the selected items into the view model.
 */
namespace LannoLia.DraraZo.Presentation.Views
{
  using System;
  using System.ComponentModel.Composition;
  using System.Diagnostics.CodeAnalysis;
  using Presentation.Controls;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Controls.Primitives;
  using System.Device.Location;
  using System.Windows.Input;
  using System.Windows.Media;
  using Applications.DataModels;
  using Applications.ViewModels;
  using Applications.Views;
  using Keyboard = System.Windows.Input.Keyboard;
  using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
  using MouseEventArgs = System.Windows.Input.MouseEventArgs;
  using Color = System.Windows.Media.Color;

  [Export(typeof(IMediaTimelineView))]
  public partial class MediaTimelineView : UserControl, IMediaTimelineView
  {
    /// <summary>
    /// Null whenever DataContext is not a MediaTimelineViewModel, so the selection handler checks
    /// it before use.
    /// </summary>
    private MediaTimelineViewModel ViewModel { get { return DataContext as MediaTimelineViewModel; } }

    #region Konstruktoren

    public MediaTimelineView()
    {
      InitializeComponent();
    }

    #endregion

    #region Timeline

    private void TimeLineContent_OnLoaded(object sender, RoutedEventArgs e)
    {

    }

    private void ImagesListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      try
      {
        var listBox = sender as ListBox;
        // A new group is taken only when items were added and the ListBox belongs to a group other
        // than the current one. Pure removals keep the current group.
        if (ViewModel != null && ViewModel.NewSelectedGroup != listBox.DataContext && e.AddedItems.Count > 0)
        {
          ViewModel.NewSelectedGroup = listBox.DataContext as TimelineGroupDataModel;

          // Every other group in pan gets SelectedMediaIndex -1, leaving only the new group with a
          // selection index.
          foreach (object x in pan.Items)
          {
            if (x is TimelineGroupDataModel)
            {
              if (ViewModel.NewSelectedGroup != (x as TimelineGroupDataModel))
                (x as TimelineGroupDataModel).SelectedMediaIndex = -1;
            }
          }
        }

        if (e.AddedItems.Count > 0 || e.RemovedItems.Count > 0)
        {
          if (ViewModel != null)
          {
            // SelectedMedias is rebuilt from scratch on each change, skipping items that are not
            // MediaItemViewModel.
            ViewModel.SelectedMedias.Clear();
            foreach (object item in listBox.SelectedItems)
            {
              var media = item as MediaItemViewModel;
              if(media!=null)
                ViewModel.SelectedMedias.Add(media);
            }
            
            // With exactly one item selected, SelectedMedia and SelectedDay follow it. With two or
            // more, both keep their previous values.
            if (listBox.SelectedItems.Count == 1)
            {
              ViewModel.SelectedMedia = listBox.SelectedItems[0] as MediaItemViewModel;
              ViewModel.SelectedDay = listBox.DataContext as TimelineGroupDataModel;
            }
          }
        }
      }
      catch (Exception)
      {
      }
    }

    private void MagicByPreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      if (ViewModel.IsMagicChecked)
      {
      }
    }

    public void IsMagic()
    {
      if (ViewModel.IsMagicChecked)
      {
      }
    }

    private void Pan_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // Only double clicks are acted on. Single clicks pass through untouched.
      if (e.ClickCount > 1)
      {
        if(e.OriginalSource is System.Windows.FrameworkElement)
        {
          if((e.OriginalSource as System.Windows.FrameworkElement).DataContext is MediaItemViewModel)
          {
            if (((e.OriginalSource as System.Windows.FrameworkElement).DataContext as MediaItemViewModel).MediaDoubleClickCommand != null)
            {
              ((e.OriginalSource as System.Windows.FrameworkElement).DataContext as MediaItemViewModel).MediaDoubleClickCommand.Execute(null);
            }
          }
        }

        // Set on any double click, even when no command ran, so later handlers do not process it.
        e.Handled = true;
      }
    }

    #endregion
  }
}
