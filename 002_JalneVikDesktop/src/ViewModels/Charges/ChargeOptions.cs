using JalneVik.Core.Entities;

namespace JalneVik.Desktop.ViewModels.Charges;

/// <summary>A choice of how a charge's amount is given, with its text.</summary>
public sealed record ChargeModeOption(ChargeAmountMode Mode, string Label);

/// <summary>A choice of how a charge counts towards profit, with its text.</summary>
public sealed record ChargeProfitOption(ChargeProfitEffect Effect, string Label);
