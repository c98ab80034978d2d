#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace JalneVik.Infrastructure.Migrations
{
    using System;
    using System.Collections.Concurrent;
    using System.ComponentModel.Design;
    using System.Diagnostics.CodeAnalysis;
    using System.Diagnostics.Tracing;
    using System.Dynamic;
    using System.Formats.Asn1;
    using System.Linq.Expressions;
    using System.Management;
    using System.Net.Http;
    using System.Net.NetworkInformation;
    using System.Net.Security;
    using System.Reflection.Emit;
    using System.Resources;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Runtime.Loader;
    using System.Runtime.Versioning;
    using System.Security.Claims;
    using System.Security.Cryptography;
    using System.Security.Principal;
    using System.Text.Json;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Metadata;
    using Microsoft.EntityFrameworkCore.Migrations;

    using JalneVik.Core.Entities;
    using JalneVik.Infrastructure.Data;
    

    public partial class ReturnProfitEffect : Migration
    {
        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "10.0.11")
                .HasAnnotation("Relational:MaxIdentifierLength", 128);

                    modelBuilder.Entity("JalneVik.Core.Entities.Aliquota", b =>
                    {
                        b.Property<int>("Id")
                            .ValueGeneratedOnAdd()
                            .HasColumnType("int");

                        b.Property<string>("Descricao")
                            .IsRequired()
                            .HasColumnType("nvarchar(90)");

                        b.Property<string>("InscricaoEstadual")
                            .HasColumnType("nvarchar(90)");

                        b.Property<DateTime>("Nascimento")
                            .HasColumnType("datetime2");

                        b.Property<int>("UnidadeFederativaId")
                            .HasColumnType("int");

                        b.HasKey("Id");

                        b.HasIndex("UnidadeFederativaId");

                        b.ToTable("Aliquotas");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.AtualizadorPreco", b =>
                    {
                        b.Property<int>("Id")
                            .ValueGeneratedOnAdd()
                            .HasColumnType("int");

                        b.Property<decimal>("CustoAtual")
                            .HasColumnType("decimal(14,2)");

                        b.Property<DateTime>("DataCriacao")
                            .HasColumnType("datetime2");

                        b.Property<string>("Descricao")
                            .HasMaxLength(500)
                            .HasColumnType("nvarchar(500)");

                        b.Property<int?>("EmpresaId")
                            .HasColumnType("int");

                        b.Property<string>("NomeUsuario")
                            .HasMaxLength(100)
                            .HasColumnType("nvarchar(100)");

                        b.Property<int>("UsuarioId")
                            .HasColumnType("int");

                        b.HasKey("Id");

                        b.HasIndex("UsuarioId");

                        b.ToTable("AtualizadoresPrecos");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.Caixa", b =>
                    {
                        b.Property<int>("Id")
                            .ValueGeneratedOnAdd()
                            .HasColumnType("int");

                        b.Property<DateTime?>("AlteradoEm")
                            .HasColumnType("datetime2");

                        b.Property<int?>("AlteradoPorId")
                            .HasColumnType("int");

                        b.Property<bool>("Ativo")
                            .HasColumnType("bit");

                        b.Property<int>("Codigo")
                            .HasColumnType("int");

                        b.Property<int>("CodigoEmpresa")
                            .HasColumnType("int");

                        b.Property<DateTime>("CriadoEm")
                            .HasColumnType("datetime2");

                        b.Property<int>("CriadoPorId")
                            .HasColumnType("int");

                        b.Property<int?>("EmpresaId")
                            .HasColumnType("int");

                        b.Property<string>("Nome")
                            .IsRequired()
                            .HasColumnType("nvarchar(100)");

                        b.Property<int>("PortadorId")
                            .HasColumnType("int");

                        b.HasKey("Id");

                        b.HasIndex("PortadorId");

                        b.ToTable("Caixas");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.CodigoBarras", b =>
                    {
                        b.Property<int>("Id")
                            .ValueGeneratedOnAdd()
                            .HasColumnType("int");

                        b.Property<int>("CodigoBarrasProdutoId")
                            .HasColumnType("int");

                        b.Property<int?>("EmpresaId")
                            .HasColumnType("int");

                        b.Property<string>("Registro")
                            .IsRequired()
                            .HasColumnType("nvarchar(50)");

                        b.Property<bool>("Renovacao")
                            .HasColumnType("bit");

                        b.Property<int?>("UsuarioId")
                            .HasColumnType("int");

                        b.HasKey("Id");

                        b.HasIndex("CodigoBarrasProdutoId", "Registro")
                            .IsUnique();

                        b.ToTable("CodigoBarrass");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.ComissaoRepresentante", b =>
                    {
                        b.Property<int>("Id")
                            .ValueGeneratedOnAdd()
                            .HasColumnType("int");

                        b.Property<DateTime?>("AlteradoEm")
                            .HasColumnType("datetime2");

                        b.Property<int?>("AlteradoPorId")
                            .HasColumnType("int");

                        b.Property<decimal>("Comissao")
                            .HasColumnType("decimal(9,2)");

                        b.Property<int>("CodigoEmpresa")
                            .HasColumnType("int");

                        b.Property<DateTime>("CriadoEm")
                            .HasColumnType("datetime2");

                        b.Property<int>("CriadoPorId")
                            .HasColumnType("int");

                        b.Property<int?>("EmpresaId")
                            .HasColumnType("int");

                        b.Property<int>("PessoaId")
                            .HasColumnType("int");

                        b.Property<int>("RepresentanteId")
                            .HasColumnType("int");

                        b.HasKey("Id");

                        b.HasIndex("RepresentanteId");

                        b.ToTable("ComissoesRepresentantes");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.Configuracao", b =>
                    {
                        b.Property<int>("Id")
                            .ValueGeneratedOnAdd()
                            .HasColumnType("int");

                        b.Property<bool>("AlterarRazaoSocialEPrecosNoCadastroCNPJ")
                            .HasColumnType("bit");

                        b.Property<DateTime?>("AlteradoEm")
                            .HasColumnType("datetime2");

                        b.Property<int?>("AlteradoPorId")
                            .HasColumnType("int");

                        b.Property<string>("CodigoEmpresa")
                            .IsRequired()
                            .HasColumnType("nvarchar(10)");

                        b.Property<DateTime>("CriadoEm")
                            .HasColumnType("datetime2");

                        b.Property<int>("CriadoPorId")
                            .HasColumnType("int");

                        b.Property<bool>("HabilitarControleDevolucoesMercadoriasSaida")
                            .HasColumnType("bit");

                        b.Property<string>("Html")
                            .IsRequired()
                            .HasColumnType("nvarchar(max)");

                        b.HasKey("Id");

                        b.ToTable("Configuracoes");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.ContaReceber", b =>
                    {
                        b.Property<int>("Id")
                            .ValueGeneratedOnAdd()
                            .HasColumnType("int");

                        b.Property<int?>("CreatedBy")
                            .HasColumnType("int");

                        b.Property<int?>("CreditNoteStatus")
                            .HasColumnType("int");

                        b.Property<int>("CreditNoteType")
                            .HasColumnType("int");

                        b.Property<string>("DadosCobranca")
                            .HasMaxLength(500)
                            .HasColumnType("nvarchar(500)");

                        b.Property<DateTime>("DataEmissao")
                            .HasColumnType("datetime2");

                        b.Property<DateTime>("DataVencimentoOriginal")
                            .HasColumnType("datetime2");

                        b.Property<int?>("EmpresaId")
                            .HasColumnType("int");

                        b.Property<int?>("EmpresaOrigemCreditId")
                            .HasColumnType("int");

                        b.Property<string>("Imagem")
                            .HasMaxLength(1000)
                            .HasColumnType("nvarchar(1000)");

                        b.Property<bool>("IsCreditNote")
                            .HasColumnType("bit");

                        b.Property<int?>("ModeloRecebimentoId")
                            .HasColumnType("int");

                        b.Property<int?>("OccurrencePlanoCreditId")
                            .HasColumnType("int");

                        b.Property<int>("OccurrenceSignal")
                            .HasColumnType("int");

                        b.Property<string>("OccurrenceUserName")
                            .HasColumnType("nvarchar(max)");

                        b.Property<int>("PedidoId")
                            .HasColumnType("int");

                        b.Property<int>("Saldo")
                            .HasColumnType("int");

                        b.Property<int>("SinalPedido")
                            .HasColumnType("int");

                        b.Property<int>("Status")
                            .HasColumnType("int");

                        b.Property<decimal>("Valor")
                            .HasColumnType("decimal(14,2)");

                        b.HasKey("Id");

                        b.HasIndex("ModeloRecebimentoId");

                        b.HasIndex("OccurrencePlanoCreditId");

                        b.ToTable("ContasReceber");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.Departamento", b =>
                    {
                        b.Property<int>("Id")
                            .ValueGeneratedOnAdd()
                            .HasColumnType("int");

                        b.Property<DateTime?>("AlteradoEm")
                            .HasColumnType("datetime2");

                        b.Property<int?>("AlteradoPorId")
                            .HasColumnType("int");

                        b.Property<bool>("Ativo")
                            .HasColumnType("bit");

                        b.Property<int>("Classe")
                            .HasColumnType("int");

                        b.Property<DateTime>("CriadoEm")
                            .HasColumnType("datetime2");

                        b.Property<int>("CriadoPorId")
                            .HasColumnType("int");

                        b.Property<int>("CutoffDay")
                            .HasColumnType("int");

                        b.Property<int?>("EmpresaId")
                            .HasColumnType("int");

                        b.Property<string>("Nome")
                            .IsRequired()
                            .HasColumnType("nvarchar(100)");

                        b.Property<decimal?>("SaleCommissionRate")
                            .HasColumnType("decimal(5,2)");

                        b.HasKey("Id");

                        b.ToTable("Departamentos");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.LicensingBillingMetric", b =>
                    {
                        b.Property<int>("Id")
                            .ValueGeneratedOnAdd()
                            .HasColumnType("int");

                        b.Property<int>("CalculationDescription")
                            .HasColumnType("int");

                        b.Property<DateTime>("CalculationEndTimestamp")
                            .HasColumnType("datetime2");

                        b.Property<int>("CalculationTimeInSeconds")
                            .HasColumnType("int");

                        b.Property<DateTime>("CalculationTimestamp")
                            .HasColumnType("datetime2");

                        b.Property<long>("Count")
                            .HasColumnType("bigint");

                        b.Property<bool>("IsPreview")
                            .HasColumnType("bit");

                        b.Property<long>("PreviousCount")
                            .HasColumnType("bigint");

                        b.Property<int>("Type")
                            .HasColumnType("int");

                        b.HasKey("Id");

                        b.ToTable("LicensingBillingMetrics");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.MercadoriaSaida", b =>
                    {
                        b.Property<int>("Id")
                            .ValueGeneratedOnAdd()
                            .HasColumnType("int");

                        b.Property<DateTime?>("AlteradoEm")
                            .HasColumnType("datetime2");

                        b.Property<int?>("AlteradoPorId")
                            .HasColumnType("int");

                        b.Property<int>("Codigo")
                            .HasColumnType("int");

                        b.Property<int>("CodigoEmpresa")
                            .HasColumnType("int");

                        b.Property<DateTime>("CriadoEm")
                            .HasColumnType("datetime2");

                        b.Property<int>("CriadoPorId")
                            .HasColumnType("int");

                        b.Property<DateTime>("DataCancelamento")
                            .HasColumnType("datetime2");

                        b.Property<DateTime>("DataEmissao")
                            .HasColumnType("datetime2");

                        b.Property<bool>("Devolucao")
                            .HasColumnType("bit");

                        b.Property<DateTime?>("DevolucaoEm")
                            .HasColumnType("datetime2");

                        b.Property<int>("DevolucaoPorId")
                            .HasColumnType("int");

                        b.Property<int>("DevolvidaParaId")
                            .HasColumnType("int");

                        b.Property<int?>("EmpresaId")
                            .HasColumnType("int");

                        b.Property<string>("Justificativa")
                            .HasMaxLength(255)
                            .HasColumnType("nvarchar(255)");

                        b.Property<bool>("Liquidada")
                            .HasColumnType("bit");

                        b.Property<int>("PedidoId")
                            .HasColumnType("int");

                        b.Property<bool>("ReturnProfitEffect")
                            .HasColumnType("bit");

                        b.Property<string>("Usuario")
                            .IsRequired()
                            .HasMaxLength(30)
                            .HasColumnType("nvarchar(30)");

                        b.Property<int>("Volumes")
                            .HasColumnType("int");

                        b.HasKey("Id");

                        b.HasIndex("Codigo", "CodigoEmpresa")
                            .IsUnique();

                        b.HasIndex("PedidoId")
                            .IsUnique();

                        b.ToTable("MercadoriasSaidas");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.MercadoriaSaidaItem", b =>
                    {
                        b.Property<int>("Id")
                            .ValueGeneratedOnAdd()
                            .HasColumnType("int");

                        b.Property<string>("AliquotaIcms")
                            .HasMaxLength(100)
                            .HasColumnType("nvarchar(100)");

                        b.Property<decimal?>("CustoProduto")
                            .HasColumnType("decimal(14,2)");

                        b.Property<DateTime>("DataCriacao")
                            .HasColumnType("datetime2");

                        b.Property<decimal>("Desconto")
                            .HasColumnType("decimal(18,2)");

                        b.Property<int?>("EmpresaId")
                            .HasColumnType("int");

                        b.Property<bool>("ReturnProfitEffect")
                            .HasColumnType("bit");

                        b.Property<int>("SaidaId")
                            .HasColumnType("int");

                        b.Property<int>("UsuarioId")
                            .HasColumnType("int");

                        b.HasKey("Id");

                        b.HasIndex("DataCriacao");

                        b.ToTable("MercadoriasSaidasItens");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.Perfil", b =>
                    {
                        b.Property<int>("Id")
                            .ValueGeneratedOnAdd()
                            .HasColumnType("int");

                        b.Property<DateTime?>("AlteradoEm")
                            .HasColumnType("datetime2");

                        b.Property<int?>("AlteradoPorId")
                            .HasColumnType("int");

                        b.Property<bool>("Ativo")
                            .HasColumnType("bit");

                        b.Property<DateTime>("CriadoEm")
                            .HasColumnType("datetime2");

                        b.Property<int>("CriadoPorId")
                            .HasColumnType("int");

                        b.Property<int?>("EmpresaId")
                            .HasColumnType("int");

                        b.Property<string>("Nome")
                            .IsRequired()
                            .HasColumnType("nvarchar(100)");

                        b.Property<bool>("Representante")
                            .HasColumnType("bit");

                        b.HasKey("Id");

                        b.ToTable("Perfis");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.PortadorRecebimento", b =>
                    {
                        b.Property<int>("Id")
                            .ValueGeneratedOnAdd()
                            .HasColumnType("int");

                        b.Property<int?>("AccountId")
                            .HasColumnType("int");

                        b.Property<bool>("AcumulativoGlobal")
                            .HasColumnType("bit");

                        b.Property<int?>("AlienationPlanoCreditId")
                            .HasColumnType("int");

                        b.Property<int>("AnticipationFeeType")
                            .HasColumnType("int");

                        b.Property<string>("ApiToken")
                            .HasMaxLength(2000)
                            .HasColumnType("nvarchar(2000)");

                        b.Property<int?>("BaiId")
                            .HasColumnType("int");

                        b.Property<int?>("CarteiraCobrancaId")
                            .HasColumnType("int");

                        b.Property<int?>("CashTransferPlanoCreditId")
                            .HasColumnType("int");

                        b.Property<DateTime?>("CollectionBatchDate")
                            .HasColumnType("datetime2");

                        b.Property<string>("CollectionBatchDueDateString")
                            .HasMaxLength(50)
                            .HasColumnType("nvarchar(50)");

                        b.Property<bool>("ControlaFatura")
                            .HasColumnType("bit");

                        b.Property<DateTime>("CreatedDate")
                            .HasColumnType("datetime2");

                        b.Property<int>("CreatedUser")
                            .HasColumnType("int");

                        b.Property<DateTime?>("CustodyTransferFromDate")
                            .HasColumnType("datetime2");

                        b.Property<int?>("CustodyTransferPlanoCreditId")
                            .HasColumnType("int");

                        b.Property<bool>("DebitoConta")
                            .HasColumnType("bit");

                        b.Property<bool>("EnviaInstrucaoProtestoBaixaTitulo")
                            .HasColumnType("bit");

                        b.Property<decimal>("ExchangeFeeValue")
                            .HasColumnType("decimal(18,2)");

                        b.Property<decimal?>("FaturamentoComissoes")
                            .HasColumnType("decimal(9,2)");

                        b.Property<int?>("FastPaymentOptionsId")
                            .HasColumnType("int");

                        b.Property<string>("FastPaymentSettings")
                            .HasColumnType("nvarchar(max)");

                        b.Property<Guid?>("GerencianetAccountCode")
                            .HasColumnType("uniqueidentifier");

                        b.Property<string>("GerencianetMTLSCertificate")
                            .HasColumnType("nvarchar(max)");

                        b.Property<int?>("GerencianetPixCertificado")
                            .HasColumnType("int");

                        b.Property<int?>("GerencianetPixKeyType")
                            .HasColumnType("int");

                        b.Property<string>("GerencianetPixKeyValue")
                            .HasColumnType("nvarchar(max)");

                        b.Property<string>("GerencianetPixVersion")
                            .HasColumnType("nvarchar(max)");

                        b.Property<string>("GerencianetPixWebhook")
                            .HasMaxLength(2000)
                            .HasColumnType("nvarchar(2000)");

                        b.Property<string>("GerencianetScopes")
                            .HasMaxLength(2000)
                            .HasColumnType("nvarchar(2000)");

                        b.Property<Guid?>("ImportedAccountCode")
                            .HasColumnType("uniqueidentifier");

                        b.Property<decimal>("InterestValue")
                            .HasColumnType("decimal(18,2)");

                        b.Property<string>("JsonPropertyKey")
                            .HasMaxLength(1000)
                            .HasColumnType("nvarchar(1000)");

                        b.Property<string>("JsonPropertyValue")
                            .HasMaxLength(1000)
                            .HasColumnType("nvarchar(1000)");

                        b.Property<int>("LastNossoNumero")
                            .HasColumnType("int");

                        b.Property<string>("LayoutArquivoCnab")
                            .HasMaxLength(4000)
                            .HasColumnType("nvarchar(4000)");

                        b.Property<string>("LayoutArquivoRetorno")
                            .HasMaxLength(4000)
                            .HasColumnType("nvarchar(4000)");

                        b.Property<int>("NumeroRegistro")
                            .HasColumnType("int");

                        b.Property<int?>("ReceivedMoneyPlanoCreditId")
                            .HasColumnType("int");

                        b.Property<int>("ServiceType")
                            .HasColumnType("int");

                        b.Property<string>("Usuario")
                            .IsRequired()
                            .HasMaxLength(30)
                            .HasColumnType("nvarchar(30)");

                        b.Property<string>("UsuarioWs")
                            .IsRequired()
                            .HasMaxLength(100)
                            .HasColumnType("nvarchar(100)");

                        b.Property<string>("Versao")
                            .IsRequired()
                            .HasMaxLength(30)
                            .HasColumnType("nvarchar(30)");

                        b.HasKey("Id");

                        b.HasIndex("AccountId");

                        b.HasIndex("BaiId");

                        b.HasIndex("CarteiraCobrancaId");

                        b.ToTable("PortadoresRecebimentos");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.Produto", b =>
                    {
                        b.Property<int>("Id")
                            .ValueGeneratedOnAdd()
                            .HasColumnType("int");

                        b.Property<int?>("AliquotaId")
                            .HasColumnType("int");

                        b.Property<DateTime?>("AlteradoEm")
                            .HasColumnType("datetime2");

                        b.Property<int?>("AlteradoPorId")
                            .HasColumnType("int");

                        b.Property<bool>("Ativo")
                            .HasColumnType("bit");

                        b.Property<int>("Classe")
                            .HasColumnType("int");

                        b.Property<decimal>("Comissao")
                            .HasColumnType("decimal(5,2)");

                        b.Property<decimal>("ComissaoRepresentante")
                            .HasColumnType("decimal(5,2)");

                        b.Property<int>("CodigoEmpresa")
                            .HasColumnType("int");

                        b.Property<decimal>("CompraSubstituicaoTributaria")
                            .HasColumnType("decimal(3,2)");

                        b.Property<decimal>("CompraValorAdicionadoFiscalRetido")
                            .HasColumnType("decimal(3,2)");

                        b.Property<DateTime>("CriadoEm")
                            .HasColumnType("datetime2");

                        b.Property<int>("CriadoPorId")
                            .HasColumnType("int");

                        b.Property<decimal>("DescontoMaximo")
                            .HasColumnType("decimal(5,2)");

                        b.Property<bool>("EmPromocao")
                            .HasColumnType("bit");

                        b.Property<int?>("EmpresaId")
                            .HasColumnType("int");

                        b.Property<string>("MensagemCompra")
                            .HasMaxLength(255)
                            .HasColumnType("nvarchar(255)");

                        b.Property<string>("MensagemPedido")
                            .HasMaxLength(255)
                            .HasColumnType("nvarchar(255)");

                        b.Property<string>("MensagemVenda")
                            .HasMaxLength(255)
                            .HasColumnType("nvarchar(255)");

                        b.Property<int?>("MinPackQtd")
                            .HasColumnType("int");

                        b.Property<string>("Nome")
                            .IsRequired()
                            .HasMaxLength(100)
                            .HasColumnType("nvarchar(100)");

                        b.Property<string>("RefFabricante")
                            .HasMaxLength(30)
                            .HasColumnType("nvarchar(30)");

                        b.Property<bool>("Revendido")
                            .HasColumnType("bit");

                        b.Property<decimal>("Rotatividade")
                            .HasColumnType("decimal(18,2)");

                        b.Property<decimal>("SaleSubstituicaoTributaria")
                            .HasColumnType("decimal(3,2)");

                        b.Property<decimal>("SaleValorAdicionadoFiscalRetido")
                            .HasColumnType("decimal(3,2)");

                        b.Property<int>("SaldoEmpresaConsignante")
                            .HasColumnType("int");

                        b.HasKey("Id");

                        b.HasIndex("AliquotaId");

                        b.ToTable("Produtos");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.Role", b =>
                    {
                        b.Property<int>("Id")
                            .ValueGeneratedOnAdd()
                            .HasColumnType("int");

                        b.Property<DateTime?>("AlteradoEm")
                            .HasColumnType("datetime2");

                        b.Property<int?>("AlteradoPorId")
                            .HasColumnType("int");

                        b.Property<bool>("Ativo")
                            .HasColumnType("bit");

                        b.Property<string>("Descricao")
                            .IsRequired()
                            .HasColumnType("nvarchar(100)");

                        b.Property<DateTime>("CriadoEm")
                            .HasColumnType("datetime2");

                        b.Property<int>("CriadoPorId")
                            .HasColumnType("int");

                        b.Property<int?>("EmpresaId")
                            .HasColumnType("int");

                        b.HasKey("Id");

                        b.ToTable("Roles");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.UnidadeVenda", b =>
                    {
                        b.Property<int>("Id")
                            .ValueGeneratedOnAdd()
                            .HasColumnType("int");

                        b.Property<int>("CodigoEmpresa")
                            .HasColumnType("int");

                        b.Property<DateTime?>("CreatedAt")
                            .HasColumnType("datetime2");

                        b.Property<int?>("EmpresaId")
                            .HasColumnType("int");

                        b.Property<DateTime?>("LastModifiedAt")
                            .HasColumnType("datetime2");

                        b.Property<string>("Nome")
                            .IsRequired()
                            .HasMaxLength(100)
                            .HasColumnType("nvarchar(100)");

                        b.Property<int?>("UsuarioId")
                            .HasColumnType("int");

                        b.HasKey("Id");

                        b.ToTable("UnidadesVendas");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.UnidadeFederativa", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.Estado", "Estado")
                            .WithMany("UFsAliquotas")
                            .HasForeignKey("EstadoId")
                            .OnDelete(DeleteBehavior.Restrict)
                            .IsRequired();

                        b.HasOne("JalneVik.Core.Entities.Aliquota", "Aliquota")
                            .WithMany()
                            .HasForeignKey("UnidadeFederativaId")
                            .OnDelete(DeleteBehavior.Restrict)
                            .IsRequired();

                        b.Navigation("Aliquota");

                        b.Navigation("Estado");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.Bai", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.Cidade", "Cidade")
                            .WithMany("Bairros")
                            .HasForeignKey("CidadeId")
                            .OnDelete(DeleteBehavior.Cascade)
                            .IsRequired();

                        b.Navigation("Cidade");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.BalancoItem", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.Balanco", "Balanco")
                            .WithMany("Itens")
                            .HasForeignKey("BalancoId")
                            .OnDelete(DeleteBehavior.Restrict)
                            .IsRequired();

                        b.HasOne("JalneVik.Core.Entities.Produto", "Produto")
                            .WithMany()
                            .HasForeignKey("ProdutoId")
                            .OnDelete(DeleteBehavior.Cascade)
                            .IsRequired();

                        b.Navigation("Balanco");

                        b.Navigation("Produto");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.Caixa", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.PortadorRecebimento", "Portador")
                            .WithMany("Caixas")
                            .HasForeignKey("PortadorId")
                            .OnDelete(DeleteBehavior.Restrict)
                            .IsRequired();

                        b.Navigation("Portador");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.CarteiraCobranca", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.PortadorRecebimento", "Portador")
                            .WithMany("Carteiras")
                            .HasForeignKey("PortadorId")
                            .OnDelete(DeleteBehavior.Cascade)
                            .IsRequired();

                        b.Navigation("Portador");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.CodigoBarras", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.Produto", "Produto")
                            .WithMany("CodigosBarras")
                            .HasForeignKey("CodigoBarrasProdutoId")
                            .OnDelete(DeleteBehavior.Cascade)
                            .IsRequired();

                        b.Navigation("Produto");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.ComissaoRepresentante", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.Pessoa", "Representante")
                            .WithMany("Comissoes")
                            .HasForeignKey("RepresentanteId")
                            .OnDelete(DeleteBehavior.Cascade)
                            .IsRequired();

                        b.Navigation("Representante");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.ContaReceber", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.ModeloRecebimento", "ModeloRecebimento")
                            .WithMany("ContasReceber")
                            .HasForeignKey("ModeloRecebimentoId")
                            .OnDelete(DeleteBehavior.Cascade)
                            .IsRequired();

                        b.HasOne("JalneVik.Core.Entities.PlanoCredito", null)
                            .WithMany("ContasReceber")
                            .HasForeignKey("OccurrencePlanoCreditId");

                        b.Navigation("ModeloRecebimento");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.ContratoSocial", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.Pessoa", "Pessoa")
                            .WithMany("ContratoSocial")
                            .HasForeignKey("PessoaId")
                            .OnDelete(DeleteBehavior.Cascade)
                            .IsRequired();

                        b.Navigation("Pessoa");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.Departamento", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.PlanoCredito", "SalesPlanCredit")
                            .WithMany("Departamentos")
                            .HasForeignKey("SalesPlanoCreditoId");

                        b.Navigation("SalesPlanCredit");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.DocumentoTributo", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.Aliquota", null)
                            .WithMany("DocumentosTributos")
                            .HasForeignKey("AliquotaId");

                        b.HasOne("JalneVik.Core.Entities.Estado", "UF")
                            .WithMany()
                            .HasForeignKey("UFId")
                            .OnDelete(DeleteBehavior.Cascade)
                            .IsRequired();

                        b.Navigation("UF");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.Empresa", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.Aliquota", "Aliquota")
                            .WithMany()
                            .HasForeignKey("AliquotaId")
                            .OnDelete(DeleteBehavior.NoAction);

                        b.Navigation("Aliquota");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.Endereco", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.Bai", "Bairro")
                            .WithMany("Enderecos")
                            .HasForeignKey("BairroId")
                            .OnDelete(DeleteBehavior.Restrict)
                            .IsRequired();

                        b.HasOne("JalneVik.Core.Entities.Cidade", "Cidade")
                            .WithMany()
                            .HasForeignKey("CidadeId")
                            .OnDelete(DeleteBehavior.NoAction)
                            .IsRequired();

                        b.Navigation("Bairro");

                        b.Navigation("Cidade");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.EnderecoPessoa", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.TipoEndereco", "TipoEndereco")
                            .WithMany("Enderecos")
                            .HasForeignKey("TipoEnderecoId")
                            .OnDelete(DeleteBehavior.Cascade)
                            .IsRequired();

                        b.Navigation("TipoEndereco");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.LancamentoMovimentoCaixa", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.LancamentoCaixa", null)
                            .WithMany("Lancamentos")
                            .HasForeignKey("LancamentoCaixaId")
                            .OnDelete(DeleteBehavior.Cascade)
                            .IsRequired();
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.LancamentoReceberImportacaoArquivo", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.ImportacaoArquivo", null)
                            .WithMany("ReceivableEntries")
                            .HasForeignKey("ImportacaoId")
                            .OnDelete(DeleteBehavior.Cascade)
                            .IsRequired();
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.LancamentosHistoricoEntrega", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.Historico", "Historico")
                            .WithMany("LancamentosHistoricosEntregas")
                            .HasForeignKey("HistoricoId")
                            .OnDelete(DeleteBehavior.Cascade)
                            .IsRequired();

                        b.Navigation("Historico");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.MercadoriaEntrada", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.ModeloRecebimento", "ModeloRecebimento")
                            .WithMany("MercadoriaEntradas")
                            .HasForeignKey("ModeloRecebimentoId")
                            .OnDelete(DeleteBehavior.SetNull);

                        b.HasOne("JalneVik.Core.Entities.PortadorRecebimento", "Portador")
                            .WithMany("MercadoriaEntradas")
                            .HasForeignKey("PortadorRecebimentoId")
                            .OnDelete(DeleteBehavior.NoAction);

                        b.Navigation("ModeloRecebimento");

                        b.Navigation("Portador");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.MercadoriaSaida", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.MercadoriaSaidaItem", "MercadoriaSaidaItem")
                            .WithMany()
                            .HasForeignKey("MercadoriaSaidaItemId")
                            .OnDelete(DeleteBehavior.Restrict);

                        b.HasOne("JalneVik.Core.Entities.Pedido", "Pedido")
                            .WithMany("MercadoriasSaidas")
                            .HasForeignKey("PedidoId")
                            .OnDelete(DeleteBehavior.Restrict)
                            .IsRequired();

                        b.Navigation("MercadoriaSaidaItem");

                        b.Navigation("Pedido");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.MercadoriaSaidaItem", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.Aliquota", "Aliquota")
                            .WithMany()
                            .HasForeignKey("AliquotaId")
                            .OnDelete(DeleteBehavior.Restrict);

                        b.HasOne("JalneVik.Core.Entities.MercadoriaSaida", "MercadoriaSaida")
                            .WithMany("MercadoriasSaidasItens")
                            .HasForeignKey("MercadoriaSaidaId")
                            .OnDelete(DeleteBehavior.Restrict)
                            .IsRequired();

                        b.Navigation("MercadoriaSaida");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.ModeloRecebimento", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.MovimentoFinanceiro", null)
                            .WithMany("ModelosRecebimento")
                            .HasForeignKey("MovimentoFinanceiroId")
                            .OnDelete(DeleteBehavior.Cascade)
                            .IsRequired();
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.Multiplicador", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.MenuEconomico", "MenuEconomico")
                            .WithMany("Multiplicadores")
                            .HasForeignKey("MenuEconomicoId")
                            .OnDelete(DeleteBehavior.Cascade)
                            .IsRequired();

                        b.Navigation("MenuEconomico");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.Pedido", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.Empresa", "Empresa")
                            .WithMany()
                            .HasForeignKey("EmpresaId")
                            .OnDelete(DeleteBehavior.NoAction)
                            .IsRequired();

                        b.HasOne("JalneVik.Core.Entities.ModeloRecebimento", "ModeloRecebimento")
                            .WithMany("Pedidos")
                            .HasForeignKey("ModeloRecebimentoId")
                            .OnDelete(DeleteBehavior.Restrict)
                            .IsRequired();

                        b.Navigation("Empresa");

                        b.Navigation("ModeloRecebimento");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.PedidoItem", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.Cfop", "Cfop")
                            .WithMany("PedidoItens")
                            .HasForeignKey("CfopId")
                            .OnDelete(DeleteBehavior.Restrict)
                            .IsRequired();

                        b.HasOne("JalneVik.Core.Entities.Pedido", "Pedido")
                            .WithMany("Itens")
                            .HasForeignKey("PedidoId")
                            .OnDelete(DeleteBehavior.Restrict)
                            .IsRequired();

                        b.HasOne("JalneVik.Core.Entities.Produto", "Produto")
                            .WithMany("PedidoItens")
                            .HasForeignKey("ProdutoId")
                            .OnDelete(DeleteBehavior.Restrict)
                            .IsRequired();

                        b.HasOne("JalneVik.Core.Entities.UnidadeVenda", "UnidadeVenda")
                            .WithMany("PedidosItens")
                            .HasForeignKey("UnidadeVendaId")
                            .OnDelete(DeleteBehavior.Restrict);

                        b.Navigation("Cfop");

                        b.Navigation("Pedido");

                        b.Navigation("Produto");

                        b.Navigation("UnidadeVenda");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.PedidoPreco", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.Cfop", "Cfop")
                            .WithMany()
                            .HasForeignKey("CfopId")
                            .OnDelete(DeleteBehavior.Restrict)
                            .IsRequired();

                        b.Navigation("Cfop");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.PedidoTributoNaoSomar", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.Pedido", null)
                            .WithMany("TributosNaoSomar")
                            .HasForeignKey("PedidoId")
                            .OnDelete(DeleteBehavior.Cascade)
                            .IsRequired();
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.PlanoCredito", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.Contador", "Account")
                            .WithMany("PlanoCredito")
                            .HasForeignKey("AccountId")
                            .OnDelete(DeleteBehavior.Cascade)
                            .IsRequired();

                        b.Navigation("Account");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.PlanoCreditoReforma", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.AliquotaCbs", null)
                            .WithMany("PlanoCreditoReformas")
                            .HasForeignKey("AliquotaCbsId");

                        b.HasOne("JalneVik.Core.Entities.AliquotaIbsUf", null)
                            .WithMany("PlanoCreditoReformas")
                            .HasForeignKey("AliquotaIbsUfId");

                        b.HasOne("JalneVik.Core.Entities.AliquotaIbsMunicipio", null)
                            .WithMany()
                            .HasForeignKey("AliquotaIbsMunicipioId");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.PortadorRecebimento", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.Account", "Account")
                            .WithMany("PortadoresRecebimentos")
                            .HasForeignKey("AccountId")
                            .OnDelete(DeleteBehavior.NoAction);

                        b.HasOne("JalneVik.Core.Entities.Bai", "Bairro")
                            .WithMany("PortadoresRecebimentos")
                            .HasForeignKey("BaiId")
                            .OnDelete(DeleteBehavior.NoAction);

                        b.HasOne("JalneVik.Core.Entities.CarteiraCobranca", "CarteiraCobranca")
                            .WithMany()
                            .HasForeignKey("CarteiraCobrancaId")
                            .OnDelete(DeleteBehavior.NoAction);

                        b.Navigation("Account");

                        b.Navigation("Bairro");

                        b.Navigation("CarteiraCobranca");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.Produto", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.Aliquota", "Aliquota")
                            .WithMany()
                            .HasForeignKey("AliquotaId")
                            .OnDelete(DeleteBehavior.SetNull);

                        b.Navigation("Aliquota");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.ProdutoAplicacao", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.Aplicacao", "Aplicacao")
                            .WithMany()
                            .HasForeignKey("AplicacaoId")
                            .OnDelete(DeleteBehavior.Cascade)
                            .IsRequired();

                        b.HasOne("JalneVik.Core.Entities.Produto", "Produto")
                            .WithMany("ProdutoAplicacoes")
                            .HasForeignKey("ProdutoId")
                            .OnDelete(DeleteBehavior.Cascade)
                            .IsRequired();

                        b.Navigation("Aplicacao");

                        b.Navigation("Produto");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.ProdutoClassificacao", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.Classificacao", "Classificacao")
                            .WithMany()
                            .HasForeignKey("ClassificacaoId")
                            .OnDelete(DeleteBehavior.Cascade)
                            .IsRequired();

                        b.HasOne("JalneVik.Core.Entities.Produto", "Produto")
                            .WithMany("ProdutoClassificacoes")
                            .HasForeignKey("ProdutoId")
                            .OnDelete(DeleteBehavior.Cascade)
                            .IsRequired();

                        b.Navigation("Classificacao");

                        b.Navigation("Produto");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.ProdutoComplemento", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.Complemento", "Complemento")
                            .WithMany()
                            .HasForeignKey("ComplementoId")
                            .OnDelete(DeleteBehavior.Cascade)
                            .IsRequired();

                        b.HasOne("JalneVik.Core.Entities.Produto", "Produto")
                            .WithMany("ProdutosComplementos")
                            .HasForeignKey("ProdutoId")
                            .OnDelete(DeleteBehavior.Cascade)
                            .IsRequired();

                        b.Navigation("Complemento");

                        b.Navigation("Produto");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.ProdutoMultiplicador", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.Multiplicador", "Multiplicador")
                            .WithMany()
                            .HasForeignKey("MultiplicadorId")
                            .OnDelete(DeleteBehavior.Cascade)
                            .IsRequired();

                        b.HasOne("JalneVik.Core.Entities.Produto", "Produto")
                            .WithMany("ProdutosMultiplicadores")
                            .HasForeignKey("ProdutoId")
                            .OnDelete(DeleteBehavior.Cascade)
                            .IsRequired();

                        b.Navigation("Multiplicador");

                        b.Navigation("Produto");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.ProdutoPreco", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.Produto", "Produto")
                            .WithMany("Precos")
                            .HasForeignKey("ProdutoId")
                            .OnDelete(DeleteBehavior.Cascade)
                            .IsRequired();

                        b.Navigation("Produto");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.ProdutoPrecoGrupo", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.Aliquota", "Aliquota")
                            .WithMany()
                            .HasForeignKey("AliquotaId")
                            .OnDelete(DeleteBehavior.NoAction);

                        b.HasOne("JalneVik.Core.Entities.Produto", "Produto")
                            .WithMany("PrecosPorGrupo")
                            .HasForeignKey("ProdutoId")
                            .OnDelete(DeleteBehavior.Cascade)
                            .IsRequired();

                        b.Navigation("Aliquota");

                        b.Navigation("Produto");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.ProdutoUnidadeVenda", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.Produto", "Produto")
                            .WithMany("ProdutosUnidadesVendas")
                            .HasForeignKey("ProdutoId")
                            .OnDelete(DeleteBehavior.Cascade)
                            .IsRequired();

                        b.HasOne("JalneVik.Core.Entities.UnidadeVenda", "UnidadeVenda")
                            .WithMany("ProdutosUnidadesVendas")
                            .HasForeignKey("UnidadeVendaId")
                            .OnDelete(DeleteBehavior.NoAction)
                            .IsRequired();

                        b.Navigation("Produto");

                        b.Navigation("UnidadeVenda");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.Recebimento", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.ContaReceber", "ContasReceber")
                            .WithMany("Recebimentos")
                            .HasForeignKey("ContaReceberId");

                        b.HasOne("JalneVik.Core.Entities.PlanoCredito", "CreditNotePlanoCredito")
                            .WithMany("Recebimentos")
                            .HasForeignKey("CreditNotePlanoCreditoId");

                        b.HasOne("JalneVik.Core.Entities.PlanoCredito", "OccurrenceBalancePlanoCredito")
                            .WithMany()
                            .HasForeignKey("OccurrenceBalancePlanoCreditoId")
                            .OnDelete(DeleteBehavior.Cascade);

                        b.Navigation("ContasReceber");

                        b.Navigation("CreditNotePlanoCredito");

                        b.Navigation("OccurrenceBalancePlanoCredito");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.Role", b =>
                    {
                        b.OwnsOne("JalneVik.Core.Entities.RoleConfiguration", "Configurations", b1 =>
                            {
                                b1.Property<int>("RoleId")
                                    .HasColumnType("int");

                                b1.Property<bool>("AccessAgendaTarefasEscolhaEmpresas")
                                    .HasColumnType("bit");

                                b1.Property<bool>("AccessAgendaTarefasVisualizarTarefasApenasDoUsuario")
                                    .HasColumnType("bit");

                                b1.Property<bool>("CadastradorBalancoItensAssumirPadraoLote")
                                    .HasColumnType("bit");

                                b1.Property<string>("Comprador")
                                    .IsRequired()
                                    .HasColumnType("nvarchar(max)");

                                b1.Property<bool>("ExibirMenuCompraENota")
                                    .HasColumnType("bit");

                                b1.Property<bool>("ExibirMenuEmpAvaliacaoDoSistema")
                                    .HasColumnType("bit");

                                b1.Property<bool>("ExibirMenuEmpDadosBancariosDaConta")
                                    .HasColumnType("bit");

                                b1.Property<bool>("ExibirMenuEmpDepositosNaoIdentificados")
                                    .HasColumnType("bit");

                                b1.Property<bool>("ExibirMenuEmpEnviarXmlParaEmail")
                                    .HasColumnType("bit");

                                b1.Property<bool>("ExibirMenuEmpIdentificarDepositosNaoIdentificados")
                                    .HasColumnType("bit");

                                b1.Property<bool>("ExibirMenuEmpNfseMunicipal")
                                    .HasColumnType("bit");

                                b1.Property<bool>("ExibirMenuEmpSaldoDeDepositorNoPortador")
                                    .HasColumnType("bit");

                                b1.Property<bool>("ExibirMenuFaturamentoBalanco")
                                    .HasColumnType("bit");

                                b1.Property<bool>("ExibirMenuFaturamentoFaixaDescontoEVPPC")
                                    .HasColumnType("bit");

                                b1.Property<bool>("ExibirMenuFaturamentoImportarImagensDePlanilha")
                                    .HasColumnType("bit");

                                b1.Property<bool>("ExibirMenuFaturamentoImportarNotasDePlanilha")
                                    .HasColumnType("bit");

                                b1.Property<bool>("ExibirMenuFaturamentoPromocaoDiaria")
                                    .HasColumnType("bit");

                                b1.Property<bool>("ExibirMenuFaturamentoVendaInterna")
                                    .HasColumnType("bit");

                                b1.Property<bool>("ExibirMenuRelatorioGraficoRotatividadeCompra")
                                    .HasColumnType("bit");

                                b1.Property<bool>("ExibirMenuRelatorioGraficoRotatividadeVenda")
                                    .HasColumnType("bit");

                                b1.Property<bool>("ExibirMenuRelatorioImportacaoArquivos")
                                    .HasColumnType("bit");

                                b1.Property<bool>("ExibirMenuTributacaoSuspensaoST")
                                    .HasColumnType("bit");

                                b1.Property<bool>("ExibirMenuVendasCreditosParaReembolso")
                                    .HasColumnType("bit");

                                b1.Property<bool>("ExibirMenuVendasCreditosParaReembolsoReceberValores")
                                    .HasColumnType("bit");

                                b1.Property<bool>("ExibirMenuVendasCreditosParaReembolsoRemetidosClientes")
                                    .HasColumnType("bit");

                                b1.Property<bool>("ExibirMenuVendasCreditosParaReembolsoRetorno")
                                    .HasColumnType("bit");

                                b1.Property<bool>("ExibirMenuVendasRemessaGerarRemessa")
                                    .HasColumnType("bit");

                                b1.Property<bool>("ExibirMenuVendasRemessaGerarRemessaPessoa")
                                    .HasColumnType("bit");

                                b1.Property<bool>("ExibirMenuVendasRemessaRemessasEmitidas")
                                    .HasColumnType("bit");

                                b1.Property<bool>("ExibirMenuVendasRemessaRetornoDeRemessa")
                                    .HasColumnType("bit");

                                b1.Property<bool>("ExibirMenuVendasRepresentantesComissoes")
                                    .HasColumnType("bit");

                                b1.Property<bool>("ExibirMenuVendasRepresentantesGerenciarPlanoComissao")
                                    .HasColumnType("bit");

                                b1.Property<int>("PortadorRemessaPadraoGerarRemessa")
                                    .HasColumnType("int");

                                b1.Property<int?>("PortadorRemessaPadraoGerarRemessaId")
                                    .HasColumnType("int");

                                b1.HasKey("RoleId");

                                b1.ToTable("Roles");

                                b1.WithOwner()
                                    .HasForeignKey("RoleId");
                            });

                        b.Navigation("Configurations")
                            .IsRequired();
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.UnidadeVenda", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.System.Unidade", "Unidade")
                            .WithMany()
                            .HasForeignKey("UnidadeId")
                            .IsRequired();

                        b.Navigation("Unidade");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.System.Workstation", b =>
                    {
                        b.HasOne("JalneVik.Core.Entities.Caixa", "Caixa")
                            .WithMany()
                            .HasForeignKey("CaixaId")
                            .OnDelete(DeleteBehavior.NoAction)
                            .IsRequired();

                        b.Navigation("Caixa");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.Account", b =>
                    {
                        b.Navigation("PortadoresRecebimentos");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.Aliquota", b =>
                    {
                        b.Navigation("DocumentosTributos");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.AliquotaCbs", b =>
                    {
                        b.Navigation("PlanoCreditoReformas");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.AliquotaIbsUf", b =>
                    {
                        b.Navigation("PlanoCreditoReformas");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.Bai", b =>
                    {
                        b.Navigation("Enderecos");

                        b.Navigation("PortadoresRecebimentos");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.Balanco", b =>
                    {
                        b.Navigation("Itens");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.Cfop", b =>
                    {
                        b.Navigation("PedidoItens");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.Cidade", b =>
                    {
                        b.Navigation("Bairros");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.Contador", b =>
                    {
                        b.Navigation("PlanoCredito");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.ContaReceber", b =>
                    {
                        b.Navigation("Recebimentos");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.Estado", b =>
                    {
                        b.Navigation("UFsAliquotas");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.Historico", b =>
                    {
                        b.Navigation("LancamentosHistoricosEntregas");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.ImportacaoArquivo", b =>
                    {
                        b.Navigation("ReceivableEntries");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.LancamentoCaixa", b =>
                    {
                        b.Navigation("Lancamentos");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.MenuEconomico", b =>
                    {
                        b.Navigation("Multiplicadores");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.MercadoriaSaida", b =>
                    {
                        b.Navigation("MercadoriasSaidasItens");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.ModeloRecebimento", b =>
                    {
                        b.Navigation("ContasReceber");

                        b.Navigation("MercadoriaEntradas");

                        b.Navigation("Pedidos");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.MovimentoFinanceiro", b =>
                    {
                        b.Navigation("ModelosRecebimento");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.Pedido", b =>
                    {
                        b.Navigation("Itens");

                        b.Navigation("MercadoriasSaidas");

                        b.Navigation("TributosNaoSomar");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.Pessoa", b =>
                    {
                        b.Navigation("Comissoes");

                        b.Navigation("ContratoSocial");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.PlanoCredito", b =>
                    {
                        b.Navigation("ContasReceber");

                        b.Navigation("Departamentos");

                        b.Navigation("Recebimentos");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.PortadorRecebimento", b =>
                    {
                        b.Navigation("Caixas");

                        b.Navigation("Carteiras");

                        b.Navigation("MercadoriaEntradas");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.Produto", b =>
                    {
                        b.Navigation("CodigosBarras");

                        b.Navigation("PedidoItens");

                        b.Navigation("ProdutoAplicacoes");

                        b.Navigation("ProdutoClassificacoes");

                        b.Navigation("ProdutosComplementos");

                        b.Navigation("ProdutosMultiplicadores");

                        b.Navigation("Precos");

                        b.Navigation("PrecosPorGrupo");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.System.Unidade", b =>
                    {
                        b.Navigation("UnidadesVendas");
                    });

                    modelBuilder.Entity("JalneVik.Core.Entities.UnidadeVenda", b =>
                    {
                        b.Navigation("PedidosItens");

                        b.Navigation("ProdutosUnidadesVendas");
                    });
#pragma warning restore 612, 618
        }
    }
}
#pragma warning restore CA1814 // Prefer jagged arrays over multidimensional
