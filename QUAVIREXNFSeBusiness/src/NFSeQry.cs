/*
 * Carries optional filter values for reading NFSe rows and turns them into SQL conditions and
 * parameters. Each string filter is active only when non-empty. The date bounds apply only when
 * FilterByDate is set and the date is not MinValue. ModifySQL and CreateParameters apply the same
 * tests, so every condition finds its parameter. The SetKey overloads fill the number and company
 * filters from an object or from its pipe-separated key string.
 */
using System;
using System.Data;
using QUAVIREX.Lince;

namespace QUAVIREX.NFSe.Business
{
    public class NFSeQry : QueryObject
    {
        #region Atributos
        private string _numeroNFSe;
        private string _idRPS;
        private string _empresa;
        private string _xmlNFSe;
        private string _codigoSituacao;
        private string _substituidaPor;
        private DateTime _dataInicial;
        private DateTime _dataFinal;
        private string _numeroRPS;

        private string _xmlCancelamento;
        private string _xmlCancelamentoRetorno;
        private string _erroCancelamento;
        #endregion

        public NFSeQry() : base(string.Empty) { }

        /// <summary>
        /// Gates both date bounds; while it is false, dataInicial and dataFinal are ignored even
        /// when set.
        /// </summary>
        public bool FilterByDate = false;


        /// <summary>
        /// Adds a literal condition with no parameter; rows whose SubstituidaPor is NULL do not
        /// equal the empty string and are left out.
        /// </summary>
        public bool substituidaPor_Vazio = false;

        #region Properties
        public string numeroNFSe
        {
            get { return this._numeroNFSe; }
            set { this._numeroNFSe = value; }
        }

        public string idRPS
        {
            get { return this._idRPS; }
            set { this._idRPS = value; }
        }

        public string empresa
        {
            get { return this._empresa; }
            set { this._empresa = value; }
        }

        public string xmlNFSe
        {
            get { return this._xmlNFSe; }
            set { this._xmlNFSe = value; }
        }

        public string codigoSituacao
        {
            get { return this._codigoSituacao; }
            set { this._codigoSituacao = value; }
        }

        public string substituidaPor
        {
            get { return this._substituidaPor; }
            set { this._substituidaPor = value; }
        }

        public DateTime dataInicial
        {
            get { return this._dataInicial; }
            set { this._dataInicial = value; }
        }

        public DateTime dataFinal
        {
            get { return this._dataFinal; }
            set { this._dataFinal = value; }
        }

        public string numeroRPS
        {
            get { return this._numeroRPS; }
            set { this._numeroRPS = value; }
        }


        public string xmlCancelamento
        {
            get { return this._xmlCancelamento; }
            set { this._xmlCancelamento = value; }
        }

        public string xmlCancelamentoRetorno
        {
            get { return this._xmlCancelamentoRetorno; }
            set { this._xmlCancelamentoRetorno = value; }
        }

        public string erroCancelamento
        {
            get { return this._erroCancelamento; }
            set { this._erroCancelamento = value; }
        }

        #endregion

        public override void CreateParameters(System.Data.IDbCommand cmd)
        {
            #region Parametros
            if (!String.IsNullOrEmpty(this.numeroNFSe)) DALObject.CreateParameter(cmd, "@NumeroNFSe", DbType.String, this.numeroNFSe);
            // idRPS and codigoSituacao are held as text but bound as Int32 parameters.
            if (!String.IsNullOrEmpty(this.idRPS)) DALObject.CreateParameter(cmd, "@IDRPS", DbType.Int32, this.idRPS);
            if (!String.IsNullOrEmpty(this.empresa)) DALObject.CreateParameter(cmd, "@CNPJ", DbType.String, this.empresa);
            if (!String.IsNullOrEmpty(this.xmlNFSe)) DALObject.CreateParameter(cmd, "@XMLNFSe", DbType.String, this.xmlNFSe);
            if (!String.IsNullOrEmpty(this.codigoSituacao)) DALObject.CreateParameter(cmd, "@CodigoSituacao", DbType.Int32, this.codigoSituacao);
            if (!String.IsNullOrEmpty(this.substituidaPor)) DALObject.CreateParameter(cmd, "@SubstituidaPor", DbType.String, this.substituidaPor);
            if (FilterByDate)
            {
                // DateTime.MinValue, the value of an unset field, means no bound was given.
                if (this.dataInicial != DateTime.MinValue) // foi passada inicial
                    DALObject.CreateParameter(cmd, "@DataInicial", DbType.DateTime, this.dataInicial);
                // The final bound is stretched to the last millisecond of its day, so a date given
                // as midnight still includes rows stamped later that day, such as at 18:30.
                if (this.dataFinal != DateTime.MinValue) // foi passada final
                    DALObject.CreateParameter(cmd, "@DataFinal", DbType.DateTime, this.dataFinal.AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(999));
            }
            if (!String.IsNullOrEmpty(this.numeroRPS)) DALObject.CreateParameter(cmd, "@NumeroRPS", DbType.String, this.numeroRPS);

            if (!String.IsNullOrEmpty(this.xmlCancelamento)) DALObject.CreateParameter(cmd, "@XMLCancelamento", DbType.String, this.xmlCancelamento);
            if (!String.IsNullOrEmpty(this.xmlCancelamentoRetorno)) DALObject.CreateParameter(cmd, "@XMLCancelamentoRetorno", DbType.String, this.xmlCancelamentoRetorno);
            if (!String.IsNullOrEmpty(this.erroCancelamento)) DALObject.CreateParameter(cmd, "@ErroCancelamento", DbType.String, this.erroCancelamento);

            #endregion
        }

        public override void ModifySQL(SQLUtils handler)
        {
            // LIKE lets the caller pass wildcards, such as "12%" for every number starting with
            // 12; without one it acts as an exact match.
            if (!string.IsNullOrEmpty(this.numeroNFSe)) handler.handleSQLAppendWhere(prefix + "n.NumeroNFSe LIKE @NumeroNFSe");
            if (!string.IsNullOrEmpty(this.idRPS)) handler.handleSQLAppendWhere(prefix + "n.IDRPS = @IDRPS");
            if (!string.IsNullOrEmpty(this.empresa)) handler.handleSQLAppendWhere(prefix + "n.CNPJ = @CNPJ");
            if (!string.IsNullOrEmpty(this.xmlNFSe)) handler.handleSQLAppendWhere(prefix + "n.XMLNFSe = @XMLNFSe");
            if (!string.IsNullOrEmpty(this.codigoSituacao)) handler.handleSQLAppendWhere(prefix + "n.CodigoSituacao = @CodigoSituacao");
            if (!string.IsNullOrEmpty(this.substituidaPor)) handler.handleSQLAppendWhere(prefix + "n.SubstituidaPor = @SubstituidaPor");

            if (substituidaPor_Vazio) handler.handleSQLAppendWhere(prefix + "n.SubstituidaPor = ''");

            if (FilterByDate)
            {
                if (this.dataInicial != DateTime.MinValue) // foi passada inicial
                    handler.handleSQLAppendWhere(prefix + "n.DataSituacao >= @DataInicial");
                if (this.dataFinal != DateTime.MinValue) // foi passada final
                    handler.handleSQLAppendWhere(prefix + "n.DataSituacao <= @DataFinal");
                // Ordering by status date is added only together with the date filter; otherwise
                // this object adds no ordering.
                handler.handleSQLAppendOrderBy("order by n.DataSituacao");
            }
            // Filters on the RPS table, so it relies on the select joining RPS under alias r.
            if (!string.IsNullOrEmpty(this.numeroRPS)) handler.handleSQLAppendWhere(prefix + "r.NumeroRPS = @NumeroRPS");

            if (!string.IsNullOrEmpty(this.xmlCancelamento)) handler.handleSQLAppendWhere(prefix + "n.XMLCancelamento = @XMLCancelamento");
            if (!string.IsNullOrEmpty(this.xmlCancelamentoRetorno)) handler.handleSQLAppendWhere(prefix + "n.XMLCancelamentoRetorno = @XMLCancelamentoRetorno");
            if (!string.IsNullOrEmpty(this.erroCancelamento)) handler.handleSQLAppendWhere(prefix + "n.ErroCancelamento = @ErroCancelamento");
        }

        /// <summary>
        /// Copies the object's key so the query targets that row; the number still passes through
        /// LIKE.
        /// </summary>
        public override void SetKey(BusinessObject businessObject)
        {
            NFSe _NFSe = (NFSe)businessObject;
            this.numeroNFSe = _NFSe.numeroNFSe.ToString();
            this.empresa = _NFSe.empresa;
        }

        public override void SetKey(String keyString)
        {
            // Reverses NFSe.GetKeyString: "123|45678" gives number "123" and company "45678"; a
            // string without a pipe throws at index 1.
            numeroNFSe = keyString.Split('|')[0];
            empresa = keyString.Split('|')[1];
        }
    }
}
