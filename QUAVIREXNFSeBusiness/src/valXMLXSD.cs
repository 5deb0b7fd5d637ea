using System;
using System.Xml;
using System.IO;
using System.Xml.Schema;


namespace QUAVIREX.NFSe.Business
{
    /// <summary>
    /// Classe de Validação do XML
    /// </summary>
    public class valXMLXSD
    {
        public string Resultado;

        /// <summary>
        /// Função destinada a validar o XML
        /// </summary>
        /// <param name="_xml">XML a ser validado</param>
        /// <param name="_xsd">XSD de Validação</param>
        /// <returns></returns>
        public string validaXML(string _xml, string _xsd)
        {
            // The file at _xml is opened here, outside the try block. An open failure is thrown
            // directly, without going through the close in the catch.
            XmlValidatingReader reader = new XmlValidatingReader(new XmlTextReader(new StreamReader(_xml)));
            Resultado = null;
            // Mono's validating reader finds no schema at all without a resolver, so the default
            // one stays.


            try
            {
                XmlSchemaCollection XmlSchemaCol = new XmlSchemaCollection();
                // The schema is registered under this namespace. Documents in any other namespace
                // are not validated against it.
                XmlSchemaCol.Add("http://www.abrasf.org.br/nfse.xsd", _xsd);

                reader.Schemas.Add(XmlSchemaCol);
                reader.ValidationEventHandler += new ValidationEventHandler(reader_ValidationEventHandler);
                
                // Reading to the end is what drives validation. Each error reaches the handler
                // without stopping the read.
                while (reader.Read())
                {
                   
                }

                reader.Close();
                // An empty string means no validation errors. Resultado is reset at each call, so
                // it holds only this document's errors.
                if (Resultado == null) return "";
                return Resultado;
            }
            catch (Exception e)
            {
                reader.Close();                
                throw e;
            }



        }

        private void reader_ValidationEventHandler(object sender, ValidationEventArgs e)
        {            
            //Obtem as informações do erro
            Resultado += string.Format("\rLinha:{1}" + Environment.NewLine + "\rColuna:{0}" + Environment.NewLine + "\rErro:{2}" + Environment.NewLine, e.Exception.LinePosition, e.Exception.LineNumber, e.Exception.Message);
        }

    }
}
