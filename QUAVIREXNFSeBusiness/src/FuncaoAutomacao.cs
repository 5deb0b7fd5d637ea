/*
 * Runs one company's NFSe cycle. It scans the input folder for RPS XML files, signs them and
 * groups them into signed lote files, and sends each lote to the web service in sync or async
 * mode. It then polls pending async lotes, prints received notes, processes cancellation request
 * files and refreshes substituted notes. DoOnLoop is the entry point and calls the other methods
 * in a fixed order; MontaListaRPSXml must run before CriaEnvelope because it fills the two public
 * lists that CriaEnvelope reads. State moves through database records (Lote, RPS, NFSe, Log), each
 * saved with the shared ClientEnvironment, and through files whose ERRO, ass and tmp prefixes mark
 * their stage. Folder parameters are joined to file names by plain concatenation, so they need a
 * trailing separator.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.IO;
using System.Web.Services.Protocols;
using QUAVIREX.NFSe.SchemasXML;
using QUAVIREX.Lince;

namespace QUAVIREX.NFSe.Business
{
    /// <summary>
    /// Classe principal de funções do NFSe
    /// </summary>
    public class FuncaoAutomacao
    {
        #region ATRIBUTOS

        /// <summary>
        /// Lista com o nome dos arquivos passíveis de geração de documento de imagem
        /// </summary>
        public System.Collections.ArrayList ListaDeNotasVisualizar;

        /// <summary>
        /// Lista com o nome dos arquivos passíveis de processamento
        /// </summary>
        public System.Collections.ArrayList ListaDeNotasProcessar;

        /// <summary>
        /// Objeto Parâmetro do qual será extraido os dados gerais de parametrização
        /// </summary>
        private Parametro _param;

        /// <summary>
        /// Objeto ClientEnvironment utilizado pela aplicação que abriga as funções
        /// </summary>
        private ClientEnvironment _globalManager;

        /// <summary>
        /// Versão do arquivo XML de envio de dados.
        /// </summary>
        private string versaoDados = "1.00";

        /// <summary>
        /// Nome do arquivo XSD para validação do XML de envio.
        /// </summary>
        private string NomeArquivoXSD = "nfse.xsd";

        #endregion

        #region CONSTRUTORES

        /// <summary>
        /// Construtor da classe FuncaoAutomacao.
        /// </summary>
        /// <param name="oParametro">Objeto de parâmetro geral</param>
        /// <param name="oGlobalManager">Objeto ClientEnvironment</param>
        public FuncaoAutomacao(Parametro oParametro, ClientEnvironment oGlobalManager)
        {
            // Both are assigned through the properties. Every DAL query and every Save in the
            // class uses globalManager, and oParam supplies the company, folders, limits and
            // certificate, so both must be set before any other member is called.
            oParam = oParametro; globalManager = oGlobalManager;
        }

        #endregion

        #region PROPRIEDADES

        /// <summary>
        /// The environment passed to every DAL GetInstances and Find and to every Save in this
        /// class.
        /// </summary>
        public ClientEnvironment globalManager
        {
            get { return _globalManager; }
            set { _globalManager = value; }
        }
        
        /// <summary>
        /// Every method reads its company (empresa), folders, batch limits, certificate and
        /// operating mode from here at call time, so replacing it between calls changes what the
        /// next call works on.
        /// </summary>
        public Parametro oParam
        {
            get { return _param; }
            set { _param = value; }
        }

        #endregion

        #region MÉTODOS


        /// <summary>
        /// Método principal, executado sempre que chamado nos processamentos do sistema.
        /// É o método que controla toda a logica do projeto.
        /// </summary>
        /// <param name="canLog">Controle se pode ou não gerar log</param>
        /// <param name="FileName">Nome do arquivo de log</param>
        public void DoOnLoop(bool canLog, string FileName)
        {

            // The whole cycle is in one try, so an exception that escapes a step skips every later
            // step of this cycle. Most steps catch their own errors, so this catch mostly sees
            // errors from MontaListaRPSXml, the lote query below, ProcessaLotesPendentes's query
            // or BuscaArquivosCancelamentoNFSe's folder scan.
            try
            {
                /*
                 * Carrega as listas referentes aos RPS em XML para vizualização da imagem e para envio
                */
                this.MontaListaRPSXml();

                // The mode depends only on sincPrioritario, not on which part of the trigger
                // condition below fired.
                TipoModoComunicacao modo;
                int i;

                // Every listed file name is written, including names already registered that will
                // not be sent again; whether anything is written depends on canLog.
                for (i = 0; i <= (ListaDeNotasVisualizar.Count - 1); i++)
                {
                    NFSeUtils.AddToFile(ListaDeNotasVisualizar[i].ToString(), canLog, FileName);
                }

                /*
                 * De acordo com os parametros decide se envia em lote sincrono ou assincrono
                */
                if ((ListaDeNotasProcessar.Count > 0) && ((System.DateTime.Now.Minute * 60 + System.DateTime.Now.Second) % oParam.tempoParaLote == 0 || ListaDeNotasProcessar.Count >= oParam.qtdeRPSPorLotesSinc && oParam.sincPrioritario || ListaDeNotasProcessar.Count >= oParam.qtdeRPSPorLotesAssinc && !oParam.sincPrioritario))
                {
                    // Reached only with a non-empty list and one of three triggers: the seconds
                    // past the hour divisible by tempoParaLote, or the queue reaching the limit of
                    // the preferred mode (&& binds tighter than ||). With tempoParaLote 300, at
                    // 10:05:00 (5*60+0 = 300) any queue fires; at 10:05:01 only a full queue does.
                    // A zero tempoParaLote throws DivideByZeroException when files are queued, and
                    // the outer catch logs it and ends the cycle.
                    if (oParam.sincPrioritario)
                    {
                        NFSeUtils.AddToFile("antes - Envia Sinc", canLog, FileName);
                        modo = TipoModoComunicacao.Sinc;
                        // The lote size is capped at the mode's limit. With 5 files queued and a
                        // limit of 3, CriaEnvelope takes the first 3 list entries and the other 2
                        // wait for a later cycle; with 2 queued it takes 2. At most one lote is
                        // built per cycle.
                        if (ListaDeNotasProcessar.Count > oParam.qtdeRPSPorLotesSinc)
                            CriaEnvelope(oParam.qtdeRPSPorLotesSinc, modo);
                        else
                            CriaEnvelope(ListaDeNotasProcessar.Count, modo);
                        NFSeUtils.AddToFile("depois - Envia Sinc", canLog, FileName);
                    }
                    else
                    {
                        NFSeUtils.AddToFile("antes - Envia assinc", canLog, FileName);
                        modo = TipoModoComunicacao.Assinc;
                        // Same cap for async mode, using qtdeRPSPorLotesAssinc.
                        if (ListaDeNotasProcessar.Count > oParam.qtdeRPSPorLotesAssinc)
                            CriaEnvelope(oParam.qtdeRPSPorLotesAssinc, modo);
                        else
                            CriaEnvelope(ListaDeNotasProcessar.Count, modo);
                        NFSeUtils.AddToFile("depois - Envia assinc", canLog, FileName);
                    }
                }

                /*
                 * Envia de fato o lote para o servidor
                */
                LoteQry oLoteQry = new LoteQry();
                // Sending is driven by the database, not by the lote just built. Every lote of
                // this company still in NaoEnviado is sent, including ones left NaoEnviado by an
                // earlier cycle or reset by ConsultaSituacaoLote.
                oLoteQry.empresa = oParam.empresa;
                // The situation filter is the enum's integer value written as a string.
                oLoteQry.codigoSituacao = ((int)TipoCodigoSituacaoLote.NaoEnviado).ToString();

                ArrayList ListaDeLotes = LoteDAL.Instance.GetInstances(oLoteQry, globalManager);
                foreach (Lote oLote in ListaDeLotes)
                {
                    // EnviaEnvelope catches and logs its own exceptions, so one failing lote does
                    // not stop the others.
                    EnviaEnvelope(oLote);
                }

                // Written after the sends whatever their outcome.
                NFSeUtils.AddToFile("Envia Nota", canLog, FileName);
                

                /*
                 * Processo de impressão das NFSe
                */
                if (oParam.impressaoAutomatica)
                {
                    // Printing runs before pending lotes are polled below, so notes that polling
                    // creates in this cycle are printed in a later cycle. Both print methods set
                    // each printed note to Impressa, so a note is printed once for each time it
                    // reaches Recebida or Reimpressao.
                    ImprimirNFSeRecebidas();
                    ReimprimirNFSe();

                    NFSeUtils.AddToFile("Imprime NFSe", canLog, FileName);
                }

                /*
                 * Conclui lotes pendentes
                */
                this.ProcessaLotesPendentes();
                // Lotes that EnviaEnvelope set to Pendente earlier in this cycle are already
                // included in the poll made by the call above.
                NFSeUtils.AddToFile("Processa Lotes Pendentes", canLog, FileName);

                /*
                 * Busca arquivos de cancelamento
                */
                this.BuscaArquivosCancelamentoNFSe();
                // Each cancellation file found ends with a modal MessageBox, so this step waits
                // until every dialog is closed.
                NFSeUtils.AddToFile("Busca Cancelamento", canLog, FileName);

                /*
                 * Atualiza informações das NFSes substituidas
                */
                this.AtualizaXMLNotasSubstituidas();
                // Notes already marked Substituida whose replacement number is still empty are
                // queried again on every cycle until it is filled.
                NFSeUtils.AddToFile("Atualiza Nota", canLog, FileName);
            }
            catch (Exception ex)
            {
                // GravaLog is not guarded; if saving the log entry throws, that exception leaves
                // DoOnLoop and the file log line below is not written.
                this.GravaLog(ex.Message);

                NFSeUtils.AddToFile(ex.Message, canLog, FileName);
            }
        }

        /// <summary>
        /// Monta a lista de arquivos de RPS que serão enviados.
        /// </summary>
        public void MontaListaRPSXml()
        {
            DirectoryInfo oPasta = null;

            // Both lists are rebuilt on every call and reflect only the files present now.
            // CriaEnvelope indexes ListaDeNotasProcessar by position, so it depends on this call
            // having run first in the same cycle.
            ListaDeNotasVisualizar = new ArrayList();
            ListaDeNotasProcessar = new ArrayList();

            // TrimStart with these characters strips leading spaces and zeros from the fixed-width
            // fields, so "000000000000123" becomes "123" and an all-zero series such as "00000"
            // becomes an empty string.
            char[] charsParaTrim = new char[] { ' ', '0' };

            // A missing input folder is created, so a first run finds no files instead of
            // throwing.
            if (!System.IO.Directory.Exists(oParam.pastaEntrada))
            {
                oPasta = System.IO.Directory.CreateDirectory(oParam.pastaEntrada);
            }
            else
            {
                oPasta = new DirectoryInfo(oParam.pastaEntrada);
            }

            if (oPasta != null)
            {
                /*
                 * Processamento dos novos RPS
                */

                foreach (FileInfo oArquivo in oPasta.GetFiles("RPS*.xml"))
                {
                    // Only names exactly 27 characters long are used: "RPS" (3) + a 15-character
                    // number + a 5-character series + ".xml" (4). Other names matching the pattern
                    // are ignored and stay in the folder. Files renamed with an ERRO or ass prefix
                    // no longer start with "RPS" and are not matched.
                    if (oArquivo.Name.Length == 27)
                    {
                        // The name is rebuilt with an upper-case "RPS" prefix; for names already
                        // starting with it this gives the same name.
                        string RPSStr = "RPS" + oArquivo.Name.Substring(3);
                        this.ListaDeNotasVisualizar.Add(RPSStr);

                        // For "RPS00000000000012300001.xml" the middle part is
                        // "00000000000012300001", which splits into number "000000000000123"
                        // ("123" after trimming) and series "00001" ("1").
                        string numeroSerieRPS = RPSStr.Replace("RPS", "").Replace(".xml", "");
                        RPSQry oRPSExists = new RPSQry();
                        oRPSExists.numeroRPS = numeroSerieRPS.Substring(0, 15).TrimStart(charsParaTrim);
                        oRPSExists.serieRPS = numeroSerieRPS.Substring(15).TrimStart(charsParaTrim);
                        oRPSExists.empresa = this.oParam.empresa;
                        oRPSExists.RPSNaFila = true;

                        ArrayList ListaRPS = RPSDAL.Instance.GetInstances(oRPSExists, this.globalManager);
                        // The file is queued for sending only when no RPS record matches this
                        // number, series and company with RPSNaFila set. A match keeps it in the
                        // viewing list only, so a file already registered is not sent twice.
                        if (ListaRPS.Count == 0)
                        {
                            this.ListaDeNotasProcessar.Add(RPSStr);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Método que efetua o processamento de criação de envelopes lote e sua validação junto aos RPS
        /// </summary>
        /// <param name="QtdeRPSLote">Limite de RPS a procesar</param>
        /// <param name="Modo">Enum do tipo de chamada - Assíncrono ou Sincrono</param>
        public void CriaEnvelope(Int32 QtdeRPSLote, TipoModoComunicacao Modo)
        {
            // The whole build is in one try. If an exception escapes, RPS records already saved in
            // the loop keep this lote number but no Lote record is written, and the message goes
            // to the log.
            try
            {
                int LoteRPS, CodigoDoResultado = 0;
                // j walks ListaDeNotasProcessar. k counts the RPS actually accepted into the lote
                // and is always the next free slot in ListaRps.
                int j, k = 0;
                String RPSStr, numeroSerieRPS;
                string DescricaoErros = "";
                // Becomes true once an RPS reaches the size test, and decides at the end whether a
                // signed lote or an empty Invalido lote is saved.
                bool achou = false;
                // Same trimming as MontaListaRPSXml, so the values parsed here match the ones that
                // were queried there.
                char[] charsParaTrim = new char[] { ' ', '0' };

                TipoCodigoSituacaoRPS codigoSituacao;

                RPS oRPS;
                Lote oLote;

                // Only the company filters the query. The value GetMax returns is used directly as
                // the new lote number, and every RPS handled in this call is saved with it.
                LoteQry loteQry = new LoteQry();

                loteQry.empresa = this.oParam.empresa;

                // One document is reused for every load below. Load replaces its contents, and
                // RemoveAll clears them when no signed lote exists.
                XmlDocument XMLDoc = new XmlDocument();

                tcRps oRPSEnvio = null;

                // Geral de control do lote
                LoteRPS = LoteDAL.Instance.GetMax(loteQry, globalManager);
                // With lote 42 this is "lote-42.xml"; the size test uses "tmp-lote-42.xml" and its
                // signed copy "tmp-ass-lote-42.xml", and the final files are "lote-42.xml" and
                // "lote-42-ass.xml".
                string LoteStr = "lote-" + LoteRPS + ".xml";
                // Both request objects are created, but only the one matching Modo is filled,
                // saved and signed: EnviarLoteRpsEnvio with tcLoteRps for Assinc, GerarNfseEnvio
                // with tcLoteRps3 for Sinc.
                QUAVIREX.NFSe.SchemasXML.EnviarLoteRpsEnvio o_LoteRPSEnvio = new EnviarLoteRpsEnvio();
                QUAVIREX.NFSe.SchemasXML.GerarNfseEnvio o_GeraLoteRPSEnvio = new GerarNfseEnvio();

                /*
                 * Criação e carregamento e montagem XML
                 */
                if (Modo == TipoModoComunicacao.Assinc)
                {
                    // Async lote header. ListaRps has 50 slots, and Id is the company value
                    // followed directly by the lote number with no separator.
                    o_LoteRPSEnvio.LoteRps = new tcLoteRps();
                    o_LoteRPSEnvio.LoteRps.NumeroLote = Convert.ToString(LoteRPS);
                    o_LoteRPSEnvio.LoteRps.ListaRps = new tcRps[50];
                    o_LoteRPSEnvio.LoteRps.Id = oParam.empresa + Convert.ToString(LoteRPS);
                    o_LoteRPSEnvio.LoteRps.Cnpj = oParam.empresa;
                    o_LoteRPSEnvio.LoteRps.InscricaoMunicipal = oParam.iMunicipal;
                    o_LoteRPSEnvio.LoteRps.versao = versaoDados;
                }
                else
                {
                    // Sync lote header, built the same way but with ListaRps holding 3 slots.
                    o_GeraLoteRPSEnvio.LoteRps = new tcLoteRps3();
                    o_GeraLoteRPSEnvio.LoteRps.NumeroLote = Convert.ToString(LoteRPS);
                    o_GeraLoteRPSEnvio.LoteRps.ListaRps = new tcRps[3];
                    o_GeraLoteRPSEnvio.LoteRps.Id = oParam.empresa + Convert.ToString(LoteRPS);
                    o_GeraLoteRPSEnvio.LoteRps.Cnpj = oParam.empresa;
                    o_GeraLoteRPSEnvio.LoteRps.InscricaoMunicipal = oParam.iMunicipal;
                    o_GeraLoteRPSEnvio.LoteRps.versao = versaoDados;
                }
                // The loop runs QtdeRPSLote times unless the size test breaks out early. DoOnLoop
                // never passes more than the list holds.
                k = 0; j = 0;
                while ((j < QtdeRPSLote))
                {
                    RPSStr = ListaDeNotasProcessar[j].ToString();
                    numeroSerieRPS = RPSStr.Replace("RPS", "").Replace(".xml", "");

                    // default é valido
                    codigoSituacao = TipoCodigoSituacaoRPS.Validado;
                    // Each RPS starts as Validado with empty error text, and later steps can only
                    // replace that code. The reset keeps errors from carrying over between
                    // iterations.
                    DescricaoErros = "";

                    // The database record for this file. It is saved at the end of every iteration
                    // whatever the outcome, except when the size test breaks out first.
                    oRPS = new RPS();
                    oRPS.numeroRPS = numeroSerieRPS.Substring(0, 15).TrimStart(charsParaTrim);
                    oRPS.serieRPS = numeroSerieRPS.Substring(15).TrimStart(charsParaTrim);
                    oRPS.empresa = this.oParam.empresa;
                    oRPS.numeroLote = LoteRPS;
                    oRPS.errosValidacaoXML = DescricaoErros;
                    oRPS.codigoSituacao = TipoCodigoSituacaoRPS.Validado;

                    // Deserialization failure, whether unreadable XML or a mismatch with tcRps,
                    // sets XMLForaDaEspecificacao. The file is then renamed to "ERRO" + the enum's
                    // numeric value + "_" + name, so it leaves the RPS*.xml scan.
                    try
                    {
                        oRPSEnvio = (tcRps)NFSeServicos.CarregaXML_HD(this.oParam.pastaEntrada + RPSStr, typeof(tcRps));
                    }
                    catch
                    {
                        codigoSituacao = TipoCodigoSituacaoRPS.XMLForaDaEspecificacao;
                        if (File.Exists(this.oParam.pastaEntrada + RPSStr))
                            File.Move(this.oParam.pastaEntrada + RPSStr, this.oParam.pastaEntrada + "ERRO"+ Convert.ToInt64(codigoSituacao) + "_" + RPSStr);
                    }
                    
                    /*
                     * RPS válido faz a assinatura deler e valida assinatura do RPS
                     */
                    if (codigoSituacao == TipoCodigoSituacaoRPS.Validado)
                    {
                        //salvar o tcRps em um arquivo em disco
                        NFSeServicos.SalvaXML(this.oParam.pastaEntrada + RPSStr, oRPSEnvio);

                        //assinar o Rps em disco e comparar os RPS gravados ass e original
                        AssinaRPS(RPSStr, ref codigoSituacao, ref DescricaoErros);

                        //se RPS assinado for válido carrega na classe RPSEnvio
                        if (codigoSituacao == TipoCodigoSituacaoRPS.Validado)
                        {
                            
                            // Before this point the file was re-saved from the parsed object and
                            // signed by AssinaRPS. The signed copy "ass" + name is loaded here,
                            // and it is the object placed in the lote.
                            tcRps oRPSEnvioAss = null;
                            try
                            {
                                oRPSEnvioAss = (tcRps)NFSeServicos.CarregaXML_HD(this.oParam.pastaEntrada + "ass" + RPSStr, typeof(tcRps));
                            }
                            catch
                            {
                                codigoSituacao = TipoCodigoSituacaoRPS.XMLForaDaEspecificacao;
                                if (File.Exists(this.oParam.pastaEntrada + RPSStr))
                                    File.Move(this.oParam.pastaEntrada + RPSStr, this.oParam.pastaEntrada + "ERRO" + Convert.ToInt64(codigoSituacao) + "_" + RPSStr);
                            }
                            // The number and series inside the signed XML must equal, as exact
                            // strings, the values trimmed from the file name. For file number
                            // "123", a Numero of "124" or "0123" in the XML both give
                            // NomeArquivoNaoConfere.
                            if (codigoSituacao == TipoCodigoSituacaoRPS.Validado)
                            {
                                // validações de negócio procurar uma forma de tratar erros. Verificar dados do RPS.
                                if (oRPS.numeroRPS != oRPSEnvioAss.InfRps.IdentificacaoRps.Numero || oRPS.serieRPS != oRPSEnvioAss.InfRps.IdentificacaoRps.Serie)
                                {
                                    // On this path the original is renamed to its ERRO name in the
                                    // branch below; the signed "ass" copy is not removed.
                                    codigoSituacao = TipoCodigoSituacaoRPS.NomeArquivoNaoConfere;
                                }
                                else
                                {
                                    //adiciona RPS no lote
                                    if (Modo == TipoModoComunicacao.Assinc)
                                    {
                                        // The RPS is placed in slot k and the count is set to k+1
                                        // provisionally, so the temporary lote saved next includes
                                        // it. The size test or a failed lote check undoes this.
                                        o_LoteRPSEnvio.LoteRps.ListaRps.SetValue(oRPSEnvioAss, k);
                                        o_LoteRPSEnvio.LoteRps.QuantidadeRps = k + 1;
                                    }
                                    else
                                    {
                                        o_GeraLoteRPSEnvio.LoteRps.ListaRps.SetValue(oRPSEnvioAss, k);
                                        o_GeraLoteRPSEnvio.LoteRps.QuantidadeRps = k + 1;
                                    }
                                    //save Lote para verificar se o tamanho satisfaz a necessidade de assinatura
                                    if (Modo == TipoModoComunicacao.Assinc)
                                    {
                                        // This temporary file exists only so that its signed copy
                                        // can be measured.
                                        NFSeServicos.SalvaXML(oParam.pastaSaida + "tmp-" + LoteStr, o_LoteRPSEnvio);
                                    }
                                    else
                                    {
                                        NFSeServicos.SalvaXML(oParam.pastaSaida + "tmp-" + LoteStr, o_GeraLoteRPSEnvio);
                                    }

                                    //assina o lote para poder validar o tamanho do arquivo assinado
                                    AssinaLote("tmp-" + LoteStr, ref CodigoDoResultado, ref DescricaoErros);

                                    //enum do código retornado
                                    codigoSituacao = (TipoCodigoSituacaoRPS)Enum.ToObject(typeof(TipoCodigoSituacaoRPS), CodigoDoResultado);
                                    // codigoSituacao now holds AssinaLote's code for the whole
                                    // temporary lote, so adding this RPS can mark it with a
                                    // lote-level failure such as XMLForaDaEspecificacao. The
                                    // unsigned temporary file is removed here; the signed
                                    // "tmp-ass-" copy is kept for the size test.
                                    if (File.Exists(oParam.pastaSaida + "tmp-" + LoteStr))
                                    {
                                        File.Delete(oParam.pastaSaida + "tmp-" + LoteStr);
                                    }

                                }

                                
                            }


                            /*
                             * 
                             * pega o lote novo assind e valida de novo o tamanho
                             * aí sim montar o lote com o rps, carregar o lote e AssinaLote colocando o xmlFin na classe lote
                             * 
                             */
                            if (codigoSituacao == TipoCodigoSituacaoRPS.Validado)
                            {
                                // Reached when the RPS and the lote containing it have both signed
                                // and validated.
                                achou = true;
                                // The limit is tamMaximoLoteKB * 1024 bytes, so 500 gives 512000.
                                // GetFileSize returns -1 for a missing file, which passes whenever
                                // the limit is not negative.
                                if (GetFileSize(oParam.pastaSaida + "tmp-ass-" + LoteStr) > (oParam.tamMaximoLoteKB * 1024))
                                {
                                    // Too big: this RPS's signed copy is deleted, its slot cleared
                                    // and the count set back to k, and the loop stops with the RPS
                                    // accepted so far. Its record is not saved and its original
                                    // stays in the input folder, so a later cycle lists it again
                                    // for a new lote.
                                    File.Delete(oParam.pastaEntrada + "ass" + RPSStr);
                                    if (Modo == TipoModoComunicacao.Assinc)
                                    {
                                        o_LoteRPSEnvio.LoteRps.ListaRps.SetValue(null, k);
                                        o_LoteRPSEnvio.LoteRps.QuantidadeRps = k;
                                    }
                                    else
                                    {
                                        o_GeraLoteRPSEnvio.LoteRps.ListaRps.SetValue(null, k);
                                        o_GeraLoteRPSEnvio.LoteRps.QuantidadeRps = k;
                                    }

                                    // mesmo se passe apaga o strRps
                                    oRPS = null;
                                    if (File.Exists(oParam.pastaSaida + "tmp-ass-" + LoteStr))
                                    {
                                        File.Delete(oParam.pastaSaida + "tmp-ass-" + LoteStr);
                                    }
                                    break;

                                }
                                else
                                {
                                    // Se passou pelo teste de tamanho tudo okay salva o RPS
                                    if (File.Exists(oParam.pastaSaida + "tmp-ass-" + LoteStr))
                                    {
                                        // Accepted: the measured signed lote is removed. The
                                        // original RPS file is deleted only when its signed copy
                                        // exists, leaving just the "ass" copy on disk.
                                        File.Delete(oParam.pastaSaida + "tmp-ass-" + LoteStr);
                                    }
                                    if (File.Exists(oParam.pastaEntrada + "ass" + RPSStr))
                                    {
                                        File.Delete(oParam.pastaEntrada + RPSStr);
                                    }
                                    // Cleared here, but the save at the end of the iteration
                                    // overwrites it with DescricaoErros, which is empty on this
                                    // path.
                                    oRPS.errosValidacaoXML = null;
                                    XMLDoc.Load(oParam.pastaEntrada + "ass" + RPSStr);
                                    oRPS.xmlRPS = XMLDoc.OuterXml;
                                    oRPS.numeroLote = LoteRPS;
                                    // k moves only for accepted RPS, so rejected files leave no
                                    // gaps in ListaRps.
                                    k += 1;
                                }
                            }
                            else
                            {
                                // se não passou pelo teste de tamanho gera de para o RPS de acordo com o erro
                                // A failed load of the signed copy has already renamed the original
                                // to its ERRO name, and that file is then the only copy.
                                if (File.Exists(oParam.pastaEntrada + RPSStr) && File.Exists(oParam.pastaEntrada + "ERRO" + Convert.ToInt64(codigoSituacao) + "_" + RPSStr))
                                {
                                    // Removes an older file with the same ERRO name, so the move
                                    // below does not collide with it.
                                    File.Delete(oParam.pastaEntrada + "ERRO" + Convert.ToInt64(codigoSituacao) + "_" + RPSStr);
                                }
                                if (File.Exists(oParam.pastaEntrada + RPSStr))
                                    File.Move(oParam.pastaEntrada + RPSStr, oParam.pastaEntrada + "ERRO" + Convert.ToInt64(codigoSituacao) + "_" + RPSStr);

                                if (codigoSituacao == TipoCodigoSituacaoRPS.XMLForaDaEspecificacao)
                                {
                                    // For XMLForaDaEspecificacao the text is read from the fixed
                                    // "ERRO8_" name as XML; other codes read the file named from
                                    // their numeric value.
                                    XMLDoc.Load(oParam.pastaEntrada + "ERRO8_" + RPSStr);
                                    oRPS.xmlRPS = XMLDoc.OuterXml;
                                }
                                else
                                {
                                    // Read as plain text, so the stored content is kept even when
                                    // the file is not well-formed XML.
                                    StreamReader streamReader = File.OpenText(oParam.pastaEntrada + "ERRO" + Convert.ToInt64(codigoSituacao) + "_" + RPSStr);
                                    oRPS.xmlRPS = streamReader.ReadToEnd();
                                    streamReader.Close();
                                }
                                // Clears slot k and sets the count back to k, undoing the
                                // provisional insertion. When the failure came before insertion,
                                // this only rewrites an empty slot.
                                if (Modo == TipoModoComunicacao.Assinc)
                                {
                                    o_LoteRPSEnvio.LoteRps.ListaRps.SetValue(null, k);
                                    o_LoteRPSEnvio.LoteRps.QuantidadeRps = k;
                                }
                                else
                                {
                                    o_GeraLoteRPSEnvio.LoteRps.ListaRps.SetValue(null, k);
                                    o_GeraLoteRPSEnvio.LoteRps.QuantidadeRps = k;
                                }
                            }

                        }
                        else
                        {
                            // se não passou pelo teste de assinatura gera de para o RPS de acordo com o erro
                            StreamReader streamReader = File.OpenText(oParam.pastaEntrada + "ERRO" + Convert.ToInt64(codigoSituacao) + "_" + RPSStr);
                            // The file read above is the ERRO copy that AssinaRPS renamed the
                            // original to after a failed signature.
                            oRPS.xmlRPS = streamReader.ReadToEnd();
                            streamReader.Close();

                        }
                    }
                    else
                    {
                        // se não passou pelo teste de validacao gera de para o RPS de acordo com o erro
                        StreamReader streamReader = File.OpenText(oParam.pastaEntrada + "ERRO" + Convert.ToInt64(codigoSituacao) + "_" + RPSStr);
                        // The file read above is the one renamed in the catch after the first load
                        // failed.
                        oRPS.xmlRPS = streamReader.ReadToEnd();
                        streamReader.Close();
                    }

                    // Every RPS that reaches here is saved with its final code, its error text and
                    // this lote's number, rejected ones included.
                    oRPS.errosValidacaoXML = DescricaoErros;
                    oRPS.codigoSituacao = codigoSituacao;
                    oRPS.Save(this.globalManager);

                    j++;
                }



                // With at least one accepted RPS, the lote is saved unsigned as "lote-N.xml" and
                // signed with its LoteRps element. EnviaEnvelope later loads the resulting
                // "lote-N-ass.xml".
                if (achou == true)
                {
                    /*
                     * Assina o lote
                     */
                    if (Modo == TipoModoComunicacao.Assinc)
                    {
                        NFSeServicos.SalvaXML(oParam.pastaSaida + "lote-" + LoteRPS + ".xml", o_LoteRPSEnvio);
                    }
                    else
                    {
                        NFSeServicos.SalvaXML(oParam.pastaSaida + "lote-" + LoteRPS + ".xml", o_GeraLoteRPSEnvio);
                    }
                    // A result of 0 is treated as success below.
                    int codigoAssinatura = NFSeUtils.AssinaXML(oParam.certificado, oParam.pastaSaida + "lote-" + LoteRPS + ".xml", "LoteRps", ".xml", "-ass.xml",oParam.usaWService);

                    /*
                    *  Salva na tabela o lote consistido
                    */
                    oLote = new Lote();

                    oLote.numeroLote = LoteRPS;
                    oLote.empresa = oParam.empresa;
                    oLote.modoComunicacao = Modo;

                    // NaoEnviado makes the lote eligible for sending in DoOnLoop. A lote whose
                    // signing failed has no signed file to send and is Invalido.
                    oLote.codigoSituacao = codigoAssinatura == 0 ? TipoCodigoSituacaoLote.NaoEnviado : TipoCodigoSituacaoLote.Invalido;
                    oLote.errosValidacaoXML = codigoAssinatura == 0 ? "" : NFSeUtils.ObterDescricao((TipoCodigoSituacaoRPS)codigoAssinatura);
                    oLote.xmlRetorno = "";
                    oLote.protocolo = "";

                    // Without a signed file the shared document is cleared, so xmlLote becomes an
                    // empty string instead of XML left over from the last RPS loaded.
                    if (File.Exists(oParam.pastaSaida + "lote-" + LoteRPS + "-ass.xml"))
                    {
                        XMLDoc.Load(oParam.pastaSaida + "lote-" + LoteRPS + "-ass.xml");
       
                    }
                    else
                        XMLDoc.RemoveAll();
                    // Only the unsigned file is removed; the signed one stays in the output folder
                    // for EnviaEnvelope.
                    File.Delete(oParam.pastaSaida + "lote-" + LoteRPS + ".xml");

                    oLote.xmlLote = XMLDoc.OuterXml;
                    oLote.Save(this.globalManager);
                }
                else
                {
                    // No RPS was accepted, yet a lote is still saved as Invalido with empty XML,
                    // so the number from GetMax is recorded and every RPS saved in the loop points
                    // to it.
                    oLote = new Lote();
                    oLote.numeroLote = LoteRPS;
                    oLote.empresa = oParam.empresa;
                    oLote.modoComunicacao = Modo;
                    oLote.errosValidacaoXML = "";
                    oLote.codigoSituacao = TipoCodigoSituacaoLote.Invalido;
                    oLote.xmlRetorno = "";
                    oLote.protocolo = "";
                    oLote.xmlLote = "";
                    oLote.Save(this.globalManager);
                }
                
            }
            catch (Exception ex)
            {
                this.GravaLog(ex.Message);
            }
        }

        /// <summary>
        /// Assina o arquivo de envio de rps
        /// </summary>
        /// <param name="RPSStr">Nome do arquivo</param>
        /// <param name="codigoSituacao">Código do resultado da assinatura</param>
        /// <param name="DescricaoErro">Descrição do erro de assinatura</param>
        private void AssinaRPS(string RPSStr, ref TipoCodigoSituacaoRPS codigoSituacao, ref string DescricaoErro)
        {
            // The InfRps element is signed with the configured certificate. The later load expects
            // the signed copy at "ass" + name, with "\RPS" replaced by "\assRPS" in the path. The
            // signer's integer result is cast straight to TipoCodigoSituacaoRPS.
            try
            {
                int CodigoDoResultado;

                CodigoDoResultado = NFSeUtils.AssinaXML(this.oParam.certificado, this.oParam.pastaEntrada + RPSStr, "InfRps", @"\RPS", @"\assRPS",oParam.usaWService);
                codigoSituacao = (TipoCodigoSituacaoRPS)Enum.ToObject(typeof(TipoCodigoSituacaoRPS), CodigoDoResultado);
                // Any code other than Validado and ArquivoRPSNaoEncontrado renames the original to
                // "ERRO" + code + "_" + name, after deleting an older file of that name so the
                // move can succeed.
                if (codigoSituacao != TipoCodigoSituacaoRPS.Validado && codigoSituacao != TipoCodigoSituacaoRPS.ArquivoRPSNaoEncontrado)
                {
                    // deletar arquivo já com a extensão ERRO
                    if (File.Exists(this.oParam.pastaEntrada + "ERRO" + Convert.ToInt64(codigoSituacao) + "_" + RPSStr))
                    {
                        File.Delete(this.oParam.pastaEntrada + "ERRO" + Convert.ToInt64(codigoSituacao) + "_" + RPSStr);
                    }
                    File.Move(this.oParam.pastaEntrada + RPSStr, this.oParam.pastaEntrada + "ERRO" + Convert.ToInt64(codigoSituacao) + "_" + RPSStr);
                }
            }
            catch (Exception ex)
            {
                // On an exception the code becomes ExcecaoAssinatura and the message is kept for
                // the RPS record. Any partial signed copy is removed and the original is renamed
                // to the fixed "ERRO9_" name.
                codigoSituacao = TipoCodigoSituacaoRPS.ExcecaoAssinatura;
                DescricaoErro = "Exceção - " + ex.Message;
                if (File.Exists(oParam.pastaEntrada + "ERRO9_" + RPSStr))
                    File.Delete(oParam.pastaEntrada + "ERRO9_" + RPSStr);
                if (File.Exists(oParam.pastaEntrada + "ass" + RPSStr))
                    File.Delete(oParam.pastaEntrada + "ass" + RPSStr);
                if (File.Exists(oParam.pastaEntrada + RPSStr))
                    File.Move(oParam.pastaEntrada + RPSStr, oParam.pastaEntrada + "ERRO9_" + RPSStr);
            }
        }

        /// <summary>
        /// Efetua a assinatura do arquivo de lote no local de origem, criando o XML ass-nFile
        /// </summary>
        /// <param name="LoteStr">Número do lote para a formção do arquivo XML correspondente</param>
        /// <param name="CodigoDoResultado">Referência de saída Código resultado da operação</param>
        /// <param name="DescricaoErros">Referência de saída Descrição de erros ocorridos</param>
        private void AssinaLote(string LoteStr, ref int CodigoDoResultado, ref string DescricaoErros)
        {
            try
            {
                // Signing writes "ass-"+LoteStr. Schema validation is then run on the file named
                // LoteStr, and any message it returns other than "NotFound" marks the batch
                // XMLForaDaEspecificacao.
                CodigoDoResultado = NFSeUtils.AssinaXML(oParam.certificado, oParam.pastaSaida + LoteStr, "LoteRps", "lote-", "ass-lote-",oParam.usaWService);

                // Schema validation runs only after a successful signature, against pastaXSD +
                // "nfse.xsd". An empty reply keeps Validado, and "NotFound" becomes
                // ArquivoValidacaoNaoEncontrado.
                if (CodigoDoResultado == (int)TipoCodigoSituacaoRPS.Validado)
                {
                    string sRetVal = "";
                    sRetVal= NFSeUtils.ValidacaoXML(oParam.pastaSaida + LoteStr, oParam.pastaXSD + NomeArquivoXSD);

                    if (sRetVal != String.Empty && sRetVal != "NotFound")
                    {
                        CodigoDoResultado = (int)TipoCodigoSituacaoRPS.XMLForaDaEspecificacao;
                        DescricaoErros = sRetVal;
                    }
                    else if (sRetVal == "NotFound")
                    {
                        CodigoDoResultado = (int)TipoCodigoSituacaoRPS.ArquivoValidacaoNaoEncontrado;
                    }
                }
            }
            catch (Exception ex)
            {
                // CriaEnvelope converts this code into the current RPS's situation.
                CodigoDoResultado = (int)TipoCodigoSituacaoRPS.ExcecaoAssinatura;
                DescricaoErros = "Exceção - " + ex.Message;
            }
        }

        /// <summary>
        /// Efetua a assinatura do arquivo de cancelamento de NFSe no local de origem, criando o XML qualificado
        /// </summary>
        /// <param name="arquivoXML">XML para efetuar assinatura</param>
        /// <returns>Código de retorno da assinatura</returns>
        int AssinaCancelamentoNFSe(string arquivoXML)
        {
            // The InfPedidoCancelamento element is signed. CancelaNFSe expects the signed copy at
            // "ass" + name, from replacing "\Cancela" with "\assCancela". A nonzero result renames
            // the request to "ERRO" + code + "_" + name and is returned unchanged.
            int CodigoDoResultado;
            CodigoDoResultado = NFSeUtils.AssinaXML(oParam.certificado, this.oParam.pastaEntrada + arquivoXML, "InfPedidoCancelamento", @"\Cancela", @"\assCancela",oParam.usaWService);
            if (CodigoDoResultado != 0)
            {
                // deletar arquivo já com a extensão ERRO
                if (File.Exists(this.oParam.pastaEntrada + "ERRO" + CodigoDoResultado  + "_" + arquivoXML   ))
                {
                    File.Delete(this.oParam.pastaEntrada + "ERRO" + CodigoDoResultado   + "_" + arquivoXML   );
                }
                // If this move throws, the exception reaches CancelaNFSe's catch.
                File.Move(this.oParam.pastaEntrada + arquivoXML, this.oParam.pastaEntrada + "ERRO" + CodigoDoResultado   + "_" + arquivoXML    );
            }
            return CodigoDoResultado;
        }

        /// <summary>
        /// Efetua a comunicação dos dados com o web-service
        /// </summary>
        /// <param name="tbLote">referência de lote</param>
        public void EnviaEnvelope(Lote tbLote)
        {
            TipoModoComunicacao modo;
            int numLote;

            // tbLote is saved once at the end of the try, so after an exception its changes are
            // lost, except the erroEnvio flag when it was already saved before sending.
            try
            {
                modo = tbLote.modoComunicacao;
                numLote = tbLote.numeroLote;

                if (modo == TipoModoComunicacao.Assinc)
                {
                    EnviarLoteRpsEnvio oLoteRpsEnvio;
                    // The async send goes ahead unless the recovery check below finds a note for
                    // every RPS of the lote.
                    bool manterErroEnvio = true;

                    // erroEnvio still true means an earlier attempt set it and never reached the
                    // end. Before resending, each RPS is looked up on the service by its
                    // identification, so a lote the service already accepted is not sent twice.
                    if (tbLote.erroEnvio)
                    {
                        int rpsConsultados = 0;

                        //Busca os RPSs do lote em questão
                        RPSQry rpsQry = new RPSQry();
                        rpsQry.empresa = tbLote.empresa;
                        rpsQry.numeroLote = tbLote.numeroLote.ToString();

                        // The RPS are loaded by company and lote number; their stored signed XML
                        // supplies Prestador and IdentificacaoRps for each query.
                        ArrayList listaRps = RPSDAL.Instance.GetInstances(rpsQry, globalManager);
                        ConsultarNfseRpsResposta[] vResp = new ConsultarNfseRpsResposta[listaRps.Count];

                        //Consulta a NFSe de acordo com o rps do lote, parando a busca ao execluso do processamento de um rps
                        for (int j = 0; j < listaRps.Count; j++)
                        {
                            RPS oRps = (RPS)listaRps[j];
                            tcRps oRpsEnvio = (tcRps)NFSeServicos.CarregaXML_STR(oRps.xmlRPS, typeof(tcRps));
                            ConsultarNfseRpsEnvio oRequest = new ConsultarNfseRpsEnvio();
                            oRequest.Prestador = oRpsEnvio.InfRps.Prestador;
                            oRequest.IdentificacaoRps = oRpsEnvio.InfRps.IdentificacaoRps;

                            vResp[j] = NFSeServicos.ConsultarNfsePorRps(oRequest, oParam.modoOperacao, oParam);
                            // The loop stops at the first reply that is not a tcCompNfse, so
                            // rpsConsultados counts only the leading RPS that have notes. With 3
                            // RPS where the second has none it ends at 1, and the lote is resent.
                            // The Finalizado set here is saved only on the all-found path.
                            if (vResp[j].Item.GetType() == typeof(tcCompNfse))
                            {
                                //Se o Item pesquisado retornar o tipo tcCompNfse, incluiu para poder verificar se todos que foram pesquisado se concluíram
                                //Se todos foram conlusidos, marca o lote como finalizado
                                rpsConsultados += 1;
                                oRps.codigoSituacao = TipoCodigoSituacaoRPS.Finalizado;
                            }
                            else
                            {
                                break;
                            }
                        }

                        //Sendo igual a quantidade de Rps com a quantidade consultada, mantém o lote como comunicado e limpa variável de erro de envio
                        if (rpsConsultados == listaRps.Count)
                        {
                            // A lote with no RPS records also lands here, because 0 equals 0.
                            manterErroEnvio = false;
                            bool erroProcessamento = false;
                            NFSe oNFSe;
                            //Se passou pelo teste, atualiza a situação dos rps do lote, criando uma tabela de NFSes selecionando rps a represeção das nfses foram geradas, desta mesma forma criando os arquivos de retorno
                            for (int j = 0; j < listaRps.Count; j++)
                            {
                                RPS oRps = (RPS)listaRps[j];
                                //Busca no array conforme o número de consultas feitas, por isso a variável j
                                tcCompNfse oNota = (tcCompNfse)vResp[j].Item;

                                NFSeQry nfseQry = new NFSeQry();
                                nfseQry.empresa = oParam.empresa;
                                nfseQry.numeroNFSe = oNota.Nfse.InfNfse.Numero;

                                // A note number already stored for this company marks the RPS
                                // Rejeitado and, further down, the lote too, instead of creating a
                                // duplicate NFSe.
                                ArrayList listaNFSe = NFSeDAL.Instance.GetInstances(nfseQry, globalManager);
                                if (listaNFSe.Count > 0)
                                {
                                    erroProcessamento = true;
                                    oRps.codigoSituacao = TipoCodigoSituacaoRPS.Rejeitado;
                                    oRps.errosValidacaoXML = "Nota já existe na base de dados - Erro de processamento do lote";
                                }
                                else
                                {
                                    oRps.codigoSituacao = TipoCodigoSituacaoRPS.Finalizado;

                                    //Cria as NFSes com a nota de resposta
                                    oNFSe = new NFSe();
                                    oNFSe.idRPS = oRps.id;
                                    oNFSe.empresa = oRps.empresa;
                                    oNFSe.numeroNFSe = oNota.Nfse.InfNfse.Numero;
                                    oNFSe.xmlNFSe = NFSeServicos.GetXML(oNota);

                                    // The note's situation comes from the reply: a cancellation
                                    // wins, then a substitution, else Recebida. Only Recebida
                                    // notes are printed automatically.
                                    if (oNota.NfseCancelamento != null)
                                    {
                                        oNFSe.codigoSituacao = TipoCodigoSituacaoNFSe.Cancelada;
                                        oNFSe.substituidaPor = "";
                                    }
                                    else if (oNota.NfseSubstituicao != null)
                                    {
                                        oNFSe.codigoSituacao = TipoCodigoSituacaoNFSe.Substituida;
                                        oNFSe.substituidaPor = oNota.NfseSubstituicao.SubstituicaoNfse.NfseSubstituidora;
                                    }
                                    else
                                    {
                                        oNFSe.codigoSituacao = TipoCodigoSituacaoNFSe.Recebida;
                                        oNFSe.substituidaPor = "";
                                    }

                                    NFSeServicos.SalvaXML(oParam.pastaNFSe + "NFSe" + oNFSe.numeroNFSe + ".xml", oNota);

                                    oNFSe.xmlCancelamento = "";
                                    oNFSe.xmlCancelamentoRetorno = "";
                                    oNFSe.erroCancelamento = "";

                                    oNFSe.Save(this.globalManager);
                                }
                                // cria arquivo rRPS...txt
                                StreamWriter arquivoTxt = null;
                                try
                                {
                                    // "rRPS" + number padded to 15 + series padded to 5 + ".txt",
                                    // holding the note number, so RPS 123 series 1 gives
                                    // "rRPS00000000000012300001.txt". It is written for duplicates
                                    // too, since it sits after the if/else. A failure is rethrown
                                    // with a message and ends the method in the outer catch.
                                    arquivoTxt = File.CreateText(oParam.pastaEntrada + "rRPS" + oRps.numeroRPS.PadLeft(15, '0') + oRps.serieRPS.PadLeft(5, '0') + ".txt");
                                    arquivoTxt.Write(oNota.Nfse.InfNfse.Numero);
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception("Não foi possível criar arquivo de retorno da NFSe gerada : " + ex.Message);
                                }
                                finally
                                {
                                    if (arquivoTxt != null)
                                        arquivoTxt.Close();
                                }

                                oRps.Save(this.globalManager);
                            }

                            //Conclui excecução, caso ocorra erros atualiza conforme com o respectivo código da situação do lote.
                            if (erroProcessamento)
                            {
                                // A single duplicate makes the whole lote Rejeitado; otherwise it
                                // is Finalizado.
                                tbLote.codigoSituacao = TipoCodigoSituacaoLote.Rejeitado;
                            }
                            else
                            {
                                tbLote.codigoSituacao = TipoCodigoSituacaoLote.Finalizado;
                            }
                        }
                    }

                    //Se não teve erro de envio
                    if (manterErroEnvio)
                    {
                        // The flag is saved before contacting the service, so an exception during
                        // the send leaves erroEnvio true in the database, and the next attempt
                        // runs the recovery check above.
                        tbLote.erroEnvio = true;
                        tbLote.Save(this.globalManager);

                        // Loads the signed "lote-N-ass.xml" that CriaEnvelope left in the output
                        // folder; the reply is kept as "RespLoteN.xml" in the receipt folder.
                        oLoteRpsEnvio = (EnviarLoteRpsEnvio)NFSeServicos.CarregaXML_HD(this.oParam.pastaSaida + "lote-" + numLote + "-ass.xml", typeof(EnviarLoteRpsEnvio));
                        EnviarLoteRpsResposta oResp = NFSeServicos.RecepcionarLoteRps(oLoteRpsEnvio, oParam.modoOperacao, oParam);
                        NFSeServicos.SalvaXML(oParam.pastaRecibo + "RespLote" + numLote + ".xml", oResp);

                        tbLote.xmlRetorno = NFSeServicos.GetXML(oResp);

                        // Only Items[0] decides. An error list rejects the lote and every RPS in
                        // it, and each message is appended as "code - message (correcao: ...) | ",
                        // with the correction part only when present.
                        if (oResp.Items[0].GetType() == typeof(ListaMensagemRetorno))
                        {
                            /*
                             * Retorno de Erro
                             */
                            tbLote.codigoSituacao = TipoCodigoSituacaoLote.Rejeitado;
                            tbLote.errosValidacaoXML = "";

                            tcMensagemRetorno[] vMensagem = ((ListaMensagemRetorno)oResp.Items[0]).MensagemRetorno;
                            foreach (tcMensagemRetorno mensagem in vMensagem)
                            {
                                tbLote.errosValidacaoXML += mensagem.Codigo + " - " + mensagem.Mensagem;
                                if (!string.IsNullOrEmpty(mensagem.Correcao))
                                {
                                    tbLote.errosValidacaoXML += " (correcao: " + mensagem.Correcao + ")";
                                }
                                tbLote.errosValidacaoXML += " | ";
                            }

                            tcRps[] vRps = oLoteRpsEnvio.LoteRps.ListaRps;
                            foreach (tcRps oRpsEnvio in vRps)
                            {
                                // RPS records are found by the key "numero|serie|empresa|lote".
                                RPS oRps = (RPS)RPSDAL.Instance.Find(
                                    oRpsEnvio.InfRps.IdentificacaoRps.Numero + "|" +
                                    oRpsEnvio.InfRps.IdentificacaoRps.Serie + "|" +
                                    oParam.empresa + "|" + oLoteRpsEnvio.LoteRps.NumeroLote, globalManager);

                                oRps.codigoSituacao = TipoCodigoSituacaoRPS.Rejeitado;
                                oRps.errosValidacaoXML = "Erro de processamento do lote";
                                oRps.Save(this.globalManager);
                            }


                        }
                        else
                        {
                            // Accepted: the lote becomes Pendente and keeps the first Protocolo
                            // item, which ConsultaSituacaoLote uses to poll, and each RPS becomes
                            // Enviado.
                            tbLote.codigoSituacao = TipoCodigoSituacaoLote.Pendente;
                            for (int i = 0; i < oResp.Items.Length; i++)
                            {
                                if (oResp.ItemsElementName[i] == ItemsChoiceType3.Protocolo)
                                {
                                    tbLote.protocolo = (string)oResp.Items[i];
                                    break;
                                }
                            }


                            tcRps[] vRps = oLoteRpsEnvio.LoteRps.ListaRps;
                            foreach (tcRps oRpsEnvio in vRps)
                            {
                                RPS oRps = (RPS)RPSDAL.Instance.Find(
                                    oRpsEnvio.InfRps.IdentificacaoRps.Numero + "|" +
                                    oRpsEnvio.InfRps.IdentificacaoRps.Serie + "|" +
                                    oParam.empresa + "|" + numLote, globalManager);

                                oRps.codigoSituacao = TipoCodigoSituacaoRPS.Enviado;
                                oRps.Save(this.globalManager);
                            }

                        }
                        // The cleared flag is stored by the lote save at the end of the method.
                        tbLote.erroEnvio = false;
                    }
                }
                else
                {
                    // The sync path has no erroEnvio recovery. If an exception escapes after the
                    // call, the lote stays NaoEnviado in the database and DoOnLoop sends it again
                    // in the next cycle.
                    GerarNfseEnvio oGeraLoteRpsEnvio;

                    oGeraLoteRpsEnvio = (GerarNfseEnvio)NFSeServicos.CarregaXML_HD(this.oParam.pastaSaida + "lote-" + numLote + "-ass.xml", typeof(GerarNfseEnvio));
                    GerarNfseResposta oResp = NFSeServicos.GerarNfse(oGeraLoteRpsEnvio, oParam.modoOperacao, oParam);
                    NFSeServicos.SalvaXML(oParam.pastaRecibo + "RespLote" + numLote + ".xml", oResp);

                    tbLote.xmlRetorno = NFSeServicos.GetXML(oResp);

                    // Error list: the whole lote and every RPS in it are rejected, with messages
                    // formatted as in the async path.
                    if (oResp.Item.GetType() == typeof(ListaMensagemRetorno))
                    {
                        /*
                         * Retorno de Erro
                         */
                        tbLote.codigoSituacao = TipoCodigoSituacaoLote.Rejeitado;
                        tbLote.errosValidacaoXML = "";

                        tcMensagemRetorno[] vMensagem = ((ListaMensagemRetorno)oResp.Item).MensagemRetorno;
                        foreach (tcMensagemRetorno mensagem in vMensagem)
                        {
                            tbLote.errosValidacaoXML += mensagem.Codigo + " - " + mensagem.Mensagem;
                            if (!string.IsNullOrEmpty(mensagem.Correcao))
                            {
                                tbLote.errosValidacaoXML += " (correcao: " + mensagem.Correcao + ")";
                            }
                            tbLote.errosValidacaoXML += " | ";

                        }

                        tcRps[] vRps = oGeraLoteRpsEnvio.LoteRps.ListaRps;
                        foreach (tcRps oRpsEnvio in vRps)
                        {
                            RPS oRps = (RPS)RPSDAL.Instance.Find(
                                oRpsEnvio.InfRps.IdentificacaoRps.Numero + "|" +
                                oRpsEnvio.InfRps.IdentificacaoRps.Serie + "|" +
                                oParam.empresa + "|" + oGeraLoteRpsEnvio.LoteRps.NumeroLote, globalManager);

                            oRps.codigoSituacao = TipoCodigoSituacaoRPS.Rejeitado;
                            oRps.errosValidacaoXML = "Erro de processamento do lote";
                            oRps.Save(this.globalManager);
                        }
                    }
                    else if (oResp.Item.GetType() == typeof(ListaMensagemRetornoLote))
                    {
                        /*
                         * Retorno de erro
                         */

                        //Atualiza o lote correspondente com todos os rps do lote e o status de rejeitado.
                        tbLote.codigoSituacao = TipoCodigoSituacaoLote.Rejeitado;
                        // Per-RPS errors: every RPS is first marked Rejeitado with generic text,
                        // then each message overwrites its own RPS's text with "code - message".
                        // The lote collects "(RPS" + padded number + padded series + "): code -
                        // message | " for each one.
                        tbLote.errosValidacaoXML = "";

                        tcRps[] vRps = oGeraLoteRpsEnvio.LoteRps.ListaRps;
                        foreach (tcRps oRpsEnvio in vRps)
                        {
                            RPS oRps = (RPS)RPSDAL.Instance.Find(
                                oRpsEnvio.InfRps.IdentificacaoRps.Numero + "|" +
                                oRpsEnvio.InfRps.IdentificacaoRps.Serie + "|" +
                                oParam.empresa + "|" + oGeraLoteRpsEnvio.LoteRps.NumeroLote, globalManager);

                            oRps.codigoSituacao = TipoCodigoSituacaoRPS.Rejeitado;
                            oRps.errosValidacaoXML = "Erro de processamento do lote";
                            oRps.Save(this.globalManager);
                        }

                        //Busca todas as mensagens de retorno de erro e adiciona em tbemLote e em tbemRps
                        tcMensagemRetornoLote[] listaErros = ((ListaMensagemRetornoLote)oResp.Item).MensagemRetorno;
                        foreach (tcMensagemRetornoLote oMsgErro in listaErros)
                        {
                            tbLote.errosValidacaoXML += "(RPS"+ oMsgErro.IdentificacaoRps.Numero.PadLeft(15, '0') +
                                oMsgErro.IdentificacaoRps.Serie.PadLeft(5, '0') + "): " + oMsgErro.Codigo + " - " + oMsgErro.Mensagem + " | ";

                            RPS oRps = (RPS)RPSDAL.Instance.Find(
                                oMsgErro.IdentificacaoRps.Numero + "|" +
                                oMsgErro.IdentificacaoRps.Serie + "|" +
                                oParam.empresa + "|" + oGeraLoteRpsEnvio.LoteRps.NumeroLote, globalManager);

                            oRps.errosValidacaoXML = oMsgErro.Codigo + " - " + oMsgErro.Mensagem;
                            oRps.Save(this.globalManager);
                        }

                    }
                    else
                    {
                        /*
                         * Retorno com sucesso
                         */
                        GerarNfseRespostaListaNfse oListaNotas = (GerarNfseRespostaListaNfse)oResp.Item;

                        //Trata os dados de retorno do webservice das NFSes e atualiza seus respectivos rps
                        tcCompNfse[] vNotas = oListaNotas.CompNfse;
                        // Success: each returned note is stored as Recebida without the
                        // cancellation or substitution checks of the async path, its XML file is
                        // written and its RPS becomes Finalizado.
                        foreach (tcCompNfse oNota in vNotas)
                        {
                            RPS oRps = (RPS)RPSDAL.Instance.Find(
                                oNota.Nfse.InfNfse.IdentificacaoRps.Numero + "|" +
                                oNota.Nfse.InfNfse.IdentificacaoRps.Serie + "|" +
                                oParam.empresa + "|" + numLote.ToString(), globalManager);

                            NFSe oNFSe = new NFSe();

                            oNFSe.empresa = oParam.empresa;
                            oNFSe.numeroNFSe = oNota.Nfse.InfNfse.Numero;
                            oNFSe.idRPS = oRps.id;
                            oNFSe.xmlNFSe = NFSeServicos.GetXML(oNota);
                            oNFSe.codigoSituacao = TipoCodigoSituacaoNFSe.Recebida;
                            oNFSe.substituidaPor = "";

                            oNFSe.xmlCancelamento = "";
                            oNFSe.xmlCancelamentoRetorno = "";
                            oNFSe.erroCancelamento = "";

                            oNFSe.Save(this.globalManager);

                            NFSeServicos.SalvaXML(oParam.pastaNFSe + "NFSe" + oNFSe.numeroNFSe + ".xml", oNota);

                            oRps.codigoSituacao = TipoCodigoSituacaoRPS.Finalizado;
                            oRps.Save(this.globalManager);

                            //Se a nota estiver marcada como substituída, deve ser verificada.
                            if (!string.IsNullOrEmpty(oNota.Nfse.InfNfse.NfseSubstituida))
                            {
                                //Pesquisa a nota substituida
                                oNFSe = (NFSe)NFSeDAL.Instance.Find(
                                    oNota.Nfse.InfNfse.NfseSubstituida + "|" +
                                    oParam.empresa, globalManager);

                                // When the new note replaces an older one, the old note is found
                                // by "numero|empresa" and set to Substituida. Its substituidaPor
                                // is not touched here, so AtualizaXMLNotasSubstituidas picks it up
                                // while that field is empty.
                                oNFSe.codigoSituacao = TipoCodigoSituacaoNFSe.Substituida;
                                oNFSe.Save(this.globalManager);
                            }

                            // cria arquivo rRPS...txt
                            StreamWriter arquivoTxt = null;
                            try
                            {
                                arquivoTxt = File.CreateText(oParam.pastaEntrada + "rRPS" + oRps.numeroRPS.PadLeft(15, '0') + oRps.serieRPS.PadLeft(5, '0') + ".txt");
                                arquivoTxt.Write(oNota.Nfse.InfNfse.Numero);
                            }
                            catch (Exception ex)
                            {
                                throw new Exception("Não foi possível criar arquivo de retorno da NFSe gerada : " + ex.Message);
                            }
                            finally
                            {
                                if (arquivoTxt != null)
                                    arquivoTxt.Close();
                            }
                        }

                        //Se todos os rps foram processados com sucesso, marca o lote como finalizado
                        tbLote.codigoSituacao = TipoCodigoSituacaoLote.Finalizado;
                    }
                }
                // One save covers both paths; the sync path reaches it only when no exception
                // occurred.
                tbLote.Save(this.globalManager);
            }
            catch (Exception ex)
            {
                GravaLog(ex.Message);
            }
        }

        /// <summary>
        /// Consulta a situação do lote de acordo com o número de protocolo informado
        /// </summary>
        /// <param name="tbLote">referência de lote</param>
        public void ConsultaSituacaoLote(Lote tbLote)
        {
            // The provider CNPJ and municipal registration come from the stored signed lote XML,
            // read as the async request type, and the protocol comes from the async send.
            try
            {
                EnviarLoteRpsEnvio oLoteRpsEnvio = (EnviarLoteRpsEnvio)NFSeServicos.CarregaXML_STR(tbLote.xmlLote, typeof(EnviarLoteRpsEnvio));
                ConsultarSituacaoLoteRpsEnvio oRequest = new ConsultarSituacaoLoteRpsEnvio();

                oRequest.Prestador = new tcIdentificacaoPrestador();
                oRequest.Prestador.Cnpj = oLoteRpsEnvio.LoteRps.Cnpj;
                oRequest.Prestador.InscricaoMunicipal = oLoteRpsEnvio.LoteRps.InscricaoMunicipal;
                oRequest.Protocolo = tbLote.protocolo;

                ConsultarSituacaoLoteRpsResposta oResposta = NFSeServicos.ConsultarSituacaoLoteRps(oRequest, oParam.modoOperacao, oParam);
                //Busca retorno referente a consulta dos dados, caso o webservice retorne novos dados e não reconheça o Lote, será emitido um alerta.
                if (oResposta.Items[0].GetType() != typeof(ListaMensagemRetorno))
                {
                    // Items of type sbyte are read as the lote situation; other items are ignored.
                    // If Items[0] is an error list, only a log line is written and the lote stays
                    // Pendente.
                    for (int i = 0; i < oResposta.Items.Length; i++)
                    {
                        if (oResposta.Items[i].GetType() == typeof(sbyte))
                        {
                            switch (Convert.ToInt32(oResposta.Items[i]))
                            {
                                case (int)TipoConsultaSituacaoLote.NaoRecebido://Número de lote inexistente
                                    // The service does not know the lote: a Pendente lote goes
                                    // back to NaoEnviado, so DoOnLoop sends it again. erroEnvio
                                    // was cleared after the earlier send, so no recovery check
                                    // runs.
                                    if (tbLote.codigoSituacao == TipoCodigoSituacaoLote.Pendente)
                                    {
                                        tbLote.codigoSituacao = TipoCodigoSituacaoLote.NaoEnviado;
                                        tbLote.Save(this.globalManager);
                                    }
                                    break;
                                // Not processed yet: nothing changes, and the lote stays Pendente
                                // for the next poll.
                                case (int)TipoConsultaSituacaoLote.NaoProcessado://Lote não consistido
                                    break;
                                // Processing failed: the lote is fetched with ConsultarLoteRps.
                                // Per-RPS messages mark each RPS Rejeitado and are appended to the
                                // lote's existing text; without such messages the lote is set to
                                // Finalizado.
                                case (int)TipoConsultaSituacaoLote.ProcessadoErro:
                                    /*
                                     * Erro ao processar lote
                                     */
                                    //Cria uma variável de controle caso seja retornado uma inforamação do tipo não esperado
                                    bool temMensagensLote = false;
                                    ConsultarLoteRpsEnvio oRequestLote = new ConsultarLoteRpsEnvio();
                                    oRequestLote.Prestador = oRequest.Prestador;
                                    oRequestLote.Protocolo = oRequest.Protocolo;

                                    ConsultarLoteRpsResposta oRespostaLote = NFSeServicos.ConsultarLoteRps(oRequestLote, oParam.modoOperacao, oParam);

                                    if (oRespostaLote.Item.GetType() == typeof(ListaMensagemRetornoLote))
                                    {
                                        //Cria a variável de controle para indicar que existe um retorno dos dados
                                        temMensagensLote = true;
                                        tcMensagemRetornoLote[] vMensagemLote = ((ListaMensagemRetornoLote)oRespostaLote.Item).MensagemRetorno;
                                        foreach (tcMensagemRetornoLote mensagemLote in vMensagemLote)
                                        {
                                            RPS oRps = (RPS)RPSDAL.Instance.Find(
                                                mensagemLote.IdentificacaoRps.Numero + "|" +
                                                mensagemLote.IdentificacaoRps.Serie + "|" + oParam.empresa + "|" +
                                                tbLote.numeroLote.ToString(), globalManager);

                                            oRps.codigoSituacao = TipoCodigoSituacaoRPS.Rejeitado;
                                            oRps.errosValidacaoXML = mensagemLote.Codigo + " - " + mensagemLote.Mensagem;
                                            oRps.Save(this.globalManager);

                                            tbLote.errosValidacaoXML += "(RPS" + mensagemLote.IdentificacaoRps.Numero.PadLeft(15, '0') +
                                                mensagemLote.IdentificacaoRps.Serie.PadLeft(5, '0') + "): " +
                                                mensagemLote.Codigo + " - " + mensagemLote.Mensagem + " | ";
                                        }
                                    }
                                    //Caso haja status de retorno, atualiza para rejeitado
                                    if (temMensagensLote)
                                    {
                                        tbLote.codigoSituacao = TipoCodigoSituacaoLote.Rejeitado;
                                    }
                                    //Se não houver dados, sendo os tipos esperados(erro) cai na opção de execução finalizado.
                                    else
                                    {
                                        tbLote.codigoSituacao = TipoCodigoSituacaoLote.Finalizado;
                                    }

                                    tbLote.Save(this.globalManager);
                                    break;
                                // Processing succeeded: notes are created as in the recovery path,
                                // but the company comes from the lote's Cnpj, and the XML file is
                                // written only for Recebida notes. If the reply is not a note
                                // list, nothing is saved and the lote stays Pendente.
                                case (int)TipoConsultaSituacaoLote.ProcessadoSucesso:

                                    /*
                                     * Processamento sucesso
                                     */
                                    ConsultarLoteRpsEnvio oRequestLote2 = new ConsultarLoteRpsEnvio();
                                    oRequestLote2.Prestador = oRequest.Prestador;
                                    oRequestLote2.Protocolo = oRequest.Protocolo;

                                    ConsultarLoteRpsResposta oRespostaLote2 = NFSeServicos.ConsultarLoteRps(oRequestLote2, oParam.modoOperacao, oParam);

                                    if (oRespostaLote2.Item.GetType() == typeof(ConsultarLoteRpsRespostaListaNfse))
                                    {
                                        tcCompNfse[] vNotas = ((ConsultarLoteRpsRespostaListaNfse)oRespostaLote2.Item).CompNfse;
                                        foreach (tcCompNfse oNota in vNotas)
                                        {
                                            RPS oRps = (RPS)RPSDAL.Instance.Find(
                                                oNota.Nfse.InfNfse.IdentificacaoRps.Numero + "|" +
                                                oNota.Nfse.InfNfse.IdentificacaoRps.Serie + "|" + oParam.empresa + "|" +
                                                tbLote.numeroLote.ToString(), globalManager);

                                            NFSe oNFSe = new NFSe();

                                            oNFSe.idRPS = oRps.id;
                                            oNFSe.empresa = oLoteRpsEnvio.LoteRps.Cnpj;
                                            oNFSe.numeroNFSe = oNota.Nfse.InfNfse.Numero;
                                            oNFSe.xmlNFSe = NFSeServicos.GetXML(oNota);

                                            if (oNota.NfseCancelamento != null)
                                            {
                                                oNFSe.codigoSituacao = TipoCodigoSituacaoNFSe.Cancelada;
                                                oNFSe.substituidaPor = "";
                                            }
                                            else if (oNota.NfseSubstituicao != null)
                                            {
                                                oNFSe.codigoSituacao = TipoCodigoSituacaoNFSe.Substituida;
                                                oNFSe.substituidaPor = oNota.NfseSubstituicao.SubstituicaoNfse.NfseSubstituidora;
                                            }
                                            else
                                            {
                                                oNFSe.codigoSituacao = TipoCodigoSituacaoNFSe.Recebida;
                                                oNFSe.substituidaPor = "";
                                                NFSeServicos.SalvaXML(oParam.pastaNFSe + "NFSe" + oNFSe.numeroNFSe + ".xml", oNota);
                                            }
                                            oNFSe.xmlCancelamento = "";
                                            oNFSe.xmlCancelamentoRetorno = "";
                                            oNFSe.erroCancelamento = "";

                                            oNFSe.Save(this.globalManager);

                                            oRps.codigoSituacao = TipoCodigoSituacaoRPS.Finalizado;
                                            oRps.Save(this.globalManager);
                                        }
                                        //Se todos os rps foram processados com sucesso, marca o lote como finalizado
                                        tbLote.codigoSituacao = TipoCodigoSituacaoLote.Finalizado;
                                        tbLote.Save(this.globalManager);
                                    }
                                    break;
                                // Other situation codes leave the lote unchanged.
                                default:
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    //Erro ao consultar situação de lote
                    GravaLog("Erro ao consultar situação de lote");
                }
            }
            catch (Exception ex)
            {
                GravaLog(ex.Message);
            }
        }

        /// <summary>
        /// Consulta a situação de todos os lotes pendentes
        /// </summary>
        public void ProcessaLotesPendentes()
        {
            LoteQry oLoteQry = new LoteQry();
            
            // Only this empresa's lotes in Pendente situation are polled.
            oLoteQry.empresa = oParam.empresa;
            oLoteQry.codigoSituacao = ((int)TipoCodigoSituacaoLote.Pendente).ToString();

            // A failing query here reaches DoOnLoop's catch. ConsultaSituacaoLote logs its own
            // errors, so one failing lote does not stop the rest.
            ArrayList ListaDeLotes = LoteDAL.Instance.GetInstances(oLoteQry, globalManager);
            //verificar lotes pendentes e fazer a consulta de situação deles
            foreach (Lote oLote in ListaDeLotes)
            {
                ConsultaSituacaoLote(oLote);
            }


        }

        /// <summary>
        /// Retorna o tamanho do arquivo em bytes
        /// </summary>
        /// <param name="FileName">Nome do arquivo para verificação</param>
        /// <returns>Tamanho em bytes do arquivo, ou -1 se não existir</returns>
        private long GetFileSize(string FileName)
        {
            // The -1 for a missing file lets GetFileSize's caller treat "no file" as smaller than
            // any limit of zero or more.
            System.IO.FileInfo fileInf = new System.IO.FileInfo(FileName);
            if (!fileInf.Exists)
                return -1;
            else
                return fileInf.Length;
        }

        /// <summary>
        /// Insere no log interno a mensagem pretendida
        /// </summary>
        /// <param name="mensagem">mensagem para log</param>
        public void GravaLog(string mensagem)
        {
            //Grava o erro na tabela de Log

            Log oLog = new Log();

            
            // Saved with no handling, so a failure here reaches the caller, including the catch
            // blocks that call this method.
            oLog.empresa = this.oParam.empresa;
            oLog.mensagem = mensagem;

            oLog.Save(this.globalManager);

        }

        /// <summary>
        /// Faz a chamada de impressão das NFSe recebidas nos parametros estabelecidos
        /// </summary>
        public void ImprimirNFSeRecebidas()
        {
            try
            {
                //Envia arquivo para a fila de impressão
                NFSeQry oNFSeQry = new NFSeQry();

                // Only this company's notes in Recebida are printed, with a new report object per
                // note. Each note becomes Impressa after printing; if printing throws, the loop
                // stops, the failing note stays Recebida and is tried again in the next cycle.
                oNFSeQry.codigoSituacao = ((int)TipoCodigoSituacaoNFSe.Recebida).ToString();
                oNFSeQry.empresa = oParam.empresa;

                ArrayList oNFSes = NFSeDAL.Instance.GetInstances(oNFSeQry, globalManager);
                RelatorioNFSe oRelNFSe;

                foreach (NFSe oNFSe in oNFSes)
                {
                    oRelNFSe = new RelatorioNFSe(this.oParam, this.globalManager);
                    oRelNFSe.Imprimir(
                        oRelNFSe.CriaRelatorioNFSe(oNFSe.numeroNFSe)
                        );

                    oNFSe.codigoSituacao = TipoCodigoSituacaoNFSe.Impressa;
                    oNFSe.Save(this.globalManager);
                }
            }
            catch (Exception ex)
            {
                GravaLog(ex.Message);
            }
        }

        /// <summary>
        /// Faz a chamada de impressão em segunda via das NFSe em caso de substituição
        /// </summary>
        public void ReimprimirNFSe()
        {
            try
            {
                //Envia arquivo para a fila de impressão
                NFSeQry oNFSeQry = new NFSeQry();

                // Same flow for notes in Reimpressao; after printing they also become Impressa,
                // which ends the reprint.
                oNFSeQry.codigoSituacao = ((int)TipoCodigoSituacaoNFSe.Reimpressao).ToString();
                oNFSeQry.empresa = oParam.empresa;

                ArrayList oNFSes = NFSeDAL.Instance.GetInstances(oNFSeQry, globalManager);
                RelatorioNFSe oRelNFSe;

                foreach (NFSe oNFSe in oNFSes)
                {
                    oRelNFSe = new RelatorioNFSe(this.oParam, this.globalManager);
                    oRelNFSe.Imprimir(
                        oRelNFSe.CriaRelatorioNFSe(oNFSe.numeroNFSe)
                        );

                    oNFSe.codigoSituacao = TipoCodigoSituacaoNFSe.Impressa;
                    oNFSe.Save(this.globalManager);
                }
            }
            catch (Exception ex)
            {
                GravaLog(ex.Message);
            }
        }

        /// <summary>
        /// Cria um envelope de cancelamento para enviar para o WebService através da busca do 
        /// numero do RPS correspondente
        /// </summary>
        /// <param name="numeroNFSe">Número da NFSe a ser cancelada</param>
        public void CriaEnvelopeCancelamentoNFSePeloNumero(string numeroNFSe)
        {
            /*
             * Pesquisa a NFSe que será cancelada pelo Número da NFSe
             */
            try
            {

                // The note is found by "numero|empresa". Its stored XML is parsed twice to copy
                // the municipal registration and city code into the request, and the request Id is
                // the fixed "1" with code ServicoNaoConcluido.
                NFSe oNFSe = (NFSe)NFSeDAL.Instance.Find(
                    numeroNFSe + "|" + oParam.empresa, globalManager);

                tcPedidoCancelamento oCancelamento = new tcPedidoCancelamento();
                oCancelamento.InfPedidoCancelamento = new tcInfPedidoCancelamento();

                oCancelamento.InfPedidoCancelamento.IdentificacaoNfse = new tcIdentificacaoNfse();
                oCancelamento.InfPedidoCancelamento.Id = "1";
                oCancelamento.InfPedidoCancelamento.CodigoCancelamento = ((int)TipoCodigoCancelamentoNFSe.ServicoNaoConcluido).ToString();
                oCancelamento.InfPedidoCancelamento.IdentificacaoNfse.Numero = numeroNFSe;
                oCancelamento.InfPedidoCancelamento.IdentificacaoNfse.Cnpj = oParam.empresa;
                oCancelamento.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal
                    = ((tcCompNfse)NFSeServicos.CarregaXML_STR(oNFSe.xmlNFSe, typeof(tcCompNfse))).Nfse.InfNfse.PrestadorServico.IdentificacaoPrestador.InscricaoMunicipal;
                oCancelamento.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio
                    = ((tcCompNfse)NFSeServicos.CarregaXML_STR(oNFSe.xmlNFSe, typeof(tcCompNfse))).Nfse.InfNfse.Servico.CodigoMunicipio;

                // Nothing is sent here. The file "CancelaNFSe<number>.xml" in the input folder is
                // processed by the next BuscaArquivosCancelamentoNFSe call.
                NFSeServicos.SalvaXML(oParam.pastaEntrada + "CancelaNFSe" + numeroNFSe + ".xml",oCancelamento);

            }
            catch (Exception ex)
            {
                GravaLog(ex.Message);
            }
        }

        /// <summary>
        /// Cria e envia um envelopa de cancelamento de NFSe para o WebService
        /// </summary>
        /// <param name="arquivoXML">Nome do arquivo de cancelamento</param>
        public void CancelaNFSe(string arquivoXML)
        {
            int CodigoDoResultado;

            tcPedidoCancelamento oEnvioCancelamento = new tcPedidoCancelamento();

            bool processamentoSucesso = false;

            try
            {
                // Carrega os dados da NFSe a ser cancelada
                oEnvioCancelamento = (tcPedidoCancelamento)NFSeServicos.CarregaXML_HD(oParam.pastaEntrada + arquivoXML, typeof(tcPedidoCancelamento));

                // The request XML is stored on the note before signing, so it is kept even if
                // signing or sending fails.
                NFSe oNFSe = (NFSe)NFSeDAL.Instance.Find(
                    oEnvioCancelamento.InfPedidoCancelamento.IdentificacaoNfse.Numero + "|" +
                    oParam.empresa, globalManager);

                oNFSe.xmlCancelamento = NFSeServicos.GetXML(oEnvioCancelamento);
                oNFSe.Save(this.globalManager);

                //Efetua a assinatura do arquivo em local de origem e finaliza a ação caso apresente 
                //qualque tipo de bug
                CodigoDoResultado = AssinaCancelamentoNFSe(arquivoXML);

                // Code 0 means signed. The signed copy "ass" + name is what gets sent.
                if (CodigoDoResultado == 0)
                {
                    //Atualiza as informações do cliente para cancelamento e envia para o webservice
                    tcCompNfse oCompNFSe;
                    CancelarNfseEnvio oRequest = new CancelarNfseEnvio();
                    oRequest.Pedido = (tcPedidoCancelamento)NFSeServicos.CarregaXML_HD(oParam.pastaEntrada + "ass" + arquivoXML, typeof(tcPedidoCancelamento));
                    CancelarNfseResposta oResposta = NFSeServicos.CancelarNfse(oRequest, oParam.modoOperacao, oParam);

                    // A reply with no item is turned into an exception and handled by the catch
                    // below.
                    if (oResposta.Item == null)
                    {
                        throw new Exception("Resposta de cancelamento enviada incorretamente pelo web service.");
                    }

                    // Rejected: the messages go to erroCancelamento and the reply XML is kept. The
                    // signed copy is removed and the request is renamed with "ERRO_" (replacing an
                    // older one), so it no longer matches the CancelaNFSe*.xml scan.
                    if (oResposta.Item.GetType() == typeof(ListaMensagemRetorno))
                    {
                        string erros = "Erro ao tentar cancelar uma NFSe: ";

                        tcMensagemRetorno[] vMensagem = ((ListaMensagemRetorno)oResposta.Item).MensagemRetorno;
                        foreach (tcMensagemRetorno mensagem in vMensagem)
                        {
                            //Ao inves de simplesmente lançar um Exception, retorna uma mensagem a fim de evitar
                            //o programa fechar abruptamente
                            erros += mensagem.Codigo + " - " + mensagem.Mensagem;
                            if (!string.IsNullOrEmpty(mensagem.Correcao))
                            {
                                erros += " (correcao: " + mensagem.Correcao + ")";
                            }
                            erros += " | ";
                        }

                        oNFSe.erroCancelamento = erros;
                        oNFSe.xmlCancelamentoRetorno = NFSeServicos.GetXML(oResposta.Item);
                        oNFSe.Save(this.globalManager);

                        if (File.Exists(oParam.pastaEntrada + "ass" + arquivoXML))
                        {
                            File.Delete(oParam.pastaEntrada + "ass" + arquivoXML);
                        }
                        if (File.Exists(oParam.pastaEntrada + "ERRO_" + arquivoXML))
                        {
                            File.Delete(oParam.pastaEntrada + "ERRO_" + arquivoXML);
                        }
                        File.Move(oParam.pastaEntrada + arquivoXML, oParam.pastaEntrada + "ERRO_" + arquivoXML);

                    }

                    else
                    {
                        // Accepted: the reply item is attached to the stored note XML as its
                        // cancellation, the note becomes Cancelada and the request file is
                        // deleted. The "ass" copy is left, and its name does not match the
                        // CancelaNFSe*.xml scan.
                        oCompNFSe = (tcCompNfse)NFSeServicos.CarregaXML_STR(oNFSe.xmlNFSe, typeof(tcCompNfse));
                        oCompNFSe.NfseCancelamento = (tcCancelamentoNfse)oResposta.Item;

                        oNFSe.xmlNFSe = NFSeServicos.GetXML(oCompNFSe);
                        oNFSe.codigoSituacao = TipoCodigoSituacaoNFSe.Cancelada;
                        oNFSe.xmlCancelamentoRetorno = NFSeServicos.GetXML(oResposta.Item);
                        oNFSe.Save(this.globalManager);

                        File.Delete(oParam.pastaEntrada + arquivoXML);

                        processamentoSucesso = true;
                    }
                }
                else
                {
                    // AssinaCancelamentoNFSe has already renamed the request to its coded ERRO
                    // name, so when that move succeeded the original no longer exists and the move
                    // here is skipped.
                    if (File.Exists(this.oParam.pastaEntrada + "ERRO_" + arquivoXML))
                    {
                        File.Delete(this.oParam.pastaEntrada + "ERRO_" + arquivoXML);
                    }

                    if (File.Exists(this.oParam.pastaEntrada + arquivoXML))
                    {
                        File.Move(this.oParam.pastaEntrada + arquivoXML,
                            this.oParam.pastaEntrada + "ERRO_" + arquivoXML);
                    }

                    GravaLog("Erro ao tentar cancelar uma NFSe: Arquivo " + arquivoXML + " mal formatado.");

                }
            }
            catch (Exception ex)
            {
                // Any exception also moves the request out of the scan pattern with "ERRO_" and
                // removes a signed copy, then logs the message.
                if (File.Exists(this.oParam.pastaEntrada + "ERRO_" + arquivoXML))
                {
                    File.Delete(this.oParam.pastaEntrada + "ERRO_" + arquivoXML);
                }

                if (File.Exists(this.oParam.pastaEntrada + arquivoXML))
                {
                    File.Move(this.oParam.pastaEntrada + arquivoXML,
                        this.oParam.pastaEntrada + "ERRO_" + arquivoXML);
                }

                if (File.Exists(this.oParam.pastaEntrada + "ass" + arquivoXML))
                {
                    File.Delete(this.oParam.pastaEntrada + "ass" + arquivoXML);
                }

                GravaLog(ex.Message);
            }

            // A modal message is shown for every processed file. Success is reported only when the
            // note was saved as Cancelada.
            if (processamentoSucesso)
            {
                System.Windows.Forms.MessageBox.Show("Cancelamento executado com sucesso !");
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Erro no Cancelamento, consulte o log do sistema. ");
            }

        }

        /// <summary>
        /// Busca os arquivos de cancelamento que estão disponíveis para serem processados
        /// </summary>
        public void BuscaArquivosCancelamentoNFSe()
        {
            DirectoryInfo oPasta = null;

            ArrayList busca = new ArrayList();

            // Same folder handling as MontaListaRPSXml.
            if (!System.IO.Directory.Exists(oParam.pastaEntrada))
            {
                oPasta = System.IO.Directory.CreateDirectory(oParam.pastaEntrada);
            }
            else
            {
                oPasta = new DirectoryInfo(oParam.pastaEntrada);
            }

            if (oPasta != null)
            {
                /*
                 * Processamento dos cancelamentos
                */

                foreach (FileInfo oArquivo in oPasta.GetFiles("CancelaNFSe*.xml"))
                {
                    // "CancelaNFSe" is 11 characters, so the rebuilt name equals the file name
                    // with that prefix in fixed case. Unlike RPS files, no length check is
                    // applied, and each file is handled in turn.
                    string cancelaStr = "CancelaNFSe" + oArquivo.Name.Substring(11);
                    this.CancelaNFSe(cancelaStr);
                }
            }
        }

        /// <summary>
        /// Atualiza os dados das NFSe que foram substituidas por outra nota
        /// </summary>
        public void AtualizaXMLNotasSubstituidas()
        {
            try
            {
                // Pesquisa todas as NFSe ja importadas.
                NFSeQry oNFSeQry = new NFSeQry();
                oNFSeQry.empresa = oParam.empresa;
                oNFSeQry.codigoSituacao = ((int)TipoCodigoSituacaoNFSe.Substituida).ToString();
                // Each pass queries the service once for every Substituida note with no
                // substituidaPor. A note drops out once its substituidaPor is recorded.
                oNFSeQry.substituidaPor_Vazio = true;

                ArrayList ListaDeNFSe = NFSeDAL.Instance.GetInstances(oNFSeQry, globalManager);

                foreach (NFSe oNFSe in ListaDeNFSe)
                {

                    tcCompNfse oCompNFSe;
                    // The stored note XML supplies the provider identity, and the query asks the
                    // service for this note number.
                    oCompNFSe = (tcCompNfse)NFSeServicos.CarregaXML_STR(oNFSe.xmlNFSe, typeof(tcCompNfse));

                    ConsultarNfseEnvio oConsultaRequest = new ConsultarNfseEnvio();
                    oConsultaRequest.Prestador = oCompNFSe.Nfse.InfNfse.PrestadorServico.IdentificacaoPrestador;
                    oConsultaRequest.NumeroNfse = oNFSe.numeroNFSe;

                    ConsultarNfseResposta oConsultaResposta =
                        NFSeServicos.ConsultarNfse(oConsultaRequest, oParam.modoOperacao, oParam);

                    // Any reply that is not an error list is read as a note list. A note whose
                    // CompNfse carries no NfseSubstituicao yet is left for a later pass.
                    if (oConsultaResposta.Item.GetType() != typeof(ListaMensagemRetorno))
                    {
                        oCompNFSe = ((ConsultarNfseRespostaListaNfse)oConsultaResposta.Item).CompNfse;
                        if (oCompNFSe.NfseSubstituicao == null)
                            continue;
                        // The stored XML is replaced by the service's version, and substituidaPor
                        // comes from NfseSubstituidora, so once filled the note leaves the query
                        // on later passes.
                        oNFSe.xmlNFSe = NFSeServicos.GetXML(oCompNFSe);
                        oNFSe.substituidaPor = oCompNFSe.NfseSubstituicao.SubstituicaoNfse.NfseSubstituidora;
                        oNFSe.Save(this.globalManager);
                    }
                }
            }
            catch (Exception ex)
            {
                this.GravaLog(ex.Message);
            }
        }

        /// <summary>
        /// Abortar o envio de uma lote e de todos os RPSs associados
        /// </summary>
        /// <param name="oLote">Lote a ser abortado</param>
        public void AbortarEnvio(Lote oLote)
        {
            // The lote is set to Abortado first, then every RPS with this company and lote number;
            // nothing is caught here. Abortado matches neither the NaoEnviado nor the Pendente
            // query, so the lote is no longer sent or polled, and files on disk are untouched.
            oLote.codigoSituacao = TipoCodigoSituacaoLote.Abortado;
            oLote.Save(globalManager);

            RPSQry oRPSQry = new RPSQry();
            oRPSQry.empresa = oParam.empresa;
            oRPSQry.numeroLote = oLote.numeroLote.ToString();
            ArrayList oLista = RPSDAL.Instance.GetInstances(oRPSQry, globalManager);

            foreach (RPS oRPS in oLista)
            {
                oRPS.codigoSituacao = TipoCodigoSituacaoRPS.Abortado;
                oRPS.Save(globalManager);
            }
        }

        #endregion
    }
}
