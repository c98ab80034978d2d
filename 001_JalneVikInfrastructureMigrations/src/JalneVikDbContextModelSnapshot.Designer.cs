using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    [DbContext(typeof(JalneVikDbContext))]
    partial class JalneVikDbContextModelSnapshot : ModelSnapshot
    {
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
            #pragma warning disable 612, 618

            modelBuilder.Entity(lc.ol.dD(), b => {
                ConfigureEntity01(b);
            });
            modelBuilder.Entity(lc.oc.R(), b => {
                ConfigureEntity06(b);
            });
            modelBuilder.Entity(lc.oc.S(), b => {
                ConfigureEntity02(b);
            });
            modelBuilder.Entity(lc.oc.Q(), b => {
                ConfigureEntity07(b);
            });
            modelBuilder.Entity(lc.oc.T(), b => {
                ConfigureEntity03(b);
            });
            modelBuilder.Entity(lc.oc.O(), b => {
                ConfigureEntity10(b);
            });
            modelBuilder.Entity(lc.oc.N(), b => {
                ConfigureEntity11(b);
            });
            modelBuilder.Entity(lc.oc.U(), b => {
                ConfigureEntity12(b);
            });
            modelBuilder.Entity(lc.oc.V(), b => {
                ConfigureEntity04(b);
            });
            modelBuilder.Entity(lc.oc.W(), b => {
                ConfigureEntity08(b);
            });
            modelBuilder.Entity(lc.oc.P(), b => {
                ConfigureEntity09(b);
            });
            modelBuilder.Entity(lc.oc.X(), b => {
                ConfigureEntity05(b);
            });
        }

        private static void ConfigureEntity01(EntityTypeBuilder b)
        {
            b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            b.Property<string>(lc.ol.ee()).IsRequired().ValueGeneratedOnAdd().HasColumnType(lc.ol.dP()).HasDefaultValue(lc.ol.eJ());
            b.Property<decimal>(lc.ol.ES()).HasColumnType(lc.ol.dP());
            b.Property<decimal>(lc.ol.dZ()).HasColumnType(lc.ol.dP());
            b.Property<decimal>(lc.ol.dQ()).HasColumnType(lc.ol.dP());
            b.Property<int>(lc.ol.cy()).HasColumnType(lc.ol.dK());
            b.Property<bool>(lc.ol.ge()).HasColumnType(lc.ol.dK());
            b.Property<string>(lc.ol.fc()).HasColumnType(lc.ol.dP());
            b.Property<string>(lc.ol.FJ()).HasColumnType(lc.ol.dP());
            b.Property<decimal>(lc.ol.fb()).HasColumnType(lc.ol.dP());
            b.Property<decimal>(lc.ol.fa()).HasColumnType(lc.ol.dP());
            b.Property<string>(lc.ol.FI()).HasColumnType(lc.ol.dP());
            b.Property<decimal>(lc.ol.dR()).HasColumnType(lc.ol.dP());
            b.Property<int>(lc.ol.Ia()).HasColumnType(lc.ol.dK());
            b.Property<int>(lc.ol.Db()).HasColumnType(lc.ol.dK());
            b.Property<string>(lc.ol.IB()).IsRequired().HasColumnType(lc.ol.dP());
            b.Property<int?>(lc.ol.Dc()).HasColumnType(lc.ol.dK());
            b.Property<int?>(lc.ol.fM()).HasColumnType(lc.ol.dK());
            b.Property<decimal>(lc.ol.Ib()).HasColumnType(lc.ol.HZ());
            b.Property<int?>(lc.ol.gP()).HasColumnType(lc.ol.dK());
            b.Property<int?>(lc.ol.gp()).HasColumnType(lc.ol.dK());
            b.Property<decimal>(lc.ol.IA()).HasColumnType(lc.ol.dS());
            b.Property<string>(lc.ol.Es()).IsRequired().HasColumnType(lc.ol.dP());
            b.Property<decimal>(lc.ol.gO()).HasColumnType(lc.ol.dS());
            b.Property<int>(lc.ol.dk()).HasColumnType(lc.ol.dK());
            b.Property<string>(lc.ol.fm()).HasColumnType(lc.ol.dP());
            b.Property<string>(lc.ol.fN()).HasColumnType(lc.ol.dP());
            b.HasKey(lc.ol.dM());
            b.HasIndex(lc.ol.cy());
            b.HasIndex(lc.ol.Db());
            b.HasIndex(lc.ol.Dc());
            b.HasIndex(lc.ol.fM());
            b.HasIndex(lc.ol.gP());
            b.ToTable(lc.ol.cr());
        }

        private static void ConfigureEntity02(EntityTypeBuilder b)
        {
            b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            b.Property<decimal>(lc.ol.hX()).HasColumnType(lc.ol.dS());
            b.Property<int>(lc.ol.cy()).HasColumnType(lc.ol.dK());
            b.Property<int>(lc.ol.DE()).HasColumnType(lc.ol.dK());
            b.Property<decimal?>(lc.ol.gt()).HasColumnType(lc.ol.dP());
            b.Property<decimal>(lc.ol.Ib()).HasColumnType(lc.ol.HZ());
            b.Property<string>(lc.ol.IC()).HasColumnType(lc.ol.dP());
            b.Property<DateTime>(lc.ol.Ic()).HasColumnType(lc.ol.dP());
            b.Property<int>(lc.ol.cu()).HasColumnType(lc.ol.dK());
            b.HasKey(lc.ol.dM());
            b.HasIndex(lc.ol.cy());
            b.HasIndex(lc.ol.DE());
            b.HasIndex(lc.ol.cu());
            b.ToTable(lc.ol.cs());
        }

        private static void ConfigureEntity03(EntityTypeBuilder b)
        {
            b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            b.Property<decimal>(lc.ol.fB()).HasColumnType(lc.ol.dP());
            b.Property<DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
            b.Property<int>(lc.ol.DU()).HasColumnType(lc.ol.dK());
            b.Property<bool>(lc.ol.Ja()).HasColumnType(lc.ol.dK());
            b.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
            b.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
            b.Property<decimal>(lc.ol.Ji()).HasPrecision(18, 2).HasColumnType(lc.ol.dP());
            b.Property<string>(lc.ol.JJ()).IsRequired().HasMaxLength(100).HasColumnType(lc.ol.dP());
            b.HasKey(lc.ol.dM());
            b.ToTable(lc.ol.Fx());
        }

        private static void ConfigureEntity04(EntityTypeBuilder b)
        {
            b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            b.Property<int>(lc.ol.eP()).HasColumnType(lc.ol.dK());
            b.Property<bool>(lc.ol.Jc()).HasColumnType(lc.ol.dK());
            b.Property<int>(lc.ol.FZ()).HasColumnType(lc.ol.dK());
            b.HasKey(lc.ol.dM());
            b.HasIndex(lc.ol.FZ(), lc.ol.eP()).IsUnique();
            b.ToTable(lc.ol.FY());
        }

        private static void ConfigureEntity05(EntityTypeBuilder b)
        {
            b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            b.Property<decimal>(lc.ol.Im()).HasColumnType(lc.ol.dS());
            b.Property<decimal>(lc.ol.Kb()).HasColumnType(lc.ol.dS());
            b.Property<int>(lc.ol.KC()).HasColumnType(lc.ol.dK());
            b.Property<decimal>(lc.ol.Kc()).HasColumnType(lc.ol.dS());
            b.Property<int>(lc.ol.gZ()).HasColumnType(lc.ol.dK());
            b.Property<string>(lc.ol.KD()).IsRequired().HasColumnType(lc.ol.dP());
            b.Property<string>(lc.ol.gy()).IsRequired().HasMaxLength(16).HasColumnType(lc.ol.dP());
            b.Property<DateTime>(lc.ol.Kd()).HasColumnType(lc.ol.dP());
            b.HasKey(lc.ol.dM());
            b.HasIndex(lc.ol.gy(), lc.ol.gZ());
            b.ToTable(lc.ol.gX());
        }

        private static void ConfigureEntity06(EntityTypeBuilder b)
        {
            b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            b.Property<int>(lc.ol.cx()).HasColumnType(lc.ol.dK());
            b.Property<decimal>(lc.ol.iA()).HasColumnType(lc.ol.dP());
            b.Property<int>(lc.ol.ia()).HasColumnType(lc.ol.dK());
            b.Property<int>(lc.ol.cy()).HasColumnType(lc.ol.dK());
            b.Property<DateTime>(lc.ol.iB()).HasColumnType(lc.ol.dP());
            b.HasKey(lc.ol.dM());
            b.HasIndex(lc.ol.cx());
            b.HasIndex(lc.ol.cy());
            b.ToTable(lc.ol.dv());
        }

        private static void ConfigureEntity07(EntityTypeBuilder b)
        {
            b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            b.Property<decimal>(lc.ol.hx()).HasColumnType(lc.ol.dP());
            b.Property<decimal>(lc.ol.hY()).HasColumnType(lc.ol.dP());
            b.Property<bool>(lc.ol.ib()).HasColumnType(lc.ol.dK());
            b.Property<bool>(lc.ol.iC()).HasColumnType(lc.ol.dK());
            b.Property<decimal>(lc.ol.ic()).HasColumnType(lc.ol.dP());
            b.Property<int>(lc.ol.iD()).HasColumnType(lc.ol.dK());
            b.Property<DateTime>(lc.ol.hw()).HasColumnType(lc.ol.dP());
            b.HasKey(lc.ol.dM());
            b.ToTable(lc.ol.dW());
        }

        private static void ConfigureEntity08(EntityTypeBuilder b)
        {
            b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            b.Property<decimal>(lc.ol.ik()).HasColumnType(lc.ol.dS());
            b.Property<DateTime>(lc.ol.ct()).HasColumnType(lc.ol.dP());
            b.Property<int>(lc.ol.Db()).HasColumnType(lc.ol.dK());
            b.Property<decimal>(lc.ol.iL()).HasColumnType(lc.ol.dS());
            b.HasKey(lc.ol.dM());
            b.HasIndex(lc.ol.ct());
            b.HasIndex(lc.ol.Db());
            b.ToTable(lc.ol.EW());
        }

        private static void ConfigureEntity09(EntityTypeBuilder b)
        {
            b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            b.Property<int>(lc.ol.Jd()).HasColumnType(lc.ol.dK());
            b.Property<DateTime>(lc.ol.Fs()).HasColumnType(lc.ol.dP());
            b.HasKey(lc.ol.dM());
            b.HasIndex(lc.ol.Fs());
            b.ToTable(lc.ol.Fr());
        }

        private static void ConfigureEntity10(EntityTypeBuilder b)
        {
            b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            b.Property<decimal>(lc.ol.hX()).HasColumnType(lc.ol.dS());
            b.Property<DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
            b.Property<int?>(lc.ol.HA()).HasColumnType(lc.ol.dK());
            b.Property<int>(lc.ol.cx()).HasColumnType(lc.ol.dK());
            b.Property<int?>(lc.ol.Hb()).HasColumnType(lc.ol.dK());
            b.Property<int?>(lc.ol.Ez()).HasColumnType(lc.ol.dK());
            b.Property<int?>(lc.ol.cy()).HasColumnType(lc.ol.dK());
            b.Property<bool>(lc.ol.KE()).HasColumnType(lc.ol.dK());
            b.HasKey(lc.ol.dM());
            b.HasIndex(lc.ol.HA());
            b.HasIndex(lc.ol.cx());
            b.HasIndex(lc.ol.Hb());
            b.HasIndex(lc.ol.Ez());
            b.HasIndex(lc.ol.cy());
            b.ToTable(lc.ol.gx());
        }

        private static void ConfigureEntity11(EntityTypeBuilder b)
        {
            b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            b.Property<string>(lc.ol.iN()).IsRequired().HasColumnType(lc.ol.dP());
            b.Property<string>(lc.ol.ie()).IsRequired().HasColumnType(lc.ol.dP());
            b.Property<decimal>(lc.ol.@in()).HasColumnType(lc.ol.dP());
            b.Property<decimal>(lc.ol.iO()).HasColumnType(lc.ol.dP());
            b.Property<string>(lc.ol.IB()).IsRequired().HasColumnType(lc.ol.dP());
            b.Property<decimal>(lc.ol.Ib()).HasColumnType(lc.ol.dP());
            b.Property<string>(lc.ol.io()).IsRequired().HasColumnType(lc.ol.dP());
            b.Property<decimal>(lc.ol.hz()).HasColumnType(lc.ol.dP());
            b.Property<DateTime>(lc.ol.EI()).HasColumnType(lc.ol.dP());
            b.Property<decimal>(lc.ol.gO()).HasColumnType(lc.ol.dP());
            b.HasKey(lc.ol.dM());
            b.ToTable(lc.ol.ek());
        }

        private static void ConfigureEntity12(EntityTypeBuilder b)
        {
            b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
            b.Property<string>(lc.ol.ee()).IsRequired().ValueGeneratedOnAdd().HasColumnType(lc.ol.dP()).HasDefaultValue(lc.ol.eJ());
            b.Property<int?>(lc.ol.fe()).HasColumnType(lc.ol.dK());
            b.Property<int?>(lc.ol.eP()).HasColumnType(lc.ol.dK());
            b.Property<DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
            b.Property<bool>(lc.ol.fn()).HasColumnType(lc.ol.dK());
            b.Property<string>(lc.ol.eY()).HasColumnType(lc.ol.dP());
            b.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
            b.Property<bool>(lc.ol.Ev()).HasColumnType(lc.ol.dK());
            b.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
            b.Property<bool>(lc.ol.ed()).HasColumnType(lc.ol.dK());
            b.Property<bool>(lc.ol.ID()).HasColumnType(lc.ol.dK());
            b.Property<bool>(lc.ol.FG()).HasColumnType(lc.ol.dK());
            b.Property<bool>(lc.ol.eE()).HasColumnType(lc.ol.dK());
            b.Property<decimal>(lc.ol.Id()).HasColumnType(lc.ol.HZ());
            b.Property<string>(lc.ol.cv()).IsRequired().HasColumnType(lc.ol.dP());
            b.Property<decimal?>(lc.ol.IE()).HasColumnType(lc.ol.Hz());
            b.Property<decimal>(lc.ol.ET()).HasColumnType(lc.ol.dS());
            b.Property<decimal>(lc.ol.Ib()).HasColumnType(lc.ol.HZ());
            b.Property<string>(lc.ol.em()).HasColumnType(lc.ol.dP());
            b.Property<decimal>(lc.ol.EZ()).HasColumnType(lc.ol.dS());
            b.Property<string>(lc.ol.Gb()).HasMaxLength(40).HasColumnType(lc.ol.dP());
            b.Property<bool>(lc.ol.Fg()).HasColumnType(lc.ol.dK());
            b.Property<DateTime?>(lc.ol.Fj()).HasColumnType(lc.ol.dP());
            b.Property<DateTime?>(lc.ol.hw()).HasColumnType(lc.ol.dP());
            b.Property<decimal?>(lc.ol.Ie()).HasColumnType(lc.ol.dS());
            b.Property<decimal?>(lc.ol.Ey()).HasColumnType(lc.ol.dS());
            b.Property<decimal?>(lc.ol.EY()).HasColumnType(lc.ol.dP());
            b.HasKey(lc.ol.dM());
            b.HasIndex(lc.ol.fe());
            b.HasIndex(lc.ol.eP());
            b.HasIndex(lc.ol.DL());
            b.HasIndex(lc.ol.eF());
            b.HasIndex(lc.ol.cv());
            b.HasIndex(lc.ol.em());
            b.HasIndex(lc.ol.Gb());
            b.ToTable(lc.ol.ck());
        }
    }
}
