/*
 * Checks the pieces the batch jobs rest on: the Parametro loaded at start, saving and finding an
 * RPS through its DAL, signing an RPS file along with the codes returned on failure, the round
 * trip of an RPS through the schema classes, and XSD validation. Each test starts from a clean
 * Ambiente.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Linq;
using QUAVIREX.NFSe.Business;
using QUAVIREX.NFSe.SchemasXML;
using Xunit;

namespace QUAVIREX.NFSe.Tests
{
    /// <summary>
    /// The start (Parametro), the DAL round trip, signing, the RPS schema classes and validation.
    /// </summary>
    [Collection("NFSe")]
    public class InicioTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so Limpa runs before every test in this
        /// class.
        /// </summary>
        public InicioTests() { Ambiente.Limpa(); }

        [Fact]
        public void ParametroDaEmpresaCarregaComoNoInicio()
        {
            // These values match the row CriaBanco inserts and Limpa resets: the entrada folder in
            // PastaWin form and 50 RPS per asynchronous batch.
            Assert.Equal(Ambiente.Empresa, Program.oParam.empresa);
            Assert.Equal(Ambiente.PastaWin("entrada"), Program.oParam.pastaEntrada);
            Assert.Equal(50, Program.oParam.qtdeRPSPorLotesAssinc);
            Assert.Equal(Delay.Lento, Program.oParam.timeout);
            // A freshly loaded Parametro counts as recorded and unmodified.
            Assert.True(Program.oParam.isRecorded);
            Assert.False(Program.oParam.isModified);
        }

        [Fact]
        public void RPSGravadoEncontradoPelaChaveEPelaFila()
        {
            RPS rps = new RPS();
            rps.numeroRPS = "123"; rps.serieRPS = "A1"; rps.empresa = Ambiente.Empresa; rps.numeroLote = 7;
            rps.codigoSituacao = TipoCodigoSituacaoRPS.Enviado; rps.xmlRPS = "<Rps/>";
            rps.Save(Program.globalManager);

            // Find takes a key made of number, series, company and batch joined by '|', here
            // "123|A1|" + Empresa + "|7".
            RPS achado = (RPS)RPSDAL.Instance.Find("123|A1|" + Ambiente.Empresa + "|7", Program.globalManager);
            Assert.NotNull(achado);
            Assert.True(achado.id > 0);
            Assert.Equal(TipoCodigoSituacaoRPS.Enviado, achado.codigoSituacao);

            RPSQry fila = new RPSQry();
            fila.numeroRPS = "123"; fila.serieRPS = "A1"; fila.empresa = Ambiente.Empresa; fila.RPSNaFila = true;
            // With RPSNaFila set, the query returns the RPS saved as Enviado; once it is saved as
            // Rejeitado it drops out of the queue.
            Assert.Single(RPSDAL.Instance.GetInstances(fila, Program.globalManager));

            achado.codigoSituacao = TipoCodigoSituacaoRPS.Rejeitado;
            achado.Save(Program.globalManager);
            Assert.Empty(RPSDAL.Instance.GetInstances(fila, Program.globalManager));
        }

        [Fact]
        public void AssinaXMLAssinaORPSERetornaSeusCodigos()
        {
            // The path uses backslashes because the program takes Windows-style paths. Replacing
            // "\RPS" with "\assRPS" in the path names the signed copy
            // assRPS00000000000001500001.xml, in the same folder.
            string arquivo = Ambiente.GravaRps("15", "1").Replace('/', '\\');
            Assert.Equal(0, NFSeUtils.AssinaXML(Ambiente.NomeCertificado, arquivo, "InfRps", @"\RPS", @"\assRPS", false));

            XmlDocument doc = new XmlDocument();
            doc.Load(Ambiente.Pasta("entrada") + "assRPS00000000000001500001.xml");
            SignedXml assinatura = new SignedXml(doc);
            assinatura.LoadXml((XmlElement)doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
            // CheckSignature with no argument uses the key carried in the signature's KeyInfo.
            // InfRps staying the first child shows the Signature element is added after it.
            Assert.True(assinatura.CheckSignature());
            Assert.Equal("InfRps", doc.DocumentElement.ChildNodes[0].LocalName);

            // The expected codes are 11 for a path that doesn't exist, 4 when the tag to sign
            // isn't in the document, and 3 for XML that doesn't parse (InfRps is never closed).
            Assert.Equal(11, NFSeUtils.AssinaXML(Ambiente.NomeCertificado, arquivo + ".nao", "InfRps", @"\RPS", @"\assRPS", false));
            Assert.Equal(4, NFSeUtils.AssinaXML(Ambiente.NomeCertificado, arquivo, "InfLote", @"\RPS", @"\assRPS", false));
            File.WriteAllText(Ambiente.Pasta("entrada") + "RPS-mal.xml", "<Rps><InfRps Id=\"1\"></Rps>");
            Assert.Equal(3, NFSeUtils.AssinaXML(Ambiente.NomeCertificado, arquivo.Replace("RPS00000000000001500001", "RPS-mal"), "InfRps", @"\RPS", @"\assRPS", false));
        }

        [Fact]
        public void RPSLidoEGravadoMantemTodosOsElementos()
        {
            // Filling the optional replaced-RPS element means the round trip covers it too.
            string arquivo = Ambiente.GravaRps("16", "1", null,
                "<RpsSubstituido><Numero>9</Numero><Serie>1</Serie><Tipo>1</Tipo></RpsSubstituido>");
            XDocument original = XDocument.Load(arquivo);

            tcRps rps = (tcRps)NFSeServicos.CarregaXML_HD(arquivo, typeof(tcRps));
            NFSeServicos.SalvaXML(arquivo + ".novo", rps);

            // Comparing the two leaf lists in order checks that reading into tcRps and saving back
            // keeps every element, value and attribute.
            Assert.Equal(Folhas(original), Folhas(XDocument.Load(arquivo + ".novo")));
        }

        static string[] Folhas(XDocument doc)
        {
            return doc.Descendants().Where(e => !e.HasElements)
                .Select(e => string.Join("/", e.AncestorsAndSelf().Reverse().Select(a => a.Name.LocalName)) + "=" + e.Value)
                .Concat(doc.Descendants().SelectMany(e => e.Attributes()).Where(a => !a.IsNamespaceDeclaration).Select(a => "@" + a.Name + "=" + a.Value))
                .ToArray();
        }

        [Fact]
        public void ValidacaoXMLApontaErroDeEsquema()
        {
            string xsd = Ambiente.Saida + "nfse.xsd";
            string lote = Ambiente.Pasta("saida") + "lote-invalido.xml";
            File.WriteAllText(lote, "<EnviarLoteRpsEnvio xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><LoteRps Id=\"L1\"><NumeroLote>abc</NumeroLote></LoteRps></EnviarLoteRpsEnvio>");
            // NumeroLote "abc" is not a number, so validation returns a non-empty error text.
            Assert.NotEqual(string.Empty, NFSeUtils.ValidacaoXML(lote, xsd));

            // The same validator then finds a valid document valid.
            string valido = Ambiente.Pasta("saida") + "lote-valido.xml";
            File.WriteAllText(valido, "<ConsultarLoteRpsEnvio xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><Prestador><Cnpj>" + Ambiente.Empresa + "</Cnpj></Prestador><Protocolo>1</Protocolo></ConsultarLoteRpsEnvio>");
            valXMLXSD validador = new valXMLXSD();
            // The invalid file is validated first, so an empty result for the valid one also shows
            // that errors don't carry over between calls on one validador.
            Assert.NotEqual(string.Empty, validador.validaXML(lote, xsd));
            Assert.Equal(string.Empty, validador.validaXML(valido, xsd));
        }
    }
}
