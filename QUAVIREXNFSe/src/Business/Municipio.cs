/*
 * Holds one municipality as a persistent business object made of an integer code and a name, with
 * both setters going through SetIfChanged. Persistence goes to the shared MunicipioDAL instance,
 * and the key string is the code as decimal text, so a code of 42 gives "42".
 */
using System;

using QUAVIREX.Lince;

namespace QUAVIREX.NFSe.Business
{
    public class Municipio : BusinessObject
    {
        #region Atributos

        int _codigoMunicipio;
        string _nomeMunicipio;
        #endregion

        public int codigoMunicipio
        {
            set { SetIfChanged(ref _codigoMunicipio, value); }
            get { return _codigoMunicipio; }
        }

        public string nomeMunicipio
        {
            set { SetIfChanged(ref _nomeMunicipio, value); }
            get { return _nomeMunicipio; }
        }

        public override DALObject GetDAL()
        {
            return MunicipioDAL.Instance;
        }

        public override string GetKeyString()
        {
            return String.Format("{0}", codigoMunicipio);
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
