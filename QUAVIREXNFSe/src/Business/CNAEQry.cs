/*
 * Builds an optional filter for CNAE lookups: each property that is non-empty adds an equality
 * condition on its column and a matching named parameter, so a query with neither set adds no
 * condition.
 */
using System;
using QUAVIREX.Lince;
using System.Data;

namespace QUAVIREX.NFSe.Business
{
    public class CNAEQry : QueryObject
    {
        
        private string _CNAE;
        private string _descricao;

        public CNAEQry() : base(string.Empty) {}

		public string codigoCNAE 
        {
	        get 
            {
		        return _CNAE;
	        }
	        set 
            {
		        _CNAE = value;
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
		        _descricao = value;
	        }
        }

        public override void CreateParameters(IDbCommand cmd)
        {
            // Uses the same emptiness tests as ModifySQL so each parameter added has a matching
            // placeholder.
            if (!string.IsNullOrEmpty(codigoCNAE))
                DALObject.CreateParameter(cmd, "@CNAE", DbType.String, codigoCNAE);

            if (!string.IsNullOrEmpty(descricao))
                DALObject.CreateParameter(cmd, "@descricao", DbType.String, descricao);

        }

        public override void ModifySQL(SQLUtils handler)
        {
            if (!string.IsNullOrEmpty(codigoCNAE))
                handler.handleSQLAppendWhere(prefix + "CNAE = @CNAE");

            // Matches the description exactly, not as a partial match.
            if (!string.IsNullOrEmpty(descricao))
                handler.handleSQLAppendWhere(prefix + "descricao = @descricao");

        }

        public override void SetKey(BusinessObject businessObject)
        {
            // Throws InvalidCastException if given any other business object type.
            CNAE cnae = (CNAE)businessObject;
			codigoCNAE = cnae.codigoCNAE;
        }

        public override void SetKey(string keyString)
        {
            // Takes the whole string as the code, matching what CNAE.GetKeyString produces.
            codigoCNAE = keyString;          
        }
    }
}
