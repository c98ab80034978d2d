using Avalonia.Media;
using JalneVik.Application.DTOs;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.ViewModels.ServiceOrders;
/// <summary>A service (or one of its options) as chosen on the order
/// form. An option without its own price falls back to the base price.</summary>
public sealed class OrderServiceOption
{
    public OrderServiceOption(ServiceItem service, ServiceOption? option)
    {
        // The service's id is used even when an option is chosen, so options of one service share
        // an Id.
        Id = service.Id;
        Name = option is null
            ? service.Name
            : service.Name + " — " + option.Name;
        // Only a null option price falls back, so an option priced at zero stays free.
        Price = option?.Price ?? service.Price;

        // Only an option brings parts. A part without a retail price counts as 0, and one without
        // a name shows as its product id.
        Parts = option is null
            ? []
            : option.Parts.Select(static p => new OrderOptionPart(
                ProductId: p.ProductId,
                Name: p.ProductName ?? $"#{p.ProductId}",
                Quantity: p.Quantity,
                Price: p.RetailPrice ?? 0m)).ToList();
    }

    public int Id { get; }

    public string Name { get; }

    public decimal Price { get; }

    public IReadOnlyList<OrderOptionPart> Parts { get; }

    public string Display => $"{Name} · {Price:#,0} {Tx.Currency}";
}

/// <summary>A product a service option drags into the order.</summary>
public sealed record OrderOptionPart(
    int ProductId,
    string Name,
    decimal Quantity,
    decimal Price);

/// <summary>A part as shown in the picker, carrying its stock so the
/// worker can see at a glance which ones are on the shelf.</summary>
public sealed record OrderPartOption(
    int Id,
    string Name,
    decimal Price,
    string Stock);

/// <summary>One step of a status journey, drawn in its own colour.</summary>
public sealed class OrderStageViewModel
{
    public OrderStageViewModel(OrderStatusOption option, bool isCurrent, bool isDone)
    {
        Option = option;
        IsCurrent = isCurrent;
        IsDone = isDone;
    }

    public OrderStatusOption Option { get; }

    public string Name => Option.Name;

    public bool IsCurrent { get; }

    public bool IsDone { get; }

    private static IBrush Tinted(OrderStatusOption option, byte alpha)
    {
        try
        {
            // If the colour text fails to parse, the step falls back to light grey. The given
            // alpha replaces the colour's own, so 0x26 is about 15% opacity and 0x66 is 40%.
            var colour = Avalonia.Media.Color.Parse(option.Color);
            return new SolidColorBrush(Avalonia.Media.Color.FromArgb(
                alpha, colour.R, colour.G, colour.B));
        }
        catch
        {
            return Brushes.LightGray;
        }
    }

    public IBrush Background =>
        IsCurrent ? Option.Brush : IsDone ? Tinted(Option, 0x26) : Brushes.White;

    public IBrush BorderBrush =>
        IsCurrent ? Option.Brush : IsDone ? Tinted(Option, 0x66) : new SolidColorBrush(
            Avalonia.Media.Color.Parse("#E2E8F0"));

    public IBrush Foreground =>
        IsCurrent ? Brushes.White : IsDone ? Option.Brush : new SolidColorBrush(
            Avalonia.Media.Color.Parse("#94A3B8"));

    public FontWeight Weight => IsCurrent ? FontWeight.Bold : FontWeight.SemiBold;
}

/// <summary>A terminal status, drawn as a closing button — green for
/// the primary one, red outline for the other — rather than a plain pill.</summary>
public sealed class OrderFinishAction
{
    public OrderFinishAction(OrderStatusOption option, bool isPrimary)
    {
        Option = option;
        IsPrimary = isPrimary;
    }

    public OrderStatusOption Option { get; }

    public string Name => Option.Name;

    public bool IsPrimary { get; }

    public IBrush Background => IsPrimary
        ? new SolidColorBrush(Avalonia.Media.Color.Parse("#059669"))
        : Brushes.Transparent;

    public IBrush Foreground => IsPrimary
        ? Brushes.White
        : new SolidColorBrush(Avalonia.Media.Color.Parse("#DC2626"));

    public IBrush BorderBrush => IsPrimary
        ? new SolidColorBrush(Avalonia.Media.Color.Parse("#059669"))
        : new SolidColorBrush(Avalonia.Media.Color.Parse("#FECACA"));
}

/// <summary>A run of device text plus the direction its letters read in:
/// right-to-left when it holds an Arabic character, left-to-right otherwise.</summary>
public sealed record AssetPart(string Text, FlowDirection Flow);

public sealed class ServiceOrderRowViewModel
{
    private readonly List<AssetPart> assetParts = [];

    public ServiceOrderRowViewModel(ServiceOrderListItemDto dto)
    {
        Id = dto.Id;
        Number = dto.OrderNumber.ToString();
        Customer = string.IsNullOrWhiteSpace(dto.CustomerName)
            ? Tx.Walkin : dto.CustomerName;
        Phone = dto.CustomerPhone ?? string.Empty;
        Asset = string.Join(Tx.AssetSeparator,
            new[] { dto.AssetTypeName, dto.AssetSummary }
                .Where(static e => !string.IsNullOrWhiteSpace(e)));

        // Split the type and the spec into their own runs, so each one
        // settles its own direction independently of its neighbours.
        var pieces = new List<string>();
        if (!string.IsNullOrWhiteSpace(dto.AssetTypeName))
            pieces.Add(dto.AssetTypeName);
        if (!string.IsNullOrWhiteSpace(dto.AssetSummary))
            pieces.AddRange(dto.AssetSummary.Split(
                Tx.AssetSeparator, StringSplitOptions.RemoveEmptyEntries));

        for (var i = 0; i < pieces.Count; i++)
        {
            // Separators go only between pieces, never first or last, and always read
            // right-to-left whatever their neighbours are.
            if (i > 0)
                assetParts.Add(new AssetPart(Tx.AssetSeparator, FlowDirection.RightToLeft));

            // One character from the U+0600–U+06FF block is enough to make the whole piece read
            // right-to-left, even if the rest is Latin or digits.
            var rtl = pieces[i].Any(static e => e is >= '\u0600' and <= '\u06FF');
            assetParts.Add(new AssetPart(
                pieces[i], rtl ? FlowDirection.RightToLeft : FlowDirection.LeftToRight));
        }
        StatusName = dto.StatusName;
        IsClosed = dto.IsClosed;
        IsRework = dto.IsRework;
        IsOverdue = dto.IsOverdue;
        Worker = dto.WorkerName ?? string.Empty;
        // The "#,0" format rounds to whole units, so 1234.6 shows as "1,235".
        TotalDisplay = $"{dto.Total:#,0} {Tx.Currency}";
        // CreatedAt is treated as UTC and shown in the viewer's own zone.
        var createdLocal = DateTime.SpecifyKind(dto.CreatedAt, DateTimeKind.Utc).ToLocalTime();
        // The invariant culture keeps the list format the same whatever the machine's culture is.
        When = createdLocal.ToString(Tx.ListDateFormat,
            System.Globalization.CultureInfo.InvariantCulture);

        try
        {
            // A status colour that fails to parse is drawn grey.
            StatusBrush = new SolidColorBrush(Avalonia.Media.Color.Parse(dto.StatusColor));
        }
        catch
        {
            StatusBrush = Brushes.Gray;
        }
    }

    public int Id { get; }

    public string Number { get; }

    public string Customer { get; }

    public string Phone { get; }

    public bool HasPhone => Phone.Length > 0;

    public string Asset { get; }

    public List<AssetPart> AssetParts => assetParts;

    public bool HasAsset => Asset.Length > 0;

    public string StatusName { get; }

    public bool IsClosed { get; }

    public bool IsRework { get; }

    public bool IsOverdue { get; }

    public string Worker { get; }

    public bool HasWorker => Worker.Length > 0;

    public string TotalDisplay { get; }

    public string When { get; }

    public IBrush StatusBrush { get; }
}

/// <summary>An entry of the order list's filter, optionally tied to a
/// status.</summary>
public sealed record OrderFilterOption(string Key, int? StatusId, string Name);
