// Proxies de web reference do web service BHISS (NFS-e de Belo Horizonte, ABRASF 1.00), no
// estilo das classes geradas pelo wsdl.exe: bhissdigital (produção) e bhisshomologa
// (homologação; deriva da de produção e só muda a Url). A Url vem de Properties.Settings.
//
// Formato no fio: SOAP 1.1, document/literal wrapped, namespace "http://ws.bhiss.pbh.gov.br".
// Para cada operação Op (RecepcionarLoteRps, GerarNfse, ConsultarSituacaoLoteRps,
// ConsultarNfsePorRps, ConsultarNfse, ConsultarLoteRps, CancelarNfse):
//   POST na Url, cabeçalhos Content-Type: text/xml; charset=utf-8,
//   SOAPAction: "http://ws.bhiss.pbh.gov.br/Op" (com aspas) e Expect: 100-continue.
//   Requisição (numa linha só, aqui quebrada para leitura):
//     <?xml version="1.0" encoding="utf-8"?>
//     <soap:Envelope xmlns:soap="http://schemas.xmlsoap.org/soap/envelope/"
//         xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" xmlns:xsd="http://www.w3.org/2001/XMLSchema">
//       <soap:Body>
//         <OpRequest xmlns="http://ws.bhiss.pbh.gov.br">
//           <nfseCabecMsg xmlns="">(XML do cabeçalho, como texto escapado)</nfseCabecMsg>
//           <nfseDadosMsg xmlns="">(XML dos dados, como texto escapado)</nfseDadosMsg>
//         </OpRequest>
//       </soap:Body>
//     </soap:Envelope>
//   Resposta esperada (HTTP 200, text/xml; o prefixo do elemento OpResponse é livre):
//     <soap:Envelope xmlns:soap="http://schemas.xmlsoap.org/soap/envelope/">
//       <soap:Body>
//         <ns:OpResponse xmlns:ns="http://ws.bhiss.pbh.gov.br">
//           <outputXML>(XML de retorno, como texto escapado)</outputXML>
//         </ns:OpResponse>
//       </soap:Body>
//     </soap:Envelope>
// Os elementos filhos (nfseCabecMsg, nfseDadosMsg, outputXML) não têm namespace (unqualified):
// um outputXML no namespace do serviço não é reconhecido e a chamada devolve null.
// Um soap:Fault na resposta (HTTP 500) vira SoapException na chamada.

namespace QUAVIREX.NFSe.Business.br.gov.pbh.bhissdigital
{
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Web.Services;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "NfseWSServiceSoapBinding", Namespace = "http://ws.bhiss.pbh.gov.br")]
    public class NfseWSService : SoapHttpClientProtocol
    {
        public NfseWSService()
        {
            this.Url = global::QUAVIREX.NFSe.Business.Properties.Settings.Default.QUAVIREX_NFSe_Business_br_gov_pbh_bhissdigital_NfseWSService;
        }

        [SoapDocumentMethod("http://ws.bhiss.pbh.gov.br/RecepcionarLoteRps", RequestElementName = "RecepcionarLoteRpsRequest", RequestNamespace = "http://ws.bhiss.pbh.gov.br", ResponseElementName = "RecepcionarLoteRpsResponse", ResponseNamespace = "http://ws.bhiss.pbh.gov.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string RecepcionarLoteRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            object[] results = this.Invoke("RecepcionarLoteRps", new object[] { nfseCabecMsg, nfseDadosMsg });
            return ((string)(results[0]));
        }

        [SoapDocumentMethod("http://ws.bhiss.pbh.gov.br/GerarNfse", RequestElementName = "GerarNfseRequest", RequestNamespace = "http://ws.bhiss.pbh.gov.br", ResponseElementName = "GerarNfseResponse", ResponseNamespace = "http://ws.bhiss.pbh.gov.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string GerarNfse([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            object[] results = this.Invoke("GerarNfse", new object[] { nfseCabecMsg, nfseDadosMsg });
            return ((string)(results[0]));
        }

        [SoapDocumentMethod("http://ws.bhiss.pbh.gov.br/ConsultarSituacaoLoteRps", RequestElementName = "ConsultarSituacaoLoteRpsRequest", RequestNamespace = "http://ws.bhiss.pbh.gov.br", ResponseElementName = "ConsultarSituacaoLoteRpsResponse", ResponseNamespace = "http://ws.bhiss.pbh.gov.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarSituacaoLoteRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            object[] results = this.Invoke("ConsultarSituacaoLoteRps", new object[] { nfseCabecMsg, nfseDadosMsg });
            return ((string)(results[0]));
        }

        [SoapDocumentMethod("http://ws.bhiss.pbh.gov.br/ConsultarNfsePorRps", RequestElementName = "ConsultarNfsePorRpsRequest", RequestNamespace = "http://ws.bhiss.pbh.gov.br", ResponseElementName = "ConsultarNfsePorRpsResponse", ResponseNamespace = "http://ws.bhiss.pbh.gov.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarNfsePorRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            object[] results = this.Invoke("ConsultarNfsePorRps", new object[] { nfseCabecMsg, nfseDadosMsg });
            return ((string)(results[0]));
        }

        [SoapDocumentMethod("http://ws.bhiss.pbh.gov.br/ConsultarNfse", RequestElementName = "ConsultarNfseRequest", RequestNamespace = "http://ws.bhiss.pbh.gov.br", ResponseElementName = "ConsultarNfseResponse", ResponseNamespace = "http://ws.bhiss.pbh.gov.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarNfse([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            object[] results = this.Invoke("ConsultarNfse", new object[] { nfseCabecMsg, nfseDadosMsg });
            return ((string)(results[0]));
        }

        [SoapDocumentMethod("http://ws.bhiss.pbh.gov.br/ConsultarLoteRps", RequestElementName = "ConsultarLoteRpsRequest", RequestNamespace = "http://ws.bhiss.pbh.gov.br", ResponseElementName = "ConsultarLoteRpsResponse", ResponseNamespace = "http://ws.bhiss.pbh.gov.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string ConsultarLoteRps([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            object[] results = this.Invoke("ConsultarLoteRps", new object[] { nfseCabecMsg, nfseDadosMsg });
            return ((string)(results[0]));
        }

        [SoapDocumentMethod("http://ws.bhiss.pbh.gov.br/CancelarNfse", RequestElementName = "CancelarNfseRequest", RequestNamespace = "http://ws.bhiss.pbh.gov.br", ResponseElementName = "CancelarNfseResponse", ResponseNamespace = "http://ws.bhiss.pbh.gov.br", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("outputXML", Form = XmlSchemaForm.Unqualified)]
        public string CancelarNfse([XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseCabecMsg, [XmlElement(Form = XmlSchemaForm.Unqualified)] string nfseDadosMsg)
        {
            object[] results = this.Invoke("CancelarNfse", new object[] { nfseCabecMsg, nfseDadosMsg });
            return ((string)(results[0]));
        }
    }
}

namespace QUAVIREX.NFSe.Business.br.gov.pbh.bhisshomologa
{
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Web.Services;

    /// <summary>
    /// O mesmo serviço, no endereço de homologação.
    /// </summary>
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "NfseWSServiceSoapBinding", Namespace = "http://ws.bhiss.pbh.gov.br")]
    public class NfseWSService : global::QUAVIREX.NFSe.Business.br.gov.pbh.bhissdigital.NfseWSService
    {
        public NfseWSService()
        {
            this.Url = global::QUAVIREX.NFSe.Business.Properties.Settings.Default.QUAVIREX_NFSe_Business_br_gov_pbh_bhisshomologa_NfseWSService;
        }
    }
}
