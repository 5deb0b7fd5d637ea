/*
 * Describes a filter over the Lotes table for LoteDAL. A property left null or empty adds nothing,
 * while a set property adds both a WHERE condition in ModifySQL and the matching parameter in
 * CreateParameters. The two methods test the same conditions the same way, so every @name placed
 * in the SQL has a parameter. A change to one method must be mirrored in the other. The date range
 * applies only when FilterByDate is true. The SetKey overloads turn a lot or a key string into a
 * filter on lot number and company.
 */
using System;
using QUAVIREX.Lince;
using System.Data;
using QUAVIREX.NFSe.Business;

namespace QUAVIREX.NFSe.Business
{
	public class LoteQry : QueryObject
	{
		/// <summary>
		/// Filter values are kept as strings so null or empty can mean no filter, even for the
		/// numeric lot number and the enum codes.
		/// </summary>
		private String _numeroLote;
        private String _empresa;
        private String _xmlLote;
        private String _modoComunicacao;
        private String _codigoSituacao;
        private String _xmlRetorno;
        private DateTime _dataInicial;
        private DateTime _dataFinal;
        private String _protocolo;
        private String _errosValidacaoXML;
        /// <summary>
        /// Gates both date bounds and the ordering by DataSituacao; while it is false, dataInicial
        /// and dataFinal are ignored.
        /// </summary>
        public bool FilterByDate = false;

        public LoteQry()
			: base(String.Empty)
		{
		}

		public String numeroLote
		{
			get { return _numeroLote; }
			set { _numeroLote = value; }
		}

		public String empresa
		{
			get { return _empresa; }
			set { _empresa = value; }
		}

		public String xmlLote
		{
			get { return _xmlLote; }
			set { _xmlLote = value; }
		}

        public String modoComunicacao
        {
            get { return _modoComunicacao; }
            set { _modoComunicacao = value; }
        }

        public String codigoSituacao
        {
            get { return _codigoSituacao; }
            set { _codigoSituacao = value; }
        }

        public String xmlRetorno
        {
            get { return _xmlRetorno; }
            set { _xmlRetorno = value; }
        }

        public DateTime dataInicial
        {
            get { return _dataInicial; }
            set { _dataInicial = value; }
        }

        public DateTime dataFinal
        {
            get { return _dataFinal; }
            set { _dataFinal = value; }
        }

        public String protocolo
        {
            get { return _protocolo; }
            set { _protocolo = value; }
        }

        public String errosValidacaoXML
        {
            get { return _errosValidacaoXML; }
            set { _errosValidacaoXML = value; }
        }
        #region QueryObject Members

		public override void CreateParameters(IDbCommand cmd)
		{
		   if(!String.IsNullOrEmpty(numeroLote))
				DALObject.CreateParameter(cmd, "@NumeroLote", DbType.String, numeroLote);
		   if(!String.IsNullOrEmpty(empresa))
				DALObject.CreateParameter(cmd, "@CNPJ", DbType.String, empresa);
		   if(!String.IsNullOrEmpty(xmlLote))
				DALObject.CreateParameter(cmd, "@XMLLote", DbType.String, xmlLote);
           // The parameter is declared Int32 while the value is the string held by
           // modoComunicacao; codigoSituacao uses the same pairing.
           if (!String.IsNullOrEmpty(modoComunicacao))
                DALObject.CreateParameter(cmd, "@ModoComunicacao", DbType.Int32, modoComunicacao);
           if (!String.IsNullOrEmpty(codigoSituacao))
                DALObject.CreateParameter(cmd, "@CodigoSituacao", DbType.Int32, codigoSituacao);
           if (!String.IsNullOrEmpty(xmlRetorno))
                DALObject.CreateParameter(cmd, "@XMLRetorno", DbType.String, xmlRetorno);
           if (FilterByDate)
           {
               // A date whose short date text equals that of DateTime.MinValue counts as unset, so
               // a default DateTime adds no bound.
               if (dataInicial.ToShortDateString() != DateTime.MinValue.ToShortDateString())
                   DALObject.CreateParameter(cmd, "@DataInicial", DbType.DateTime, dataInicial);
               // Moves the upper bound to 23:59:59.999 on the same day so rows from the whole last
               // day fall inside: a dataFinal at midnight ends one millisecond before the next
               // midnight.
               if (dataFinal.ToShortDateString() != DateTime.MinValue.ToShortDateString())
                   DALObject.CreateParameter(
                                cmd, 
                                "@DataFinal", 
                                DbType.DateTime, 
                                dataFinal.AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(999));
           }
           if (!String.IsNullOrEmpty(protocolo))
                DALObject.CreateParameter(cmd, "@Protocolo", DbType.String, protocolo);
           if (!String.IsNullOrEmpty(errosValidacaoXML))
                DALObject.CreateParameter(cmd, "@ErrosValidacaoXML", DbType.String, errosValidacaoXML);
		}

		public override void ModifySQL(SQLUtils handler)
		{
		   // Uses LIKE, so a numeroLote containing SQL wildcards can match several lots; without
		   // wildcards it matches the number as text.
		   if(!String.IsNullOrEmpty(numeroLote))
				handler.handleSQLAppendWhere(prefix + "NumeroLote LIKE @NumeroLote");
		   if(!String.IsNullOrEmpty(empresa))
				handler.handleSQLAppendWhere(prefix + "CNPJ = @CNPJ");
		   if(!String.IsNullOrEmpty(xmlLote))
				handler.handleSQLAppendWhere(prefix + "XMLLote = @XMLLote");
		   if(!String.IsNullOrEmpty(modoComunicacao))
				handler.handleSQLAppendWhere(prefix + "ModoComunicacao = @ModoComunicacao");
		   if(!String.IsNullOrEmpty(codigoSituacao))
				handler.handleSQLAppendWhere(prefix + "CodigoSituacao = @CodigoSituacao");
		   if(!String.IsNullOrEmpty(xmlRetorno))
				handler.handleSQLAppendWhere(prefix + "XMLRetorno = @XMLRetorno");
           if (FilterByDate)
           {
               if (dataInicial.ToShortDateString() != DateTime.MinValue.ToShortDateString())
                   handler.handleSQLAppendWhere(prefix + "DataSituacao >= @DataInicial");
               if (dataFinal.ToShortDateString() != DateTime.MinValue.ToShortDateString())
                   handler.handleSQLAppendWhere(prefix + "DataSituacao <= @DataFinal");
               // Ordering is added only together with the date filter.
               handler.handleSQLAppendOrderBy("order by DataSituacao");
           }
           if (!String.IsNullOrEmpty(protocolo))
               handler.handleSQLAppendWhere(prefix + "Protocolo = @Protocolo");
           if (!String.IsNullOrEmpty(errosValidacaoXML))
               handler.handleSQLAppendWhere(prefix + "ErrosValidacaoXML = @ErrosValidacaoXML");
		}

		public override void SetKey(BusinessObject businessObject)
		{
            Lote lote = (Lote)businessObject;
            // The integer key becomes text for the string-based filter and is paired with the
            // company.
            numeroLote = lote.numeroLote.ToString();
			empresa = lote.empresa;
		}

		public override void SetKey(string keyString)
		{
			// Expects "number|company" as made by Lote.GetKeyString: "12|123" gives numeroLote
			// "12" and empresa "123"; text without '|' throws IndexOutOfRangeException at index 1.
			numeroLote = keyString.Split('|')[0];
			empresa = keyString.Split('|')[1];
		}
		#endregion
	}
}
