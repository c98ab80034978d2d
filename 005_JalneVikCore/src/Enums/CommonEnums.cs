/*
 * Declares small enums with no explicit values, so each member's number is its position from zero,
 * e.g. Box is 2; inserting or reordering members changes those numbers.
 */
namespace JalneVik.Core.Enums;

public enum Gender { Male, Female }
public enum UnitType { Piece, Kilogram, Box }
public enum PaymentMethod { Cash, Check }
public enum PaymentType { Cash, Debt }
public enum PromotionTarget { Retail, Wholesale, Both }
public enum PriceType { Retail, Wholesale }
public enum PromotionType { Percentage, FixedAmount }
public enum MovementType { In, Out, Adjustment, WriteOff, Return }
public enum InvoiceStatus { Completed, Suspended, Cancelled }
public enum PurchaseOrderStatus { Pending, Received, Cancelled, Deleted }
public enum ProductDeletionMode { Permanent, Archive }
