/*
 * Code-behind for the search panel: a tag picked in the auto-complete box goes as a search term to
 * the view model taken from the DataContext, and the tags, places and faces expanders act as an
 * accordion. Each expander's Expanded handler collapses the other two, and ExpanderGrow resizes
 * the expander's grid row so an open section fills the free space while a closed one shrinks to
 * its header.
 */
namespace LannoLia.DraraZo.Presentation.Views;

using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Waf.Applications;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LannoLia.DraraZo.Applications.Views;

using TextBox = System.Windows.Controls.TextBox;

[Export(typeof(ISearchView))]
public partial class SearchView : ISearchView
{
    /// <summary>
    /// Null when DataContext is unset or holds another type, which is why callers check it before
    /// use.
    /// </summary>
    private Applications.ViewModels.SearchViewModel? ViewModel
    {
        get
        {
            return this.DataContext as Applications.ViewModels.SearchViewModel;
        }
    }

    public SearchView()
    {
        this.InitializeComponent();
    }

    private void TagGrid_OnMouseUp(object sender, MouseButtonEventArgs e)
    {
        
    }

    private void PART_ScrollViewer_OnScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        
    }

    /// <summary>
    /// A tag picked by its name in the search box becomes a term of the search.
    /// </summary>
    private void SearchAutoCompleteBoxInTag_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (this.ViewModel != null)
        {
            this.ViewModel.AddTerm(this.SearchAutoCompleteBoxInTag.SelectedItem as string);
        }
    }

    private void TagsExpander_Expanded(object sender, RoutedEventArgs e)
    {
        // Closing the other two sections keeps at most one open after any of the three expanded
        // handlers runs.
        this.FacesExpander.IsExpanded = false;
        this.PlacesExpander.IsExpanded = false;
    }

    private void PlacesExpander_Expanded(object sender, RoutedEventArgs e)
    {
        this.TagsExpander.IsExpanded = false;
        this.FacesExpander.IsExpanded = false;
    }

    private void FacesExpander_Expanded(object sender, RoutedEventArgs e)
    {
        this.TagsExpander.IsExpanded = false;
        this.PlacesExpander.IsExpanded = false;
    }

    public void ExpanderGrow(object sender, RoutedEventArgs e)
    {
        //Code to make the Rows grow and shrink in size
        var expander = (Expander)sender;
        // Requires the expander to sit directly in a Grid, since any other parent makes this cast
        // throw; Grid.GetRow gives 0 for an expander with no row set.
        var g = (Grid)expander.Parent;
        var index = Grid.GetRow(expander);
        var rd = g.RowDefinitions[index];
        // Expanded rows get a star share of the leftover height and collapsed rows fall back to
        // Auto, their header's height, so one open section among collapsed ones takes all
        // remaining space.
        rd.Height = new GridLength(1, expander.IsExpanded ? GridUnitType.Star :
            GridUnitType.Auto);
    }
}
