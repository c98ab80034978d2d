/*
 * Defines an Entity Framework Core schema migration for the SQLite database behind
 * JalneVikDbContext. Up builds twelve tables in sequence, each with a primary key, then the
 * non-unique indexes for that table, plus one cascading foreign key from ProfissaoServico to
 * ServicoOS. Down drops the same twelve tables. The private static Configurar methods each take a
 * non-generic EntityTypeBuilder and declare string-named properties, store types, keys, indexes
 * and the target table. All table, column, type and annotation names come from the shared Tabelas,
 * Colunas, TiposSqlite and Anotacoes constants, so changing a constant there changes the schema
 * this code produces.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Migrations;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Migrations;

[DbContext(typeof(JalneVikDbContext))]
[Migration("20261102191253_AddServiceDelivery")]
public partial class AddServiceDelivery : Migration
{
    /// <summary>
    /// Runs when the migration is applied. Each index is created only after its table already
    /// exists. Any column declared without nullable: true uses the MigrationBuilder default of NOT
    /// NULL, so an insert that leaves such a column null is rejected by the database.
    /// </summary>
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // On Atendimento, Cliente, DataAtendimento, DataAbertura and DataFechamento pass no
        // nullable flag, so they must be set on every insert. FormaPagamentoId, Observacao and
        // SituacaoId accept null. Each Id column in this method is given the annotation named by
        // Anotacoes.ChaveAutoIncremento with the value true, and the tables below follow the same
        // pattern.
        migrationBuilder.CreateTable(
            name: Tabelas.Atendimento, columns: tabela => new
            {
                Id = tabela.Column<int>(name: Colunas.Id, type: TiposSqlite.Inteiro).Annotation(name: Anotacoes.ChaveAutoIncremento, value: true),
                Valor = tabela.Column<decimal>(name: Colunas.Valor, type: TiposSqlite.Decimal),
                FormaPagamentoId = tabela.Column<int>(name: Colunas.FormaPagamentoId, type: TiposSqlite.Inteiro, nullable: true),
                DataAtendimento = tabela.Column<DateTime>(name: Colunas.DataAtendimento, type: TiposSqlite.DataHora),
                Cliente = tabela.Column<string>(name: Colunas.Cliente, type: TiposSqlite.Texto),
                DataAbertura = tabela.Column<DateTime>(name: Colunas.DataAbertura, type: TiposSqlite.DataHora),
                DataFechamento = tabela.Column<DateTime>(name: Colunas.DataFechamento, type: TiposSqlite.DataHora),
                Ativo = tabela.Column<bool>(name: Colunas.Ativo, type: TiposSqlite.Inteiro),
                Observacao = tabela.Column<string>(name: Colunas.Observacao, type: TiposSqlite.Texto, nullable: true),
                SituacaoId = tabela.Column<int>(name: Colunas.SituacaoId, type: TiposSqlite.Inteiro, nullable: true),
            }, constraints: tabela =>
            {
                // Single-column key: x.Id is the anonymous-type member declared above, and it maps
                // to the column named by Colunas.Id.
                tabela.PrimaryKey(name: "PK_Atendimento", columns: x => x.Id);
            }
        );

        // Non-unique index, so many rows may share one FormaPagamentoId. It speeds filters and
        // joins on that column without limiting its values.
        migrationBuilder.CreateIndex(
            name: "IX_Atendimento_FormaPagamentoId",
            table: Tabelas.Atendimento,
            column: Colunas.FormaPagamentoId
        );

        // Supports equality lookups and ordering on the text Cliente column. Duplicate client
        // values are allowed because the index is not unique.
        migrationBuilder.CreateIndex(
            name: "IX_Atendimento_Cliente",
            table: Tabelas.Atendimento,
            column: Colunas.Cliente
        );

        // Supports range filters such as "DataAtendimento between two instants" because the index
        // keeps rows ordered by this column.
        migrationBuilder.CreateIndex(
            name: "IX_Atendimento_DataAtendimento",
            table: Tabelas.Atendimento,
            column: Colunas.DataAtendimento
        );

        // A boolean column has at most two distinct values, so this index narrows a scan only when
        // the wanted value is rare.
        migrationBuilder.CreateIndex(
            name: "IX_Atendimento_Ativo",
            table: Tabelas.Atendimento,
            column: Colunas.Ativo
        );

        // SituacaoId is nullable, so rows without a value are still stored and indexed alongside
        // those that have one.
        migrationBuilder.CreateIndex(
            name: "IX_Atendimento_SituacaoId",
            table: Tabelas.Atendimento,
            column: Colunas.SituacaoId
        );

        // Every Entrega column is NOT NULL, including EnderecoId, so each row must carry an
        // EnderecoId. The booleans DeletedOffline and Ativo are stored in integer columns.
        migrationBuilder.CreateTable(
            name: Tabelas.Entrega, columns: tabela => new
            {
                Id = tabela.Column<int>(name: Colunas.Id, type: TiposSqlite.Inteiro).Annotation(name: Anotacoes.ChaveAutoIncremento, value: true),
                DataCadastro = tabela.Column<DateTime>(name: Colunas.DataCadastro, type: TiposSqlite.DataHora),
                DeletedOffline = tabela.Column<bool>(name: Colunas.DeletedOffline, type: TiposSqlite.Inteiro),
                Ativo = tabela.Column<bool>(name: Colunas.Ativo, type: TiposSqlite.Inteiro),
                Descricao = tabela.Column<string>(name: Colunas.Descricao, type: TiposSqlite.Texto),
                EnderecoId = tabela.Column<int>(name: Colunas.EnderecoId, type: TiposSqlite.Inteiro),
            }, constraints: tabela =>
            {
                tabela.PrimaryKey(name: "PK_Entrega", columns: x => x.Id);
            }
        );

        // Lets lookups of all Entrega rows for one EnderecoId avoid a full table scan.
        migrationBuilder.CreateIndex(
            name: "IX_Entrega_EnderecoId",
            table: Tabelas.Entrega,
            column: Colunas.EnderecoId
        );

        // Nome passes maxLength: 100, but SQLite does not enforce declared lengths, so longer text
        // is limited only by whatever reads this metadata. No secondary index is created here, so
        // lookups by Nome or Tipo scan the table.
        migrationBuilder.CreateTable(
            name: Tabelas.EntregaCliente, columns: tabela => new
            {
                Id = tabela.Column<int>(name: Colunas.Id, type: TiposSqlite.Inteiro).Annotation(name: Anotacoes.ChaveAutoIncremento, value: true),
                DataCadastro = tabela.Column<DateTime>(name: Colunas.DataCadastro, type: TiposSqlite.DataHora),
                DeletedOffline = tabela.Column<bool>(name: Colunas.DeletedOffline, type: TiposSqlite.Inteiro),
                Ativo = tabela.Column<bool>(name: Colunas.Ativo, type: TiposSqlite.Inteiro),
                Nome = tabela.Column<string>(name: Colunas.Nome, type: TiposSqlite.Texto, maxLength: 100, nullable: false),
                Contato = tabela.Column<string>(name: Colunas.Contato, type: TiposSqlite.Texto),
                Tipo = tabela.Column<int>(name: Colunas.Tipo, type: TiposSqlite.Inteiro),
            }, constraints: tabela =>
            {
                tabela.PrimaryKey(name: "PK_EntregaCliente", columns: x => x.Id);
            }
        );

        // Taxa and TaxaFixa are two separate NOT NULL decimal columns. ExigeTroco is a boolean
        // stored as an integer.
        migrationBuilder.CreateTable(
            name: Tabelas.EntregaFormaPagamento, columns: tabela => new
            {
                Id = tabela.Column<int>(name: Colunas.Id, type: TiposSqlite.Inteiro).Annotation(name: Anotacoes.ChaveAutoIncremento, value: true),
                DataCadastro = tabela.Column<DateTime>(name: Colunas.DataCadastro, type: TiposSqlite.DataHora),
                DeletedOffline = tabela.Column<bool>(name: Colunas.DeletedOffline, type: TiposSqlite.Inteiro),
                Ativo = tabela.Column<bool>(name: Colunas.Ativo, type: TiposSqlite.Inteiro),
                Nome = tabela.Column<string>(name: Colunas.Nome, type: TiposSqlite.Texto, maxLength: 100, nullable: false),
                Taxa = tabela.Column<decimal>(name: Colunas.Taxa, type: TiposSqlite.Decimal),
                TaxaFixa = tabela.Column<decimal>(name: Colunas.TaxaFixa, type: TiposSqlite.Decimal),
                ExigeTroco = tabela.Column<bool>(name: Colunas.ExigeTroco, type: TiposSqlite.Inteiro),
                Descricao = tabela.Column<string>(name: Colunas.Descricao, type: TiposSqlite.Texto),
            }, constraints: tabela =>
            {
                tabela.PrimaryKey(name: "PK_EntregaFormaPagamento", columns: x => x.Id);
            }
        );

        // Apart from the shared Id, DataCadastro, DeletedOffline and Ativo columns, this table
        // holds only Nome.
        migrationBuilder.CreateTable(
            name: Tabelas.EntregaSituacao, columns: tabela => new
            {
                Id = tabela.Column<int>(name: Colunas.Id, type: TiposSqlite.Inteiro).Annotation(name: Anotacoes.ChaveAutoIncremento, value: true),
                DataCadastro = tabela.Column<DateTime>(name: Colunas.DataCadastro, type: TiposSqlite.DataHora),
                DeletedOffline = tabela.Column<bool>(name: Colunas.DeletedOffline, type: TiposSqlite.Inteiro),
                Ativo = tabela.Column<bool>(name: Colunas.Ativo, type: TiposSqlite.Inteiro),
                Nome = tabela.Column<string>(name: Colunas.Nome, type: TiposSqlite.Texto, maxLength: 100, nullable: false),
            }, constraints: tabela =>
            {
                tabela.PrimaryKey(name: "PK_EntregaSituacao", columns: x => x.Id);
            }
        );

        // Unlike Atendimento and OS, Movimentacao declares FormaPagamentoId without nullable, so
        // every row must have one.
        migrationBuilder.CreateTable(
            name: Tabelas.Movimentacao, columns: tabela => new
            {
                Id = tabela.Column<int>(name: Colunas.Id, type: TiposSqlite.Inteiro).Annotation(name: Anotacoes.ChaveAutoIncremento, value: true),
                DataCadastro = tabela.Column<DateTime>(name: Colunas.DataCadastro, type: TiposSqlite.DataHora),
                Descricao = tabela.Column<string>(name: Colunas.Descricao, type: TiposSqlite.Texto),
                TipoMovimentacaoId = tabela.Column<int>(name: Colunas.TipoMovimentacaoId, type: TiposSqlite.Inteiro),
                DeletedOffline = tabela.Column<bool>(name: Colunas.DeletedOffline, type: TiposSqlite.Inteiro),
                Ativo = tabela.Column<bool>(name: Colunas.Ativo, type: TiposSqlite.Inteiro),
                Valor = tabela.Column<decimal>(name: Colunas.Valor, type: TiposSqlite.Decimal),
                DataMovimentacao = tabela.Column<DateTime>(name: Colunas.DataMovimentacao, type: TiposSqlite.DataHora),
                FormaPagamentoId = tabela.Column<int>(name: Colunas.FormaPagamentoId, type: TiposSqlite.Inteiro),
            }, constraints: tabela =>
            {
                tabela.PrimaryKey(name: "PK_Movimentacao", columns: x => x.Id);
            }
        );

        migrationBuilder.CreateIndex(
            name: "IX_Movimentacao_Ativo",
            table: Tabelas.Movimentacao,
            column: Colunas.Ativo
        );

        migrationBuilder.CreateIndex(
            name: "IX_Movimentacao_DataMovimentacao",
            table: Tabelas.Movimentacao,
            column: Colunas.DataMovimentacao
        );

        // Indexing Descricao supports exact-match and ordered reads on the description text.
        // Duplicates are allowed.
        migrationBuilder.CreateIndex(
            name: "IX_Movimentacao_Descricao",
            table: Tabelas.Movimentacao,
            column: Colunas.Descricao
        );

        // Composite index ordered by TipoMovimentacaoId first, then DeletedOffline. A query
        // filtering on TipoMovimentacaoId = 3, or on TipoMovimentacaoId = 3 with DeletedOffline =
        // 0, can use it. A query filtering only on DeletedOffline cannot seek into it, because
        // SQLite uses an index from its leftmost column.
        migrationBuilder.CreateIndex(
            name: "IX_Movimentacao_TipoMovimentacaoId",
            table: Tabelas.Movimentacao,
            columns: [Colunas.TipoMovimentacaoId, Colunas.DeletedOffline]
        );

        // On OS, SituacaoId, QuantidadeItem, FormaPagamentoId, DataEntrega, EnderecoId and
        // DataFinalizada are nullable. DataAberta, ClienteNome and ClienteTipo must be set on
        // insert. Valor and ValorTotal are independent stored decimals, and the schema does not
        // derive one from the other.
        migrationBuilder.CreateTable(
            name: Tabelas.OS, columns: tabela => new
            {
                Id = tabela.Column<int>(name: Colunas.Id, type: TiposSqlite.Inteiro).Annotation(name: Anotacoes.ChaveAutoIncremento, value: true),
                Valor = tabela.Column<decimal>(name: Colunas.Valor, type: TiposSqlite.Decimal),
                UsuarioId = tabela.Column<int>(name: Colunas.UsuarioId, type: TiposSqlite.Inteiro),
                DataAtualizacao = tabela.Column<DateTime>(name: Colunas.DataAtualizacao, type: TiposSqlite.DataHora),
                ValorTotal = tabela.Column<decimal>(name: Colunas.ValorTotal, type: TiposSqlite.Decimal),
                DataCadastro = tabela.Column<DateTime>(name: Colunas.DataCadastro, type: TiposSqlite.DataHora),
                SituacaoId = tabela.Column<int>(name: Colunas.SituacaoId, type: TiposSqlite.Inteiro, nullable: true),
                QuantidadeItem = tabela.Column<int>(name: Colunas.QuantidadeItem, type: TiposSqlite.Inteiro, nullable: true),
                FormaPagamentoId = tabela.Column<int>(name: Colunas.FormaPagamentoId, type: TiposSqlite.Inteiro, nullable: true),
                DataEntrega = tabela.Column<DateTime>(name: Colunas.DataEntrega, type: TiposSqlite.DataHora, nullable: true),
                EnderecoId = tabela.Column<int>(name: Colunas.EnderecoId, type: TiposSqlite.Inteiro, nullable: true),
                DataAberta = tabela.Column<DateTime>(name: Colunas.DataAberta, type: TiposSqlite.DataHora),
                DataFinalizada = tabela.Column<DateTime>(name: Colunas.DataFinalizada, type: TiposSqlite.DataHora, nullable: true),
                ClienteNome = tabela.Column<string>(name: Colunas.ClienteNome, type: TiposSqlite.Texto),
                ClienteTipo = tabela.Column<int>(name: Colunas.ClienteTipo, type: TiposSqlite.Inteiro),
            }, constraints: tabela =>
            {
                tabela.PrimaryKey(name: "PK_OS", columns: x => x.Id);
            }
        );

        // Supports ordering or range-filtering OS rows by their DataAtualizacao value.
        migrationBuilder.CreateIndex(
            name: "IX_OS_DataAtualizacao",
            table: Tabelas.OS,
            column: Colunas.DataAtualizacao
        );

        migrationBuilder.CreateIndex(
            name: "IX_OS_SituacaoId",
            table: Tabelas.OS,
            column: Colunas.SituacaoId
        );

        migrationBuilder.CreateIndex(
            name: "IX_OS_FormaPagamentoId",
            table: Tabelas.OS,
            column: Colunas.FormaPagamentoId
        );

        // UsuarioId is NOT NULL on OS, so every row is indexed under some user value.
        migrationBuilder.CreateIndex(
            name: "IX_OS_UsuarioId",
            table: Tabelas.OS,
            column: Colunas.UsuarioId
        );

        // OSId is a plain nullable integer, and no foreign key is declared for it here. Desconto
        // and DataFinalizada are also nullable, while Quantidade and TipoOSItemId are required.
        migrationBuilder.CreateTable(
            name: Tabelas.OSItem, columns: tabela => new
            {
                Id = tabela.Column<int>(name: Colunas.Id, type: TiposSqlite.Inteiro).Annotation(name: Anotacoes.ChaveAutoIncremento, value: true),
                Valor = tabela.Column<decimal>(name: Colunas.Valor, type: TiposSqlite.Decimal),
                DataCadastro = tabela.Column<DateTime>(name: Colunas.DataCadastro, type: TiposSqlite.DataHora),
                OSId = tabela.Column<int>(name: Colunas.OSId, type: TiposSqlite.Inteiro, nullable: true),
                Quantidade = tabela.Column<int>(name: Colunas.Quantidade, type: TiposSqlite.Inteiro),
                TipoOSItemId = tabela.Column<int>(name: Colunas.TipoOSItemId, type: TiposSqlite.Inteiro),
                Desconto = tabela.Column<decimal>(name: Colunas.Desconto, type: TiposSqlite.Decimal, nullable: true),
                DataFinalizada = tabela.Column<DateTime>(name: Colunas.DataFinalizada, type: TiposSqlite.DataHora, nullable: true),
                ProdutoId = tabela.Column<int>(name: Colunas.ProdutoId, type: TiposSqlite.Inteiro, nullable: true),
                ProdutoNome = tabela.Column<string>(name: Colunas.ProdutoNome, type: TiposSqlite.Texto),
            }, constraints: tabela =>
            {
                tabela.PrimaryKey(name: "PK_OSItem", columns: x => x.Id);
            }
        );

        // Covers queries on ProdutoId alone. The composite index below leads with OSId, so it
        // cannot seek by ProdutoId alone.
        migrationBuilder.CreateIndex(
            name: "IX_OSItem_ProdutoId",
            table: Tabelas.OSItem,
            column: Colunas.ProdutoId
        );

        // Ordered by OSId and then ProdutoId. It serves "all items of OS 12" as well as "the item
        // of OS 12 for product 5", and it is non-unique, so the same pair may appear more than
        // once.
        migrationBuilder.CreateIndex(
            name: "IX_OSItem_OSId_ProdutoId",
            table: Tabelas.OSItem,
            columns: [Colunas.OSId, Colunas.ProdutoId]
        );

        // Nome is required with maxLength 100. Estoque is a NOT NULL integer, and DataAtualizacao
        // is the only nullable column.
        migrationBuilder.CreateTable(
            name: Tabelas.Produto, columns: tabela => new
            {
                Id = tabela.Column<int>(name: Colunas.Id, type: TiposSqlite.Inteiro).Annotation(name: Anotacoes.ChaveAutoIncremento, value: true),
                DataCadastro = tabela.Column<DateTime>(name: Colunas.DataCadastro, type: TiposSqlite.DataHora),
                Codigo = tabela.Column<string>(name: Colunas.Codigo, type: TiposSqlite.Texto),
                DeletedOffline = tabela.Column<bool>(name: Colunas.DeletedOffline, type: TiposSqlite.Inteiro),
                Ativo = tabela.Column<bool>(name: Colunas.Ativo, type: TiposSqlite.Inteiro),
                Nome = tabela.Column<string>(name: Colunas.Nome, type: TiposSqlite.Texto, maxLength: 100, nullable: false),
                Estoque = tabela.Column<int>(name: Colunas.Estoque, type: TiposSqlite.Inteiro),
                Preco = tabela.Column<decimal>(name: Colunas.Preco, type: TiposSqlite.Decimal),
                DataAtualizacao = tabela.Column<DateTime>(name: Colunas.DataAtualizacao, type: TiposSqlite.DataHora, nullable: true),
            }, constraints: tabela =>
            {
                tabela.PrimaryKey(name: "PK_Produto", columns: x => x.Id);
            }
        );

        migrationBuilder.CreateIndex(
            name: "IX_Produto_Ativo",
            table: Tabelas.Produto,
            column: Colunas.Ativo
        );

        // Supports name lookups and sorting products alphabetically by the stored Nome values.
        migrationBuilder.CreateIndex(
            name: "IX_Produto_Nome",
            table: Tabelas.Produto,
            column: Colunas.Nome
        );

        // Lets range queries such as Estoque <= 0 read the matching rows in index order instead of
        // scanning every product.
        migrationBuilder.CreateIndex(
            name: "IX_Produto_Estoque",
            table: Tabelas.Produto,
            column: Colunas.Estoque
        );

        // Ordem is a required integer column. Nothing in the schema constrains its values to be
        // distinct.
        migrationBuilder.CreateTable(
            name: Tabelas.Profissao, columns: tabela => new
            {
                Id = tabela.Column<int>(name: Colunas.Id, type: TiposSqlite.Inteiro).Annotation(name: Anotacoes.ChaveAutoIncremento, value: true),
                DataCadastro = tabela.Column<DateTime>(name: Colunas.DataCadastro, type: TiposSqlite.DataHora),
                DeletedOffline = tabela.Column<bool>(name: Colunas.DeletedOffline, type: TiposSqlite.Inteiro),
                Ativo = tabela.Column<bool>(name: Colunas.Ativo, type: TiposSqlite.Inteiro),
                Nome = tabela.Column<string>(name: Colunas.Nome, type: TiposSqlite.Texto, maxLength: 100, nullable: false),
                Ordem = tabela.Column<int>(name: Colunas.Ordem, type: TiposSqlite.Inteiro),
            }, constraints: tabela =>
            {
                tabela.PrimaryKey(name: "PK_Profissao", columns: x => x.Id);
            }
        );

        // Join table with no Id of its own. Each row pairs one ProfissaoId with one ServicoId.
        migrationBuilder.CreateTable(
            name: Tabelas.ProfissaoServico, columns: tabela => new
            {
                ProfissaoId = tabela.Column<int>(name: Colunas.ProfissaoId, type: TiposSqlite.Inteiro),
                ServicoId = tabela.Column<int>(name: Colunas.ServicoId, type: TiposSqlite.Inteiro),
            }, constraints: tabela =>
            {
                // A composite key makes each (ProfissaoId, ServicoId) pair unique, so inserting
                // (1, 7) twice fails on the second insert.
                tabela.PrimaryKey(name: "PK_ProfissaoServico", columns: x => new { x.ProfissaoId, x.ServicoId });
                // With Cascade, deleting the ServicoOS row whose Id is 7 also deletes every
                // ProfissaoServico row with ServicoId 7. ProfissaoId has no foreign key, so
                // deleting a Profissao row leaves its pairs in place.
                tabela.ForeignKey(
                    name: "FK_ProfissaoServico_ServicoOS_ServicoId",
                    column: x => x.ServicoId,
                    principalTable: Tabelas.ServicoOS,
                    principalColumn: Colunas.Id,
                    onDelete: ReferentialAction.Cascade
                );
            }
        );

        // The primary key index leads with ProfissaoId, so this separate index is what lets
        // lookups by ServicoId alone, including cascade deletes, avoid a scan.
        migrationBuilder.CreateIndex(
            name: "IX_ProfissaoServico_ServicoId",
            table: Tabelas.ProfissaoServico,
            column: Colunas.ServicoId
        );

        // Nome is required with maxLength 100. Preco is a NOT NULL decimal, and DataAtualizacao is
        // nullable.
        migrationBuilder.CreateTable(
            name: Tabelas.ServicoOS, columns: tabela => new
            {
                Id = tabela.Column<int>(name: Colunas.Id, type: TiposSqlite.Inteiro).Annotation(name: Anotacoes.ChaveAutoIncremento, value: true),
                DataCadastro = tabela.Column<DateTime>(name: Colunas.DataCadastro, type: TiposSqlite.DataHora),
                DeletedOffline = tabela.Column<bool>(name: Colunas.DeletedOffline, type: TiposSqlite.Inteiro),
                Ativo = tabela.Column<bool>(name: Colunas.Ativo, type: TiposSqlite.Inteiro),
                Nome = tabela.Column<string>(name: Colunas.Nome, type: TiposSqlite.Texto, maxLength: 100, nullable: false),
                Preco = tabela.Column<decimal>(name: Colunas.Preco, type: TiposSqlite.Decimal),
                DataAtualizacao = tabela.Column<DateTime>(name: Colunas.DataAtualizacao, type: TiposSqlite.DataHora, nullable: true),
            }, constraints: tabela =>
            {
                tabela.PrimaryKey(name: "PK_ServicoOS", columns: x => x.Id);
            }
        );

        // Supports filtering ServicoOS rows by their Ativo flag.
        migrationBuilder.CreateIndex(
            name: "IX_ServicoOS_Ativo",
            table: Tabelas.ServicoOS,
            column: Colunas.Ativo
        );
    }

    /// <summary>
    /// Reverts Up by dropping each created table, which discards all rows they hold. In SQLite,
    /// dropping a table also removes its indexes, so no DropIndex calls are needed.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.DropTable(name: Tabelas.Atendimento);
        migrationBuilder.DropTable(name: Tabelas.Entrega);
        migrationBuilder.DropTable(name: Tabelas.EntregaCliente);
        migrationBuilder.DropTable(name: Tabelas.EntregaFormaPagamento);
        migrationBuilder.DropTable(name: Tabelas.EntregaSituacao);
        migrationBuilder.DropTable(name: Tabelas.Movimentacao);
        migrationBuilder.DropTable(name: Tabelas.OS);
        migrationBuilder.DropTable(name: Tabelas.OSItem);
        migrationBuilder.DropTable(name: Tabelas.Produto);
        migrationBuilder.DropTable(name: Tabelas.Profissao);
        migrationBuilder.DropTable(name: Tabelas.ProfissaoServico);
        migrationBuilder.DropTable(name: Tabelas.ServicoOS);
    }

    /// <summary>
    /// Describes Atendimento through string-named properties on a non-generic builder, so any name
    /// without a matching CLR member becomes a shadow property. DateTime values are given the Texto
    /// store type, and the int? properties map to nullable columns.
    /// </summary>
    private static void ConfigurarAtendimento(EntityTypeBuilder entidade)
    {
        // ValueGeneratedOnAdd leaves the key for the database to fill on insert. EF Core reads the
        // generated value back after saving.
        entidade.Property<int>(Colunas.Id).ValueGeneratedOnAdd().HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<decimal>(Colunas.Valor).HasColumnType(TiposSqlite.Decimal);
        entidade.Property<int?>(Colunas.ProfissaoId).HasColumnType(TiposSqlite.Inteiro);
        // IsRequired(true) maps Cliente to a NOT NULL column, so saving an entity with a null
        // Cliente fails.
        entidade.Property<string>(Colunas.Cliente).IsRequired(true).HasColumnType(TiposSqlite.Texto);
        entidade.Property<DateTime>(Colunas.DataCadastro).HasColumnType(TiposSqlite.Texto);
        entidade.Property<DateTime>(Colunas.Data).HasColumnType(TiposSqlite.Texto);
        entidade.Property<bool>(Colunas.Ativo).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<string>(Colunas.Observacao).HasColumnType(TiposSqlite.Texto);
        entidade.Property<int?>(Colunas.UsuarioId).HasColumnType(TiposSqlite.Inteiro);

        // HasKey with a single name makes Id the whole primary key.
        entidade.HasKey(Colunas.Id);
        entidade.HasIndex(Colunas.ProfissaoId);
        entidade.HasIndex(Colunas.Cliente);
        entidade.HasIndex(Colunas.Data);
        entidade.HasIndex(Colunas.Ativo);
        entidade.HasIndex(Colunas.UsuarioId);
        // ToTable binds this configuration to the table named by Tabelas.Atendimento.
        entidade.ToTable(Tabelas.Atendimento);
    }

    /// <summary>
    /// Configures Tarefa. Nome is required and limited to 100 characters, Instrucao is optional up
    /// to 2000 characters, and lookups by ProjetoId are indexed.
    /// </summary>
    private static void ConfigurarTarefa(EntityTypeBuilder entidade)
    {
        entidade.Property<int>(Colunas.Id).ValueGeneratedOnAdd().HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<int>(Colunas.ProjetoId).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<int>(Colunas.Prazo).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<bool>(Colunas.DeletedOffline).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<bool>(Colunas.Ativo).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<bool>(Colunas.Concluida).HasColumnType(TiposSqlite.Inteiro);
        // Chaining IsRequired, HasMaxLength and HasColumnType sets all three facets on the same
        // property builder.
        entidade.Property<string>(Colunas.Nome).IsRequired(true).HasMaxLength(100).HasColumnType(TiposSqlite.Texto);
        entidade.Property<string>(Colunas.Instrucao).HasMaxLength(2000).HasColumnType(TiposSqlite.Texto);
        entidade.Property<int>(Colunas.Ordem).HasColumnType(TiposSqlite.Inteiro);

        entidade.HasKey(Colunas.Id);
        entidade.HasIndex(Colunas.ProjetoId);
        entidade.ToTable(Tabelas.Tarefa);
    }

    /// <summary>
    /// Configures Profissao with the shared Id, DataCadastro, DeletedOffline, Ativo and required
    /// Nome columns, plus an integer Ordem, keyed on Id and with no secondary index.
    /// </summary>
    private static void ConfigurarProfissao(EntityTypeBuilder entidade)
    {
        entidade.Property<int>(Colunas.Id).ValueGeneratedOnAdd().HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<DateTime>(Colunas.DataCadastro).HasColumnType(TiposSqlite.Texto);
        entidade.Property<bool>(Colunas.DeletedOffline).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<bool>(Colunas.Ativo).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<string>(Colunas.Nome).IsRequired(true).HasMaxLength(100).HasColumnType(TiposSqlite.Texto);
        entidade.Property<int>(Colunas.Ordem).HasColumnType(TiposSqlite.Inteiro);

        entidade.HasKey(Colunas.Id);
        entidade.ToTable(Tabelas.Profissao);
    }

    /// <summary>
    /// Configures Cliente. RazaoSocial and Responsavel are both required strings of at most 100
    /// characters, Documento and Telefone are capped at 50, and UsuarioId is nullable.
    /// </summary>
    private static void ConfigurarCliente(EntityTypeBuilder entidade)
    {
        entidade.Property<int>(Colunas.Id).ValueGeneratedOnAdd().HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<int>(Colunas.TipoPessoa).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<string>(Colunas.Endereco).HasColumnType(TiposSqlite.Texto);
        entidade.Property<string>(Colunas.Documento).HasMaxLength(50).HasColumnType(TiposSqlite.Texto);
        entidade.Property<string>(Colunas.RazaoSocial).IsRequired(true).HasMaxLength(100).HasColumnType(TiposSqlite.Texto);
        entidade.Property<string>(Colunas.Telefone).HasMaxLength(50).HasColumnType(TiposSqlite.Texto);
        entidade.Property<string>(Colunas.Email).HasMaxLength(100).HasColumnType(TiposSqlite.Texto);
        entidade.Property<string>(Colunas.Bairro).HasColumnType(TiposSqlite.Texto);
        entidade.Property<string>(Colunas.Observacao).HasColumnType(TiposSqlite.Texto);
        entidade.Property<string>(Colunas.Cidade).HasColumnType(TiposSqlite.Texto);
        entidade.Property<DateTime>(Colunas.DataNascimento).HasColumnType(TiposSqlite.Texto);
        entidade.Property<int?>(Colunas.UsuarioId).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<string>(Colunas.Responsavel).IsRequired(true).HasMaxLength(100).HasColumnType(TiposSqlite.Texto);

        entidade.HasKey(Colunas.Id);
        // Each of the five HasIndex calls here creates a separate non-unique single-column index,
        // so two clients may share the same Documento.
        entidade.HasIndex(Colunas.TipoPessoa);
        entidade.HasIndex(Colunas.Documento);
        entidade.HasIndex(Colunas.RazaoSocial);
        entidade.HasIndex(Colunas.DataNascimento);
        entidade.HasIndex(Colunas.UsuarioId);
        entidade.ToTable(Tabelas.Cliente);
    }

    /// <summary>
    /// Configures Categoria with a free-text Codigo and a required Nome of up to 100 characters,
    /// keyed on Id only.
    /// </summary>
    private static void ConfigurarCategoria(EntityTypeBuilder entidade)
    {
        entidade.Property<int>(Colunas.Id).ValueGeneratedOnAdd().HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<DateTime>(Colunas.DataCadastro).HasColumnType(TiposSqlite.Texto);
        entidade.Property<string>(Colunas.Codigo).HasColumnType(TiposSqlite.Texto);
        entidade.Property<bool>(Colunas.DeletedOffline).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<bool>(Colunas.Ativo).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<string>(Colunas.Nome).IsRequired(true).HasMaxLength(100).HasColumnType(TiposSqlite.Texto);

        entidade.HasKey(Colunas.Id);
        entidade.ToTable(Tabelas.Categoria);
    }

    /// <summary>
    /// Configures Caixa. ValorFechamento, DataFechamento and Diferenca are nullable, so a row can
    /// be saved with only the opening values and SaldoAtual set.
    /// </summary>
    private static void ConfigurarCaixa(EntityTypeBuilder entidade)
    {
        entidade.Property<int>(Colunas.Id).ValueGeneratedOnAdd().HasColumnType(TiposSqlite.Inteiro);
        // decimal? yields a nullable column, while the non-nullable decimal ValorAbertura below
        // must always have a value.
        entidade.Property<decimal?>(Colunas.ValorFechamento).HasColumnType(TiposSqlite.Decimal);
        entidade.Property<DateTime?>(Colunas.DataFechamento).HasColumnType(TiposSqlite.Texto);
        entidade.Property<decimal>(Colunas.ValorAbertura).HasColumnType(TiposSqlite.Decimal);
        entidade.Property<string>(Colunas.Observacao).HasColumnType(TiposSqlite.Texto);
        entidade.Property<DateTime>(Colunas.DataAbertura).HasColumnType(TiposSqlite.Texto);
        entidade.Property<decimal>(Colunas.SaldoAtual).HasColumnType(TiposSqlite.Decimal);
        entidade.Property<int>(Colunas.UsuarioId).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<decimal?>(Colunas.Diferenca).HasColumnType(TiposSqlite.Decimal);

        entidade.HasKey(Colunas.Id);
        entidade.HasIndex(Colunas.DataAbertura);
        entidade.HasIndex(Colunas.UsuarioId);
        entidade.ToTable(Tabelas.Caixa);
    }

    /// <summary>
    /// Configures Lancamento. Every link column (ClienteId, AtendimentoId, FormaPagamentoId, OSId,
    /// EntregaId) is nullable, so a row may reference any subset of them, and each one gets its own
    /// index.
    /// </summary>
    private static void ConfigurarLancamento(EntityTypeBuilder entidade)
    {
        entidade.Property<int>(Colunas.Id).ValueGeneratedOnAdd().HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<decimal>(Colunas.Valor).HasColumnType(TiposSqlite.Decimal);
        entidade.Property<int?>(Colunas.ClienteId).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<DateTime>(Colunas.Data).HasColumnType(TiposSqlite.Texto);
        entidade.Property<int?>(Colunas.AtendimentoId).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<int?>(Colunas.FormaPagamentoId).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<int?>(Colunas.Parcelas).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<int?>(Colunas.OSId).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<string>(Colunas.Historico).HasColumnType(TiposSqlite.Texto);
        entidade.Property<int?>(Colunas.EntregaId).HasColumnType(TiposSqlite.Inteiro);
        // Origem is a required integer, so every Lancamento row stores a value for it.
        entidade.Property<int>(Colunas.Origem).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<string>(Colunas.UsuarioId).HasColumnType(TiposSqlite.Texto);
        entidade.Property<string>(Colunas.Responsavel).HasColumnType(TiposSqlite.Texto);

        entidade.HasKey(Colunas.Id);
        entidade.HasIndex(Colunas.ClienteId);
        entidade.HasIndex(Colunas.Data);
        entidade.HasIndex(Colunas.AtendimentoId);
        entidade.HasIndex(Colunas.FormaPagamentoId);
        entidade.HasIndex(Colunas.OSId);
        entidade.HasIndex(Colunas.EntregaId);
        entidade.ToTable(Tabelas.Lancamento);
    }

    /// <summary>
    /// Configures Produto. Nome is required but given no maximum length here, and Estoque is
    /// nullable int?.
    /// </summary>
    private static void ConfigurarProduto(EntityTypeBuilder entidade)
    {
        entidade.Property<int>(Colunas.Id).ValueGeneratedOnAdd().HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<DateTime>(Colunas.DataCadastro).HasColumnType(TiposSqlite.Texto);
        entidade.Property<string>(Colunas.Codigo).HasColumnType(TiposSqlite.Texto);
        entidade.Property<bool>(Colunas.Ativo).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<string>(Colunas.Nome).IsRequired(true).HasColumnType(TiposSqlite.Texto);
        entidade.Property<int?>(Colunas.Estoque).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<DateTime?>(Colunas.DataAtualizacao).HasColumnType(TiposSqlite.Texto);

        entidade.HasKey(Colunas.Id);
        entidade.HasIndex(Colunas.Ativo);
        entidade.HasIndex(Colunas.Nome);
        entidade.HasIndex(Colunas.Estoque);
        entidade.ToTable(Tabelas.Produto);
    }

    /// <summary>
    /// Configures the ProfissaoServico join entity. Only the two key columns are declared, and no
    /// relationship is configured in this method.
    /// </summary>
    private static void ConfigurarProfissaoServico(EntityTypeBuilder entidade)
    {
        entidade.Property<int>(Colunas.ProfissaoId).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<int>(Colunas.ServicoId).HasColumnType(TiposSqlite.Inteiro);

        // Passing two names to HasKey builds a composite key in that order, ProfissaoId first, so
        // the extra index on ServicoId covers lookups by the second column.
        entidade.HasKey(Colunas.ProfissaoId, Colunas.ServicoId);
        entidade.HasIndex(Colunas.ServicoId);
        entidade.ToTable(Tabelas.ProfissaoServico);
    }

    /// <summary>
    /// Configures Plano. DuracaoDias, LimiteUsuarios and Prioridade are required integers, and Nome
    /// is required with a 100-character cap.
    /// </summary>
    private static void ConfigurarPlano(EntityTypeBuilder entidade)
    {
        entidade.Property<int>(Colunas.Id).ValueGeneratedOnAdd().HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<DateTime>(Colunas.DataCadastro).HasColumnType(TiposSqlite.Texto);
        entidade.Property<int>(Colunas.DuracaoDias).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<bool>(Colunas.DeletedOffline).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<bool>(Colunas.Ativo).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<int>(Colunas.LimiteUsuarios).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<string>(Colunas.Nome).IsRequired(true).HasMaxLength(100).HasColumnType(TiposSqlite.Texto);
        entidade.Property<int>(Colunas.Prioridade).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<decimal>(Colunas.Mensalidade).HasColumnType(TiposSqlite.Texto);

        entidade.HasKey(Colunas.Id);
        entidade.ToTable(Tabelas.Plano);
    }

    /// <summary>
    /// Configures Fornecedor with address, registration and credit fields. Only Nome is required,
    /// and DataAtualizacao is nullable.
    /// </summary>
    private static void ConfigurarFornecedor(EntityTypeBuilder entidade)
    {
        entidade.Property<int>(Colunas.Id).ValueGeneratedOnAdd().HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<string>(Colunas.Logradouro).HasColumnType(TiposSqlite.Texto);
        entidade.Property<string>(Colunas.Site).HasColumnType(TiposSqlite.Texto);
        entidade.Property<string>(Colunas.Cep).HasColumnType(TiposSqlite.Texto);
        entidade.Property<DateTime>(Colunas.DataCadastro).HasColumnType(TiposSqlite.Texto);
        entidade.Property<string>(Colunas.InscricaoEstadual).HasColumnType(TiposSqlite.Texto);
        entidade.Property<int>(Colunas.Regime).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<bool>(Colunas.DeletedOffline).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<string>(Colunas.Nome).IsRequired(true).HasColumnType(TiposSqlite.Texto);
        entidade.Property<string>(Colunas.Numero).HasColumnType(TiposSqlite.Texto);
        entidade.Property<string>(Colunas.Uf).HasColumnType(TiposSqlite.Texto);
        entidade.Property<string>(Colunas.Cnpj).HasColumnType(TiposSqlite.Texto);
        entidade.Property<string>(Colunas.Contato).HasColumnType(TiposSqlite.Texto);
        entidade.Property<string>(Colunas.Complemento).HasColumnType(TiposSqlite.Texto);
        entidade.Property<decimal>(Colunas.LimiteCredito).HasColumnType(TiposSqlite.Decimal);
        entidade.Property<DateTime?>(Colunas.DataAtualizacao).HasColumnType(TiposSqlite.Texto);

        entidade.HasKey(Colunas.Id);
        // The Nome and Cnpj indexes are non-unique, so two suppliers with the same Cnpj can still
        // be saved.
        entidade.HasIndex(Colunas.Nome);
        entidade.HasIndex(Colunas.Cnpj);
        entidade.ToTable(Tabelas.Fornecedor);
    }

    /// <summary>
    /// Configures Sangria. Historico is required, the boolean Cancelado is stored as an integer,
    /// and CaixaId, Data and UsuarioId are each indexed.
    /// </summary>
    private static void ConfigurarSangria(EntityTypeBuilder entidade)
    {
        entidade.Property<int>(Colunas.Id).ValueGeneratedOnAdd().HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<decimal>(Colunas.Valor).HasColumnType(TiposSqlite.Decimal);
        entidade.Property<int>(Colunas.CaixaId).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<DateTime>(Colunas.Data).HasColumnType(TiposSqlite.Texto);
        entidade.Property<bool>(Colunas.Cancelado).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<string>(Colunas.Historico).IsRequired(true).HasColumnType(TiposSqlite.Texto);
        entidade.Property<int>(Colunas.UsuarioId).HasColumnType(TiposSqlite.Inteiro);

        entidade.HasKey(Colunas.Id);
        entidade.HasIndex(Colunas.CaixaId);
        entidade.HasIndex(Colunas.Data);
        entidade.HasIndex(Colunas.UsuarioId);
        entidade.ToTable(Tabelas.Sangria);
    }

    /// <summary>
    /// Configures CaixaMovimentacao. Estornado and Cancelado are separate boolean flags, and
    /// FormaPagamentoId is the only nullable link.
    /// </summary>
    private static void ConfigurarCaixaMovimentacao(EntityTypeBuilder entidade)
    {
        entidade.Property<int>(Colunas.Id).ValueGeneratedOnAdd().HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<bool>(Colunas.Estornado).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<decimal>(Colunas.Valor).HasColumnType(TiposSqlite.Decimal);
        entidade.Property<int>(Colunas.CaixaId).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<int?>(Colunas.FormaPagamentoId).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<bool>(Colunas.Cancelado).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<string>(Colunas.Observacao).HasColumnType(TiposSqlite.Texto);
        entidade.Property<DateTime>(Colunas.DataMovimentacao).HasColumnType(TiposSqlite.Texto);
        // TipoMovimentacaoId is a required integer on each row, with no index declared for it in
        // this method.
        entidade.Property<int>(Colunas.TipoMovimentacaoId).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<int>(Colunas.UsuarioId).HasColumnType(TiposSqlite.Inteiro);

        entidade.HasKey(Colunas.Id);
        entidade.HasIndex(Colunas.CaixaId);
        entidade.HasIndex(Colunas.FormaPagamentoId);
        entidade.HasIndex(Colunas.DataMovimentacao);
        entidade.HasIndex(Colunas.UsuarioId);
        entidade.ToTable(Tabelas.CaixaMovimentacao);
    }

    /// <summary>
    /// Configures Local. Nome is required and capped at 50 characters, and lookups by CidadeId are
    /// indexed.
    /// </summary>
    private static void ConfigurarLocal(EntityTypeBuilder entidade)
    {
        entidade.Property<int>(Colunas.Id).ValueGeneratedOnAdd().HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<DateTime>(Colunas.DataCadastro).HasColumnType(TiposSqlite.Texto);
        entidade.Property<int>(Colunas.CidadeId).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<bool>(Colunas.Ativo).HasColumnType(TiposSqlite.Inteiro);
        entidade.Property<string>(Colunas.Nome).IsRequired(true).HasMaxLength(50).HasColumnType(TiposSqlite.Texto);
        // double maps to the Real store type, so Latitude and Longitude are stored as
        // floating-point values and may not round-trip exact decimal fractions.
        entidade.Property<double>(Colunas.Latitude).HasColumnType(TiposSqlite.Real);
        entidade.Property<double>(Colunas.Longitude).HasColumnType(TiposSqlite.Real);

        entidade.HasKey(Colunas.Id);
        entidade.HasIndex(Colunas.CidadeId);
        entidade.ToTable(Tabelas.Local);
    }
}
