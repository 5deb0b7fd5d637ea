/*
 * Filters queries on the RPS table. Each text filter that is neither null nor empty adds one WHERE
 * condition in ModifySQL and one matching parameter in CreateParameters, so both methods must test
 * the same conditions. FilterByDate adds inclusive date bounds and ordering by date, and RPSNaFila
 * limits results to two statuses. SetKey fills the four key filters from an object or from its key
 * string.
 */
using System;
using QUAVIREX.Lince;
using System.Data;

namespace QUAVIREX.NFSe.Business
{
    public class RPSQry : QueryObject
    {
        public RPSQry() : base(String.Empty) { }

        /// <summary>
        /// When true, results are limited to rows whose status is Validado or Enviado.
        /// </summary>
        public Boolean RPSNaFila = false;
        /// <summary>
        /// The date bounds are used only when this is true, and setting it also orders results by
        /// DataSituacao.
        /// </summary>
        public Boolean FilterByDate = false;

        /// <summary>
        /// Filters are held as strings so that null or empty means "no filter". The numeric ones
        /// (id, numeroLote, codigoSituacao) are passed as strings with DbType.Int32.
        /// </summary>
        private String _id;

        public String id
        {
            get { return _id; }
            set { _id = value; }
        }

        private String _numeroRPS;

        public String numeroRPS
        {
            get { return _numeroRPS; }
            set { _numeroRPS = value; }
        }

        private String _serieRPS;

        public String serieRPS
        {
            get { return _serieRPS; }
            set { _serieRPS = value; }
        }

        private String _numeroLote;

        public String numeroLote
        {
            get { return _numeroLote; }
            set { _numeroLote = value; }
        }

        private String _empresa;

        public String empresa
        {
            get { return _empresa; }
            set { _empresa = value; }
        }

        /// <summary>
        /// This must hold the enum's number rather than its name, because it is bound as an Int32
        /// parameter.
        /// </summary>
        private String _codigoSituacao;

        public String codigoSituacao
        {
            get { return _codigoSituacao; }
            set { _codigoSituacao = value; }
        }
        private String _errosValidacaoXML;

        public String errosValidacaoXML
        {
            get { return _errosValidacaoXML; }
            set { _errosValidacaoXML = value; }
        }

        private String _xmlRPS;

        public String xmlRPS
        {
            get { return _xmlRPS; }
            set { _xmlRPS = value; }
        }

        private DateTime _dataInicial;
        public DateTime dataInicial
        {
            get { return _dataInicial; }
            set { _dataInicial = value; }
        }

        private DateTime _dataFinal;
        public DateTime dataFinal
        {
            get { return _dataFinal; }
            set { _dataFinal = value; }
        }

        /// <summary>
        /// Each parameter created here must match a placeholder added by ModifySQL under the same
        /// condition, or the command will lack or carry extra parameters.
        /// </summary>
        public override void CreateParameters(System.Data.IDbCommand cmd)
        {
            if (!String.IsNullOrEmpty(id))
                DALObject.CreateParameter(cmd, "@ID", DbType.Int32, id);

            if (!String.IsNullOrEmpty(numeroRPS))
                DALObject.CreateParameter(cmd, "@NumeroRPS", DbType.String, numeroRPS);

            if (!String.IsNullOrEmpty(serieRPS))
                DALObject.CreateParameter(cmd, "@SerieRPS", DbType.String , serieRPS);

            if (!String.IsNullOrEmpty(numeroLote))
                DALObject.CreateParameter(cmd, "@NumeroLote", DbType.Int32 , numeroLote);

            if (!String.IsNullOrEmpty(empresa))
                DALObject.CreateParameter(cmd, "@CNPJ", DbType.String , empresa);
            
            if (!String.IsNullOrEmpty(codigoSituacao))
                DALObject.CreateParameter(cmd, "@CodigoSituacao", DbType.Int32, codigoSituacao);
            
            if ( !String.IsNullOrEmpty(errosValidacaoXML))
                DALObject.CreateParameter(cmd, "@ErrosValidacaoXML", DbType.String, errosValidacaoXML);

            if (!String.IsNullOrEmpty(xmlRPS))
                DALObject.CreateParameter(cmd, "@XMLRPS", DbType.String, xmlRPS);

            if ( FilterByDate )
            {
                // A DateTime left at its default (DateTime.MinValue) is treated as "no limit".
                if (dataInicial != DateTime.MinValue) DALObject.CreateParameter(cmd, "@DataInicial", DbType.DateTime, dataInicial);
                // The end bound is pushed to the last millisecond of the day, so a dataFinal of
                // 00:00 becomes 23:59:59.999 on the same day and includes rows stamped at any time
                // that day. A dataFinal that already has a time of day is shifted by the same
                // amount.
                if (dataFinal != DateTime.MinValue) DALObject.CreateParameter(cmd, "@DataFinal", DbType.DateTime, dataFinal.AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(999));
            }
            if ( RPSNaFila )
            {
                // The two statuses are passed as Int32 parameters for the OR condition in
                // ModifySQL.
                DALObject.CreateParameter(cmd, "@ValidacaoOK", DbType.Int32, TipoCodigoSituacaoRPS.Validado);
                DALObject.CreateParameter(cmd, "@Enviado", DbType.Int32, TipoCodigoSituacaoRPS.Enviado);
            }
        }

        /// <summary>
        /// Adds one WHERE condition per active filter, each column prefixed with the base class's
        /// prefix.
        /// </summary>
        public override void ModifySQL(SQLUtils handler)
        {
            if ( !String.IsNullOrEmpty(id))
                handler.handleSQLAppendWhere( prefix + "ID = @ID");

            if (!String.IsNullOrEmpty(numeroRPS))
                handler.handleSQLAppendWhere(prefix + "NumeroRPS LIKE @NumeroRPS");

            if (!String.IsNullOrEmpty(serieRPS))
                handler.handleSQLAppendWhere(prefix + "SerieRPS = @SerieRPS");

            if (!String.IsNullOrEmpty(numeroLote))
                handler.handleSQLAppendWhere(prefix + "NumeroLote = @NumeroLote");

            if (!String.IsNullOrEmpty(empresa))
                handler.handleSQLAppendWhere(prefix + "CNPJ = @CNPJ");

            if (!String.IsNullOrEmpty(codigoSituacao))
                handler.handleSQLAppendWhere(prefix + "CodigoSituacao = @CodigoSituacao");

            if(!String.IsNullOrEmpty(errosValidacaoXML))
                handler.handleSQLAppendWhere(prefix + "ErrosValidacaoXML = @ErrosValidacaoXML");

            if (!String.IsNullOrEmpty(xmlRPS))
                handler.handleSQLAppendWhere(prefix + "XMLRPS = @XMLRPS");
            
            if (FilterByDate)
            {
                // Both bounds are inclusive and compare against DataSituacao.
                if (dataInicial != DateTime.MinValue) handler.handleSQLAppendWhere(prefix + "DataSituacao >= @DataInicial");
                if (dataFinal != DateTime.MinValue) handler.handleSQLAppendWhere(prefix + "DataSituacao <= @DataFinal");
                handler.handleSQLAppendOrderBy("order by DataSituacao");
            }
            if (RPSNaFila)
            {
                // The parentheses keep the OR as a single condition next to the other filters.
                handler.handleSQLAppendWhere("(" + prefix + "CodigoSituacao = @ValidacaoOK OR "+prefix+" CodigoSituacao = @Enviado)");
            }
        }
    
        /// <summary>
        /// Copies the object's composite key into the filters so the query targets that row, and
        /// numeroLote becomes its decimal string.
        /// </summary>
        public override void SetKey(BusinessObject businessObject)
        {
             RPS instance = (RPS) businessObject;
             numeroRPS = instance.numeroRPS;
             serieRPS = instance.serieRPS;
             empresa = instance.empresa;
             numeroLote = instance.numeroLote.ToString();
        }

        /// <summary>
        /// Reads the format made by RPS.GetKeyString. For example, "15|A|X|3" gives numeroRPS "15",
        /// serieRPS "A", empresa "X" and numeroLote "3". A string with fewer than four parts throws
        /// IndexOutOfRangeException.
        /// </summary>
        public override void SetKey( string keyString )
        {
            this.numeroRPS  = keyString.Split('|')[0];
            this.serieRPS   = keyString.Split('|')[1];
            this.empresa    = keyString.Split('|')[2];
            this.numeroLote = keyString.Split('|')[3];
        }


    }
}
