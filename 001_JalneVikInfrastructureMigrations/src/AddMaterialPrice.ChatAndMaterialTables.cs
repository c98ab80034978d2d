/*
 * Declares, for the AddMaterialPrice migration, the model shape of fourteen entities, each in its
 * own private helper that receives an EntityTypeBuilder. Each helper follows the same sequence: it
 * declares every property with its CLR type and column type, adds nullability, required and length
 * rules where given, then sets the key, any indexes and the table name. Every property name,
 * column type and table name comes from the matching Metadata class, so renaming a column means
 * changing that class rather than these calls. The helpers share no state and do not call each
 * other, so each one only needs a builder for the entity it describes.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Migrations;

namespace JalneVik.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class AddMaterialPrice : Migration
    {
        private void ConfigureChatMessage(EntityTypeBuilder e)
        {
            e.Property<int>(ChatMessageMetadata.Id).ValueGeneratedOnAdd().HasColumnType(ChatMessageMetadata.IdType);
            e.Property<DateTime>(ChatMessageMetadata.SentAt).HasColumnType(ChatMessageMetadata.SentAtType);
            // MessageText has a recorded limit of 500 but no IsRequired call, so the model lets it
            // be null. MessageType below is required, so a row can carry a type with no text.
            e.Property<string>(ChatMessageMetadata.MessageText).HasMaxLength(500).HasColumnType(ChatMessageMetadata.MessageTextType);
            e.Property<int>(ChatMessageMetadata.SenderId).HasColumnType(ChatMessageMetadata.SenderIdType);
            e.Property<int?>(ChatMessageMetadata.AttachmentId).HasColumnType(ChatMessageMetadata.AttachmentIdType);
            e.Property<string>(ChatMessageMetadata.MessageType).IsRequired().HasMaxLength(100).HasColumnType(ChatMessageMetadata.MessageTypeType);
            e.Property<int?>(ChatMessageMetadata.ParentMessageId).HasColumnType(ChatMessageMetadata.ParentMessageIdType);
            e.Property<string>(ChatMessageMetadata.Reaction).HasMaxLength(100).HasColumnType(ChatMessageMetadata.ReactionType);

            // Properties are declared before the key and indexes, so HasKey and HasIndex refer by
            // name to properties whose types are already set.
            e.HasKey(ChatMessageMetadata.Id);
            // Only SenderId and AttachmentId get indexes, and neither is unique, so many messages
            // may share a sender or an attachment. ParentMessageId is not indexed.
            e.HasIndex(ChatMessageMetadata.SenderId);
            e.HasIndex(ChatMessageMetadata.AttachmentId);
            e.ToTable(ChatMessageMetadata.TableName);
        }

        private void ConfigureConversationParticipant(EntityTypeBuilder e)
        {
            e.Property<int>(ConversationParticipantMetadata.Id).ValueGeneratedOnAdd().HasColumnType(ConversationParticipantMetadata.IdType);
            // SalaryPerHour, OvertimeRate, LateEntryRate, OvertimePay and TotalOvertimeRate are
            // all non-nullable decimals, so each row must hold a value for all five, even if it is
            // zero.
            e.Property<decimal>(ConversationParticipantMetadata.SalaryPerHour).HasColumnType(ConversationParticipantMetadata.SalaryPerHourType);
            e.Property<int?>(ConversationParticipantMetadata.MembershipId).HasColumnType(ConversationParticipantMetadata.MembershipIdType);
            e.Property<decimal>(ConversationParticipantMetadata.OvertimeRate).HasColumnType(ConversationParticipantMetadata.OvertimeRateType);
            e.Property<bool>(ConversationParticipantMetadata.IsActive).HasColumnType(ConversationParticipantMetadata.IsActiveType);
            // DisplayName is the only required text on a participant, with a recorded limit of 200
            // characters.
            e.Property<string>(ConversationParticipantMetadata.DisplayName).IsRequired().HasMaxLength(200).HasColumnType(ConversationParticipantMetadata.DisplayNameType);
            e.Property<int?>(ConversationParticipantMetadata.UserId).HasColumnType(ConversationParticipantMetadata.UserIdType);
            e.Property<decimal>(ConversationParticipantMetadata.LateEntryRate).HasColumnType(ConversationParticipantMetadata.LateEntryRateType);
            e.Property<int?>(ConversationParticipantMetadata.ProfessionId).HasColumnType(ConversationParticipantMetadata.ProfessionIdType);
            // RoleId is a plain int, unlike the int? links around it, so every participant must
            // carry a role while user, membership, profession and supervisor may be null.
            e.Property<int>(ConversationParticipantMetadata.RoleId).HasColumnType(ConversationParticipantMetadata.RoleIdType);
            e.Property<decimal>(ConversationParticipantMetadata.OvertimePay).HasColumnType(ConversationParticipantMetadata.OvertimePayType);
            e.Property<decimal>(ConversationParticipantMetadata.TotalOvertimeRate).HasColumnType(ConversationParticipantMetadata.TotalOvertimeRateType);
            e.Property<int?>(ConversationParticipantMetadata.SupervisorId).HasColumnType(ConversationParticipantMetadata.SupervisorIdType);

            // Each of the five id columns gets its own non-unique index, so several participants
            // may share a role, user, profession, membership or supervisor.
            e.HasKey(ConversationParticipantMetadata.Id);
            e.HasIndex(ConversationParticipantMetadata.MembershipId);
            e.HasIndex(ConversationParticipantMetadata.ProfessionId);
            e.HasIndex(ConversationParticipantMetadata.UserId);
            e.HasIndex(ConversationParticipantMetadata.RoleId);
            e.HasIndex(ConversationParticipantMetadata.SupervisorId);
            e.ToTable(ConversationParticipantMetadata.TableName);
        }

        /// <summary>
        /// Conversation shape: a required Title of up to 100 characters, an owning AppUserId that
        /// cannot be null, counters and several bool flags. Only the primary key is indexed.
        /// </summary>
        private void ConfigureConversation(EntityTypeBuilder e)
        {
            e.Property<int>(ConversationMetadata.Id).ValueGeneratedOnAdd().HasColumnType(ConversationMetadata.IdType);
            e.Property<string>(ConversationMetadata.Title).IsRequired().HasMaxLength(100).HasColumnType(ConversationMetadata.TitleType);
            e.Property<int>(ConversationMetadata.AppUserId).HasColumnType(ConversationMetadata.AppUserIdType);
            e.Property<int>(ConversationMetadata.TotalOvertime).HasColumnType(ConversationMetadata.TotalOvertimeType);
            e.Property<bool>(ConversationMetadata.IsArchived).HasColumnType(ConversationMetadata.IsArchivedType);
            e.Property<System.DateTime>(ConversationMetadata.CreatedAt).HasColumnType(ConversationMetadata.CreatedAtType);
            // The property name isStarted starts with a lower-case letter, unlike the other flags,
            // and is used exactly as the Metadata class spells it.
            e.Property<bool>(ConversationMetadata.isStarted).HasColumnType(ConversationMetadata.isStartedType);
            e.Property<bool>(ConversationMetadata.IsMuted).HasColumnType(ConversationMetadata.IsMutedType);
            // Description and AvatarPath get no HasMaxLength, so the model records no length for
            // them, and any limit comes only from the column type string.
            e.Property<string>(ConversationMetadata.Description).HasColumnType(ConversationMetadata.DescriptionType);
            e.Property<string>(ConversationMetadata.Topic).HasMaxLength(100).HasColumnType(ConversationMetadata.TopicType);
            // TotalOvertime and UnreadCount are non-nullable ints, so each conversation row must
            // hold a number for both.
            e.Property<int>(ConversationMetadata.UnreadCount).HasColumnType(ConversationMetadata.UnreadCountType);
            e.Property<string>(ConversationMetadata.AvatarPath).HasColumnType(ConversationMetadata.AvatarPathType);
            e.Property<bool>(ConversationMetadata.IsGroup).HasColumnType(ConversationMetadata.IsGroupType);

            e.HasKey(ConversationMetadata.Id);
            e.ToTable(ConversationMetadata.TableName);
        }
        
        /// <summary>
        /// One-time code shape: target phone, when the code was generated, several status flags,
        /// the code text and an attempt counter. No index is set beyond the key.
        /// </summary>
        private void ConfigureIdentityOtp(EntityTypeBuilder e)
        {
            e.Property<int>(IdentityOtpMetadata.Id).ValueGeneratedOnAdd().HasColumnType(IdentityOtpMetadata.IdType);
            // TargetPhoneNumber is required with a recorded limit of 9 characters. A 9-digit
            // number fits exactly, and a 10-character value is over the limit the model records.
            e.Property<string>(IdentityOtpMetadata.TargetPhoneNumber).IsRequired().HasMaxLength(9).HasColumnType(IdentityOtpMetadata.TargetPhoneNumberType);
            e.Property<DateTime>(IdentityOtpMetadata.GeneratedCodeTime).HasColumnType(IdentityOtpMetadata.GeneratedCodeTimeType);
            // CodeUseStatus, IsExpired, DeliveryStatus and VerificationStatus are separate
            // non-nullable bools, so every row holds a true or false for each of the four.
            e.Property<bool>(IdentityOtpMetadata.CodeUseStatus).HasColumnType(IdentityOtpMetadata.CodeUseStatusType);
            e.Property<bool>(IdentityOtpMetadata.IsExpired).HasColumnType(IdentityOtpMetadata.IsExpiredType);
            e.Property<bool>(IdentityOtpMetadata.DeliveryStatus).HasColumnType(IdentityOtpMetadata.DeliveryStatusType);
            e.Property<bool>(IdentityOtpMetadata.VerificationStatus).HasColumnType(IdentityOtpMetadata.VerificationStatusType);
            e.Property<string>(IdentityOtpMetadata.IdentityCode).IsRequired().HasMaxLength(100).HasColumnType(IdentityOtpMetadata.IdentityCodeType);
            // TotalAttempt is a non-nullable int, so a new code row must start with a count such
            // as 0.
            e.Property<int>(IdentityOtpMetadata.TotalAttempt).HasColumnType(IdentityOtpMetadata.TotalAttemptType);

            e.HasKey(IdentityOtpMetadata.Id);
            e.ToTable(IdentityOtpMetadata.TableName);
        }
        
        /// <summary>
        /// Profession shape: a required Name of up to 100 characters, creation time, a soft-delete
        /// flag, a fingerprint flag and a SortOrder integer. Name is not indexed and not unique.
        /// </summary>
        private void ConfigureIdentityProfession(EntityTypeBuilder e)
        {
            e.Property<int>(IdentityProfessionMetadata.Id).ValueGeneratedOnAdd().HasColumnType(IdentityProfessionMetadata.IdType);
            e.Property<DateTime>(IdentityProfessionMetadata.CreatedAt).HasColumnType(IdentityProfessionMetadata.CreatedAtType);
            e.Property<bool>(IdentityProfessionMetadata.IsDeleted).HasColumnType(IdentityProfessionMetadata.IsDeletedType);
            e.Property<bool>(IdentityProfessionMetadata.FingerprintReq).HasColumnType(IdentityProfessionMetadata.FingerprintReqType);
            e.Property<string>(IdentityProfessionMetadata.Name).IsRequired().HasMaxLength(100).HasColumnType(IdentityProfessionMetadata.NameType);
            e.Property<int>(IdentityProfessionMetadata.SortOrder).HasColumnType(IdentityProfessionMetadata.SortOrderType);

            e.HasKey(IdentityProfessionMetadata.Id);
            e.ToTable(IdentityProfessionMetadata.TableName);
        }
        
        /// <summary>
        /// User-to-profession assignment shape. UserId, CompanyId and ProfessionId are all
        /// non-nullable ints, so each row must name all three.
        /// </summary>
        private void ConfigureIdentityUserAssignment(EntityTypeBuilder e)
        {
            e.Property<int>(IdentityUserAssignmentMetadata.Id).ValueGeneratedOnAdd().HasColumnType(IdentityUserAssignmentMetadata.IdType);
            e.Property<int>(IdentityUserAssignmentMetadata.UserId).HasColumnType(IdentityUserAssignmentMetadata.UserIdType);
            e.Property<int>(IdentityUserAssignmentMetadata.CompanyId).HasColumnType(IdentityUserAssignmentMetadata.CompanyIdType);
            e.Property<int>(IdentityUserAssignmentMetadata.ProfessionId).HasColumnType(IdentityUserAssignmentMetadata.ProfessionIdType);

            e.HasKey(IdentityUserAssignmentMetadata.Id);
            // The unique index covers ProfessionId and UserId together, in that order. For
            // example, user 7 with profession 3 may appear once. User 7 with profession 4 is
            // allowed. A second row of user 7 with profession 3 is rejected, even when its
            // CompanyId differs, because CompanyId is not part of the index.
            e.HasIndex(IdentityUserAssignmentMetadata.ProfessionId, IdentityUserAssignmentMetadata.UserId).IsUnique();
            e.ToTable(IdentityUserAssignmentMetadata.TableName);
        }
        
        /// <summary>
        /// Inventory item shape: quantities stored as decimal so fractional amounts such as 2.5
        /// fit, tied to a material and a snapshot through two required int columns.
        /// </summary>
        private void ConfigureInventoryItem(EntityTypeBuilder e)
        {
            e.Property<int>(InventoryItemMetadata.Id).ValueGeneratedOnAdd().HasColumnType(InventoryItemMetadata.IdType);
            // QuantitySold, CurrentQuantity and QuantityPurchased are stored side by side. Nothing
            // in this model links them, so keeping CurrentQuantity consistent with the other two
            // is left to whatever writes the rows.
            e.Property<decimal>(InventoryItemMetadata.QuantitySold).HasColumnType(InventoryItemMetadata.QuantitySoldType);
            e.Property<decimal>(InventoryItemMetadata.CurrentQuantity).HasColumnType(InventoryItemMetadata.CurrentQuantityType);
            e.Property<int>(InventoryItemMetadata.MaterialId).HasColumnType(InventoryItemMetadata.MaterialIdType);
            e.Property<decimal>(InventoryItemMetadata.QuantityPurchased).HasColumnType(InventoryItemMetadata.QuantityPurchasedType);
            e.Property<int>(InventoryItemMetadata.SnapshotId).HasColumnType(InventoryItemMetadata.SnapshotIdType);

            // SnapshotId and MaterialId each get their own non-unique index, so one snapshot can
            // hold many items and one material can appear in many snapshots.
            e.HasKey(InventoryItemMetadata.Id);
            e.HasIndex(InventoryItemMetadata.SnapshotId);
            e.HasIndex(InventoryItemMetadata.MaterialId);
            e.ToTable(InventoryItemMetadata.TableName);
        }

        /// <summary>
        /// Material usage shape: how much of a material (decimal Quantity) was used on a work log.
        /// MaterialId and WorkLogId are both required and each is indexed on its own, without a
        /// uniqueness rule.
        /// </summary>
        private void ConfigureMaterialUsage(EntityTypeBuilder e)
        {
            e.Property<int>(MaterialUsageMetadata.Id).ValueGeneratedOnAdd().HasColumnType(MaterialUsageMetadata.IdType);
            e.Property<int>(MaterialUsageMetadata.MaterialId).HasColumnType(MaterialUsageMetadata.MaterialIdType);
            e.Property<decimal>(MaterialUsageMetadata.Quantity).HasColumnType(MaterialUsageMetadata.QuantityType);
            e.Property<int>(MaterialUsageMetadata.WorkLogId).HasColumnType(MaterialUsageMetadata.WorkLogIdType);

            e.HasKey(MaterialUsageMetadata.Id);
            e.HasIndex(MaterialUsageMetadata.MaterialId);
            e.HasIndex(MaterialUsageMetadata.WorkLogId);
            e.ToTable(MaterialUsageMetadata.TableName);
        }

        /// <summary>
        /// Purchase shape: an inventory item, total amount, date, buyer, paid flag and reference.
        /// </summary>
        private void ConfigureInventoryPurchase(EntityTypeBuilder e)
        {
            e.Property<int>(InventoryPurchaseMetadata.Id).ValueGeneratedOnAdd().HasColumnType(InventoryPurchaseMetadata.IdType);
            e.Property<int>(InventoryPurchaseMetadata.InventoryItemId).HasColumnType(InventoryPurchaseMetadata.InventoryItemIdType);
            e.Property<decimal>(InventoryPurchaseMetadata.PurchaseTotalAmount).HasColumnType(InventoryPurchaseMetadata.PurchaseTotalAmountType);
            e.Property<DateTime>(InventoryPurchaseMetadata.PurchaseDate).HasColumnType(InventoryPurchaseMetadata.PurchaseDateType);
            e.Property<int>(InventoryPurchaseMetadata.PurchasedByUserId).HasColumnType(InventoryPurchaseMetadata.PurchasedByUserIdType);
            e.Property<bool>(InventoryPurchaseMetadata.IsPaid).HasColumnType(InventoryPurchaseMetadata.IsPaidType);
            // Reference is required but has no recorded length, so only the column type string
            // bounds it.
            e.Property<string>(InventoryPurchaseMetadata.Reference).IsRequired().HasColumnType(InventoryPurchaseMetadata.ReferenceType);

            e.HasKey(InventoryPurchaseMetadata.Id);
            // PurchaseDate is indexed along with the two id columns, and none of these indexes is
            // unique, so several purchases may share a date, an item or a buyer.
            e.HasIndex(InventoryPurchaseMetadata.PurchaseDate);
            e.HasIndex(InventoryPurchaseMetadata.InventoryItemId);
            e.HasIndex(InventoryPurchaseMetadata.PurchasedByUserId);
            e.ToTable(InventoryPurchaseMetadata.TableName);
        }
        
        /// <summary>
        /// Category shape: HexColor, Icon and Name are all required strings with no recorded
        /// length.
        /// </summary>
        private void ConfigureMaterialCategory(EntityTypeBuilder e)
        {
            e.Property<int>(MaterialCategoryMetadata.Id).ValueGeneratedOnAdd().HasColumnType(MaterialCategoryMetadata.IdType);
            e.Property<string>(MaterialCategoryMetadata.HexColor).IsRequired().HasColumnType(MaterialCategoryMetadata.HexColorType);
            e.Property<string>(MaterialCategoryMetadata.Icon).IsRequired().HasColumnType(MaterialCategoryMetadata.IconType);
            e.Property<string>(MaterialCategoryMetadata.Name).IsRequired().HasColumnType(MaterialCategoryMetadata.NameType);

            e.HasKey(MaterialCategoryMetadata.Id);
            // Icon carries a unique index while Name does not. Two categories named alike are
            // allowed, but a second category with the same Icon value is rejected.
            e.HasIndex(MaterialCategoryMetadata.Icon).IsUnique();
            e.ToTable(MaterialCategoryMetadata.TableName);
        }

        /// <summary>
        /// Price record shape: a material's price at a moment, the date it applies to, the snapshot
        /// it belongs to and optional notes, reference and recorder.
        /// </summary>
        private void ConfigureMaterialPrice(EntityTypeBuilder e)
        {
            e.Property<int>(MaterialPriceMetadata.Id).ValueGeneratedOnAdd().HasColumnType(MaterialPriceMetadata.IdType);
            e.Property<DateTime>(MaterialPriceMetadata.PriceDate).HasColumnType(MaterialPriceMetadata.PriceDateType);
            // Notes is capped at 500 characters and Reference at 100. Neither is required.
            e.Property<string>(MaterialPriceMetadata.Notes).HasMaxLength(500).HasColumnType(MaterialPriceMetadata.NotesType);
            e.Property<int>(MaterialPriceMetadata.MaterialId).HasColumnType(MaterialPriceMetadata.MaterialIdType);
            e.Property<int>(MaterialPriceMetadata.SnapshotId).HasColumnType(MaterialPriceMetadata.SnapshotIdType);
            // PriceAtMoment is a non-nullable decimal, so each row stores a concrete price.
            e.Property<decimal>(MaterialPriceMetadata.PriceAtMoment).HasColumnType(MaterialPriceMetadata.PriceAtMomentType);
            e.Property<string>(MaterialPriceMetadata.Reference).HasMaxLength(100).HasColumnType(MaterialPriceMetadata.ReferenceType);
            // RecordedBy is int?, so a price can be stored without naming who recorded it.
            // MaterialId and SnapshotId are plain ints and must be set.
            e.Property<int?>(MaterialPriceMetadata.RecordedBy).HasColumnType(MaterialPriceMetadata.RecordedByType);

            e.HasKey(MaterialPriceMetadata.Id);
            // Only MaterialId is indexed, so lookups by material use the index while SnapshotId
            // and PriceDate do not.
            e.HasIndex(MaterialPriceMetadata.MaterialId);
            e.ToTable(MaterialPriceMetadata.TableName);
        }

        /// <summary>
        /// Expense shape: amounts as decimals, a required payee in PaidToUser and RefId, and
        /// optional expense type, app user, source and approver.
        /// </summary>
        private void ConfigureExpenses(EntityTypeBuilder e)
        {
            e.Property<int>(ExpenseMetadata.Id).ValueGeneratedOnAdd().HasColumnType(ExpenseMetadata.IdType);
            e.Property<DateTime>(ExpenseMetadata.PaidAt).HasColumnType(ExpenseMetadata.PaidAtType);
            e.Property<string>(ExpenseMetadata.CreatedAt).HasColumnType(ExpenseMetadata.CreatedAtType);
            e.Property<int?>(ExpenseMetadata.ExpenseType).HasColumnType(ExpenseMetadata.ExpenseTypeType);
            e.Property<decimal>(ExpenseMetadata.Total).HasColumnType(ExpenseMetadata.TotalType);
            e.Property<int>(ExpenseMetadata.PaidToUser).HasColumnType(ExpenseMetadata.PaidToUserType);
            e.Property<int?>(ExpenseMetadata.AppUserId).HasColumnType(ExpenseMetadata.AppUserIdType);
            e.Property<string>(ExpenseMetadata.Reference).HasColumnType(ExpenseMetadata.ReferenceType);
            e.Property<int>(ExpenseMetadata.RefId).HasColumnType(ExpenseMetadata.RefIdType);
            e.Property<int?>(ExpenseMetadata.PaidFrom).HasColumnType(ExpenseMetadata.PaidFromType);
            // Amount, PaidAmount and Total are three separate non-nullable decimals. No rule here
            // ties them together, so any relation between them is kept by the code that writes
            // them.
            e.Property<decimal>(ExpenseMetadata.Amount).HasColumnType(ExpenseMetadata.AmountType);
            e.Property<decimal>(ExpenseMetadata.PaidAmount).HasColumnType(ExpenseMetadata.PaidAmountType);
            e.Property<int?>(ExpenseMetadata.ApprovedBy).HasColumnType(ExpenseMetadata.ApprovedByType);

            e.HasKey(ExpenseMetadata.Id);

            // Five single-column, non-unique indexes cover PaidAt, PaidToUser, AppUserId, RefId
            // and PaidFrom. ApprovedBy and ExpenseType are not indexed.
            e.HasIndex(ExpenseMetadata.PaidAt);
            e.HasIndex(ExpenseMetadata.PaidToUser);
            e.HasIndex(ExpenseMetadata.AppUserId);
            e.HasIndex(ExpenseMetadata.RefId);
            e.HasIndex(ExpenseMetadata.PaidFrom);
            e.ToTable(ExpenseMetadata.TableName);
        }

        /// <summary>
        /// Company shape: contact, address, bank, tax and display fields. Name is the only required
        /// string, and none of the strings has a recorded length.
        /// </summary>
        private void ConfigureCompanyProfile(EntityTypeBuilder e)
        {
            e.Property<int>(CompanyProfileMetadata.Id).ValueGeneratedOnAdd().HasColumnType(CompanyProfileMetadata.IdType);
            e.Property<string>(CompanyProfileMetadata.Address).HasColumnType(CompanyProfileMetadata.AddressType);
            e.Property<string>(CompanyProfileMetadata.BankAccount).HasColumnType(CompanyProfileMetadata.BankAccountType);
            e.Property<string>(CompanyProfileMetadata.BankName).HasColumnType(CompanyProfileMetadata.BankNameType);
            e.Property<string>(CompanyProfileMetadata.City).HasColumnType(CompanyProfileMetadata.CityType);
            e.Property<string>(CompanyProfileMetadata.ContactPerson).HasColumnType(CompanyProfileMetadata.ContactPersonType);
            e.Property<string>(CompanyProfileMetadata.Country).HasColumnType(CompanyProfileMetadata.CountryType);
            e.Property<string>(CompanyProfileMetadata.Email).HasColumnType(CompanyProfileMetadata.EmailType);
            e.Property<string>(CompanyProfileMetadata.Fax).HasColumnType(CompanyProfileMetadata.FaxType);
            e.Property<string>(CompanyProfileMetadata.LogoPath).HasColumnType(CompanyProfileMetadata.LogoPathType);
            // CreatedAt, DisplayOrder, IsDeleted and VatRate are non-nullable value types, so
            // every company row holds a creation time, an order number, a deletion flag and a
            // decimal VAT rate.
            e.Property<DateTime>(CompanyProfileMetadata.CreatedAt).HasColumnType(CompanyProfileMetadata.CreatedAtType);
            e.Property<string>(CompanyProfileMetadata.Currency).HasColumnType(CompanyProfileMetadata.CurrencyType);
            e.Property<int>(CompanyProfileMetadata.DisplayOrder).HasColumnType(CompanyProfileMetadata.DisplayOrderType);
            e.Property<bool>(CompanyProfileMetadata.IsDeleted).HasColumnType(CompanyProfileMetadata.IsDeletedType);
            e.Property<string>(CompanyProfileMetadata.Name).IsRequired().HasColumnType(CompanyProfileMetadata.NameType);
            e.Property<string>(CompanyProfileMetadata.Notes).HasColumnType(CompanyProfileMetadata.NotesType);
            e.Property<string>(CompanyProfileMetadata.Phone).HasColumnType(CompanyProfileMetadata.PhoneType);
            e.Property<string>(CompanyProfileMetadata.PostalCode).HasColumnType(CompanyProfileMetadata.PostalCodeType);
            e.Property<string>(CompanyProfileMetadata.Region).HasColumnType(CompanyProfileMetadata.RegionType);
            e.Property<string>(CompanyProfileMetadata.TaxNumber).HasColumnType(CompanyProfileMetadata.TaxNumberType);
            e.Property<string>(CompanyProfileMetadata.Website).HasColumnType(CompanyProfileMetadata.WebsiteType);
            e.Property<decimal>(CompanyProfileMetadata.VatRate).HasColumnType(CompanyProfileMetadata.VatRateType);

            e.HasKey(CompanyProfileMetadata.Id);
            // Name has a plain index that is not unique, so two companies may share a name.
            e.HasIndex(CompanyProfileMetadata.Name);
            e.ToTable(CompanyProfileMetadata.TableName);
        }

        /// <summary>
        /// Work log shape: a dated entry for a company, created by a user, with hours as a whole
        /// int and a decimal total amount.
        /// </summary>
        private void ConfigureWorkLog(EntityTypeBuilder e)
        {
            e.Property<int>(WorkLogMetadata.Id).ValueGeneratedOnAdd().HasColumnType(WorkLogMetadata.IdType);
            e.Property<DateTime>(WorkLogMetadata.LogDate).HasColumnType(WorkLogMetadata.LogDateType);
            // IsSalaryPaid and IsPaid are declared as two separate non-nullable bools.
            e.Property<bool>(WorkLogMetadata.IsSalaryPaid).HasColumnType(WorkLogMetadata.IsPaidType);
            e.Property<bool>(WorkLogMetadata.IsPaid).HasColumnType(WorkLogMetadata.IsPaidType);
            e.Property<string>(WorkLogMetadata.ReferenceNo).HasColumnType(WorkLogMetadata.ReferenceNoType);
            e.Property<int>(WorkLogMetadata.CompanyId).HasColumnType(WorkLogMetadata.CompanyIdType);
            e.Property<int>(WorkLogMetadata.CreatedBy).HasColumnType(WorkLogMetadata.CreatedByType);
            e.Property<decimal>(WorkLogMetadata.TotalAmount).HasColumnType(WorkLogMetadata.TotalAmountType);
            // HoursWorked is an int, so a value such as 7.5 hours cannot be stored here as it
            // stands.
            e.Property<int>(WorkLogMetadata.HoursWorked).HasColumnType(WorkLogMetadata.HoursWorkedType);

            e.HasKey(WorkLogMetadata.Id);
            // LogDate, CompanyId and CreatedBy each get a non-unique index, so many logs may share
            // a date, a company or a creator.
            e.HasIndex(WorkLogMetadata.LogDate);
            e.HasIndex(WorkLogMetadata.CompanyId);
            e.HasIndex(WorkLogMetadata.CreatedBy);
            e.ToTable(WorkLogMetadata.TableName);
        }
    }
}
