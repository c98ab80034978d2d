#pragma warning disable 219, 612, 618
#nullable disable

namespace JalneVik.Migrations
{
    partial class JalneVikDbContextModelSnapshot : global::Microsoft.EntityFrameworkCore.Infrastructure.ModelSnapshot
    {
        sealed partial class ForeignKeyConfigurator
        {
            /// <summary>
            /// Gives the entity two outgoing references: one through fe that is cleared when its
            /// target is deleted, and one through eP that blocks deleting its target. The second
            /// also gives the target the collection ck, which ConfigureSettingsNavigation later
            /// configures.
            /// </summary>
            internal void ConfigureOrderLinks(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                // Both navigation arguments are null, so the link exists only as the fe key
                // column. SetNull needs fe to be nullable, which holds because IsRequired is not
                // called. Deleting the target keeps this row and empties fe.
                ben.HasOne(
                        global::ModelNames.ol.fK(),
                        null
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.fe())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull);
                // Restrict without IsRequired, so eP may be null. A null eP blocks nothing. Only a
                // row holding a real value stops its target from being deleted.
                ben.HasOne(
                        global::ModelNames.ol.ex(),
                        global::ModelNames.ol.IL()
                    )
                    .WithMany(
                        global::ModelNames.ol.ck()
                    )
                    .HasForeignKey(global::ModelNames.ol.eP())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict);
                // Navigation configures an existing navigation and does not create one, so it
                // depends on the HasOne call above having already declared IL.
                ben.Navigation(global::ModelNames.ol.IL());
            }
            /// <summary>
            /// Ties the entity to two parents. The Db link is required and cascading, so deleting
            /// the parent deletes these rows. The Dc link is optional and sets no delete rule.
            /// </summary>
            internal void ConfigureItemOwnership(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                // IsRequired makes Db non-nullable, so every row points at an existing parent.
                // With Cascade, deleting that parent deletes every row in its Is collection, which
                // ConfigureUserNavigations configures.
                ben.HasOne(
                        global::ModelNames.ol.dE(),
                        global::ModelNames.ol.Iq()
                    )
                    .WithMany(
                        global::ModelNames.ol.Is()
                    )
                    .HasForeignKey(global::ModelNames.ol.Db())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
                // With no OnDelete, EF Core's default for an optional relationship applies rather
                // than a cascade, so deleting the Dc target does not delete these rows.
                ben.HasOne(
                        global::ModelNames.ol.dF(),
                        global::ModelNames.ol.IR()
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.Dc());
                // Both Navigation calls must follow the HasOne calls that declare Iq and IR.
                ben.Navigation(global::ModelNames.ol.Iq());
                ben.Navigation(global::ModelNames.ol.IR());
            }
            /// <summary>
            /// A single required link through fF. There is no navigation on this side, but the
            /// parent has the collection Jn, which ConfigureTrailNavigation configures.
            /// </summary>
            internal void ConfigureRequiredParent(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                // IsRequired plus Cascade leaves no orphan state. For example, a parent with three
                // rows in Jn takes all three with it when it is deleted.
                ben.HasOne(
                        global::ModelNames.ol.fl(),
                        null
                    )
                    .WithMany(
                        global::ModelNames.ol.Jn()
                    )
                    .HasForeignKey(global::ModelNames.ol.fF())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
            }
            /// <summary>
            /// Uses the same target, key and navigation as the Db link in ConfigureItemOwnership,
            /// but names the collection IT. The two are kept apart only by being applied to
            /// different entity builders.
            /// </summary>
            internal void ConfigureItemNavigation(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.HasOne(
                        global::ModelNames.ol.dE(),
                        global::ModelNames.ol.Iq()
                    )
                    .WithMany(
                        global::ModelNames.ol.IT()
                    )
                    .HasForeignKey(global::ModelNames.ol.Db())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
                ben.Navigation(global::ModelNames.ol.Iq());
            }
            /// <summary>
            /// Gives the entity five references. The Db link cascades. The other four restrict, so
            /// the target of fr, fy, fZ or fT cannot be deleted while a row here points at it,
            /// whereas deleting the Db parent removes the row outright.
            /// </summary>
            internal void ConfigureMultiParentLinks(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                // An optional restricting link with the navigation IJ on this side only. The
                // target gets no collection, and a null fr blocks nothing.
                ben.HasOne(
                        global::ModelNames.ol.fk(),
                        global::ModelNames.ol.IJ()
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.fr())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict);
                ben.HasOne(
                        global::ModelNames.ol.dE(),
                        global::ModelNames.ol.Iq()
                    )
                    .WithMany(
                        global::ModelNames.ol.Jq()
                    )
                    .HasForeignKey(global::ModelNames.ol.Db())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
                // This is the first of three links to the same target fL. Each has its own key
                // (fy, fZ, fT) and its own navigation (JT, Jt, JR), and these separate names keep
                // them three relationships instead of one. WithMany() with no argument gives the
                // target no collection, just as WithMany(null) does.
                ben.HasOne(
                        global::ModelNames.ol.fL(),
                        global::ModelNames.ol.JT()
                    )
                    .WithMany()
                    .HasForeignKey(global::ModelNames.ol.fy())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict);
                // Example: one row holds fy = 4 and another holds fZ = 4. Deleting target 4 is
                // refused through either link, so both references must be cleared or both rows
                // removed first.
                ben.HasOne(
                        global::ModelNames.ol.fL(),
                        global::ModelNames.ol.Jt()
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.fZ())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict);
                ben.HasOne(
                        global::ModelNames.ol.fL(),
                        global::ModelNames.ol.JR()
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.fT())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict);
                // These five calls need every navigation to be declared by the HasOne calls above.
                // Their order among themselves does not matter.
                ben.Navigation(global::ModelNames.ol.IJ());
                ben.Navigation(global::ModelNames.ol.Iq());
                ben.Navigation(global::ModelNames.ol.JR());
                ben.Navigation(global::ModelNames.ol.JT());
                ben.Navigation(global::ModelNames.ol.Jt());
            }
            /// <summary>
            /// A required cascading link into the parent's cO collection, plus an optional link
            /// through fM with no navigations that also cascades.
            /// </summary>
            internal void ConfigureSubscriptionLinks(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.HasOne(
                        global::ModelNames.ol.dE(),
                        global::ModelNames.ol.Iq()
                    )
                    .WithMany(
                        global::ModelNames.ol.cO()
                    )
                    .HasForeignKey(global::ModelNames.ol.Db())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
                // Cascade without IsRequired: a row with a null fM survives any deletion, while a
                // row with fM set is deleted along with its target. ConfigureAccountRelations and
                // ConfigureInvoiceLinks restrict the same key instead.
                ben.HasOne(
                        global::ModelNames.ol.fv(),
                        null
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.fM())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade);
                ben.Navigation(global::ModelNames.ol.Iq());
            }
            /// <summary>
            /// Two required links with opposite rules. Deleting the Ds parent is refused while rows
            /// here point at it, but deleting the cu target deletes those rows.
            /// </summary>
            internal void ConfigureAddressLinks(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                // Restrict with IsRequired means Ds is never null, so every row here always blocks
                // deleting its Ds parent. The rows must be removed or repointed first. cp is
                // configured in ConfigureProjectNavigations.
                ben.HasOne(
                        global::ModelNames.ol.di(),
                        global::ModelNames.ol.It()
                    )
                    .WithMany(
                        global::ModelNames.ol.cp()
                    )
                    .HasForeignKey(global::ModelNames.ol.Ds())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict)
                    .IsRequired();
                // A required cascade through cu. ConfigureShipmentLinks, ConfigurePaymentLinks and
                // ConfigureTicketLinks restrict deletion on the same key instead.
                ben.HasOne(
                        global::ModelNames.ol.dj(),
                        global::ModelNames.ol.Io()
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.cu())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
                ben.Navigation(global::ModelNames.ol.It());
                ben.Navigation(global::ModelNames.ol.Io());
            }
            /// <summary>
            /// A single required link through Dp into the parent's iJ collection, which
            /// ConfigureRoleNavigations configures. Deleting the parent deletes every row here that
            /// points at it.
            /// </summary>
            internal void ConfigureGroupMembership(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.HasOne(
                        global::ModelNames.ol.dG(),
                        global::ModelNames.ol.IU()
                    )
                    .WithMany(
                        global::ModelNames.ol.iJ()
                    )
                    .HasForeignKey(global::ModelNames.ol.Dp())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
                ben.Navigation(global::ModelNames.ol.IU());
            }
            /// <summary>
            /// Four outgoing links with mixed rules. A row is deleted when its Db or Dp parent is
            /// deleted. The Dc link is optional with no explicit rule. While fM is set, the row
            /// keeps that target from being deleted.
            /// </summary>
            internal void ConfigureAccountRelations(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                // Unlike ConfigureItemOwnership, this Db link gives the parent no collection. It
                // is reachable only through Iq on this side.
                ben.HasOne(
                        global::ModelNames.ol.dE(),
                        global::ModelNames.ol.Iq()
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.Db())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
                // Like the Dc link in ConfigureItemOwnership, this sets no OnDelete, so the
                // optional default applies rather than a cascade.
                ben.HasOne(
                        global::ModelNames.ol.dF(),
                        global::ModelNames.ol.IR()
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.Dc());
                // Uses the same key fM as ConfigureSubscriptionLinks, but here it restricts and
                // exposes JQ. A set fM blocks deleting its target instead of being deleted with
                // it.
                ben.HasOne(
                        global::ModelNames.ol.fv(),
                        global::ModelNames.ol.JQ()
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.fM())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict);
                // IQ is also the collection in ConfigureReviewLinks, where Fp is the HasOne
                // target. It is configured again in ConfigureRoleNavigations,
                // ConfigureRuleNavigation and ConfigureAlertNavigation.
                ben.HasOne(
                        global::ModelNames.ol.dG(),
                        global::ModelNames.ol.IU()
                    )
                    .WithMany(
                        global::ModelNames.ol.IQ()
                    )
                    .HasForeignKey(global::ModelNames.ol.Dp())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
                ben.Navigation(global::ModelNames.ol.Iq());
                ben.Navigation(global::ModelNames.ol.IR());
                ben.Navigation(global::ModelNames.ol.JQ());
                ben.Navigation(global::ModelNames.ol.IU());
            }
            /// <summary>
            /// Two optional restricting links. While the keys are set, rows here block deleting
            /// both the eP target and the Db parent.
            /// </summary>
            internal void ConfigureProfileLinks(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.HasOne(
                        global::ModelNames.ol.ex(),
                        global::ModelNames.ol.IL()
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.eP())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict);
                // Here Db is optional and restricting, while the same key is required and
                // cascading in several other methods. Deleting the Db parent is refused rather
                // than taking these rows with it.
                ben.HasOne(
                        global::ModelNames.ol.dE(),
                        global::ModelNames.ol.Iq()
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.Db())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict);
                ben.Navigation(global::ModelNames.ol.IL());
                ben.Navigation(global::ModelNames.ol.Iq());
            }
            /// <summary>
            /// A single optional link through eP with no navigations on either side. Deleting the
            /// target clears eP and keeps the row. ConfigureOrderLinks and ConfigureProfileLinks
            /// restrict the same key.
            /// </summary>
            internal void ConfigureOptionalLink(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.HasOne(
                        global::ModelNames.ol.ex(),
                        null
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.eP())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull);
            }
            /// <summary>
            /// A required cascading link through GP into the target's Jy collection, which
            /// ConfigureGroupNavigations configures.
            /// </summary>
            internal void ConfigureTagAssignments(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.HasOne(
                        global::ModelNames.ol.Gh(),
                        null
                    )
                    .WithMany(
                        global::ModelNames.ol.Jy()
                    )
                    .HasForeignKey(global::ModelNames.ol.GP())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
            }
            /// <summary>
            /// Two required links with opposite rules. The Db parent cannot be deleted while rows
            /// here exist, but deleting the gj target deletes the rows that point at it.
            /// </summary>
            internal void ConfigureOwnerRelations(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                // Required plus Restrict: every row always blocks deleting its Db parent, so the
                // row has to be deleted first.
                ben.HasOne(
                        global::ModelNames.ol.dE(),
                        null
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.Db())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict)
                    .IsRequired();
                // Feeds the jv collection that ConfigureLabelNavigation configures.
                ben.HasOne(
                        global::ModelNames.ol.gj(),
                        null
                    )
                    .WithMany(
                        global::ModelNames.ol.jv()
                    )
                    .HasForeignKey(global::ModelNames.ol.gI())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
            }
            /// <summary>
            /// Five links with no navigation on this side. Gf, cx, cy and Gq are optional and
            /// cleared on delete, so those targets can be deleted and the row survives with the key
            /// emptied. GO is required and restricting, so it always blocks deleting its target.
            /// </summary>
            internal void ConfigureAuditRelations(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.HasOne(
                        global::ModelNames.ol.GH(),
                        null
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.Gf())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull);
                ben.HasOne(
                        global::ModelNames.ol.db(),
                        null
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.cx())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull);
                ben.HasOne(
                        global::ModelNames.ol.dc(),
                        null
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.cy())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull);
                // This is the only required link here. Restrict means the GO target must outlive
                // every row here. ConfigureCommentLinks makes GO optional and clears it instead.
                ben.HasOne(
                        global::ModelNames.ol.GI(),
                        null
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.GO())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict)
                    .IsRequired();
                // Gq is cleared on delete here and in ConfigureVoteRelations, but it is required
                // and restricting in ConfigureSessionLinks.
                ben.HasOne(
                        global::ModelNames.ol.Gi(),
                        null
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.Gq())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull);
            }
            /// <summary>
            /// Deleting the Gm target removes its rows here, while deleting the Gl target only
            /// empties Gl.
            /// </summary>
            internal void ConfigureAttachmentLinks(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.HasOne(
                        global::ModelNames.ol.Gg(),
                        null
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.Gl())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull);
                // Feeds jN. ConfigureDocumentNavigations configures jN together with jn, jO and
                // jR, which are all collections fed by this same Gt/Gm link in the comment, vote
                // and bookmark methods.
                ben.HasOne(
                        global::ModelNames.ol.Gt(),
                        null
                    )
                    .WithMany(
                        global::ModelNames.ol.jN()
                    )
                    .HasForeignKey(global::ModelNames.ol.Gm())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
            }
            /// <summary>
            /// Deleting the Gm target deletes these rows. Deleting the GO target keeps them with GO
            /// emptied.
            /// </summary>
            internal void ConfigureCommentLinks(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.HasOne(
                        global::ModelNames.ol.Gt(),
                        null
                    )
                    .WithMany(
                        global::ModelNames.ol.jn()
                    )
                    .HasForeignKey(global::ModelNames.ol.Gm())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
                // GO is optional here, since IsRequired is not called, so SetNull can clear it.
                // ConfigureAuditRelations makes the same key required and restricting.
                ben.HasOne(
                        global::ModelNames.ol.GI(),
                        null
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.GO())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull);
            }
            /// <summary>
            /// Four links, and only Gm is required and cascading. Db, GP and Gq are optional and
            /// cleared when their targets are deleted, so a row outlives those targets.
            /// </summary>
            internal void ConfigureVoteRelations(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.HasOne(
                        global::ModelNames.ol.dE(),
                        null
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.Db())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull);
                // GP is cleared here, whereas ConfigureTagAssignments and ConfigureNoteRelations
                // make GP required and cascading.
                ben.HasOne(
                        global::ModelNames.ol.Gh(),
                        null
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.GP())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull);
                ben.HasOne(
                        global::ModelNames.ol.Gt(),
                        null
                    )
                    .WithMany(
                        global::ModelNames.ol.jO()
                    )
                    .HasForeignKey(global::ModelNames.ol.Gm())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
                ben.HasOne(
                        global::ModelNames.ol.Gi(),
                        null
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.Gq())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull);
            }
            /// <summary>
            /// A required restricting link through Db and a required cascading link through gN into
            /// jx, which ConfigureFolderNavigation configures.
            /// </summary>
            internal void ConfigureMediaLinks(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.HasOne(
                        global::ModelNames.ol.dE(),
                        null
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.Db())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict)
                    .IsRequired();
                // Example: a gN target with two rows in jx is deleted, so both rows are deleted.
                // Their Db parents are not touched.
                ben.HasOne(
                        global::ModelNames.ol.GV(),
                        null
                    )
                    .WithMany(
                        global::ModelNames.ol.jx()
                    )
                    .HasForeignKey(global::ModelNames.ol.gN())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
            }
            /// <summary>
            /// A single required cascade through Gm into jR. This side has no navigation.
            /// </summary>
            internal void ConfigureBookmarkLinks(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.HasOne(
                        global::ModelNames.ol.Gt(),
                        null
                    )
                    .WithMany(
                        global::ModelNames.ol.jR()
                    )
                    .HasForeignKey(global::ModelNames.ol.Gm())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
            }
            /// <summary>
            /// Deleting the GP target deletes the rows in its jr collection. Deleting the Db parent
            /// is refused while any such row exists.
            /// </summary>
            internal void ConfigureNoteRelations(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.HasOne(
                        global::ModelNames.ol.dE(),
                        null
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.Db())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict)
                    .IsRequired();
                ben.HasOne(
                        global::ModelNames.ol.Gh(),
                        null
                    )
                    .WithMany(
                        global::ModelNames.ol.jr()
                    )
                    .HasForeignKey(global::ModelNames.ol.GP())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
            }
            /// <summary>
            /// A single required cascade through FP into IQ. Example: a target with two rows here
            /// is deleted, so both rows are deleted.
            /// </summary>
            internal void ConfigureReviewLinks(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.HasOne(
                        global::ModelNames.ol.Fp(),
                        null
                    )
                    .WithMany(
                        global::ModelNames.ol.IQ()
                    )
                    .HasForeignKey(global::ModelNames.ol.FP())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
            }
            /// <summary>
            /// Three links. Db is required and cascading into cQ. fM is optional and restricting.
            /// cu is optional with the default rule and also feeds a collection named cQ, on the cu
            /// target.
            /// </summary>
            internal void ConfigureInvoiceLinks(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.HasOne(
                        global::ModelNames.ol.dE(),
                        global::ModelNames.ol.Iq()
                    )
                    .WithMany(
                        global::ModelNames.ol.cQ()
                    )
                    .HasForeignKey(global::ModelNames.ol.Db())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
                ben.HasOne(
                        global::ModelNames.ol.fv(),
                        null
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.fM())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict);
                // Here cu is optional and has no OnDelete, while other methods make cu required.
                // Deleting the cu target therefore does not delete these rows.
                ben.HasOne(
                        global::ModelNames.ol.dj(),
                        global::ModelNames.ol.Io()
                    )
                    .WithMany(
                        global::ModelNames.ol.cQ()
                    )
                    .HasForeignKey(global::ModelNames.ol.cu());
                ben.Navigation(global::ModelNames.ol.Iq());
                ben.Navigation(global::ModelNames.ol.Io());
            }
            /// <summary>
            /// A required cascade through Ds into FA, plus a required restriction through cu. Every
            /// row always blocks deleting its cu target.
            /// </summary>
            internal void ConfigureShipmentLinks(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                // ConfigureProjectNavigations configures cp, FA and dT together. Example: a Ds
                // parent has rows in both FA and cp. Deleting it is refused because of the
                // restricting cp rows, even though the FA rows alone would just be deleted.
                ben.HasOne(
                        global::ModelNames.ol.di(),
                        global::ModelNames.ol.It()
                    )
                    .WithMany(
                        global::ModelNames.ol.FA()
                    )
                    .HasForeignKey(global::ModelNames.ol.Ds())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
                ben.HasOne(
                        global::ModelNames.ol.dj(),
                        global::ModelNames.ol.Io()
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.cu())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict)
                    .IsRequired();
                ben.Navigation(global::ModelNames.ol.It());
                ben.Navigation(global::ModelNames.ol.Io());
            }
            /// <summary>
            /// Dp is optional and cleared. Ds is required and cascading into dT. cu is required and
            /// restricting.
            /// </summary>
            internal void ConfigurePaymentLinks(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                // ConfigureGroupMembership and ConfigureAccountRelations make Dp required and
                // cascading, but here a deleted target only empties Dp.
                ben.HasOne(
                        global::ModelNames.ol.dG(),
                        null
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.Dp())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.SetNull);
                ben.HasOne(
                        global::ModelNames.ol.di(),
                        global::ModelNames.ol.It()
                    )
                    .WithMany(
                        global::ModelNames.ol.dT()
                    )
                    .HasForeignKey(global::ModelNames.ol.Ds())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
                ben.HasOne(
                        global::ModelNames.ol.dj(),
                        global::ModelNames.ol.Io()
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.cu())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict)
                    .IsRequired();
                ben.Navigation(global::ModelNames.ol.It());
                ben.Navigation(global::ModelNames.ol.Io());
            }
            /// <summary>
            /// Five links with no navigations. Two point at FE through HA and Hb with different
            /// rules. Dp and dz are optional cascades, and Ds is a required cascade.
            /// </summary>
            internal void ConfigureReportRelations(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                // NoAction: the database does nothing to rows through HA. With SQLite foreign-key
                // enforcement on, the delete fails at the end of the statement if a row still
                // points at the deleted target through HA.
                ben.HasOne(
                        global::ModelNames.ol.FE(),
                        null
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.HA())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.NoAction);
                // Example: a row with HA = 5 and Hb = 5 is removed through the Hb cascade when
                // target 5 is deleted, so no HA reference remains. A row with HA = 5 and Hb = 7 is
                // not removed, and its HA reference to the deleted target is left behind.
                ben.HasOne(
                        global::ModelNames.ol.FE(),
                        null
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.Hb())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade);
                // Optional cascade: rows with a null Dp are untouched, and rows with Dp set are
                // deleted along with the target.
                ben.HasOne(
                        global::ModelNames.ol.dG(),
                        null
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.Dp())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade);
                ben.HasOne(
                        global::ModelNames.ol.di(),
                        null
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.Ds())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
                ben.HasOne(
                        global::ModelNames.ol.dV(),
                        null
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.dz())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade);
            }
            /// <summary>
            /// A single required restriction through cu with the navigation Io. Each row always
            /// blocks deleting its cu target.
            /// </summary>
            internal void ConfigureTicketLinks(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.HasOne(
                        global::ModelNames.ol.dj(),
                        global::ModelNames.ol.Io()
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.cu())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict)
                    .IsRequired();
                ben.Navigation(global::ModelNames.ol.Io());
            }
            /// <summary>
            /// Required and restricting: each row always blocks deleting its Gq target, whereas the
            /// audit and vote links clear Gq instead.
            /// </summary>
            internal void ConfigureSessionLinks(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.HasOne(
                        global::ModelNames.ol.Gi(),
                        null
                    )
                    .WithMany(
                        null
                    )
                    .HasForeignKey(global::ModelNames.ol.Gq())
                    .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict)
                    .IsRequired();
            }
            /// <summary>
            /// Navigation does not create jb, so the entity behind this builder must already have
            /// that navigation.
            /// </summary>
            internal void ConfigureTokenNavigation(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.Navigation(global::ModelNames.ol.jb());
            }
            internal void ConfigureLogNavigation(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.Navigation(global::ModelNames.ol.IW());
            }
            /// <summary>
            /// ck is the collection that ConfigureOrderLinks passes to WithMany, so that
            /// relationship must exist before this runs.
            /// </summary>
            internal void ConfigureSettingsNavigation(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                // The @ lets the keyword "is" be used as a member name. The name looked up is
                // still "is".
                ben.Navigation(global::ModelNames.ol.@is());
                ben.Navigation(global::ModelNames.ol.ck());
            }
            internal void ConfigureHistoryNavigation(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.Navigation(global::ModelNames.ol.ez());
                ben.Navigation(global::ModelNames.ol.cR());
                ben.Navigation(global::ModelNames.ol.cP());
            }
            internal void ConfigureFilterNavigation(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.Navigation(global::ModelNames.ol.Jg());
            }
            /// <summary>
            /// IQ is the collection declared through Dp in ConfigureAccountRelations and through FP
            /// in ConfigureReviewLinks.
            /// </summary>
            internal void ConfigureRuleNavigation(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.Navigation(global::ModelNames.ol.iy());
                ben.Navigation(global::ModelNames.ol.IQ());
                ben.Navigation(global::ModelNames.ol.Ir());
            }
            internal void ConfigureQuotaNavigation(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.Navigation(global::ModelNames.ol.Jj());
            }
            /// <summary>
            /// Is, cO, cQ, IT and Jq are the collections that the item, subscription, invoice and
            /// multi-parent methods feed through the same dE/Iq/Db link. Those methods must have
            /// run first.
            /// </summary>
            internal void ConfigureUserNavigations(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.Navigation(global::ModelNames.ol.Is());
                ben.Navigation(global::ModelNames.ol.cr());
                ben.Navigation(global::ModelNames.ol.il());
                ben.Navigation(global::ModelNames.ol.cO());
                ben.Navigation(global::ModelNames.ol.cQ());
                ben.Navigation(global::ModelNames.ol.IT());
                ben.Navigation(global::ModelNames.ol.Jq());
            }
            /// <summary>
            /// iJ comes from ConfigureGroupMembership and IQ from ConfigureAccountRelations, both
            /// through the Dp key.
            /// </summary>
            internal void ConfigureRoleNavigations(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.Navigation(global::ModelNames.ol.iJ());
                ben.Navigation(global::ModelNames.ol.IQ());
            }
            /// <summary>
            /// Jy comes from ConfigureTagAssignments and jr from ConfigureNoteRelations, both
            /// through GP.
            /// </summary>
            internal void ConfigureGroupNavigations(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.Navigation(global::ModelNames.ol.Jy());
                ben.Navigation(global::ModelNames.ol.jr());
            }
            internal void ConfigureLabelNavigation(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.Navigation(global::ModelNames.ol.jv());
            }
            /// <summary>
            /// These four collections are fed by the required cascading Gm link in the attachment,
            /// comment, vote and bookmark methods, so deleting one target removes all four sets of
            /// rows.
            /// </summary>
            internal void ConfigureDocumentNavigations(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.Navigation(global::ModelNames.ol.jN());
                ben.Navigation(global::ModelNames.ol.jn());
                ben.Navigation(global::ModelNames.ol.jO());
                ben.Navigation(global::ModelNames.ol.jR());
            }
            internal void ConfigureFolderNavigation(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.Navigation(global::ModelNames.ol.jx());
            }
            /// <summary>
            /// Jn is fed by the required cascading fF link in ConfigureRequiredParent.
            /// </summary>
            internal void ConfigureTrailNavigation(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.Navigation(global::ModelNames.ol.Jn());
            }
            internal void ConfigureAlertNavigation(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.Navigation(global::ModelNames.ol.IQ());
            }
            /// <summary>
            /// cp restricts deletion, while FA and dT cascade. Together they decide whether
            /// deleting a Ds parent succeeds.
            /// </summary>
            internal void ConfigureProjectNavigations(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.Navigation(global::ModelNames.ol.cp());
                ben.Navigation(global::ModelNames.ol.FA());
                ben.Navigation(global::ModelNames.ol.dT());
            }
            /// <summary>
            /// cQ here matches the collection fed by the optional cu link in ConfigureInvoiceLinks.
            /// </summary>
            internal void ConfigureCatalogNavigations(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ben)
            {
                ben.Navigation(global::ModelNames.ol.co());
                ben.Navigation(global::ModelNames.ol.cP());
                ben.Navigation(global::ModelNames.ol.cQ());
            }
        }
    }
}
#pragma warning restore 219, 612, 618
