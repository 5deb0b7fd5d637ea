/*
 * Drives the batch jobs of FuncaoAutomacao end to end against a local BHISS server, which the
 * static constructor starts once for the whole run. Each test writes RPS files, lets Envelope turn
 * them into a stored batch and runs a send, poll, cancel, replace or abort job. It then rereads
 * batches, RPS and notes through the DAL lookups Lote, Rps and Nota. The database is cleared
 * before each test, and some tests resend an RPS number inside one test on purpose so that the
 * service answers E10. FechandoMensagens lets jobs that show message boxes run unattended.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUAVIREX.NFSe.BHISS;
using QUAVIREX.NFSe.Business;
using QUAVIREX.NFSe.SchemasXML;
using Xunit;

namespace QUAVIREX.NFSe.Tests
{
    /// <summary>
    /// The jobs that talk to the tax web service, against the BHISS stand-in started here on
    /// Ambiente.UrlServico's port: send, poll, issue, cancel, replaced invoices, resend check, abort.
    /// The stand-in keeps its invoices for the whole run, so each test uses its own RPS numbers.
    /// </summary>
    [Collection("NFSe")]
    public class ServicoTests
    {
        /// <summary>
        /// A static constructor runs once, before the first use of this class, so the server is
        /// started a single time on the port taken from Ambiente.UrlServico.
        /// </summary>
        static ServicoTests()
        {
            new ServidorBHISS(new Uri(Ambiente.UrlServico).Port).Inicia();
        }

        /// <summary>
        /// Runs before each test, so every test starts with an empty database.
        /// </summary>
        public ServicoTests() { Ambiente.Limpa(); }

        static FuncaoAutomacao Funcao()
        {
            FuncaoAutomacao funcao = new FuncaoAutomacao(Program.oParam, Program.globalManager);
            // Reads the waiting RPS files into ListaDeNotasProcessar. CriaEnvelope counts on this
            // list, so this call must come first.
            funcao.MontaListaRPSXml();
            return funcao;
        }

        /// <summary>
        /// RPS files (series 1) written, then every waiting file made into the next batch, as
        /// DoOnLoop does; returns it.
        /// </summary>
        static Lote Envelope(TipoModoComunicacao modo, params string[] numeros)
        {
            foreach (string numero in numeros) Ambiente.GravaRps(numero, "1");
            FuncaoAutomacao funcao = Funcao();
            // Every waiting file goes into one batch, sent in the given mode.
            funcao.CriaEnvelope(funcao.ListaDeNotasProcessar.Count, modo);
            // GetMax gives the next free batch number, so subtracting one gives the batch just
            // created: if it returns 8, batch 7 is read back.
            return Lote(LoteDAL.Instance.GetMax(new LoteQry { empresa = Ambiente.Empresa }, Program.globalManager) - 1);
        }

        static Lote Lote(int numero)
        {
            // Batches are keyed as "number|company".
            return (Lote)LoteDAL.Instance.Find(numero + "|" + Program.oParam.empresa, Program.globalManager);
        }

        static RPS Rps(string numero, int lote)
        {
            // RPS rows are keyed as "number|series|company|batch", with the series fixed at 1. The
            // same RPS number in two batches therefore gives two separate rows.
            return (RPS)RPSDAL.Instance.Find(numero + "|1|" + Ambiente.Empresa + "|" + lote, Program.globalManager);
        }

        static Business.NFSe Nota(string numeroRps)
        {
            NFSeQry qry = new NFSeQry();
            qry.empresa = Ambiente.Empresa; qry.numeroRPS = numeroRps;
            ArrayList lista = NFSeDAL.Instance.GetInstances(qry, Program.globalManager);
            // Returns null when no note exists for that RPS, which tests use to show that nothing
            // was issued; otherwise returns the first match.
            return lista.Count == 0 ? null : (Business.NFSe)lista[0];
        }

        /// <summary>The invoice of an RPS is stored as a job stores it: row, NFSe file, rRPS file.</summary>
        static Business.NFSe NotaGuardada(string numeroRps, int lote)
        {
            Business.NFSe nota = Nota(numeroRps);
            Assert.NotNull(nota);
            Assert.Equal(Rps(numeroRps, lote).id, nota.idRPS);
            Assert.True(File.Exists(Ambiente.Pasta("nfse") + "NFSe" + nota.numeroNFSe + ".xml"));
            // The rRPS file holds the note number; for RPS "121" the file is named
            // rRPS00000000000012100001.txt.
            Assert.Equal(nota.numeroNFSe, File.ReadAllText(Ambiente.Pasta("entrada") + "rRPS" + numeroRps.PadLeft(15, '0') + "00001.txt"));
            Assert.Equal(TipoCodigoSituacaoRPS.Finalizado, Rps(numeroRps, lote).codigoSituacao);
            return nota;
        }

        /// <summary>Runs the call, closing the message boxes it shows from a timer; returns how many.</summary>
        static int FechandoMensagens(Action chamada)
        {
            int fechadas = 0;
            // A Windows Forms timer ticks on this thread. It fires while a modal message box is
            // pumping messages, closes the box and lets the job go on.
            using (Timer timer = new Timer { Interval = 200 })
            {
                timer.Tick += delegate
                {
                    // ToArray takes a copy first, because closing a form changes
                    // Application.OpenForms during the loop.
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.GetType().DeclaringType == typeof(MessageBox)).ToArray())
                    {
                        form.Close();
                        fechadas++;
                    }
                };
                timer.Start();
                // The timer is disposed when the call returns, so message boxes shown later are
                // not closed.
                chamada();
            }
            return fechadas;
        }

        [Fact]
        public void EnviaEnvelopeAssincronoGuardaOProtocoloEOsRPSFicamEnviados()
        {
            Lote lote = Envelope(TipoModoComunicacao.Assinc, "101", "102");
            // In an asynchronous send the service returns only a protocol, so the batch stays
            // Pendente and no note is stored yet.
            Funcao().EnviaEnvelope(lote);

            lote = Lote(lote.numeroLote);
            Assert.Equal(TipoCodigoSituacaoLote.Pendente, lote.codigoSituacao);
            Assert.NotEqual(string.Empty, lote.protocolo);
            Assert.False(lote.erroEnvio);
            Assert.True(File.Exists(Ambiente.Pasta("recibo") + "RespLote" + lote.numeroLote + ".xml"));
            Assert.Equal(TipoCodigoSituacaoRPS.Enviado, Rps("101", lote.numeroLote).codigoSituacao);
            Assert.Equal(TipoCodigoSituacaoRPS.Enviado, Rps("102", lote.numeroLote).codigoSituacao);
        }

        [Fact]
        public void LoteComAssinaturaInvalidaERejeitadoComAsMensagens()
        {
            Lote lote = Envelope(TipoModoComunicacao.Assinc, "111");
            string arquivo = Ambiente.Pasta("saida") + "lote-" + lote.numeroLote + "-ass.xml";
            // Changing a value in the file after it was signed means the signature no longer
            // matches the content, so the service rejects the whole batch with E162.
            File.WriteAllText(arquivo, File.ReadAllText(arquivo).Replace("<ValorServicos>1500.00<", "<ValorServicos>15.00<"));
            Funcao().EnviaEnvelope(lote);

            lote = Lote(lote.numeroLote);
            Assert.Equal(TipoCodigoSituacaoLote.Rejeitado, lote.codigoSituacao);
            Assert.StartsWith("E162 - Assinatura do lote inválida.", lote.errosValidacaoXML);
            Assert.Equal(TipoCodigoSituacaoRPS.Rejeitado, Rps("111", lote.numeroLote).codigoSituacao);
            Assert.Null(Nota("111"));
        }

        [Fact]
        public void VerificacaoDeReenvioGuardaAsNotasSemEnviarDeNovo()
        {
            // An earlier pass sent the batch, but its reply was never recorded.
            Lote lote = Envelope(TipoModoComunicacao.Assinc, "121", "122");
            // erroEnvio marks a send whose outcome is unknown. The batch is then posted directly
            // to the service, so the service already holds it.
            lote.erroEnvio = true;
            lote.Save(Program.globalManager);
            NFSeServicos.RecepcionarLoteRps((EnviarLoteRpsEnvio)NFSeServicos.CarregaXML_HD(
                Ambiente.Pasta("saida") + "lote-" + lote.numeroLote + "-ass.xml", typeof(EnviarLoteRpsEnvio)), Program.oParam.modoOperacao, Program.oParam);

            // With erroEnvio set, the job asks the service for the batch's notes instead of
            // sending the batch again. The empty protocol shows that no new send took place.
            Funcao().EnviaEnvelope(lote);

            lote = Lote(lote.numeroLote);
            Assert.Equal(TipoCodigoSituacaoLote.Finalizado, lote.codigoSituacao);
            Assert.Equal(string.Empty, lote.protocolo);
            Assert.Equal(TipoCodigoSituacaoNFSe.Recebida, NotaGuardada("121", lote.numeroLote).codigoSituacao);
            Assert.Equal(TipoCodigoSituacaoNFSe.Recebida, NotaGuardada("122", lote.numeroLote).codigoSituacao);
        }

        [Fact]
        public void EnviaEnvelopeSincronoGuardaAsNotasEOsErrosDeCadaRPS()
        {
            Lote lote = Envelope(TipoModoComunicacao.Sinc, "131", "132");
            Funcao().EnviaEnvelope(lote);

            Assert.Equal(TipoCodigoSituacaoLote.Finalizado, Lote(lote.numeroLote).codigoSituacao);
            Assert.Equal(TipoCodigoSituacaoNFSe.Recebida, NotaGuardada("131", lote.numeroLote).codigoSituacao);
            Assert.Equal(TipoCodigoSituacaoNFSe.Recebida, NotaGuardada("132", lote.numeroLote).codigoSituacao);
            // GetMax on notes gives the highest number plus one, so it must follow the last note
            // issued.
            Assert.Equal(long.Parse(Nota("132").numeroNFSe) + 1, NFSeDAL.Instance.GetMax(new NFSeQry { empresa = Ambiente.Empresa }, Program.globalManager));

            // Notes from a date on, with no final date, under a culture whose short dates differ.
            System.Globalization.CultureInfo cultura = System.Threading.Thread.CurrentThread.CurrentCulture;
            // The query runs under en-US, where short dates put the month first, and it must still
            // find today's two notes.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            try
            {
                NFSeQry desdeHoje = new NFSeQry { empresa = Ambiente.Empresa, FilterByDate = true, dataInicial = DateTime.Today };
                Assert.Equal(2, NFSeDAL.Instance.GetInstances(desdeHoje, Program.globalManager).Count);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = cultura;
            }

            // The same RPS again, with a new one: the service issues nothing for that batch.
            Lote outro = Envelope(TipoModoComunicacao.Sinc, "131", "133");
            Funcao().EnviaEnvelope(outro);

            Assert.Equal(TipoCodigoSituacaoLote.Rejeitado, Lote(outro.numeroLote).codigoSituacao);
            Assert.Equal("E10 - RPS já informado.", Rps("131", outro.numeroLote).errosValidacaoXML);
            Assert.Equal(TipoCodigoSituacaoRPS.Rejeitado, Rps("133", outro.numeroLote).codigoSituacao);
            Assert.Null(Nota("133"));
        }

        [Fact]
        public void ConsultaSituacaoLote4GuardaAsNotasE3RecusaORPSJaEmitido()
        {
            Lote lote = Envelope(TipoModoComunicacao.Assinc, "141", "142");
            FuncaoAutomacao funcao = Funcao();
            funcao.EnviaEnvelope(lote);
            // Polls the pending batch; this first round yields its notes and finalizes the batch.
            funcao.ProcessaLotesPendentes();

            Assert.Equal(TipoCodigoSituacaoLote.Finalizado, Lote(lote.numeroLote).codigoSituacao);
            Assert.Equal(TipoCodigoSituacaoNFSe.Recebida, Nota("141").codigoSituacao);
            Assert.True(File.Exists(Ambiente.Pasta("nfse") + "NFSe" + Nota("142").numeroNFSe + ".xml"));
            Assert.Equal(TipoCodigoSituacaoRPS.Finalizado, Rps("142", lote.numeroLote).codigoSituacao);

            // Sending 141 again makes the poll report the batch as refused. The error is kept on
            // the batch as "(RPS id): message | " and on the RPS as the bare message.
            Lote outro = Envelope(TipoModoComunicacao.Assinc, "141");
            funcao.EnviaEnvelope(outro);
            funcao.ProcessaLotesPendentes();

            outro = Lote(outro.numeroLote);
            Assert.Equal(TipoCodigoSituacaoLote.Rejeitado, outro.codigoSituacao);
            Assert.Equal("(RPS00000000000014100001): E10 - RPS já informado. | ", outro.errosValidacaoXML);
            Assert.Equal(TipoCodigoSituacaoRPS.Rejeitado, Rps("141", outro.numeroLote).codigoSituacao);
            Assert.Equal("E10 - RPS já informado.", Rps("141", outro.numeroLote).errosValidacaoXML);
        }

        [Fact]
        public void ConsultaSituacaoLote1ProtocoloDesconhecidoVoltaANaoEnviado()
        {
            Lote lote = Envelope(TipoModoComunicacao.Assinc, "151");
            lote.codigoSituacao = TipoCodigoSituacaoLote.Pendente;
            // A protocol that the service never issued; the poll must send the batch back to
            // NaoEnviado so that it can be sent again.
            lote.protocolo = "999";
            lote.Save(Program.globalManager);

            Funcao().ProcessaLotesPendentes();

            Assert.Equal(TipoCodigoSituacaoLote.NaoEnviado, Lote(lote.numeroLote).codigoSituacao);
        }

        [Fact]
        public void CancelamentoMarcaANotaCanceladaEOSegundoERecusado()
        {
            Funcao().EnviaEnvelope(Envelope(TipoModoComunicacao.Sinc, "161"));
            string numero = Nota("161").numeroNFSe;
            string pedido = Ambiente.Pasta("entrada") + "CancelaNFSe" + numero + ".xml";

            // Writes the cancellation request file into the input folder.
            // BuscaArquivosCancelamentoNFSe then sends it and shows one message box.
            Funcao().CriaEnvelopeCancelamentoNFSePeloNumero(numero);
            Assert.True(File.Exists(pedido));
            Assert.Equal(1, FechandoMensagens(() => Funcao().BuscaArquivosCancelamentoNFSe()));

            Business.NFSe nota = Nota("161");
            Assert.Equal(TipoCodigoSituacaoNFSe.Cancelada, nota.codigoSituacao);
            tcCompNfse comp = (tcCompNfse)NFSeServicos.CarregaXML_STR(nota.xmlNFSe, typeof(tcCompNfse));
            // The stored XML now carries the signed cancellation request for this note number.
            Assert.Equal(numero, comp.NfseCancelamento.Confirmacao.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero);
            Assert.NotNull(comp.NfseCancelamento.Confirmacao.Pedido.Signature);
            Assert.Contains("<DataHoraCancelamento>", nota.xmlCancelamentoRetorno);
            // The request file is removed once it has been processed.
            Assert.False(File.Exists(pedido));

            // Cancelling it again is refused by the service.
            Funcao().CriaEnvelopeCancelamentoNFSePeloNumero(numero);
            // A second request for the same note is refused with E79. The note stays Cancelada,
            // the error is stored on it, and the request is kept under an ERRO_ name.
            Assert.Equal(1, FechandoMensagens(() => Funcao().BuscaArquivosCancelamentoNFSe()));

            nota = Nota("161");
            Assert.Equal(TipoCodigoSituacaoNFSe.Cancelada, nota.codigoSituacao);
            Assert.Equal("Erro ao tentar cancelar uma NFSe: E79 - Essa NFS-e já está cancelada. | ", nota.erroCancelamento);
            Assert.Contains("E79", nota.xmlCancelamentoRetorno);
            Assert.False(File.Exists(pedido));
            Assert.True(File.Exists(Ambiente.Pasta("entrada") + "ERRO_CancelaNFSe" + numero + ".xml"));
        }

        [Fact]
        public void AtualizaXMLNotasSubstituidasTrazASubstituidora()
        {
            Funcao().EnviaEnvelope(Envelope(TipoModoComunicacao.Sinc, "170", "171"));
            // A note marked replaced that the service holds as not replaced (yet) is left as it is.
            Business.NFSe naoSubstituida = Nota("170");
            // Marked as replaced only locally; the service holds no replacement for 170.
            naoSubstituida.codigoSituacao = TipoCodigoSituacaoNFSe.Substituida;
            naoSubstituida.Save(Program.globalManager);
            // RPS 172 names RPS 171 as the one it replaces, so issuing 172 makes 171 Substituida.
            Ambiente.GravaRps("172", "1", null, "<RpsSubstituido><Numero>171</Numero><Serie>1</Serie><Tipo>1</Tipo></RpsSubstituido>");
            // With no numbers given, the batch takes the 172 file already written.
            Funcao().EnviaEnvelope(Envelope(TipoModoComunicacao.Sinc));
            Assert.Equal(TipoCodigoSituacaoNFSe.Substituida, Nota("171").codigoSituacao);

            // Records the replacing number and XML on 171. Note 170 gets no replacing number, and
            // nothing is logged.
            new FuncaoAutomacao(Program.oParam, Program.globalManager).AtualizaXMLNotasSubstituidas();

            Business.NFSe antiga = Nota("171");
            Assert.Equal(Nota("172").numeroNFSe, antiga.substituidaPor);
            Assert.Contains("<NfseSubstituidora>" + antiga.substituidaPor + "</NfseSubstituidora>", antiga.xmlNFSe);
            Assert.Equal(string.Empty, Nota("170").substituidaPor);
            Assert.Equal(0L, Ambiente.Consulta("SELECT count(*) FROM Logs"));
        }

        [Fact]
        public void AbortarEnvioAbortaOLoteEOsRPS()
        {
            Lote lote = Envelope(TipoModoComunicacao.Assinc, "181", "182");
            // The batch is reloaded from the DAL before it is handed to AbortarEnvio.
            Funcao().AbortarEnvio((Lote)LoteDAL.Instance.Find(lote.numeroLote + "|" + Program.oParam.empresa, Program.globalManager));

            // Aborting marks the batch and both of its RPS as Abortado.
            Assert.Equal(TipoCodigoSituacaoLote.Abortado, Lote(lote.numeroLote).codigoSituacao);
            Assert.Equal(TipoCodigoSituacaoRPS.Abortado, Rps("181", lote.numeroLote).codigoSituacao);
            Assert.Equal(TipoCodigoSituacaoRPS.Abortado, Rps("182", lote.numeroLote).codigoSituacao);
        }
    }
}
