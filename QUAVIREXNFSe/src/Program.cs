/*
 * Reads App.config settings, opens a PostgreSQL connection and loads the company parameters into
 * static fields shared with the rest of the program, then runs the FrmMonitor window. Inicializa
 * must finish before FrmMonitor is created. Any exception it throws is shown in a message box, and
 * the program exits without opening the window.
 */
using System;
using System.Configuration;
using System.Windows.Forms;
using Npgsql;
using QUAVIREX.Lince;
using QUAVIREX.NFSe.Business;
using QUAVIREX.NFSe.Visual;

namespace QUAVIREX.NFSe
{
    /// <summary>
    /// Início do programa: lê o App.config, conecta ao banco, carrega os parâmetros da empresa e
    /// abre o monitor.
    /// </summary>
    public static class Program
    {
        public static Parametro oParam;
        public static ClientEnvironment globalManager;
        public static string nomeServico;
        public static string nomeServidor;
        public static bool canLog;
        public static string LogFileName;

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            try
            {
                Inicializa();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Erro ao iniciar : " + ex.Message);
                return;
            }
            Application.Run(new FrmMonitor());
        }

        /// <summary>
        /// Conecta ao banco do App.config e carrega os parâmetros da empresa configurada.
        /// </summary>
        public static void Inicializa()
        {
            nomeServico = ConfigurationManager.AppSettings["nomeServico"];
            nomeServidor = ConfigurationManager.AppSettings["nomeServidor"];
            // Only the exact lowercase string "true" turns logging on, so "True" or a missing key
            // leaves it off.
            canLog = ConfigurationManager.AppSettings["canLog"] == "true";
            LogFileName = ConfigurationManager.AppSettings["LogFileName"];

            NpgsqlConnection conexao = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["NFSe"].ConnectionString);
            // The connection is never closed here and stays open for the whole run, shared through
            // globalManager.
            conexao.Open();
            globalManager = new ClientEnvironment(conexao);

            string empresa = ConfigurationManager.AppSettings["empresa"];
            oParam = (Parametro)ParametroDAL.Instance.Find(empresa, globalManager);
            // A null result becomes an exception, which Main reports as a startup error.
            if (oParam == null)
                throw new Exception("Parâmetros não encontrados para a empresa " + empresa);
        }
    }
}
