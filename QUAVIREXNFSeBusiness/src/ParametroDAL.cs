/*
 * Maps Parametro objects to the Parametros table for the Lince DALObject base, one row per company
 * CNPJ. Rows can be read and updated but not created or removed, because the insert and delete
 * statement getters throw. Loading copies every selected column into the object between BeginInit
 * and EndInit and then marks it stored and unmodified. Updating binds the same 24 values the
 * UPDATE names, with CNPJ appearing only in the WHERE clause. ParametroQRY supplies the optional
 * CNPJ filter and turns key strings into that filter.
 */
using System;
using System.Data;
using QUAVIREX.Lince;
using System.Data.SqlClient;
using QUAVIREX.NFSe.Business.Properties;

namespace QUAVIREX.NFSe.Business
{
    public class ParametroDAL : DALObject
    {
        private static ParametroDAL _instance = null;

        /// <summary>
        /// Built on first access and then shared; Parametro.GetDAL returns this instance.
        /// </summary>
        public static ParametroDAL Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new ParametroDAL();
                return _instance;
            }
        }
        /// <summary>
        /// Binds the same 24 parameters as CreateUpdateParameters, in the same order.
        /// </summary>
        protected override void CreateInsertParameters(BusinessObject businessObject, IDbCommand cmd)
        {
            Parametro obj = (Parametro)businessObject;
            CreateKeyParameters(businessObject, cmd);        
            // The enum is bound under DbType.Int32, matching DataReaderToPersistentObject, which
            // casts the integer column back to TipoModoOperacao.
            CreateParameter(cmd, "@ModoOperacao", DbType.Int32, obj.modoOperacao);
            CreateParameter(cmd, "@certificado", DbType.String, obj.certificado);
            CreateParameter(cmd, "@IMunicipal", DbType.String, obj.iMunicipal);
            CreateParameter(cmd, "@QtdeRPSLoteSinc", DbType.Int32, obj.qtdeRPSPorLotesSinc);
            CreateParameter(cmd, "@QtdeRPSLoteAssinc", DbType.Int32, obj.qtdeRPSPorLotesAssinc);
            CreateParameter(cmd, "@TempoFechaLote", DbType.Int32, obj.tempoParaLote);
            CreateParameter(cmd, "@TamanhoLote", DbType.Int32, obj.tamMaximoLoteKB);            
            CreateParameter(cmd, "@DiretorioRecibo", DbType.String, obj.pastaRecibo);
            CreateParameter(cmd, "@DiretorioEntrada", DbType.String, obj.pastaEntrada);
            CreateParameter(cmd, "@DiretorioSaida", DbType.String, obj.pastaSaida);
            CreateParameter(cmd, "@DiretorioImpressao", DbType.String, obj.pastaImpressao);
            CreateParameter(cmd, "@DiretorioNFSe", DbType.String, obj.pastaNFSe);
            CreateParameter(cmd, "@DiretorioXSD", DbType.String, obj.pastaXSD);
            CreateParameter(cmd, "@UsaProxy", DbType.Boolean, obj.prx);
            CreateParameter(cmd, "@DominioProxy", DbType.String, obj.prxDmn);
            CreateParameter(cmd, "@SenhaProxy", DbType.String, obj.prxPsw);
            CreateParameter(cmd, "@UrlProxy", DbType.String, obj.prxUrl);
            CreateParameter(cmd, "@UsuarioProxy", DbType.String, obj.prxUsr);
            // Passed as the Delay member under DbType.Int32. The read side casts the TimeOut
            // integer back to Delay, so Lento must be stored as 120000 to round-trip.
            CreateParameter(cmd, "@TimeOut", DbType.Int32, obj.timeout);
            CreateParameter(cmd, "@NomeImpressora", DbType.String, obj.nomeImpressora);
            CreateParameter(cmd, "@ImpressaoAutomatica", DbType.Boolean, obj.impressaoAutomatica);
            CreateParameter(cmd, "@WService", DbType.Boolean, obj.usaWService);
            CreateParameter(cmd, "@sincPrioritario", DbType.Boolean, obj.sincPrioritario);
        }
        /// <summary>
        /// CNPJ alone identifies the row; both the insert and update bindings call this first.
        /// </summary>
        protected override void CreateKeyParameters(BusinessObject businessObject, IDbCommand cmd)
        {
            Parametro obj = (Parametro)businessObject;
            CreateParameter(cmd, "@CNPJ", DbType.String, obj.empresa);            
        }
        protected override void CreateUpdateParameters(BusinessObject businessObject, IDbCommand cmd)
        {
            Parametro obj = (Parametro)businessObject;
            // @CNPJ appears only in the WHERE clause, so an update cannot move settings to another
            // CNPJ; changing empresa makes the update target a different row.
            CreateKeyParameters(businessObject, cmd);
            CreateParameter(cmd, "@ModoOperacao", DbType.Int32, obj.modoOperacao);
            CreateParameter(cmd, "@certificado", DbType.String, obj.certificado);
            CreateParameter(cmd, "@IMunicipal", DbType.String, obj.iMunicipal);
            CreateParameter(cmd, "@QtdeRPSLoteSinc", DbType.Int32, obj.qtdeRPSPorLotesSinc);
            CreateParameter(cmd, "@QtdeRPSLoteAssinc", DbType.Int32, obj.qtdeRPSPorLotesAssinc);
            CreateParameter(cmd, "@TempoFechaLote", DbType.Int32, obj.tempoParaLote);
            CreateParameter(cmd, "@TamanhoLote", DbType.Int32, obj.tamMaximoLoteKB);
            CreateParameter(cmd, "@DiretorioRecibo", DbType.String, obj.pastaRecibo);
            CreateParameter(cmd, "@DiretorioEntrada", DbType.String, obj.pastaEntrada);
            CreateParameter(cmd, "@DiretorioSaida", DbType.String, obj.pastaSaida);
            CreateParameter(cmd, "@DiretorioImpressao", DbType.String, obj.pastaImpressao);
            CreateParameter(cmd, "@DiretorioNFSe", DbType.String, obj.pastaNFSe);
            CreateParameter(cmd, "@DiretorioXSD", DbType.String, obj.pastaXSD);
            CreateParameter(cmd, "@UsaProxy", DbType.Boolean, obj.prx);
            CreateParameter(cmd, "@DominioProxy", DbType.String, obj.prxDmn);
            CreateParameter(cmd, "@SenhaProxy", DbType.String, obj.prxPsw);
            CreateParameter(cmd, "@UrlProxy", DbType.String, obj.prxUrl);
            CreateParameter(cmd, "@UsuarioProxy", DbType.String, obj.prxUsr);
            CreateParameter(cmd, "@TimeOut", DbType.Int32, obj.timeout);
            CreateParameter(cmd, "@NomeImpressora", DbType.String, obj.nomeImpressora);
            CreateParameter(cmd, "@ImpressaoAutomatica", DbType.Boolean, obj.impressaoAutomatica);
            CreateParameter(cmd, "@WService", DbType.Boolean, obj.usaWService);
            CreateParameter(cmd, "@sincPrioritario", DbType.Boolean, obj.sincPrioritario);
        }
        protected override void DataReaderToPersistentObject(IDataReader dataReader, BusinessObject businessObject, string radical)
        {
            Parametro obj = (Parametro)businessObject;
            // EndInit runs in finally so the object leaves init mode even if a column read throws.
            obj.BeginInit();
            try
            {
                // empresa is filled from CNPJ, the column that keys the row.
                obj.empresa = Utils.FieldAsString(dataReader, "CNPJ");                
                obj.certificado = Utils.FieldAsString(dataReader, "certificado");
                obj.iMunicipal = Utils.FieldAsString(dataReader, "IMunicipal");
                // The integer is cast straight to Delay; a value other than 120000 or 80000 still
                // casts and yields an unnamed member.
                obj.timeout = (Delay)Utils.FieldAsInt32(dataReader, "TimeOut");
                obj.modoOperacao = (TipoModoOperacao)Utils.FieldAsInt32(dataReader, "ModoOperacao");
                obj.qtdeRPSPorLotesSinc = Utils.FieldAsInt32(dataReader, "QtdeRPSLoteSinc");
                obj.qtdeRPSPorLotesAssinc = Utils.FieldAsInt32(dataReader, "QtdeRPSLoteAssinc");
                obj.tempoParaLote = Utils.FieldAsInt32(dataReader, "TempoFechaLote");
                obj.tamMaximoLoteKB = Utils.FieldAsInt32(dataReader, "TamanhoLote");
                obj.pastaRecibo = Utils.FieldAsString(dataReader, "DiretorioRecibo");
                obj.pastaEntrada = Utils.FieldAsString(dataReader, "DiretorioEntrada");
                obj.pastaSaida = Utils.FieldAsString(dataReader, "DiretorioSaida");
                obj.pastaImpressao = Utils.FieldAsString(dataReader, "DiretorioImpressao");
                obj.pastaNFSe = Utils.FieldAsString(dataReader, "DiretorioNFSe");
                obj.pastaXSD = Utils.FieldAsString(dataReader, "DiretorioXSD");
                obj.prx = Utils.FieldAsBoolean(dataReader, "UsaProxy");
                obj.prxDmn = Utils.FieldAsString(dataReader, "DominioProxy");
                obj.prxPsw = Utils.FieldAsString(dataReader, "SenhaProxy");
                obj.prxUrl = Utils.FieldAsString(dataReader, "UrlProxy");
                obj.prxUsr = Utils.FieldAsString(dataReader, "UsuarioProxy");                
                obj.nomeImpressora = Utils.FieldAsString(dataReader, "NomeImpressora");
                obj.impressaoAutomatica = Utils.FieldAsBoolean(dataReader, "ImpressaoAutomatica");
                obj.usaWService = Utils.FieldAsBoolean(dataReader, "WService");
                obj.sincPrioritario = Utils.FieldAsBoolean(dataReader, "sincPrioritario");
                // The timeout and modoOperacao setters set isModified whenever the new value
                // differs from the field, which a fresh load usually triggers. Without resetting
                // the flag here, a just-read object would look changed.
                obj.isRecorded = true;
                obj.isModified = false;
            }
            finally
            {
                obj.EndInit();
            }
        }
        /// <summary>
        /// Names ParametroQRY as the query type paired with this DAL.
        /// </summary>
        protected override Type GetCollectorType()
        {
            return typeof(ParametroQRY);
        }
        protected override Type GetPersistentObjectType()
        {
            return typeof(Parametro);
        }
        protected override string GetInsertStatement()
        {
            // Asking for the insert text throws, so a Parametros row must already exist before
            // this code can load or update it.
            throw new Exception("Esse Registro não pode ser Incluído.");
        }        
        protected override string GetUpdateStatement()
        {
            // Every @name here has a matching parameter from CreateUpdateParameters. Adding a
            // column means adding it there, in the SELECT and in the reader as well.
            return @"UPDATE Parametros
                        SET
                            QtdeRPSLoteSinc = @QtdeRPSLoteSinc, 
                            QtdeRPSLoteAssinc = @QtdeRPSLoteAssinc, 
                            TempoFechaLote = @TempoFechaLote,                              
                            TamanhoLote = @TamanhoLote, 
                            DiretorioEntrada = @DiretorioEntrada, 
                            DiretorioSaida = @DiretorioSaida,
                            DiretorioXSD = @DiretorioXSD,
                            certificado = @certificado,
                            IMunicipal = @IMunicipal,
                            DiretorioRecibo = @DiretorioRecibo,
                            DiretorioImpressao = @DiretorioImpressao,
                            DiretorioNFSe = @DiretorioNFSe,
                            UsaProxy    = @UsaProxy, 
                            DominioProxy = @DominioProxy, 
                            SenhaProxy = @SenhaProxy, 
                            UrlProxy = @UrlProxy, 
                            UsuarioProxy = @UsuarioProxy, 
                            TimeOut = @TimeOut, 
                            ModoOperacao = @ModoOperacao,
                            NomeImpressora = @NomeImpressora,
                            ImpressaoAutomatica = @ImpressaoAutomatica,
                            WService = @WService,
                            sincPrioritario = @sincPrioritario
                        WHERE CNPJ = @CNPJ
                      --<where i>--";
        }
        protected override string GetDeleteStatement()
        {
            // Deleting a Parametro through this DAL ends in this exception.
            throw new Exception("Esse Registro não pode ser Excluído.");            
        }
        protected override string GetSelectStatement()
        {
            // These 24 column names must stay in step with the names DataReaderToPersistentObject
            // reads one by one.
            return @"SELECT 
                        QtdeRPSLoteSinc, 
                        QtdeRPSLoteAssinc, 
                        TempoFechaLote, 
                        TamanhoLote, 
                        DiretorioEntrada, 
                        DiretorioSaida, 
                        DiretorioXSD,
                        DiretorioRecibo,
                        DiretorioImpressao, 
                        DiretorioNFSe,
                        UsaProxy, 
                        DominioProxy, 
                        SenhaProxy, 
                        UrlProxy, 
                        UsuarioProxy,
                        TimeOut, 
                        CNPJ,
                        certificado,
                        IMunicipal, 
                        ModoOperacao,
                        NomeImpressora,
                        ImpressaoAutomatica,
                        WService,
                        sincPrioritario
                       FROM Parametros
                      --<where auto>--";
        }
        protected override string GetEntityName()
        {
            return "Parametros";
        }
    }
    /// <summary>
    /// Query object for Parametro with a single optional filter on CNPJ.
    /// </summary>
    public class ParametroQRY : QueryObject
    {
        public ParametroQRY()
            : base(string.Empty)
        {
        }
        /// <summary>
        /// Holds the CNPJ filter; null means no filter.
        /// </summary>
        private string _empresa;
        public string empresa { get { return _empresa; } set { _empresa = value; } }

        public override void CreateParameters(IDbCommand cmd)
        {
            // Tests for null, not empty, so empresa = "" still filters on CNPJ equal to the empty
            // string and matches only a row with an empty CNPJ.
            if (empresa != null) CreateParameter(cmd, "@CNPJ", DbType.String, empresa);
        }
        public override void ModifySQL(SQLUtils handler)
        {
            // Uses the same null test as CreateParameters, so the condition and @CNPJ are added as
            // a pair.
            if (empresa != null) handler.handleSQLAppendWhere(prefix + "CNPJ = @CNPJ");
        }
        /// <summary>
        /// Copies the object's CNPJ, so the query then targets exactly that object's row.
        /// </summary>
        public override void SetKey(BusinessObject businessObject)
        {
            Parametro p = (Parametro)businessObject;
            empresa = p.empresa;
        }

        public override void SetKey(string keyString)
        {
            // Keeps the text before the first '|', e.g. "A|B" filters on "A", and a key with no
            // '|' is used whole; a null keyString throws NullReferenceException.
            empresa = keyString.Split('|')[0];
        }
    }
}
