/*
 * Holds one labelled size choice: the given options are copied into Options in order, and each
 * change of the selected size invokes the supplied callback so the owner can react.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.ViewModels.Products;

public partial class SizePickViewModel : ObservableObject
{
	private readonly Action _changed;

	private readonly string _label;

	private readonly bool _isEditable;

	public ObservableCollection<ProductSize> Options { get; } = new ObservableCollection<ProductSize>();


	[global::CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
	private ProductSize selectedSize;

	public string Label => _label;

	public bool IsEditable => _isEditable;

	public SizePickViewModel(string label, IEnumerable<ProductSize> options, bool isEditable, Action changed)
	{
		_label = label;
		_isEditable = isEditable;
		_changed = changed;
		foreach (ProductSize item in options)
		{
			Options.Add(item);
		}
	}

	/// <summary>
	/// The generated SelectedSize setter calls this only when the new value differs from the old,
	/// so re-selecting the same size does not invoke the callback.
	/// </summary>
	partial void OnSelectedSizeChanged(ProductSize value)
	{
		_changed.Invoke();
	}
}
