/*
 * Maps Municipio objects to the Municipios table for the shared DAL framework. It supplies the SQL
 * statements, binds the code as @Codigo and the name as @Municipio, and fills objects from data
 * readers. Insert and update both bind the key through CreateKeyParameters first, so the key
 * parameter is declared in one place. Deletion is refused, and GetMax runs a scalar query filtered
 * by a query object and returns one more than its result.
 */
using System;
using System.Data;



using QUAVIREX.Lince;

namespace QUAVIREX.NFSe.Business
{
    public class MunicipioDAL : DALObject
    {
        #region Constructors

        // singleton object
        public static MunicipioDAL Instance
        {
            // Created on first access and reused by every later call, including Municipio.GetDAL.
            get
            {
                if (_instance == null) _instance =
                        new MunicipioDAL();
                return _instance;
            }
        }

        private static MunicipioDAL _instance = null;
        #endregion

        #region DAL  MUNICIPIO

        protected override void CreateInsertParameters(BusinessObject businessObject, IDbCommand cmd)
        {
            Municipio Municipio = (Municipio)businessObject;
            // The code is an explicit column in the INSERT, so inserting needs it as well as the
            // name.
            CreateKeyParameters(businessObject, cmd);
            CreateParameter(cmd, "@Municipio", DbType.String, Municipio.nomeMunicipio);
        }

        protected override void CreateKeyParameters(BusinessObject businessObject, IDbCommand cmd)
        {
            Municipio Municipio = (Municipio)businessObject;
            CreateParameter(cmd, "@Codigo", DbType.Int32, Municipio.codigoMunicipio);
        }

        protected override void CreateUpdateParameters(BusinessObject businessObject, IDbCommand cmd)
        {
            Municipio Municipio = (Municipio)businessObject;
            CreateKeyParameters(businessObject, cmd);
            CreateParameter(cmd, "@Municipio", DbType.String, Municipio.nomeMunicipio);
        }

        protected override void DataReaderToPersistentObject(IDataReader dataReader, BusinessObject businessObject, String radical)
        {
            Municipio Municipio = (Municipio)businessObject;
            // Loading runs between BeginInit and EndInit, and EndInit sits in a finally block so
            // the object leaves init mode even when a column read throws.
            Municipio.BeginInit();

            try
            {
                Municipio.codigoMunicipio = Utils.FieldAsInt32(dataReader, "Codigo");
                Municipio.nomeMunicipio = Utils.FieldAsString(dataReader, "Municipio");
                // The loaded object counts as stored and unchanged, so the property assignments
                // made while reading do not leave it marked as modified.
                Municipio.isRecorded = true;
                Municipio.isModified = false;
            }
            finally
            {
                Municipio.EndInit();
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
            // Deletion is refused outright: asking for the delete statement throws, so no
            // Municipio row can be removed through this class.
            throw new Exception("Esse Registro não pode ser Excluído.");
        }

        protected override string GetSelectStatement()
        {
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
            SQLUtils handler = new SQLUtils(GetMaxSelect(), DataBaseType.SqlServer);
            // The query object appends its WHERE conditions to the handler before the command text
            // is taken from it, and then it adds the matching parameters.
            queryobject.ModifySQL(handler);

            cmd.CommandText = handler.ToString();

            queryobject.CreateParameters(cmd);

            if (clientEnvironment.transaction != null)
                cmd.Transaction = clientEnvironment.transaction;

            try
            {
                // The scalar is unboxed as int and incremented, so the caller gets one past the
                // value the query returns.
                return ((int)cmd.ExecuteScalar()) + 1;
            }
            finally
            {
                cmd.Dispose();
            }
        }

        #endregion
    }
}
