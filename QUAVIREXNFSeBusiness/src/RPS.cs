/*
 * Represents one RPS row as a business object. Most setters go through the base class's
 * SetIfChanged, while the status setter compares the value itself and raises isModified.
 * Persistence goes to the RPSDAL singleton. The row is identified by the composite key string
 * built from number, series, company and batch, and RPSQry.SetKey(string) parses that string back
 * in the same order.
 */
using System;

using QUAVIREX.Lince;

namespace QUAVIREX.NFSe.Business
{
    public class RPS : BusinessObject
    {
        private int _id;
        public int id
        {
            get { return _id; }
            set
            {
                SetIfChanged( ref _id,value);
            }
        }

        private string _numeroRPS;
        public string numeroRPS
        {
            get { return _numeroRPS; }
            set
            {
                SetIfChanged(ref _numeroRPS,value);
            }
        }

        private string _serieRPS;
        public string serieRPS
        {
            get { return _serieRPS; }
            set
            {
                SetIfChanged(ref _serieRPS,value);
            }
        }

        private int _numeroLote;
        public int numeroLote
        {
            get { return _numeroLote; }
            set
            {
                SetIfChanged(ref _numeroLote,value);
            }
        }

        private string _empresa;
        public string empresa
        {
            get { return _empresa; }
            set
            {
                SetIfChanged(ref _empresa,value);
            }
                
        }

        /// <summary>
        /// The status enum is compared directly, and isModified is set only when the new value
        /// differs from the stored one.
        /// </summary>
        private TipoCodigoSituacaoRPS _codigoSituacao;

        public TipoCodigoSituacaoRPS codigoSituacao
        {
            get{ return _codigoSituacao;}
            set
            {
                if ( _codigoSituacao != value )
                {
                    _codigoSituacao = value;
                    isModified = true;
                }
            }
        }

        /// <summary>
        /// This is read-only and derived from codigoSituacao on every read, so it is never stored
        /// or tracked as a change.
        /// </summary>
        public string descricaoSituacao
        {
            get
            {
                return Utils.ObterDescricao(codigoSituacao);
            }
        }

        private string _errosValidacaoXML;

        public string errosValidacaoXML
        {
            get { return _errosValidacaoXML; }
            set
            {
                SetIfChanged(ref _errosValidacaoXML,value);
            }
        }

        private string _xmlRPS;

        public string xmlRPS
        {
            get { return _xmlRPS; }
            set
            {
                SetIfChanged(ref _xmlRPS ,value);
            }
        }

        private DateTime _dataSituacao;
        public DateTime dataSituacao
        {
            get { return _dataSituacao; }
            set
            {
                SetIfChanged(ref _dataSituacao, value);
            }
        }

        #region BusinessObject Members

         /// <summary>
         /// Every RPS instance hands back the same lazily created RPSDAL, which holds the SQL and
         /// the field mapping for this type.
         /// </summary>
         public override DALObject GetDAL()
         {
             return RPSDAL.Instance;
         }

         /// <summary>
         /// The format is numeroRPS|serieRPS|empresa|numeroLote. For example, "15", "A", "X" and 3
         /// give "15|A|X|3". A '|' inside any value would shift the fields when the string is split
         /// back apart.
         /// </summary>
         public override string  GetKeyString()
         {
 	        return String.Format("{0}|{1}|{2}|{3}",numeroRPS,serieRPS,empresa,numeroLote.ToString());
         }

         /// <summary>
         /// This always throws. Turning a key string into filters is done by RPSQry.SetKey(string)
         /// instead.
         /// </summary>
         public override void SetKey(string keyString)
         {
 	        throw new Exception("The method or operation is not implemented.");
         }

         /// <summary>
         /// This always throws, so no description text is available for an RPS.
         /// </summary>
         public override string GetObjectDescription()
         {
 	        throw new Exception("The method or operation is not implemented.");
         }
        #endregion
    }
    
    

   
}
