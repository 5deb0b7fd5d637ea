/*
 * Holds one lot row keyed by lot number and company. Each lot carries the sent lot XML, the reply
 * XML, a protocol, a status code, a status time, XML validation errors and a send-error flag. The
 * two enum setters mark the object modified themselves when the value differs, while the other
 * setters go through SetIfChanged. GetDAL hands the object to LoteDAL's shared instance for
 * reading and saving. GetKeyString builds the composite key that LoteQry.SetKey(string) splits
 * back apart.
 */
using System;
using QUAVIREX.Lince;
using QUAVIREX.NFSe.Business;

namespace QUAVIREX.NFSe.Business
{
    public class Lote : BusinessObject
    {
        private int _numeroLote;
        /// <summary>
        /// Company identifier; LoteDAL stores and matches it in the CNPJ column, and it forms the
        /// key together with the lot number.
        /// </summary>
        private String _empresa;
        private String _xmlLote;
        private TipoModoComunicacao _modoComunicacao;
        private TipoCodigoSituacaoLote _codigoSituacao;
        private String _xmlRetorno;
        private DateTime _dataSituacao;
        private String _protocolo;
        private String _errosValidacaoXML;
        private bool _erroEnvio;

        public bool erroEnvio
        {
            get { return _erroEnvio; }
            set { SetIfChanged(ref _erroEnvio, value); }
        }

        public int numeroLote
        {
            get { return _numeroLote; }
            set { SetIfChanged(ref _numeroLote, value); }
        }
        public String empresa
        {
            get { return _empresa; }
            set { SetIfChanged(ref _empresa, value); }
        }
        public String xmlLote
        {
            get { return _xmlLote; }
            set { SetIfChanged(ref _xmlLote, value); }
        }
        public TipoModoComunicacao modoComunicacao
        {
            get { return _modoComunicacao; }
            set
            {
                // Only a real change sets isModified; assigning the current value leaves the dirty
                // flag as it was.
                if (_modoComunicacao != value)
                {
                    _modoComunicacao = value;
                    isModified = true;
                }
            }
        }
        public TipoCodigoSituacaoLote codigoSituacao
        {
            get { return _codigoSituacao; }
            set
            {
                if (_codigoSituacao != value)
                {
                    _codigoSituacao = value;
                    isModified = true;
                }
            }
        }
        /// <summary>
        /// Computed on each read from codigoSituacao, so it has no field and LoteDAL neither saves
        /// nor loads it.
        /// </summary>
        public String descSituacao
        {
            get
            {
                return Utils.ObterDescricao(codigoSituacao);
            }
        }
        public String xmlRetorno
        {
            get { return _xmlRetorno; }
            set { SetIfChanged(ref _xmlRetorno, value); }
        }
        public DateTime dataSituacao
        {
            get { return _dataSituacao; }
            set { SetIfChanged(ref _dataSituacao, value); }
        }

        public String protocolo
        {
            get { return _protocolo; }
            set { SetIfChanged(ref _protocolo, value); }
        }

        public String errosValidacaoXML
        {
            get { return _errosValidacaoXML; }
            set { SetIfChanged(ref _errosValidacaoXML, value); }
        }

        public override DALObject GetDAL()
        {
            return LoteDAL.Instance;
        }

        /// <summary>
        /// Number first, then company, joined by '|': lot 12 of company "123" gives "12|123", the
        /// order LoteQry.SetKey(string) expects when it splits the text.
        /// </summary>
        public override String GetKeyString()
        {
            return String.Format("{0}|{1}", numeroLote, empresa);
        }

        public override void SetKey(String keyString)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override String GetObjectDescription()
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
