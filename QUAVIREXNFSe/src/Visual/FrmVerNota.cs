/*
 * Displays one NFSe as a local report that fills the form and marks it as printed when the user
 * prints it. On load, if NumeroNFSe is set, RelatorioNFSe builds a ReportViewer for that number. A
 * null viewer leaves the form empty, and any exception is only logged through GravaLog. The print
 * handler reloads the note and saves it with the printed situation.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using QUAVIREX.Lince;
using QUAVIREX.NFSe.Business;
using System.IO.Ports;
using Microsoft.Reporting.WinForms;

namespace QUAVIREX.NFSe.Visual
{
    public partial class FrmVerNota : Form
    {
        /// <summary>
        /// Must be set before the form loads, because a null or empty value skips the report.
        /// </summary>
        public String NumeroNFSe = null;

        FuncaoAutomacao oFuncao = new FuncaoAutomacao(Program.oParam, Program.globalManager);

        public FrmVerNota()
        {
            InitializeComponent();
        }        

        private void FrmVerNota_Load(object sender, EventArgs e)
        {
            try
            {
                if (!String.IsNullOrEmpty(NumeroNFSe))
                {
                    RelatorioNFSe oPrintVer = new RelatorioNFSe(Program.oParam, Program.globalManager);
                    ReportViewer reportViewer = oPrintVer.CriaRelatorioNFSe(NumeroNFSe);

                    if (reportViewer != null)
                    {
                        reportViewer.Print += new System.ComponentModel.CancelEventHandler(reportViewer_Print);
                        reportViewer.ProcessingMode = ProcessingMode.Local;
                        reportViewer.Dock = DockStyle.Fill;
                        this.Controls.Add(reportViewer);
                        reportViewer.RefreshReport();
                    }
                }
            }
            catch (Exception ex)
            {                                
                oFuncao.GravaLog(ex.Message);
            }
        }

        private void reportViewer_Print(object sender,System.ComponentModel.CancelEventArgs e)
        {
            // The lookup key joins the note number and the company with a pipe. The new situation
            // is saved as soon as Print fires, and e.Cancel is left unchanged.
            Business.NFSe oNFSe = (Business.NFSe)NFSeDAL.Instance.Find(this.NumeroNFSe + "|" + Program.oParam.empresa, Program.globalManager);
            oNFSe.codigoSituacao = TipoCodigoSituacaoNFSe.Impressa;//Status 1
            oNFSe.Save(Program.globalManager);

        }
    }
}
