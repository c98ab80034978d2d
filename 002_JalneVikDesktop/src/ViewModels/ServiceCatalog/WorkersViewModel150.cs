/*
 * Lets the user list, add, edit and delete workers through the shared managed-catalog base.
 * WorkerRowViewModel wraps one Worker as an editable row with display helpers and turns it back
 * into an entity with ToEntity, which saving and copying both go through. WorkersViewModel loads
 * rows from the catalog service and sends saves and deletes there, checking commission settings
 * after the base checks.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using JalneVik.Desktop.ViewModels.Catalog;

namespace JalneVik.Desktop.ViewModels.ServiceCatalog;

/// <summary>Editable row for one worker.</summary>
public partial class WorkerRowViewModel : ObservableObject, ICatalogRow
{
    private int _id;
    /// <summary>
    /// Kept only so that ToEntity writes the user link back; the row offers no way to edit it.
    /// </summary>
    private readonly int? _userId;
    private readonly CommissionEditor _commission;

    [ObservableProperty] private string _name = string.Empty;
    [ObservableProperty] private string _phone = string.Empty;
    [ObservableProperty] private bool _isActive = true;

    /// <summary>
    /// With no source the row has Id 0, so it counts as new, and it starts active with no
    /// commission and a value of zero.
    /// </summary>
    public WorkerRowViewModel(Worker? source = null)
    {
        _commission = new CommissionEditor(source?.CommissionType ?? CommissionType.None,
            source?.CommissionValue ?? 0m);
        if (source is null) return;

        Id = source.Id;
        _userId = source.UserId;
        Name = source.Name;
        Phone = source.Phone ?? string.Empty;
        IsActive = source.IsActive;
    }

    public int Id { get => _id; set => _id = value; }
    public bool IsNew => Id == 0;
    public int? UserId => _userId;
    public CommissionEditor Commission => _commission;
    /// <summary>
    /// Only non-blank parts are joined, so a worker with no phone and no commission summary gets an
    /// empty Summary and HasSummary is false.
    /// </summary>
    public string Summary => string.Join("WorkerRowViewModel.Text.000021",
        new[] { Phone, Commission.Summary }.Where(part => !string.IsNullOrWhiteSpace(part)));
    public bool HasSummary => Summary.Length > 0;
    public string PhoneDisplay => string.IsNullOrWhiteSpace(Phone) ? "WorkerRowViewModel.Text.000022" : Phone;
    public string CommissionDisplay => Commission.Summary.Length > 0 ? Commission.Summary : "WorkerRowViewModel.Text.000022";

    /// <summary>
    /// The name is trimmed and a null name becomes empty; the phone is passed through as typed.
    /// </summary>
    public Worker ToEntity() => new()
    {
        Id = Id, Name = (Name ?? string.Empty).Trim(), Phone = Phone,
        UserId = UserId, CommissionType = Commission.Type,
        CommissionValue = Commission.Value, IsActive = IsActive
    };
}

/// <summary>List-detail management of workers.</summary>
public class WorkersViewModel : ManagedCatalogViewModel<WorkerRowViewModel>
{
    protected override string TitleKey => "Users";
    protected override string AddKey   => "Add";
    protected override string EditKey  => "Update";
    public IReadOnlyList<string> CommissionTypes => CommissionEditor.TypeOptions;

    protected override async Task<IEnumerable<WorkerRowViewModel>> FetchAsync()
    {
        var workers = await Service.GetWorkersAsync(true);
        return workers.Select(w => new WorkerRowViewModel(w)).ToList();
    }

    protected override WorkerRowViewModel NewRow() => new();

    /// <summary>
    /// The copy goes through ToEntity and back, so its name is already trimmed and it keeps the
    /// same id and user link.
    /// </summary>
    protected override WorkerRowViewModel CopyOf(WorkerRowViewModel row) => new(row.ToEntity());

    protected override int IdOf(WorkerRowViewModel row) => row.Id;

    protected override Task SaveAsync(WorkerRowViewModel row) => Service.SaveWorkerAsync(row.ToEntity());

    protected override Task<CatalogDeleteResult> DeleteAsync(WorkerRowViewModel row) => Service.DeleteWorkerAsync(row.Id);

    /// <summary>
    /// Any non-null base message wins; otherwise the result is whatever the commission check
    /// returns.
    /// </summary>
    protected override string? Validate(WorkerRowViewModel row) => base.Validate(row) ?? row.Commission.Problem();
}
