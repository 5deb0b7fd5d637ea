using System;
using System.Security.Cryptography.X509Certificates;

namespace QUAVIREX.NFSe.Business
{
    /// <summary>
    /// Busca do certificado digital usado na assinatura dos XML e na conexão com o web service.
    /// </summary>
    public static class Certificado
    {
        /// <summary>
        /// Procura no repositório "My" (LocalMachine quando usaWService, senão CurrentUser) o
        /// certificado cujo Subject contém nome (sem diferenciar maiúsculas). Entre os que
        /// conferem, prefere o primeiro com chave privada; sem nenhum com chave, devolve o primeiro
        /// que confere. Nome vazio devolve o primeiro certificado com chave privada. Lança
        /// Exception quando nenhum certificado serve.
        /// </summary>
        public static X509Certificate2 BuscaNome(string nome, bool usaWService)
        {
            StoreLocation local = usaWService ? StoreLocation.LocalMachine : StoreLocation.CurrentUser;
            X509Store store = new X509Store("My", local);
            X509Certificate2 achado = null;
            try
            {
                store.Open(OpenFlags.ReadOnly);
                foreach (X509Certificate2 cert in store.Certificates)
                {
                    if (string.IsNullOrEmpty(nome))
                    {
                        if (cert.HasPrivateKey)
                        {
                            achado = cert;
                            break;
                        }
                    }
                    else if (cert.Subject.IndexOf(nome, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        if (cert.HasPrivateKey)
                        {
                            achado = cert;
                            break;
                        }
                        if (achado == null)
                            achado = cert;
                    }
                }
            }
            finally
            {
                store.Close();
            }

            if (achado == null)
            {
                if (string.IsNullOrEmpty(nome))
                    throw new Exception("Nenhum certificado com chave privada encontrado no repositório " + local + "\\My.");
                throw new Exception("Certificado \"" + nome + "\" não encontrado no repositório " + local + "\\My.");
            }
            return achado;
        }
    }
}
