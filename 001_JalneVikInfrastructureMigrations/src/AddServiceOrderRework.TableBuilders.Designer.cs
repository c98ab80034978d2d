#pragma warning disable CS8981
using System;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

#pragma warning disable CA1861
#pragma warning disable 1591

namespace JalneVik.Infrastructure.Migrations
{
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20261103175654_AddServiceOrderRework")]
    public partial class AddServiceOrderRework : Migration
    {
        #region Embedded Types
        [System.Serializable()]
        private sealed partial class A
        {
            internal void Q(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.Dj()).IsRequired(true).HasMaxLength(64).HasColumnType(lc.ol.dP());
                ba.Property<int?>(lc.ol.fr()).HasColumnType(lc.ol.dK());
                ba.Property<System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                ba.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
                ba.Property<decimal>(lc.ol.Id()).HasColumnType(lc.ol.HZ());
                ba.Property<int>(lc.ol.Db()).HasColumnType(lc.ol.dK());
                ba.Property<decimal?>(lc.ol.ET()).HasColumnType(lc.ol.dS());
                ba.Property<decimal>(lc.ol.Ib()).HasColumnType(lc.ol.HZ());
                ba.Property<decimal?>(lc.ol.EZ()).HasColumnType(lc.ol.dS());
                ba.Property<int?>(lc.ol.fy()).HasColumnType(lc.ol.dK());
                ba.Property<int?>(lc.ol.fZ()).HasColumnType(lc.ol.dK());
                ba.Property<int?>(lc.ol.fT()).HasColumnType(lc.ol.dK());
                ba.Property<System.DateTime?>(lc.ol.hw()).HasColumnType(lc.ol.dP());
                ba.Property<decimal?>(lc.ol.Ey()).HasColumnType(lc.ol.dS());
                ba.HasKey(new [] {lc.ol.dM()});
                ba.HasIndex(new [] {lc.ol.Dj()}).IsUnique(true);
                ba.HasIndex(new [] {lc.ol.fr()});
                ba.HasIndex(new [] {lc.ol.Db()});
                ba.HasIndex(new [] {lc.ol.fy()});
                ba.HasIndex(new [] {lc.ol.fZ()});
                ba.HasIndex(new [] {lc.ol.fT()});
                ba.ToTable(lc.ol.fO());
            }
            
            internal void q(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                ba.Property<int>(lc.ol.dq()).HasColumnType(lc.ol.dK());
                ba.Property<System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.dp()).HasColumnType(lc.ol.dK());
                ba.Property<decimal>(lc.ol.dQ()).HasColumnType(lc.ol.dP());
                ba.Property<decimal>(lc.ol.Ih()).HasColumnType(lc.ol.dS());
                ba.Property<System.DateTime?>(lc.ol.DO()).HasColumnType(lc.ol.dP());
                ba.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.Ff()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.cv()).IsRequired(true).HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.Db()).HasColumnType(lc.ol.dK());
                ba.Property<int?>(lc.ol.fM()).HasColumnType(lc.ol.dK());
                ba.Property<System.DateTime>(lc.ol.Dn()).HasColumnType(lc.ol.dP());
                ba.HasKey(new [] {lc.ol.dM()});
                ba.HasIndex(new [] {lc.ol.Db()});
                ba.HasIndex(new [] {lc.ol.fM()});
                ba.HasIndex(new [] {lc.ol.Dn(), lc.ol.DO()});
                ba.ToTable(lc.ol.cO());
            }
            
            internal void R(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.Ej()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.FJ()).HasColumnType(lc.ol.dP());
                ba.Property<System.DateTime>(lc.ol.Dq()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.Dr()).IsRequired(true).HasColumnType(lc.ol.dP());
                ba.Property<decimal>(lc.ol.ds()).HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.EK()).HasColumnType(lc.ol.dK());
                ba.Property<System.DateTime?>(lc.ol.II()).HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.DI()).HasColumnType(lc.ol.dK());
                ba.Property<int>(lc.ol.Ds()).HasColumnType(lc.ol.dK());
                ba.Property<decimal>(lc.ol.IA()).HasColumnType(lc.ol.dS());
                ba.Property<int>(lc.ol.cu()).HasColumnType(lc.ol.dK());
                ba.HasKey(new [] {lc.ol.dM()});
                ba.HasIndex(new [] {lc.ol.Dq()});
                ba.HasIndex(new [] {lc.ol.Dr()}).IsUnique(true);
                ba.HasIndex(new [] {lc.ol.Ds()});
                ba.HasIndex(new [] {lc.ol.cu()});
                ba.ToTable(lc.ol.cp());
            }
            
            internal void r(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.Ej()).HasColumnType(lc.ol.dK());
                ba.Property<decimal>(lc.ol.hX()).HasColumnType(lc.ol.dS());
                ba.Property<string>(lc.ol.iI()).IsRequired(true).HasColumnType(lc.ol.dP());
                ba.Property<bool>(lc.ol.ii()).HasColumnType(lc.ol.dK());
                ba.Property<int>(lc.ol.Dp()).HasColumnType(lc.ol.dK());
                ba.HasKey(new [] {lc.ol.dM()});
                ba.HasIndex(new [] {lc.ol.Dp()});
                ba.ToTable(lc.ol.EP());
            }
            
            internal void S(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.ee()).IsRequired(true).ValueGeneratedOnAdd().HasColumnType(lc.ol.dP()).HasDefaultValue(lc.ol.eJ());
                ba.Property<decimal>(lc.ol.ES()).HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.Db()).HasColumnType(lc.ol.dK());
                ba.Property<int?>(lc.ol.Dc()).HasColumnType(lc.ol.dK());
                ba.Property<int?>(lc.ol.fM()).HasColumnType(lc.ol.dK());
                ba.Property<int>(lc.ol.Dp()).HasColumnType(lc.ol.dK());
                ba.Property<decimal>(lc.ol.Ib()).HasColumnType(lc.ol.HZ());
                ba.Property<decimal>(lc.ol.Ii()).HasColumnType(lc.ol.HZ());
                ba.Property<decimal>(lc.ol.IA()).HasColumnType(lc.ol.dS());
                ba.Property<decimal>(lc.ol.gF()).HasColumnType(lc.ol.dS());
                ba.Property<string>(lc.ol.Es()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.fm()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.fN()).HasColumnType(lc.ol.dP());
                ba.HasKey(new [] {lc.ol.dM()});
                ba.HasIndex(new [] {lc.ol.Db()});
                ba.HasIndex(new [] {lc.ol.Dc()});
                ba.HasIndex(new [] {lc.ol.fM()});
                ba.HasIndex(new [] {lc.ol.Dp()});
                ba.ToTable(lc.ol.cS());
            }
            
            internal void s(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                ba.Property<int?>(lc.ol.eP()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.IJ()).HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.DU()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.eY()).HasColumnType(lc.ol.dP());
                ba.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.Ij()).IsRequired(true).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.cv()).IsRequired(true).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.IK()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.Ik()).HasColumnType(lc.ol.dP());
                ba.Property<int?>(lc.ol.Db()).HasColumnType(lc.ol.dK());
                ba.Property<decimal>(lc.ol.EZ()).HasColumnType(lc.ol.dS());
                ba.Property<int?>(lc.ol.Fe()).HasColumnType(lc.ol.dK());
                ba.Property<decimal>(lc.ol.Ey()).HasColumnType(lc.ol.dS());
                ba.HasKey(new [] {lc.ol.dM()});
                ba.HasIndex(new [] {lc.ol.eP()});
                ba.HasIndex(new [] {lc.ol.DU()});
                ba.HasIndex(new [] {lc.ol.Db()});
                ba.ToTable(lc.ol.cL());
            }
            
            internal void T(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                ba.Property<int?>(lc.ol.eP()).HasColumnType(lc.ol.dK());
                ba.Property<int>(lc.ol.JZ()).HasColumnType(lc.ol.dK());
                ba.Property<decimal>(lc.ol.Jz()).HasColumnType(lc.ol.dS());
                ba.Property<System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                ba.Property<int?>(lc.ol.jA()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.cv()).IsRequired(true).HasMaxLength(150).HasColumnType(lc.ol.dP());
                ba.Property<decimal>(lc.ol.Ji()).HasColumnType(lc.ol.dS());
                ba.HasKey(new [] {lc.ol.dM()});
                ba.HasIndex(new [] {lc.ol.eP()});
                ba.ToTable(lc.ol.GD());
            }
            
            internal void t(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                ba.Property<int?>(lc.ol.Gf()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.jj()).HasMaxLength(100).HasColumnType(lc.ol.dP());
                ba.Property<System.DateTime?>(lc.ol.hU()).HasColumnType(lc.ol.dP());
                ba.Property<System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                ba.Property<int?>(lc.ol.jK()).HasColumnType(lc.ol.dK());
                ba.Property<int?>(lc.ol.cx()).HasColumnType(lc.ol.dK());
                ba.Property<int>(lc.ol.gd()).IsConcurrencyToken(true).HasColumnType(lc.ol.dK());
                ba.Property<int?>(lc.ol.cy()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.FJ()).HasMaxLength(2000).HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.Dr()).HasColumnType(lc.ol.dK());
                ba.Property<int?>(lc.ol.gE()).HasColumnType(lc.ol.dK());
                ba.Property<int>(lc.ol.GO()).HasColumnType(lc.ol.dK());
                ba.Property<System.DateTime?>(lc.ol.Gv()).HasColumnType(lc.ol.dP());
                ba.Property<decimal>(lc.ol.IA()).HasColumnType(lc.ol.dS());
                ba.Property<System.DateTime?>(lc.ol.hw()).HasColumnType(lc.ol.dP());
                ba.Property<int?>(lc.ol.Gq()).HasColumnType(lc.ol.dK());
                ba.HasKey(new [] {lc.ol.dM()});
                ba.HasIndex(new [] {lc.ol.Gf()});
                ba.HasIndex(new [] {lc.ol.cx()});
                ba.HasIndex(new [] {lc.ol.cy()});
                ba.HasIndex(new [] {lc.ol.Dr()}).IsUnique(true);
                ba.HasIndex(new [] {lc.ol.GO()});
                ba.HasIndex(new [] {lc.ol.Gq()});
                ba.ToTable(lc.ol.GJ());
            }
            
            internal void U(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                ba.Property<int?>(lc.ol.Gl()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.jk()).IsRequired(true).HasMaxLength(100).HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.Gm()).HasColumnType(lc.ol.dK());
                ba.Property<int>(lc.ol.JN()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.Il()).IsRequired(true).HasMaxLength(500).HasColumnType(lc.ol.dP());
                ba.HasKey(new [] {lc.ol.dM()});
                ba.HasIndex(new [] {lc.ol.Gl()});
                ba.HasIndex(new [] {lc.ol.Gm()});
                ba.ToTable(lc.ol.Gj());
            }
            
            internal void u(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                ba.Property<System.DateTime>(lc.ol.jL()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.jl()).HasMaxLength(500).HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.Gm()).HasColumnType(lc.ol.dK());
                ba.Property<int?>(lc.ol.GO()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.jM()).IsRequired(true).HasMaxLength(100).HasColumnType(lc.ol.dP());
                ba.Property<int?>(lc.ol.cu()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.Ec()).HasMaxLength(100).HasColumnType(lc.ol.dP());
                ba.HasKey(new [] {lc.ol.dM()});
                ba.HasIndex(new [] {lc.ol.Gm()});
                ba.HasIndex(new [] {lc.ol.GO()});
                ba.ToTable(lc.ol.GK());
            }
            
            internal void V(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
                ba.Property<decimal>(lc.ol.ga()).HasColumnType(lc.ol.dS());
                ba.Property<int?>(lc.ol.gB()).HasColumnType(lc.ol.dK());
                ba.Property<decimal>(lc.ol.jm()).HasColumnType(lc.ol.dS());
                ba.Property<string>(lc.ol.cv()).IsRequired(true).HasMaxLength(200).HasColumnType(lc.ol.dP());
                ba.Property<decimal>(lc.ol.Ib()).HasColumnType(lc.ol.dS());
                ba.Property<int?>(lc.ol.GP()).HasColumnType(lc.ol.dK());
                ba.Property<int>(lc.ol.Gm()).HasColumnType(lc.ol.dK());
                ba.Property<decimal>(lc.ol.gO()).HasColumnType(lc.ol.dS());
                ba.Property<int?>(lc.ol.Gq()).HasColumnType(lc.ol.dK());
                ba.HasKey(new [] {lc.ol.dM()});
                ba.HasIndex(new [] {lc.ol.gB()});
                ba.HasIndex(new [] {lc.ol.GP()});
                ba.HasIndex(new [] {lc.ol.Gm()});
                ba.HasIndex(new [] {lc.ol.Gq()});
                ba.ToTable(lc.ol.Gk());
            }
        }

        #endregion
    }
}
#pragma warning restore 1591
