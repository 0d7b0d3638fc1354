/*
 * Code-behind for the language settings control. It builds its markup and keeps the assigned view
 * model in DataContext, returning it as ILanguageViewModel when read.
 */
#nullable enable
using System.Windows.Controls;
using SettingsModule.Interfaces;
using Contracts.Contents;

namespace SettingsModule.Views
{
    /// <summary>
    /// UserControl for Language-Settings
    /// </summary>
    public partial class LanguageView : UserControl, ILanguageView
    {
        public LanguageView()
        {
            InitializeComponent();
        }

        public IViewModelFirst ViewModel
        {
            get => (ILanguageViewModel)DataContext;
            set => DataContext = value;
        }
    }
}
