/*
 * Holds the settings of one issuing company, keyed by its CNPJ in empresa. These cover the working
 * folders, RPS-per-lot limits for synchronous and asynchronous sending, lot closing time and size,
 * certificate, proxy, printing, timeout and operation mode. ParametroDAL loads and updates it from
 * the Parametros table but throws on insert and delete, so an instance is saved only over an
 * existing row. Setters record changes through SetIfChanged or, for the two enum properties, by
 * setting isModified directly.
 */
using System;
using QUAVIREX.Lince;

namespace QUAVIREX.NFSe.Business
{
    public class Parametro : BusinessObject
    {
        // Atributos
        private string _pastaEntrada;
        private string _pastaSaida;
        private string _pastaRecibo;
        private string _pastaNFSe;
        private string _pastaXSD;
        private string _pastaImpressao;
        private int _tempoParaLote;
        private int _qtdeRPSPorLotesSinc;
        private int _qtdeRPSPorLotesAssinc;
        private int _tamMaximoLoteKB;
        private string _certificado;
        private TipoModoOperacao _modoOperacao;
        private string _empresa;
        private string _iMunicipal;
        private string _prxUrl;
        private string _prxUsr;
        private string _prxPsw;
        private string _prxDmn;
        private bool _prx;
        /// <summary>
        /// Starts at 0, which is neither Lento nor Rapido, so a Parametro that was never loaded has
        /// no named timeout.
        /// </summary>
        private Delay _timeout;
        private string _nomeImpressora;
        private bool _impressaoAutomatica;
        private bool _usaWService;
        private bool _sincPrioritario;

        public bool sincPrioritario { get { return _sincPrioritario; } set { SetIfChanged(ref _sincPrioritario, value); } }

        public string pastaEntrada { get { return _pastaEntrada; } set { SetIfChanged(ref _pastaEntrada, value); } }
        public string pastaSaida { get { return _pastaSaida; } set { SetIfChanged(ref _pastaSaida, value); } }
        public string pastaXSD { get { return _pastaXSD; } set { SetIfChanged(ref _pastaXSD, value); } }
        public string pastaImpressao { get { return _pastaImpressao; } set { SetIfChanged(ref _pastaImpressao, value); } }
        public string pastaNFSe { get { return _pastaNFSe; } set { SetIfChanged(ref _pastaNFSe, value); } }
        public string pastaRecibo { get { return _pastaRecibo; } set { SetIfChanged(ref _pastaRecibo, value); } }
        public int tempoParaLote { get { return _tempoParaLote; } set { SetIfChanged(ref _tempoParaLote, value); } }
        public int qtdeRPSPorLotesSinc { get { return _qtdeRPSPorLotesSinc; } set { SetIfChanged(ref _qtdeRPSPorLotesSinc, value); } }
        public int qtdeRPSPorLotesAssinc { get { return _qtdeRPSPorLotesAssinc; } set { SetIfChanged(ref _qtdeRPSPorLotesAssinc, value); } }
        public int tamMaximoLoteKB { get { return _tamMaximoLoteKB; } set { SetIfChanged(ref _tamMaximoLoteKB, value); } }
        public string empresa { get { return _empresa; } set { SetIfChanged(ref _empresa, value); } }
        public string iMunicipal { get { return _iMunicipal; } set { SetIfChanged(ref _iMunicipal, value); } }
        public string certificado { get { return _certificado; } set { SetIfChanged(ref _certificado, value); } }
        /// <summary>
        /// Sets isModified only when the value differs, so assigning the current mode leaves the
        /// object unmodified; ParametroDAL clears the flag again after loading a row.
        /// </summary>
        public TipoModoOperacao modoOperacao { get { return _modoOperacao; } set { if (_modoOperacao != value) { _modoOperacao = value; this.isModified = true; } } }

        public string prxUrl { get { return _prxUrl; } set { SetIfChanged(ref _prxUrl, value); } }
        public string prxUsr { get { return _prxUsr; } set { SetIfChanged(ref _prxUsr, value); } }
        public string prxPsw { get { return _prxPsw; } set { SetIfChanged(ref _prxPsw, value); } }
        public string prxDmn { get { return _prxDmn; } set { SetIfChanged(ref _prxDmn, value); } }
        public bool prx { get { return _prx; } set { SetIfChanged(ref _prx, value); } }
        /// <summary>
        /// Uses the same compare-then-flag pattern as modoOperacao.
        /// </summary>
        public Delay timeout { get { return _timeout; } set { if (_timeout != value) { _timeout = value; this.isModified = true; } } }
        public bool impressaoAutomatica { get { return _impressaoAutomatica; } set { SetIfChanged(ref _impressaoAutomatica, value); } }
        public string nomeImpressora { get { return _nomeImpressora; } set { SetIfChanged(ref _nomeImpressora, value); } }
        public bool usaWService { get { return _usaWService; } set { SetIfChanged(ref _usaWService, value); } }

        // Métodos
        public override DALObject GetDAL()
        {
            return ParametroDAL.Instance;
        }
        public override string GetKeyString()
        {
            // Only empresa makes up the key. ParametroQRY.SetKey(string) keeps the text before the
            // first '|', so this key passes through it unchanged as long as empresa contains no
            // '|'.
            return string.Format("{0}", empresa);
        }
        public override void SetKey(string keyString)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        public override string GetObjectDescription()
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
