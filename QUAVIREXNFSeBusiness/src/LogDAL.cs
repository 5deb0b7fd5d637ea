/*
 * Maps Log objects to the Logs table. It supplies the SQL text, fills command parameters for
 * insert and update, loads reader rows back into Log objects, and computes the next ID.
 * CreateKeyParameters adds only @CNPJ, so the insert and update builders call it first and then
 * add their own parameters. The INSERT names no ID, while the UPDATE binds @ID for its WHERE
 * clause. DoBeforeSave overwrites dataHora with the local clock after the base hook, and asking
 * for a delete statement throws, so no delete SQL is ever produced for Log.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

using QUAVIREX.Lince;

namespace QUAVIREX.NFSe.Business
{
    /// <summary>
    /// Generic description of class Log
    /// </summary>
    public class LogDAL : DALObject
    {
        #region	Singleton Pattern

        static LogDAL _instance;
        /// <summary>
        /// The instance is created on the first read and the same object is returned for every
        /// later read.
        /// </summary>
        public static LogDAL Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new LogDAL();
                return _instance;
            }
        }
        #endregion
        #region Data Access Methods



        protected override  void CreateInsertParameters(QUAVIREX.Lince.BusinessObject businessObject, IDbCommand cmd)
        {
          
            Log log = (Log)businessObject;
            // Key parameters come first so @CNPJ is on the command. The INSERT text names only
            // @CNPJ, @Mensagem and @DataHora.
            CreateKeyParameters(businessObject, cmd);
            CreateParameter(cmd, "@Mensagem", DbType.String, log.mensagem);
            CreateParameter(cmd, "@DataHora", DbType.DateTime, log.dataHora);
            
        }

        protected override  void CreateKeyParameters(QUAVIREX.Lince.BusinessObject businessObject, IDbCommand cmd)
        {
            Log log = (Log)businessObject ;
            CreateParameter(cmd, "@CNPJ", DbType.String, log.empresa);
            
            
        }

        protected override  void CreateUpdateParameters(QUAVIREX.Lince.BusinessObject businessObject, IDbCommand cmd)
        {
            Log log = (Log)businessObject;
            CreateKeyParameters(businessObject, cmd);
            // @ID is added here and not in CreateKeyParameters because only the UPDATE's WHERE
            // uses ID, together with CNPJ.
            CreateParameter(cmd, "@ID", DbType.Int32, log.id);
            CreateParameter(cmd, "@Mensagem", DbType.String, log.mensagem);
            CreateParameter(cmd, "@DataHora", DbType.DateTime, log.dataHora);
        
            
        }

        protected override  void DataReaderToPersistentObject(IDataReader dataReader, QUAVIREX.Lince.BusinessObject businessObject, string radical)
        {
            Log log = (Log)businessObject;
            // BeginInit and EndInit bracket the field loads, and the finally makes EndInit run
            // even if reading a column throws.
            businessObject.BeginInit();
            try
            {
                log.empresa = Utils.FieldAsString(dataReader, "CNPJ");
                log.id = Utils.FieldAsInt32(dataReader, "ID");
                log.mensagem = Utils.FieldAsString(dataReader, "Mensagem");
                log.dataHora = Utils.FieldAsDateTime(dataReader, "DataHora");
                // A freshly loaded object is flagged as already stored and not modified.
                log.isRecorded = true;
                log.isModified = false;
            }
            finally
            {
                businessObject.EndInit();
            }
        }

        protected override  Type GetCollectorType()
        {
            // LogQry is the filter type used to build WHERE clauses for this entity.
            return typeof(LogQry);
        }

        protected override  Type GetPersistentObjectType()
        {
            return typeof(Log);
        }

        protected override  string GetInsertStatement()
        {
            return @"INSERT INTO Logs
                    (CNPJ, Mensagem, DataHora)
                     VALUES
                    (@CNPJ, @Mensagem, @DataHora)
                    ";
        }

        protected override  string GetUpdateStatement()
        {
            return @"UPDATE Logs
                        SET 
                            Mensagem = @Mensagem,
                            DataHora = @DataHora
                        WHERE 
                            ID = @ID
                            AND CNPJ = @CNPJ";
        }

        protected override  string GetDeleteStatement()
        {
            throw new Exception("Esse Registro não pode ser Excluído.");
        }

        protected override  string GetSelectStatement()
        {
            // The marker comments are left in the text for the SQLUtils handler to work on.
            // Because they are SQL comments, they are inert if nothing replaces them.
            return @"SELECT 
                    ID, 
                    CNPJ,
                    Mensagem,
                    DataHora
                   FROM Logs
                    --<where auto>--
                    --<orderby>--";
        }
        
        protected override  string GetEntityName()
        {
            return "Log";
        }
        protected string GetMaxSelect()
        {
            // isnull turns the NULL that max returns when no row matches into 0, so GetMax yields
            // 1 for a company's first log.
            return @"SELECT 
                    isnull (max(ID),0) as ID
                    FROM Logs
                    --<where auto>--";
        }
        protected override void DoBeforeSave(IDbCommand cmd, BusinessObject businessObject, ClientEnvironment clientEnvironment)
        {
            Log log = (Log)businessObject;
            base.DoBeforeSave(cmd, businessObject, clientEnvironment);
            // The timestamp is set after the base hook runs, so the value stored on the object is
            // the current local time whatever the caller set.
            log.dataHora = DateTime.Now; 
        }
        #endregion
        /// <summary>
        /// Example: with a LogQry whose empresa is set, the query becomes the max ID for that CNPJ;
        /// if that max is 41, the method returns 42.
        /// </summary>
        public int GetMax(QueryObject queryobject, ClientEnvironment clientEnvironment)
        {
            IDbCommand cmd = clientEnvironment.connection.CreateCommand();
            cmd.Parameters.Clear();
            SQLUtils handler = new SQLUtils(GetMaxSelect(), DataBaseType.SQLServer);
            // ModifySQL must run before handler.ToString so the WHERE conditions are in the text.
            // CreateParameters then adds the values those conditions name.
            queryobject.ModifySQL(handler);
            cmd.CommandText = handler.ToString();
            queryobject.CreateParameters(cmd);

            // SQL Server rejects a command on a connection with a pending local transaction unless
            // the command is enlisted in it.
            if (clientEnvironment.transaction != null)
                cmd.Transaction = clientEnvironment.transaction;

            try
            {
                // ExecuteScalar returns the single ID column boxed as an object. It is unboxed to
                // int and incremented, and the finally disposes the command whether or not this
                // throws.
                return (int)cmd.ExecuteScalar() + 1;
            }
            finally
            {
                cmd.Dispose();
            }

        }

    }
}
