/*
 * Maps Lote objects to the Lotes table and computes the next free lot number. It supplies the SQL
 * text for select, insert and update, fills command parameters from a lot and copies reader rows
 * back into a lot. Insert and update both call CreateKeyParameters first, so the pair NumeroLote
 * and CNPJ identifies the row in both statements. Lots are reached through the shared Instance
 * that Lote.GetDAL returns. Row queries go through LoteQry, whose ModifySQL adds its conditions to
 * the select text.
 */
using System;
using QUAVIREX.Lince;
using System.Data;
using QUAVIREX.NFSe.Business;

namespace QUAVIREX.NFSe.Business
{
    public class LoteDAL : DALObject
    {
        /// <summary>
        /// Created on the first read of Instance and reused afterwards.
        /// </summary>
        private static LoteDAL _instance = null;

        public static LoteDAL Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new LoteDAL();

                return _instance;
            }
        }

        #region DALObject Members

        protected override void CreateInsertParameters(BusinessObject businessObject, IDbCommand cmd)
        {
            Lote lote = (Lote)businessObject;
            // Adds @NumeroLote and @CNPJ, which the insert statement needs alongside the value
            // columns added below.
            CreateKeyParameters(businessObject, cmd);
            CreateParameter(cmd, "@XMLLote", DbType.String, lote.xmlLote);
            // The enum goes in as an Int32 parameter; DataReaderToPersistentObject casts the
            // stored integer back to TipoModoComunicacao, and CodigoSituacao is handled the same
            // way.
            CreateParameter(cmd, "@ModoComunicacao", DbType.Int32, lote.modoComunicacao);
            CreateParameter(cmd, "@CodigoSituacao", DbType.Int32, lote.codigoSituacao);
            CreateParameter(cmd, "@XMLRetorno", DbType.String, lote.xmlRetorno);
            CreateParameter(cmd, "@DataSituacao", DbType.DateTime, lote.dataSituacao);
            CreateParameter(cmd, "@Protocolo", DbType.String, lote.protocolo);
            CreateParameter(cmd, "@ErrosValidacaoXML", DbType.String, lote.errosValidacaoXML);
            CreateParameter(cmd, "@erroEnvio", DbType.Boolean, lote.erroEnvio);

        }

        protected override void CreateKeyParameters(BusinessObject businessObject, IDbCommand cmd)
        {
            Lote lote = (Lote)businessObject;
            CreateParameter(cmd, "@NumeroLote", DbType.Int32, lote.numeroLote);
            CreateParameter(cmd, "@CNPJ", DbType.String, lote.empresa);
        }

        protected override void CreateUpdateParameters(BusinessObject businessObject, IDbCommand cmd)
        {
            Lote lote = (Lote)businessObject;
            // Here the key parameters feed the WHERE clause, so only the row with this lot number
            // and CNPJ changes; the update never sets the key columns themselves.
            CreateKeyParameters(businessObject, cmd);
            CreateParameter(cmd, "@XMLLote", DbType.String, lote.xmlLote);
            CreateParameter(cmd, "@ModoComunicacao", DbType.Int32, lote.modoComunicacao);
            CreateParameter(cmd, "@CodigoSituacao", DbType.Int32, lote.codigoSituacao);
            CreateParameter(cmd, "@XMLRetorno", DbType.String, lote.xmlRetorno);
            CreateParameter(cmd, "@DataSituacao", DbType.DateTime, lote.dataSituacao);
            CreateParameter(cmd, "@Protocolo", DbType.String, lote.protocolo);
            CreateParameter(cmd, "@ErrosValidacaoXML", DbType.String, lote.errosValidacaoXML);
            CreateParameter(cmd, "@erroEnvio", DbType.Boolean, lote.erroEnvio);
        }

        protected override void DataReaderToPersistentObject(IDataReader dataReader, BusinessObject businessObject, string radical)
        {
            Lote lote = (Lote)businessObject;
            // Field assignments run between BeginInit and EndInit, and EndInit sits in finally so
            // it runs even when reading a field throws.
            lote.BeginInit();
            try
            {
                lote.empresa = Utils.FieldAsString(dataReader, "CNPJ");
                lote.numeroLote = Utils.FieldAsInt32(dataReader, "NumeroLote");
                lote.xmlLote = Utils.FieldAsString(dataReader, "XMLLote");
                lote.modoComunicacao = (TipoModoComunicacao)Utils.FieldAsInt32(dataReader, "ModoComunicacao");
                lote.codigoSituacao = (TipoCodigoSituacaoLote)Utils.FieldAsInt32(dataReader, "CodigoSituacao");
                lote.xmlRetorno = Utils.FieldAsString(dataReader, "XMLRetorno");
                lote.dataSituacao = Utils.FieldAsDateTime(dataReader, "DataSituacao");
                lote.protocolo = Utils.FieldAsString(dataReader, "Protocolo");
                lote.errosValidacaoXML = Utils.FieldAsString(dataReader, "ErrosValidacaoXML");
                lote.erroEnvio = Utils.FieldAsBoolean(dataReader, "erroEnvio");

                // Set last because the enum setters above mark the object modified; clearing the
                // flag here makes a freshly loaded lot read as stored and unchanged.
                lote.isRecorded = true;
                lote.isModified = false;
            }
            finally
            {
                lote.EndInit();
            }
        }

        protected override Type GetCollectorType()
        {
            return typeof(LoteQry);
        }


        protected override Type GetPersistentObjectType()
        {
            return typeof(Lote);
        }

        protected override string GetInsertStatement()
        {
            return @"INSERT INTO Lotes
                    (NumeroLote, CNPJ, XMLLote, CodigoSituacao, ModoComunicacao, DataSituacao, XMLRetorno, Protocolo, ErrosValidacaoXML, erroEnvio)
                     VALUES
                    (@NumeroLote, @CNPJ, @XMLLote, @CodigoSituacao, @ModoComunicacao, @DataSituacao, @XMLRetorno, @Protocolo, @ErrosValidacaoXML, @erroEnvio)
                    ";
        }

        protected override string GetUpdateStatement()
        {
            return @"UPDATE Lotes
                        SET 
                            XMLLote = @XMLLote,
                            CodigoSituacao = @CodigoSituacao,
                            ModoComunicacao = @ModoComunicacao,
                            DataSituacao = @DataSituacao,
                            XMLRetorno = @XMLRetorno,
                            Protocolo = @Protocolo,
                            ErrosValidacaoXML = @ErrosValidacaoXML,
                            erroEnvio = @erroEnvio
                        WHERE 
                            NumeroLote = @NumeroLote
                            AND CNPJ = @CNPJ";
        }

        protected override string GetDeleteStatement()
        {
            // Lots are not removed through this layer: a delete request ends in this exception.
            throw new Exception("Esse Registro não pode ser Excluído.");
        }

        protected override String GetSelectStatement()
        {
            // The marker comment lines stay in the text for SQLUtils, which places the conditions
            // and ordering from LoteQry.ModifySQL there.
            return @"SELECT 
                    NumeroLote, 
                    CNPJ,
                    XMLLote,
                    CodigoSituacao,
                    ModoComunicacao,
                    XMLRetorno,
                    DataSituacao,
                    Protocolo,
                    ErrosValidacaoXML,
                    erroEnvio
                   FROM Lotes
                    --<where auto>--
                    --<orderby>--";
        }

        #endregion

        protected override string GetEntityName()
        {
            return "Lote";
        }

        protected String GetMaxSelect()
        {
            // isnull turns the empty MAX into 0, so when no rows match, GetMax returns 1.
            return @"SELECT 
                    isnull (max(NumeroLote),0) as NumeroLote
                    FROM Lotes
                    --<where auto>--";
        }

        protected override void DoBeforeSave(IDbCommand cmd, BusinessObject businessObject, ClientEnvironment clientEnvironment)
        {
            Lote lote = (Lote)businessObject;
            base.DoBeforeSave(cmd, businessObject, clientEnvironment);
            // Runs after the base step and overwrites whatever dataSituacao held, so a saved lot
            // carries the local time of its last save.
            lote.dataSituacao = DateTime.Now;
        }

        public int GetMax(QueryObject queryobject, ClientEnvironment clientEnvironment)
        {
            IDbCommand cmd = clientEnvironment.connection.CreateCommand();
            cmd.Parameters.Clear();
            SQLUtils sqlHandler = new SQLUtils(GetMaxSelect(), DataBaseType.SQLServer);

            // The query's conditions go into this text, so a LoteQry with empresa set yields the
            // next number for that CNPJ only; with no filter the maximum spans the whole table.
            queryobject.ModifySQL(sqlHandler);
            cmd.CommandText = sqlHandler.ToString();
            queryobject.CreateParameters(cmd);

            // Joins the caller's transaction when there is one, so the read runs inside it.
            if (clientEnvironment.transaction != null)
                cmd.Transaction = clientEnvironment.transaction;

            try
            {
                // The scalar is the highest existing number plus one: a maximum of 41 gives 42.
                // The finally disposes the command even when the query or the cast throws.
                return (int)cmd.ExecuteScalar() + 1;
            }
            finally
            {
                cmd.Dispose();
            }
        }
    }
}
