/*
 * Serializes request objects to XML, sends them to one of two generated SOAP clients for the NFS-e
 * service, and deserializes the XML reply into the matching response type. Each public service
 * method calls ExecutaServico. That method builds a version header and serializes the request with
 * GetXML. It then sets the client certificate, the proxy or default credentials and the timeout on
 * the client chosen by modoOperacao, and picks the web method from the request's runtime type. The
 * reply string goes through CarregaXML_STR. The load and save helpers work for any type
 * XmlSerializer can handle.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Security.Cryptography.X509Certificates;

using System.Net;

using QUAVIREX.NFSe.SchemasXML;
using QUAVIREX.NFSe.Business.br.gov.pbh.bhissdigital;


namespace QUAVIREX.NFSe.Business
{
    public static class NFSeServicos
    {
         #region -- Carrega XML

        /// <summary>
        /// Deserializes the file into an instance of tipoObj. The finally closes the stream whether
        /// or not opening or deserializing throws, and a value is returned only when Deserialize
        /// succeeds.
        /// </summary>
        public static object CarregaXML_HD(String filename, Type tipoObj)
        {
            
            FileStream file = null; 
            object objetoRetorno;
            
            try
            {
                file =  File.OpenRead(filename);
                //Cria o objeto XMLSerializer passando o tipo
                XmlSerializer xmlserializer = new XmlSerializer(tipoObj);

                //Executa o método Deserialize e o Cast para o tipo informado
                objetoRetorno =  xmlserializer.Deserialize(file);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (file != null)  file.Close();
            }

            return objetoRetorno;
        }

        /// <summary>
        /// Works like CarregaXML_HD but reads from an XML string in memory. Callers cast the result
        /// to the type they passed in tipoObj.
        /// </summary>
        public static object CarregaXML_STR(String XML, Type tipoObj)
        {

            StringReader objReader = new StringReader(XML);
            object objetoRetorno;

            try
            {
                //Cria o objeto XMLSerializer passando o tipo
                XmlSerializer xmlserializer = new XmlSerializer(tipoObj);

                //Executa o método Deserialize e o Cast para o tipo informado
                objetoRetorno = xmlserializer.Deserialize(objReader);
            }
            finally
            {

            }

            return objetoRetorno;
        }

        #endregion

        #region -- Salva XML

        /// <summary>
        /// Serializes obj using its runtime type straight into a text file at filename;
        /// File.CreateText replaces any existing file. The writer is closed even when Serialize
        /// throws.
        /// </summary>
        public static void old_SalvaXML(String filename, object obj)
        {
            StreamWriter file = null;

            try
            {
                //Criar o FileStream para o arquivo
                file = File.CreateText(filename);

                //Cria o objeto XMLSerializer
                XmlSerializer xmlserializer = new XmlSerializer(obj.GetType());

                //Executa o método Serialize passando o objeto
                xmlserializer.Serialize(file, obj);

            }
            finally
            {
                if (file != null)  file.Close();
            }
        }

        /// <summary>
        /// Writes obj to filename through an in-memory buffer. The XML is first written by an
        /// XmlTextWriter whose UTF-8 encoding emits no byte-order mark. Those bytes are then
        /// decoded back to a string and written to the file as text.
        /// </summary>
        public static void SalvaXML(string filename, object obj)
        {
     
            MemoryStream objMemory = new MemoryStream();

            //Cria o objeto XMLSerializer
            XmlSerializer xmlserializer = new XmlSerializer(obj.GetType());

            XmlTextWriter xmlwriter = new XmlTextWriter(objMemory, new UTF8Encoding(false));

            //Executa o método Serialize passando o objeto
            xmlserializer.Serialize(xmlwriter, obj);

            objMemory = (MemoryStream)xmlwriter.BaseStream;
            // ToArray copies every byte in the stream, regardless of the current position.
            Byte[] Buffer = objMemory.ToArray();

            UTF8Encoding objUtf8 = new UTF8Encoding();
            // File.CreateText writes UTF-8 without a byte-order mark and replaces any existing
            // file. The writer is closed right after the single Write call.
            StreamWriter file = File.CreateText(filename);
            file.Write(objUtf8.GetString(Buffer));
            file.Close();


          }

    

        /// <summary>
        /// Produces the same XML text that SalvaXML writes, but returns it instead. Because the
        /// writer's encoding emits no byte-order mark, the string starts with the XML itself and
        /// has no invisible marker character in front. ExecutaServico sends this text as the
        /// request body.
        /// </summary>
        public static string GetXML(object obj)
        {
            MemoryStream objMemory = new MemoryStream();

            //Cria o objeto XMLSerializer
            XmlSerializer xmlserializer = new XmlSerializer(obj.GetType());

            XmlTextWriter xmlwriter = new XmlTextWriter(objMemory, new UTF8Encoding(false));

            //Executa o método Serialize passando o objeto
            xmlserializer.Serialize(xmlwriter, obj);

            objMemory = (MemoryStream)xmlwriter.BaseStream;
            Byte[] Buffer = objMemory.ToArray();

            UTF8Encoding objUtf8 = new UTF8Encoding();
            return objUtf8.GetString(Buffer);
        }

        /// <summary>
        /// Builds the header object from the two version strings. GetCriaCabecalho serializes it
        /// into the header text that ExecutaServico passes to each web method.
        /// </summary>
        private static cabecalho CriaCabecalho(string versao,
                                        string versaoDados)
        {

            cabecalho infoCab = new cabecalho();

            infoCab.versao = versao;
            infoCab.versaoDados = versaoDados;
            return infoCab;

        }

        private static string GetCriaCabecalho(string versao,
                                        string versaoDados)
        {

            return GetXML(CriaCabecalho( versao, versaoDados));
        }


        #endregion

        #region -- Serviço

        /// <summary>
        /// Every service method below follows this pattern: ExecutaServico returns the reply as an
        /// XML string, and CarregaXML_STR turns it into the response type named here. A reply that
        /// does not match that type's XML shape makes the deserializer throw.
        /// </summary>
        public static EnviarLoteRpsResposta RecepcionarLoteRps(EnviarLoteRpsEnvio oLoteRPSEnvio, TipoModoOperacao modoOperacao, Parametro oParam )
        {
           return (EnviarLoteRpsResposta)CarregaXML_STR(ExecutaServico(oLoteRPSEnvio, modoOperacao, oParam), 
                    typeof(EnviarLoteRpsResposta));

        }     

        public static GerarNfseResposta GerarNfse(GerarNfseEnvio oNfseEnvio, TipoModoOperacao modoOperacao, Parametro oParam)
        {
            return (GerarNfseResposta)CarregaXML_STR(ExecutaServico(oNfseEnvio, modoOperacao, oParam), 
                        typeof(GerarNfseResposta));
        }


        public static ConsultarSituacaoLoteRpsResposta ConsultarSituacaoLoteRps(ConsultarSituacaoLoteRpsEnvio oSituacaoLoteRPSEnvio, TipoModoOperacao modoOperacao, Parametro oParam)
        {
            return (ConsultarSituacaoLoteRpsResposta)CarregaXML_STR(ExecutaServico(oSituacaoLoteRPSEnvio, modoOperacao, oParam),
                        typeof(ConsultarSituacaoLoteRpsResposta));
        
        }

        public static ConsultarNfseRpsResposta ConsultarNfsePorRps(ConsultarNfseRpsEnvio oNfseRPSEnvio, TipoModoOperacao modoOperacao, Parametro oParam)
        {
            return (ConsultarNfseRpsResposta)CarregaXML_STR(ExecutaServico(oNfseRPSEnvio, modoOperacao, oParam),
                        typeof(ConsultarNfseRpsResposta));
        }

        public static ConsultarNfseResposta ConsultarNfse(ConsultarNfseEnvio oNfseEnvio, TipoModoOperacao modoOperacao, Parametro oParam)
        {
            return (ConsultarNfseResposta)CarregaXML_STR(ExecutaServico(oNfseEnvio, modoOperacao, oParam),
                        typeof(ConsultarNfseResposta));
        }

        public static ConsultarLoteRpsResposta ConsultarLoteRps(ConsultarLoteRpsEnvio oLoteRPSEnvio, TipoModoOperacao modoOperacao, Parametro oParam)
        {
            return (ConsultarLoteRpsResposta)CarregaXML_STR(ExecutaServico(oLoteRPSEnvio, modoOperacao, oParam),
                        typeof(ConsultarLoteRpsResposta));
        }

        public static CancelarNfseResposta CancelarNfse(CancelarNfseEnvio oNfseEnvio, TipoModoOperacao modoOperacao, Parametro oParam)
        {
            return (CancelarNfseResposta)CarregaXML_STR(ExecutaServico(oNfseEnvio, modoOperacao, oParam),
                      typeof(CancelarNfseResposta));
        }

        #endregion


        /// <summary>
        /// Both clients are created on each call, but only the one chosen by modoOperacao is
        /// configured and used. Homologacao selects the client from the bhisshomologa namespace,
        /// and any other value selects the default one. The certificate is looked up from
        /// oParam.certificado and oParam.usaWService and attached to the chosen client.
        /// </summary>
        private static string ExecutaServico(Object DADOS, TipoModoOperacao modoOperacao, Parametro oParam)
        {
            //-- Executa modo de produção -- padrão
            NfseWSService ws = new NfseWSService();

            //-- Executa o modo de homologação
            QUAVIREX.NFSe.Business.br.gov.pbh.bhisshomologa.NfseWSService wsHomo = new QUAVIREX.NFSe.Business.br.gov.pbh.bhisshomologa.NfseWSService();

           
            // Utilizado para identificar qual certificado será utilizado
            X509Certificate2 cert = Certificado.BuscaNome(oParam.certificado, oParam.usaWService);

            





            // The header and body are serialized before the try, so a serialization failure
            // reaches the caller unchanged rather than being wrapped by the catch below.
            string cabecalho = GetCriaCabecalho("1.00","1.00");
            string sDados = GetXML(DADOS);
            string retorno = string.Empty;
            try
            {
                if (modoOperacao == TipoModoOperacao.Homologacao)
                {
                    wsHomo.ClientCertificates.Clear();
                    wsHomo.ClientCertificates.Add(cert);
                    // When prx is set, calls go through the proxy at prxUrl, with the true
                    // argument bypassing it for local addresses, and use the prx user, password
                    // and domain. Otherwise the client sends the process's default credentials.
                    if(oParam.prx)
                    {
                        wsHomo.Proxy = new WebProxy(oParam.prxUrl, true);
                        wsHomo.Proxy.Credentials = new NetworkCredential(oParam.prxUsr, oParam.prxPsw, oParam.prxDmn);
                    }
                    else
                    {
                        wsHomo.Credentials = CredentialCache.DefaultCredentials;
                    }
                    // The timeout is cast to int because the SOAP client's Timeout is an integer
                    // count of milliseconds.
                    wsHomo.Timeout= (int)oParam.timeout;
                }
                else
                {
                    ws.ClientCertificates.Clear();
                    ws.ClientCertificates.Add(cert);
                    if (oParam.prx)
                    {
                        ws.Proxy = new WebProxy(oParam.prxUrl, true);
                        ws.Proxy.Credentials = new NetworkCredential(oParam.prxUsr, oParam.prxPsw, oParam.prxDmn);
                    }
                    else
                    {
                        ws.Credentials = CredentialCache.DefaultCredentials;
                    }
                    ws.Timeout = (int)oParam.timeout;
                }
                
                // The web method is chosen by exact runtime type of DADOS, so an instance of a
                // subclass of a request type matches no branch. The same Homologacao test used
                // above decides which client makes the call.
                if (DADOS.GetType() == typeof(EnviarLoteRpsEnvio))
                {
                    if (modoOperacao == TipoModoOperacao.Homologacao)
                        retorno = wsHomo.RecepcionarLoteRps(cabecalho, sDados);
                    else
                        retorno = ws.RecepcionarLoteRps(cabecalho, sDados);
                }
                else
                    if (DADOS.GetType() == typeof(GerarNfseEnvio))
                    {
                        if (modoOperacao == TipoModoOperacao.Homologacao)
                            retorno = wsHomo.GerarNfse(cabecalho, sDados);
                        else
                            retorno = ws.GerarNfse(cabecalho, sDados);
                    }
                    else
                        if (DADOS.GetType() == typeof(ConsultarSituacaoLoteRpsEnvio))
                        {
                            if (modoOperacao == TipoModoOperacao.Homologacao)
                                retorno = wsHomo.ConsultarSituacaoLoteRps(cabecalho, sDados);
                            else
                                retorno = ws.ConsultarSituacaoLoteRps(cabecalho, sDados);
                        }
                        else
                            if (DADOS.GetType() == typeof(ConsultarNfseRpsEnvio))
                            {
                                if (modoOperacao == TipoModoOperacao.Homologacao)
                                    retorno = wsHomo.ConsultarNfsePorRps(cabecalho, sDados);
                                else
                                    retorno = ws.ConsultarNfsePorRps(cabecalho, sDados);
                            }
                            else
                                if (DADOS.GetType() == typeof(ConsultarNfseEnvio))
                                {
                                    if (modoOperacao == TipoModoOperacao.Homologacao)
                                        retorno = wsHomo.ConsultarNfse(cabecalho, sDados);
                                    else
                                        retorno = ws.ConsultarNfse(cabecalho, sDados);
                                }
                                else
                                    if (DADOS.GetType() == typeof(ConsultarLoteRpsEnvio))
                                    {
                                        if (modoOperacao == TipoModoOperacao.Homologacao)
                                            retorno = wsHomo.ConsultarLoteRps(cabecalho, sDados);
                                        else
                                            retorno = ws.ConsultarLoteRps(cabecalho, sDados);
                                    }
                                    else
                                        if (DADOS.GetType() == typeof(CancelarNfseEnvio))
                                        {
                                            if (modoOperacao == TipoModoOperacao.Homologacao)
                                                retorno = wsHomo.CancelarNfse(cabecalho, sDados);
                                            else
                                                retorno = ws.CancelarNfse(cabecalho, sDados);
                                        }
                                        else
                                        {
                                            // This is reached for any request type not listed
                                            // above: no web method is called and the reply is an
                                            // empty string.
                                            retorno = string.Empty;
                                        }
                
                // After the call, both clients are disposed and Reset releases the certificate's
                // resources before the reply is returned.
                wsHomo.Dispose();
                ws.Dispose();
                cert.Reset();
                return retorno;

            }
            catch (Exception ex)
            {
                wsHomo = null;
                ws = null;
                cert = null;

                // Failures inside the try are rethrown as a new Exception that carries the
                // original message after a fixed prefix. Callers therefore see one exception type
                // for certificate, proxy and web-service errors alike.
                throw new Exception("Erro ao executar Serviço : " + ex.Message);
            }
             
        }



    }
}
