using JalneVik.Core.Exceptions;

namespace JalneVik.Application.Services;

/// <summary>خطأ قواعد العمل (مثل عدم كفاية الكمية).</summary>
public class BusinessRuleException : InvalidOperationException, IUserMessage
{
    /// <summary>
    /// Existing InvalidOperationException handlers still catch this.
    /// </summary>
    public BusinessRuleException(string message) : base(message) { }
}

/// <summary>محاولة عملية لا يملك المستخدم الحالي صلاحيتها.</summary>
public class PermissionDeniedException : UnauthorizedAccessException, IUserMessage
{
    /// <summary>
    /// Existing UnauthorizedAccessException handlers still catch this.
    /// </summary>
    public PermissionDeniedException(string message) : base(message) { }
}
