using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace QUAVIREX.NFSe.Business
{
    /// <summary>
    /// Assinatura digital XML-DSig envelopada (ABRASF 1.00): RSA-SHA1, digest SHA1, transforms
    /// enveloped-signature e C14N, KeyInfo com o certificado X509. A referência é "#" + o atributo
    /// Id do elemento da tag, e o elemento Signature é inserido no pai desse elemento, logo depois
    /// dele (Rps: InfRps, Signature; EnviarLoteRpsEnvio: LoteRps, Signature; Pedido:
    /// InfPedidoCancelamento, Signature).
    /// O XML é lido sem preservar espaços em branco entre elementos, de modo que o XML assinado sai
    /// compacto e a assinatura continua válida se ele for relido com ou sem PreserveWhitespace.
    /// Códigos de retorno (TipoCodigoSituacaoRPS): 0 assinado, 1 problema ao acessar o certificado
    /// (sem chave privada ou chave inacessível), 2 problema no certificado (nulo ou chave não RSA),
    /// 3 XML mal formado, 4 tag inexistente, 5 tag não única, 6 elemento da tag sem atributo Id,
    /// 7 erro ao calcular ou inserir a assinatura.
    /// </summary>
    public class AssinaturaDigital
    {
        private string xmlStringAssinado;

        /// <summary>
        /// XML assinado da última chamada de Assinar que devolveu 0; null nos outros casos.
        /// </summary>
        public string XMLStringAssinado
        {
            get { return xmlStringAssinado; }
        }

        public int Assinar(string xml, string tag, X509Certificate2 cert)
        {
            xmlStringAssinado = null;

            if (cert == null)
                return (int)TipoCodigoSituacaoRPS.ProblemaCertificado;

            RSA chave;
            try
            {
                if (!cert.HasPrivateKey)
                    return (int)TipoCodigoSituacaoRPS.ProblemaAcessoCertificado;
                chave = cert.GetRSAPrivateKey();
            }
            catch (Exception)
            {
                return (int)TipoCodigoSituacaoRPS.ProblemaAcessoCertificado;
            }
            if (chave == null)
                return (int)TipoCodigoSituacaoRPS.ProblemaCertificado;

            XmlDocument doc = new XmlDocument();
            doc.PreserveWhitespace = false;
            try
            {
                doc.LoadXml(xml);
            }
            catch (XmlException)
            {
                return (int)TipoCodigoSituacaoRPS.XMLMalFormado;
            }

            // A tag é comparada pelo nome local, em qualquer namespace.
            XmlNodeList lista = doc.GetElementsByTagName(tag, "*");
            if (lista.Count == 0)
                return (int)TipoCodigoSituacaoRPS.TagAssinaturaInexistente;
            if (lista.Count > 1)
                return (int)TipoCodigoSituacaoRPS.TagAssinaturaNaoUnica;

            XmlElement elemento = (XmlElement)lista[0];
            string id = elemento.GetAttribute("Id");
            if (id == string.Empty)
                return (int)TipoCodigoSituacaoRPS.ErroAssinatura6;

            try
            {
                SignedXml signedXml = new SignedXmlId(doc);
                signedXml.SigningKey = chave;
                signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigC14NTransformUrl;
                signedXml.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA1Url;

                Reference referencia = new Reference("#" + id);
                referencia.DigestMethod = SignedXml.XmlDsigSHA1Url;
                referencia.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                referencia.AddTransform(new XmlDsigC14NTransform());
                signedXml.AddReference(referencia);

                KeyInfo keyInfo = new KeyInfo();
                keyInfo.AddClause(new KeyInfoX509Data(cert));
                signedXml.KeyInfo = keyInfo;

                signedXml.ComputeSignature();

                XmlElement assinatura = signedXml.GetXml();
                elemento.ParentNode.InsertAfter(doc.ImportNode(assinatura, true), elemento);
            }
            catch (Exception)
            {
                return (int)TipoCodigoSituacaoRPS.ErroAssinatura7;
            }

            xmlStringAssinado = doc.OuterXml;
            return (int)TipoCodigoSituacaoRPS.Validado;
        }
    }

    /// <summary>
    /// SignedXml que também acha o elemento de um Id que começa com dígito (o Id do lote é o CNPJ
    /// seguido do número, o do pedido de cancelamento é "1"), que o SignedXml do Mono recusa.
    /// </summary>
    public class SignedXmlId : SignedXml
    {
        public SignedXmlId(XmlDocument doc) : base(doc) { }

        public override XmlElement GetIdElement(XmlDocument document, string idValue)
        {
            XmlNodeList lista = document.SelectNodes("//*[@Id='" + idValue + "']");
            return lista.Count == 1 ? (XmlElement)lista[0] : base.GetIdElement(document, idValue);
        }
    }
}
