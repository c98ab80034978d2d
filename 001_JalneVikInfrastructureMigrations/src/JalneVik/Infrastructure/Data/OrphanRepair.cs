/*
 * Before EF Core applies pending migrations to a SQLite database, this inserts placeholder rows
 * into Catalog_Products for ids that other tables reference through foreign keys but that have no
 * product row. The entry method first checks that some migrations were applied and more are
 * pending. It then collects the missing ids with GetProductRegistryAsync and copies the database
 * file through BackupDb. Finally it reads the product columns with GetColumnsAsync and runs one
 * INSERT per id inside a single transaction. Failures are logged and turned into a return of 0
 * rather than thrown to the caller.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using System.Data.Common;

namespace JalneVik.Infrastructure.Data;

/// <summary>
/// Pre-migration repair for databases where other tables reference product ids
/// that have no row in Catalog_Products. Such references would make the pending
/// migration fail on its foreign key checks.
///
/// Every table with a foreign key to Catalog_Products is scanned for missing ids.
/// When that table carries a Description column, the first non-empty description
/// found is kept for the id. A file copy of the database is taken first; then a
/// placeholder product is inserted for each missing id, using the known
/// description or a labeled placeholder carrying the numeric id.
/// Runs only when migrations have been applied before and more are pending.
/// </summary>
public static class OrphanRepair
{
    /// <summary>
    /// Returns how many missing ids were processed, or 0 when nothing was needed or any step
    /// failed. The connection is opened here only if it was closed on entry, and it is closed again
    /// only in that case.
    /// </summary>
    public static async Task<int> RepairMissingProductsBeforeMigrationAsync(
        JalneVikDbContext context)
    {
        try
        {
            var applied = await context.Database.GetAppliedMigrationsAsync();
            // With no applied migrations there are no migrated tables to repair, and with none
            // pending no migration will run its foreign key checks.
            if (!applied.Any()) return 0;
            var pending = await context.Database.GetPendingMigrationsAsync();
            if (!pending.Any()) return 0;

            var connection = context.Database.GetDbConnection();
            var wasOpen = connection.State == System.Data.ConnectionState.Open;
            if (!wasOpen) await connection.OpenAsync();
            try
            {
                // Need repair only if the tracking table exists at all.
                if (await ScalarCountAsync(connection,
                    "SELECT COUNT(*) FROM sqlite_master " +
                    "WHERE type='table' AND name='__EFMigrationsHistory'") == 0)
                    return 0;

                // Maps each missing id to a description, with an empty string when no text was
                // found.
                var registry = await GetProductRegistryAsync(connection);
                if (registry.Count == 0) return 0;

                Serilog.Log.Warning("OrphanRepair: {Count} referenced product id(s) have no product row; inserting placeholders before migration", registry.Count);

                // Without a written backup the repair stops and the data is left unchanged.
                if (!BackupDb(connection)) return 0;

                // All inserts share one transaction. If any INSERT throws, the transaction is
                // disposed without a commit, so every insert rolls back, and the outer catch
                // returns 0.
                await using var tx = await connection.BeginTransactionAsync();
                var cols = await GetColumnsAsync(connection, tx);
                foreach (var (legacyId, desc) in registry)
                {
                    await using var cmd = connection.CreateCommand();
                    cmd.Transaction = tx;
                    var names = new List<string>();
                    var values = new List<string>();
                    // A column gets a value only through the rules below. A column left null is
                    // omitted from the INSERT, so SQLite supplies its default or NULL. For
                    // example, a NOT NULL INTEGER column with no default gets 0, a NOT NULL TEXT
                    // column with no default gets an empty string, and a nullable column is left
                    // out.
                    foreach (var col in cols)
                    {
                        string? value = null;
                        if (col.Name == "Id")
                            value = legacyId.ToString();
                        else if (col.Name == "Description")
                            value = "@d";
                        else if (col.Name == "IsActive")
                            value = "1";
                        else if (col.Name == "CreatedAt" || col.Name == "UpdatedAt")
                            value = $"'{DateTime.UtcNow:yyyy-MM-dd HH:mm:ss}'";
                        else if (col.NotNull && !col.HasDefault)
                            value = col.IsNumeric ? "0" : "''";

                        if (value != null)
                        {
                            names.Add(QuoteIdentifier(col.Name));
                            values.Add(value);
                        }
                    }

                    // OR IGNORE skips a row that would collide with an existing unique value
                    // instead of failing, but that id still counts toward the returned total.
                    cmd.CommandText =
                        $"INSERT OR IGNORE INTO Catalog_Products " +
                        $"({string.Join(", ", names)}) VALUES ({string.Join(", ", values)})";
                    var p = cmd.CreateParameter();
                    p.ParameterName = "@d";
                    // A null, empty or whitespace-only description falls back to a labeled
                    // placeholder that includes the id, so id 42 gets a label ending in 42.
                    p.Value = !string.IsNullOrWhiteSpace(desc) ? desc : $"[Okänd produkt {legacyId}]";
                    cmd.Parameters.Add(p);
                    await cmd.ExecuteNonQueryAsync();
                }
                await tx.CommitAsync();

                Serilog.Log.Information("OrphanRepair: inserted {Count} placeholder product(s); the migration can now apply.", registry.Count);
                return registry.Count;
            }
            finally
            {
                if (!wasOpen) await connection.CloseAsync();
            }
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "OrphanRepair failed; continuing startup");
            return 0;
        }
    }

    private static async Task<Dictionary<long, string>> GetProductRegistryAsync(DbConnection c)
    {
        var reg = new Dictionary<long, string>();
        var tables = new List<string>();
        await using (var cmd = c.CreateCommand())
        {
            cmd.CommandText = "SELECT name FROM sqlite_master WHERE type='table' AND name NOT LIKE 'sqlite_%'";
            await using var r = await cmd.ExecuteReaderAsync();
            while (await r.ReadAsync())
                tables.Add(r.GetString(0));
        }

        foreach (var table in tables)
        {
            var fkColumns = new List<string>();
            await using (var cmd = c.CreateCommand())
            {
                cmd.CommandText = "SELECT * FROM pragma_foreign_key_list(@t)";
                var tp = cmd.CreateParameter();
                tp.ParameterName = "@t";
                tp.Value = table;
                cmd.Parameters.Add(tp);
                await using var r = await cmd.ExecuteReaderAsync();
                while (await r.ReadAsync())
                {
                    if (r.GetString(2) == "Catalog_Products" && !r.IsDBNull(3))
                        fkColumns.Add(r.GetString(3));
                }
            }
            if (fkColumns.Count == 0) continue;

            var hasDescription = false;
            await using (var cmd = c.CreateCommand())
            {
                cmd.CommandText = "SELECT * FROM pragma_table_info(@t)";
                var tp = cmd.CreateParameter();
                tp.ParameterName = "@t";
                tp.Value = table;
                cmd.Parameters.Add(tp);
                await using var r = await cmd.ExecuteReaderAsync();
                while (await r.ReadAsync())
                {
                    if (r.GetString(1) == "Description")
                        hasDescription = true;
                }
            }

            var tbl = QuoteIdentifier(table);
            foreach (var column in fkColumns)
            {
                var col = QuoteIdentifier(column);
                await using var cmd = c.CreateCommand();
                // Without a Description column, only the distinct missing ids are read, with NULL
                // in place of the text. With one, rows are grouped by id and a correlated subquery
                // picks the largest non-empty Description among rows sharing that id. An id whose
                // descriptions are all empty or NULL yields NULL.
                cmd.CommandText = !hasDescription
                    ? $"SELECT DISTINCT {col}, NULL FROM {tbl} " +
                      $"WHERE {col} IS NOT NULL AND {col} NOT IN (SELECT \"Id\" FROM Catalog_Products)"
                    : $"SELECT {col}, (SELECT MAX(d.\"Description\") FROM {tbl} d " +
                      $"WHERE d.{col} = o.{col} AND d.\"Description\" <> '') " +
                      $"FROM {tbl} o WHERE {col} IS NOT NULL AND {col} NOT IN " +
                      $"(SELECT \"Id\" FROM Catalog_Products) GROUP BY {col}";
                await using var r = await cmd.ExecuteReaderAsync();
                while (await r.ReadAsync())
                {
                    var id = r.GetInt64(0);
                    // For example, if one table yields id 7 with no text and a later table yields
                    // id 7 with text, the text replaces the empty entry. Text for id 7 from a
                    // third table would not replace it.
                    var code = r.IsDBNull(1) ? "" : r.GetString(1);
                    // Several tables may reference the same id; keep the first non-empty description.
                    if (!reg.TryGetValue(id, out var existing) || (string.IsNullOrEmpty(existing) && !string.IsNullOrEmpty(code)))
                        reg[id] = code;
                }
            }
        }
        return reg;
    }

    private static async Task<List<OrphanRepair.Col>> GetColumnsAsync(
        DbConnection c, DbTransaction? tx)
    {
        var list = new List<OrphanRepair.Col>();
        await using var cmd = c.CreateCommand();
        cmd.Transaction = tx;
        cmd.CommandText = "SELECT cid, name, type, \"notnull\", dflt_value, pk " +
                          "FROM pragma_table_info('Catalog_Products')";
        await using var r = await cmd.ExecuteReaderAsync();
        while (await r.ReadAsync())
        {
            // Here name holds the declared type from column 2, upper-cased. The substring checks
            // classify types such as BIGINT, REAL or NUMERIC as numeric, while TEXT or DATETIME
            // are not.
            var name = r.IsDBNull(2) ? "" : r.GetString(2).ToUpperInvariant();
            bool isNumeric = name.Contains("INT") || name.Contains("REAL")
                || name.Contains("NUM") || name.Contains("DECIMAL") || name.Contains("DOUBLE");
            list.Add(new OrphanRepair.Col(
                r.GetString(1),
                r.GetInt32(3) == 1,
                !r.IsDBNull(4),
                isNumeric));
        }
        return list;
    }

    private static async Task<long> ScalarCountAsync(DbConnection c, string sql)
    {
        await using var cmd = c.CreateCommand();
        cmd.CommandText = sql;
        var r = await cmd.ExecuteScalarAsync();
        // A null or DBNull scalar is read as zero.
        return r == null || r is DBNull ? 0L : Convert.ToInt64(r);
    }

    /// <summary>
    /// Wraps the name in double quotes and doubles any embedded quote, so a"b becomes "a""b".
    /// </summary>
    private static string QuoteIdentifier(string name) =>
        "\"" + name.Replace("\"", "\"\"") + "\"";

    /// <summary>Backs up the database file before repair. Returns whether a backup was written.</summary>
    private static bool BackupDb(DbConnection connection)
    {
        try
        {
            using (var cmd = connection.CreateCommand())
            {
                // The TRUNCATE checkpoint writes pending write-ahead log pages into the main file,
                // so the file copy below includes committed changes.
                cmd.CommandText = "PRAGMA wal_checkpoint(TRUNCATE)";
                cmd.ExecuteNonQuery();
            }

            var src = connection.DataSource;
            if (string.IsNullOrEmpty(src) || !File.Exists(src))
                return false;

            // The local-time suffix has one-second resolution. Because overwrite is false, copying
            // to a name that already exists throws, which the catch turns into false and so aborts
            // the repair.
            var backup = $"{src}.orphan-repair-backup-{DateTime.Now:yyyyMMdd-HHmmss}";
            File.Copy(src, backup, overwrite: false);
            Serilog.Log.Information("OrphanRepair: database backed up to {Backup}", backup);
            return true;
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "OrphanRepair: backup failed; aborting repair");
            return false;
        }
    }

    /// <summary>
    /// Describes one Catalog_Products column: whether it is NOT NULL, whether it has a default, and
    /// whether its declared type was classified as numeric.
    /// </summary>
    private sealed record Col(string Name, bool NotNull, bool HasDefault, bool IsNumeric);
}
