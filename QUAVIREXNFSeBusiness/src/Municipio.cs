/*
 * Business object for one row of the Municipios table, keyed by its integer code and persisted
 * through the MunicipioDAL singleton that GetDAL returns.
 */
using System;
using QUAVIREX.Lince;

namespace QUAVIREX.NFSe.Business
{
    public class Municipio : BusinessObject
    {
        private int _codigoMunicipio;
        private string _nomeMunicipio;

        public int codigoMunicipio
        {
            get { return _codigoMunicipio; }
            set { SetIfChanged(ref _codigoMunicipio, value); }
        }

        public string nomeMunicipio
        {
            get { return _nomeMunicipio; }
            set { SetIfChanged(ref _nomeMunicipio, value); }
        }

        public override DALObject GetDAL()
        {
            return MunicipioDAL.Instance;
        }

        /// <summary>
        /// The key is the code in decimal, e.g. 42 gives "42", which is the form
        /// MunicipioQry.SetKey(string) copies back into its filter.
        /// </summary>
        public override string GetKeyString()
        {
            return string.Format("{0}", codigoMunicipio);
        }

        public override void SetKey(string keyString)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override string GetObjectDescription()
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
