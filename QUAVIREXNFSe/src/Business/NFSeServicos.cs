/*
 * Converts schema objects to and from XML and exchanges them with the NFSe web service. Each
 * public operation passes its request to ExecutaServico. That method builds the header XML from
 * the program's version settings, attaches the configured certificate, picks the homologation or
 * production client, calls the method that matches the request's exact type and returns the reply
 * string. CarregaXML_STR then deserializes that reply into the typed response. The XML helpers use
 * XmlSerializer over memory streams or files, and SalvaXML and GetXML produce UTF-8 without a byte
 * order mark.
 */
using System;
using System.Windows.Forms;
using System.Net;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;

using QUAVIREX.Lince;
using QUAVIREX.NFSe.Business;
using QUAVIREX.NFSe.SchemasXML;

using NFSeAdmin;

namespace QUAVIREX.NFSe.Business
{
    public static class NFSeServicos
    {
        /// <summary>
        /// Recupera um objeto de um arquivo XML.
        /// </summary>
        /// <param name="filename">filename.</param>
        /// <param name="tipoObj"> Type tipoObj.</param>
        public static Object CarregaXML_HD(string filename, System.Type tipoObj)
        {
            // The stream starts as null, so the finally block closes it only when File.OpenRead
            // succeeded.
            FileStream stream = null;
            try
            {
                stream = File.OpenRead(filename);
                // The serializer is built for the requested type, and the caller casts the
                // returned object back to that type.
                XmlSerializer ser = new XmlSerializer(tipoObj);
                return ser.Deserialize(stream);
            }
            catch (Exception e)
            {
                // Errors from opening or deserializing go back to the caller, while the finally
                // block still closes the file.
                throw (e);
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
        }
        /// <summary>
        /// Recupera um objeto de uma string XML.
        /// </summary>
        /// <param name="XML">XML.</param>
        /// <param name="tipoObj"> Type tipoObj.</param>
        public static Object CarregaXML_STR(String XML, System.Type tipoObj)
        {
            // Reads the whole string as one XML document; every service wrapper below passes its
            // reply string through here.
            StringReader stream = new StringReader(XML);
            try
            {
                XmlSerializer ser = new XmlSerializer(tipoObj);
                return ser.Deserialize(stream);
            }
            finally
            {
             
            }
        }

        /// <summary>
        /// Salva um Objeto no formato XML.
        /// </summary>
        /// <param name="filename">Nome do arquivo que será salvo.</param>
        /// <param name="obj">Objeto que será salvo.</param>
        public static void old_SalvaXML(string filename, Object obj)
        {
            StreamWriter stream = null;
            try
            {
                // File.CreateText creates the file or overwrites an existing one, and the
                // serializer writes straight into it.
                stream = File.CreateText(filename);
                XmlSerializer ser = new XmlSerializer(obj.GetType());
                ser.Serialize(stream, obj);
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
        }

        /// <summary>
        /// Salvar um Objeto no formato XML.
        /// </summary>
        /// <param name="filename">Nome do arquivo que será salvo.</param>
        /// <param name="obj">Objeto que será salvo.</param>
        public static void SalvaXML(String filename, Object obj)
        {
            // Serializing into memory first through a writer built with UTF8Encoding(false) keeps
            // the output free of a byte order mark before it reaches the file.
            MemoryStream memoryStream = new MemoryStream();
            XmlSerializer objXMLSerializer = new XmlSerializer(obj.GetType());
            XmlTextWriter objXmlTextWriter = new XmlTextWriter(memoryStream, new UTF8Encoding(false));

            // Serialize using the XmlTextWriter.
            objXMLSerializer.Serialize(objXmlTextWriter, obj);
            // Get the BaseStream of the XmlTextWriter which in this case is the memory stream
            //that we just wrote the serialized content to.
            memoryStream = (MemoryStream)objXmlTextWriter.BaseStream;

            // ToArray copies every byte written, regardless of the stream's current position.
            byte[] byteContentArray = memoryStream.ToArray();

            //Convert Bytes Back to UTF8.
            UTF8Encoding objUTF8Encoding = new UTF8Encoding();

            // File.CreateText creates or overwrites the file and writes UTF-8, so the decoded text
            // goes back out in the same encoding.
            StreamWriter stream = File.CreateText(filename);
            stream.Write(objUTF8Encoding.GetString(byteContentArray));
            stream.Close();
        }

        /// <summary>
        /// Follows the same steps as SalvaXML but returns the text instead of writing a file;
        /// ExecutaServico builds both its header and its request body with it.
        /// </summary>
        public static String GetXML(Object obj)
        {
            MemoryStream memoryStream = new MemoryStream();
            XmlSerializer objXMLSerializer = new XmlSerializer(obj.GetType());
            XmlTextWriter objXmlTextWriter = new XmlTextWriter(memoryStream, new UTF8Encoding(false));

            // Serialize using the XmlTextWriter.
            objXMLSerializer.Serialize(objXmlTextWriter, obj);
            // Get the BaseStream of the XmlTextWriter which in this case is the memory stream
            //that we just wrote the serialized content to.
            memoryStream = (MemoryStream)objXmlTextWriter.BaseStream;

            byte[] byteContentArray = memoryStream.ToArray();

            //Convert Bytes Back to UTF8.
            UTF8Encoding objUTF8Encoding = new UTF8Encoding();

            // The bytes carry no byte order mark, so the decoded string starts directly with the
            // XML text.
            return objUTF8Encoding.GetString(byteContentArray);
        }

        private static cabecalho CriaCabecalho(String versao, String versaoDados)
        {
            // The header carries only the two version strings given by the caller.
            cabecalho Cabecalho = new cabecalho();
            Cabecalho.versao = versao;
            Cabecalho.versaoDados = versaoDados;
            return Cabecalho;
        }

        private static String GetCriaCabecalho(String versao, String versaoDados)
        {
            // ExecutaServico passes Program.versaoCabecalho and Program.versaoDados here.
            return GetXML(CriaCabecalho(versao, versaoDados));
        }

        /// <summary>
        /// Envia um lote de RPS para a BHISS.
        /// </summary>
        /// <returns>EnviarLoteRpsResposta</returns>
        /// <param name="oLoteRPSEnvio">EnviarLoteRpsEnvio.</param>
        /// <param name="modoOperacao">TipoModoOperacao .</param>
        public static EnviarLoteRpsResposta RecepcionarLoteRps(EnviarLoteRpsEnvio oLoteRPSEnvio, TipoModoOperacao modoOperacao)
        {
            // All the public wrappers share this shape: send the request through ExecutaServico,
            // then deserialize the reply as the response type; an empty reply string reaches
            // CarregaXML_STR unchanged.
            return (EnviarLoteRpsResposta)CarregaXML_STR(ExecutaServico(oLoteRPSEnvio, modoOperacao), typeof(EnviarLoteRpsResposta));

        }

        /// <summary>
        /// Envia o RPS para a BHISS gerar o NFSe.
        /// </summary>
        /// <returns>GerarNfseResposta.</returns>
        /// <param name="oNfseEnvio">GerarNfseEnvio.</param>
        /// <param name="modoOperacao">TipoModoOperacao.</param>
        public static GerarNfseResposta GerarNfse(GerarNfseEnvio oNfseEnvio, TipoModoOperacao modoOperacao)
        {
            return (GerarNfseResposta)CarregaXML_STR(ExecutaServico(oNfseEnvio, modoOperacao), typeof(GerarNfseResposta));
        }

        public static ConsultarSituacaoLoteRpsResposta ConsultarSituacaoLoteRps(ConsultarSituacaoLoteRpsEnvio oSituacaoLoteRPSEnvio, TipoModoOperacao modoOperacao)
        {
            return (ConsultarSituacaoLoteRpsResposta)CarregaXML_STR(ExecutaServico(oSituacaoLoteRPSEnvio, modoOperacao), typeof(ConsultarSituacaoLoteRpsResposta));
        }

        public static ConsultarNfseRpsResposta ConsultarNfsePorRps(ConsultarNfseRpsEnvio oNfseRPSEnvio, TipoModoOperacao modoOperacao)
        {
            return (ConsultarNfseRpsResposta)CarregaXML_STR(ExecutaServico(oNfseRPSEnvio, modoOperacao), typeof(ConsultarNfseRpsResposta));
        }

        public static ConsultarNfseResposta ConsultarNfse(ConsultarNfseEnvio oNfseEnvio, TipoModoOperacao modoOperacao)
        {
            return (ConsultarNfseResposta)CarregaXML_STR(ExecutaServico(oNfseEnvio, modoOperacao), typeof(ConsultarNfseResposta));
        }

        public static ConsultarLoteRpsResposta ConsultarLoteRps(ConsultarLoteRpsEnvio oLoteRPSEnvio, TipoModoOperacao modoOperacao)
        {
            return (ConsultarLoteRpsResposta)CarregaXML_STR(ExecutaServico(oLoteRPSEnvio, modoOperacao), typeof(ConsultarLoteRpsResposta));
        }


        /// <summary>
        /// Envia o pedido de cancelamento da NFSe para a BHISS.
        /// </summary>
        /// <returns>CancelarNfseResposta.</returns>
        /// <param name="oNfseEnvio">CancelarNfseEnvio.</param>
        /// <param name="modoOperacao">TipoModoOperacao.</param>
        public static CancelarNfseResposta CancelarNfse(CancelarNfseEnvio oNfseEnvio, TipoModoOperacao modoOperacao)
        {
            return (CancelarNfseResposta)CarregaXML_STR(ExecutaServico(oNfseEnvio, modoOperacao), typeof(CancelarNfseResposta));
        }

        /// <summary>
        /// Executa o servico requerido atraves da URL do WebService.
        /// </summary>
        /// <returns>String contendo o XML de Retorno da BHISS.</returns>
        /// <param name="DADOS">Objeto a ser serializado para envio a BHISS. ( deve estar de acordo com o schema XML da BHISS)</param>
        /// <param name="modoOperacao">TipoModoOperacao.</param>
        private static String ExecutaServico(Object DADOS, TipoModoOperacao modoOperacao)
        {
            // Both generated clients are created on every call; in homologation mode only the
            // second one's Url is used, to build the custom client below.
            NFSeAdmin.br.gov.pbh.bhiss.nfse.NfseWSService _wsProducao = new NFSeAdmin.br.gov.pbh.bhiss.nfse.NfseWSService();
            NFSeAdmin.br.gov.pbh.bhiss.hnfse.NfseWSService _wsHomologacao = new NFSeAdmin.br.gov.pbh.bhiss.hnfse.NfseWSService();
            NFSeAdmin.br.gov.pbh.bhiss.hnfse.NfseWSServiceCustom_BH_MG _wsHomologacaoNetWallet = null;

            // The certificate lookup and both serializations happen before the try block, so their
            // exceptions reach the caller without the wrapping applied below.
            X509Certificate2 oCertificado = Certificado.BuscaNome(Program.oParam.certificado);
            string XML_CABECALHO = GetCriaCabecalho(Program.versaoCabecalho, Program.versaoDados);
            string XML_DADOS = GetXML(DADOS);


            try
            {
                // Any mode other than Homologacao takes the production branch.
                if (modoOperacao == TipoModoOperacao.Homologacao)
                {
                    #region "Ambiente Homologação"
                    // Recupera Proxy caso exista -
                    WebProxy proxyObject = null;

                    // A proxy is built only when the parameters enable it; otherwise null is
                    // passed to the custom client.
                    if (Program.oParam.prx)
                    {
                        #region "Create WebProxy"
                        // The true argument makes local addresses bypass the proxy, and the
                        // credentials are the user, password and domain taken from the program
                        // parameters.
                        proxyObject = new WebProxy(Program.oParam.prxUrl, true);
                        proxyObject.Credentials = new NetworkCredential(Program.oParam.prxUsr, Program.oParam.prxPsw, Program.oParam.prxDmn);
                        #endregion
                    }
                    // Ambiente de Homologação.
                    _wsHomologacaoNetWallet = new NFSeAdmin.br.gov.pbh.bhiss.hnfse.NfseWSServiceCustom_BH_MG(_wsHomologacao.Url, proxyObject, oCertificado);
                    #endregion
                }
                else
                {
                    #region "Configurações do webservice"

                    // In production the certificate is added to the generated client's client
                    // certificates, along with the optional proxy and the configured timeout.
                    _wsProducao.ClientCertificates.Add(oCertificado);

                    if (Program.oParam.prx)
                    {
                        _wsProducao.Proxy = new WebProxy(Program.oParam.prxUrl, true);
                        _wsProducao.Proxy.Credentials = new NetworkCredential(Program.oParam.prxUsr, Program.oParam.prxPsw, Program.oParam.prxDmn);
                    }
                    // The web service client reads this timeout in milliseconds.
                    _wsProducao.Timeout = Program.oParam.timeout;
                    _wsProducao.InitializeLifetimeService();
                    #endregion
                }

                // Dispatch compares exact runtime types, so a subclass of a request type matches
                // no branch. Each branch sends the header and body strings to the service method
                // of the same name on the client chosen for the mode.
                if (DADOS.GetType() == typeof(EnviarLoteRpsEnvio))
                {
                    if (modoOperacao == TipoModoOperacao.Homologacao)
                        return _wsHomologacaoNetWallet.RecepcionarLoteRps(XML_CABECALHO, XML_DADOS);
                    else
                        return _wsProducao.RecepcionarLoteRps(XML_CABECALHO, XML_DADOS);
                }
                if (DADOS.GetType() == typeof(GerarNfseEnvio))
                {
                    if (modoOperacao == TipoModoOperacao.Homologacao)
                        return _wsHomologacaoNetWallet.GerarNfse(XML_CABECALHO, XML_DADOS);
                    else
                        return _wsProducao.GerarNfse(XML_CABECALHO, XML_DADOS);
                }
                if (DADOS.GetType() == typeof(ConsultarSituacaoLoteRpsEnvio))
                {
                    if (modoOperacao == TipoModoOperacao.Homologacao)
                        return _wsHomologacaoNetWallet.ConsultarSituacaoLoteRps(XML_CABECALHO, XML_DADOS);
                    else
                        return _wsProducao.ConsultarSituacaoLoteRps(XML_CABECALHO, XML_DADOS);
                }

                if (DADOS.GetType() == typeof(ConsultarNfseRpsEnvio))
                {
                    if (modoOperacao == TipoModoOperacao.Homologacao)
                        return _wsHomologacaoNetWallet.ConsultarNfsePorRps(XML_CABECALHO, XML_DADOS);
                    else
                        return _wsProducao.ConsultarNfsePorRps(XML_CABECALHO, XML_DADOS);
                }
                if (DADOS.GetType() == typeof(ConsultarNfseEnvio))
                {
                    if (modoOperacao == TipoModoOperacao.Homologacao)
                        return _wsHomologacaoNetWallet.ConsultarNfse(XML_CABECALHO, XML_DADOS);
                    else
                        return _wsProducao.ConsultarNfse(XML_CABECALHO, XML_DADOS);
                }



                if (DADOS.GetType() == typeof(ConsultarLoteRpsEnvio))
                {
                    if (modoOperacao == TipoModoOperacao.Homologacao)
                        return _wsHomologacaoNetWallet.ConsultarLoteRps(XML_CABECALHO, XML_DADOS);
                    else
                        return _wsProducao.ConsultarLoteRps(XML_CABECALHO, XML_DADOS);
                }

                if (DADOS.GetType() == typeof(CancelarNfseEnvio))
                {
                    if (modoOperacao == TipoModoOperacao.Homologacao)
                        return _wsHomologacaoNetWallet.CancelarNfse(XML_CABECALHO, XML_DADOS);
                    else
                        return _wsProducao.CancelarNfse(XML_CABECALHO, XML_DADOS);
                }

                // A request of any other type makes no call and returns an empty string.
                return string.Empty;
            }
            catch (Exception ex)
            {
                // Every failure inside the try, service faults included, is rethrown as a plain
                // Exception that keeps only the original message after this prefix.
                throw new Exception("Erro ao executar Serviço : " + ex.Message);
            }
        }
    }
}
