/*
 * Shows the details of one cash drawer session. The host supplies the session entity, its summary
 * DTO and a close command through styled properties, and the markup loaded in the constructor
 * renders them. No default value is registered, so each property reads null until the host sets
 * it, even though its type is declared non-nullable.
 */
using Avalonia;
using Avalonia.Controls;
using JalneVik.Core.Entities;
using JalneVik.Application.DTOs;
using System.Windows.Input;

namespace JalneVik.Desktop.Controls;

public partial class CashDrawerSessionDetailsControl : UserControl
{
    public static readonly StyledProperty<CashDrawerSession> SessionProperty =
        AvaloniaProperty.Register<CashDrawerSessionDetailsControl, CashDrawerSession>(nameof(Session));

    public static readonly StyledProperty<CashDrawerSessionSummaryDto> SummaryProperty =
        AvaloniaProperty.Register<CashDrawerSessionDetailsControl, CashDrawerSessionSummaryDto>(nameof(Summary));

    public static readonly StyledProperty<ICommand> CloseCommandProperty =
        AvaloniaProperty.Register<CashDrawerSessionDetailsControl, ICommand>(nameof(CloseCommand));

    public CashDrawerSession Session
    {
        get => GetValue(SessionProperty);
        set => SetValue(SessionProperty, value);
    }

    public CashDrawerSessionSummaryDto Summary
    {
        get => GetValue(SummaryProperty);
        set => SetValue(SummaryProperty, value);
    }

    public ICommand CloseCommand
    {
        get => GetValue(CloseCommandProperty);
        set => SetValue(CloseCommandProperty, value);
    }

    /// <summary>
    /// InitializeComponent loads the markup, so it must run before any bound content exists.
    /// </summary>
    public CashDrawerSessionDetailsControl()
    {
        InitializeComponent();
    }
}
