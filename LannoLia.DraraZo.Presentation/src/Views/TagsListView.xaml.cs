/*
 * Code-behind for a tags panel, exported through MEF as ITagsView, that holds a GMap.NET map, a
 * WebBrowser showing an embedded place-picker page, three mutually exclusive expanders and a place
 * search box. The constructor sets up the map. The load handlers then hand the map and the browser
 * to the TagsViewModel found in DataContext, so the view model can drive them.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using LannoLia.DraraZo.Applications.Views;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Domain;
using LannoLia.DraraZo.Presentation.Controls;
using LannoLia.DraraZo.Presentation.GeoMap;
using GMap.NET;
using GMap.NET.MapProviders;
using GMap.NET.WindowsPresentation;
using Marker = GMap.NET.WindowsPresentation.GMapMarker;

namespace LannoLia.DraraZo.Presentation.Views
{
    [Export(typeof(ITagsView))]
    public partial class TagsListView : UserControl, ITagsView
    {
        private Marker currentMarker;

        /// <summary>
        /// Null when DataContext is unset or holds another type, so every caller checks before use.
        /// </summary>
        private TagsViewModel ViewModel
        {
            get { return DataContext as TagsViewModel; }
        }

        public TagsListView()
        {
            InitializeComponent();

            // When the ping fails, tiles come only from the local cache and not from the network.
            if (!Stuff.PingNetwork("pingtest.com"))
            {
                TaggingMap.Manager.Mode = AccessMode.CacheOnly;
            }

            TaggingMap.MapProvider = GoogleMapProvider.Instance;
            TaggingMap.Position = new PointLatLng(50.4926193, 30.5166977);
        }

        private void TagGrid_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void BrowserMap_Loaded(object sender, RoutedEventArgs e)
        {
            // The browser is wired up only once a view model exists; without one, the page is
            // never loaded.
            if (ViewModel != null)
            {
                var c = new ObjectForScriptingHelperGeoMap(this, ViewModel);
                // The map page calls the helper with the place the user picks.
                ViewModel.PlaceaBrowser = (WebBrowser)sender;
                ViewModel.PlaceaBrowser.ObjectForScripting = c;
                // The page is read from an embedded resource and passed as a string, so no file or
                // URL is needed.
                using (var page = new System.IO.StreamReader(typeof(TagsListView).Assembly.GetManifestResourceStream("PlaceMap.html")))
                {
                    ViewModel.PlaceaBrowser.NavigateToString(page.ReadToEnd());
                }
            }
        }

        /// <summary>
        /// The three Expanded handlers keep at most one section open, since opening any one
        /// collapses the other two.
        /// </summary>
        private void TagsExpander_Expanded(object sender, RoutedEventArgs e)
        {
            FacesExpander.IsExpanded = false;
            PlacesExpander.IsExpanded = false;
        }

        private void PlacesExpander_Expanded(object sender, RoutedEventArgs e)
        {
            TagsExpander.IsExpanded = false;
            FacesExpander.IsExpanded = false;
        }

        private void FacesExpander_Expanded(object sender, RoutedEventArgs e)
        {
            TagsExpander.IsExpanded = false;
            PlacesExpander.IsExpanded = false;
        }

        /// <summary>
        /// Expects sender to be an Expander placed directly in a Grid; anything else makes a cast
        /// throw. An expanded section's row becomes 1*, taking the remaining height, while a
        /// collapsed one shrinks to Auto.
        /// </summary>
        public void ExpanderGrow(object sender, RoutedEventArgs e)
        {
            var expander = (Expander) sender;
            var gridExpander = (Grid) expander.Parent;
            var expanderRow = Grid.GetRow(expander);
            RowDefinition rowExp = gridExpander.RowDefinitions[expanderRow];
            rowExp.Height = new GridLength(
                1, ((expander.IsExpanded)) ? GridUnitType.Star : GridUnitType.Auto);
        }

        private void TaggingMap_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Gives the view model the map control so it can work on the map directly.
            if (ViewModel != null) ViewModel.TaggingMap = TaggingMap;
        }

        private void PlaceAutoCompleteBoxInTag_OnTextChanged(object sender, RoutedEventArgs e)
        {
            // Searches only from three characters on: "ab" does nothing, while "abc" fills the
            // search drop-down from that text.
            if (sender != null)
                if (sender is AutoCompleteBox)
                    if (!String.IsNullOrEmpty(((AutoCompleteBox) sender).Text))
                        if (((AutoCompleteBox) sender).Text.Length > 2)
                            if (ViewModel != null)
                                ViewModel.FillSearchDropDownByKeywords(((AutoCompleteBox) sender).Text);
        }
    }
}
