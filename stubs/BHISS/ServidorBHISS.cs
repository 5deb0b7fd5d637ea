// Substituto (stand-in) do web service de NFS-e BHISS da Prefeitura de Belo Horizonte
// (ABRASF 1.00), que não pode ser usado aqui: serve às execuções locais e aos testes.
// É um servidor HTTP (HttpListener em http://127.0.0.1:<porta>/) que fala o SOAP dos proxies
// da biblioteca (QUAVIREXNFSeBusiness/src/WebReferences/NfseWSService.cs) e faz o trabalho do
// serviço com o que recebe: confere assinaturas, emite, consulta, cancela e substitui NFS-e.
// O estado (lotes, notas, numeração) fica em memória e se perde quando ele para.
//
// Uso: mono stubs/BHISS/bin/Debug/net48/BHISS.exe 8089   (porta das URLs do App.config)
// Nos testes: new ServidorBHISS(porta).Inicia() ... Para().

using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace QUAVIREX.NFSe.BHISS
{
    public class ServidorBHISS
    {
        const string NsSoap = "http://schemas.xmlsoap.org/soap/envelope/";
        const string NsServico = "http://ws.bhiss.pbh.gov.br";

        private readonly int porta;
        private readonly ServicoBHISS servico = new ServicoBHISS();
        private HttpListener ouvinte;
        private Thread laco;

        public ServidorBHISS(int porta)
        {
            this.porta = porta;
        }

        public void Inicia()
        {
            ouvinte = new HttpListener();
            ouvinte.Prefixes.Add("http://127.0.0.1:" + porta + "/");
            ouvinte.Start();
            laco = new Thread(Escuta);
            laco.IsBackground = true;
            laco.Start();
        }

        public void Para()
        {
            if (ouvinte == null)
                return;
            HttpListener o = ouvinte;
            ouvinte = null;
            o.Close();
            laco.Join(5000);
        }

        private void Escuta()
        {
            HttpListener o = ouvinte;
            while (true)
            {
                HttpListenerContext contexto;
                try
                {
                    contexto = o.GetContext();
                }
                catch (Exception)
                {
                    return; // parado
                }
                try
                {
                    Atende(contexto);
                }
                catch (Exception)
                {
                    // cliente desconectou no meio da resposta
                }
            }
        }

        private void Atende(HttpListenerContext contexto)
        {
            string corpo;
            using (StreamReader leitor = new StreamReader(contexto.Request.InputStream, Encoding.UTF8))
                corpo = leitor.ReadToEnd();

            string operacao, dados;
            try
            {
                XmlDocument envelope = new XmlDocument();
                envelope.LoadXml(corpo);
                XmlNamespaceManager ns = new XmlNamespaceManager(envelope.NameTable);
                ns.AddNamespace("soap", NsSoap);
                XmlElement pedido = (XmlElement)envelope.SelectSingleNode("/soap:Envelope/soap:Body/*", ns);
                if (pedido == null)
                    throw new Exception("Envelope SOAP sem Body ou sem elemento de requisição.");

                operacao = pedido.LocalName.EndsWith("Request") ? pedido.LocalName.Substring(0, pedido.LocalName.Length - 7) : pedido.LocalName;
                if (!ServicoBHISS.Conhece(operacao))
                {
                    string acao = (contexto.Request.Headers["SOAPAction"] ?? "").Trim('"');
                    operacao = acao.Substring(acao.LastIndexOf('/') + 1);
                }
                if (!ServicoBHISS.Conhece(operacao))
                    throw new Exception("Operação desconhecida: " + pedido.LocalName);

                XmlNode noDados = pedido.SelectSingleNode("*[local-name()='nfseDadosMsg']");
                if (noDados == null)
                    throw new Exception("Requisição sem nfseDadosMsg.");
                dados = noDados.InnerText;
            }
            catch (Exception ex)
            {
                Responde(contexto, 500, Falha(ex.Message));
                return;
            }

            string saida = servico.Executa(operacao, dados);
            Responde(contexto, 200, Envelope(operacao, saida));
        }

        private static string Envelope(string operacao, string saida)
        {
            return Escreve(delegate (XmlWriter w)
            {
                w.WriteStartElement(operacao + "Response", NsServico);
                w.WriteStartElement("outputXML", "");
                w.WriteString(saida);
                w.WriteEndElement();
                w.WriteEndElement();
            });
        }

        private static string Falha(string mensagem)
        {
            return Escreve(delegate (XmlWriter w)
            {
                w.WriteStartElement("soap", "Fault", NsSoap);
                w.WriteElementString("faultcode", "", "soap:Client");
                w.WriteElementString("faultstring", "", mensagem);
                w.WriteEndElement();
            });
        }

        private static string Escreve(Action<XmlWriter> corpo)
        {
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings cfg = new XmlWriterSettings();
            cfg.OmitXmlDeclaration = true;
            using (XmlWriter w = XmlWriter.Create(sb, cfg))
            {
                w.WriteStartElement("soap", "Envelope", NsSoap);
                w.WriteStartElement("soap", "Body", NsSoap);
                corpo(w);
                w.WriteEndElement();
                w.WriteEndElement();
            }
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + sb.ToString();
        }

        private static void Responde(HttpListenerContext contexto, int status, string xml)
        {
            byte[] bytes = new UTF8Encoding(false).GetBytes(xml);
            contexto.Response.StatusCode = status;
            contexto.Response.ContentType = "text/xml; charset=utf-8";
            contexto.Response.ContentLength64 = bytes.Length;
            contexto.Response.OutputStream.Write(bytes, 0, bytes.Length);
            contexto.Response.OutputStream.Close();
        }

        public static void Main(string[] args)
        {
            int porta = args.Length > 0 ? int.Parse(args[0]) : 8089;
            ServidorBHISS servidor = new ServidorBHISS(porta);
            servidor.Inicia();
            Console.WriteLine("BHISS (substituto) em http://127.0.0.1:" + porta + "/ - Ctrl+C ou kill para parar.");
            // Não lê a entrada padrão: assim roda igual em primeiro plano, com "&" num terminal
            // (onde o Mono, ao preparar o console, pararia o processo) e sem entrada nenhuma.
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
