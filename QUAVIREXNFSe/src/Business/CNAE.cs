/*
 * Represents one CNAE code with its description as a business object, persisted through the shared
 * CNAEDAL instance and identified by the code alone; both setters route through the base
 * SetIfChanged instead of assigning fields directly.
 */
using System;
using QUAVIREX.Lince;

namespace QUAVIREX.NFSe.Business
{
	public class CNAE : BusinessObject
	{
        private string _CNAE;
        private string _descricao;

		public string codigoCNAE
		{
			get 
			{ 
				return _CNAE; 
			}
			set 
			{ 
				SetIfChanged(ref _CNAE, value); 
			}
		}

        public string descricao
        {
            get 
            {
                return _descricao;
            }
            set 
            {
                SetIfChanged(ref _descricao, value);
            }
        }

        public override DALObject GetDAL()
        {
            return CNAEDAL.Instance;

        }

        public override string GetKeyString()
        {
            // The key string is the code unchanged; a null code formats to an empty string.
            return string.Format("{0}", codigoCNAE);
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
