/*
 * Code-behind that only loads the transaction details markup and declares no properties of its
 * own.
 */
using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using JalneVik.Application.DTOs;

namespace JalneVik.Desktop.Controls
{
    public partial class TransactionDetailsControl : UserControl
    {
        public TransactionDetailsControl()
        {
            InitializeComponent();
        }
    }
}
