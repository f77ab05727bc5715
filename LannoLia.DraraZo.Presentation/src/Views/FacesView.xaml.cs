/*
 * Code-behind for the faces view, exported through MEF as IFacesView. FacesListBox holds section
 * items, and each section's template holds inner lists found by name: WhoIsItList in the first
 * section and FaceAllList in later ones. Handlers refresh or regroup the default collection views
 * of these inner lists and keep a selection in only one section at a time. They also track whether
 * either inner list is visible so that EmptyPage shows when neither is. Every lookup goes through
 * generated item containers, so sections or faces whose containers are not yet generated are
 * skipped silently.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using GMap.NET.WindowsPresentation;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Applications.Views;
using LannoLia.DraraZo.Domain;
using LannoLia.DraraZo.Presentation.Converters;
using System.ComponentModel;

namespace LannoLia.DraraZo.Presentation.Views
{
    [Export(typeof(IFacesView))]
    public partial class FacesView : IFacesView
    {
        /// <summary>
        /// Null when DataContext is not a FacesViewModel.
        /// </summary>
        private FacesViewModel ViewModel
        {
            get { return DataContext as FacesViewModel; }
        }

        /// <summary>
        /// These flags hold the last visibility reported for WhoIsItList and FaceAllList by
        /// FaceAllList_OnIsVisibleChanged. Both start false, so EmptyPage decisions assume a list
        /// is hidden until it reports otherwise.
        /// </summary>
        private bool _isWhoIsItListVisible = false;
        private bool _isFaceAllListVisible = false;

        public FacesView()
        {
            InitializeComponent();
            Scale = 1.0f;
            Loaded += FacesView_Loaded;
        }

        private void FacesView_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private float _scale;
        public float Scale
        {
            get { return _scale; }
            set { _scale = value; }
        }

        /// <summary>
        /// After a binding target updates, refreshes the default view of the third section's
        /// FaceAllList so its sort and grouping are applied again to the changed data. The refresh
        /// is queued on the dispatcher at Send priority instead of running inside the update.
        /// </summary>
        private void OnTargetUpdated(object sender, DataTransferEventArgs args)
        {
            // With fewer than three sections, or with the third container not yet generated, the
            // list is left as it is.
            if (FacesListBox.Items.Count >= 3)
            {
                var item = (ListBoxItem)FacesListBox.ItemContainerGenerator.ContainerFromItem(FacesListBox.Items[2]);
                if (item != null)
                {
                    // The name is resolved inside the item's control template, not in the view's
                    // own name scope.
                    var FaceAllList = item.Template.FindName("FaceAllList", item) as ListBox;
                    if (FaceAllList == null) return;
                    if (FaceAllList != null)
                    {
                        ICollectionView cv = CollectionViewSource.GetDefaultView(FaceAllList.ItemsSource);
                        Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new Action(() => cv.Refresh()));
                    }
                }
            }
        }

        /// <summary>
        /// Toggles the FaceAllList of the section that holds the clicked toggle. One mode groups
        /// the faces by Name through FirstLetterConverter and sorts them by Name ascending. The
        /// other mode drops the grouping and sorts by NumberOfImages, highest first.
        /// </summary>
        private void ToggleButton_OnChecked(object sender, RoutedEventArgs e)
        {
            var obj = (DependencyObject)e.OriginalSource;
            // The walk stops at the first ListBoxItem ancestor. If there is none, obj ends at the
            // root of the visual tree, and the ListBoxItem check below rejects it.
            while (VisualTreeHelper.GetParent(obj) != null)
            {
                obj = VisualTreeHelper.GetParent(obj);
                if (obj is ListBoxItem)
                {
                    break;
                }
            }

            if (obj == null) return;

            if (obj is ListBoxItem && ((ListBoxItem)obj).Template != null)
            {
                var FaceAllList = (ListBox)((ListBoxItem)obj).Template.FindName("FaceAllList", (ListBoxItem)obj);
                if (FaceAllList != null)
                {
                    ICollectionView cv = CollectionViewSource.GetDefaultView(FaceAllList.ItemsSource);
                    // Existing group descriptions mean the list is in alphabetical mode, so this
                    // branch switches it to count order.
                    if (cv.GroupDescriptions.Count > 0)
                    {
                        cv.GroupDescriptions.Clear();
                        cv.SortDescriptions.Clear();
                        cv.SortDescriptions.Add(new SortDescription("NumberOfImages", ListSortDirection.Descending));
                    }
                    else
                    {
                        cv.SortDescriptions.Clear();
                        cv.GroupDescriptions.Add(new PropertyGroupDescription("Name", new FirstLetterConverter()));
                        cv.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                        cv.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Keeps a selection in only one section. When the sender has a selection, the first
        /// ListBox inside every other generated section container has its selection cleared. A
        /// sender with nothing selected returns early, so any list whose cleared selection routes
        /// back here stops at once.
        /// </summary>
        private void ImagesListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listbox = sender as ListBox;
            if (listbox != null && listbox.SelectedItems.Count == 0)
            {
                return;
            }

            foreach (var item in FacesListBox.Items)
            {
                var listBoxItem = (ListBoxItem) FacesListBox.ItemContainerGenerator.ContainerFromItem(item);
                if (listBoxItem != null)
                {
                    // The sender is skipped by reference below, so its own selection survives.
                    var childListBox = this.FindDescendant<ListBox>(listBoxItem);
                    if (childListBox != null)
                    {
                        if (listbox == childListBox) continue;
                        childListBox.SelectedItems.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the container of the first face in the first section's WhoIsItList, chosen by
        /// item order without checking whether it is on screen. Returns null when there are no
        /// sections or no faces, or when a needed container is not generated yet.
        /// </summary>
        public FrameworkElement GetFirstVisibleWhoIsItFace()
        {
            if (FacesListBox.Items != null && FacesListBox.Items.Count > 0)
            {
                var item = (ListBoxItem)FacesListBox.ItemContainerGenerator.ContainerFromItem(FacesListBox.Items[0]);
                if (item != null)
                {
                    var FaceAllList = item.Template.FindName("WhoIsItList", item) as ListBox;
                    if (FaceAllList != null)
                    {
                        if (FaceAllList.Items.Count > 0)
                        {
                            var itemf = (FrameworkElement)FaceAllList.ItemContainerGenerator.ContainerFromItem(FaceAllList.Items[0]);
                            if (itemf != null) return itemf;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns obj itself when it is a T. Otherwise it checks every direct child first and then
        /// recurses into each child in order, so a T one level down beats a deeper match under an
        /// earlier child. Returns null when nothing matches. The search walks the visual tree, so
        /// parts of a template that has not been applied yet are not found.
        /// </summary>
        public T FindDescendant<T>(DependencyObject obj) where T : DependencyObject
        {
            if (obj is T) return obj as T;
            int count = VisualTreeHelper.GetChildrenCount(obj);
            if (count < 1) return default(T);
            for (int i = 0; i < count; i++)
            {
                DependencyObject item = VisualTreeHelper.GetChild(obj, i);
                if (item is T)
                    return item as T;
            }
            for (int i = 0; i < count; i++)
            {
                DependencyObject item = FindDescendant<T>(VisualTreeHelper.GetChild(obj, i));
                if (item != null && item is T)
                    return item as T;
            }
            return default(T);
        }

        /// <summary>
        /// Shared IsVisibleChanged handler for both inner lists, told apart by their Name. A list
        /// with any other name changes no flag and only re-evaluates EmptyPage.
        /// </summary>
        private void FaceAllList_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var listBox = sender as ListBox;
            var name = listBox.GetValue(FrameworkElement.NameProperty).ToString();

            if (name == "WhoIsItList")
            {
                _isWhoIsItListVisible = (bool) e.NewValue;
            }

            if (name == "FaceAllList")
            {
                _isFaceAllListVisible = (bool)e.NewValue;
            }

            // EmptyPage shows only while neither list is visible. Setting it to Hidden rather than
            // Collapsed keeps its layout space reserved.
            if ((!_isWhoIsItListVisible) & (!_isFaceAllListVisible))
            {
                EmptyPage.Visibility = Visibility.Visible;
            }
            else
            {
                EmptyPage.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Does two independent things. It first refreshes the view of the FaceAllList in the
        /// fourth section, and then moves keyboard focus into the search box of the first face in
        /// the first section's WhoIsItList.
        /// </summary>
        public void IsFocusFirstElemet()
        {
            // Needs at least four sections, because index 3 is the fourth one.
            if (FacesListBox.Items.Count > 3)
            {
                var item = (ListBoxItem)FacesListBox.ItemContainerGenerator.ContainerFromItem(FacesListBox.Items[3]);
                if (item != null)
                {
                    var FaceAllList = item.Template.FindName("FaceAllList", item) as ListBox;
                    if (FaceAllList != null)
                    {
                        ICollectionView cv = CollectionViewSource.GetDefaultView(FaceAllList.ItemsSource);
                        Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new Action(() => cv.Refresh()));
                    }
                }
            }

            if (FacesListBox.Items.Count > 0)
            {
                var item = (ListBoxItem)FacesListBox.ItemContainerGenerator.ContainerFromItem(FacesListBox.Items[0]);
                if (item != null)
                {
                    var FaceAllList = item.Template.FindName("WhoIsItList", item) as ListBox;
                    if (FaceAllList != null)
                    {
                        if (FaceAllList.Items.Count > 0)
                        {
                            var itemF = (ListBoxItem) FaceAllList.ItemContainerGenerator.ContainerFromItem(FaceAllList.Items[0]);
                            // Relies on the face template containing SearchAutoCompleteBoxInTag
                            // with a "Text" part. box and textBox are not null-checked; a face
                            // whose container is not generated yet gets no focus.
                            if (itemF != null)
                            {
                                var box = itemF.Template.FindName("SearchAutoCompleteBoxInTag", itemF) as AutoCompleteBox;
                                var textBox = box.Template.FindName("Text", box) as TextBox;
                                // Focus goes to the inner TextBox named Text instead of the
                                // AutoCompleteBox, so typing lands in the editable part. The call
                                // is queued on the dispatcher at Send priority.
                                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new Action(() => textBox.Focus()));
                            }
                        }
                    }
                }
            }
        }
    }
}
