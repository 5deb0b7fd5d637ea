/*
 * Maps NFSe objects to the NFSe table for the shared DAL framework. It supplies the SQL, binds
 * every property as a named parameter and fills objects from readers. The key is the pair
 * NumeroNFSe and CNPJ, where CNPJ holds the empresa property. Inserts and updates bind that pair
 * through CreateKeyParameters and then the same eight data fields. The status date is restamped
 * before each save, deletion is refused, and GetMax yields the next numeric invoice number within
 * a filtered set.
 */
using System;
using System.Data;

using QUAVIREX.Lince;

namespace QUAVIREX.NFSe.Business
{
    public class NFSeDAL : DALObject
    {
        #region Constructors

        // singleton object
        public static NFSeDAL Instance
        {
            get
            {
                // Created on first access and then reused, including by NFSe.GetDAL.
                if (_instance == null) _instance =
                        new NFSeDAL();
                return _instance;
            }
        }

        private static NFSeDAL _instance = null;

        #endregion

        #region DAL NFSE

        protected override void CreateInsertParameters(BusinessObject businessObject, IDbCommand cmd)
        {
            NFSe NFSe = (NFSe)businessObject;
            
            // The key pair goes first; the remaining eight parameters match the other INSERT
            // columns one for one.
            CreateKeyParameters(businessObject, cmd);

            CreateParameter(cmd, "@IDRPS", DbType.Int32, NFSe.idRPS);
            CreateParameter(cmd, "@XMLNFSe", DbType.String, NFSe.xmlNFSe);
            // The status enum is bound as Int32, the same integer that
            // DataReaderToPersistentObject casts back to TipoCodigoSituacaoNFSe.
            CreateParameter(cmd, "@CodigoSituacao", DbType.Int32, NFSe.codigoSituacao);
            CreateParameter(cmd, "@SubstituidaPor", DbType.String, NFSe.substituidaPor);
            CreateParameter(cmd, "@DataSituacao", DbType.DateTime, NFSe.dataSituacao);
            CreateParameter(cmd, "@XMLCancelamento", DbType.String, NFSe.xmlCancelamento);
            CreateParameter(cmd, "@XMLCancelamentoRetorno", DbType.String, NFSe.xmlCancelamentoRetorno);
            CreateParameter(cmd, "@ErroCancelamento", DbType.String, NFSe.erroCancelamento);

        }

        protected override void CreateKeyParameters(BusinessObject businessObject, IDbCommand cmd)
        {
            NFSe NFSe = (NFSe)businessObject;
            
            CreateParameter(cmd, "@NumeroNFSe", DbType.String, NFSe.numeroNFSe);
            CreateParameter(cmd, "@CNPJ", DbType.String, NFSe.empresa);
        }

        protected override void CreateUpdateParameters(BusinessObject businessObject, IDbCommand cmd)
        {
            NFSe NFSe = (NFSe)businessObject;

            // The update binds the key pair for its WHERE clause and every other column for SET,
            // so each update rewrites all data columns, not only the ones that changed.
            CreateKeyParameters(businessObject, cmd);

            CreateParameter(cmd, "@IDRPS", DbType.Int32, NFSe.idRPS);
            CreateParameter(cmd, "@XMLNFSe", DbType.String, NFSe.xmlNFSe);
            CreateParameter(cmd, "@CodigoSituacao", DbType.Int32, NFSe.codigoSituacao);
            CreateParameter(cmd, "@SubstituidaPor", DbType.String, NFSe.substituidaPor);
            CreateParameter(cmd, "@DataSituacao", DbType.DateTime, NFSe.dataSituacao);
            CreateParameter(cmd, "@XMLCancelamento", DbType.String, NFSe.xmlCancelamento);
            CreateParameter(cmd, "@XMLCancelamentoRetorno", DbType.String, NFSe.xmlCancelamentoRetorno);
            CreateParameter(cmd, "@ErroCancelamento", DbType.String, NFSe.erroCancelamento);

        }

        protected override void DataReaderToPersistentObject(IDataReader dataReader, BusinessObject businessObject, String radical)
        {
            NFSe NFSe = (NFSe)businessObject;
            // Loading runs between BeginInit and EndInit, and EndInit sits in finally so the
            // object leaves init mode even if a column read throws.
            NFSe.BeginInit();

            try
            {
                NFSe.empresa   = Utils.FieldAsString(dataReader, "CNPJ");
                NFSe.numeroNFSe = Utils.FieldAsString(dataReader, "NumeroNFSe");
                NFSe.idRPS      = Utils.FieldAsInt32(dataReader,  "IDRPS");
                NFSe.xmlNFSe    = Utils.FieldAsString(dataReader, "XMLNFSe");
                NFSe.codigoSituacao = (TipoCodigoSituacaoNFSe)Utils.FieldAsInt32(dataReader, "CodigoSituacao");
                NFSe.substituidaPor = Utils.FieldAsString(dataReader, "SubstituidaPor");
                NFSe.dataSituacao   = Utils.FieldAsDateTime(dataReader, "DataSituacao");
                NFSe.xmlCancelamento = Utils.FieldAsString(dataReader, "XMLCancelamento");
                NFSe.xmlCancelamentoRetorno = Utils.FieldAsString(dataReader, "XMLCancelamentoRetorno");
                NFSe.erroCancelamento = Utils.FieldAsString(dataReader, "ErroCancelamento");
                // Marks the freshly read object as stored and unchanged, so the property
                // assignments above do not count as edits.
                NFSe.isRecorded = true;
                NFSe.isModified = false;
            }
            finally
            {
                NFSe.EndInit();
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
            // Number and CNPJ appear only in the WHERE clause, so an update can never change an
            // invoice's key.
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

        protected override string GetDeleteStatement()
        {
            // Deletion is refused outright: requesting the delete statement throws.
            throw new Exception("Esse Registro não pode ser Excluído.");
        }

        protected override string GetSelectStatement()
        {
            // The inner join on idRPS means an invoice whose RPS row is missing is not returned by
            // any select built on this statement.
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

        protected override void DoBeforeSave(IDbCommand cmd, BusinessObject businessObject, ClientEnvironment clientEnvironment)
        {
            NFSe NFSe = (NFSe)businessObject;
            //Atualiza a data da Situação da NFSe.
            base.DoBeforeSave(cmd, businessObject, clientEnvironment);
            // The base hook runs first, and then the status date is set to the current local time,
            // replacing any value the caller assigned.
            NFSe.dataSituacao = DateTime.Now;
        }

        protected string GetMaxSelect()
        {
            // Numbers are stored as text, so the maximum is taken over their bigint value, and
            // isnull turns an empty match into 0. For "99" and "120" the maximum is 120, where a
            // plain text comparison would pick "99".
            return @"SELECT 
                    isnull (max(cast(NumeroNFSe as bigint)),0) as NumeroNFSe
                    FROM NFSe AS n
                    --<where auto>--";
        }

        public long GetMax(QueryObject queryobject, ClientEnvironment clientEnvironment)
        {
            IDbCommand cmd = clientEnvironment.connection.CreateCommand();

            cmd.Parameters.Clear();
            SQLUtils handler = new SQLUtils(GetMaxSelect(), DataBaseType.SqlServer);
            // The query object appends its WHERE conditions to the handler before the command text
            // is read from it, and then it adds the parameters those conditions name.
            queryobject.ModifySQL(handler);

            cmd.CommandText = handler.ToString();

            queryobject.CreateParameters(cmd);

            if (clientEnvironment.transaction != null)
                cmd.Transaction = clientEnvironment.transaction;

            // The string column is cast to bigint in the statement, so the maximum is numeric and
            // the scalar unboxes as Int64.
            try
            {
                // With 120 as the current maximum the result is 121; with no matching rows it is
                // 1.
                return ((long)cmd.ExecuteScalar()) + 1;
            }
            finally
            {
                // The command is disposed whether the scalar succeeds or throws.
                cmd.Dispose();
            }
        }

        #endregion
    }
}
