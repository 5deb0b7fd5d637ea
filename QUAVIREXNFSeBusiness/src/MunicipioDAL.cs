/*
 * Maps Municipio objects to the Municipios table for the Lince DALObject base, supplying the SQL
 * texts, the parameter binding for key, insert and update, and the row-to-object copy.
 * MunicipioQry is the matching query type; its ModifySQL and CreateParameters add optional filters
 * on code and name. Deletion is refused by throwing from GetDeleteStatement. GetMax runs a scalar
 * query shaped by a query object and returns the result plus one.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using QUAVIREX.Lince;
using QUAVIREX.NFSe.Business.Properties;

namespace QUAVIREX.NFSe.Business
{
    public class MunicipioDAL : DALObject
    {
        private static MunicipioDAL _instance = null;

        /// <summary>
        /// Created on first access and reused afterwards; Municipio.GetDAL hands out this one
        /// instance.
        /// </summary>
        public static MunicipioDAL Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MunicipioDAL();
                return _instance;
            }
        }

        protected override void CreateInsertParameters(BusinessObject businessObject, IDbCommand cmd)
        {
            Municipio obj = (Municipio)businessObject;
            // Key parameters are added first so that @Codigo exists alongside @Municipio, since
            // the INSERT needs both.
            CreateKeyParameters(businessObject, cmd);
            CreateParameter(cmd, "@Municipio", DbType.String, obj.nomeMunicipio);
        }

        protected override void CreateKeyParameters(BusinessObject businessObject, IDbCommand cmd)
        {
            Municipio obj = (Municipio)businessObject;
            CreateParameter(cmd, "@Codigo", DbType.Int32, obj.codigoMunicipio);
        }

        protected override void CreateUpdateParameters(BusinessObject businessObject, IDbCommand cmd)
        {
            Municipio obj = (Municipio)businessObject;
            // The UPDATE only rewrites the name and uses @Codigo in its WHERE clause, so a
            // municipality's code cannot be changed through an update.
            CreateKeyParameters(businessObject, cmd);
            CreateParameter(cmd, "@Municipio", DbType.String, obj.nomeMunicipio);
        }

        protected override void DataReaderToPersistentObject(IDataReader dataReader, BusinessObject businessObject, string radical)
        {
            Municipio obj = (Municipio)businessObject;
            obj.BeginInit();
            try
            {
                obj.codigoMunicipio = Utils.FieldAsInt32(dataReader, "Codigo");
                obj.nomeMunicipio = Utils.FieldAsString(dataReader, "Municipio");
                // Marks the loaded object as stored and unchanged, overriding whatever the
                // property setters flagged while the fields were assigned.
                obj.isRecorded = true;
                obj.isModified = false;
            }
            finally
            {
                obj.EndInit();
            }
        }
        protected override Type GetCollectorType()
        {
            return typeof(MunicipioQry);
        }
        protected override Type GetPersistentObjectType()
        {
            return typeof(Municipio);
        }
        protected override string GetInsertStatement()
        {
            return @"INSERT INTO Municipios
                    (Codigo, Municipio)
                     VALUES
                    (@Codigo, @Municipio)
                    ";
        }
        protected override string GetUpdateStatement()
        {
            return @"UPDATE Municipios
                        SET 
                            Municipio = @Municipio
                        WHERE 
                            Codigo = @Codigo";
        }
        protected override string GetDeleteStatement()
        {
            throw new Exception("Esse Registro não pode ser Excluído.");
        }
        protected override string GetSelectStatement()
        {
            // The marker lines are SQL comments, so without a rewrite the statement returns every
            // municipality; MunicipioQry.ModifySQL adds its conditions through the SQLUtils
            // handler.
            return @"SELECT 
                    Codigo, 
                    Municipio
                   FROM Municipios
                    --<where auto>--
                    --<orderby>--";
        }
        protected override string GetEntityName()
        {
            return "Municipio";
        }

        protected string GetMaxSelect()
        {
            return "";
        }

        public int GetMax(QueryObject queryobject, ClientEnvironment clientEnvironment)
        {
            IDbCommand cmd = clientEnvironment.connection.CreateCommand();
            cmd.Parameters.Clear();
            SQLUtils sqlHandler = new SQLUtils(GetMaxSelect(), DataBaseType.SqlServer);
            // ModifySQL runs before CommandText is read so the query object's conditions are in
            // the text. CreateParameters then adds the parameters those conditions refer to.
            queryobject.ModifySQL(sqlHandler);
            cmd.CommandText = sqlHandler.ToString();
            queryobject.CreateParameters(cmd);
            // SqlClient rejects a command on a connection that has a pending local transaction
            // unless the command is assigned to that transaction.
            if (clientEnvironment.transaction != null)
                cmd.Transaction = clientEnvironment.transaction;
            try
            {
                // The scalar is cast to int and incremented, so a result of 7 returns 8. The
                // command is disposed in finally whether or not the call succeeds.
                return (int)cmd.ExecuteScalar() + 1;
            }
            finally
            {
                cmd.Dispose();
            }
        }

    }

    /// <summary>
    /// Query object for Municipio. A null or empty filter property adds neither a condition nor a
    /// parameter, so with both empty every row matches; each parameter is created under the same
    /// test as its condition, which keeps them paired.
    /// </summary>
    public class MunicipioQry : QueryObject
    {
        public MunicipioQry()
            : base(string.Empty)
        {
        }
        private string _codigoMunicipio;
        private string _nomeMunicipio;

        public string codigoMunicipio { get { return _codigoMunicipio; } set { _codigoMunicipio = value; } }
        public string nomeMunicipio { get { return _nomeMunicipio; } set { _nomeMunicipio = value; } }

        public override void CreateParameters(IDbCommand cmd)
        {
            if (!string.IsNullOrEmpty(codigoMunicipio)) CreateParameter(cmd, "@Codigo", DbType.Int32, codigoMunicipio);
            if (!string.IsNullOrEmpty(nomeMunicipio)) CreateParameter(cmd, "@Municipio", DbType.String, nomeMunicipio);
        }
        public override void ModifySQL(SQLUtils handler)
        {
            if (!string.IsNullOrEmpty(codigoMunicipio)) handler.handleSQLAppendWhere(prefix + "Codigo = @Codigo");
            if (!string.IsNullOrEmpty(nomeMunicipio)) handler.handleSQLAppendWhere(prefix + "Municipio = @Municipio");
        }
        public override void SetKey(BusinessObject businessObject)
        {
            Municipio p = (Municipio)businessObject;
            codigoMunicipio = p.codigoMunicipio.ToString();
        }

        public override void SetKey(string keyString)
        {
            codigoMunicipio = keyString;
        }
    }
}
