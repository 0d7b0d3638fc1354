/*
 * Dialog content that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace SC_Cash.Views;

public partial class NotificationDialogView : UserControl
{
    public NotificationDialogView() => InitializeComponent();
}
