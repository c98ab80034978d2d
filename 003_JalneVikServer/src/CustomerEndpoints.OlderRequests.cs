/*
 * Holds the request and response records for paged customer lists, recording a customer payment
 * and voiding one; as records they compare by value and do no checks of their own.
 */
using Microsoft.AspNetCore.Mvc;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using System.Collections.Generic;

namespace JalneVik.Server
{
    // Request models
    internal record PagedCustomersRequest(
        string? Search,
        string? StatusFilter,
        string? DebtFilter,
        List<(string Property, bool IsAsc)>? Sorts,
        int Page,
        int PageSize);

    internal record PagedCustomersResponse(
        IEnumerable<Customer> Items, int TotalCount);

    /// <summary>
    /// UserId is 1 unless the caller passes another value.
    /// </summary>
    internal record RecordCustomerPaymentRequest(
        decimal Amount, string? Notes, int UserId = 1);

    /// <summary>
    /// CurrentSessionId is nullable, so a void may carry no session.
    /// </summary>
    internal record VoidCustomerPaymentRequest(
        int PaymentId, int UserId, string? Reason, int? CurrentSessionId);
}
