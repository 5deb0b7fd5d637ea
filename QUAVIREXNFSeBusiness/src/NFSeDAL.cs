/*
 * Maps NFSe objects to the NFSe table for the shared data-access base. It supplies the SQL texts,
 * binds object fields to parameters for inserts, updates and key lookups, and fills an object from
 * a reader row. Reads join the RPS table so query objects can filter on RPS columns, deletion is
 * refused, and every save restamps the status date. GetMax runs a separate scalar query through
 * the same query-object filters to produce the next NFSe number.
 */
using System;
using System.Data.SqlTypes;
using System.Data;
using QUAVIREX.Lince;

namespace QUAVIREX.NFSe.Business
{
    public class NFSeDAL : DALObject
    {

        private static NFSeDAL _instance;
        /// <summary>
        /// Created on first access and reused afterwards; the business object returns this same
        /// instance from GetDAL.
        /// </summary>
        public static NFSeDAL Instance
        {
            get
            {
                if (_instance == null) _instance = new NFSeDAL();
                return _instance;
            }
        }

        protected override void CreateInsertParameters(BusinessObject businessObject, System.Data.IDbCommand cmd)
        {
            NFSe _NFSe = (NFSe)businessObject;

            this.CreateKeyParameters(businessObject, cmd);
            CreateParameter(cmd, "@IDRPS", DbType.Int32, _NFSe.idRPS);
            CreateParameter(cmd, "@XMLNFSe", DbType.String, _NFSe.xmlNFSe);
            CreateParameter(cmd, "@CodigoSituacao", DbType.Int32, _NFSe.codigoSituacao);
            CreateParameter(cmd, "@SubstituidaPor", DbType.String, _NFSe.substituidaPor);
            CreateParameter(cmd, "@DataSituacao", DbType.DateTime, _NFSe.dataSituacao);
            CreateParameter(cmd, "@XMLCancelamento", DbType.String, _NFSe.xmlCancelamento);
            CreateParameter(cmd, "@XMLCancelamentoRetorno", DbType.String, _NFSe.xmlCancelamentoRetorno);
            CreateParameter(cmd, "@ErroCancelamento", DbType.String, _NFSe.erroCancelamento);
        }

        /// <summary>
        /// The key is the number plus the CNPJ column, which is filled from empresa; the update
        /// text uses both in its WHERE clause.
        /// </summary>
        protected override void CreateKeyParameters(BusinessObject businessObject, IDbCommand cmd)
        {
            NFSe _NFSe = (NFSe)businessObject;
            CreateParameter(cmd, "@NumeroNFSe", DbType.String, _NFSe.numeroNFSe);
            CreateParameter(cmd, "@CNPJ", DbType.String, _NFSe.empresa);
        }

        protected override void CreateUpdateParameters(BusinessObject businessObject, IDbCommand cmd)
        {
            NFSe _NFSe = (NFSe)businessObject;

            this.CreateKeyParameters(businessObject, cmd);
            CreateParameter(cmd, "@IDRPS", DbType.Int32, _NFSe.idRPS);
            CreateParameter(cmd, "@XMLNFSe", DbType.String, _NFSe.xmlNFSe);
            CreateParameter(cmd, "@CodigoSituacao", DbType.Int32, _NFSe.codigoSituacao);
            CreateParameter(cmd, "@SubstituidaPor", DbType.String, _NFSe.substituidaPor);
            CreateParameter(cmd, "@DataSituacao", DbType.DateTime, _NFSe.dataSituacao);
            CreateParameter(cmd, "@XMLCancelamento", DbType.String, _NFSe.xmlCancelamento);
            CreateParameter(cmd, "@XMLCancelamentoRetorno", DbType.String, _NFSe.xmlCancelamentoRetorno);
            CreateParameter(cmd, "@ErroCancelamento", DbType.String, _NFSe.erroCancelamento);
        }

        /// <summary>
        /// Fields are assigned through their properties, and EndInit sits in finally so a failing
        /// column read still ends the init phase.
        /// </summary>
        protected override void DataReaderToPersistentObject(System.Data.IDataReader dataReader, BusinessObject businessObject, string radical)
        {
            NFSe _NFSe = (NFSe)businessObject;
            _NFSe.BeginInit();
            try
            {
                _NFSe.empresa = Lince.Utils.FieldAsString(dataReader, "CNPJ");
                _NFSe.numeroNFSe = Lince.Utils.FieldAsString(dataReader, "NumeroNFSe");
                _NFSe.idRPS = Lince.Utils.FieldAsInt32(dataReader, "IDRPS");
                _NFSe.xmlNFSe = Lince.Utils.FieldAsString(dataReader, "XMLNFSe");
                // The stored integer is cast straight to the enum, so a number with no matching
                // member is kept as is.
                _NFSe.codigoSituacao = (TipoCodigoSituacaoNFSe)Lince.Utils.FieldAsInt32(dataReader, "CodigoSituacao");
                _NFSe.substituidaPor = Lince.Utils.FieldAsString(dataReader, "SubstituidaPor");
                _NFSe.dataSituacao = Lince.Utils.FieldAsDateTime (dataReader, "DataSituacao");
                _NFSe.xmlCancelamento = Lince.Utils.FieldAsString(dataReader, "XMLCancelamento");
                _NFSe.xmlCancelamentoRetorno = Lince.Utils.FieldAsString(dataReader, "XMLCancelamentoRetorno");
                _NFSe.erroCancelamento = Lince.Utils.FieldAsString(dataReader, "ErroCancelamento");

                // The codigoSituacao setter marks the object modified when the value changes, so
                // the flags are reset after loading to report the row as saved and unchanged.
                _NFSe.isRecorded = true;
                _NFSe.isModified = false;
            }
            finally
            {
                _NFSe.EndInit();
            }
        }

        protected override Type GetCollectorType()
        {
            return typeof(NFSeQry);
        }

        protected override Type GetPersistentObjectType()
        {
            return typeof(NFSe);
        }

        protected override string GetInsertStatement()
        {
            return @"INSERT INTO NFSe
                    (NumeroNFSe, IDRPS, CNPJ, XMLNFSe, CodigoSituacao, SubstituidaPor, DataSituacao, XMLCancelamento, XMLCancelamentoRetorno, ErroCancelamento)
                     VALUES
                    (@NumeroNFSe, @IDRPS, @CNPJ, @XMLNFSe, @CodigoSituacao, @SubstituidaPor, @DataSituacao, @XMLCancelamento, @XMLCancelamentoRetorno, @ErroCancelamento)
                    ";
        }

        protected override string GetUpdateStatement()
        {
            return @"UPDATE NFSe
                    SET 
                        IDRPS = @IDRPS,
                        XMLNFSe = @XMLNFSe,
                        CodigoSituacao = @CodigoSituacao,
                        SubstituidaPor = @SubstituidaPor,
                        DataSituacao = @DataSituacao,
                        XMLCancelamento = @XMLCancelamento, 
                        XMLCancelamentoRetorno = @XMLCancelamentoRetorno, 
                        ErroCancelamento = @ErroCancelamento 
                    WHERE NumeroNFSe = @NumeroNFSe
                    AND CNPJ = @CNPJ";
        }

        /// <summary>
        /// Deletion is refused: asking for the delete text always throws.
        /// </summary>
        protected override string GetDeleteStatement()
        {
            throw new Exception("Esse Registro não pode ser Excluído.");
        }

        protected override string GetSelectStatement()
        {
            // The inner join drops NFSe rows whose IDRPS has no RPS row, and it exposes alias r
            // for the RPS number filter in NFSeQry. The marker comments are where the query
            // object's conditions and ordering go.
            return @"SELECT 
                     n.NumeroNFSe,
                     n.IDRPS, 
                     n.CNPJ,
                     n.XMLNFSe,
                     n.CodigoSituacao,
                     n.SubstituidaPor,
                     n.DataSituacao,
                     n.XMLCancelamento,
                     n.XMLCancelamentoRetorno,
                     n.ErroCancelamento
                   FROM NFSe AS n
                   INNER JOIN RPS AS r
                        ON n.idRPS = r.id
                    --<where auto>--
                    --<orderby>--";
        }

        protected override string GetEntityName()
        {
            return "NFSe";
        }

        protected override void DoBeforeSave(System.Data.IDbCommand cmd, BusinessObject businessObject, ClientEnvironment clientEnvironment)
        {
            NFSe _NFSe = (NFSe)businessObject;
            base.DoBeforeSave(cmd, businessObject, clientEnvironment);            
            // Runs after the base hook and overwrites DataSituacao with the local clock on every
            // save, discarding any value the caller set.
            _NFSe.dataSituacao = DateTime.Now;
        }

        protected string GetMaxSelect()
        {
            // isnull turns "no rows" into 0, so GetMax returns 1 for an empty or fully filtered
            // table. The text column is compared as a number.
            return @"SELECT 
                    isnull (max(cast(NumeroNFSe as bigint)),0) as NumeroNFSe
                    FROM NFSe AS n
                    --<where auto>--";
        }

        /// <summary>
        /// Returns the highest stored number that passes the query's filters plus one, for example
        /// 42 when the largest is 41, and 1 when nothing matches.
        /// </summary>
        public long GetMax(QueryObject queryobject, ClientEnvironment clientEnvironment)
        {

            IDbCommand command = clientEnvironment.connection.CreateCommand();
            command.Parameters.Clear();

            SQLUtils sql = new SQLUtils(GetMaxSelect(), Lince.DataBaseType.SQLServer);

            // Conditions are added before parameters are created, both from the same query object,
            // so every @name in the final text has a value.
            queryobject.ModifySQL(sql);

            command.CommandText = sql.ToString();

            queryobject.CreateParameters(command);

            // A command on a connection with an open transaction must be enlisted in it, so this
            // read also sees the caller's uncommitted rows.
            if (clientEnvironment.transaction != null) command.Transaction = clientEnvironment.transaction;

            try
            {
                // The bigint result arrives boxed as a long, so the direct unboxing cast matches;
                // the command is disposed whether or not the query fails.
                return (long)command.ExecuteScalar() + 1;
            }
            finally
            {
                command.Dispose();
            }
            
        }

    }
}
