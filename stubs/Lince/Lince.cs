// Stand-in for the QUAVIREX.Lince data framework (the maker's own, not to be had), written from
// its callers in this project: only the members they use, as plain ADO.NET over any IDbConnection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;

namespace QUAVIREX.Lince
{
    /// <summary>Dialect given to SQLUtils; both spellings appear in the callers.</summary>
    public enum DataBaseType
    {
        SqlServer = 0,
        SQLServer = 0
    }

    /// <summary>The open connection (and optional transaction) every DAL call works on.</summary>
    public class ClientEnvironment
    {
        public ClientEnvironment(IDbConnection connection)
        {
            this.connection = connection;
        }

        public IDbConnection connection { get; set; }

        /// <summary>When not null, every command made by the DALs joins it.</summary>
        public IDbTransaction transaction { get; set; }
    }

    /// <summary>A persisted object. New objects are inserted by Save, loaded ones updated.</summary>
    public abstract class BusinessObject
    {
        /// <summary>Set by the setters when a value changes; cleared by a load or a save.</summary>
        public bool isModified;

        /// <summary>True once the object is in the database (loaded or saved).</summary>
        public bool isRecorded;

        /// <summary>The environment the object was last loaded or saved with.</summary>
        public ClientEnvironment clientEnvironment;

        protected void SetIfChanged<T>(ref T field, T value)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                isModified = true;
            }
        }

        // Loading brackets. The DALs reset isRecorded/isModified themselves after filling the
        // object, so nothing needs to change here.
        public void BeginInit() { }
        public void EndInit() { }

        public void Save(ClientEnvironment clientEnvironment)
        {
            GetDAL().Save(this, clientEnvironment);
        }

        public abstract DALObject GetDAL();
        public abstract string GetKeyString();
        public abstract void SetKey(string keyString);
        public abstract string GetObjectDescription();
    }

    /// <summary>Filter for a DAL's select: adds WHERE/ORDER BY text and the matching parameters.</summary>
    public abstract class QueryObject
    {
        private readonly string _prefix;

        protected QueryObject(string prefix)
        {
            _prefix = prefix ?? string.Empty;
        }

        /// <summary>Text put before the column names of the conditions (e.g. a table alias).</summary>
        public string prefix { get { return _prefix; } }

        public abstract void CreateParameters(IDbCommand cmd);
        public abstract void ModifySQL(SQLUtils handler);
        public abstract void SetKey(BusinessObject businessObject);
        public abstract void SetKey(string keyString);

        protected static void CreateParameter(IDbCommand cmd, string name, DbType type, object value)
        {
            DALObject.CreateParameter(cmd, name, type, value);
        }
    }

    /// <summary>
    /// Fills the markers of a statement: conditions joined with AND go as "WHERE ..." into
    /// --&lt;where auto&gt;--, the order text (given whole, e.g. "order by X") into --&lt;orderby&gt;--.
    /// </summary>
    public class SQLUtils
    {
        private const string WhereMarker = "--<where auto>--";
        private const string OrderByMarker = "--<orderby>--";

        private readonly string _sql;
        private readonly List<string> _where = new List<string>();
        private string _orderBy = string.Empty;

        public SQLUtils(string sql, DataBaseType dataBaseType)
        {
            _sql = sql ?? string.Empty;
        }

        public void handleSQLAppendWhere(string condition)
        {
            _where.Add(condition);
        }

        public void handleSQLAppendOrderBy(string orderBy)
        {
            _orderBy = _orderBy.Length == 0 ? orderBy : _orderBy + " " + orderBy;
        }

        public override string ToString()
        {
            string where = _where.Count == 0 ? string.Empty : "WHERE " + string.Join(" AND ", _where.ToArray());
            return _sql.Replace(WhereMarker, where).Replace(OrderByMarker, _orderBy);
        }
    }

    /// <summary>
    /// Data access for one kind of BusinessObject: the subclass gives the SQL texts, the
    /// parameters and the reader mapping; this class runs them.
    /// </summary>
    public abstract class DALObject
    {
        protected abstract void CreateInsertParameters(BusinessObject businessObject, IDbCommand cmd);
        protected abstract void CreateKeyParameters(BusinessObject businessObject, IDbCommand cmd);
        protected abstract void CreateUpdateParameters(BusinessObject businessObject, IDbCommand cmd);
        protected abstract void DataReaderToPersistentObject(IDataReader dataReader, BusinessObject businessObject, string radical);
        protected abstract Type GetCollectorType();
        protected abstract Type GetPersistentObjectType();
        protected abstract string GetInsertStatement();
        protected abstract string GetUpdateStatement();
        protected abstract string GetDeleteStatement();
        protected abstract string GetSelectStatement();
        protected abstract string GetEntityName();

        /// <summary>Runs before the save's parameters are made, so what it sets on the object is written.</summary>
        protected virtual void DoBeforeSave(IDbCommand cmd, BusinessObject businessObject, ClientEnvironment clientEnvironment)
        {
        }

        /// <summary>
        /// Adds a parameter, converting the value to the CLR type of the DbType ("5" or an enum to
        /// Int32, and so on); null becomes DBNull.Value.
        /// </summary>
        public static void CreateParameter(IDbCommand cmd, string name, DbType type, object value)
        {
            IDbDataParameter p = cmd.CreateParameter();
            p.ParameterName = name;
            p.DbType = type;
            p.Value = ConvertValue(type, value);
            cmd.Parameters.Add(p);
        }

        private static object ConvertValue(DbType type, object value)
        {
            if (value == null || value is DBNull)
                return DBNull.Value;
            Type target;
            switch (type)
            {
                case DbType.String:
                case DbType.AnsiString:
                case DbType.StringFixedLength:
                case DbType.AnsiStringFixedLength:
                    target = typeof(string); break;
                case DbType.Int16: target = typeof(short); break;
                case DbType.Int32: target = typeof(int); break;
                case DbType.Int64: target = typeof(long); break;
                case DbType.Boolean: target = typeof(bool); break;
                case DbType.Date:
                case DbType.DateTime:
                case DbType.DateTime2:
                    target = typeof(DateTime); break;
                case DbType.Decimal:
                case DbType.Currency:
                    target = typeof(decimal); break;
                case DbType.Double: target = typeof(double); break;
                default: return value;
            }
            if (value.GetType() == target)
                return value;
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Loads the object whose key string is given (parsed by the query class's SetKey(string));
        /// null when no row matches, the first one when several do.
        /// </summary>
        public BusinessObject Find(string key, ClientEnvironment clientEnvironment)
        {
            QueryObject query = (QueryObject)Activator.CreateInstance(GetCollectorType());
            query.SetKey(key);
            ArrayList list = GetInstances(query, clientEnvironment);
            return list.Count > 0 ? (BusinessObject)list[0] : null;
        }

        /// <summary>Runs the select filtered by the query; one new object per row, in row order.</summary>
        public ArrayList GetInstances(QueryObject query, ClientEnvironment clientEnvironment)
        {
            IDbCommand cmd = NewCommand(clientEnvironment);
            SQLUtils sql = new SQLUtils(GetSelectStatement(), DataBaseType.SqlServer);
            query.ModifySQL(sql);
            cmd.CommandText = sql.ToString();
            query.CreateParameters(cmd);

            ArrayList list = new ArrayList();
            using (IDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    BusinessObject obj = (BusinessObject)Activator.CreateInstance(GetPersistentObjectType());
                    obj.clientEnvironment = clientEnvironment;
                    DataReaderToPersistentObject(reader, obj, query.prefix);
                    list.Add(obj);
                }
            }
            return list;
        }

        /// <summary>
        /// Inserts the object when it is not recorded yet, else updates it; afterwards it is
        /// recorded and unmodified. The insert statements return nothing, so a database-made ID
        /// (RPS, Logs) is not read back: load the object again to get it.
        /// </summary>
        public void Save(BusinessObject businessObject, ClientEnvironment clientEnvironment)
        {
            IDbCommand cmd = NewCommand(clientEnvironment);
            DoBeforeSave(cmd, businessObject, clientEnvironment);
            if (!businessObject.isRecorded)
            {
                cmd.CommandText = GetInsertStatement();
                CreateInsertParameters(businessObject, cmd);
            }
            else
            {
                cmd.CommandText = GetUpdateStatement();
                CreateUpdateParameters(businessObject, cmd);
            }
            cmd.ExecuteNonQuery();
            businessObject.isRecorded = true;
            businessObject.isModified = false;
            businessObject.clientEnvironment = clientEnvironment;
        }

        private static IDbCommand NewCommand(ClientEnvironment clientEnvironment)
        {
            IDbCommand cmd = clientEnvironment.connection.CreateCommand();
            if (clientEnvironment.transaction != null)
                cmd.Transaction = clientEnvironment.transaction;
            return cmd;
        }
    }

    /// <summary>Reader helpers: columns are found ignoring case, DBNull reads as the type's default.</summary>
    public static class Utils
    {
        private static object Field(IDataReader reader, string column)
        {
            for (int i = 0; i < reader.FieldCount; i++)
                if (string.Equals(reader.GetName(i), column, StringComparison.OrdinalIgnoreCase))
                    return reader.GetValue(i);
            throw new IndexOutOfRangeException("Column not found: " + column);
        }

        /// <summary>NULL reads as "" (not null).</summary>
        public static string FieldAsString(IDataReader reader, string column)
        {
            object v = Field(reader, column);
            return v is DBNull ? string.Empty : Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        public static int FieldAsInt32(IDataReader reader, string column)
        {
            object v = Field(reader, column);
            return v is DBNull ? 0 : Convert.ToInt32(v, CultureInfo.InvariantCulture);
        }

        public static DateTime FieldAsDateTime(IDataReader reader, string column)
        {
            object v = Field(reader, column);
            return v is DBNull ? DateTime.MinValue : Convert.ToDateTime(v, CultureInfo.InvariantCulture);
        }

        public static bool FieldAsBoolean(IDataReader reader, string column)
        {
            object v = Field(reader, column);
            return v is DBNull ? false : Convert.ToBoolean(v, CultureInfo.InvariantCulture);
        }

        /// <summary>The member's DescriptionAttribute text ("Nulo" if it is null), else its name.</summary>
        public static string ObterDescricao(Enum valor)
        {
            var atributos = valor.GetType().GetField(valor.ToString());
            var descricoes = (DescriptionAttribute[])atributos.GetCustomAttributes(typeof(DescriptionAttribute), false);
            return descricoes.Length > 0 ? descricoes[0].Description ?? "Nulo" : valor.ToString();
        }
    }
}
