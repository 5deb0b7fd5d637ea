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
    /// <summary>
    /// Builds the invoice report from the stored invoice XML and prints it as EMF pages to the
    /// configured printer.
    /// </summary>
    public class RelatorioNFSe
    {
        private FuncaoAutomacao oFuncao;
        private Parametro oParam;
        private ClientEnvironment globalManager;
        
        private int m_currentPageIndex;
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
        /// <summary>
        /// Render callback: each page becomes a file in the working directory named after the
        /// stream name, and is kept open in m_streams until Dispose.
        /// </summary>
        private Stream CreateStream(string name,string fileNameExtension, Encoding encoding,string mimeType, bool willSeek)
        {
            Stream stream = new FileStream(name + "." + fileNameExtension, FileMode.Create);
            m_streams.Add(stream);
            return stream;
        }

        private void Export(LocalReport report)
        {
            // Letter-size page with equal margins; EMF output is needed because PrintPage loads
            // each stream as a Metafile.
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
            report.Render("Image", deviceInfo, CreateStream, out warnings);
            // Render leaves each stream at its end; rewinding lets Metafile read it from the
            // start.
            foreach (Stream stream in m_streams)
                stream.Position = 0;
        }

        /// <summary>
        /// Called once per page; HasMorePages keeps printing until every rendered stream is drawn.
        /// </summary>
        private void PrintPage(object sender, PrintPageEventArgs ev)
        {
            Metafile pageImage = new Metafile(m_streams[m_currentPageIndex]);
            ev.Graphics.DrawImage(pageImage, ev.PageBounds);
            pageImage.Dispose();

            m_currentPageIndex++;
            ev.HasMorePages = (m_currentPageIndex < m_streams.Count);
        }

        private void Print()
        {
            if (m_streams == null || m_streams.Count == 0)
                return;

            string Printer = oParam.nomeImpressora;

            PrintDocument printDoc = new PrintDocument();
            // Mono throws NullReferenceException for a name CUPS does not list, after keeping the
            // name, so IsValid below still answers for it.
            try { printDoc.PrinterSettings.PrinterName = Printer; } catch (NullReferenceException) { }
            // An unknown printer name is only logged; nothing is printed and no error is raised.
            if (!printDoc.PrinterSettings.IsValid)
            {
                oFuncao.GravaLog("Impressora não encontrada: " + Printer);
                return;
            }

            printDoc.PrintPage += new PrintPageEventHandler(PrintPage);
            printDoc.Print();

        }

        /// <summary>
        /// Export must run before Print, and the page index is reset so a second call starts at
        /// page one.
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
        /// <summary>
        /// Returns null on any failure, after logging the message, so callers must check the
        /// result.
        /// </summary>
        public ReportViewer CriaRelatorioNFSe(String NumeroNFSe)
        {
            try
            {
                ReportViewer rv = new ReportViewer();
                rv.LocalReport.ReportPath = AppDomain.CurrentDomain.BaseDirectory + "\\Report1.rdlc";
                rv.LocalReport.EnableExternalImages = true;
                ReportParameter rp1 = new ReportParameter("Logo", "file:\\\\" + AppDomain.CurrentDomain.BaseDirectory + 
                                                            "\\logomarca.jpg");
                rv.LocalReport.SetParameters(new ReportParameter[] { rp1 });
                // Invoice key is "number|company", the same shape as the batch key.
                NFSe oNFSe = ((NFSe)NFSeDAL.Instance.Find(NumeroNFSe + "|" + oParam.empresa, globalManager));
                tcCompNfse oNFSeServicos = (tcCompNfse)NFSeServicos.CarregaXML_STR(oNFSe.xmlNFSe, typeof(tcCompNfse));
                tcInfNfse NFSe_Definicao = oNFSeServicos.Nfse.InfNfse;


                ArrayList array01 = new ArrayList();
                array01.Add(NFSe_Definicao);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcInfNFSe", array01));

                // Each report data source needs a list, so every XML section is wrapped in a
                // one-element array whose name must match the dataset in Report1.rdlc.
                tcIdentificacaoRps[] array02 = new tcIdentificacaoRps[1];
                array02.SetValue(NFSe_Definicao.IdentificacaoRps, 0);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcIdentificacaoRps", array02));

                tcDadosConstrucaoCivil[] array03 = new tcDadosConstrucaoCivil[1];
                array03.SetValue(NFSe_Definicao.ConstrucaoCivil, 0);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcDadosConstrucaoCivil", array03));

                tcIdentificacaoIntermediarioServico[] array04 = new tcIdentificacaoIntermediarioServico[1];
                array04.SetValue(NFSe_Definicao.IntermediarioServico, 0);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcIntermediarioServico", array04));

                tcIdentificacaoOrgaoGerador[] array05 = new tcIdentificacaoOrgaoGerador[1];
                array05.SetValue(NFSe_Definicao.OrgaoGerador, 0);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcIdentificacaoOrgaoGerador", array05));

                tcDadosPrestador[] array06 = new tcDadosPrestador[1];
                array06.SetValue(NFSe_Definicao.PrestadorServico, 0);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcPrestador", array06));

                tcDadosServico[] array07 = new tcDadosServico[1];
                array07.SetValue(NFSe_Definicao.Servico, 0);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcServico", array07));

                tcDadosTomador[] array08 = new tcDadosTomador[1];
                array08.SetValue(NFSe_Definicao.TomadorServico, 0);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcTomador", array08));

                // The intermediary is optional; when it is missing the array keeps a null element
                // so the dataset still exists.
                tcCpfCnpj[] array09 = new tcCpfCnpj[1];
                if (NFSe_Definicao.IntermediarioServico != null)
                {
                    array09.SetValue(NFSe_Definicao.IntermediarioServico.CpfCnpj, 0);
                }
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcIntermediarioServico_tcCpfCnpj", array09));

                tcContato[] array10 = new tcContato[1];
                array10.SetValue(NFSe_Definicao.PrestadorServico.Contato, 0);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcPrestador_tcContato", array10));

                tcEndereco[] array11 = new tcEndereco[1];
                array11.SetValue(NFSe_Definicao.PrestadorServico.Endereco, 0);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcPrestador_tcEndereco", array11));

                tcIdentificacaoPrestador[] array12 = new tcIdentificacaoPrestador[1];
                array12.SetValue(NFSe_Definicao.PrestadorServico.IdentificacaoPrestador, 0);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcPrestador_tcIdentificacaoPrestador", array12));

                tcValores[] array13 = new tcValores[1];
                array13.SetValue(NFSe_Definicao.Servico.Valores, 0);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcServico_tcValores", array13));

                tcContato[] array14 = new tcContato[1];
                array14.SetValue(NFSe_Definicao.TomadorServico.Contato, 0);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcTomador_tcContato", array14));

                tcEndereco[] array15 = new tcEndereco[1];
                array15.SetValue(NFSe_Definicao.TomadorServico.Endereco, 0);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcTomador_tcEndereco", array15));

                tcCpfCnpj[] array16 = new tcCpfCnpj[1];
                array16.SetValue(NFSe_Definicao.TomadorServico.IdentificacaoTomador.CpfCnpj, 0);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcTomador_tcIdentificacaoTomador_tcCpfCnpj", array16));

                tcIdentificacaoTomador[] array17 = new tcIdentificacaoTomador[1];
                array17.SetValue(NFSe_Definicao.TomadorServico.IdentificacaoTomador, 0);
                rv.LocalReport.DataSources.Add(new ReportDataSource("tcTomador_tcIdentificacaoTomador", array17));

                DadosComplementaresRelatorio[] array18 = new DadosComplementaresRelatorio[1];
                array18[0] = new DadosComplementaresRelatorio();
                // Town names come from the Municipio table by IBGE-style numeric code; a code not
                // found there causes the null return.
                array18[0].municipioPrestador = ((Municipio)MunicipioDAL.Instance.Find(NFSe_Definicao.PrestadorServico.Endereco.CodigoMunicipio.ToString(),
                                                                    globalManager)).nomeMunicipio;
                array18[0].municipioServico = ((Municipio)MunicipioDAL.Instance.Find(NFSe_Definicao.Servico.CodigoMunicipio.ToString(),
                                                                    globalManager)).nomeMunicipio;
                array18[0].municipioTomador = ((Municipio)MunicipioDAL.Instance.Find(NFSe_Definicao.TomadorServico.Endereco.CodigoMunicipio.ToString(),
                                                                    globalManager)).nomeMunicipio;
                array18[0].naturezaOperacao = NFSeUtils.ObterDescricao((TipoNaturezaOperacao)NFSe_Definicao.NaturezaOperacao);
                array18[0].numeroNFSe = NFSe_Definicao.Numero;
                rv.LocalReport.DataSources.Add(new ReportDataSource("DadosComplementaresRelatorio", array18));

                return rv;
            }
            catch (Exception ex)
            {
                oFuncao.GravaLog(AppDomain.CurrentDomain.BaseDirectory + ex.Message);
                return null;
            }
        }
        #endregion
    }
}
