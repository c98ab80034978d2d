/*
 * Configures fifteen entity types for the AddServiceOrders migration's model, with one method of
 * the nested class A per type. Each method takes an EntityTypeBuilder and declares properties by
 * name, giving each a CLR type and a store column type, then sets the primary key, any secondary
 * indexes and the table it maps to. Every column name, column type and table name is obtained by
 * calling lc.ol, so the methods contain no literal names. The methods share no state and never
 * call one another; each only changes the builder it is handed. Fourteen of them use a single
 * generated int key, and one uses a composite key.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class AddServiceOrders : Migration
    {
        private sealed partial class A
        {
            /// <summary>
            /// The int dM is generated on insert and becomes the key. cv is the only required
            /// string and is capped at 100 characters, while Jy may be null and may hold up to
            /// 2000. Only Gf gets a secondary index.
            /// </summary>
            internal void a(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                // ValueGeneratedOnAdd tells EF Core not to send a value for dM on insert and to
                // read back the value the store produces. Combined with HasKey(dM()) below, this
                // means new rows get their key from the database.
                ba.Property<int>(lc.ol.dM()).HasColumnType(lc.ol.dK()).ValueGeneratedOnAdd();
                ba.Property<int>(lc.ol.Gf()).HasColumnType(lc.ol.dK());
                ba.Property<int>(lc.ol.Jx()).HasColumnType(lc.ol.dK());
                // The bool properties are given dK(), the same column type used for the int
                // properties, so booleans and integers share one store type.
                ba.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.JY()).HasColumnType(lc.ol.dK());
                // IsRequired makes cv non-nullable. Without it, a string property stays optional
                // because string is a reference type.
                ba.Property<string>(lc.ol.cv()).HasColumnType(lc.ol.dP()).HasMaxLength(100).IsRequired();
                ba.Property<string>(lc.ol.Jy()).HasColumnType(lc.ol.dP()).HasMaxLength(2000);
                // Because int is a non-nullable CLR type, JN is required even though IsRequired is
                // not called; only types such as int? or string are optional by default.
                ba.Property<int>(lc.ol.JN()).HasColumnType(lc.ol.dK());
                ba.HasKey(lc.ol.dM());
                // HasIndex creates a non-unique index on Gf. It speeds lookups by that column but
                // enforces no uniqueness, since IsUnique is not called.
                ba.HasIndex(lc.ol.Gf());
                ba.ToTable(lc.ol.Ge());
            }
            /// <summary>
            /// This has the same generated dM key and the same required 100-character cv as a, plus
            /// the DateTime Hl. It has no secondary index.
            /// </summary>
            internal void B(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).HasColumnType(lc.ol.dK()).ValueGeneratedOnAdd();
                // The DateTime Hl is given dP(), the same column type used for the string columns,
                // rather than a type of its own.
                ba.Property<System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                ba.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.cv()).HasColumnType(lc.ol.dP()).HasMaxLength(100).IsRequired();
                ba.Property<int>(lc.ol.JN()).HasColumnType(lc.ol.dK());
                ba.HasKey(lc.ol.dM());
                ba.ToTable(lc.ol.Gc());
            }
            /// <summary>
            /// This type has the most string properties and the most indexes in the class. Five of
            /// its columns get their own index besides the key.
            /// </summary>
            internal void b(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).HasColumnType(lc.ol.dK()).ValueGeneratedOnAdd();
                ba.Property<int>(lc.ol.EF()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.ie()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.EG()).HasColumnType(lc.ol.dP()).HasMaxLength(50);
                ba.Property<string>(lc.ol.EH()).HasColumnType(lc.ol.dP()).HasMaxLength(100).IsRequired();
                ba.Property<string>(lc.ol.iF()).HasColumnType(lc.ol.dP()).HasMaxLength(50);
                // The @ prefix lets the C# keyword if be used as a method name. This is an
                // ordinary call to the member if on lc.ol.
                ba.Property<string>(lc.ol.@if()).HasColumnType(lc.ol.dP()).HasMaxLength(100);
                ba.Property<string>(lc.ol.iG()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.FJ()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.ig()).HasColumnType(lc.ol.dP());
                ba.Property<System.DateTime>(lc.ol.EI()).HasColumnType(lc.ol.dP());
                // Here cu is int?, so its column accepts null. In c, f and G the same name is a
                // non-null int, and in D it is a string. Each method configures only its own
                // entity, so these different definitions do not conflict.
                ba.Property<int?>(lc.ol.cu()).HasColumnType(lc.ol.dK());
                // Calling IsRequired before HasColumnType has the same effect as calling it after,
                // because every call in the chain configures the same property builder.
                ba.Property<string>(lc.ol.Ec()).IsRequired().HasColumnType(lc.ol.dP()).HasMaxLength(100);
                ba.HasKey(lc.ol.dM());
                ba.HasIndex(lc.ol.EF());
                ba.HasIndex(lc.ol.EG());
                ba.HasIndex(lc.ol.EH());
                ba.HasIndex(lc.ol.EI());
                ba.HasIndex(lc.ol.cu());
                ba.ToTable(lc.ol.EE());
            }
            internal void C(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).HasColumnType(lc.ol.dK()).ValueGeneratedOnAdd();
                ba.Property<System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                // eY is an optional string with no length cap, so its size is limited only by the
                // column type dP().
                ba.Property<string>(lc.ol.eY()).HasColumnType(lc.ol.dP());
                ba.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.cv()).HasColumnType(lc.ol.dP()).HasMaxLength(100).IsRequired();
                ba.HasKey(lc.ol.dM());
                ba.ToTable(lc.ol.ff());
            }
            internal void c(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).HasColumnType(lc.ol.dK()).ValueGeneratedOnAdd();
                // ht and hv may be null, while hu and hV must always have a value. All four
                // decimals share the column type dS().
                ba.Property<decimal?>(lc.ol.ht()).HasColumnType(lc.ol.dS());
                ba.Property<System.DateTime?>(lc.ol.hU()).HasColumnType(lc.ol.dP());
                ba.Property<decimal>(lc.ol.hu()).HasColumnType(lc.ol.dS());
                ba.Property<string>(lc.ol.FJ()).HasColumnType(lc.ol.dP());
                ba.Property<System.DateTime>(lc.ol.ct()).HasColumnType(lc.ol.dP());
                ba.Property<decimal>(lc.ol.hV()).HasColumnType(lc.ol.dS());
                ba.Property<int>(lc.ol.cu()).HasColumnType(lc.ol.dK());
                ba.Property<decimal?>(lc.ol.hv()).HasColumnType(lc.ol.dS());
                ba.HasKey(lc.ol.dM());
                ba.HasIndex(lc.ol.ct());
                ba.HasIndex(lc.ol.cu());
                ba.ToTable(lc.ol.co());
            }
            /// <summary>
            /// Of this type's six int? columns, all except eA get an index, and so does the
            /// DateTime DG. That gives six secondary indexes in total.
            /// </summary>
            internal void D(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).HasColumnType(lc.ol.dK()).ValueGeneratedOnAdd();
                ba.Property<decimal>(lc.ol.hX()).HasColumnType(lc.ol.dS());
                ba.Property<int?>(lc.ol.dn()).HasColumnType(lc.ol.dK());
                ba.Property<System.DateTime>(lc.ol.DG()).HasColumnType(lc.ol.dP());
                ba.Property<int?>(lc.ol.Ez()).HasColumnType(lc.ol.dK());
                ba.Property<int?>(lc.ol.cy()).HasColumnType(lc.ol.dK());
                ba.Property<int?>(lc.ol.eA()).HasColumnType(lc.ol.dK());
                ba.Property<int?>(lc.ol.Dp()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.IC()).HasColumnType(lc.ol.dP());
                ba.Property<int?>(lc.ol.dz()).HasColumnType(lc.ol.dK());
                ba.Property<int>(lc.ol.DX()).HasColumnType(lc.ol.dK());
                // Unlike in b, c, f and G, cu is a string here and has no index.
                ba.Property<string>(lc.ol.cu()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.Ec()).HasColumnType(lc.ol.dP());
                ba.HasKey(lc.ol.dM());
                ba.HasIndex(lc.ol.dn());
                ba.HasIndex(lc.ol.DG());
                ba.HasIndex(lc.ol.Ez());
                ba.HasIndex(lc.ol.cy());
                ba.HasIndex(lc.ol.Dp());
                ba.HasIndex(lc.ol.dz());
                ba.ToTable(lc.ol.dm());
            }
            internal void d(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).HasColumnType(lc.ol.dK()).ValueGeneratedOnAdd();
                ba.Property<System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.eY()).HasColumnType(lc.ol.dP());
                ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
                // cv is required here but has no maximum length. In a, B, C, e and h it is capped
                // at 100 characters, and in g at 50.
                ba.Property<string>(lc.ol.cv()).HasColumnType(lc.ol.dP()).IsRequired();
                ba.Property<int?>(lc.ol.ew()).HasColumnType(lc.ol.dK());
                ba.Property<System.DateTime?>(lc.ol.hw()).HasColumnType(lc.ol.dP());
                ba.HasKey(lc.ol.dM());
                // Even the bool eF gets its own index, as it does in H.
                ba.HasIndex(lc.ol.eF());
                ba.HasIndex(lc.ol.cv());
                ba.HasIndex(lc.ol.ew());
                ba.ToTable(lc.ol.eU());
            }
            internal void E(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                // Neither eP nor fF calls ValueGeneratedOnAdd, so the caller must supply both
                // values on insert.
                ba.Property<int>(lc.ol.eP()).HasColumnType(lc.ol.dK());
                ba.Property<int>(lc.ol.fF()).HasColumnType(lc.ol.dK());
                // Passing two names to HasKey makes the pair (eP, fF) the primary key. Each pair
                // may appear only once, but either value on its own may repeat, for example (1, 5)
                // and (1, 6).
                ba.HasKey(lc.ol.eP(), lc.ol.fF());
                // Only fF gets a separate index because the key's index already starts with eP.
                // Lookups by fF alone could not use that key index.
                ba.HasIndex(lc.ol.fF());
                ba.ToTable(lc.ol.fW());
            }
            internal void e(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).HasColumnType(lc.ol.dK()).ValueGeneratedOnAdd();
                ba.Property<System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.DU()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
                ba.Property<int>(lc.ol.iw()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.cv()).HasColumnType(lc.ol.dP()).HasMaxLength(100).IsRequired();
                ba.Property<int>(lc.ol.gt()).HasColumnType(lc.ol.dK());
                ba.Property<decimal>(lc.ol.Il()).HasColumnType(lc.ol.dP());
                ba.HasKey(lc.ol.dM());
                ba.ToTable(lc.ol.FL());
            }
            internal void F(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).HasColumnType(lc.ol.dK()).ValueGeneratedOnAdd();
                ba.Property<string>(lc.ol.eg()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.hW()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.eH()).HasColumnType(lc.ol.dP());
                ba.Property<System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.EO()).HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.Eo()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
                // cv is required, but like d and H it has no HasMaxLength, unlike most of the
                // other types.
                ba.Property<string>(lc.ol.cv()).HasColumnType(lc.ol.dP()).IsRequired();
                ba.Property<string>(lc.ol.eh()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.eI()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.cw()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.En()).HasColumnType(lc.ol.dP());
                ba.Property<string>(lc.ol.ei()).HasColumnType(lc.ol.dP());
                ba.Property<decimal>(lc.ol.dr()).HasColumnType(lc.ol.dS());
                ba.Property<System.DateTime?>(lc.ol.hw()).HasColumnType(lc.ol.dP());
                ba.HasKey(lc.ol.dM());
                // Both cv and cw are indexed; cw is an optional string, so rows where it is null
                // still appear in the index as null entries.
                ba.HasIndex(lc.ol.cv());
                ba.HasIndex(lc.ol.cw());
                ba.ToTable(lc.ol.cK());
            }
            internal void f(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).HasColumnType(lc.ol.dK()).ValueGeneratedOnAdd();
                ba.Property<decimal>(lc.ol.hX()).HasColumnType(lc.ol.dS());
                ba.Property<int>(lc.ol.cx()).HasColumnType(lc.ol.dK());
                ba.Property<System.DateTime>(lc.ol.DG()).HasColumnType(lc.ol.dP());
                ba.Property<bool>(lc.ol.EC()).HasColumnType(lc.ol.dK());
                // In this type IC is required, whereas in D the same name is an optional string.
                ba.Property<string>(lc.ol.IC()).HasColumnType(lc.ol.dP()).IsRequired();
                ba.Property<int>(lc.ol.cu()).HasColumnType(lc.ol.dK());
                ba.HasKey(lc.ol.dM());
                // cx, DG and cu each get an index, matching the int, DateTime and int types
                // declared above.
                ba.HasIndex(lc.ol.cx());
                ba.HasIndex(lc.ol.DG());
                ba.HasIndex(lc.ol.cu());
                ba.ToTable(lc.ol.ez());
            }
            internal void G(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).HasColumnType(lc.ol.dK()).ValueGeneratedOnAdd();
                ba.Property<bool>(lc.ol.Ej()).HasColumnType(lc.ol.dK());
                ba.Property<decimal>(lc.ol.hX()).HasColumnType(lc.ol.dS());
                ba.Property<int>(lc.ol.cx()).HasColumnType(lc.ol.dK());
                ba.Property<int?>(lc.ol.cy()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.EC()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.FJ()).HasColumnType(lc.ol.dP());
                // The DateTime cz is indexed together with cx, cy and cu. cy is int? here, so its
                // index can include null entries.
                ba.Property<System.DateTime>(lc.ol.cz()).HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.EK()).HasColumnType(lc.ol.dK());
                ba.Property<int>(lc.ol.cu()).HasColumnType(lc.ol.dK());
                ba.HasKey(lc.ol.dM());
                ba.HasIndex(lc.ol.cx());
                ba.HasIndex(lc.ol.cy());
                ba.HasIndex(lc.ol.cz());
                ba.HasIndex(lc.ol.cu());
                ba.ToTable(lc.ol.cR());
            }
            internal void g(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).HasColumnType(lc.ol.dK()).ValueGeneratedOnAdd();
                ba.Property<System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.FV()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
                // cv is capped at 50 characters here, which is stricter than the 100 used in a, B,
                // C, e and h.
                ba.Property<string>(lc.ol.cv()).HasColumnType(lc.ol.dP()).HasMaxLength(50).IsRequired();
                // Jf and JG are non-null doubles stored with column type fd(), which differs from
                // the dS() used for decimals.
                ba.Property<double>(lc.ol.Jf()).HasColumnType(lc.ol.fd());
                ba.Property<double>(lc.ol.JG()).HasColumnType(lc.ol.fd());
                ba.HasKey(lc.ol.dM());
                ba.HasIndex(lc.ol.FV());
                ba.ToTable(lc.ol.FU());
            }
            internal void H(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                // This is the smallest single-key type: a generated dM, a DateTime, a bool and a
                // required cv, with eF and cv indexed as in d.
                ba.Property<int>(lc.ol.dM()).HasColumnType(lc.ol.dK()).ValueGeneratedOnAdd();
                ba.Property<System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
                ba.Property<string>(lc.ol.cv()).HasColumnType(lc.ol.dP()).IsRequired();
                ba.HasKey(lc.ol.dM());
                ba.HasIndex(lc.ol.eF());
                ba.HasIndex(lc.ol.cv());
                ba.ToTable(lc.ol.en());
            }
            internal void h(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder ba)
            {
                ba.Property<int>(lc.ol.dM()).HasColumnType(lc.ol.dK()).ValueGeneratedOnAdd();
                ba.Property<System.DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
                ba.Property<int>(lc.ol.DU()).HasColumnType(lc.ol.dK());
                ba.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
                // fD and fE are double?, so unlike g's doubles they may be stored as null, though
                // they use the same column type fd().
                ba.Property<double?>(lc.ol.fD()).HasColumnType(lc.ol.fd());
                ba.Property<double?>(lc.ol.fE()).HasColumnType(lc.ol.fd());
                ba.Property<string>(lc.ol.cv()).HasColumnType(lc.ol.dP()).HasMaxLength(100).IsRequired();
                ba.HasKey(lc.ol.dM());
                // This maps to table Ft. Like B, C and e, h defines no secondary index, so only
                // the key dM is indexed.
                ba.ToTable(lc.ol.Ft());
            }
        }

    }
}
