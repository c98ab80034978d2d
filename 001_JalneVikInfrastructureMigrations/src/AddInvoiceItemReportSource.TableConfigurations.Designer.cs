using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace JalneVik.Infrastructure.Migrations;

public partial class AddInvoiceItemReportSource : Migration
{
    private sealed partial class A
    {
        internal void v(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder entity)
        {
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(entity.Property<DateTime>(lc.ol.jL()), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.jl()).HasMaxLength(500), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.Gm()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<int?>(entity.Property<int?>(lc.ol.GO()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.jM()).IsRequired(true).HasMaxLength(100), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<int?>(entity.Property<int?>(lc.ol.cu()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.Ec()).HasMaxLength(100), lc.ol.dP());
            entity.HasKey(lc.ol.dM());
            entity.HasIndex(lc.ol.Gm());
            entity.HasIndex(lc.ol.GO());
            RelationalEntityTypeBuilderExtensions.ToTable(entity, lc.ol.GK());
        }

        internal void W(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder entity)
        {
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(lc.ol.ga()), lc.ol.dS());
            RelationalPropertyBuilderExtensions.HasColumnType<int?>(entity.Property<int?>(lc.ol.gB()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(lc.ol.jm()), lc.ol.dS());
            RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(lc.ol.gL()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.cv()).IsRequired(true).HasMaxLength(200), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<int?>(entity.Property<int?>(lc.ol.Db()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(lc.ol.Ib()), lc.ol.dS());
            RelationalPropertyBuilderExtensions.HasColumnType<int?>(entity.Property<int?>(lc.ol.GP()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.Gm()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(lc.ol.gF()), lc.ol.dS());
            RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(lc.ol.gO()), lc.ol.dS());
            RelationalPropertyBuilderExtensions.HasColumnType<int?>(entity.Property<int?>(lc.ol.Gq()), lc.ol.dK());
            entity.HasKey(lc.ol.dM());
            entity.HasIndex(lc.ol.gB());
            entity.HasIndex(lc.ol.Db());
            entity.HasIndex(lc.ol.GP());
            entity.HasIndex(lc.ol.Gm());
            entity.HasIndex(lc.ol.Gq());
            RelationalEntityTypeBuilderExtensions.ToTable(entity, lc.ol.Gk());
        }

        internal void w(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder entity)
        {
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.Db()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(lc.ol.Ib()), lc.ol.HZ());
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.gN()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(lc.ol.gF()), lc.ol.dS());
            RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(lc.ol.gO()), lc.ol.dS());
            entity.HasKey(lc.ol.dM());
            entity.HasIndex(lc.ol.Db());
            entity.HasIndex(lc.ol.gN());
            RelationalEntityTypeBuilderExtensions.ToTable(entity, lc.ol.gl());
        }

        internal void X(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder entity)
        {
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(lc.ol.hX()), lc.ol.dS());
            RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(entity.Property<DateTime>(lc.ol.DG()), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.gw()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.jl()).HasMaxLength(500), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.Gm()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<int?>(entity.Property<int?>(lc.ol.cu()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.Ec()).HasMaxLength(100), lc.ol.dP());
            entity.HasKey(lc.ol.dM());
            entity.HasIndex(lc.ol.Gm());
            RelationalEntityTypeBuilderExtensions.ToTable(entity, lc.ol.GW());
        }

        internal void x(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder entity)
        {
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.IJ()).IsRequired(true).HasMaxLength(9), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(entity.Property<DateTime>(lc.ol.Hl()), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(lc.ol.ja()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(lc.ol.DL()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(lc.ol.jB()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(lc.ol.eF()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.cv()).IsRequired(true).HasMaxLength(100), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.JN()), lc.ol.dK());
            entity.HasKey(lc.ol.dM());
            RelationalEntityTypeBuilderExtensions.ToTable(entity, lc.ol.Gd());
        }

        internal void Y(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder entity)
        {
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.Db()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(lc.ol.Ib()), lc.ol.HZ());
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.GP()), lc.ol.dK());
            entity.HasKey(lc.ol.dM());
            entity.HasIndex(lc.ol.Db());
            entity.HasIndex(lc.ol.GP());
            RelationalEntityTypeBuilderExtensions.ToTable(entity, lc.ol.Gw());
        }

        internal void y(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder entity)
        {
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.IL()).IsRequired(true), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.DV()).IsRequired(true), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.Il()).IsRequired(true), lc.ol.dP());
            entity.HasKey(lc.ol.dM());
            entity.HasIndex(lc.ol.DV()).IsUnique(true);
            RelationalEntityTypeBuilderExtensions.ToTable(entity, lc.ol.cl());
        }

        internal void Z(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder entity)
        {
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(entity.Property<DateTime>(lc.ol.Hl()), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(lc.ol.DL()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(lc.ol.eF()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.cv()).IsRequired(true).HasMaxLength(100), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.JN()), lc.ol.dK());
            entity.HasKey(lc.ol.dM());
            RelationalEntityTypeBuilderExtensions.ToTable(entity, lc.ol.fg());
        }

        internal void z(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder entity)
        {
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(entity.Property<DateTime>(lc.ol.Hl()), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.DU()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(lc.ol.Ja()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(lc.ol.DL()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(lc.ol.eF()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.cv()).IsRequired(true).HasMaxLength(100), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.JB()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.fC()), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.Jb()).HasMaxLength(100), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.JC()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.Fw()), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(lc.ol.FX()), lc.ol.dK());
            entity.HasKey(lc.ol.dM());
            RelationalEntityTypeBuilderExtensions.ToTable(entity, lc.ol.Fn());
        }

        internal void aA(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder entity)
        {
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.eP()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(lc.ol.Jc()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.FP()), lc.ol.dK());
            entity.HasKey(lc.ol.dM());
            entity.HasIndex(lc.ol.FP(), lc.ol.eP()).IsUnique(true);
            RelationalEntityTypeBuilderExtensions.ToTable(entity, lc.ol.FO());
        }

        internal void aa(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder entity)
        {
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(lc.ol.IM()), lc.ol.HZ());
            RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(lc.ol.Im()), lc.ol.HZ());
            RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(entity.Property<DateTime>(lc.ol.DG()), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<int?>(entity.Property<int?>(lc.ol.eD()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.Db()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<int?>(entity.Property<int?>(lc.ol.Dc()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<int?>(entity.Property<int?>(lc.ol.fM()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(lc.ol.Ib()), lc.ol.HZ());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.IC()), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.em()), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.DX()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<int?>(entity.Property<int?>(lc.ol.cu()), lc.ol.dK());
            entity.HasKey(lc.ol.dM());
            entity.HasIndex(lc.ol.DG());
            entity.HasIndex(lc.ol.Db());
            entity.HasIndex(lc.ol.fM());
            entity.HasIndex(lc.ol.DX());
            entity.HasIndex(lc.ol.cu());
            RelationalEntityTypeBuilderExtensions.ToTable(entity, lc.ol.cQ());
        }

        internal void aB(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder entity)
        {
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.eg()), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.hW()), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.eH()), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.Ek()), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.EL()), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.El()), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.EM()), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.Em()), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.EN()), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(entity.Property<DateTime>(lc.ol.Hl()), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.EO()), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.Eo()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(lc.ol.DL()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.cv()).IsRequired(true), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.eh()), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.eI()), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.FJ()), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.cw()), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.En()), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.ei()), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(lc.ol.dr()), lc.ol.dS());
            entity.HasKey(lc.ol.dM());
            entity.HasIndex(lc.ol.cv());
            RelationalEntityTypeBuilderExtensions.ToTable(entity, lc.ol.cM());
        }

        internal void ab(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder entity)
        {
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(lc.ol.hX()), lc.ol.dS());
            RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(entity.Property<DateTime>(lc.ol.DG()), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(lc.ol.EC()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.IC()).IsRequired(true), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.Ds()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.cu()), lc.ol.dK());
            entity.HasKey(lc.ol.dM());
            entity.HasIndex(lc.ol.DG());
            entity.HasIndex(lc.ol.Ds());
            entity.HasIndex(lc.ol.cu());
            RelationalEntityTypeBuilderExtensions.ToTable(entity, lc.ol.FA());
        }

        internal void aC(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder entity)
        {
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd(), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(lc.ol.Ej()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(lc.ol.hX()), lc.ol.dS());
            RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(lc.ol.EC()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lc.ol.FJ()), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(entity.Property<DateTime>(lc.ol.cz()), lc.ol.dP());
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.EK()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.Ds()), lc.ol.dK());
            RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lc.ol.cu()), lc.ol.dK());
            entity.HasKey(lc.ol.dM());
            entity.HasIndex(lc.ol.cz());
            entity.HasIndex(lc.ol.Ds());
            entity.HasIndex(lc.ol.cu());
            RelationalEntityTypeBuilderExtensions.ToTable(entity, lc.ol.dT());
        }
    }
}
