/*
 * Describes an optional filter on municipalities by code and by name. Both values are kept as
 * strings, and null or empty means no filter. ModifySQL and CreateParameters test the same
 * conditions, so each WHERE condition that is appended has its matching parameter. Both SetKey
 * forms fill only the code.
 */
using System;
using System.Data;

using QUAVIREX.Lince;

namespace QUAVIREX.NFSe.Business
{
    public class MunicipioQry : QueryObject
    {
        #region Atributos

        private string _codigoMunicipio;
        private string _nomeMunicipio;

        #endregion

        #region Construtores

        public MunicipioQry()
            : base(String.Empty)
        {
        }
        #endregion

        #region Propriedades


        public string codigoMunicipio
        {
            set
            {
                _codigoMunicipio = value;
            }
            get
            {
                return _codigoMunicipio;
            }
        }

        public string nomeMunicipio
        {
            set
            {
                _nomeMunicipio = value;
            }
            get
            {
                return _nomeMunicipio;
            }
        }

        #endregion

        #region Methodos
        public override void CreateParameters(IDbCommand cmd)
        {
            if (!String.IsNullOrEmpty(codigoMunicipio))
                DALObject.CreateParameter(cmd, "@Codigo", DbType.Int32, codigoMunicipio);

            if (!String.IsNullOrEmpty(nomeMunicipio))
                DALObject.CreateParameter(cmd, "@Municipio", DbType.String, nomeMunicipio);
        }

        public override void ModifySQL(SQLUtils handler)
        {
            if (!String.IsNullOrEmpty(codigoMunicipio))
                handler.handleSQLAppendWhere(prefix + "Codigo = @Codigo");

            if (!String.IsNullOrEmpty(nomeMunicipio))
                handler.handleSQLAppendWhere(prefix + "Municipio = @Municipio");
        }

        public override void SetKey(BusinessObject businessObject)
        {
            Municipio municipio = (Municipio)businessObject;

            // The integer code becomes its decimal text, so a code of 42 filters on "42".
            codigoMunicipio = municipio.codigoMunicipio.ToString();
        }

        public override void SetKey(string keyString)
        {
            codigoMunicipio = keyString;
        }
        #endregion
    }
}
