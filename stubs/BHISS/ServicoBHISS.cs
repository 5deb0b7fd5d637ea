// As operações do BHISS substituto (ver ServidorBHISS.cs): cada uma lê o nfseDadosMsg com as
// classes de esquema da biblioteca e devolve o XML de resposta (outputXML).
// Códigos de mensagem (no estilo ABRASF) usados aqui:
//   E160 XML fora do esquema        E161 assinatura ausente      E162 assinatura inválida
//   E163 QuantidadeRps não confere  E10  RPS já informado        E164 CNPJ do RPS difere do lote
//   E165 RPS substituído sem NFS-e válida                        E86  protocolo inexistente
//   E78  NFS-e inexistente          E79  NFS-e já cancelada

using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using QUAVIREX.NFSe.Business;
using QUAVIREX.NFSe.SchemasXML;

namespace QUAVIREX.NFSe.BHISS
{
    /// <summary>
    /// Answers the seven BHISS operations from process memory. Executa picks the operation by name
    /// under one lock. Each operation deserializes nfseDadosMsg into the library's schema classes,
    /// and the response object is serialized back to XML; any exception becomes an E160 refusal
    /// carrying the innermost message. A lot is checked for its XML-DSig signature and
    /// QuantidadeRps, then each RPS is checked for CNPJ, duplicates and substitution, and a lot
    /// with even one bad RPS issues no NFS-e. Unlike the real service, nothing outlives this
    /// object: note numbers and protocols restart from one with each instance, and a lot is
    /// processed as soon as it is received, so a query never finds it still waiting.
    /// </summary>
    class ServicoBHISS
    {
        class Nota
        {
            public string Cnpj;
            public tcCompNfse Comp;
        }

        class LoteRecebido
        {
            public string Cnpj;
            public string NumeroLote;
            public List<Nota> Notas = new List<Nota>();
            public List<tcMensagemRetornoLote> Erros = new List<tcMensagemRetornoLote>();
        }

        static readonly string[] Operacoes = { "RecepcionarLoteRps", "GerarNfse", "ConsultarSituacaoLoteRps",
            "ConsultarNfsePorRps", "ConsultarNfse", "ConsultarLoteRps", "CancelarNfse" };

        private readonly object trava = new object();
        private readonly Random sorteio = new Random();
        private long ultimaNota, ultimoProtocolo;
        private readonly Dictionary<string, Nota> notasPorRps = new Dictionary<string, Nota>();
        private readonly Dictionary<string, Nota> notasPorNumero = new Dictionary<string, Nota>();
        private readonly Dictionary<string, LoteRecebido> lotes = new Dictionary<string, LoteRecebido>();

        public static bool Conhece(string operacao)
        {
            return Array.IndexOf(Operacoes, operacao) >= 0;
        }

        /// <summary>Executa a operação e devolve o XML de resposta.</summary>
        public string Executa(string operacao, string dados)
        {
            object resposta;
            lock (trava)
            {
                try
                {
                    switch (operacao)
                    {
                        case "RecepcionarLoteRps": resposta = RecepcionarLoteRps(dados); break;
                        case "GerarNfse": resposta = GerarNfse(dados); break;
                        case "ConsultarSituacaoLoteRps": resposta = ConsultarSituacaoLoteRps(dados); break;
                        case "ConsultarLoteRps": resposta = ConsultarLoteRps(dados); break;
                        case "ConsultarNfsePorRps": resposta = ConsultarNfsePorRps(dados); break;
                        case "ConsultarNfse": resposta = ConsultarNfse(dados); break;
                        default: resposta = CancelarNfse(dados); break;
                    }
                }
                catch (Exception ex)
                {
                    while (ex.InnerException != null)
                        ex = ex.InnerException;
                    resposta = Recusa(operacao, "E160", "Arquivo em desacordo com o XML Schema: " + ex.Message,
                        "Envie o XML conforme o esquema ABRASF 1.00.");
                }
            }
            return NFSeServicos.GetXML(resposta);
        }

        #region -- Operações

        private object RecepcionarLoteRps(string dados)
        {
            EnviarLoteRpsEnvio envio = (EnviarLoteRpsEnvio)NFSeServicos.CarregaXML_STR(dados, typeof(EnviarLoteRpsEnvio));
            tcLoteRps lote = envio.LoteRps;
            object recusa = ConfereLote("RecepcionarLoteRps", dados, lote.QuantidadeRps, lote.ListaRps);
            if (recusa != null)
                return recusa;

            LoteRecebido recebido = Processa(lote.Cnpj, lote.NumeroLote, lote.ListaRps);
            EnviarLoteRpsResposta resposta = new EnviarLoteRpsResposta();
            resposta.Items = new object[] { lote.NumeroLote, Agora(), NovoProtocolo(recebido) };
            resposta.ItemsElementName = new ItemsChoiceType3[] { ItemsChoiceType3.NumeroLote, ItemsChoiceType3.DataRecebimento, ItemsChoiceType3.Protocolo };
            return resposta;
        }

        private object GerarNfse(string dados)
        {
            GerarNfseEnvio envio = (GerarNfseEnvio)NFSeServicos.CarregaXML_STR(dados, typeof(GerarNfseEnvio));
            tcLoteRps3 lote = envio.LoteRps;
            object recusa = ConfereLote("GerarNfse", dados, lote.QuantidadeRps, lote.ListaRps);
            if (recusa != null)
                return recusa;

            LoteRecebido recebido = Processa(lote.Cnpj, lote.NumeroLote, lote.ListaRps);
            GerarNfseResposta resposta = new GerarNfseResposta();
            resposta.NumeroLote = lote.NumeroLote;
            resposta.DataRecebimento = Agora();
            resposta.DataRecebimentoSpecified = true;
            resposta.Protocolo = NovoProtocolo(recebido);
            if (recebido.Erros.Count > 0)
            {
                ListaMensagemRetornoLote erros = new ListaMensagemRetornoLote();
                erros.MensagemRetorno = recebido.Erros.ToArray();
                resposta.Item = erros;
            }
            else
            {
                GerarNfseRespostaListaNfse lista = new GerarNfseRespostaListaNfse();
                lista.CompNfse = recebido.Notas.ConvertAll(n => n.Comp).ToArray();
                resposta.Item = lista;
            }
            return resposta;
        }

        private object ConsultarSituacaoLoteRps(string dados)
        {
            ConsultarSituacaoLoteRpsEnvio envio = (ConsultarSituacaoLoteRpsEnvio)NFSeServicos.CarregaXML_STR(dados, typeof(ConsultarSituacaoLoteRpsEnvio));
            LoteRecebido lote = BuscaLote(envio.Prestador, envio.Protocolo);
            ConsultarSituacaoLoteRpsResposta resposta = new ConsultarSituacaoLoteRpsResposta();
            // 1 não recebido, 3 processado com erro, 4 processado com sucesso (o lote é
            // processado ao ser recebido, então 2, não processado, não acontece).
            if (lote == null)
                resposta.Items = new object[] { (sbyte)1 };
            else
                resposta.Items = new object[] { lote.NumeroLote, (sbyte)(lote.Erros.Count > 0 ? 3 : 4) };
            return resposta;
        }

        private object ConsultarLoteRps(string dados)
        {
            ConsultarLoteRpsEnvio envio = (ConsultarLoteRpsEnvio)NFSeServicos.CarregaXML_STR(dados, typeof(ConsultarLoteRpsEnvio));
            LoteRecebido lote = BuscaLote(envio.Prestador, envio.Protocolo);
            if (lote == null)
                return Recusa("ConsultarLoteRps", "E86", "Número do protocolo de recebimento inexistente para o prestador.",
                    "Informe o protocolo devolvido no envio do lote.");

            ConsultarLoteRpsResposta resposta = new ConsultarLoteRpsResposta();
            if (lote.Erros.Count > 0)
            {
                ListaMensagemRetornoLote erros = new ListaMensagemRetornoLote();
                erros.MensagemRetorno = lote.Erros.ToArray();
                resposta.Item = erros;
            }
            else
            {
                ConsultarLoteRpsRespostaListaNfse lista = new ConsultarLoteRpsRespostaListaNfse();
                lista.CompNfse = lote.Notas.ConvertAll(n => n.Comp).ToArray();
                resposta.Item = lista;
            }
            return resposta;
        }

        private object ConsultarNfsePorRps(string dados)
        {
            ConsultarNfseRpsEnvio envio = (ConsultarNfseRpsEnvio)NFSeServicos.CarregaXML_STR(dados, typeof(ConsultarNfseRpsEnvio));
            Nota nota;
            if (!notasPorRps.TryGetValue(ChaveRps(envio.Prestador.Cnpj, envio.IdentificacaoRps), out nota))
                return Recusa("ConsultarNfsePorRps", "E78", "Não existe NFS-e emitida para o RPS informado.",
                    "Confira a identificação do RPS e o CNPJ do prestador.");
            ConsultarNfseRpsResposta resposta = new ConsultarNfseRpsResposta();
            resposta.Item = nota.Comp;
            return resposta;
        }

        private object ConsultarNfse(string dados)
        {
            ConsultarNfseEnvio envio = (ConsultarNfseEnvio)NFSeServicos.CarregaXML_STR(dados, typeof(ConsultarNfseEnvio));
            Nota nota = BuscaNota(envio.Prestador.Cnpj, envio.NumeroNfse);
            if (nota == null)
                return Recusa("ConsultarNfse", "E78", "NFS-e inexistente para o prestador.",
                    "Confira o número da NFS-e e o CNPJ do prestador.");
            ConsultarNfseRespostaListaNfse lista = new ConsultarNfseRespostaListaNfse();
            lista.CompNfse = nota.Comp;
            ConsultarNfseResposta resposta = new ConsultarNfseResposta();
            resposta.Item = lista;
            return resposta;
        }

        private object CancelarNfse(string dados)
        {
            CancelarNfseEnvio envio = (CancelarNfseEnvio)NFSeServicos.CarregaXML_STR(dados, typeof(CancelarNfseEnvio));
            string erroAssinatura = ConfereAssinatura(dados, "Pedido", "InfPedidoCancelamento");
            if (erroAssinatura != null)
                return Recusa("CancelarNfse", erroAssinatura == "ausente" ? "E161" : "E162",
                    "Assinatura do pedido de cancelamento " + erroAssinatura + ".",
                    "Assine InfPedidoCancelamento com o certificado do prestador.");

            tcIdentificacaoNfse id = envio.Pedido.InfPedidoCancelamento.IdentificacaoNfse;
            Nota nota = BuscaNota(id.Cnpj, id.Numero);
            if (nota == null)
                return Recusa("CancelarNfse", "E78", "NFS-e inexistente para o prestador.",
                    "Confira o número da NFS-e e o CNPJ do prestador.");
            if (nota.Comp.NfseCancelamento != null)
                return Recusa("CancelarNfse", "E79", "Essa NFS-e já está cancelada.", null);

            tcCancelamentoNfse cancelamento = new tcCancelamentoNfse();
            cancelamento.versao = "1.00";
            cancelamento.Confirmacao = new tcConfirmacaoCancelamento();
            cancelamento.Confirmacao.Id = "cancelamento" + nota.Comp.Nfse.InfNfse.Numero;
            cancelamento.Confirmacao.Pedido = envio.Pedido;
            cancelamento.Confirmacao.DataHoraCancelamento = Agora();
            nota.Comp.NfseCancelamento = cancelamento;

            CancelarNfseResposta resposta = new CancelarNfseResposta();
            resposta.Item = cancelamento;
            return resposta;
        }

        #endregion

        #region -- Lote: conferência e processamento

        /// <summary>Assinatura do lote e QuantidadeRps; devolve a recusa ou null.</summary>
        private object ConfereLote(string operacao, string dados, int quantidade, tcRps[] lista)
        {
            string erroAssinatura = ConfereAssinatura(dados, null, "LoteRps");
            if (erroAssinatura != null)
                return Recusa(operacao, erroAssinatura == "ausente" ? "E161" : "E162",
                    "Assinatura do lote " + erroAssinatura + ".", "Assine LoteRps com o certificado do prestador.");
            int total = lista == null ? 0 : lista.Length;
            if (quantidade != total)
                return Recusa(operacao, "E163", "QuantidadeRps (" + quantidade + ") não confere com os RPS do lote (" + total + ").",
                    "Informe em QuantidadeRps o número de RPS de ListaRps.");
            return null;
        }

        /// <summary>
        /// Confere todos os RPS e, só se nenhum tiver erro, emite uma NFS-e para cada um (um lote
        /// com erro não gera nota, como na ABRASF).
        /// </summary>
        private LoteRecebido Processa(string cnpjLote, string numeroLote, tcRps[] lista)
        {
            LoteRecebido lote = new LoteRecebido();
            lote.Cnpj = cnpjLote;
            lote.NumeroLote = numeroLote;

            HashSet<string> doLote = new HashSet<string>();
            foreach (tcRps rps in lista)
            {
                tcInfRps inf = rps.InfRps;
                string cnpj = inf.Prestador.Cnpj;
                string chave = ChaveRps(cnpj, inf.IdentificacaoRps);
                Nota substituida;
                if (cnpj != cnpjLote)
                    ErroRps(lote, inf, "E164", "CNPJ do prestador do RPS difere do CNPJ do lote.");
                else if (notasPorRps.ContainsKey(chave) || !doLote.Add(chave))
                    ErroRps(lote, inf, "E10", "RPS já informado.");
                else if (inf.RpsSubstituido != null &&
                         (!notasPorRps.TryGetValue(ChaveRps(cnpj, inf.RpsSubstituido), out substituida) ||
                          substituida.Comp.NfseCancelamento != null || substituida.Comp.NfseSubstituicao != null))
                    ErroRps(lote, inf, "E165", "RPS substituído sem NFS-e emitida, ou com NFS-e cancelada ou já substituída.");
            }
            if (lote.Erros.Count > 0)
                return lote;

            foreach (tcRps rps in lista)
            {
                Nota nota = Emite(rps.InfRps);
                lote.Notas.Add(nota);
                if (rps.InfRps.RpsSubstituido != null)
                {
                    Nota antiga = notasPorRps[ChaveRps(nota.Cnpj, rps.InfRps.RpsSubstituido)];
                    nota.Comp.Nfse.InfNfse.NfseSubstituida = antiga.Comp.Nfse.InfNfse.Numero;
                    antiga.Comp.NfseSubstituicao = new tcSubstituicaoNfse();
                    antiga.Comp.NfseSubstituicao.versao = "1.00";
                    antiga.Comp.NfseSubstituicao.SubstituicaoNfse = new tcInfSubstituicaoNfse();
                    antiga.Comp.NfseSubstituicao.SubstituicaoNfse.Id = "substituicao" + antiga.Comp.Nfse.InfNfse.Numero;
                    antiga.Comp.NfseSubstituicao.SubstituicaoNfse.NfseSubstituidora = nota.Comp.Nfse.InfNfse.Numero;
                }
            }
            return lote;
        }

        /// <summary>A NFS-e de um RPS: os dados do RPS como InfNfse da ABRASF.</summary>
        private Nota Emite(tcInfRps rps)
        {
            DateTime agora = Agora();
            ultimaNota++;
            string numero = agora.Year.ToString() + ultimaNota.ToString("D11");

            tcInfNfse inf = new tcInfNfse();
            inf.Id = "nfse" + numero;
            inf.Numero = numero;
            inf.CodigoVerificacao = CodigoVerificacao();
            inf.DataEmissao = agora;
            inf.IdentificacaoRps = rps.IdentificacaoRps;
            inf.DataEmissaoRps = rps.DataEmissao.Date;
            inf.DataEmissaoRpsSpecified = true;
            inf.NaturezaOperacao = rps.NaturezaOperacao;
            inf.RegimeEspecialTributacao = rps.RegimeEspecialTributacao;
            inf.RegimeEspecialTributacaoSpecified = rps.RegimeEspecialTributacaoSpecified;
            inf.OptanteSimplesNacional = rps.OptanteSimplesNacional;
            inf.IncentivadorCultural = rps.IncentivadorCultural;
            inf.Competencia = rps.DataEmissao;
            inf.Servico = rps.Servico;
            CalculaValores(inf.Servico.Valores);

            // O substituto não tem o cadastro do prestador: só o que o RPS identifica.
            inf.PrestadorServico = new tcDadosPrestador();
            inf.PrestadorServico.IdentificacaoPrestador = rps.Prestador;
            inf.PrestadorServico.RazaoSocial = "PRESTADOR " + rps.Prestador.Cnpj;
            inf.PrestadorServico.Endereco = new tcEndereco();
            inf.PrestadorServico.Endereco.CodigoMunicipio = 3106200;
            inf.PrestadorServico.Endereco.CodigoMunicipioSpecified = true;
            inf.PrestadorServico.Endereco.Uf = "MG";

            inf.TomadorServico = rps.Tomador;
            inf.IntermediarioServico = rps.IntermediarioServico;
            inf.ConstrucaoCivil = rps.ConstrucaoCivil;
            inf.OrgaoGerador = new tcIdentificacaoOrgaoGerador();
            inf.OrgaoGerador.CodigoMunicipio = 3106200;
            inf.OrgaoGerador.Uf = "MG";

            Nota nota = new Nota();
            nota.Cnpj = rps.Prestador.Cnpj;
            nota.Comp = new tcCompNfse();
            nota.Comp.Nfse = new tcNfse();
            nota.Comp.Nfse.versao = "1.00";
            nota.Comp.Nfse.InfNfse = inf;
            notasPorRps[ChaveRps(nota.Cnpj, rps.IdentificacaoRps)] = nota;
            notasPorNumero[numero] = nota;
            return nota;
        }

        /// <summary>Base de cálculo, ISS e valor líquido, quando o RPS não os traz.</summary>
        private static void CalculaValores(tcValores v)
        {
            if (v == null)
                return;
            if (!v.BaseCalculoSpecified)
            {
                v.BaseCalculo = v.ValorServicos - v.ValorDeducoes - v.DescontoIncondicionado;
                v.BaseCalculoSpecified = true;
            }
            if (!v.ValorIssSpecified && v.AliquotaSpecified)
            {
                v.ValorIss = Math.Round(v.BaseCalculo * v.Aliquota, 2);
                v.ValorIssSpecified = true;
            }
            if (!v.ValorLiquidoNfseSpecified)
            {
                v.ValorLiquidoNfse = v.ValorServicos - v.ValorPis - v.ValorCofins - v.ValorInss - v.ValorIr - v.ValorCsll
                    - v.OutrasRetencoes - (v.IssRetido == 1 ? v.ValorIss : 0) - v.DescontoIncondicionado - v.DescontoCondicionado;
                v.ValorLiquidoNfseSpecified = true;
            }
        }

        private static void ErroRps(LoteRecebido lote, tcInfRps inf, string codigo, string mensagem)
        {
            tcMensagemRetornoLote erro = new tcMensagemRetornoLote();
            erro.IdentificacaoRps = inf.IdentificacaoRps;
            erro.Codigo = codigo;
            erro.Mensagem = mensagem;
            lote.Erros.Add(erro);
        }

        private string NovoProtocolo(LoteRecebido lote)
        {
            ultimoProtocolo++;
            string protocolo = Agora().ToString("yyyyMMdd") + ultimoProtocolo.ToString("D10");
            lotes[protocolo] = lote;
            return protocolo;
        }

        #endregion

        #region -- Apoio

        /// <summary>
        /// Confere a assinatura que segue o elemento tagAssinada dentro de pai (null: a raiz), no
        /// XML recebido tal como veio, com o certificado do KeyInfo. Devolve null quando confere,
        /// "ausente" ou "inválida".
        /// </summary>
        private static string ConfereAssinatura(string dados, string pai, string tagAssinada)
        {
            XmlDocument doc = new XmlDocument();
            doc.PreserveWhitespace = true;
            doc.LoadXml(dados);
            XmlElement elementoPai = pai == null ? doc.DocumentElement : (XmlElement)doc.GetElementsByTagName(pai, "*")[0];
            XmlElement assinado = null, assinatura = null;
            if (elementoPai != null)
            {
                foreach (XmlNode no in elementoPai.ChildNodes)
                {
                    if (no.LocalName == tagAssinada)
                        assinado = (XmlElement)no;
                    else if (no.LocalName == "Signature" && no.NamespaceURI == SignedXml.XmlDsigNamespaceUrl)
                        assinatura = (XmlElement)no;
                }
            }
            if (assinado == null || assinatura == null)
                return "ausente";
            try
            {
                SignedXml signedXml = new SignedXml(doc);
                signedXml.LoadXml(assinatura);
                if (signedXml.SignedInfo.References.Count != 1 ||
                    ((Reference)signedXml.SignedInfo.References[0]).Uri != "#" + assinado.GetAttribute("Id"))
                    return "inválida";
                foreach (KeyInfoClause clausula in signedXml.KeyInfo)
                {
                    KeyInfoX509Data x509 = clausula as KeyInfoX509Data;
                    if (x509 != null && x509.Certificates != null && x509.Certificates.Count > 0)
                        return signedXml.CheckSignature((X509Certificate2)x509.Certificates[0], true) ? null : "inválida";
                }
            }
            catch (Exception)
            {
            }
            return "inválida";
        }

        private LoteRecebido BuscaLote(tcIdentificacaoPrestador prestador, string protocolo)
        {
            LoteRecebido lote;
            if (protocolo != null && lotes.TryGetValue(protocolo, out lote) && prestador != null && lote.Cnpj == prestador.Cnpj)
                return lote;
            return null;
        }

        private Nota BuscaNota(string cnpj, string numero)
        {
            Nota nota;
            if (numero != null && notasPorNumero.TryGetValue(numero, out nota) && nota.Cnpj == cnpj)
                return nota;
            return null;
        }

        private static string ChaveRps(string cnpj, tcIdentificacaoRps id)
        {
            return cnpj + "|" + (id.Numero ?? "").TrimStart('0') + "|" + (id.Serie ?? "").Trim() + "|" + id.Tipo;
        }

        private string CodigoVerificacao()
        {
            const string letras = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            char[] codigo = new char[8];
            for (int i = 0; i < codigo.Length; i++)
                codigo[i] = letras[sorteio.Next(letras.Length)];
            return new string(codigo);
        }

        /// <summary>Agora, sem frações de segundo nem fuso (como o XML das datas ABRASF).</summary>
        private static DateTime Agora()
        {
            DateTime d = DateTime.Now;
            return new DateTime(d.Year, d.Month, d.Day, d.Hour, d.Minute, d.Second, DateTimeKind.Unspecified);
        }

        private static object Recusa(string operacao, string codigo, string mensagem, string correcao)
        {
            tcMensagemRetorno m = new tcMensagemRetorno();
            m.Codigo = codigo;
            m.Mensagem = mensagem;
            m.Correcao = correcao;
            ListaMensagemRetorno lista = new ListaMensagemRetorno();
            lista.MensagemRetorno = new tcMensagemRetorno[] { m };

            switch (operacao)
            {
                case "RecepcionarLoteRps":
                    EnviarLoteRpsResposta r1 = new EnviarLoteRpsResposta();
                    r1.Items = new object[] { lista };
                    r1.ItemsElementName = new ItemsChoiceType3[] { ItemsChoiceType3.ListaMensagemRetorno };
                    return r1;
                case "GerarNfse":
                    GerarNfseResposta r2 = new GerarNfseResposta();
                    r2.Item = lista;
                    return r2;
                case "ConsultarSituacaoLoteRps":
                    ConsultarSituacaoLoteRpsResposta r3 = new ConsultarSituacaoLoteRpsResposta();
                    r3.Items = new object[] { lista };
                    return r3;
                case "ConsultarLoteRps":
                    ConsultarLoteRpsResposta r4 = new ConsultarLoteRpsResposta();
                    r4.Item = lista;
                    return r4;
                case "ConsultarNfsePorRps":
                    ConsultarNfseRpsResposta r5 = new ConsultarNfseRpsResposta();
                    r5.Item = lista;
                    return r5;
                case "ConsultarNfse":
                    ConsultarNfseResposta r6 = new ConsultarNfseResposta();
                    r6.Item = lista;
                    return r6;
                default:
                    CancelarNfseResposta r7 = new CancelarNfseResposta();
                    r7.Item = lista;
                    return r7;
            }
        }

        #endregion
    }
}
