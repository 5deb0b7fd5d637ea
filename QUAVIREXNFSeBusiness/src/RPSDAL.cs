/*
 * Persists RPS objects to the RPS table through the base DALObject. The class supplies the SQL
 * text for insert, update and select, binds parameters from the object's properties, and maps
 * reader rows back into RPS instances. Deletes always throw, and every save stamps dataSituacao
 * with the current local time. GetMax runs a scalar query whose filters come from a query object
 * and returns the result plus one.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using QUAVIREX.Lince;

namespace QUAVIREX.NFSe.Business
{
    public class RPSDAL : DALObject
    {
        // access to the singleton instance
        private static RPSDAL              _instance;

        /// <summary>
        /// The instance is created on first read and reused afterwards. It is declared with 'new'
        /// to hide the base class's Instance.
        /// </summary>
        public new static RPSDAL         Instance
        {
            get { if (_instance == null) _instance = new RPSDAL(); return _instance; }
        }


        /// <summary>
        /// Insert binds the four key columns plus the four data columns. The names must match the
        /// placeholders in GetInsertStatement, and ID is not bound because the insert does not list
        /// it.
        /// </summary>
        protected override void CreateInsertParameters( BusinessObject businessObject,
                                                        IDbCommand     cmd)
        {
            RPS instance = (RPS) businessObject;

            
            CreateKeyParameters( businessObject, cmd );
            CreateParameter( cmd, "@CodigoSituacao", DbType.Int32, instance.codigoSituacao );
            CreateParameter( cmd, "@ErrosValidacaoXML", DbType.String, instance.errosValidacaoXML );
            CreateParameter( cmd, "@XMLRPS", DbType.String, instance.xmlRPS);
            CreateParameter( cmd, "@DataSituacao", DbType.DateTime, instance.dataSituacao);            
        }


        /// <summary>
        /// These four values identify a row. They feed the WHERE clause of the update, and empresa
        /// is stored in the CNPJ column.
        /// </summary>
        protected override void CreateKeyParameters( BusinessObject businessObject,
                                                     IDbCommand     cmd)
        {
            RPS instance = (RPS)businessObject;

            CreateParameter( cmd, "@NumeroRPS", DbType.String, instance.numeroRPS );
            CreateParameter( cmd, "@SerieRPS", DbType.String, instance.serieRPS);
            CreateParameter( cmd, "@CNPJ",     DbType.String, instance.empresa );
            CreateParameter( cmd, "@NumeroLote",     DbType.Int32, instance.numeroLote );
            
        }


        /// <summary>
        /// The key parameters feed the update's WHERE clause, and the other four values feed its
        /// SET list, so only status, errors, XML and date change on update.
        /// </summary>
        protected override void CreateUpdateParameters( BusinessObject businessObject,
                                                        IDbCommand     cmd)
        {
            RPS instance = (RPS)businessObject;

            CreateKeyParameters(businessObject, cmd);
            CreateParameter(cmd, "@codigoSituacao", DbType.Int32, instance.codigoSituacao);
            CreateParameter(cmd, "@ErrosValidacaoXML", DbType.String, instance.errosValidacaoXML);
            CreateParameter(cmd, "@XMLRPS", DbType.String, instance.xmlRPS);
            CreateParameter(cmd, "@DataSituacao", DbType.DateTime, instance.dataSituacao);

        }


        /// <summary>
        /// Maps the result from an IDataReader into an instance of the BusinessObject
        /// </summary>
        /// <param name="dataReader">the data reader to use</param>
        /// <param name="businessObject">the output business object</param>
        /// <param name="radical">IGNORED here since it's a standalone table</param>
        protected override void DataReaderToPersistentObject(IDataReader dataReader,
                                                             BusinessObject businessObject,
                                                             string radical)
        {
            RPS instance = (RPS) businessObject;
            // BeginInit and EndInit bracket the loading, and the finally block makes EndInit run
            // even when reading a field throws.
            instance.BeginInit();

            try
            {
                instance.id                   = Utils.FieldAsInt32 ( dataReader, "ID"                       );
                instance.empresa              = Utils.FieldAsString ( dataReader, "CNPJ" );
                instance.numeroRPS            = Utils.FieldAsString ( dataReader, "NumeroRPS"               );
                instance.serieRPS             = Utils.FieldAsString ( dataReader, "SerieRPS");
                instance.numeroLote           = Utils.FieldAsInt32 ( dataReader, "NumeroLote" );
                // The stored integer is cast straight to the enum with no range check, so any
                // number read becomes an enum value.
                instance.codigoSituacao       = (TipoCodigoSituacaoRPS) Utils.FieldAsInt32      ( dataReader, "CodigoSituacao");
                instance.errosValidacaoXML    = Utils.FieldAsString ( dataReader, "ErrosValidacaoXML" );
                instance.xmlRPS                  = Utils.FieldAsString ( dataReader, "XMLRPS");
                instance.dataSituacao = Utils.FieldAsDateTime(dataReader, "DataSituacao");

                // The reset of isModified has to come last, because the codigoSituacao setter
                // above marks the object modified whenever the loaded status differs from the
                // default.
                instance.isRecorded          = true;
                instance.isModified          = false;
            }
            finally
            {
                instance.EndInit();
            }
        }

        /// <summary>
        /// This tells the base class which query type goes with this DAL.
        /// </summary>
        protected override Type GetCollectorType()
        {
            return typeof(RPSQry);
        }

        protected override Type GetPersistentObjectType()
        {
            return typeof(RPS);
        }

        protected override String GetInsertStatement()
        {
            // ID is left out of the column list. The column order is independent of the order in
            // which parameters were created, because they are matched by name.
            return @"INSERT INTO RPS
                    ( NumeroRPS, SerieRPS, NumeroLote, CNPJ, CodigoSituacao, ErrosValidacaoXML, XMLRPS, DataSituacao)
                     VALUES
                    ( @NumeroRPS, @SerieRPS, @NumeroLote, @CNPJ, @CodigoSituacao, @ErrosValidacaoXML, @XMLRPS, @DataSituacao)
                    ";
        }


        protected override String GetUpdateStatement()
        {
            // The key columns appear only in WHERE, so an update cannot change which row an RPS
            // refers to.
            return @"UPDATE RPS
                    SET
                        
                        CodigoSituacao = @CodigoSituacao,
                        ErrosValidacaoXML = @ErrosValidacaoXML,
                        XMLRPS = @XMLRPS,
                        DataSituacao = @DataSituacao
                    WHERE 
                        NumeroRPS = @NumeroRPS and
                        SerieRPS = @SerieRPS and
                        NumeroLote = @NumeroLote and
                        CNPJ = @CNPJ
                    ";
        }

        protected override String GetDeleteStatement()
        {
            // Requesting a delete statement throws, so any delete through this DAL fails before
            // SQL is run.
            throw new Exception("Esse Registro não pode ser Excluído.");
        }


        protected override string GetSelectStatement()
        {
            // The two markers are SQL comments, so the statement still runs unchanged if no where
            // or order-by text is placed there.
            return @"SELECT
                    ID, 
                    NumeroRPS,
                    SerieRPS,
                    NumeroLote, 
                    CNPJ,
                    CodigoSituacao,
                    ErrosValidacaoXML,
                    XMLRPS,
                    DataSituacao
                   FROM RPS
                    --<where auto>--
                    --<orderby>--";
         }


        protected override string GetEntityName()
        {
            return "RPS";
        }

        /// <summary>
        /// Every save overwrites dataSituacao with DateTime.Now after the base step, so any date
        /// the caller set is replaced.
        /// </summary>
        protected override void DoBeforeSave(System.Data.IDbCommand cmd, BusinessObject businessObject, ClientEnvironment clientEnvironment)
        {
            RPS instance = (RPS)businessObject;

            base.DoBeforeSave(cmd, businessObject, clientEnvironment);
            instance.dataSituacao = DateTime.Now;
            
        }

        protected string GetMaxSelect()
        {
            return @"";
        }

        /// <summary>
        /// This builds the command text from GetMaxSelect as altered by the query object's
        /// ModifySQL, and binds that object's parameters. It joins the current transaction if there
        /// is one and returns the scalar plus one, so 41 gives 42. The cast throws if the scalar is
        /// null or DBNull, and the command is disposed either way.
        /// </summary>
        public int GetMax(QueryObject queryobject, ClientEnvironment clientEnvironment)
        {
            IDbCommand cmd = clientEnvironment.connection.CreateCommand();
            cmd.Parameters.Clear();
            
            SQLUtils sqlUtils = new SQLUtils(GetMaxSelect(), DataBaseType.SQLServer);
            queryobject.ModifySQL(sqlUtils);
            cmd.CommandText = sqlUtils.ToString();
            queryobject.CreateParameters(cmd);

            if (clientEnvironment.transaction != null)
                cmd.Transaction = clientEnvironment.transaction;



            try
            {
                return (Int32)cmd.ExecuteScalar() + 1;
            }
            finally
            {
                cmd.Dispose();
            }
        }
    }
}
