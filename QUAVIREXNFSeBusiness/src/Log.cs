/*
 * Holds one row of the Logs table (id, company key, message and timestamp) as a business object,
 * and hands persistence to the LogDAL singleton. Each property setter passes the backing field by
 * ref to the inherited SetIfChanged instead of assigning it here. The key string joins id and
 * empresa with a pipe, which is the format LogQry.SetKey(string) splits apart.
 */
using System;

using QUAVIREX.Lince;

namespace QUAVIREX.NFSe.Business
{
    /// <summary>
    /// Generic description of class Log
    /// </summary>
    public class Log : BusinessObject
    {
        #region	Fields Definitions

        private int _id;
        private string _empresa;
        private string _mensagem;
        private DateTime _dataHora;
        #endregion

        #region	Public Properties

        /// <summary>
        /// ID
        /// </summary>
       
          public int id {
            get  { 
              return _id; 
            }

            set {
                SetIfChanged(ref _id, value); 
            }
        }

        /// <summary>
        /// EMPRESA
        /// </summary>
        public string empresa {
            get { 
              return _empresa; 
            }

            set {
              SetIfChanged(ref _empresa, value); 
            }
        }

        /// <summary>
        /// MENSAGEM
        /// </summary>

       
            public string mensagem {
            get {
                return _mensagem;
            }

            set {
                SetIfChanged(ref _mensagem, value);
            }
        }

        /// <summary>
        /// DATAHORA
        /// </summary>

        public DateTime dataHora
        {
            get
            {
                return _dataHora;
            }

            set
            {
                SetIfChanged(ref _dataHora, value);
            }
        }

        #endregion
        public override DALObject GetDAL()
        {
            // Every Log shares the one LogDAL instance, which is created on first use.
            return LogDAL.Instance;
        }

        public override string GetKeyString()
        {
            // For id 7 and empresa "ABC" this gives "7|ABC". LogQry reads part 0 as id and part 1
            // as empresa, so a pipe inside empresa would shift the parts.
            return string.Format("{0}|{1}", id, empresa);
        }

        public override void SetKey(string keyString)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        public override string GetObjectDescription()
        {
            throw new System.Exception("The method or operation is not implemented.");
        }
    }
}
