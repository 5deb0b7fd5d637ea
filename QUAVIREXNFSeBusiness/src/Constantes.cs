/*
 * Enumerations of status codes and settings used across the NFSe business layer, each member
 * tagged with a System.ComponentModel Description that gives its Portuguese display text. The
 * integer values matter wherever a member is stored or cast. ParametroDAL binds Parametro.timeout
 * and Parametro.modoOperacao under DbType.Int32 and rebuilds them by casting the integer it reads
 * back, so renumbering a member changes what existing rows mean.
 */
using System.ComponentModel;
using QUAVIREX.Lince;

namespace QUAVIREX.NFSe.Business
{    
    /// <summary>
    /// ParametroDAL reads the TimeOut column as an integer and casts it to Delay, so 120000 yields
    /// Lento and 80000 yields Rapido. Any other integer still casts without error and gives an
    /// unnamed member.
    /// </summary>
    public enum Delay
    {
        [Description("Timeout Lento")]
        Lento =  120000,
        [Description("Timeout Rápido")]
        Rapido = 80000 
    }

    /// <summary>
    /// RPS status codes: 0 means validation passed, 1 to 12 name validation or signing problems,
    /// 1000 and up are processing stages, and negatives are rejection or abort. Casting between
    /// this enum and TipoCodigoSituacaoLote by number only lines up for -1 and -3; Finalizado is
    /// 1001 here but 2 there.
    /// </summary>
    public enum TipoCodigoSituacaoRPS
    {
        [Description("Validação OK")]
        Validado = 0,
        [Description("Problema ao acessar certificado")]
        ProblemaAcessoCertificado = 1,
        [Description("Problemas no certificado")]
        ProblemaCertificado = 2,
        [Description("XML mal formado")]
        XMLMalFormado = 3,
        [Description("TAG de assinatura inexistente")]
        TagAssinaturaInexistente = 4,
        [Description("TAG de assinatura não é única")]
        TagAssinaturaNaoUnica = 5,
        [Description("Erro ao assinar o documento (tipo 6)")]
        ErroAssinatura6 = 6,
        [Description("Erro ao assinar o documento (tipo 7)")]
        ErroAssinatura7 = 7,
        [Description("XML não está de acordo com especificação")]
        XMLForaDaEspecificacao = 8,
        [Description("Exceção durante assinatura")]
        ExcecaoAssinatura = 9,
        [Description("Arquivo de validação não encontrado")]
        ArquivoValidacaoNaoEncontrado = 10,
        [Description("Arquivo RPS não encontrado")]
        ArquivoRPSNaoEncontrado = 11,
        [Description("O nome do arquivo RPS não confere com a identificação da RPS")]
        NomeArquivoNaoConfere = 12,
        [Description("Enviado")]
        Enviado = 1000,

        [Description("Finalizado")]
        Finalizado = 1001,

        [Description("Importado")]
        Importado = 1002,

        [Description("Rejeitado")]
        Rejeitado = -1,

        [Description("Abortado")]
        Abortado = -3,
    }

    /// <summary>
    /// Lot states are numbered so that negatives are failure outcomes, 0 is not yet sent, and
    /// positive values advance from Pendente to Importado.
    /// </summary>
    public enum TipoCodigoSituacaoLote
    {
        [Description("Abortado")]
        Abortado = -3,
        [Description("Inválido")]
        Invalido = -2,
        [Description("Rejeitado")]
        Rejeitado = -1,
        [Description("Não enviado")]
        NaoEnviado = 0,
        [Description("Pendente")]
        Pendente = 1,
        [Description("Finalizado")]
        Finalizado = 2,
        [Description("Importado")]
        Importado = 3
    }

    public enum TipoCodigoSituacaoNFSe
    {
        [Description("Substituida")]
        Substituida = -2,
        [Description("Cancelada")]
        Cancelada = -1,
        [Description("Recebida")]
        Recebida = 0,
        [Description("Impressa")]
        Impressa = 1,
        [Description("Importada")]
        Importada = 2,
        [Description("Aguardando Reimpressão")]
        Reimpressao = 3
    }

    public enum TipoCodigoCancelamentoNFSe
    {
        [Description("Erro na emissão")]
        ErroEmissao = 1,
        [Description("Serviço não concluído")]
        ServicoNaoConcluido = 2
    }

    public enum TipoConsultaSituacaoLote
    {
        [Description("Não Recebido")]
        NaoRecebido = 1,
        [Description("Não Processado")]
        NaoProcessado = 2,
        [Description("Processado com Erro")]
        ProcessadoErro = 3,
        [Description("Processado com Sucesso")]
        ProcessadoSucesso = 4,
        [Description("Processar aborto de envio - Externo")]
        ProcessarAbortoExterno = 5
    }

    public enum TipoModoComunicacao
    {
        [Description("Assincrono")]
        Assinc = 0,
        [Description("Sincrono")]
        Sinc = 1
    }

    /// <summary>
    /// Producao is 0, so a Parametro whose mode was never loaded or set reads as Producao.
    /// </summary>
    public enum TipoModoOperacao
    {
        [Description("Produção")]
        Producao = 0,
        [Description("Homologação")]
        Homologacao = 1
    }

    /// <summary>
    /// Natureza da operação do RPS/NFSe (ABRASF 1.00), values 1 to 6 as the schema defines them.
    /// </summary>
    public enum TipoNaturezaOperacao
    {
        [Description("Tributação no município")]
        TributacaoNoMunicipio = 1,
        [Description("Tributação fora do município")]
        TributacaoForaDoMunicipio = 2,
        [Description("Isenção")]
        Isencao = 3,
        [Description("Imune")]
        Imune = 4,
        [Description("Exigibilidade suspensa por decisão judicial")]
        ExigibilidadeSuspensaDecisaoJudicial = 5,
        [Description("Exigibilidade suspensa por procedimento administrativo")]
        ExigibilidadeSuspensaProcedimentoAdministrativo = 6
    }
}
