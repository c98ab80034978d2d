/*
 * Code-behind for the user profile panel, with visuals defined in paired markup.
 */
using Avalonia.Controls;

namespace JalneVik.Desktop.Views.Users;

public partial class UserProfileControl : UserControl
{
    public UserProfileControl()
    {
        InitializeComponent();
    }
}
