/*
 * Keeps album thumbnails in step with what the user can see in a list box. Scroll changes,
 * item-container generation and two static refresh events only raise a dirty flag. A one-second
 * timer checks that flag through a custom thread pool and, when set, runs ShowVisibleItems on the
 * dispatcher. ShowVisibleItems walks the containers to find the first visible album and extends
 * the range six items past the visible block. It passes the range to the view model, which is
 * asked for thumbnails only when the range has changed. A generation counter lets a newer scan
 * make an older, still-running scan stop early.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Waf.Applications;
using System.Waf.Foundation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using LannoLia.DraraZo.Applications.Common;
using LannoLia.DraraZo.Applications.Controllers;
using LannoLia.DraraZo.Applications.Views;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Presentation.Controls;
using System.Collections.Generic;
using System.Windows.Input;
using System.Linq;

namespace LannoLia.DraraZo.Presentation.Views
{
  [Export(typeof(IAlbumsListView))]
  public partial class AlbumsListView : UserControl, IAlbumsListView
  {
    #region static members
    /// <summary>
    /// The lock is static, so all instances of this view share it. With TryEnter, a tick that finds
    /// a scan already running is dropped rather than queued.
    /// </summary>
    static object locker = new object();
    #endregion

    #region instance private members
    
    #region fields
    /// <summary>
    /// The field holds the timer so that it stays reachable; a System.Threading.Timer with no live
    /// reference can be collected and stop firing.
    /// </summary>
    System.Threading.Timer _SyncTimer;
    /// <summary>
    /// Dirty flag set by every refresh trigger and cleared by the timer task. Many triggers within
    /// one second therefore collapse into a single scan.
    /// </summary>
    bool NeedToRefresh;
    private CustomThreadPool CreatePreviewPool;
    private AlbumsListViewModel ViewModel
    {
      get { return DataContext as AlbumsListViewModel; }
    }
    /// <summary>
    /// Generation counter: each ShowVisibleItems call increments it, and scans or visibility checks
    /// holding an older value give up.
    /// </summary>
    private volatile int _indexCancel = 0;
    #endregion

    #region ctors
    public AlbumsListView()
    {
      InitializeComponent();
      
      CreatePreviewPool = new CustomThreadPool();
      Scale = 1f;
      // Both events are static, so these subscriptions keep this view referenced for as long as
      // the handlers stay attached.
      MediaController.NeedToRefreshScrollView += new MediaController.NeedToResetScrollViewDelegate(RefreshView);
      MainViewModel.NeedToRefreshScrollViewFromMainView += new MainViewModel.NeedToResetScrollViewDelegate(RefreshView);
      AlbumListBox.ItemContainerGenerator.StatusChanged += new EventHandler(ItemContainerGenerator_StatusChanged);
      // The first tick comes one second after construction, and later ticks follow every second.
      _SyncTimer = new Timer(new TimerCallback(RefreshThrumbnails), null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
    }
    #endregion

   #region methods
    private void RefreshThrumbnails(Object state)
    { 
   
        // The timer fires every second on a timer thread; the custom pool hands the scan to the UI
        // thread, which owns the list and its containers, so that the timer callback returns at
        // once.
        CreatePreviewPool.QueueUserTask(new UserTask(() => 
        {
            try
            {
                   // A tick that cannot take the shared lock skips this round; the flag stays set,
                   // so a later tick picks it up.
                   if (Monitor.TryEnter(locker))
                   {
                       try
                       {
                           if (NeedToRefresh)
                           {

                                // The flag is cleared before the scan, not after it, so a trigger
                                // that arrives during the scan still causes another scan on a
                                // later tick.
                                NeedToRefresh = false;
                                 // Invoke is synchronous, so the lock stays held until the scan on
                                 // the UI thread finishes.
                                 Dispatcher.Invoke(new Action(() => ShowVisibleItems(null)));

                           }
                       }
                       finally
                       {
                          Monitor.Exit(locker);
                    
                       }
                   }
               
            }
            catch (Exception)
            {
            }
            finally
            {
            }
        }
         ), (x) =>
        {

        }
         );

       
    }

    void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
    {
      NeedToRefresh = true; 
    }
    private void RefreshView()
    {
        NeedToRefresh = true; 
    }
    float _scale;
    #endregion     
    #region props
    public float Scale
    {
      get { return _scale; }
      set { _scale = value; }
    }
    #endregion 
    #region events handlers
    /// <summary>
    /// Only marks the view dirty; the scan itself waits for the next timer tick.
    /// </summary>
    private void HandleMediaScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        NeedToRefresh = true; 
    }   


      public void ShowVisibleItems(object sender)
      {
          // Taking a new generation here makes any older scan still in its loop return at its next
          // check.
          int currentId = _indexCancel = _indexCancel + 1;
          ScrollViewer scrollViewer;

          if (sender is System.Windows.Controls.ScrollViewer)
              scrollViewer = (ScrollViewer)sender;
          else
          {
              // The name must match the ScrollViewer part in the list box template; without it no
              // scan is done.
              scrollViewer = (ScrollViewer)AlbumListBox.Template.FindName("Album_PART_ScrollViewer", AlbumListBox);
              if (scrollViewer == null)
                  return;
          }
          
          bool bEnd=false;
          bool eEnd=false;
          int end=0, firstVisibleIndex = -1, lastVisibleIndex = -1;
          Boolean firstElem = false;
          int index = -1;
          // Trace with visible items 3..7 out of 20: first=3; at i=8 bEnd is set and last=8; each
          // later item raises end; at i=13 end reaches 6 and the loop breaks with last=13. The
          // result is the visible block plus six following items, or fewer if the list ends first.
          for (int i = 0; i < AlbumListBox.Items.Count; i++)
          {
              if (_indexCancel != currentId)
              {
                  return;
              }
              index++;
              FrameworkElement child = null;
              child = AlbumListBox.ItemContainerGenerator.ContainerFromItem(AlbumListBox.Items[i]) as FrameworkElement;
              // Fallback by position; index always equals i here. A container that is still null,
              // for example a virtualized one, counts as not visible.
              if (child == null) { child = AlbumListBox.ItemContainerGenerator.ContainerFromIndex(index) as FrameworkElement; }
              // Once the visible block has ended, the visibility test is no longer called, so the
              // trailing items cost no dispatcher round trip.
              if (!bEnd &&
                  IsFullyOrPartiallyVisible(child, scrollViewer))
              {
                  if (!firstElem)
                  {
                      firstElem = true;
                      // IndexOf returns the first occurrence, so if an item appears twice the
                      // earlier position is recorded.
                      if (AlbumListBox.Items.Count > i)
                          firstVisibleIndex = AlbumListBox.Items.IndexOf(AlbumListBox.Items[i]);
                  }

                  eEnd = true;
              }
              else if (eEnd)
              {
                  bEnd = true;
                  if (AlbumListBox.Items.Count > i)
                      lastVisibleIndex = AlbumListBox.Items.IndexOf(AlbumListBox.Items[i]);
              }

              if (eEnd)
              {
                  if (AlbumListBox.Items.Count > i)
                      lastVisibleIndex = AlbumListBox.Items.IndexOf(AlbumListBox.Items[i]);

                  if (bEnd)
                  {
                      end++;
                      if (end > 5)
                      {
                          break;
                      }
                  }
              }


          }
          // The thumbnail request is queued on the UI thread after the scan. It is skipped when
          // nothing is visible or when the range equals the one the view model last recorded.
          this.Dispatcher.BeginInvoke(new Action(() =>
          {
              // When no item was visible, both indexes stay at -1 and no request is made.
              if (ViewModel != null && lastVisibleIndex >= firstVisibleIndex && lastVisibleIndex != -1 && firstVisibleIndex != -1 &&
                  (ViewModel._oldFirstVisibleIndex != firstVisibleIndex || ViewModel._oldLastVisibleIndex != lastVisibleIndex)
                  )
              {

                  ViewModel.GenerateThumbnailsForVisibleItems(firstVisibleIndex, lastVisibleIndex);

              }
          }), System.Windows.Threading.DispatcherPriority.Send);
      
         
      }


    /// <summary>
    /// Maps the child's bounds into the scroll viewer's coordinates and tests them against the
    /// viewport rectangle (0,0,RenderSize). Example: a viewport 400 high and a child spanning y
    /// 390..490 overlap, so the result is true.
    /// </summary>
    protected bool IsFullyOrPartiallyVisible(FrameworkElement child, FrameworkElement scrollViewer)
    {
            int indexCancel = _indexCancel;
        
            // The event is created already signaled, so WaitOne below returns even when no branch
            // of the delegate calls Set.
            AutoResetEvent are = new AutoResetEvent(true);
            bool result = false; // возвращаемый результат
            // Делегат выполняется в потоке UII, что позволяет делать с ним UI операции
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
            {
              
                 // When a newer scan has started since the snapshot, the item is reported as not
                 // visible without measuring it.
                 if (_indexCancel != indexCancel)
                {
                    
                    result = false;
                    are.Set();
                }
                else if (child != null && scrollViewer != null)
                {
               // Неперехваченные исключения в этом делегате будут перекинуты в основной поток и созданное исключение не будет содержать stack trace основного, что сильно затрудняет отладку
                // Поэтому все исключения перехватываются
               
                try
                {
                    // TransformToAncestor throws InvalidOperationException when the scroll viewer
                    // is not an ancestor of the child, for example for a detached container. In
                    // that case the result stays false.
                    GeneralTransform childTransform = child.TransformToAncestor(scrollViewer);
                    Rect childWindow = childTransform.TransformBounds(new Rect(new Point(0, 0), child.RenderSize));
                    Rect windowRect = new Rect(new Point(0, 0), scrollViewer.RenderSize);
                    result = windowRect.IntersectsWith(childWindow);
                }
                catch (Exception ex)
                {
                    if (ex is InvalidOperationException)
                    {
                    }
                }
                    finally
                    {
                        are.Set();
                    }
                   }
            }));

            are.WaitOne();
            are.Dispose();
          
            return result;
        }

    /// <summary>
    /// Same steps as IsFullyOrPartiallyVisible, but the child must lie wholly inside the viewport.
    /// A child spanning 390..490 in a 400-high viewport gives false.
    /// </summary>
    protected bool IsFullyVisible(FrameworkElement child, FrameworkElement scrollViewer)
      {

          int indexCancel = _indexCancel;


          AutoResetEvent are = new AutoResetEvent(true);
          bool result = false; // возвращаемый результат
          // Делегат выполняется в потоке UII, что позволяет делать с ним UI операции
          Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
          {

              if (_indexCancel != indexCancel)
              {

                  result = false;
                  are.Set();
              }
              else if (child != null && scrollViewer != null)
              {
                  // Неперехваченные исключения в этом делегате будут перекинуты в основной поток и созданное исключение не будет содержать stack trace основного, что сильно затрудняет отладку
                  // Поэтому все исключения перехватываются

                  try
                  {
                      GeneralTransform childTransform = child.TransformToAncestor(scrollViewer);
                      Rect childWindow = childTransform.TransformBounds(new Rect(new Point(0, 0), child.RenderSize));
                      Rect windowRect = new Rect(new Point(0, 0), scrollViewer.RenderSize);
                      result = windowRect.Contains(childWindow);
                  }
                  catch (Exception ex)
                  {
                      if (ex is InvalidOperationException)
                      {
                      }
                  }
                  finally
                  {
                      are.Set();
                  }
              }
          }));

          are.WaitOne();
          are.Dispose();
          return result;
         
      }


      /// <summary>
      /// Runs a scan at once when the list becomes visible instead of waiting for the timer.
      /// </summary>
      private void MediaListBox_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
      {
          if ((bool)e.NewValue)
              ShowVisibleItems(null);

      }
    /// <summary>
    /// Returns the container of the first album that is wholly inside its list's viewport, or null
    /// when there is no view model, no items or no fully visible album.
    /// </summary>
    public FrameworkElement GetFirstVisibleItem()
      {
     
          if (ViewModel != null)
          {
              ScrollViewer scrollViewer;

                  
      // At the All level the top list and its "PART_ScrollViewer" part are checked; at every other
      // level the album list and "Album_PART_ScrollViewer" are checked.
      if (ViewModel.CurrentAlbumViewLevel == AlbumViewLevel.All)
      {
          if (TopAlbumListBox.Items.Count > 0)
      {
          scrollViewer = (ScrollViewer)TopAlbumListBox.Template.FindName("PART_ScrollViewer", TopAlbumListBox);
          // Each item is cast to AlbumItemViewModel by the foreach, so the list must hold only
          // that type.
          foreach (AlbumItemViewModel album in TopAlbumListBox.Items)
          {
              FrameworkElement item = (FrameworkElement)TopAlbumListBox.ItemContainerGenerator.ContainerFromItem(album);
              if (IsFullyVisible(item, scrollViewer))
              {

                  return item;

              }
          }
      }
      }
      else
      {
          if (AlbumListBox.Items.Count > 0)
      {

          scrollViewer = (ScrollViewer)AlbumListBox.Template.FindName("Album_PART_ScrollViewer", AlbumListBox);


          foreach (AlbumItemViewModel album in AlbumListBox.Items)
          {
              FrameworkElement item = (FrameworkElement)AlbumListBox.ItemContainerGenerator.ContainerFromItem(album);
              if (IsFullyVisible(item, scrollViewer))
              {

                  return item;

              }
          }
      }
          }
          }
          return null;
      }



    /// <summary>
    /// Takes the first VirtualizingTilePanel found depth-first under the album list and scrolls it
    /// to the top. If no such panel is found, it does nothing.
    /// </summary>
    public void ScrollOnTop()
      {
          var layout = FindVisualChildren<VirtualizingTilePanel>(AlbumListBox).FirstOrDefault();

          if (layout != null)
              layout.SetVerticalOffset(0);
      }
    private void MagicByPreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      if (ViewModel.IsMagicChecked)
      {
        var selected = new System.Collections.ObjectModel.ObservableCollection<Int32>();
        var listBox = sender as ListBox;
        if (listBox == null)
        {
          return;
        }
        
        // Resolves the clicked element to its ListBoxItem within the top album list. A click
        // outside any item gives null and changes nothing.
        var item = System.Windows.Controls.ItemsControl.ContainerFromElement(this.TopAlbumListBox, e.OriginalSource as DependencyObject) as ListBoxItem;
      
        if (item != null)
        {
          
          AlbumItemViewModel _currentAlb=(AlbumItemViewModel)item.Content;
          ViewModel.SelectedMagicAlbum = _currentAlb;
        }
      }
    }
    #endregion    
    #endregion

    #region interface
    #region methods
    public void IsMagic()
    {
        if (ViewModel.IsMagicChecked)
        {
            // Last() throws InvalidOperationException when nothing is selected, so at least one
            // selected item is required while magic mode is on.
            var indexes = TopAlbumListBox.SelectedItems.Cast<object>().Last();
            TopAlbumListBox.SetValue(Selector.SelectedValueProperty, indexes);
        }
    }

      public string GetResourceStringByName(string resourceName, params object[] args)
      {
          string str = String.Empty;
          // Sets the calling thread's UI culture from the language setting and leaves it changed
          // after the method returns.
          System.Threading.Thread.CurrentThread.CurrentUICulture
 = new System.Globalization.CultureInfo(Applications.Properties.Settings.Default.Language.Name);

          // GetString returns null for an unknown name, and string.Format then throws
          // ArgumentNullException.
          str = string.Format(Presentation.Properties.Resources.ResourceManager.GetString(resourceName, System.Globalization.CultureInfo.CurrentUICulture), args);
          return str;
      }
      #endregion 
      #endregion

    private void AlbumRealizedAtPanel(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// Получение дочерних объектов указанного типа
    /// </summary>
    public IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj)
        where T : DependencyObject
    {
        if (depObj != null)
        {
            // Walks the tree depth-first: a matching child is yielded before its own descendants,
            // and the search goes on below matches too. A null root yields nothing.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);
                if (child != null && child is T)
                {
                    yield return (T)child;
                }
                foreach (T childOfChild in FindVisualChildren<T>(child))
                {
                    yield return childOfChild;
                }
            }
        }
    }
  }
}
