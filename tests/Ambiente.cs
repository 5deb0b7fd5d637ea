/*
 * Builds the environment that every test in the NFSe collection shares: a signing certificate in
 * the user's store, a freshly recreated PostgreSQL database holding the schema and one Parametros
 * row, and empty working folders under Raiz. The constructor runs once per collection. Limpa runs
 * again before each test: it empties the job tables and folders, resets the parameter row, and
 * then either starts the program through Program.Inicializa or reloads Program.oParam. Executa and
 * Consulta give tests direct database access, and GravaRps drops RPS files into the input folder.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Npgsql;
using QUAVIREX.NFSe.Business;
using Xunit;

namespace QUAVIREX.NFSe.Tests
{
    /// <summary>
    /// Shared test environment: its own database (schema.sql and a Parametros row), folders and
    /// signing certificate; the program's own start (Program.Inicializa) connects and loads the
    /// company's Parametro.
    /// </summary>
    public class Ambiente
    {
        public const string Empresa = "11222333000181";
        public const string NomeCertificado = "QUAVIREX NFSE TESTE";
        public const string Raiz = "/tmp/nfse-tests/";
        /// <summary>
        /// The folder of the test assembly, with a trailing slash; data files such as Dados/RPS.xml
        /// and nfse.xsd are read from here.
        /// </summary>
        public static readonly string Saida = Path.GetDirectoryName(typeof(Ambiente).Assembly.Location) + "/";
        public static string Pasta(string nome) { return Raiz + nome + "/"; }
        /// <summary>
        /// The same path with backslashes: "/tmp/nfse-tests/entrada/" becomes
        /// "\tmp\nfse-tests\entrada\". The Parametros row stores its folders in this form.
        /// </summary>
        public static string PastaWin(string nome) { return Pasta(nome).Replace('/', '\\'); }

        /// <summary>
        /// The certificate and the database come before Limpa, because starting the program needs
        /// the tables and the Parametros row.
        /// </summary>
        public Ambiente()
        {
            CriaCertificado();
            CriaBanco();
            Limpa();
            // Mono's settings provider reads the test runner's own .config, not this assembly's:
            // the web service URLs are pointed at the local stand-in here.
            ApplicationSettingsBase settings = (ApplicationSettingsBase)typeof(NFSeUtils).Assembly
                .GetType("QUAVIREX.NFSe.Business.Properties.Settings").GetProperty("Default").GetValue(null);
            // Setting through the indexer changes the value in memory, so both service URLs point
            // at UrlServico for this process.
            settings["QUAVIREX_NFSe_Business_br_gov_pbh_bhissdigital_NfseWSService"] = UrlServico;
            settings["QUAVIREX_NFSe_Business_br_gov_pbh_bhisshomologa_NfseWSService"] = UrlServico;
        }

        public const string UrlServico = "http://127.0.0.1:18089/bhiss-ws/nfse";

        static string Conexao(string banco)
        {
            return "Host=127.0.0.1;Username=nfse;Password=nfse;Database=" + banco;
        }

        public static void Executa(string sql, params object[] valores)
        {
            using (var cn = new NpgsqlConnection(Conexao("nfse_test")))
            {
                cn.Open();
                var cmd = new NpgsqlCommand(sql, cn);
                for (int i = 0; i < valores.Length; i++) cmd.Parameters.AddWithValue("p" + i, valores[i]);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Binds values the same way as Executa, and returns the first column of the first row.
        /// </summary>
        public static object Consulta(string sql, params object[] valores)
        {
            using (var cn = new NpgsqlConnection(Conexao("nfse_test")))
            {
                cn.Open();
                var cmd = new NpgsqlCommand(sql, cn);
                for (int i = 0; i < valores.Length; i++) cmd.Parameters.AddWithValue("p" + i, valores[i]);
                return cmd.ExecuteScalar();
            }
        }

        static void CriaBanco()
        {
            // Connects to the postgres database because PostgreSQL won't drop the database a
            // session is connected to. Dropping and recreating gives each run an empty nfse_test.
            using (var cn = new NpgsqlConnection(Conexao("postgres")))
            {
                cn.Open();
                new NpgsqlCommand("DROP DATABASE IF EXISTS nfse_test", cn).ExecuteNonQuery();
                new NpgsqlCommand("CREATE DATABASE nfse_test", cn).ExecuteNonQuery();
            }
            string dir = Saida;
            // Walks up from the assembly folder, one parent per pass, until a folder holds the
            // project's Database/schema.sql.
            while (!File.Exists(Path.Combine(dir, "QUAVIREXNFSeBusiness/Database/schema.sql")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            Executa(File.ReadAllText(Path.Combine(dir, "QUAVIREXNFSeBusiness/Database/schema.sql")));
            // The company row carries the batch limits that Limpa later resets, points every
            // working folder at a PastaWin path, and uses the assembly folder as DiretorioXSD.
            Executa(@"INSERT INTO Parametros (CNPJ, certificado, IMunicipal, QtdeRPSLoteSinc, QtdeRPSLoteAssinc,
                        TempoFechaLote, TamanhoLote, DiretorioRecibo, DiretorioEntrada, DiretorioSaida, DiretorioImpressao,
                        DiretorioNFSe, DiretorioXSD, NomeImpressora)
                      VALUES (@p0, @p1, '12345678', 3, 50, 3600, 500, @p2, @p3, @p4, @p5, @p6, @p7, 'ImpressoraTeste')",
                Empresa, NomeCertificado, PastaWin("recibo"), PastaWin("entrada"), PastaWin("saida"),
                PastaWin("impressao"), PastaWin("nfse"), Saida.Replace('/', '\\'));
        }

        static void CriaCertificado()
        {
            // Looking the certificate up by subject name makes the rest a no-op once it exists, so
            // only the first run for this user creates it.
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            bool existe = store.Certificates.Find(X509FindType.FindBySubjectName, NomeCertificado, false).Count > 0;
            store.Close();
            if (existe) return;
            string dir = Raiz + "cert/";
            Directory.CreateDirectory(dir);
            // openssl makes a self-signed RSA key and certificate, a password-protected PFX using
            // the legacy algorithms, and a DER copy. certmgr then adds the certificate and imports
            // its private key into the user's My store.
            Roda("openssl", "req -x509 -newkey rsa:2048 -nodes -keyout " + dir + "k.pem -out " + dir + "c.pem -days 3650 -subj \"/CN=" + NomeCertificado + "\"");
            Roda("openssl", "pkcs12 -export -legacy -inkey " + dir + "k.pem -in " + dir + "c.pem -out " + dir + "c.pfx -passout pass:1234");
            Roda("openssl", "x509 -outform der -in " + dir + "c.pem -out " + dir + "c.cer");
            Roda("certmgr", "-add -c My " + dir + "c.cer");
            Roda("certmgr", "-importKey -c -p 1234 My " + dir + "c.pfx");
        }

        static void Roda(string programa, string argumentos)
        {
            var p = Process.Start(new ProcessStartInfo(programa, argumentos) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            p.StandardOutput.ReadToEnd(); p.StandardError.ReadToEnd();
            p.WaitForExit();
        }

        /// <summary>
        /// Writes Dados/RPS.xml as an ERP drops it: RPS + number (15) + series (5) + ".xml" in the
        /// input folder, or under the given name. Returns the file's path.
        /// </summary>
        public static string GravaRps(string numero, string serie, string nomeArquivo = null, string substituido = "")
        {
            // The {NUMERO}, {SERIE} and {SUBSTITUIDO} markers are replaced as plain text;
            // substituido defaults to empty, which leaves out the replaced-RPS block.
            string xml = File.ReadAllText(Saida + "Dados/RPS.xml")
                .Replace("{NUMERO}", numero).Replace("{SERIE}", serie).Replace("{SUBSTITUIDO}", substituido);
            // With numero "15" and serie "1" the name is "RPS" + "000000000000015" + "00001" +
            // ".xml", that is RPS00000000000001500001.xml. Passing nomeArquivo lets a test give a
            // file a name that doesn't match its content.
            string caminho = Pasta("entrada") + (nomeArquivo ?? "RPS" + numero.PadLeft(15, '0') + serie.PadLeft(5, '0') + ".xml");
            File.WriteAllText(caminho, xml);
            return caminho;
        }

        /// <summary>
        /// Empties the tables the jobs write and the folders; starts the program once, then reloads its Parametro.
        /// </summary>
        public static void Limpa()
        {
            // Parametros is not emptied, so the company row written by CriaBanco survives each
            // clean.
            Executa("DELETE FROM NFSe; DELETE FROM RPS; DELETE FROM Lotes; DELETE FROM Logs");
            // Tests change these limits; setting them back here keeps one test's values from
            // reaching the next.
            Executa("UPDATE Parametros SET QtdeRPSLoteSinc = 3, QtdeRPSLoteAssinc = 50, TempoFechaLote = 3600, TamanhoLote = 500, sincPrioritario = false, ImpressaoAutomatica = false");
            foreach (string nome in new[] { "entrada", "saida", "recibo", "impressao", "nfse" })
            {
                // Deleting and recreating each folder also removes files a test left behind, such
                // as signed copies or ERRO-prefixed files.
                if (Directory.Exists(Pasta(nome))) Directory.Delete(Pasta(nome), true);
                Directory.CreateDirectory(Pasta(nome));
            }
            // Program.globalManager stays set after the first start, so later calls only reload
            // oParam from the database, which discards in-memory changes a test made to it.
            if (Program.globalManager == null) Program.Inicializa();
            else Program.oParam = (Parametro)ParametroDAL.Instance.Find(Empresa, Program.globalManager);
        }
    }

    /// <summary>
    /// Classes marked [Collection("NFSe")] share one Ambiente instance, and xUnit runs them one
    /// after another rather than in parallel, as the shared database, folders and static Program
    /// state require.
    /// </summary>
    [CollectionDefinition("NFSe")]
    public class ColecaoNFSe : ICollectionFixture<Ambiente> { }
}
