/*
 * Represents one row of the NFSe table, identified by its number together with the company CNPJ
 * held in empresa, plus the stored XML, status code and date, the replacing number, and the
 * cancellation request, reply and error. Property setters feed the base class change tracking, and
 * NFSeDAL maps every field to and from the table. The linked RPS is loaded on demand through
 * idRPS. The key string built here is the one NFSeQry splits back into number and company.
 */
using System;
using System.Collections;
using QUAVIREX.Lince;
namespace QUAVIREX.NFSe.Business
{
    public class NFSe : BusinessObject
    {
        #region Atributos
        private string _numeroNFSe;
        private string _empresa;        
        /// <summary>
        /// Matches the id column of the RPS table; the NFSe select joins on it and the rps property
        /// queries by it.
        /// </summary>
        private int _idRPS;
        private string _xmlNFSe;
        private TipoCodigoSituacaoNFSe _codigoSituacao;
        private string _substituidaPor;
        private DateTime _dataSituacao;

        private string _xmlCancelamento;
        private string _xmlCancelamentoRetorno;
        private string _erroCancelamento;
        #endregion
        #region Properties

        public string numeroNFSe
        {           
            get { return this._numeroNFSe; }
            set { this.SetIfChanged(ref this._numeroNFSe, value); }
        }

        public string empresa
        {
            get { return this._empresa; }
            set { this.SetIfChanged(ref this._empresa, value); }
        }

        public int idRPS
        {
            get { return this._idRPS; }
            set { this.SetIfChanged(ref this._idRPS, value); }
        }

        public string xmlNFSe
        {
            get { return this._xmlNFSe; }
            set { this.SetIfChanged(ref this._xmlNFSe, value); }
        }

        public TipoCodigoSituacaoNFSe codigoSituacao
        {
            get { return this._codigoSituacao; }
            set
            {
                // Change tracking is done by hand here: assigning the current value leaves
                // isModified untouched, while any different value marks the object for update.
                if (this._codigoSituacao != value)
                {
                    this._codigoSituacao = value;
                    this.isModified = true;
                }
            }
        }

        /// <summary>
        /// Computed from codigoSituacao on every read and never stored, so NFSeDAL neither writes
        /// nor reads it.
        /// </summary>
        public string descricaoSituacao
        {
            get { return Utils.ObterDescricao(codigoSituacao); }
        }

        public string substituidaPor
        {
            get { return this._substituidaPor; }
            set { this.SetIfChanged(ref this._substituidaPor, value); }
        }

        public DateTime dataSituacao
        {
            get { return this._dataSituacao; }
            set { this.SetIfChanged(ref this._dataSituacao, value); }
        }


        public string xmlCancelamento
        {
            get { return this._xmlCancelamento; }
            set { this.SetIfChanged(ref this._xmlCancelamento, value); }
        }

        public string xmlCancelamentoRetorno
        {
            get { return this._xmlCancelamentoRetorno; }
            set { this.SetIfChanged(ref this._xmlCancelamentoRetorno, value); }
        }

        public string erroCancelamento
        {
            get { return this._erroCancelamento; }
            set { this.SetIfChanged(ref this._erroCancelamento, value); }
        }
        #endregion

        #region Propriedades de Acesso
        public RPS rps
        {
            // Runs a fresh RPS query on every read, matching idRPS, and returns the first row;
            // when no RPS has that id the list is empty and indexing it throws.
            get
            {
                RPSQry rpsQry = new RPSQry();
                rpsQry.id = this.idRPS.ToString();
                ArrayList rpss = RPSDAL.Instance.GetInstances(rpsQry, clientEnvironment);
                return (RPS)rpss[0];

            }
        }
        public string rpsNumSerie
        {
            get
            {
                // Read once into a local so both parts come from a single query; number 15 and
                // series A give "15-A".
                RPS _rps = this.rps;
                return _rps.numeroRPS + "-" + _rps.serieRPS;
            }
        }
        #endregion

        #region Implementação dos métodos
        public override DALObject GetDAL()
        {
            return NFSeDAL.Instance;
        }

        public override string GetKeyString()
        {
            // Number and company joined by a pipe, for example "123|45678"; NFSeQry.SetKey(string)
            // splits on that pipe to rebuild the key.
            return string.Format("{0}|{1}", this.numeroNFSe,this.empresa);
        }

        public override void SetKey(String keyString)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override string GetObjectDescription()
        {
            throw new Exception("The method or operation is not implemented.");
        }
        #endregion
    }
}
