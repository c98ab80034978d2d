using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
namespace JalneVik.Infrastructure.Migrations
{
	[DbContext(typeof(JalneVik.Infrastructure.Data.JalneVikDbContext))]
	[Migration("20261110103851_FixCorruptedAuditTexts")]
	public partial class FixCorruptedAuditTexts : Migration
	{
		[Serializable]
		private sealed partial class A
		{
			
			internal void Q(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
			{
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["dM"]).ValueGeneratedOnAdd(), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(e_781e["Dj"]).IsRequired(true).HasMaxLength(64), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int?>(ba.Property<int?>(e_781e["fr"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(ba.Property<DateTime>(e_781e["Hl"]), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(ba.Property<bool>(e_781e["DL"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(ba.Property<bool>(e_781e["eF"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(ba.Property<decimal>(e_781e["Id"]), e_781e["HZ"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["Db"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal?>(ba.Property<decimal?>(e_781e["ET"]), e_781e["dS"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(ba.Property<decimal>(e_781e["Ib"]), e_781e["HZ"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal?>(ba.Property<decimal?>(e_781e["EZ"]), e_781e["dS"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int?>(ba.Property<int?>(e_781e["fy"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int?>(ba.Property<int?>(e_781e["fZ"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int?>(ba.Property<int?>(e_781e["fT"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTime?>(ba.Property<DateTime?>(e_781e["hw"]), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal?>(ba.Property<decimal?>(e_781e["Ey"]), e_781e["dS"]);
				ba.HasKey(e_781e["dM"]);
				ba.HasIndex(e_781e["Dj"]).IsUnique(true);
				ba.HasIndex(e_781e["fr"]);
				ba.HasIndex(e_781e["Db"]);
				ba.HasIndex(e_781e["fy"]);
				ba.HasIndex(e_781e["fZ"]);
				ba.HasIndex(e_781e["fT"]);
				Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(ba, e_781e["fO"]);
			}
			
			internal void q(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
			{
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["dM"]).ValueGeneratedOnAdd(), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["dq"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(ba.Property<DateTime>(e_781e["Hl"]), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["dp"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(ba.Property<decimal>(e_781e["dQ"]), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(ba.Property<decimal>(e_781e["Ih"]), e_781e["dS"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTime?>(ba.Property<DateTime?>(e_781e["DO"]), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(ba.Property<bool>(e_781e["DL"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(ba.Property<bool>(e_781e["Ff"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(e_781e["cv"]).IsRequired(true), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["Db"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int?>(ba.Property<int?>(e_781e["fM"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(ba.Property<DateTime>(e_781e["Dn"]), e_781e["dP"]);
				ba.HasKey(e_781e["dM"]);
				ba.HasIndex(e_781e["Db"]);
				ba.HasIndex(e_781e["fM"]);
				ba.HasIndex(e_781e["Dn"], e_781e["DO"]);
				Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(ba, e_781e["cO"]);
			}
			
			internal void R(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
			{
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["dM"]).ValueGeneratedOnAdd(), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(ba.Property<bool>(e_781e["Ej"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(e_781e["FJ"]), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(ba.Property<DateTime>(e_781e["Dq"]), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(e_781e["Dr"]).IsRequired(true), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(ba.Property<decimal>(e_781e["ds"]), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["EK"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTime?>(ba.Property<DateTime?>(e_781e["II"]), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["DI"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["Ds"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(ba.Property<decimal>(e_781e["IA"]), e_781e["dS"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["cu"]), e_781e["dK"]);
				ba.HasKey(e_781e["dM"]);
				ba.HasIndex(e_781e["Dq"]);
				ba.HasIndex(e_781e["Dr"]).IsUnique(true);
				ba.HasIndex(e_781e["Ds"]);
				ba.HasIndex(e_781e["cu"]);
				Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(ba, e_781e["cp"]);
			}
			
			internal void r(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
			{
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["dM"]).ValueGeneratedOnAdd(), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(ba.Property<bool>(e_781e["Ej"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(ba.Property<decimal>(e_781e["hX"]), e_781e["dS"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(e_781e["iI"]).IsRequired(true), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(ba.Property<bool>(e_781e["ii"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["Dp"]), e_781e["dK"]);
				ba.HasKey(e_781e["dM"]);
				ba.HasIndex(e_781e["Dp"]);
				Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(ba, e_781e["EP"]);
			}
			
			internal void S(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
			{
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["dM"]).ValueGeneratedOnAdd(), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasDefaultValue<string>(Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(e_781e["ee"]).IsRequired(true).ValueGeneratedOnAdd(), e_781e["dP"]), e_781e["eJ"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(ba.Property<decimal>(e_781e["ES"]), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["Db"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int?>(ba.Property<int?>(e_781e["Dc"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int?>(ba.Property<int?>(e_781e["fM"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["Dp"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(ba.Property<decimal>(e_781e["Ib"]), e_781e["HZ"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(ba.Property<decimal>(e_781e["Ii"]), e_781e["HZ"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(ba.Property<decimal>(e_781e["IA"]), e_781e["dS"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(ba.Property<decimal>(e_781e["gF"]), e_781e["dS"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(e_781e["Es"]), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(e_781e["fm"]), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(e_781e["fN"]), e_781e["dP"]);
				ba.HasKey(e_781e["dM"]);
				ba.HasIndex(e_781e["Db"]);
				ba.HasIndex(e_781e["Dc"]);
				ba.HasIndex(e_781e["fM"]);
				ba.HasIndex(e_781e["Dp"]);
				Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(ba, e_781e["cS"]);
			}
			
			internal void s(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
			{
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["dM"]).ValueGeneratedOnAdd(), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int?>(ba.Property<int?>(e_781e["eP"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(e_781e["IJ"]), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["DU"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(e_781e["eY"]), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(ba.Property<bool>(e_781e["DL"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(e_781e["Ij"]).IsRequired(true), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(e_781e["cv"]).IsRequired(true), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(e_781e["IK"]), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(e_781e["Ik"]), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int?>(ba.Property<int?>(e_781e["Db"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(ba.Property<decimal>(e_781e["EZ"]), e_781e["dS"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int?>(ba.Property<int?>(e_781e["Fe"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(ba.Property<decimal>(e_781e["Ey"]), e_781e["dS"]);
				ba.HasKey(e_781e["dM"]);
				ba.HasIndex(e_781e["eP"]);
				ba.HasIndex(e_781e["DU"]);
				ba.HasIndex(e_781e["Db"]);
				Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(ba, e_781e["cL"]);
			}
			
			internal void T(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
			{
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["dM"]).ValueGeneratedOnAdd(), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int?>(ba.Property<int?>(e_781e["eP"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["JZ"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(ba.Property<decimal>(e_781e["Jz"]), e_781e["dS"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(ba.Property<DateTime>(e_781e["Hl"]), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int?>(ba.Property<int?>(e_781e["jA"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(ba.Property<bool>(e_781e["DL"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(ba.Property<bool>(e_781e["eF"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(e_781e["cv"]).IsRequired(true).HasMaxLength(150), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(ba.Property<decimal>(e_781e["Ji"]), e_781e["dS"]);
				ba.HasKey(e_781e["dM"]);
				ba.HasIndex(e_781e["eP"]);
				Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(ba, e_781e["GD"]);
			}
			
			internal void t(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
			{
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["dM"]).ValueGeneratedOnAdd(), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(e_781e["cv"]).IsRequired(true).HasMaxLength(150), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(ba.Property<decimal>(e_781e["Ji"]), e_781e["dS"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["GP"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["JN"]), e_781e["dK"]);
				ba.HasKey(e_781e["dM"]);
				ba.HasIndex(e_781e["GP"]);
				Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(ba, e_781e["gf"]);
			}
			
			internal void U(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
			{
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["dM"]).ValueGeneratedOnAdd(), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["Db"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(ba.Property<decimal>(e_781e["Ib"]), e_781e["HZ"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["gI"]), e_781e["dK"]);
				ba.HasKey(e_781e["dM"]);
				ba.HasIndex(e_781e["Db"]);
				ba.HasIndex(e_781e["gI"]);
				Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(ba, e_781e["gG"]);
			}
			
			internal void u(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
			{
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["dM"]).ValueGeneratedOnAdd(), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(ba.Property<decimal>(e_781e["gk"]), e_781e["dS"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int?>(ba.Property<int?>(e_781e["Gf"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(e_781e["jj"]).HasMaxLength(100), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTime?>(ba.Property<DateTime?>(e_781e["hU"]), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(ba.Property<DateTime>(e_781e["Hl"]), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int?>(ba.Property<int?>(e_781e["jK"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int?>(ba.Property<int?>(e_781e["cx"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["gd"]).IsConcurrencyToken(true), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int?>(ba.Property<int?>(e_781e["cy"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(e_781e["FJ"]).HasMaxLength(2000), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<long>(ba.Property<long>(e_781e["Dr"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int?>(ba.Property<int?>(e_781e["gE"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["GO"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTime?>(ba.Property<DateTime?>(e_781e["Gv"]), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(ba.Property<decimal>(e_781e["IA"]), e_781e["dS"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTime?>(ba.Property<DateTime?>(e_781e["hw"]), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int?>(ba.Property<int?>(e_781e["Gq"]), e_781e["dK"]);
				ba.HasKey(e_781e["dM"]);
				ba.HasIndex(e_781e["Gf"]);
				ba.HasIndex(e_781e["cx"]);
				ba.HasIndex(e_781e["cy"]);
				ba.HasIndex(e_781e["Dr"]).IsUnique(true);
				ba.HasIndex(e_781e["GO"]);
				ba.HasIndex(e_781e["Gq"]);
				Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(ba, e_781e["GJ"]);
			}
			
			internal void V(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
			{
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["dM"]).ValueGeneratedOnAdd(), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int?>(ba.Property<int?>(e_781e["Gl"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(e_781e["jk"]).IsRequired(true).HasMaxLength(100), e_781e["dP"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["Gm"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(ba.Property<int>(e_781e["JN"]), e_781e["dK"]);
				Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(ba.Property<string>(e_781e["Il"]).IsRequired(true).HasMaxLength(500), e_781e["dP"]);
				ba.HasKey(e_781e["dM"]);
				ba.HasIndex(e_781e["Gl"]);
				ba.HasIndex(e_781e["Gm"]);
				Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(ba, e_781e["Gj"]);
			}
		}
	}
}
