#pragma warning disable CS1591

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

namespace JalneVik.Infrastructure.Migrations;

public partial class ReturnProfitEffect : Migration
{
    private sealed partial class A
    {
        internal void aV(
            Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba
        )
        {
            ba.HasOne(lc.ol.dE(), null)
                .WithMany((string)null)
                .HasForeignKey([lc.ol.Db()])
                .OnDelete(DeleteBehavior.Restrict)
                .IsRequired();
            ba.HasOne(lc.ol.GV(), null)
                .WithMany(lc.ol.jx())
                .HasForeignKey([lc.ol.gN()])
                .OnDelete(DeleteBehavior.Cascade)
                .IsRequired();
        }

        internal void av(
            Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba
        )
        {
            ba.HasOne(lc.ol.Gt(), null)
                .WithMany(lc.ol.jR())
                .HasForeignKey([lc.ol.Gm()])
                .OnDelete(DeleteBehavior.Cascade)
                .IsRequired();
        }

        internal void aW(
            Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba
        )
        {
            ba.HasOne(lc.ol.dE(), null)
                .WithMany((string)null)
                .HasForeignKey([lc.ol.Db()])
                .OnDelete(DeleteBehavior.Restrict)
                .IsRequired();
            ba.HasOne(lc.ol.Gh(), null)
                .WithMany(lc.ol.jr())
                .HasForeignKey([lc.ol.GP()])
                .OnDelete(DeleteBehavior.Cascade)
                .IsRequired();
        }

        internal void aw(
            Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba
        )
        {
            ba.HasOne(lc.ol.Fp(), null)
                .WithMany(lc.ol.IQ())
                .HasForeignKey([lc.ol.FP()])
                .OnDelete(DeleteBehavior.Cascade)
                .IsRequired();
        }

        internal void aX(
            Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba
        )
        {
            ba.HasOne(lc.ol.dE(), lc.ol.Iq())
                .WithMany(lc.ol.cQ())
                .HasForeignKey([lc.ol.Db()])
                .OnDelete(DeleteBehavior.Cascade)
                .IsRequired();
            ba.HasOne(lc.ol.fv(), null)
                .WithMany((string)null)
                .HasForeignKey([lc.ol.fM()])
                .OnDelete(DeleteBehavior.Restrict);
            ba.HasOne(lc.ol.dj(), lc.ol.Io())
                .WithMany(lc.ol.cQ())
                .HasForeignKey([lc.ol.cu()]);
            ba.Navigation(lc.ol.Iq());
            ba.Navigation(lc.ol.Io());
        }

        internal void ax(
            Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba
        )
        {
            ba.HasOne(lc.ol.di(), lc.ol.It())
                .WithMany(lc.ol.FA())
                .HasForeignKey([lc.ol.Ds()])
                .OnDelete(DeleteBehavior.Cascade)
                .IsRequired();
            ba.HasOne(lc.ol.dj(), lc.ol.Io())
                .WithMany((string)null)
                .HasForeignKey([lc.ol.cu()])
                .OnDelete(DeleteBehavior.Restrict)
                .IsRequired();
            ba.Navigation(lc.ol.It());
            ba.Navigation(lc.ol.Io());
        }

        internal void aY(
            Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba
        )
        {
            ba.HasOne(lc.ol.di(), lc.ol.It())
                .WithMany(lc.ol.dT())
                .HasForeignKey([lc.ol.Ds()])
                .OnDelete(DeleteBehavior.Cascade)
                .IsRequired();
            ba.HasOne(lc.ol.dj(), lc.ol.Io())
                .WithMany((string)null)
                .HasForeignKey([lc.ol.cu()])
                .OnDelete(DeleteBehavior.Restrict)
                .IsRequired();
            ba.Navigation(lc.ol.It());
            ba.Navigation(lc.ol.Io());
        }

        internal void ay(
            Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba
        )
        {
            ba.HasOne(lc.ol.dj(), lc.ol.Io())
                .WithMany((string)null)
                .HasForeignKey([lc.ol.cu()])
                .OnDelete(DeleteBehavior.Restrict)
                .IsRequired();
            ba.Navigation(lc.ol.Io());
        }

        internal void aZ(
            Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba
        )
        {
            ba.HasOne(lc.ol.Gi(), null)
                .WithMany((string)null)
                .HasForeignKey([lc.ol.Gq()])
                .OnDelete(DeleteBehavior.Restrict)
                .IsRequired();
        }

        internal void az(
            Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba
        )
        {
            ba.Navigation(lc.ol.jb());
        }

        internal void BA(
            Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba
        )
        {
            ba.Navigation(lc.ol.IW());
        }

        internal void Ba(
            Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba
        )
        {
            ba.Navigation(lc.ol.@is());
            ba.Navigation(lc.ol.ck());
        }

        internal void BB(
            Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba
        )
        {
            ba.Navigation(lc.ol.ez());
            ba.Navigation(lc.ol.cR());
            ba.Navigation(lc.ol.cP());
        }

        internal void Bb(
            Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba
        )
        {
            ba.Navigation(lc.ol.Jg());
        }

        internal void BC(
            Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba
        )
        {
            ba.Navigation(lc.ol.iy());
            ba.Navigation(lc.ol.IQ());
            ba.Navigation(lc.ol.Ir());
        }

        internal void Bc(
            Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba
        )
        {
            ba.Navigation(lc.ol.Jj());
        }

        internal void BD(
            Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba
        )
        {
            ba.Navigation(lc.ol.Is());
            ba.Navigation(lc.ol.cr());
            ba.Navigation(lc.ol.il());
            ba.Navigation(lc.ol.cO());
            ba.Navigation(lc.ol.cQ());
            ba.Navigation(lc.ol.IT());
            ba.Navigation(lc.ol.Jq());
        }

        internal void Bd(
            Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba
        )
        {
            ba.Navigation(lc.ol.iJ());
            ba.Navigation(lc.ol.IQ());
        }

        internal void BE(
            Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba
        )
        {
            ba.Navigation(lc.ol.Jy());
            ba.Navigation(lc.ol.jr());
        }

        internal void Be(
            Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba
        )
        {
            ba.Navigation(lc.ol.jv());
        }

        internal void BF(
            Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba
        )
        {
            ba.Navigation(lc.ol.jN());
            ba.Navigation(lc.ol.jn());
            ba.Navigation(lc.ol.jO());
            ba.Navigation(lc.ol.jR());
        }

        internal void Bf(
            Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba
        )
        {
            ba.Navigation(lc.ol.jx());
        }

        internal void BG(
            Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba
        )
        {
            ba.Navigation(lc.ol.Jn());
        }

        internal void Bg(
            Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba
        )
        {
            ba.Navigation(lc.ol.IQ());
        }

        internal void BH(
            Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba
        )
        {
            ba.Navigation(lc.ol.cp());
            ba.Navigation(lc.ol.FA());
            ba.Navigation(lc.ol.dT());
        }

        internal void Bh(
            Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba
        )
        {
            ba.Navigation(lc.ol.co());
            ba.Navigation(lc.ol.cP());
            ba.Navigation(lc.ol.cQ());
        }
    }
}
#pragma warning restore CS1591
