/*
 * A WPF user control, exported through MEF as IFacebookAuthorizationView, that shows a horizontal
 * media bar and asks its view model for thumbnails of the items on screen. On each scroll change
 * it queues a pass at Render priority. That pass walks the list items, finds the run that
 * intersects the viewport plus up to eleven items after it, and passes that index range to
 * GenerateThumbnailsForVisibleItemsForBar. Mouse-wheel input is turned into horizontal line
 * scrolling. The view interface members return a stored result, and a helper formats localized
 * resource strings.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Waf.Applications;
using LannoLia.DraraZo.Applications.Views;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Applications.Properties;
using LannoLia.DraraZo.Presentation.Properties;

namespace LannoLia.DraraZo.Presentation.Views
{
	/// <summary>
	/// Interaction logic for FacebookAuthorizationView.xaml
	/// </summary>
	[Export(typeof(IFacebookAuthorizationView))]
	public partial class FacebookAuthorizationView : UserControl, IFacebookAuthorizationView
	{
		#region Fields

		/// <summary>
		/// ShowDialog returns this value as it stands.
		/// </summary>
		private bool? DResult = false;
		private UIElement _parent;

		private bool _hideRequest;

		#endregion
		#region Public Procedures

		/// <summary>
		/// Works on the sender when it is a ScrollViewer, and otherwise on the list box's own
		/// template scroll viewer. Any exception thrown while setting up the pass is swallowed.
		/// </summary>
		public void ScrollerForImages_OnScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			try
			{
				ScrollViewer scrollViewer;

				if (sender is ScrollViewer)
				{
					scrollViewer = (ScrollViewer)sender;
				}
				else
				{
					scrollViewer = (ScrollViewer)MediaBarListBox.Template.FindName("PART_ScrollViewer", MediaBarListBox);

					if (scrollViewer == null)
						return;
				}

				bool visibleAreaEntered = false;
				bool visibleAreaLeft = false;

				//the number of items after the visible area we will also display (thumbnails low quality first)
				int invisibleItemDisplayed = 0;

				//indexes in the collection of the items lying in the visible area of the scroll viewer
				int firstVisibleIndex = 0;
				int lastVisibleIndex = 0;

				// The scan is queued at Render priority, so the locals above are read and written
				// only inside this deferred closure.
				Dispatcher.BeginInvoke(new Action(() =>
				{
					bool missingThumbnail = false;

					// Items that are visible and have both thumbnails are skipped. The indexes
					// therefore come only from incomplete items, although they are positions in
					// the whole Items collection.
					foreach (MediaItemViewModel vm in MediaBarListBox.Items)
					{
						if (vm.IsVisible && vm.IsLowQualityThumbnailLoaded && vm.IsHighQualityThumbnailLoaded)
						{
							//thumbnails generated, nothing to do
						}
						else
						{
							missingThumbnail = true;

							var container = (FrameworkElement)MediaBarListBox.ItemContainerGenerator.ContainerFromItem(vm);

							// check if fully or partially visible
							if (!IsFullyOrPartiallyVisible(container, scrollViewer))
							{
								vm.IsVisible = false;
							}

							if (!visibleAreaLeft && IsFullyOrPartiallyVisible(container, scrollViewer))
							{
								if (!visibleAreaEntered)
									//we enter the visible area for the first time
									firstVisibleIndex = MediaBarListBox.Items.IndexOf(vm);

								visibleAreaEntered = true;
							}
							else if (visibleAreaEntered)
							{
								// we have left the visible area
								visibleAreaLeft = true;

								lastVisibleIndex = MediaBarListBox.Items.IndexOf(vm);
							}

							// Once the visible area is entered, every scanned item, including
							// those past it, moves lastVisibleIndex forward. Example: 30
							// incomplete items with 5–8 on screen gives first=5. Items 9–18 raise
							// the counter to 10. Item 19 sets last=19 and then breaks at 11, so
							// the request covers 5–19.
							if (visibleAreaEntered)
							{
								lastVisibleIndex = MediaBarListBox.Items.IndexOf(vm);

								if (visibleAreaLeft)
								{
									if (++invisibleItemDisplayed > 10)
										break;
								}
							}
						}
					}

					// Nothing is requested when every item is complete, or when no scanned item
					// was on screen, which leaves both indexes at zero.
					if (ViewModel != null && lastVisibleIndex >= firstVisibleIndex && missingThumbnail && visibleAreaEntered)
						ViewModel.GenerateThumbnailsForVisibleItemsForBar(firstVisibleIndex, lastVisibleIndex);
				}), System.Windows.Threading.DispatcherPriority.Render);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Takes over the wheel so the bar scrolls sideways: a positive delta scrolls one line
		/// left, any other delta one line right. Marking the event handled stops the default
		/// vertical scroll.
		/// </summary>
		public void ScrollerForImages_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			ScrollViewer scrollViewer = sender as ScrollViewer;

			if (scrollViewer == null)
				return;

			if (e.Delta > 0)
			{
				scrollViewer.LineLeft();
			}
			else
			{
				scrollViewer.LineRight();
			}
			e.Handled = true;
		}

		/// <summary>
		/// Maps the child's render bounds into the scroll viewer's coordinates and tests them
		/// against the viewport rectangle at the origin. A null container, as for an item with no
		/// generated container, gives false. So does a scroll viewer that is not an ancestor, where
		/// TransformToAncestor throws.
		/// </summary>
		protected bool IsFullyOrPartiallyVisible(FrameworkElement child, FrameworkElement scrollViewer)
		{
			if(child == null || scrollViewer == null)
				return false;

			try
			{
				var transformToAncestor = child.TransformToAncestor(scrollViewer);
				var rectangle = transformToAncestor.TransformBounds(new Rect(new Point(0.0, 0.0), child.RenderSize));
				var viewRect = new Rect(new Point(0.0, 0.0), scrollViewer.RenderSize);

				return viewRect.IntersectsWith(rectangle);
			}
			catch (InvalidOperationException)
			{
				return false;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Same mapping as IsFullyOrPartiallyVisible, but true only when the viewport wholly
		/// contains the child's bounds.
		/// </summary>
		protected bool IsFullyVisible(FrameworkElement child, FrameworkElement scrollViewer)
		{
			if (child == null || scrollViewer == null)
				return false;

			try
			{
				var transformToAncestor = child.TransformToAncestor(scrollViewer);
				var rectangle = transformToAncestor.TransformBounds(new Rect(new Point(0.0, 0.0), child.RenderSize));
				var viewRect = new Rect(new Point(0.0, 0.0), scrollViewer.RenderSize);

				return viewRect.Contains(rectangle);
			}
			catch (InvalidOperationException)
			{
				return false;
			}
			catch
			{
				return false;
			}
		}
		#endregion

		#region Constructor

		public FacebookAuthorizationView()
		{
			InitializeComponent();
		}

		#endregion

		#region View Model

		/// <summary>
		/// Null when DataContext is of another type, and then the scroll pass makes no request.
		/// </summary>
		private FacebookAuthorizationViewModel ViewModel
		{
			get { return DataContext as FacebookAuthorizationViewModel; }
		}

		#endregion

		#region IFacebookAuthorizationView Members

		public void SetParent(UIElement parent)
		{
		}

		public bool? ShowDialog()
		{
			return DResult;
		}

		public void Close()
		{
		}


		public void Hide()
		{
		}
		#endregion

		/// <summary>
		/// Looks up resourceName in the presentation resources for the configured language and
		/// fills its placeholders from args.
		/// </summary>
		public string GetResourceStringByName(string resourceName, params object[] args)
		{
			string _resourceString = string.Empty;

			// Sets the UI culture of the calling thread itself, so the change lasts after this
			// method returns.
			System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(LannoLia.DraraZo.Applications.Properties.Settings.Default.Language.Name);

			_resourceString = string.Format(LannoLia.DraraZo.Presentation.Properties.Resources.ResourceManager.GetString(resourceName, CultureInfo.CurrentUICulture), args);
			return _resourceString;
		}

		#region IView Members
		/// <summary>
		/// Explicit IView implementation that forwards to the control's own DataContext.
		/// </summary>
		object IView.DataContext
		{
			get { return DataContext; }
			set { DataContext = value; }
		}
		#endregion
	}
}
