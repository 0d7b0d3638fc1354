/*
 * Customer search view that forwards user actions to its view model. On load it runs LoadCommand,
 * and each key release in the search box runs CmbKundenKeyUpCommand. Double-clicking the result
 * list calls SetCustomer, then hides the list and clears the search text. Leaving the list with
 * the mouse hides it and clears the search text in the same way.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Contracts.ContentServices.CustomerBase;
using Contracts.Contents;
using CustomerBaseModule.Views.Interfaces;
using UserControl = System.Windows.Controls.UserControl;

namespace CustomerBaseModule.Views
{
    /// <summary>
    /// Interaction logic for CustomerBaseView.xaml
    /// </summary>
    public partial class CustomerBaseView : UserControl, ICustomerBaseView
    {
        public CustomerBaseView()
        {
            InitializeComponent();
            // With the conditional access, nothing runs when DataContext is not a
            // CustomerBaseViewModel.
            Loaded += (s, e) => (DataContext as ViewModels.CustomerBaseViewModel)?.LoadCommand.Execute(null);
        }

        public IViewModelFirst ViewModel
        {
            // Throws InvalidCastException if DataContext holds an object that is not an
            // ICustomerBaseViewModel.
            get => (ICustomerBaseViewModel) DataContext;
            set => DataContext = value;
        }

        private void Txt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking Tab as handled in the preview event stops it from moving focus out of the
            // text box.
            if(e.Key == Key.Tab)
                e.Handled = true;
        }

        private void DataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
			if (sender is not DataGrid grd) { return; }
		}

        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void TxtSearch_KeyUp(object sender, KeyEventArgs e)
        {
            (DataContext as ViewModels.CustomerBaseViewModel)?.CmbKundenKeyUpCommand.Execute(null);
        }

        private void CmbKundenTextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void LstKunden_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var vm = (ICustomerBaseViewModel)ViewModel;
            if (vm != null)
            {
                // The selection is applied before the list is hidden and the search text is
                // cleared.
                vm.SetCustomer();
                lstKunden.Visibility = Visibility.Hidden;
                CmbKunden.Text = string.Empty;
            }
        }

        private void LstKunden_OnMouseLeave(object sender, MouseEventArgs e)
        {
            lstKunden.Visibility = Visibility.Hidden;
            CmbKunden.Text = string.Empty;
        }
    }
}
