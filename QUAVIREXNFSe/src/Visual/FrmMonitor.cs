/*
 * Shows a monitor window that either controls a Windows service or runs the automation loop inside
 * the form itself, chosen by Program.oParam.usaWService. In service mode a 5-second timer polls
 * the service status through SetForm, and the Start and Stop buttons change the service state and
 * wait for it before refreshing. In local mode, Start builds a FuncaoAutomacao and starts a
 * 1-second timer whose tick calls DoOnLoop, while Stop and closing stop that timer and drop the
 * object. A separate 1-second timer rebuilds the list of notes on every tick from a fresh
 * FuncaoAutomacao.
 */
using System;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.ServiceProcess;
using QUAVIREX.Lince;
using QUAVIREX.NFSe.Business;
using System.Threading;

namespace QUAVIREX.NFSe.Visual
{
    public partial class FrmMonitor : Form
    {
        /// <summary>
        /// This flag is true while DoOnLoop runs. Application.DoEvents in the tick handler can
        /// dispatch another Tick before the first one returns, and this flag stops a nested run.
        /// A stop or close that arrives during a run only logs it: the run below finishes its pass
        /// and no new one starts.
        /// </summary>
        private bool inExecution = false;
        /// <summary>
        /// Automation object used by the monitor tick: it is created on Start in local mode and set
        /// to null on Stop or confirmed close, and the tick skips its pass while it is null.
        /// </summary>
        FuncaoAutomacao oFuncao;

        public FrmMonitor()
        {
            InitializeComponent();
            // Service mode starts status polling at once, while local mode only sets the monitor
            // interval to one second and leaves that timer stopped until Start is clicked.
            if (Program.oParam.usaWService)
            {
                tmxRefreshService.Start();
            }
            else
            {                
                tmxMonitor.Interval = 1 * 1000;
                this.inExecution = false;                
            }
        }

        /// <summary>
        /// Shows the service status in the label and enables exactly one button: Stop when the
        /// status is Running, Start for any other status, including pending ones such as
        /// StartPending. In local mode it does nothing.
        /// </summary>
        private void SetForm()
        {
            if (Program.oParam.usaWService)
            {
                try
                {
                    ServiceControllerStatus serviceStatus = NFSeUtils.StatusServico(Program.nomeServico, Program.nomeServidor);
                    this.tssLStatus.Text = serviceStatus.ToString();

                    bool isRunning = (serviceStatus == ServiceControllerStatus.Running);
                    this.btStart.Enabled = !isRunning;
                    this.btStop.Enabled = isRunning;
                }
                catch (Exception e)
                {
                    // Polling stops first so the next tick cannot show the same error again, then
                    // the message is shown and the form closes.
                    this.tmxRefreshService.Stop();
                    MessageBox.Show(e.Message);
                    System.Threading.Thread.Sleep(500);
                    this.Close();
                }
            }
            else
            {

            }
        }

        private void btStart_Click(object sender, EventArgs e)
        {
            if (Program.oParam.usaWService)
            {
                try
                {
                    using (ServiceController controller = new ServiceController(Program.nomeServico, Program.nomeServidor))
                    {
                        // The service is started only from Stopped, and any other status skips the
                        // start. WaitForStatus has no timeout, so the UI thread blocks until the
                        // service reports Running.
                        if (controller.Status == ServiceControllerStatus.Stopped)
                        {
                            controller.Start();
                            controller.WaitForStatus(ServiceControllerStatus.Running);
                        }
                    }
                    this.SetForm();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            else
            {
                // A new automation object is built on every Start, so nothing carries over from an
                // earlier run.
                oFuncao = new FuncaoAutomacao(Program.oParam, Program.globalManager);
                tmxMonitor.Start();
                this.inExecution = false;
                this.btStart.Enabled = false;
                this.btStop.Enabled = true;
                this.tssLStatus.Text = "Serviço Iniciado";
            }
        }

        private void btStop_Click(object sender, EventArgs e)
        {
            if (Program.oParam.usaWService)
            {
                try
                {
                    using (ServiceController controller = new ServiceController(Program.nomeServico, Program.nomeServidor))
                    {
                        // When CanStop is false nothing happens and SetForm just refreshes the
                        // buttons. Otherwise the UI thread blocks until the service reports
                        // Stopped.
                        if (controller.CanStop)
                        {
                            controller.Stop();
                            controller.WaitForStatus(ServiceControllerStatus.Stopped);
                        }
                    }
                    this.SetForm();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            else
            {
                // The log line is written only when a pass is in progress. The steps below run
                // either way, and clearing oFuncao does not affect the DoOnLoop call already
                // running on its own instance reference.
                if (this.inExecution == true)
                {
                    NFSeUtils.AddToFile("Não foi possivel parar a automação.", Program.canLog, Program.LogFileName);
                }
                tmxMonitor.Stop();
                this.btStart.Enabled = true;
                this.btStop.Enabled = false;
                this.tssLStatus.Text = "Serviço Parado";
                this.oFuncao = null;
            }
        }

        private void tmxRefreshService_Tick(object sender, EventArgs e)
        {
            SetForm();
        }

        private void FrmMonitor_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (Program.oParam.usaWService)
            {
                tmxRefreshService.Stop();
            }
            else
            {
                // The confirmation appears only while the monitor timer is enabled, so a stopped
                // monitor closes without asking. Answering No cancels the close and the automation
                // keeps running.
                if (tmxMonitor.Enabled == true)
                {
                    if (MessageBox.Show("Ao fechar essa janela os serviços de monitoramento de pastas, envio de RPS, consulta de NFSe e impressão automática serão interrompidos. Deseja realmente fechar ?",
                        "Monitor", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        e.Cancel = false;
                        if (this.inExecution == true)
                        {
                            NFSeUtils.AddToFile("Não foi possivel parar a automação.", Program.canLog, Program.LogFileName);
                        }
                        tmxMonitor.Stop();
                        oFuncao = null;
                        MessageBox.Show("Serviço Parado.");
                    }
                    else
                    {
                        e.Cancel = true;
                        MessageBox.Show("Serviço continua rodando.");
                    }
                }
            }
        }

        private void FrmMonitor_Shown(object sender, EventArgs e)
        {
            this.SetForm();
        }

        private void tmxRefreshFiles_Tick(object sender, EventArgs e)
        {
            // The list box is rebuilt once a second in both modes: MontaListaRPSXml fills
            // ListaDeNotasVisualizar, and the box is cleared and refilled with each entry's
            // ToString.
            FuncaoAutomacao funcao = new FuncaoAutomacao(Program.oParam, Program.globalManager);
            funcao.MontaListaRPSXml();
            this.listadeNotas.Items.Clear();
            for (int i = 0; i < funcao.ListaDeNotasVisualizar.Count; i++)
            {
                listadeNotas.Items.Add(funcao.ListaDeNotasVisualizar[i].ToString());
            }
            Application.DoEvents();
        }

        private void tmxMonitor_Tick(object sender, EventArgs e)
        {
            // "Elapsed" is logged before the check, so it appears even on ticks that skip the
            // pass.
            NFSeUtils.AddToFile("Elapsed", Program.canLog, Program.LogFileName);
            Application.DoEvents();
            // A stop dispatched by DoEvents above has already set oFuncao to null.
            if (this.inExecution == false && this.oFuncao != null)
            {
                NFSeUtils.AddToFile("Before - doonloop", Program.canLog, Program.LogFileName);
                // The flag is set before the call, and the finally block clears it even if
                // DoOnLoop throws. Without that, one failing pass would leave the flag true and
                // block every later tick, though the exception still leaves the handler.
                this.inExecution = true;
                try
                {
                    oFuncao.DoOnLoop(Program.canLog, Program.LogFileName);
                }
                finally
                {
                    this.inExecution = false;
                }
                NFSeUtils.AddToFile("After - doonloop", Program.canLog, Program.LogFileName);
            }
        }
    }
}
