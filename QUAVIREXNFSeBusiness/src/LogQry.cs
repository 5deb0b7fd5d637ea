/*
 * Filter object for Log queries. Each filter that is set becomes both a WHERE condition in
 * ModifySQL and a parameter in CreateParameters. The two methods test the same conditions, so
 * every placeholder added to the SQL gets a value. String filters apply only when non-empty; date
 * bounds apply only when FilterByDate is true and the bound is not DateTime.MinValue. SetKey fills
 * id and empresa either from a Log or from the pipe-joined string that Log.GetKeyString builds.
 */
using System;

using System.Data;

using QUAVIREX.Lince;
using System.Windows.Forms;

namespace QUAVIREX.NFSe.Business
{
    public class LogQry : QueryObject
    {
        #region Public Properties

        public LogQry()
            : base(String.Empty)
        {
        }

        /// <summary>
        /// The ID filter is held as text so that null or empty means no filter. CreateParameters
        /// binds it as Int32.
        /// </summary>
        private string _id;
        /// <summary>
        /// ID
        /// </summary>
        public string id
        {
            get
            {
                return _id;
            }

            set
            {
                _id = value;
            }
        }

        private string _empresa;
        /// <summary>
        /// EMPRESA
        /// </summary>
        public string empresa
        {
            get
            {
                return _empresa;
            }

            set
            {
                _empresa = value;
            }
        }

        private string _mensagem;
        /// <summary>
        /// MENSAGEM
        /// </summary>
        public string mensagem
        {
            get
            {
                return _mensagem;
            }

            set
            {
                _mensagem = value;
            }
        }


        /// <summary>
        /// DATAHORA
        /// </summary>
        
        private DateTime _dataHoraInicial;
        public DateTime dataHoraInicial
        {
            get
            {
                return _dataHoraInicial;
            }

            set
            {
                _dataHoraInicial = value;
            }
        }

        private DateTime _dataHoraFinal;
        public DateTime dataHoraFinal
        {
            get
            {
                return _dataHoraFinal;
            }

            set
            {
                _dataHoraFinal = value;
            }
        }

        /// <summary>
        /// This is false by default, so dataHoraInicial and dataHoraFinal are ignored unless a
        /// caller sets it to true.
        /// </summary>
        public bool FilterByDate = false;
    

    #endregion

        public override void CreateParameters(IDbCommand cmd)
        {
            if (!String.IsNullOrEmpty(id))
                QUAVIREX.Lince.DALObject.CreateParameter(cmd, "@ID", DbType.Int32, id);

            if (!String.IsNullOrEmpty(empresa))
                QUAVIREX.Lince.DALObject.CreateParameter(cmd, "@CNPJ", DbType.String, empresa);

            if (!String.IsNullOrEmpty(mensagem))
                QUAVIREX.Lince.DALObject.CreateParameter(cmd, "@Mensagem", DbType.String, mensagem);

            if (FilterByDate)
            {
                // An unassigned DateTime is 0001-01-01 (DateTime.MinValue); the bound is skipped
                // then.
                if (dataHoraInicial != DateTime.MinValue)
                    QUAVIREX.Lince.DALObject.CreateParameter(cmd, "@DataHoraInicial", DbType.DateTime, dataHoraInicial);

                // The upper bound is moved to the last millisecond of its day, so a final date at
                // midnight becomes 23:59:59.999 of that same day and the whole day is included. A
                // value that already carries a time is pushed forward by the same amount.
                if (dataHoraFinal != DateTime.MinValue)
                    QUAVIREX.Lince.DALObject.CreateParameter(cmd, "@DataHoraFinal", DbType.DateTime, dataHoraFinal.AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(999));
            }
        }

        public override void ModifySQL(SQLUtils handler)
        {
            // The inherited prefix is put in front of each column name. The ID comparison uses
            // LIKE against the Int32 parameter.
            if (!String.IsNullOrEmpty(id))
                handler.handleSQLAppendWhere(prefix + "ID LIKE @ID");

            if (!String.IsNullOrEmpty(empresa))
                handler.handleSQLAppendWhere(prefix + "CNPJ = @CNPJ");

            if (!String.IsNullOrEmpty(mensagem))
                handler.handleSQLAppendWhere(prefix + "Mensagem = @Mensagem");

            if (FilterByDate)
            {
                if (dataHoraInicial != DateTime.MinValue)
                    handler.handleSQLAppendWhere(prefix + "DataHora >= @DataHoraInicial");

                if (dataHoraFinal != DateTime.MinValue)
                    handler.handleSQLAppendWhere(prefix + "DataHora <= @DataHoraFinal");
            }
        }

        /// <summary>
        /// This copies the key of an existing Log into the filter, turning id into text, so a later
        /// query matches that one ID and CNPJ.
        /// </summary>
        public override void SetKey(BusinessObject businessObject)
        {
            Log log = (Log)businessObject;
            id = log.id.ToString();
            empresa = log.empresa;
        }

        public override void  SetKey(string keyString)
        {
            // For "7|ABC", id becomes "7" and empresa "ABC". A string with no pipe leaves no
            // element 1, so the indexing throws.
            id = keyString.Split('|')[0];
            empresa = keyString.Split('|')[1];
        }   
   
               
    }
    
}
