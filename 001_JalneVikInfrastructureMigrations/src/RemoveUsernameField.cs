/*
 * Migrates the USUARIO table from username-plus-email sign-in to email alone, and records the
 * model that results. Up drops the USU_USERNAME column and its unique index, then puts a unique
 * index on USU_EMAIL. Down undoes those steps in the opposite order and refills the username
 * column from each row's email, so that its unique index can be rebuilt. BuildTargetModel never
 * touches the database: Entity Framework Core reads it as this migration's target model,
 * describing every entity, column type, index and relationship as they stand once Up has run. The
 * [Migration] identifier fixes where this step falls among the migrations applied to
 * JalneVikDbContext.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(JalneVikDbContext))]
    [Migration("20260610135352_RemoveUsernameField")]
    public class RemoveUsernameField : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // IX_USUARIO_USERNAME is built on USU_USERNAME, so it is removed first. No index is
            // then left referring to the column that the next step deletes.
            migrationBuilder.DropIndex(
                name: "IX_USUARIO_USERNAME",
                table: "USUARIO");

            // Every stored username is lost here, because Up copies those values nowhere before
            // dropping the column.
            migrationBuilder.DropColumn(
                name: "USU_USERNAME",
                table: "USUARIO");

            // Email must now identify a user on its own, so it gets a unique index. Creating it
            // fails if two existing rows already share a USU_EMAIL value, for example two accounts
            // with the same address, and the migration fails at this step.
            migrationBuilder.CreateIndex(
                name: "IX_USUARIO_EMAIL",
                table: "USUARIO",
                column: "USU_EMAIL",
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down runs Up's three steps backwards. Removing IX_USUARIO_EMAIL first restores the
            // index layout from before Up, where uniqueness sat on the username column instead.
            migrationBuilder.DropIndex(
                name: "IX_USUARIO_EMAIL",
                table: "USUARIO");

            // The column is NOT NULL, so every row already in the table first receives the
            // empty-string default rather than its former value, and then a copy of its email.
            migrationBuilder.AddColumn<string>(
                name: "USU_USERNAME",
                table: "USUARIO",
                type: "TEXT",
                nullable: false,
                defaultValue: "");

            // USU_EMAIL was unique until the index above was dropped, so each row gets a distinct
            // value and the unique index below can be created.
            migrationBuilder.Sql("UPDATE USUARIO SET USU_USERNAME = USU_EMAIL;");

            // This index is built only after the UPDATE above. If it were created while every row
            // still held the same default value, a table with two users would already contain two
            // equal values, and the unique index could not be created. With an empty table or a
            // single row, the order would not matter.
            migrationBuilder.CreateIndex(
                name: "IX_USUARIO_USERNAME",
                table: "USUARIO",
                column: "USU_USERNAME",
                unique: true);
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Describes the whole model after Up, for Entity Framework Core to use as this
            // migration's target model. Entities are named by strings instead of CLR types, so the
            // description does not depend on the entity classes as they exist later. The
            // ProductVersion annotation records which Entity Framework Core build produced the
            // description.
            modelBuilder.HasAnnotation("ProductVersion", "10.0.0");

            // Every entity block follows the same pattern: columns with their store types, then
            // the key, the indexes and the table name. ValueGeneratedOnAdd on ID lets the database
            // assign the integer key on insert. HasIndex without IsUnique only speeds lookups and
            // allows repeated values, so ACCION, ENTIDAD, ENTIDAD_ID, FECHA_HORA and USUARIO_ID
            // may all repeat across audit rows.
            modelBuilder.Entity("JalneVik.Core.Entities.RegistroAuditoria", z =>
            {
                z.Property<int>("ID").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                z.Property<int>("ACCION").HasColumnType("INTEGER");
                z.Property<string>("TIPO_REGISTRO").HasColumnType("TEXT");
                z.Property<string>("ENTIDAD").HasMaxLength(50).HasColumnType("TEXT");
                // ENTIDAD_ID is required text capped at 100 characters. HasMaxLength is recorded
                // in the model, and whether the store enforces it depends on the database
                // provider.
                z.Property<string>("ENTIDAD_ID").IsRequired().HasMaxLength(100).HasColumnType("TEXT");
                z.Property<string>("DIRECCION_IP").HasMaxLength(50).HasColumnType("TEXT");
                z.Property<string>("EQUIPO").HasMaxLength(100).HasColumnType("TEXT");
                z.Property<string>("VALORES_ANTERIORES").HasColumnType("TEXT");
                z.Property<string>("OBSERVACIONES").HasColumnType("TEXT");
                z.Property<string>("VALORES_NUEVOS").HasColumnType("TEXT");
                z.Property<DateTime>("FECHA_HORA").HasColumnType("TEXT");
                // USUARIO_ID is a nullable, indexed integer. The relationship blocks further down
                // declare no foreign key for this entity, so the model does not tie it to USUARIO
                // rows. NOMBRE_USUARIO sits beside it as required text.
                z.Property<int?>("USUARIO_ID").HasColumnType("INTEGER");
                z.Property<string>("NOMBRE_USUARIO").IsRequired().HasMaxLength(100).HasColumnType("TEXT");

                z.HasKey("ID");

                z.HasIndex("ACCION");
                z.HasIndex("ENTIDAD");
                z.HasIndex("ENTIDAD_ID");
                z.HasIndex("FECHA_HORA");
                z.HasIndex("USUARIO_ID");

                z.ToTable("REGISTROS_AUDITORIA");
            });

            // The closing amount, closing date and DIFERENCIA are nullable, while MONTO_APERTURA
            // and TOTAL_VENTAS are not. A session row can therefore be stored before any closing
            // values exist. decimal(18,2) allows 18 digits with two after the point, so the
            // largest value is 9999999999999999.99.
            modelBuilder.Entity("JalneVik.Core.Entities.SesionCaja", z =>
            {
                z.Property<int>("ID").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                z.Property<decimal?>("MONTO_CIERRE").HasColumnType("decimal(18,2)");
                z.Property<DateTime?>("FECHA_CIERRE").HasColumnType("TEXT");
                z.Property<decimal>("MONTO_APERTURA").HasColumnType("decimal(18,2)");
                z.Property<string>("OBSERVACIONES").HasColumnType("TEXT");
                z.Property<DateTime>("FECHA").HasColumnType("TEXT");
                z.Property<decimal>("TOTAL_VENTAS").HasColumnType("decimal(18,2)");
                z.Property<int>("USUARIO_ID").HasColumnType("INTEGER");
                z.Property<decimal?>("DIFERENCIA").HasColumnType("decimal(18,2)");

                z.HasKey("ID");

                z.HasIndex("FECHA");
                z.HasIndex("USUARIO_ID");

                z.ToTable("SESIONES_CAJA");
            });

            // Each movement belongs to exactly one session through SESION_CAJA_ID. It can also
            // point to at most one row each through ABONO_ID, VENTA_ID, DEVOLUCION_ID, COMPRA_ID
            // and PAGO_PROVEEDOR_ID, all of which are nullable. DEVOLUCION_ID has neither an index
            // nor a relationship in this model, unlike the other four.
            modelBuilder.Entity("JalneVik.Core.Entities.MovimientoCaja", z =>
            {
                z.Property<int>("ID").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                z.Property<decimal>("MONTO").HasColumnType("decimal(18,2)");
                z.Property<int>("SESION_CAJA_ID").HasColumnType("INTEGER");
                z.Property<DateTime>("FECHA_OPERACION").HasColumnType("TEXT");
                z.Property<int?>("ABONO_ID").HasColumnType("INTEGER");
                z.Property<int?>("VENTA_ID").HasColumnType("INTEGER");
                z.Property<int?>("DEVOLUCION_ID").HasColumnType("INTEGER");
                z.Property<int?>("COMPRA_ID").HasColumnType("INTEGER");
                z.Property<string>("MOTIVO").HasColumnType("TEXT");
                z.Property<int?>("PAGO_PROVEEDOR_ID").HasColumnType("INTEGER");
                z.Property<int>("TIPO").HasColumnType("INTEGER");
                z.Property<string>("USUARIO_ID").HasColumnType("TEXT");
                z.Property<string>("NOMBRE_USUARIO").HasColumnType("TEXT");

                z.HasKey("ID");

                z.HasIndex("SESION_CAJA_ID");
                z.HasIndex("FECHA_OPERACION");
                z.HasIndex("ABONO_ID");
                z.HasIndex("VENTA_ID");
                z.HasIndex("COMPRA_ID");
                z.HasIndex("PAGO_PROVEEDOR_ID");

                z.ToTable("MOVIMIENTOS_CAJA");
            });

            // Only NOMBRE is required. NOMBRE and DOCUMENTO are indexed without IsUnique, so two
            // clients may share a name or a document number. LIMITE_CREDITO uses decimal(18,2) and
            // PLAZO_CREDITO is a plain integer.
            modelBuilder.Entity("JalneVik.Core.Entities.Cliente", z =>
            {
                z.Property<int>("ID").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                z.Property<string>("DIRECCION").HasColumnType("TEXT");
                z.Property<string>("CORREO").HasColumnType("TEXT");
                z.Property<string>("TELEFONO").HasColumnType("TEXT");
                z.Property<DateTime>("FECHA_CREACION").HasColumnType("TEXT");
                z.Property<string>("CIUDAD").HasColumnType("TEXT");
                z.Property<int>("PLAZO_CREDITO").HasColumnType("INTEGER");
                z.Property<bool>("ACTIVO").HasColumnType("INTEGER");
                z.Property<string>("NOMBRE").IsRequired().HasColumnType("TEXT");
                z.Property<string>("DEPARTAMENTO").HasColumnType("TEXT");
                z.Property<string>("PAIS").HasColumnType("TEXT");
                z.Property<string>("DOCUMENTO").HasColumnType("TEXT");
                z.Property<string>("CONTACTO").HasColumnType("TEXT");
                z.Property<string>("REFERENCIA").HasColumnType("TEXT");
                z.Property<decimal>("LIMITE_CREDITO").HasColumnType("decimal(18,2)");
                z.Property<DateTime?>("FECHA_MODIFICACION").HasColumnType("TEXT");

                z.HasKey("ID");

                z.HasIndex("NOMBRE");
                z.HasIndex("DOCUMENTO");

                z.ToTable("CLIENTES");
            });

            // An Abono must name a client and a user, but it may leave VENTA_ID empty, so a
            // payment is not necessarily tied to a single sale. ANULADO and ES_EFECTIVO are
            // booleans stored in INTEGER columns as 0 or 1.
            modelBuilder.Entity("JalneVik.Core.Entities.Abono", z =>
            {
                z.Property<int>("ID").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                z.Property<bool>("ANULADO").HasColumnType("INTEGER");
                z.Property<decimal>("MONTO").HasColumnType("decimal(18,2)");
                z.Property<int>("CLIENTE_ID").HasColumnType("INTEGER");
                z.Property<int?>("VENTA_ID").HasColumnType("INTEGER");
                z.Property<bool>("ES_EFECTIVO").HasColumnType("INTEGER");
                z.Property<string>("OBSERVACIONES").HasColumnType("TEXT");
                z.Property<DateTime>("FECHA_PAGO").HasColumnType("TEXT");
                z.Property<int>("METODO_PAGO").HasColumnType("INTEGER");
                z.Property<int>("USUARIO_ID").HasColumnType("INTEGER");

                z.HasKey("ID");

                z.HasIndex("CLIENTE_ID");
                z.HasIndex("VENTA_ID");
                z.HasIndex("FECHA_PAGO");
                z.HasIndex("USUARIO_ID");

                z.ToTable("ABONOS");
            });

            // CLIENTE_ID is nullable, which the SetNull rule in the relationship blocks requires.
            // PORCENTAJE_IMPUESTO is decimal(5,2), so its largest value is 999.99, while IMPUESTO,
            // TOTAL and TOTAL_COSTO use decimal(18,2).
            modelBuilder.Entity("JalneVik.Core.Entities.Venta", z =>
            {
                z.Property<int>("ID").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                z.Property<bool>("ANULADO").HasColumnType("INTEGER");
                z.Property<DateTime>("FECHA_CREACION").HasColumnType("TEXT");
                z.Property<int?>("CLIENTE_ID").HasColumnType("INTEGER");
                z.Property<DateTime>("FECHA_OPERACION").HasColumnType("TEXT");
                z.Property<DateTime?>("FECHA_VENCIMIENTO").HasColumnType("TEXT");
                z.Property<string>("TIPO_DOCUMENTO").HasColumnType("TEXT");
                z.Property<decimal>("IMPUESTO").HasColumnType("decimal(18,2)");
                z.Property<decimal>("PORCENTAJE_IMPUESTO").HasColumnType("decimal(5,2)");
                z.Property<int>("MODALIDAD").HasColumnType("INTEGER");
                z.Property<string>("NUMERO").IsRequired().HasColumnType("TEXT");
                z.Property<bool>("SINCRONIZADO").HasColumnType("INTEGER");
                z.Property<bool>("ES_CREDITO").HasColumnType("INTEGER");
                z.Property<decimal>("CAMBIO").HasColumnType("TEXT");
                z.Property<string>("OBSERVACIONES").HasColumnType("TEXT");
                z.Property<int>("METODO_PAGO").HasColumnType("INTEGER");
                z.Property<int>("PLAZO_DIAS").HasColumnType("INTEGER");
                z.Property<int>("CORRELATIVO").HasColumnType("INTEGER");
                z.Property<decimal>("TOTAL").HasColumnType("decimal(18,2)");
                z.Property<decimal>("TOTAL_COSTO").HasColumnType("decimal(18,2)");
                z.Property<int>("USUARIO_ID").HasColumnType("INTEGER");

                z.HasKey("ID");

                z.HasIndex("CLIENTE_ID");
                z.HasIndex("FECHA_OPERACION");
                // This is the only unique index on VENTAS: inserting a second sale with an
                // existing NUMERO fails. CORRELATIVO on the next line is indexed but may repeat.
                z.HasIndex("NUMERO").IsUnique();
                z.HasIndex("CORRELATIVO");
                z.HasIndex("USUARIO_ID");

                z.ToTable("VENTAS");
            });

            // A sale line carries its own product description, unit and prices next to PRODUCTO_ID
            // and an optional VARIANTE_ID. LINEA and POSICION are separate integers that the model
            // does not constrain.
            modelBuilder.Entity("JalneVik.Core.Entities.VentaDetalle", z =>
            {
                z.Property<int>("ID").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                // CODIGO combines IsRequired, ValueGeneratedOnAdd and a column default. When an
                // insert leaves the property at its CLR default, Entity Framework Core omits it
                // and the database default fills the column, so the stored value is never null.
                // Producto and CompraDetalle configure CODIGO the same way.
                z.Property<string>("CODIGO").IsRequired().ValueGeneratedOnAdd().HasColumnType("TEXT").HasDefaultValue("");
                z.Property<decimal>("PRECIO_UNITARIO").HasColumnType("TEXT");
                z.Property<decimal>("PRECIO_ORIGINAL").HasColumnType("TEXT");
                z.Property<decimal>("PORCENTAJE_DESCUENTO").HasColumnType("TEXT");
                z.Property<int>("VENTA_ID").HasColumnType("INTEGER");
                z.Property<decimal>("MONTO_DESCUENTO").HasColumnType("TEXT");
                z.Property<int>("LINEA").HasColumnType("INTEGER");
                z.Property<int>("PRODUCTO_ID").HasColumnType("INTEGER");
                z.Property<string>("DESCRIPCION_PRODUCTO").IsRequired().HasColumnType("TEXT");
                z.Property<int?>("VARIANTE_ID").HasColumnType("INTEGER");
                // CANTIDAD keeps four decimal places, for example 0.3750 of a unit, while
                // SUBTOTAL_LINEA and TOTAL_COSTO keep two.
                z.Property<decimal>("CANTIDAD").HasColumnType("decimal(18,4)");
                z.Property<decimal>("TOTAL_COSTO").HasColumnType("decimal(18,2)");
                z.Property<string>("UNIDAD_MEDIDA").IsRequired().HasColumnType("TEXT");
                z.Property<decimal>("SUBTOTAL_LINEA").HasColumnType("decimal(18,2)");
                z.Property<int>("POSICION").HasColumnType("INTEGER");

                z.HasKey("ID");

                z.HasIndex("VENTA_ID");
                z.HasIndex("PRODUCTO_ID");
                z.HasIndex("VARIANTE_ID");

                z.ToTable("VENTA_DETALLES");
            });

            // A return names its sale, the specific sale line and a user, all required and each
            // indexed. CANTIDAD uses the same decimal(18,4) precision as the sale line's quantity.
            modelBuilder.Entity("JalneVik.Core.Entities.DevolucionVenta", z =>
            {
                z.Property<int>("ID").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                z.Property<decimal>("MONTO").HasColumnType("decimal(18,2)");
                z.Property<int>("VENTA_ID").HasColumnType("INTEGER");
                z.Property<int>("VENTA_DETALLE_ID").HasColumnType("INTEGER");
                z.Property<decimal>("CANTIDAD").HasColumnType("decimal(18,4)");
                z.Property<string>("MOTIVO").HasColumnType("TEXT");
                z.Property<DateTime>("FECHA_DEVOLUCION").HasColumnType("TEXT");
                z.Property<int>("USUARIO_ID").HasColumnType("INTEGER");

                z.HasKey("ID");

                z.HasIndex("VENTA_ID");
                z.HasIndex("VENTA_DETALLE_ID");
                z.HasIndex("USUARIO_ID");

                z.ToTable("DEVOLUCIONES_VENTA");
            });

            // Holds CLIENTE_ID, VENTA_ID, SALDO_PENDIENTE, CUOTAS and FECHA_LIMITE, none of them
            // nullable. Both foreign keys are indexed, and both cascade in the relationship blocks
            // below.
            modelBuilder.Entity("JalneVik.Core.Entities.CreditoVenta", z =>
            {
                z.Property<int>("ID").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                z.Property<int>("CLIENTE_ID").HasColumnType("INTEGER");
                z.Property<decimal>("SALDO_PENDIENTE").HasColumnType("TEXT");
                z.Property<int>("CUOTAS").HasColumnType("INTEGER");
                z.Property<int>("VENTA_ID").HasColumnType("INTEGER");
                z.Property<DateTime>("FECHA_LIMITE").HasColumnType("TEXT");

                z.HasKey("ID");

                z.HasIndex("CLIENTE_ID");
                z.HasIndex("VENTA_ID");

                z.ToTable("CREDITOS_VENTA");
            });

            // Has no index besides the key and takes part in no relationship. Nothing in the model
            // limits the table to a single row.
            modelBuilder.Entity("JalneVik.Core.Entities.Configuracion", z =>
            {
                z.Property<int>("ID").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                z.Property<decimal>("IMPUESTO").HasColumnType("TEXT");
                z.Property<decimal>("PORCENTAJE_IMPUESTO").HasColumnType("TEXT");
                z.Property<bool>("IMPRIMIR_TICKET").HasColumnType("INTEGER");
                z.Property<bool>("PERMITIR_STOCK_NEGATIVO").HasColumnType("INTEGER");
                z.Property<decimal>("LIMITE_DESCUENTO").HasColumnType("TEXT");
                z.Property<int>("DIAS_CREDITO").HasColumnType("INTEGER");
                z.Property<DateTime>("FECHA_MODIFICACION").HasColumnType("TEXT");

                z.HasKey("ID");

                z.ToTable("CONFIGURACION");
            });

            // Each row stores a product's previous and new price to two decimals, together with a
            // date. FECHA and PRODUCTO_ID are indexed for lookups by day or by product.
            modelBuilder.Entity("JalneVik.Core.Entities.CambioPrecio", z =>
            {
                z.Property<int>("ID").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                z.Property<decimal>("PRECIO_ANTERIOR").HasColumnType("decimal(18,2)");
                z.Property<DateTime>("FECHA").HasColumnType("TEXT");
                z.Property<int>("PRODUCTO_ID").HasColumnType("INTEGER");
                z.Property<decimal>("PRECIO_NUEVO").HasColumnType("decimal(18,2)");

                z.HasKey("ID");

                z.HasIndex("FECHA");
                z.HasIndex("PRODUCTO_ID");

                z.ToTable("CAMBIOS_PRECIO");
            });

            // Stands alone, with no foreign key and no index besides ID. CODIGO_PRODUCTO and
            // DESCRIPCION_PRODUCTO are required text that no constraint in this model links to
            // PRODUCTOS.
            modelBuilder.Entity("JalneVik.Core.Entities.DocumentoHistorico", z =>
            {
                z.Property<int>("ID").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                z.Property<string>("NUMERO_DOCUMENTO").IsRequired().HasColumnType("TEXT");
                z.Property<string>("TIPO_REGISTRO").IsRequired().HasColumnType("TEXT");
                z.Property<decimal>("CANTIDAD_ANTERIOR").HasColumnType("TEXT");
                z.Property<decimal>("CANTIDAD_NUEVA").HasColumnType("TEXT");
                z.Property<string>("DESCRIPCION_PRODUCTO").IsRequired().HasColumnType("TEXT");
                z.Property<decimal>("CANTIDAD").HasColumnType("TEXT");
                z.Property<string>("CODIGO_PRODUCTO").IsRequired().HasColumnType("TEXT");
                z.Property<decimal>("TOTAL").HasColumnType("TEXT");
                z.Property<DateTime>("FECHA_HORA").HasColumnType("TEXT");
                z.Property<decimal>("SUBTOTAL_LINEA").HasColumnType("TEXT");

                z.HasKey("ID");

                z.ToTable("DOCUMENTOS_HISTORICOS");
            });

            // Stock and cost keep four decimals (CANTIDAD, COSTO), the sale prices two, and PESO
            // three. PESO, COSTO_PROMEDIO, STOCK_MINIMO and STOCK_MAXIMO are nullable, so a
            // product can be saved without them. ACTIVO, SINCRONIZADO and NOMBRE are indexed, none
            // of them uniquely, so two products may share a name.
            modelBuilder.Entity("JalneVik.Core.Entities.Producto", z =>
            {
                z.Property<int>("ID").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                z.Property<string>("CODIGO").IsRequired().ValueGeneratedOnAdd().HasColumnType("TEXT").HasDefaultValue("");
                z.Property<DateTime>("FECHA_CREACION").HasColumnType("TEXT");
                z.Property<string>("DESCRIPCION").HasColumnType("TEXT");
                z.Property<bool>("ACTIVO").HasColumnType("INTEGER");
                z.Property<bool>("ES_SERVICIO").HasColumnType("INTEGER");
                z.Property<bool>("SINCRONIZADO").HasColumnType("INTEGER");
                z.Property<bool>("EXENTO_IMPUESTO").HasColumnType("INTEGER");
                z.Property<bool>("CONTROLA_STOCK").HasColumnType("INTEGER");
                z.Property<bool>("PERMITE_DECIMALES").HasColumnType("INTEGER");
                z.Property<decimal>("COSTO").HasColumnType("decimal(18,4)");
                z.Property<string>("NOMBRE").IsRequired().HasColumnType("TEXT");
                z.Property<decimal?>("PESO").HasColumnType("decimal(18,3)");
                z.Property<decimal>("PRECIO_VENTA").HasColumnType("decimal(18,2)");
                z.Property<decimal>("CANTIDAD").HasColumnType("decimal(18,4)");
                z.Property<decimal>("PRECIO_MAYORISTA").HasColumnType("decimal(18,2)");
                z.Property<DateTime?>("FECHA_MODIFICACION").HasColumnType("TEXT");
                z.Property<decimal?>("COSTO_PROMEDIO").HasColumnType("decimal(18,2)");
                z.Property<decimal?>("STOCK_MINIMO").HasColumnType("decimal(18,2)");
                z.Property<decimal?>("STOCK_MAXIMO").HasColumnType("TEXT");

                z.HasKey("ID");

                z.HasIndex("ACTIVO");
                z.HasIndex("SINCRONIZADO");
                z.HasIndex("NOMBRE");

                z.ToTable("PRODUCTOS");
            });

            // VARIANTE_ID is optional, so a code can belong to the product as a whole rather than
            // to one variant. PRINCIPAL and IMPRESO are INTEGER-stored flags.
            modelBuilder.Entity("JalneVik.Core.Entities.ProductoCodigo", z =>
            {
                z.Property<int>("ID").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                z.Property<string>("CODIGO_BARRAS").IsRequired().HasColumnType("TEXT");
                z.Property<DateTime>("FECHA_CREACION").HasColumnType("TEXT");
                z.Property<bool>("PRINCIPAL").HasColumnType("INTEGER");
                z.Property<bool>("IMPRESO").HasColumnType("INTEGER");
                z.Property<int>("PRODUCTO_ID").HasColumnType("INTEGER");
                z.Property<int?>("VARIANTE_ID").HasColumnType("INTEGER");

                z.HasKey("ID");

                // Uniqueness covers the whole table, not each product: the same barcode cannot be
                // stored twice, whether for two products or for two variants.
                z.HasIndex("CODIGO_BARRAS").IsUnique();
                z.HasIndex("PRODUCTO_ID");
                z.HasIndex("VARIANTE_ID");

                z.ToTable("PRODUCTO_CODIGOS");
            });

            // Each variant belongs to one required product. Its own CODIGO_BARRAS is optional and
            // unindexed, so the model puts no uniqueness on it, unlike
            // PRODUCTO_CODIGOS.CODIGO_BARRAS. UNIDAD_MEDIDA is required, TALLA and COLOR are
            // optional, and PRECIO_UNITARIO keeps three decimals.
            modelBuilder.Entity("JalneVik.Core.Entities.ProductoVariante", z =>
            {
                z.Property<int>("ID").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                z.Property<string>("CODIGO_BARRAS").HasColumnType("TEXT");
                z.Property<decimal>("PRECIO_UNITARIO").HasColumnType("decimal(18,3)");
                z.Property<decimal>("FACTOR_CONVERSION").HasColumnType("decimal(18,2)");
                z.Property<bool>("PREDETERMINADA").HasColumnType("INTEGER");
                z.Property<bool>("SINCRONIZADO").HasColumnType("INTEGER");
                z.Property<bool>("EXENTO_IMPUESTO").HasColumnType("INTEGER");
                z.Property<bool>("PERMITE_DECIMALES").HasColumnType("INTEGER");
                z.Property<int>("PRODUCTO_ID").HasColumnType("INTEGER");
                z.Property<decimal>("PRECIO_VENTA").HasColumnType("TEXT");
                z.Property<decimal?>("PRECIO_MAYORISTA").HasColumnType("decimal(18,2)");
                z.Property<string>("UNIDAD_MEDIDA").IsRequired().HasColumnType("TEXT");
                z.Property<string>("TALLA").HasColumnType("TEXT");
                z.Property<string>("COLOR").HasColumnType("TEXT");
                z.Property<decimal?>("STOCK_MINIMO").HasColumnType("decimal(18,2)");

                z.HasKey("ID");

                z.HasIndex("SINCRONIZADO");
                z.HasIndex("PRODUCTO_ID");

                z.ToTable("PRODUCTO_VARIANTES");
            });

            // Each promotion must name one product. PRIORIDAD and MODALIDAD are plain integers,
            // and CANTIDAD_MINIMA uses decimal(18,2).
            modelBuilder.Entity("JalneVik.Core.Entities.Promocion", z =>
            {
                z.Property<int>("ID").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                z.Property<int>("PRIORIDAD").HasColumnType("INTEGER");
                z.Property<DateTime>("FECHA_CREACION").HasColumnType("TEXT");
                z.Property<int>("MODALIDAD").HasColumnType("INTEGER");
                z.Property<decimal>("PORCENTAJE_DESCUENTO").HasColumnType("TEXT");
                z.Property<decimal>("CANTIDAD_MINIMA").HasColumnType("decimal(18,2)");
                z.Property<DateTime?>("FECHA_FIN").HasColumnType("TEXT");
                z.Property<bool>("ACTIVO").HasColumnType("INTEGER");
                z.Property<string>("NOMBRE").IsRequired().HasColumnType("TEXT");
                z.Property<int>("PRODUCTO_ID").HasColumnType("INTEGER");
                z.Property<DateTime>("FECHA_INICIO").HasColumnType("TEXT");

                z.HasKey("ID");

                z.HasIndex("PRODUCTO_ID");
                // The composite index is ordered FECHA_INICIO, then FECHA_FIN. A query filtering
                // on FECHA_INICIO, or on both columns, can use it, while one filtering on
                // FECHA_FIN alone generally cannot. FECHA_FIN is nullable, so a promotion row may
                // have no end date.
                z.HasIndex("FECHA_INICIO", "FECHA_FIN");

                z.ToTable("PROMOCIONES");
            });

            // A purchase requires a supplier, a user and an invoice number. FECHA_RECEPCION is
            // nullable, so a row can exist before a reception date is stored. CORRELATIVO is an
            // integer with no index.
            modelBuilder.Entity("JalneVik.Core.Entities.Compra", z =>
            {
                z.Property<int>("ID").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                z.Property<bool>("ANULADO").HasColumnType("INTEGER");
                z.Property<string>("OBSERVACIONES").HasColumnType("TEXT");
                z.Property<DateTime>("FECHA_COMPRA").HasColumnType("TEXT");
                z.Property<string>("NUMERO_FACTURA").IsRequired().HasColumnType("TEXT");
                z.Property<decimal>("SUBTOTAL").HasColumnType("TEXT");
                z.Property<int>("METODO_PAGO").HasColumnType("INTEGER");
                z.Property<DateTime?>("FECHA_RECEPCION").HasColumnType("TEXT");
                z.Property<int>("CORRELATIVO").HasColumnType("INTEGER");
                z.Property<int>("PROVEEDOR_ID").HasColumnType("INTEGER");
                z.Property<decimal>("TOTAL_COSTO").HasColumnType("decimal(18,2)");
                z.Property<int>("USUARIO_ID").HasColumnType("INTEGER");

                z.HasKey("ID");

                z.HasIndex("FECHA_COMPRA");
                // NUMERO_FACTURA is unique across all purchases, not per supplier. Two invoices
                // from different suppliers that carry the same number cannot both be stored.
                z.HasIndex("NUMERO_FACTURA").IsUnique();
                z.HasIndex("PROVEEDOR_ID");
                z.HasIndex("USUARIO_ID");

                z.ToTable("COMPRAS");
            });

            // Each payment belongs to one Compra. NUMERO_COMPROBANTE is required but neither
            // indexed nor unique, so two payments may repeat it.
            modelBuilder.Entity("JalneVik.Core.Entities.PagoCompra", z =>
            {
                z.Property<int>("ID").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                z.Property<bool>("ANULADO").HasColumnType("INTEGER");
                z.Property<decimal>("MONTO").HasColumnType("decimal(18,2)");
                z.Property<string>("NUMERO_COMPROBANTE").IsRequired().HasColumnType("TEXT");
                z.Property<bool>("CONFIRMADO").HasColumnType("INTEGER");
                z.Property<int>("COMPRA_ID").HasColumnType("INTEGER");

                z.HasKey("ID");

                z.HasIndex("COMPRA_ID");

                z.ToTable("PAGOS_COMPRA");
            });

            // A purchase line needs a purchase and a product, and may name a variant. CANTIDAD and
            // CANTIDAD_RECIBIDA are separate decimal(18,4) columns, and the model does not derive
            // either one from the other.
            modelBuilder.Entity("JalneVik.Core.Entities.CompraDetalle", z =>
            {
                z.Property<int>("ID").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                z.Property<string>("CODIGO").IsRequired().ValueGeneratedOnAdd().HasColumnType("TEXT").HasDefaultValue("");
                z.Property<decimal>("PRECIO_UNITARIO").HasColumnType("TEXT");
                z.Property<int>("PRODUCTO_ID").HasColumnType("INTEGER");
                z.Property<int?>("VARIANTE_ID").HasColumnType("INTEGER");
                z.Property<int>("COMPRA_ID").HasColumnType("INTEGER");
                z.Property<decimal>("CANTIDAD").HasColumnType("decimal(18,4)");
                z.Property<decimal>("CANTIDAD_RECIBIDA").HasColumnType("decimal(18,4)");
                z.Property<decimal>("TOTAL_COSTO").HasColumnType("decimal(18,2)");
                z.Property<decimal>("COSTO_UNITARIO").HasColumnType("decimal(18,2)");
                z.Property<string>("UNIDAD_MEDIDA").HasColumnType("TEXT");

                z.HasKey("ID");

                z.HasIndex("PRODUCTO_ID");
                z.HasIndex("VARIANTE_ID");
                z.HasIndex("COMPRA_ID");

                z.ToTable("COMPRA_DETALLES");
            });

            // GRUPO_ID is indexed but has no relationship, so rows that share a GRUPO_ID are
            // grouped only by holding equal values. CODIGO_INTERNO and NOMBRE are required, and
            // neither is unique.
            modelBuilder.Entity("JalneVik.Core.Entities.ProductoEquivalente", z =>
            {
                z.Property<int>("ID").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                z.Property<string>("ALIAS").HasColumnType("TEXT");
                z.Property<int>("GRUPO_ID").HasColumnType("INTEGER");
                z.Property<string>("DESCRIPCION").HasColumnType("TEXT");
                z.Property<bool>("ACTIVO").HasColumnType("INTEGER");
                z.Property<string>("CODIGO_INTERNO").IsRequired().HasColumnType("TEXT");
                z.Property<string>("NOMBRE").IsRequired().HasColumnType("TEXT");
                z.Property<string>("MARCA").HasColumnType("TEXT");
                z.Property<string>("MODELO").HasColumnType("TEXT");
                z.Property<int>("PRODUCTO_ID").HasColumnType("INTEGER");
                z.Property<decimal>("PRECIO_MAYORISTA").HasColumnType("decimal(18,2)");
                z.Property<decimal>("STOCK_MINIMO").HasColumnType("decimal(18,2)");

                z.HasKey("ID");

                z.HasIndex("GRUPO_ID");
                z.HasIndex("PRODUCTO_ID");

                z.ToTable("PRODUCTOS_EQUIVALENTES");
            });

            // Rows act as key/value pairs. Because CLAVE is unique, looking up a key yields at
            // most one row, and inserting a duplicate CLAVE fails. VALOR and DETALLE are both
            // required.
            modelBuilder.Entity("JalneVik.Core.Entities.Parametro", z =>
            {
                z.Property<int>("ID").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                z.Property<string>("VALOR").IsRequired().HasColumnType("TEXT");
                z.Property<string>("CLAVE").IsRequired().HasColumnType("TEXT");
                z.Property<string>("DETALLE").IsRequired().HasColumnType("TEXT");

                z.HasKey("ID");

                z.HasIndex("CLAVE").IsUnique();

                z.ToTable("PARAMETROS");
            });

            // Each row keeps STOCK_ANTERIOR, STOCK_NUEVO and CANTIDAD, all at four decimals, and
            // the model does not tie the three together. DOCUMENTO_ID and DOCUMENTO_REFERENCIA are
            // optional and are not foreign keys. TIPO is an indexed integer.
            modelBuilder.Entity("JalneVik.Core.Entities.MovimientoInventario", z =>
            {
                z.Property<int>("ID").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                z.Property<decimal>("STOCK_ANTERIOR").HasColumnType("decimal(18,4)");
                z.Property<decimal>("STOCK_NUEVO").HasColumnType("decimal(18,4)");
                z.Property<DateTime>("FECHA_OPERACION").HasColumnType("TEXT");
                z.Property<int?>("DOCUMENTO_ID").HasColumnType("INTEGER");
                z.Property<int>("PRODUCTO_ID").HasColumnType("INTEGER");
                z.Property<int?>("VARIANTE_ID").HasColumnType("INTEGER");
                z.Property<decimal>("CANTIDAD").HasColumnType("decimal(18,4)");
                z.Property<string>("MOTIVO").HasColumnType("TEXT");
                z.Property<string>("DOCUMENTO_REFERENCIA").HasColumnType("TEXT");
                z.Property<int>("TIPO").HasColumnType("INTEGER");
                z.Property<int?>("USUARIO_ID").HasColumnType("INTEGER");

                z.HasKey("ID");

                z.HasIndex("FECHA_OPERACION");
                z.HasIndex("PRODUCTO_ID");
                z.HasIndex("TIPO");
                z.HasIndex("USUARIO_ID");

                z.ToTable("MOVIMIENTOS_INVENTARIO");
            });

            // Only NOMBRE is required, and it is indexed but not uniquely. The bank and contact
            // columns are all optional text.
            modelBuilder.Entity("JalneVik.Core.Entities.Proveedor", z =>
            {
                z.Property<int>("ID").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                z.Property<string>("DIRECCION").HasColumnType("TEXT");
                z.Property<string>("CORREO").HasColumnType("TEXT");
                z.Property<string>("TELEFONO").HasColumnType("TEXT");
                z.Property<string>("BANCO").HasColumnType("TEXT");
                z.Property<string>("CUENTA_BANCARIA").HasColumnType("TEXT");
                z.Property<string>("TIPO_CUENTA").HasColumnType("TEXT");
                z.Property<string>("SITIO_WEB").HasColumnType("TEXT");
                z.Property<string>("CONTACTO_TELEFONO").HasColumnType("TEXT");
                z.Property<string>("CONTACTO_CORREO").HasColumnType("TEXT");
                z.Property<DateTime>("FECHA_CREACION").HasColumnType("TEXT");
                z.Property<string>("CIUDAD").HasColumnType("TEXT");
                z.Property<int>("PLAZO_CREDITO").HasColumnType("INTEGER");
                z.Property<bool>("ACTIVO").HasColumnType("INTEGER");
                z.Property<string>("NOMBRE").IsRequired().HasColumnType("TEXT");
                z.Property<string>("DEPARTAMENTO").HasColumnType("TEXT");
                z.Property<string>("PAIS").HasColumnType("TEXT");
                z.Property<string>("OBSERVACIONES").HasColumnType("TEXT");
                z.Property<string>("DOCUMENTO").HasColumnType("TEXT");
                z.Property<string>("CONTACTO").HasColumnType("TEXT");
                z.Property<string>("REFERENCIA").HasColumnType("TEXT");
                z.Property<decimal>("LIMITE_CREDITO").HasColumnType("decimal(18,2)");

                z.HasKey("ID");

                z.HasIndex("NOMBRE");

                z.ToTable("PROVEEDORES");
            });

            // Requires a supplier and a user. ES_EFECTIVO and ANULADO are INTEGER-stored flags,
            // and FECHA_PAGO is indexed for lookups by date.
            modelBuilder.Entity("JalneVik.Core.Entities.PagoProveedor", z =>
            {
                z.Property<int>("ID").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                z.Property<bool>("ANULADO").HasColumnType("INTEGER");
                z.Property<decimal>("MONTO").HasColumnType("decimal(18,2)");
                z.Property<bool>("ES_EFECTIVO").HasColumnType("INTEGER");
                z.Property<string>("OBSERVACIONES").HasColumnType("TEXT");
                z.Property<DateTime>("FECHA_PAGO").HasColumnType("TEXT");
                z.Property<int>("METODO_PAGO").HasColumnType("INTEGER");
                z.Property<int>("PROVEEDOR_ID").HasColumnType("INTEGER");
                z.Property<int>("USUARIO_ID").HasColumnType("INTEGER");

                z.HasKey("ID");

                z.HasIndex("FECHA_PAGO");
                z.HasIndex("PROVEEDOR_ID");
                z.HasIndex("USUARIO_ID");

                z.ToTable("PAGOS_PROVEEDOR");
            });

            // EVENTO is required text, and every entry must name a user through USUARIO_ID.
            modelBuilder.Entity("JalneVik.Core.Entities.BitacoraUsuario", z =>
            {
                z.Property<int>("ID").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                z.Property<string>("EVENTO").IsRequired().HasColumnType("TEXT");
                z.Property<string>("OBSERVACIONES").HasColumnType("TEXT");
                z.Property<DateTime>("FECHA_EVENTO").HasColumnType("TEXT");
                z.Property<int>("USUARIO_ID").HasColumnType("INTEGER");

                z.HasKey("ID");

                z.HasIndex("USUARIO_ID");

                z.ToTable("BITACORA_USUARIO");
            });

            // This block reflects Up. There is no USU_USERNAME property, and the only index is the
            // unique one on USU_EMAIL, so each account is identified by its email. PASSWORD_HASH
            // and APELLIDO are required, ROL is optional text, and ULTIMO_ACCESO may be null.
            modelBuilder.Entity("JalneVik.Core.Entities.Usuario", z =>
            {
                z.Property<int>("ID").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                z.Property<DateTime>("FECHA_CREACION").HasColumnType("TEXT");
                z.Property<string>("USU_EMAIL").IsRequired().HasColumnType("TEXT");
                z.Property<bool>("ACTIVO").HasColumnType("INTEGER");
                z.Property<bool>("BLOQUEADO").HasColumnType("INTEGER");
                z.Property<string>("ROL").HasColumnType("TEXT");
                z.Property<DateTime?>("ULTIMO_ACCESO").HasColumnType("TEXT");
                z.Property<string>("PASSWORD_HASH").IsRequired().HasColumnType("TEXT");
                z.Property<string>("APELLIDO").IsRequired().HasColumnType("TEXT");
                z.Property<string>("DOCUMENTO").HasColumnType("TEXT");

                z.HasKey("ID");

                z.HasIndex("USU_EMAIL").IsUnique();

                z.ToTable("USUARIO");
            });

            // From here on, the blocks add relationships to the entities declared above. Calling
            // Entity again with the same name extends the earlier configuration instead of
            // replacing it. A named WithMany gives the principal a collection navigation. Restrict
            // means a user who still has cash sessions cannot be deleted.
            modelBuilder.Entity("JalneVik.Core.Entities.SesionCaja", z =>
            {
                z.HasOne("JalneVik.Core.Entities.Usuario", "Usuario")
                    .WithMany("SESIONES_CAJA")
                    .HasForeignKey("USUARIO_ID")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                z.Navigation("Usuario");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.MovimientoCaja", z =>
            {
                // Cascade means deleting a session deletes its cash movements along with it.
                z.HasOne("JalneVik.Core.Entities.SesionCaja", "SesionCaja")
                    .WithMany("MOVIMIENTOS")
                    .HasForeignKey("SESION_CAJA_ID")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                // No OnDelete is given for this optional link or for the VENTA_ID link below, so
                // Entity Framework Core's default for optional relationships, ClientSetNull,
                // applies. On delete, tracked movements get the key cleared in memory, and the
                // database is not told to take any action itself.
                z.HasOne("JalneVik.Core.Entities.Abono", "Abono")
                    .WithMany()
                    .HasForeignKey("ABONO_ID");

                z.HasOne("JalneVik.Core.Entities.Venta", "Venta")
                    .WithMany()
                    .HasForeignKey("VENTA_ID");

                // Compra and PagoProveedor use Restrict, so a purchase or supplier payment that a
                // cash movement still names cannot be deleted.
                z.HasOne("JalneVik.Core.Entities.Compra", "Compra")
                    .WithMany()
                    .HasForeignKey("COMPRA_ID")
                    .OnDelete(DeleteBehavior.Restrict);

                z.HasOne("JalneVik.Core.Entities.PagoProveedor", "PagoProveedor")
                    .WithMany()
                    .HasForeignKey("PAGO_PROVEEDOR_ID")
                    .OnDelete(DeleteBehavior.Restrict);

                // These Navigation calls register the reference properties named in the HasOne
                // calls above as part of the model.
                z.Navigation("SesionCaja");

                z.Navigation("Abono");

                z.Navigation("Venta");

                z.Navigation("Compra");

                z.Navigation("PagoProveedor");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.Abono", z =>
            {
                // Deleting a client deletes its Abono rows. The user link is Restrict, so a user
                // who recorded a payment cannot be deleted.
                z.HasOne("JalneVik.Core.Entities.Cliente", "Cliente")
                    .WithMany("ABONOS")
                    .HasForeignKey("CLIENTE_ID")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                z.HasOne("JalneVik.Core.Entities.Venta", "Venta")
                    .WithMany()
                    .HasForeignKey("VENTA_ID");

                z.HasOne("JalneVik.Core.Entities.Usuario", "Usuario")
                    .WithMany()
                    .HasForeignKey("USUARIO_ID")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                z.Navigation("Cliente");

                z.Navigation("Venta");

                z.Navigation("Usuario");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.Venta", z =>
            {
                // SetNull keeps a sale when its client is deleted and clears CLIENTE_ID instead.
                // Traced for a client with two sales, one payment and one credit row: the payment
                // and the credit row are deleted by their cascades, and both sales remain with
                // CLIENTE_ID null.
                z.HasOne("JalneVik.Core.Entities.Cliente", "Cliente")
                    .WithMany("VENTAS")
                    .HasForeignKey("CLIENTE_ID")
                    .OnDelete(DeleteBehavior.SetNull);

                // Restrict means a user who has made any sale cannot be deleted.
                z.HasOne("JalneVik.Core.Entities.Usuario", "Usuario")
                    .WithMany("VENTAS")
                    .HasForeignKey("USUARIO_ID")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                z.Navigation("Cliente");

                z.Navigation("Usuario");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.VentaDetalle", z =>
            {
                // Deleting a sale cascades to its lines here, and to its returns and credit rows
                // in the blocks below. Deleting a line in turn deletes the returns that name it.
                z.HasOne("JalneVik.Core.Entities.Venta", "Venta")
                    .WithMany("DETALLES")
                    .HasForeignKey("VENTA_ID")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                // The product side is Restrict, so a product that appears on any sale line cannot
                // be deleted, even though most other product dependents below cascade.
                z.HasOne("JalneVik.Core.Entities.Producto", "Producto")
                    .WithMany("VENTA_DETALLES")
                    .HasForeignKey("PRODUCTO_ID")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                // The variant link is optional and has no OnDelete, so the same ClientSetNull
                // default as on the cash movement links applies.
                z.HasOne("JalneVik.Core.Entities.ProductoVariante", "Variante")
                    .WithMany()
                    .HasForeignKey("VARIANTE_ID");

                z.Navigation("Venta");

                z.Navigation("Producto");

                z.Navigation("Variante");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.DevolucionVenta", z =>
            {
                // A return can be reached by cascade both from its sale and from its sale line, so
                // deleting a sale removes it by either path.
                z.HasOne("JalneVik.Core.Entities.Venta", "Venta")
                    .WithMany("DEVOLUCIONES")
                    .HasForeignKey("VENTA_ID")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                z.HasOne("JalneVik.Core.Entities.VentaDetalle", "VentaDetalle")
                    .WithMany()
                    .HasForeignKey("VENTA_DETALLE_ID")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                // This user link cascades, unlike the Restrict used for users in most other
                // blocks. Deleting a user therefore deletes that user's returns.
                z.HasOne("JalneVik.Core.Entities.Usuario", "Usuario")
                    .WithMany()
                    .HasForeignKey("USUARIO_ID")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                z.Navigation("Venta");

                z.Navigation("VentaDetalle");

                z.Navigation("Usuario");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.CreditoVenta", z =>
            {
                // Both links cascade, so a CreditoVenta row disappears when either its client or
                // its sale is deleted.
                z.HasOne("JalneVik.Core.Entities.Cliente", "Cliente")
                    .WithMany()
                    .HasForeignKey("CLIENTE_ID")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                z.HasOne("JalneVik.Core.Entities.Venta", "Venta")
                    .WithMany()
                    .HasForeignKey("VENTA_ID")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                z.Navigation("Cliente");

                z.Navigation("Venta");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.CambioPrecio", z =>
            {
                // Price-change rows are deleted together with their product.
                z.HasOne("JalneVik.Core.Entities.Producto", "Producto")
                    .WithMany("HISTORIAL_PRECIOS")
                    .HasForeignKey("PRODUCTO_ID")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                z.Navigation("Producto");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.ProductoCodigo", z =>
            {
                // Barcode rows are deleted with their product. The variant link below is optional
                // and keeps the default delete behavior.
                z.HasOne("JalneVik.Core.Entities.Producto", "Producto")
                    .WithMany("CODIGOS_BARRAS")
                    .HasForeignKey("PRODUCTO_ID")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                z.HasOne("JalneVik.Core.Entities.ProductoVariante", "Variante")
                    .WithMany()
                    .HasForeignKey("VARIANTE_ID");

                z.Navigation("Producto");

                z.Navigation("Variante");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.ProductoVariante", z =>
            {
                // Variants are deleted with their product, and sale lines, purchase lines and
                // barcodes that point at a variant keep the default optional behavior described
                // above.
                z.HasOne("JalneVik.Core.Entities.Producto", "Producto")
                    .WithMany("VARIANTES")
                    .HasForeignKey("PRODUCTO_ID")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                z.Navigation("Producto");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.Promocion", z =>
            {
                // Promotions are deleted together with their product.
                z.HasOne("JalneVik.Core.Entities.Producto", "Producto")
                    .WithMany("PROMOCIONES")
                    .HasForeignKey("PRODUCTO_ID")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                z.Navigation("Producto");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.Compra", z =>
            {
                // Restrict means a supplier with any purchase cannot be deleted. The supplier's
                // payments, by contrast, cascade (see the PagoProveedor block below).
                z.HasOne("JalneVik.Core.Entities.Proveedor", "Proveedor")
                    .WithMany("COMPRAS")
                    .HasForeignKey("PROVEEDOR_ID")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                // This cascade means deleting a user also deletes that user's purchases, and with
                // them their PagoCompra and CompraDetalle rows. The delete is refused instead if a
                // cash movement still names one of those purchases, because that link is Restrict.
                z.HasOne("JalneVik.Core.Entities.Usuario", "Usuario")
                    .WithMany()
                    .HasForeignKey("USUARIO_ID")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                z.Navigation("Proveedor");

                z.Navigation("Usuario");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.PagoCompra", z =>
            {
                // Payments are deleted together with their purchase.
                z.HasOne("JalneVik.Core.Entities.Compra", "Compra")
                    .WithMany("PAGOS")
                    .HasForeignKey("COMPRA_ID")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                z.Navigation("Compra");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.CompraDetalle", z =>
            {
                // Purchase lines cascade from their product, unlike sale lines, which block the
                // product's deletion.
                z.HasOne("JalneVik.Core.Entities.Producto", "Producto")
                    .WithMany()
                    .HasForeignKey("PRODUCTO_ID")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                z.HasOne("JalneVik.Core.Entities.ProductoVariante", "Variante")
                    .WithMany()
                    .HasForeignKey("VARIANTE_ID");

                // Purchase lines are also deleted with their purchase, so a line can be removed
                // through either of its two required parents.
                z.HasOne("JalneVik.Core.Entities.Compra", "Compra")
                    .WithMany("DETALLES")
                    .HasForeignKey("COMPRA_ID")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                z.Navigation("Producto");

                z.Navigation("Variante");

                z.Navigation("Compra");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.ProductoEquivalente", z =>
            {
                // Restrict means a product that still has equivalents cannot be deleted. For
                // example, a product with price changes and barcodes but no sale lines and no
                // equivalents is deleted together with those rows; add one sale line or one
                // equivalent and the delete is refused.
                z.HasOne("JalneVik.Core.Entities.Producto", "Producto")
                    .WithMany()
                    .HasForeignKey("PRODUCTO_ID")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                z.Navigation("Producto");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.MovimientoInventario", z =>
            {
                // Inventory movements are deleted with their product. The user link below is
                // optional and keeps the ClientSetNull default.
                z.HasOne("JalneVik.Core.Entities.Producto", "Producto")
                    .WithMany("MOVIMIENTOS_INVENTARIO")
                    .HasForeignKey("PRODUCTO_ID")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                z.HasOne("JalneVik.Core.Entities.Usuario", "Usuario")
                    .WithMany("MOVIMIENTOS_INVENTARIO")
                    .HasForeignKey("USUARIO_ID");

                z.Navigation("Producto");

                z.Navigation("Usuario");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.PagoProveedor", z =>
            {
                // A supplier's payments cascade, but the delete is still refused when a cash
                // movement names one of those payments, since that link is Restrict.
                z.HasOne("JalneVik.Core.Entities.Proveedor", "Proveedor")
                    .WithMany("PAGOS_PROVEEDOR")
                    .HasForeignKey("PROVEEDOR_ID")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired();

                z.HasOne("JalneVik.Core.Entities.Usuario", "Usuario")
                    .WithMany()
                    .HasForeignKey("USUARIO_ID")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                z.Navigation("Proveedor");

                z.Navigation("Usuario");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.BitacoraUsuario", z =>
            {
                // Restrict means a user who has log entries cannot be deleted.
                z.HasOne("JalneVik.Core.Entities.Usuario", "Usuario")
                    .WithMany()
                    .HasForeignKey("USUARIO_ID")
                    .OnDelete(DeleteBehavior.Restrict)
                    .IsRequired();

                z.Navigation("Usuario");
            });

            // These closing blocks register the collection navigations named in the WithMany calls
            // above, completing each two-sided relationship. Relationships configured with an
            // unnamed WithMany have no collection on the principal and so do not appear here.
            modelBuilder.Entity("JalneVik.Core.Entities.SesionCaja", z =>
            {
                z.Navigation("MOVIMIENTOS");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.Cliente", z =>
            {
                z.Navigation("ABONOS");

                z.Navigation("VENTAS");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.Venta", z =>
            {
                z.Navigation("DETALLES");

                z.Navigation("DEVOLUCIONES");
            });

            // Producto exposes six collections. Its links from CompraDetalle and
            // ProductoEquivalente use an unnamed WithMany, so they do not appear in this list.
            modelBuilder.Entity("JalneVik.Core.Entities.Producto", z =>
            {
                z.Navigation("CODIGOS_BARRAS");

                z.Navigation("VENTA_DETALLES");

                z.Navigation("HISTORIAL_PRECIOS");

                z.Navigation("PROMOCIONES");

                z.Navigation("MOVIMIENTOS_INVENTARIO");

                z.Navigation("VARIANTES");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.Compra", z =>
            {
                z.Navigation("PAGOS");

                z.Navigation("DETALLES");
            });

            modelBuilder.Entity("JalneVik.Core.Entities.Proveedor", z =>
            {
                z.Navigation("COMPRAS");

                z.Navigation("PAGOS_PROVEEDOR");
            });

            // Usuario exposes only these three collections. Its links from Abono, DevolucionVenta,
            // Compra, PagoProveedor and BitacoraUsuario use an unnamed WithMany.
            modelBuilder.Entity("JalneVik.Core.Entities.Usuario", z =>
            {
                z.Navigation("SESIONES_CAJA");

                z.Navigation("VENTAS");

                z.Navigation("MOVIMIENTOS_INVENTARIO");
            });
        }
    }
}
