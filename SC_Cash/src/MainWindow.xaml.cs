/*
 * Binds the view model as DataContext and forwards state changes to its command. On Loaded it
 * registers itself with the controller, passes the UI thread and initializes the view model.
 */
using System.Windows;
using Contracts.Controllers;
using SC_Cash.ViewModels;

namespace SC_Cash;

public partial class MainWindow : Window
{
    public MainWindow(MainWindowViewModel viewModel, IController appController)
    {
        InitializeComponent();
        DataContext = viewModel;
        StateChanged += (s, e) => viewModel.WindowStateChangedCommand.Execute(null);
        Loaded += (s, e) =>
        {
            appController.MainContext = this;
            viewModel.SetThread(Thread.CurrentThread);
            viewModel.Initialize();
        };
    }
}
