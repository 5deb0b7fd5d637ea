/*
 * Tests, against a database reset before each test, how a stored invoice feeds the report, the
 * viewer window and the print jobs. GravaNota inserts an RPS row and saves an NFSe row whose XML
 * is a serialized CompNfse. Each test then builds the report, opens the window or runs a print
 * job, and reads the result back through SQL. Campo reads one field of a report data source's
 * first row by reflection, and Controles flattens a control tree so that nested labels and
 * toolbars can be found. All tests share the "NFSe" collection, so xUnit runs them one at a time
 * against the same environment.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Reporting.WinForms;
using QUAVIREX.NFSe.Business;
using QUAVIREX.NFSe.SchemasXML;
using QUAVIREX.NFSe.Visual;
using Xunit;

namespace QUAVIREX.NFSe.Tests
{
    /// <summary>
    /// The invoice report (CriaRelatorioNFSe), the invoice window (FrmVerNota) and printing.
    /// </summary>
    [Collection("NFSe")]
    public class RelatorioTests
    {
        /// <summary>
        /// Fifteen digits that the report reads as a year and a sequence: "202600000000001" is
        /// shown as "2026 / 1".
        /// </summary>
        const string Numero = "202600000000001";

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from a cleared
        /// environment.
        /// </summary>
        public RelatorioTests() { Ambiente.Limpa(); }

        /// <summary>An NFSe row (with its RPS row) holding a CompNfse; both addresses in Belo Horizonte.</summary>
        static void GravaNota(string numero, TipoCodigoSituacaoNFSe situacao)
        {
            // A factory rather than one shared object, so the provider and the taker each get
            // their own address instance. The Specified flags make XmlSerializer write the
            // optional municipality and CEP.
            Func<tcEndereco> bh = () => new tcEndereco { Endereco = "Av. Afonso Pena", Numero = "1000", Bairro = "Centro",
                CodigoMunicipio = 3106200, CodigoMunicipioSpecified = true, Uf = "MG", Cep = 30130000, CepSpecified = true };
            tcInfNfse inf = new tcInfNfse
            {
                Numero = numero, CodigoVerificacao = "A1B2C3", DataEmissao = new DateTime(2026, 1, 5, 10, 0, 0),
                IdentificacaoRps = new tcIdentificacaoRps { Numero = "15", Serie = "1", Tipo = 1 },
                NaturezaOperacao = 2, OptanteSimplesNacional = 2, IncentivadorCultural = 2, Competencia = new DateTime(2026, 1, 5),
                Servico = new tcDadosServico { ItemListaServico = "11.01", Discriminacao = "Consultoria", CodigoMunicipio = 3106200,
                    Valores = new tcValores { ValorServicos = 100m, IssRetido = 2, ValorIss = 5m, ValorIssSpecified = true } },
                PrestadorServico = new tcDadosPrestador { RazaoSocial = "EMPRESA TESTE LTDA", Endereco = bh(),
                    IdentificacaoPrestador = new tcIdentificacaoPrestador { Cnpj = Ambiente.Empresa, InscricaoMunicipal = "12345678" } },
                TomadorServico = new tcDadosTomador { RazaoSocial = "CLIENTE TESTE", Endereco = bh(),
                    IdentificacaoTomador = new tcIdentificacaoTomador { CpfCnpj = new tcCpfCnpj { Item = "12345678909", ItemElementName = ItemChoiceType.Cpf } } },
                OrgaoGerador = new tcIdentificacaoOrgaoGerador { CodigoMunicipio = 3106200, Uf = "MG" }
            };
            // The RPS row must exist first, because the note refers to it by the ID that this
            // INSERT returns.
            int idRps = (int)Ambiente.Consulta("INSERT INTO RPS (NumeroRPS, SerieRPS, NumeroLote, CNPJ, CodigoSituacao) VALUES ('15', '1', 1, @p0, 4) RETURNING ID", Ambiente.Empresa);
            Business.NFSe nota = new Business.NFSe();
            nota.numeroNFSe = numero; nota.empresa = Ambiente.Empresa; nota.idRPS = idRps; nota.codigoSituacao = situacao;
            // The note is stored as serialized CompNfse XML, which the report and the window parse
            // back.
            nota.xmlNFSe = NFSeServicos.GetXML(new tcCompNfse { Nfse = new tcNfse { InfNfse = inf } });
            nota.Save(Program.globalManager);
        }

        static object Situacao(string numero)
        {
            return Ambiente.Consulta("SELECT CodigoSituacao FROM NFSe WHERE NumeroNFSe = @p0", numero);
        }

        static object Campo(ReportViewer rv, string fonte, string campo)
        {
            // Single throws when no source, or more than one, has that name, and First throws on
            // an empty source. A missing data set therefore fails the test instead of yielding
            // null.
            object linha = ((IEnumerable)rv.LocalReport.DataSources.Single(d => d.Name == fonte).Value).Cast<object>().First();
            return linha.GetType().GetProperty(campo).GetValue(linha, null);
        }

        [Fact]
        public void CriaRelatorioNFSePreencheAsFontesDaNotaGravada()
        {
            GravaNota(Numero, TipoCodigoSituacaoNFSe.Recebida);
            // The report is built straight from the stored row, with no window.
            ReportViewer rv = new RelatorioNFSe(Program.oParam, Program.globalManager).CriaRelatorioNFSe(Numero);

            Assert.Equal("2026 / 1", Campo(rv, "DadosComplementaresRelatorio", "numeroNFSe"));
            Assert.Equal("Belo Horizonte", Campo(rv, "DadosComplementaresRelatorio", "municipioPrestador"));
            Assert.Equal("Belo Horizonte", Campo(rv, "DadosComplementaresRelatorio", "municipioTomador"));
            Assert.Equal("Belo Horizonte", Campo(rv, "DadosComplementaresRelatorio", "municipioServico"));
            // NaturezaOperacao 2 in the stored XML must come out as this text.
            Assert.Equal("Tributação fora do município", Campo(rv, "DadosComplementaresRelatorio", "naturezaOperacao"));
            Assert.Equal(Numero, Campo(rv, "tcInfNFSe", "Numero"));
            Assert.Equal("EMPRESA TESTE LTDA", Campo(rv, "tcPrestador", "RazaoSocial"));
            Assert.Equal("CLIENTE TESTE", Campo(rv, "tcTomador", "RazaoSocial"));
            Assert.Equal("12345678909", Campo(rv, "tcTomador_tcIdentificacaoTomador_tcCpfCnpj", "Item"));
            Assert.Equal(100m, Campo(rv, "tcServico_tcValores", "ValorServicos"));

            // Every data set of Report1.rdlc gets its data source.
            XDocument rdlc = XDocument.Load(rv.LocalReport.ReportPath.Replace('\\', '/'));
            // Comparing the two sorted name lists catches both a DataSet left without a source and
            // a source that the report does not declare. The backslashes in ReportPath are turned
            // into forward slashes before the file is loaded.
            Assert.Equal(rdlc.Descendants().Where(e => e.Name.LocalName == "DataSet").Select(e => (string)e.Attribute("Name")).OrderBy(n => n),
                         rv.LocalReport.DataSources.Select(d => d.Name).OrderBy(n => n));
        }

        [Fact]
        public void FrmVerNotaMostraANotaEImprimirMarcaImpressa()
        {
            GravaNota(Numero, TipoCodigoSituacaoNFSe.Recebida);
            // Show runs the form's load, which builds the report for NumeroNFSe; the using block
            // disposes the form at the end.
            using (FrmVerNota frm = new FrmVerNota { NumeroNFSe = Numero })
            {
                frm.Show();
                ReportViewer rv = frm.Controls.OfType<ReportViewer>().Single();
                // The label texts sit inside the viewer's nested controls, hence the recursive
                // walk.
                string[] textos = Controles(rv).OfType<Label>().Select(l => l.Text).ToArray();
                Assert.Contains("Número da NFS-e: 2026 / 1", textos);
                Assert.Contains("Nome/Razão social: CLIENTE TESTE", textos);

                // Clicking the viewer's own Imprimir button is what marks the note Impressa; the
                // status is checked after the form is gone.
                Controles(rv).OfType<ToolStrip>().Single().Items.Cast<ToolStripItem>().Single(i => i.Text == "Imprimir").PerformClick();
            }
            Assert.Equal((int)TipoCodigoSituacaoNFSe.Impressa, Situacao(Numero));
        }

        static Control[] Controles(Control pai)
        {
            // Walks depth-first and lists each control before its children; a control with no
            // children yields an empty array.
            return pai.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controles(c))).ToArray();
        }

        [Fact]
        public void FrmVerNotaDeNumeroDesconhecidoFicaVaziaERegistraOErro()
        {
            // No note was stored with this number.
            using (FrmVerNota frm = new FrmVerNota { NumeroNFSe = "202600000000099" })
            {
                frm.Show();
                // An unknown number leaves the form without a viewer and writes one Logs row
                // instead of throwing.
                Assert.Empty(frm.Controls.OfType<ReportViewer>());
            }
            Assert.Equal(1L, Ambiente.Consulta("SELECT count(*) FROM Logs"));
        }

        [Fact]
        public void ImprimirNFSeRecebidasMarcaAsRecebidasERegistraAImpressora()
        {
            GravaNota(Numero, TipoCodigoSituacaoNFSe.Recebida);
            GravaNota("202600000000002", TipoCodigoSituacaoNFSe.Recebida);
            GravaNota("202600000000003", TipoCodigoSituacaoNFSe.Reimpressao);

            // Only notes in Recebida are taken, so the Reimpressao note must keep its status.
            new FuncaoAutomacao(Program.oParam, Program.globalManager).ImprimirNFSeRecebidas();

            Assert.Equal((int)TipoCodigoSituacaoNFSe.Impressa, Situacao(Numero));
            Assert.Equal((int)TipoCodigoSituacaoNFSe.Impressa, Situacao("202600000000002"));
            Assert.Equal((int)TipoCodigoSituacaoNFSe.Reimpressao, Situacao("202600000000003"));
            // The test printer is absent, so each of the two printed notes logs this message, and
            // both are still marked Impressa.
            Assert.Equal(2L, Ambiente.Consulta("SELECT count(*) FROM Logs WHERE Mensagem = 'Impressora não encontrada: ImpressoraTeste'"));
        }

        [Fact]
        public void ReimprimirNFSeMarcaAsAguardandoReimpressao()
        {
            GravaNota(Numero, TipoCodigoSituacaoNFSe.Reimpressao);

            // Takes the notes awaiting reprint; the one note becomes Impressa and the missing
            // printer is logged once.
            new FuncaoAutomacao(Program.oParam, Program.globalManager).ReimprimirNFSe();

            Assert.Equal((int)TipoCodigoSituacaoNFSe.Impressa, Situacao(Numero));
            Assert.Equal("Impressora não encontrada: ImpressoraTeste", Ambiente.Consulta("SELECT Mensagem FROM Logs"));
        }
    }
}
