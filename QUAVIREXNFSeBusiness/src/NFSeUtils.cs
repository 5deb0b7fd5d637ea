/*
 * Gathers stateless static helpers for the NFSe code. They read a Windows service's status, turn
 * enum members into descriptions and value-to-text pairs for lists, and show an XmlDocument in a
 * TreeView. Others sign an XML file with a certificate found by name, pick a certificate subject,
 * validate XML against a schema and append timestamped lines to a log file. Listar feeds
 * ConverteArrayListParaListKeyValuePair, and AddToFile waits on IsFileOpen before writing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using System.Xml;
using System.IO;
using System.ServiceProcess;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;

namespace QUAVIREX.NFSe.Business
{
    /// <summary>
    /// Pairs a form with a tool strip item; it only holds the two references.
    /// </summary>
    public class ItemWithObject
    {
        private Form _Frm;
        private ToolStripItem _Item;

        public Form Frm 
        {
            get { return this._Frm; }
            set { this._Frm = value; }
        }

        public ToolStripItem Item
        {
            get { return this._Item; }
            set { this._Item = value; }
        }
    }

    public static class NFSeUtils
    {
        /// <summary>
        /// Any failure, such as a service name that does not exist, is rethrown as a plain
        /// Exception carrying the original message, so the original exception type is not kept.
        /// </summary>
        public static ServiceControllerStatus StatusServico(string nomeServico, string nomeServidor)
        {

            ServiceControllerStatus status = 0;
            try
            {
                using (ServiceController sc = new ServiceController(nomeServico, nomeServidor))
                    status = sc.Status;
            }
            catch (Exception e)
            {
                throw new Exception("Erro : " + e.Message);
            }

            return status;
        }

        /// <summary>
        /// Returns the first Description text of the enum field named by the value, "Nulo" when
        /// that text is null, or the member name when there is no attribute. A combined or
        /// undefined value names no field and throws.
        /// </summary>
        public static string ObterDescricao(Enum valor)
        {
            var tipo = valor.GetType();
            var atributos = tipo.GetField(valor.ToString());
            var descricoes = (DescriptionAttribute[])atributos.GetCustomAttributes(typeof(DescriptionAttribute), false);
            return descricoes.Length > 0 ? descricoes[0].Description??"Nulo" : valor.ToString();
        }

        /// <summary>
        /// Builds one pair per member, holding its numeric value and description, in the order
        /// Enum.GetValues returns. A null type gives an empty list, and a member beyond Int32 range
        /// overflows the conversion.
        /// </summary>
        public static IList Listar(Type tipo)
        {
            var lista = new ArrayList();
            if (tipo != null)
            {
                var valores = Enum.GetValues(tipo);
                foreach (Enum valor in valores)
                {
                    lista.Add(new KeyValuePair<int, String>(Convert.ToInt32(valor), ObterDescricao(valor)));
                }
            }
            return lista;
        }

        public static List<KeyValuePair<int, String>> ConverteArrayListParaListKeyValuePair(ArrayList lista)
        {
            List<KeyValuePair<int, String>> lKeyValuePair = new List<KeyValuePair<int, String>>();
            
            // Every element must be a KeyValuePair<int, String>, as Listar produces; any other
            // element makes the loop's cast throw.
            foreach (KeyValuePair<int, String> valor in lista)
            {
                lKeyValuePair.Add(valor);
            }
            return lKeyValuePair;
        }

        private static void AddNode(XmlNode inXmlNode, System.Windows.Forms.TreeNode inTreeNode)
        {
            // Each child gets a tree node named after it, and the walk recurses into it. A node
            // with no children instead sets its own tree node's text to its trimmed markup, so in
            // <b>5</b> the #text child shows 5.
            if (inXmlNode.HasChildNodes)
            {
                XmlNodeList nodeList;
                XmlNode xNode;
                System.Windows.Forms.TreeNode tNode;
                nodeList = inXmlNode.ChildNodes;

                for (int i = 0; i <= nodeList.Count - 1; i++)
                {
                    xNode = inXmlNode.ChildNodes[i];
                    inTreeNode.Nodes.Add(new System.Windows.Forms.TreeNode(xNode.Name));
                    tNode = inTreeNode.Nodes[i];
                    AddNode(xNode, tNode);
                }
            }
            else
            {
                inTreeNode.Text = inXmlNode.OuterXml.Trim();
            }
        }

        public static void PopulaTreeView(XmlDocument xmlDoc, System.Windows.Forms.TreeView TreeXML)
        {
            PopulaTreeView(xmlDoc, TreeXML, false);
        }
 
        public static void PopulaTreeView(XmlDocument xmlDoc, System.Windows.Forms.TreeView TreeXML, Boolean Expande)
        {
            try
            {
                // Clears first so repeated calls show only the new document; only XmlException is
                // caught and shown, so a document with no root element throws out of here.
                TreeXML.Nodes.Clear();
                TreeXML.Nodes.Add(new System.Windows.Forms.TreeNode(xmlDoc.DocumentElement.Name));
                System.Windows.Forms.TreeNode tNode = TreeXML.Nodes[0];
                AddNode(xmlDoc.DocumentElement, tNode);
                if (Expande)
                    TreeXML.ExpandAll();
            }
            catch (XmlException xmlEx)
            {
                MessageBox.Show(xmlEx.Message);
            }

        }

        public static int AssinaXML(String NomeCertificado, string arquivo, string SUri, string NomePartOrig, string NomePartNovo, Boolean usaWService)
        {
            if (File.Exists(arquivo))
            {
                string arquivoXML;
                StreamReader sr = File.OpenText(arquivo);
                arquivoXML = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();

                AssinaturaDigital oAD = new AssinaturaDigital();
                X509Certificate2 oX509Cert = Certificado.BuscaNome(NomeCertificado, usaWService);

                // A zero return writes the signed text to the path with every NomePartOrig
                // replaced by NomePartNovo, so rps-env.xml with -env and -ass becomes rps-ass.xml.
                // A path without NomePartOrig overwrites the input, and other codes return with
                // nothing written.
                int iRetorno = oAD.Assinar(arquivoXML, SUri, oX509Cert);
                if (iRetorno == 0)
                {
                    arquivo = arquivo.Replace(NomePartOrig, NomePartNovo);
                    StreamWriter sw = File.CreateText(arquivo);
                    sw.Write(oAD.XMLStringAssinado);
                    sw.Close();
                }
                oX509Cert.Reset();
                return iRetorno;
            }
            else return (int)TipoCodigoSituacaoRPS.ArquivoRPSNaoEncontrado; //Arquivo NAO EXISTE
        }

        public static string SelecionaCertificado(Boolean usaWService)
        {
            X509Certificate2 cert;
            try
            {
                // Any failure, including finding no certificate, yields an empty string instead of
                // an exception.
                cert = Certificado.BuscaNome(string.Empty, usaWService);
                return cert.Subject.ToString();
            }
            catch
            {
                return "";
            }
        }

        public static String ValidacaoXML(String xml, String xsd)
        {
            valXMLXSD valida = new valXMLXSD();
            return valida.validaXML(xml, xsd);
        }

        public static void AddToFile(string contents, bool canLog, String FileName)
        {
            if (canLog)
            {
                string fileName = System.AppDomain.CurrentDomain.BaseDirectory + FileName;
                // Busy-waits with no delay or limit until the file can be opened for writing.
                while (IsFileOpen(fileName)){}
                FileStream file = null;
                if (File.Exists(FileName))
                {
                    file = new FileStream(System.AppDomain.CurrentDomain.BaseDirectory + FileName, FileMode.Open, FileAccess.Write);
                }
                else
                {
                    file = new FileStream(System.AppDomain.CurrentDomain.BaseDirectory + FileName, FileMode.Open, FileAccess.Write);
                }

                StreamWriter streamWriter = new StreamWriter(file);
                // Seeking to the end makes each call append a line shaped "<now> : <contents>"
                // instead of overwriting from the start; Close flushes and releases the file.
                streamWriter.BaseStream.Seek(0, SeekOrigin.End);
                streamWriter.WriteLine(String.Concat(DateTime.Now, " : ", contents));
                streamWriter.Flush();
                streamWriter.Close();
            }
        }


        /// <summary>
        /// An I/O failure to open for writing counts as "open"; a lack of access is not, so the
        /// open that follows reports it instead of waiting forever.
        /// File.OpenWrite creates a missing file, so this check also leaves an empty file for the
        /// open that follows.
        /// </summary>
        private static bool IsFileOpen(string filePath)
        {
            bool fileOpen = false;
            try
            {
                FileStream f = File.OpenWrite(filePath);
                // Closed at once so the check itself leaves no handle that would block the write
                // that follows.
                f.Close();
            }
            catch (IOException)
            {
                fileOpen = true;
            }
            return fileOpen;
        }

    }
}
