/*
 * Drives the batch jobs end to end against the test database and folders. It covers the monitor
 * window's list, start, stop and closing, its timer tick, and FuncaoAutomacao turning RPS files
 * into signed batches in asynchronous and synchronous mode, including the cases that leave an RPS
 * out. Private controls and handlers of FrmMonitor are reached through reflection. Modal message
 * boxes are answered by a WinForms Timer, whose ticks also run inside a box's own message loop.
 * Tests that lower batch limits change only Program.oParam, and the next Limpa reloads it.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using QUAVIREX.NFSe.Business;
using QUAVIREX.NFSe.Visual;
using Xunit;

namespace QUAVIREX.NFSe.Tests
{
    /// <summary>
    /// RPS files become signed batches: the monitor, MontaListaRPSXml, CriaEnvelope and DoOnLoop.
    /// </summary>
    [Collection("NFSe")]
    public class LoteTests
    {
        public LoteTests() { Ambiente.Limpa(); }

        /// <summary>
        /// Reads a private instance field of the form by name, so the names must match the form's
        /// fields; a wrong name leaves GetField null and GetValue then throws
        /// NullReferenceException.
        /// </summary>
        static T Controle<T>(Form form, string nome)
        {
            return (T)form.GetType().GetField(nome, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// Searches by number, series and company only, so it finds the RPS whatever its batch, or
        /// returns null when none is recorded.
        /// </summary>
        static RPS Rps(string numero, string serie)
        {
            RPSQry qry = new RPSQry();
            qry.numeroRPS = numero; qry.serieRPS = serie; qry.empresa = Ambiente.Empresa;
            ArrayList lista = RPSDAL.Instance.GetInstances(qry, Program.globalManager);
            return lista.Count == 0 ? null : (RPS)lista[0];
        }

        /// <summary>
        /// The batch key is the batch number and the company joined by '|', for example "1|" +
        /// Empresa.
        /// </summary>
        static Lote Lote(int numero)
        {
            return (Lote)LoteDAL.Instance.Find(numero + "|" + Program.oParam.empresa, Program.globalManager);
        }

        /// <summary>
        /// MontaListaRPSXml fills the lists that CriaEnvelope works from, so it must run first.
        /// </summary>
        static FuncaoAutomacao Funcao()
        {
            FuncaoAutomacao funcao = new FuncaoAutomacao(Program.oParam, Program.globalManager);
            funcao.MontaListaRPSXml();
            return funcao;
        }

        [Fact]
        public void MonitorListaOsArquivosEIniciarPararMudamOStatus()
        {
            Ambiente.GravaRps("1", "1");
            // RPS2.xml doesn't follow the RPS + 15-digit + 5-digit name pattern, and the assert
            // below expects only the other file in the list.
            Ambiente.GravaRps("2", "1", "RPS2.xml");
            using (FrmMonitor monitor = new FrmMonitor())
            {
                monitor.Show();
                ListBox lista = Controle<ListBox>(monitor, "listadeNotas");
                // The list fills after Show, through the message loop, so events are pumped for up
                // to five seconds before the assert.
                DateTime fim = DateTime.Now.AddSeconds(5);
                while (lista.Items.Count == 0 && DateTime.Now < fim) Application.DoEvents();
                Assert.Equal(new object[] { "RPS00000000000000100001.xml" }, new ArrayList(lista.Items).ToArray());

                ToolStripStatusLabel status = Controle<StatusStrip>(monitor, "StatusMonitor").Items[0] as ToolStripStatusLabel;
                // PerformClick runs the button handlers directly; the status label and the monitor
                // timer are checked after each click.
                Controle<Button>(monitor, "btStart").PerformClick();
                Assert.Equal("Serviço Iniciado", status.Text);
                Assert.True(Controle<Timer>(monitor, "tmxMonitor").Enabled);
                Controle<Button>(monitor, "btStop").PerformClick();
                Assert.Equal("Serviço Parado", status.Text);
                Assert.False(Controle<Timer>(monitor, "tmxMonitor").Enabled);
            }
        }

        [Fact]
        public void FecharComOServicoRodandoPerguntaENaoMantemRodando()
        {
            using (FrmMonitor monitor = new FrmMonitor())
            {
                monitor.Show();
                Controle<Button>(monitor, "btStart").PerformClick();
                int perguntas = 0;
                // The Timer ticks on the UI thread, including inside a modal box's loop, so it can
                // answer the questions Close raises. Each tick answers the first open form other
                // than the monitor with No.
                Timer responde = new Timer { Interval = 200 };
                responde.Tick += (s, e) =>
                {
                    foreach (Form caixa in Application.OpenForms)
                        if (caixa != monitor) { perguntas++; caixa.DialogResult = DialogResult.No; break; }
                };
                responde.Start();
                monitor.Close();
                responde.Stop();

                // Two questions, both answered No, leave the window open with the service still
                // running; the last click stops it again.
                Assert.Equal(2, perguntas);
                Assert.True(monitor.Visible);
                Assert.True(Controle<Timer>(monitor, "tmxMonitor").Enabled);
                Controle<Button>(monitor, "btStop").PerformClick();
            }
        }

        /// <summary>
        /// Invokes a private handler by name, with the monitor as sender and EventArgs.Empty unless
        /// args is given.
        /// </summary>
        static void Evento(FrmMonitor monitor, string nome, EventArgs args = null)
        {
            typeof(FrmMonitor).GetMethod(nome, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(monitor, new object[] { monitor, args ?? EventArgs.Empty });
        }

        [Fact]
        public void TickDoMonitorPulaOPassoDepoisDoPararESegueDepoisDeUmPassoQueFalha()
        {
            // One RPS per asynchronous batch and a very long batch time mean a pass closes a batch
            // as soon as a single RPS file is present.
            Program.oParam.qtdeRPSPorLotesAssinc = 1;
            Program.oParam.tempoParaLote = 100000;
            Ambiente.GravaRps("60", "1");
            using (FrmMonitor monitor = new FrmMonitor())
            {
                monitor.Show();
                // Parar dispatched by the tick's own DoEvents: no pass runs.
                Controle<Button>(monitor, "btStart").PerformClick();
                // BeginInvoke queues the stop click, and the tick's own DoEvents dispatches it
                // before the pass; no batch 1 afterwards means the pass was skipped.
                monitor.BeginInvoke((Action)(() => Controle<Button>(monitor, "btStop").PerformClick()));
                Evento(monitor, "tmxMonitor_Tick");
                Assert.Null(Lote(1));

                // A pass that throws (the database is gone) does not block the next ones.
                Controle<Button>(monitor, "btStart").PerformClick();
                // Closing the shared connection makes the pass throw out of the tick. The finally
                // reopens it even if the assert fails, since later tests use the same connection.
                Program.globalManager.connection.Close();
                try
                {
                    Assert.ThrowsAny<Exception>(() => Evento(monitor, "tmxMonitor_Tick"));
                }
                finally
                {
                    Program.globalManager.connection.Open();
                }
                // The next tick still runs a pass and writes batch 1, so the failed pass didn't
                // leave the monitor marked as busy.
                Evento(monitor, "tmxMonitor_Tick");
                Assert.NotNull(Lote(1));
                Controle<Button>(monitor, "btStop").PerformClick();
            }
        }

        /// <summary>
        /// Runs a monitor tick whose pass shows a message box (a bad cancellation file); while the
        /// box is open, acao runs, then every box is answered Yes.
        /// </summary>
        static void NoMeioDoPasso(FrmMonitor monitor, Action acao)
        {
            // A cancellation file with no usable content makes the pass show a message box, which
            // holds the tick inside a modal loop.
            File.WriteAllText(Ambiente.Pasta("entrada") + "CancelaNFSe1.xml", "<x/>");
            bool feito = false;
            using (Timer responde = new Timer { Interval = 200 })
            {
                responde.Tick += delegate
                {
                    Form caixa = null;
                    // Message boxes are recognised by their form type being nested in MessageBox.
                    foreach (Form form in Application.OpenForms)
                        if (form.GetType().DeclaringType == typeof(MessageBox)) caixa = form;
                    if (caixa == null) return;
                    // The first tick that sees a box queues acao on the monitor, so it runs inside
                    // the modal loop while the pass is still under way. Later ticks answer each
                    // box Yes, which lets the pass finish.
                    if (!feito) { feito = true; monitor.BeginInvoke(acao); }
                    else caixa.DialogResult = DialogResult.Yes;
                };
                responde.Start();
                Evento(monitor, "tmxMonitor_Tick");
            }
            // If feito were false, no box would have appeared and acao would never have run.
            Assert.True(feito);
        }

        [Fact]
        public void PararOuFecharDuranteOPassoParaSemTravar()
        {
            using (FrmMonitor monitor = new FrmMonitor())
            {
                monitor.Show();
                Controle<Button>(monitor, "btStart").PerformClick();
                NoMeioDoPasso(monitor, () => Evento(monitor, "btStop_Click"));
                // A stop in the middle of a pass still takes effect: once the tick returns, the
                // status shows stopped and the timer is off.
                Assert.Equal("Serviço Parado", (Controle<StatusStrip>(monitor, "StatusMonitor").Items[0] as ToolStripStatusLabel).Text);
                Assert.False(Controle<Timer>(monitor, "tmxMonitor").Enabled);

                // The window closing (the modal box keeps Mono from sending it the close itself).
                Controle<Button>(monitor, "btStart").PerformClick();
                // FormClosing is called directly with a user close. Cancel left false and the
                // timer off mean the window closes without waiting for the pass.
                FormClosingEventArgs fechando = new FormClosingEventArgs(CloseReason.UserClosing, false);
                NoMeioDoPasso(monitor, () => Evento(monitor, "FrmMonitor_FormClosing", fechando));
                Assert.False(fechando.Cancel);
                Assert.False(Controle<Timer>(monitor, "tmxMonitor").Enabled);
            }
        }

        [Fact]
        public void MontaListaRPSXmlNaoProcessaRPSNaFila()
        {
            Ambiente.GravaRps("3", "1");
            Ambiente.GravaRps("4", "1");
            // RPS 4 is recorded as sent in batch 1, which puts it in the queue.
            RPS naFila = new RPS();
            naFila.numeroRPS = "4"; naFila.serieRPS = "1"; naFila.empresa = Ambiente.Empresa; naFila.numeroLote = 1;
            naFila.codigoSituacao = TipoCodigoSituacaoRPS.Enviado;
            naFila.Save(Program.globalManager);

            FuncaoAutomacao funcao = Funcao();
            // Both files are shown, but only number 3 is to be processed; the queued RPS is left
            // alone.
            Assert.Equal(2, funcao.ListaDeNotasVisualizar.Count);
            Assert.Equal(new object[] { "RPS00000000000000300001.xml" }, funcao.ListaDeNotasProcessar.ToArray());
        }

        [Fact]
        public void CriaEnvelopeAssincronoAceitaOsBonsERecusaONomeQueNaoConfere()
        {
            Ambiente.GravaRps("10", "1");
            Ambiente.GravaRps("11", "1");
            // This file carries number 99 under the file name of number 12, so its content doesn't
            // match its name.
            Ambiente.GravaRps("99", "1", "RPS00000000000001200001.xml");
            FuncaoAutomacao funcao = Funcao();
            // 3 is the batch's RPS limit. The two good files make batch 1 with QuantidadeRps 2,
            // and its signed copy lote-1-ass.xml in saida passes nfse.xsd.
            funcao.CriaEnvelope(3, TipoModoComunicacao.Assinc);

            Lote lote = Lote(1);
            Assert.Equal(TipoCodigoSituacaoLote.NaoEnviado, lote.codigoSituacao);
            Assert.Contains("<QuantidadeRps>2</QuantidadeRps>", lote.xmlLote);
            Assert.True(File.Exists(Ambiente.Pasta("saida") + "lote-1-ass.xml"));
            Assert.Equal(string.Empty, NFSeUtils.ValidacaoXML(Ambiente.Pasta("saida") + "lote-1-ass.xml", Ambiente.Saida + "nfse.xsd"));

            // Each accepted RPS is Validado in batch 1 with its signed XML stored, and its input
            // file is gone.
            foreach (string numero in new[] { "10", "11" })
            {
                RPS rps = Rps(numero, "1");
                Assert.Equal(TipoCodigoSituacaoRPS.Validado, rps.codigoSituacao);
                Assert.Equal(1, rps.numeroLote);
                Assert.Contains("Signature", rps.xmlRPS);
                Assert.False(File.Exists(Ambiente.Pasta("entrada") + "RPS0000000000000" + numero + "00001.xml"));
            }
            // The mismatched file is recorded under the number in its name, 12, and renamed in
            // entrada with an ERRO12_ prefix.
            Assert.Equal(TipoCodigoSituacaoRPS.NomeArquivoNaoConfere, Rps("12", "1").codigoSituacao);
            Assert.True(File.Exists(Ambiente.Pasta("entrada") + "ERRO12_RPS00000000000001200001.xml"));
        }

        [Fact]
        public void CriaEnvelopeSincronoGeraLoteGerarNfse()
        {
            Ambiente.GravaRps("20", "1");
            Funcao().CriaEnvelope(1, TipoModoComunicacao.Sinc);

            Lote lote = Lote(1);
            Assert.Equal(TipoModoComunicacao.Sinc, lote.modoComunicacao);
            // The synchronous batch holds a GerarNfseEnvio message; the substring starts at that
            // element because other text comes before it.
            Assert.StartsWith("<GerarNfseEnvio", lote.xmlLote.Substring(lote.xmlLote.IndexOf("<GerarNfseEnvio")));
            Assert.Equal(TipoCodigoSituacaoRPS.Validado, Rps("20", "1").codigoSituacao);
        }

        [Fact]
        public void RPSForaDoEsquemaVaiParaErro8()
        {
            string arquivo = Ambiente.GravaRps("30", "1");
            // Tipo 7 is outside the schema, so this RPS fails validation.
            File.WriteAllText(arquivo, File.ReadAllText(arquivo).Replace("<Tipo>1</Tipo>", "<Tipo>7</Tipo>"));
            Funcao().CriaEnvelope(1, TipoModoComunicacao.Assinc);

            RPS rps = Rps("30", "1");
            // The RPS keeps the validation errors, its file gets an ERRO8_ prefix, and batch 1 is
            // recorded as Invalido.
            Assert.Equal(TipoCodigoSituacaoRPS.XMLForaDaEspecificacao, rps.codigoSituacao);
            Assert.NotEqual(string.Empty, rps.errosValidacaoXML);
            Assert.True(File.Exists(Ambiente.Pasta("entrada") + "ERRO8_RPS00000000000003000001.xml"));
            Assert.Equal(TipoCodigoSituacaoLote.Invalido, Lote(1).codigoSituacao);
        }

        [Fact]
        public void LoteAcimaDoTamanhoDeixaORPSParaOProximo()
        {
            Ambiente.GravaRps("40", "1");
            Ambiente.GravaRps("41", "1");
            // A 9 KB limit fits one RPS but not two, so CriaEnvelope stops at one even though the
            // quantity allows 2.
            Program.oParam.tamMaximoLoteKB = 9;
            Funcao().CriaEnvelope(2, TipoModoComunicacao.Assinc);

            Assert.Contains("<QuantidadeRps>1</QuantidadeRps>", Lote(1).xmlLote);
            // Which RPS was left out isn't fixed, so it is found as the one with no record; its
            // file is the only one a fresh MontaListaRPSXml would process.
            string deixado = Rps("40", "1") == null ? "40" : "41";
            Assert.Null(Rps(deixado, "1"));
            Assert.Equal(new object[] { "RPS0000000000000" + deixado + "00001.xml" }, Funcao().ListaDeNotasProcessar.ToArray());
        }

        [Fact]
        public void DoOnLoopFazOLoteQuandoAQuantidadeChega()
        {
            // With batches of 2 and a long batch time, only the quantity can close a batch.
            Program.oParam.qtdeRPSPorLotesAssinc = 2;
            Program.oParam.tempoParaLote = 100000;
            Ambiente.GravaRps("50", "1");
            // With a single RPS file, the loop makes no batch.
            new FuncaoAutomacao(Program.oParam, Program.globalManager).DoOnLoop(false, "");
            Assert.Null(Lote(1));

            Ambiente.GravaRps("51", "1");
            File.Delete(AppDomain.CurrentDomain.BaseDirectory + "lote-teste.log");
            // The second file reaches the quantity. The log named by the second argument, in the
            // base directory, gets the "depois - Envia assinc" line; the file is deleted first so
            // that the line comes from this run.
            new FuncaoAutomacao(Program.oParam, Program.globalManager).DoOnLoop(true, "lote-teste.log");
            Assert.Contains("<QuantidadeRps>2</QuantidadeRps>", Lote(1).xmlLote);
            Assert.Contains("depois - Envia assinc", File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "lote-teste.log"));

            // A log file the process may not write is reported, not waited on.
            Process.Start("chattr", "+i " + AppDomain.CurrentDomain.BaseDirectory + "lote-teste.log").WaitForExit();
            // chattr +i makes the log file immutable, so opening it for writing fails and DoOnLoop
            // lets UnauthorizedAccessException out. The finally clears the flag so the file can be
            // deleted later.
            try
            {
                Assert.Throws<UnauthorizedAccessException>(() => new FuncaoAutomacao(Program.oParam, Program.globalManager).DoOnLoop(true, "lote-teste.log"));
            }
            finally
            {
                Process.Start("chattr", "-i " + AppDomain.CurrentDomain.BaseDirectory + "lote-teste.log").WaitForExit();
            }
        }
    }
}
