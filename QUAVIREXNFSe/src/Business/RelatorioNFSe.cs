using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using Microsoft.Reporting.WinForms;
using QUAVIREX.NFSe.SchemasXML;
using System.Collections;


namespace QUAVIREX.NFSe.Business
{
    /// <summary>
    /// Classe responsável por imprimir report utilizado o microsoft Report viewer r utilizado pela classe ReportViewerForm.
    /// O Report Viewer deve ser colocado na tela do aplicativo e as demais configurações devem ser feitas atraves do codigo
    /// </summary>
    public class RelatorioNFSe 
    {
        FuncaoAutomacao oFuncao = new FuncaoAutomacao();
        
        #region Métodos Privados
        private int m_currentPageIndex;
        private IList<Stream> m_streams;

        /// <summary>
        /// Funcão a qual é chamada pelo método Export para criar a imagem gerada pelo control ReportViewer.
        /// </summary>
        private Stream CreateStream(string name, string fileNameExtension, Encoding encoding,
                                    string mimeType, bool willSeek)
        {
            // FileMode.Create overwrites any file with the same name in the working directory, so
            // repeated prints reuse the same page files.
            Stream stream = new FileStream(name + "." + fileNameExtension, FileMode.Create);
            m_streams.Add(stream);
            return stream;
        }

        /// <summary>
        /// Gera uma lista de emf com os dados do report. esta lista será utilizada pelo método de impressão
        /// </summary>
        private void Export(LocalReport report)
        {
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

            // A fresh list is created on every export. Streams from a previous export are not
            // closed here; only Dispose closes them.
            m_streams = new List<Stream>();
            Warning[] warnings;
            // The renderer calls CreateStream once per page. Each page therefore becomes one EMF
            // file named after the page and one entry in m_streams, in page order.
            report.Render("Image", deviceInfo, CreateStream, out warnings);
            // The renderer leaves every stream positioned at its end. Rewinding them lets Metafile
            // read each page from the start.
            foreach (Stream stream in m_streams)
                stream.Position = 0;
        }

        /// <summary>
        /// Comandos necessários para a impressão
        /// </summary>
        private void PrintPage(object sender, PrintPageEventArgs ev)
        {
            // The page index comes from m_currentPageIndex, which Imprimir resets to 0 before
            // printing. Each EMF stream was rewound by Export, so it can be read from the start
            // here.
            Metafile pageImage = new Metafile(m_streams[m_currentPageIndex]);
            ev.Graphics.DrawImage(pageImage, ev.PageBounds);
            pageImage.Dispose();
            m_currentPageIndex++;
            // The printer keeps raising PrintPage until this is false, so exactly one page is
            // printed per rendered stream.
            ev.HasMorePages = (m_currentPageIndex < m_streams.Count);
        }
        #endregion


        #region Métodos Públicos
        /// <summary>
        /// Deve ser chamado após criar a listagem de streams com os dados do report (EMF).
        /// </summary>
        private void Print()
        {
            // Nothing is printed when Export has not run or the report produced no pages.
            if (m_streams == null || m_streams.Count == 0)
                return;


            string NomeImpressora = Program.oParam.nomeImpressora;

            PrintDocument printDoc = new PrintDocument();

            printDoc.PrinterSettings.PrinterName = NomeImpressora;
            // With an unknown printer name, nothing is printed and the streams stay open. Only a
            // log line records the failure.
            if (!printDoc.PrinterSettings.IsValid)
            {                
                oFuncao.GravaLog("Impressora não encontrada: " + NomeImpressora);                
            }
            else
            {
                printDoc.PrintPage += new PrintPageEventHandler(PrintPage);
                printDoc.Print();
            }

        }

        /// <summary>
        /// Método a ser chamado para iniciar as chamadas da impressão do report.
        /// </summary>
        public void Imprimir(ReportViewer rv)
        {
            LocalReport localReport = rv.LocalReport;
            Export(localReport);
            // The index must be reset after Export and before Print. Otherwise a second call would
            // start past the last page and index out of range.
            m_currentPageIndex = 0;
            Print();
        }


        public void Dispose()
        {
            // The streams are closed and the list is dropped, so Print returns early until the
            // next Export.
            if (m_streams != null)
            {
                foreach (Stream stream in m_streams)
                    stream.Close();
                m_streams = null;
            }
        }

        /// <summary>
        /// Cria um relatorio de NFSe.
        /// O relatório é a NFS-e em um formato similar a PDF.
        /// O Relatório é criado com o utilizando report viewer(http://msdn.microsoft.com/en-us/library/ms251671.aspx)
        /// Para o funcionamento deste método é necessário que a dll relacionada como ReportViewer esteja instalada no computador.
        /// </summary>
        /// <param name="NumeroNFSe">Nota que deve ser utilizada para gerar o relatório</param>
        /// <returns> Retorna o objeto ReportViewer caso todas as informações necessárias estejam preenchidas, caso contrario retorna nulo</returns>
        public ReportViewer CriaRelatorioNFSe(string NumeroNFSe)
        {
            try
            {
                // Objeto a ser retornado pelo metodo
                Microsoft.Reporting.WinForms.ReportViewer retorno = new Microsoft.Reporting.WinForms.ReportViewer();

                //Define as propriedades do report
                retorno.LocalReport.ReportPath = ".\\Report1.rdlc";
                retorno.LocalReport.EnableExternalImages = true;


                Microsoft.Reporting.WinForms.ReportParameter[] reportParameters = new Microsoft.Reporting.WinForms.ReportParameter[1];
                // The logo path is built from the assembly CodeBase, which is a URI string. The
                // directory part therefore keeps the URI form rather than a plain file path.
                reportParameters[0] = new Microsoft.Reporting.WinForms.ReportParameter("Logo", System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase) + "\\logomarca.jpg");
                // Parameters are set before the data sources are added. The report at ReportPath
                // must declare a parameter named "Logo".
                retorno.LocalReport.SetParameters(reportParameters);

                // Obtem a NFSe que deve ser apresentada no relatório
                NFSe NotaRPS = (NFSe)NFSeDAL.Instance.Find(NumeroNFSe + "|" + Program.oParam.empresa, Program.globalManager);

                //Carrega o XML da NFSe
                tcCompNfse vCompNota = (tcCompNfse)NFSeServicos.CarregaXML_STR(NotaRPS.xmlNFSe, typeof(tcCompNfse));

                //Obtem as informações da NFSe
                tcInfNfse vInfNFSe = vCompNota.Nfse.InfNfse;

                ArrayList arrayInfNFSe = new ArrayList();
                arrayInfNFSe.Add(vInfNFSe);

                //O ReportDataSource deve ser criado para cada variavel utilizada pelo arquivo RDLC que se deseja obter informações da NFSe
                retorno.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("tcInfNFSe", arrayInfNFSe));

                // Each data source needs a list, so every sub-object is wrapped in a one-element
                // array. The name given to each data source must match the dataset name used in
                // the RDLC file.
                tcIdentificacaoRps[] arrayRps = (new tcIdentificacaoRps[1]);
                arrayRps.SetValue(vInfNFSe.IdentificacaoRps, 0);

                retorno.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("tcIdentificacaoRps", arrayRps));

                tcDadosConstrucaoCivil[] arrayConstrucao = (new tcDadosConstrucaoCivil[1]);
                arrayConstrucao.SetValue(vInfNFSe.ConstrucaoCivil, 0);

                retorno.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("tcDadosConstrucaoCivil", arrayConstrucao));

                tcIdentificacaoIntermediarioServico[] arrayInterServico = (new tcIdentificacaoIntermediarioServico[1]);
                arrayInterServico.SetValue(vInfNFSe.IntermediarioServico, 0);

                retorno.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("tcIntermediarioServico", arrayInterServico));

                tcIdentificacaoOrgaoGerador[] arrayOrgGerador = (new tcIdentificacaoOrgaoGerador[1]);
                arrayOrgGerador.SetValue(vInfNFSe.OrgaoGerador, 0);

                retorno.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("tcIdentificacaoOrgaoGerador", arrayOrgGerador));

                tcDadosPrestador[] arrayPrestador = (new tcDadosPrestador[1]);
                arrayPrestador.SetValue(vInfNFSe.PrestadorServico, 0);

                retorno.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("tcPrestador", arrayPrestador));

                tcDadosServico[] arrayServico = (new tcDadosServico[1]);
                arrayServico.SetValue(vInfNFSe.Servico, 0);

                retorno.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("tcServico", arrayServico));

                tcDadosTomador[] arrayTomador = (new tcDadosTomador[1]);
                arrayTomador.SetValue(vInfNFSe.TomadorServico, 0);

                retorno.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("tcTomador", arrayTomador));

                //A partir daqui é cirado a mesma coisa para todas as variaveis da NFSe, os exemplos acima representam os campos: numeroServiço, prestadorServiço, TomadorServico e IntermediarioTomador

                //tcIntermediarioServico
                //--------------------------------------IntermediarioTomador-------------------------------------//
                tcCpfCnpj[] arrayCpfCnpj = (new tcCpfCnpj[1]);
                // Only the intermediary is checked for null. If it is absent, the data source
                // still gets a one-element array holding null.
                if (vInfNFSe.IntermediarioServico != null)
                {
                    arrayCpfCnpj.SetValue(vInfNFSe.IntermediarioServico.CpfCnpj, 0);
                }
                retorno.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("tcIntermediarioServico_tcCpfCnpj", arrayCpfCnpj));

                //tcPrestador
                //-----------------------------------PrestadorServico--------------------------------------//
                tcContato[] arrayContato = (new tcContato[1]);
                // Provider, service and taker are dereferenced without null checks. A missing one
                // throws, which the catch turns into a null return.
                arrayContato.SetValue(vInfNFSe.PrestadorServico.Contato, 0);
                retorno.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("tcPrestador_tcContato", arrayContato));

                tcEndereco[] arrayEndereco = (new tcEndereco[1]);
                arrayEndereco.SetValue(vInfNFSe.PrestadorServico.Endereco, 0);
                retorno.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("tcPrestador_tcEndereco", arrayEndereco));

                tcIdentificacaoPrestador[] arrayIdentPrestador = (new tcIdentificacaoPrestador[1]);
                arrayIdentPrestador.SetValue(vInfNFSe.PrestadorServico.IdentificacaoPrestador, 0);
                retorno.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("tcPrestador_tcIdentificacaoPrestador", arrayIdentPrestador));

                //tcServico
                //-------------------------Servico--------------------------//
                tcValores[] arrayValores = (new tcValores[1]);
                arrayValores.SetValue(vInfNFSe.Servico.Valores, 0);
                retorno.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("tcServico_tcValores", arrayValores));

                //tcTomador
                //------------------------------TomadorServico---------------------------//
                tcContato[] arrayContatoTomador = (new tcContato[1]);
                arrayContatoTomador.SetValue(vInfNFSe.TomadorServico.Contato, 0);
                retorno.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("tcTomador_tcContato", arrayContatoTomador));

                tcEndereco[] arrayEnderecoTomador = (new tcEndereco[1]);
                arrayEnderecoTomador.SetValue(vInfNFSe.TomadorServico.Endereco, 0);
                retorno.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("tcTomador_tcEndereco", arrayEnderecoTomador));

                tcCpfCnpj[] arrayCpfCnpjTomador = (new tcCpfCnpj[1]);
                arrayCpfCnpjTomador.SetValue(vInfNFSe.TomadorServico.IdentificacaoTomador.CpfCnpj, 0);
                retorno.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("tcTomador_tcIdentificacaoTomador_tcCpfCnpj", arrayCpfCnpjTomador));

                tcIdentificacaoTomador[] arrayIdentTomador = (new tcIdentificacaoTomador[1]);
                arrayIdentTomador.SetValue(vInfNFSe.TomadorServico.IdentificacaoTomador, 0);
                retorno.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("tcTomador_tcIdentificacaoTomador", arrayIdentTomador));

                //Campos complementares do diretorio "DadosComplementaresRelatorio" que representa a classe "DadosComplementaresRelatorio" criada neste arquivo
                DadosComplementaresRelatorio[] arrayDadosComplementares = new DadosComplementaresRelatorio[1];
                arrayDadosComplementares[0] = new DadosComplementaresRelatorio();
                // Every city lookup casts and dereferences the result directly. An unknown city
                // code throws, and the whole report then returns null.
                arrayDadosComplementares[0].municipioPrestador = ((Municipio)MunicipioDAL.Instance.Find(vInfNFSe.PrestadorServico.Endereco.CodigoMunicipio.ToString(), Program.globalManager)).nomeMunicipio;
                arrayDadosComplementares[0].municipioServico = ((Municipio)MunicipioDAL.Instance.Find(vInfNFSe.Servico.CodigoMunicipio.ToString(), Program.globalManager)).nomeMunicipio;
                arrayDadosComplementares[0].municipioTomador = ((Municipio)MunicipioDAL.Instance.Find(vInfNFSe.TomadorServico.Endereco.CodigoMunicipio.ToString(), Program.globalManager)).nomeMunicipio;
                // NaturezaOperacao is cast to the enum before its description is looked up. A
                // value outside the enum reaches ObterDescricao unchanged.
                arrayDadosComplementares[0].naturezaOperacao = NFSeUtils.ObterDescricao((TipoNaturezaOperacao)vInfNFSe.NaturezaOperacao);
                arrayDadosComplementares[0].numeroNFSe = vInfNFSe.Numero;

                retorno.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("DadosComplementaresRelatorio", arrayDadosComplementares));

                return retorno;
            }
            catch (Exception ex)
            {
                // Any failure is logged by message only, and null is returned. Callers must check
                // for null before printing.
                oFuncao.GravaLog(ex.Message);
                return null;
            }

        }
        #endregion

    }

    /// <summary>
    /// Classe que representa informações complementares a NFSe que devem ser exibidas no relatório
    /// </summary>
    public class DadosComplementaresRelatorio
    {

        private string _naturezaOperacao;
        public string naturezaOperacao
        {
            get { return _naturezaOperacao; }
            set { _naturezaOperacao = value; }
        }

        private string _municipioServico;
        public string municipioServico
        {
            get { return _municipioServico; }
            set { _municipioServico = value; }
        }

        private string _municipioPrestador;
        public string municipioPrestador
        {
            get { return _municipioPrestador; }
            set { _municipioPrestador = value; }
        }

        private string _municipioTomador;
        public string municipioTomador
        {
            get { return _municipioTomador; }
            set { _municipioTomador = value; }
        }

        private string _anoNFSe;
        private string _numeroNFSe;
        public string numeroNFSe
        {
            // Before the setter runs, both fields are null and the getter returns " / ".
            get { return _anoNFSe + " / " + _numeroNFSe; }
            set {
                // isolando a nota. Ex de Nota 2008100300002425
                char[] cCaracteresRemover = new char[] { ' ', '0' };
                // Splits a 16-character number such as 2008100300002425 into year "2008" and the
                // rest. Leading spaces and zeros are trimmed from the rest, so the getter shows
                // "2008 / 100300002425". Values shorter than 4 characters throw, and a null value
                // throws before anything is stored.
                _anoNFSe = value.Substring(0, 4);
                // Only leading characters are trimmed. A tail made entirely of zeros becomes an
                // empty string, and the getter then shows "2008 / ".
                _numeroNFSe = value.Substring(4).TrimStart(cCaracteresRemover);
            }
        }
    }
}
