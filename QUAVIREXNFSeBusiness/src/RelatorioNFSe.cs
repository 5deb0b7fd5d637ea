/*
 * Builds a report viewer for one stored NFSe and prints it without showing it. CriaRelatorioNFSe
 * loads the NFSe row, parses its XML and hands each part to the report as a named data source; on
 * any failure it logs and returns null. Imprimir then renders the report into one EMF file per
 * page, prints the pages in order to the printer named in the parameters, and closes the files.
 * Export, PrintPage and Print share the page streams and the current page index. Export must
 * therefore run and the index be reset before Print, which Imprimir does in that order.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using Microsoft.Reporting.WinForms;
using QUAVIREX.Lince;
using System.Drawing.Imaging;
using System.Drawing;
using System.Drawing.Printing;
using System.Collections;
using QUAVIREX.NFSe.SchemasXML;

namespace QUAVIREX.NFSe.Business
{
    public class RelatorioNFSe
    {
        /// <summary>
        /// Used here only to write log lines when the printer is missing or building the report
        /// fails.
        /// </summary>
        private FuncaoAutomacao oFuncao;
        private Parametro oParam;
        private ClientEnvironment globalManager;
        
        /// <summary>
        /// Index of the next page PrintPage draws; Imprimir sets it to 0 before printing.
        /// </summary>
        private int m_currentPageIndex;
        /// <summary>
        /// One open stream per rendered page, in page order; null before Export and after Dispose.
        /// </summary>
        private IList<Stream> m_streams;

        #region Construtor
        public RelatorioNFSe(Parametro Parametro, ClientEnvironment clientEnvironment)
        {
            oParam = Parametro;
            globalManager = clientEnvironment;
            oFuncao = new FuncaoAutomacao(oParam,globalManager);            
        }
        #endregion

        #region Imprimir
        private Stream CreateStream(string name,string fileNameExtension, Encoding encoding,string mimeType, bool willSeek)
        {
            // Each page becomes a file in the current working directory, named from the name the
            // renderer passes plus the extension; FileMode.Create overwrites an earlier file of
            // that name, and the stream stays open in m_streams until Dispose.
            Stream stream = new FileStream(name + "." + fileNameExtension, FileMode.Create);
            m_streams.Add(stream);
            return stream;
        }

        private void Export(LocalReport report)
        {
            // EMF output makes each page a metafile that PrintPage can load; pages are 8.5 by 11
            // inches with the same margin on all four sides.
            string deviceInfo =
              "<DeviceInfo>" +
          "  <OutputFormat>EMF</OutputFormat>" +
          "  <PageWidth>8.5in</PageWidth>" +
          "  <PageHeight>11in</PageHeight>" +
          "  <MarginTop>1.13740157in</MarginTop>" +
          "  <MarginLeft>1.13740157in</MarginLeft>" +
          "  <MarginRight>1.13740157in</MarginRight>" +
          "  <MarginBottom>1.13740157in</MarginBottom>" +
          "</DeviceInfo>";

            m_streams = new List<Stream>();
            Warning[] warnings;
            // The renderer calls CreateStream for each page it produces, filling m_streams.
            report.Render("Image", deviceInfo, CreateStream, out warnings);
            // Rewound so the Metafile built in PrintPage reads each page from its start rather
            // than from where rendering stopped writing.
            foreach (Stream stream in m_streams)
                stream.Position = 0;
        }

        private void PrintPage(object sender, PrintPageEventArgs ev)
        {
            // PrintDocument calls this once per sheet; each call draws the current page over the
            // full page bounds and advances the index.
            Metafile pageImage = new Metafile(m_streams[m_currentPageIndex]);
            ev.Graphics.DrawImage(pageImage, ev.PageBounds);
            pageImage.Dispose();

            m_currentPageIndex++;
            // Printing stops once the index reaches the page count: with 3 pages, the calls draw
            // pages 0, 1 and 2, and the third call sets HasMorePages to false.
            ev.HasMorePages = (m_currentPageIndex < m_streams.Count);
        }

        private void Print()
        {
            // Nothing to print when rendering produced no pages.
            if (m_streams == null || m_streams.Count == 0)
                return;

            string Printer = oParam.nomeImpressora;

            PrintDocument printDoc = new PrintDocument();
            // Mono throws NullReferenceException for a name CUPS does not list, after keeping the
            // name, so IsValid below still answers for it.
            try { printDoc.PrinterSettings.PrinterName = Printer; } catch (NullReferenceException) { }
            // An unknown printer name is logged and the job is dropped; nothing is printed, and
            // Imprimir still closes the files afterwards.
            if (!printDoc.PrinterSettings.IsValid)
            {
                oFuncao.GravaLog("Impressora não encontrada: " + Printer);
                return;
            }

            printDoc.PrintPage += new PrintPageEventHandler(PrintPage);
            printDoc.Print();

        }

        /// <summary>
        /// Renders, prints and closes, in that order; rv must not be null, so a null from
        /// CriaRelatorioNFSe has to be handled before this call.
        /// </summary>
        public void Imprimir(ReportViewer rv)
        {
            LocalReport report = rv.LocalReport;
            Export(report);
            m_currentPageIndex = 0;
            Print();
            Dispose();
        }

        /// <summary>
        /// Closes the page files left open by CreateStream; Imprimir calls it once printed.
        /// </summary>
        public void Dispose()
        {
            if (m_streams != null)
            {
                foreach (Stream stream in m_streams)
                    stream.Close();
                m_streams = null;
            }
        }
        #endregion

        #region Criar Relatorio
        public ReportViewer CriaRelatorioNFSe(String NumeroNFSe)
        {
            try
            {
                ReportViewer rv = new ReportViewer();
                // Report1.rdlc and logomarca.jpg are read from the application base directory.
                rv.LocalReport.ReportPath = AppDomain.CurrentDomain.BaseDirectory + "\\Report1.rdlc";
                // Needed so the report may load the logo from the file URI passed in the Logo
                // parameter below.
                rv.LocalReport.EnableExternalImages = true;
                ReportParameter rp1 = new ReportParameter("Logo", "file:\\\\" + AppDomain.CurrentDomain.BaseDirectory + 
                                                            "\\logomarca.jpg");
                rv.LocalReport.SetParameters(new ReportParameter[] { rp1 });
                // Looks the NFSe up with the same "number|company" key layout used for lots,
                // taking the company from the parameters.
                NFSe oNFSe = ((NFSe)NFSeDAL.Instance.Find(NumeroNFSe + "|" + oParam.empresa, globalManager));
                // The stored XML is deserialized into the schema types, and the report fields come
                // from its InfNfse part.
                tcCompNfse oCompNfse = (tcCompNfse)NFSeServicos.CarregaXML_STR(oNFSe.xmlNFSe, typeof(tcCompNfse));
                tcInfNfse NFSe_Definicao = oCompNfse.Nfse.InfNfse;


                // Each data source is a one-element collection because ReportDataSource takes a
                // list of rows; each name must match a dataset in the report definition.
                ArrayList arrayInfNFSe = new ArrayList();
                arrayInfNFSe.Add(NFSe_Definicao);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcInfNFSe", arrayInfNFSe));

                tcIdentificacaoRps[] arrayRps = new tcIdentificacaoRps[1];
                arrayRps.SetValue(NFSe_Definicao.IdentificacaoRps, 0);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcIdentificacaoRps", arrayRps));

                tcDadosConstrucaoCivil[] arrayConstrucao = new tcDadosConstrucaoCivil[1];
                arrayConstrucao.SetValue(NFSe_Definicao.ConstrucaoCivil, 0);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcDadosConstrucaoCivil", arrayConstrucao));

                tcIdentificacaoIntermediarioServico[] arrayInterServico = new tcIdentificacaoIntermediarioServico[1];
                arrayInterServico.SetValue(NFSe_Definicao.IntermediarioServico, 0);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcIntermediarioServico", arrayInterServico));

                tcIdentificacaoOrgaoGerador[] arrayOrgGerador = new tcIdentificacaoOrgaoGerador[1];
                arrayOrgGerador.SetValue(NFSe_Definicao.OrgaoGerador, 0);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcIdentificacaoOrgaoGerador", arrayOrgGerador));

                tcDadosPrestador[] arrayPrestador = new tcDadosPrestador[1];
                arrayPrestador.SetValue(NFSe_Definicao.PrestadorServico, 0);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcPrestador", arrayPrestador));

                tcDadosServico[] arrayServico = new tcDadosServico[1];
                arrayServico.SetValue(NFSe_Definicao.Servico, 0);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcServico", arrayServico));

                tcDadosTomador[] arrayTomador = new tcDadosTomador[1];
                arrayTomador.SetValue(NFSe_Definicao.TomadorServico, 0);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcTomador", arrayTomador));

                tcCpfCnpj[] arrayCpfCnpj = new tcCpfCnpj[1];
                // Only this step guards against a missing intermediary, leaving a single null
                // element when there is none. The reads below assume provider, service and taker
                // are present; a missing one throws into the catch below.
                if (NFSe_Definicao.IntermediarioServico != null)
                {
                    arrayCpfCnpj.SetValue(NFSe_Definicao.IntermediarioServico.CpfCnpj, 0);
                }
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcIntermediarioServico_tcCpfCnpj", arrayCpfCnpj));

                tcContato[] arrayContato = new tcContato[1];
                arrayContato.SetValue(NFSe_Definicao.PrestadorServico.Contato, 0);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcPrestador_tcContato", arrayContato));

                tcEndereco[] arrayEndereco = new tcEndereco[1];
                arrayEndereco.SetValue(NFSe_Definicao.PrestadorServico.Endereco, 0);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcPrestador_tcEndereco", arrayEndereco));

                tcIdentificacaoPrestador[] arrayIdentPrestador = new tcIdentificacaoPrestador[1];
                arrayIdentPrestador.SetValue(NFSe_Definicao.PrestadorServico.IdentificacaoPrestador, 0);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcPrestador_tcIdentificacaoPrestador", arrayIdentPrestador));

                tcValores[] arrayValores = new tcValores[1];
                arrayValores.SetValue(NFSe_Definicao.Servico.Valores, 0);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcServico_tcValores", arrayValores));

                tcContato[] arrayContatoTomador = new tcContato[1];
                arrayContatoTomador.SetValue(NFSe_Definicao.TomadorServico.Contato, 0);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcTomador_tcContato", arrayContatoTomador));

                tcEndereco[] arrayEnderecoTomador = new tcEndereco[1];
                arrayEnderecoTomador.SetValue(NFSe_Definicao.TomadorServico.Endereco, 0);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcTomador_tcEndereco", arrayEnderecoTomador));

                tcCpfCnpj[] arrayCpfCnpjTomador = new tcCpfCnpj[1];
                arrayCpfCnpjTomador.SetValue(NFSe_Definicao.TomadorServico.IdentificacaoTomador.CpfCnpj, 0);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcTomador_tcIdentificacaoTomador_tcCpfCnpj", arrayCpfCnpjTomador));

                tcIdentificacaoTomador[] arrayIdentTomador = new tcIdentificacaoTomador[1];
                arrayIdentTomador.SetValue(NFSe_Definicao.TomadorServico.IdentificacaoTomador, 0);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcTomador_tcIdentificacaoTomador", arrayIdentTomador));

                DadosComplementaresRelatorio[] arrayDadosComplementares = new DadosComplementaresRelatorio[1];
                arrayDadosComplementares[0] = new DadosComplementaresRelatorio();
                // Municipality names are looked up by their numeric codes for the provider's
                // address, the place of service and the taker's address.
                arrayDadosComplementares[0].municipioPrestador = ((Municipio)MunicipioDAL.Instance.Find(NFSe_Definicao.PrestadorServico.Endereco.CodigoMunicipio.ToString(),
                                                                    globalManager)).nomeMunicipio;
                arrayDadosComplementares[0].municipioServico = ((Municipio)MunicipioDAL.Instance.Find(NFSe_Definicao.Servico.CodigoMunicipio.ToString(),
                                                                    globalManager)).nomeMunicipio;
                arrayDadosComplementares[0].municipioTomador = ((Municipio)MunicipioDAL.Instance.Find(NFSe_Definicao.TomadorServico.Endereco.CodigoMunicipio.ToString(),
                                                                    globalManager)).nomeMunicipio;
                // The stored nature-of-operation code is cast to TipoNaturezaOperacao to obtain
                // its description text.
                arrayDadosComplementares[0].naturezaOperacao = NFSeUtils.ObterDescricao((TipoNaturezaOperacao)NFSe_Definicao.NaturezaOperacao);
                arrayDadosComplementares[0].numeroNFSe = NFSe_Definicao.Numero;
                rv.LocalReport.DataSources.Add(new ReportDataSource("DadosComplementaresRelatorio", arrayDadosComplementares));

                return rv;
            }
            catch (Exception ex)
            {
                // Any failure, whether in a lookup, in XML parsing or from a missing element, is
                // logged with the base directory in front of the message, and the caller gets
                // null.
                oFuncao.GravaLog(AppDomain.CurrentDomain.BaseDirectory + ex.Message);
                return null;
            }
        }
        #endregion
    }
}
