/*
 * A WPF user control that MEF exports under the IInstagramView contract, so importers of that
 * interface receive it.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using LannoLia.DraraZo.Applications.Views;

namespace LannoLia.DraraZo.Presentation.Views {
	
	[Export(typeof(IInstagramView))]
	public partial class InstagramView : UserControl, IInstagramView {

		public InstagramView() {
			// Builds the control's visual content from its XAML markup.
			this.InitializeComponent();
		}
	}
}
