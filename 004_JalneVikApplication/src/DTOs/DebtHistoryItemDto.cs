using System;
using JalneVik.Core.Enums;

namespace JalneVik.Application.DTOs
{
    public class DebtHistoryItemDto
    {
        public int Id { get; set; } // DebtTransaction ID or Invoice ID
        public DateTime Date { get; set; }
        public string Type { get; set; } = string.Empty; // "Charge" or "Payment"
        public decimal Amount { get; set; }
        public decimal BalanceAfter { get; set; }
        public string Reference { get; set; } = string.Empty; // e.g. "Invoice #12" or "Debt Payment"
        public string? Notes { get; set; }
        public int? InvoiceId { get; set; }

        // Extra fields for Accordion/Installment details
        public bool IsPaid { get; set; } = false; // For Installments
        public bool IsVoided { get; set; } = false; // For Invoice Cancellation
        public PaymentMethod? PaymentMethod { get; set; } // To check if it is a REFUND
        public decimal PaidAmount { get; set; } // Of a charge: how much of it is paid
        public decimal RemainingAmount { get; set; }
        public string? SettlementStatus { get; set; } // Null where no settlement applies
        public string? Settles { get; set; } // Of a payment: which charges it settled
        public bool MovedDrawerCash { get; set; }
    }
}
