/*
 * Holds one issued service invoice. It stores the invoice number, the company identifier, the id
 * of the RPS that produced it, the invoice XML, its status with a date and a replacement number,
 * and the cancellation request, reply and error. NFSeDAL persists it, using the number and the
 * company together as the key. The rps property queries the database on each read through RPSDAL
 * and the program's global manager, and rpsNumSerie builds a label from that result.
 */
using System;

using System.Collections;


using QUAVIREX.Lince;

using NFSeAdmin;

namespace QUAVIREX.NFSe.Business
{
    public class NFSe : BusinessObject
    {
        #region Atributos

        string _numeroNFSe;
        string _empresa;
        int    _idRPS;
        string _xmlNFSe;
        TipoCodigoSituacaoNFSe _codigoSituacao;
        string _substituidaPor;
        /// <summary>
        /// NFSeDAL overwrites this with the current time before each save.
        /// </summary>
        DateTime _dataSituacao;
        
        //Dados do Cancelamento I050
        string _xmlCancelamento;
        string _xmlCancelamentoRetorno;
        string _erroCancelamento;

        RPS _rps;
        #endregion

        #region Propriedades

        public string numeroNFSe
        {
            set { SetIfChanged(ref _numeroNFSe, value); }
            get { return _numeroNFSe; }
        }

        public string empresa
        {
            set { SetIfChanged(ref _empresa, value); }
            get { return _empresa; }
        }
        
        public int idRPS
        {
            set { SetIfChanged(ref _idRPS, value); }
            get { return _idRPS; }
        }
        
        public string xmlNFSe
        {
            set { SetIfChanged(ref _xmlNFSe, value); }
            get { return _xmlNFSe; }
        }
        
        public TipoCodigoSituacaoNFSe  codigoSituacao
        {
            set 
            {
                // This setter compares and sets isModified directly, so assigning the current
                // status leaves the object unmodified.
                if ( _codigoSituacao != value ) 
                {
                    _codigoSituacao = value;
                    isModified = true;
                }
            }
            get { return _codigoSituacao;  }
        }

        public String descricaoSituacao
        {
            get
            {
                // Computed from the status on every read rather than stored, so it always follows
                // codigoSituacao.
                return Utils.ObterDescricao(codigoSituacao);
            }
        }
        
        public string substituidaPor
        {
            set { SetIfChanged(ref _substituidaPor, value); }
            get { return _substituidaPor; }
        }

        public DateTime dataSituacao
        {
            set { SetIfChanged(ref _dataSituacao, value); }
            get { return _dataSituacao; }
        }
        
        public string xmlCancelamento
        {
            set { SetIfChanged(ref _xmlCancelamento, value); }
            get { return _xmlCancelamento; }
        }
        
        public string xmlCancelamentoRetorno
        {
            set { SetIfChanged(ref _xmlCancelamentoRetorno, value); }
            get { return _xmlCancelamentoRetorno; }
        }

        public string erroCancelamento
        {
            set { SetIfChanged(ref _erroCancelamento, value); }
            get { return _erroCancelamento; }
        }


        /// <summary>
        /// Retorna o RPS que solicitou a NFSe.
        /// </summary>
        public RPS rps
        {
            get
            {
                RPSQry tempQueryObject = new RPSQry();
                tempQueryObject.id = (this.idRPS.ToString());
                // Each access runs a new query by idRPS; if no RPS matches, indexing the empty
                // list throws.
                ArrayList lista = RPSDAL.Instance.GetInstances(tempQueryObject, Program.globalManager);
                return (RPS)lista[0];
            }
        }

        public string rpsNumSerie
        {
            get
            {
                // The RPS is read once into a local, so the label costs one query instead of two;
                // number 15 with series "A" gives "15-A".
                RPS r = rps;
                return r.numeroRPS + "-" + r.serieRPS;
            }
        }

        #endregion

        public override DALObject GetDAL()
        {
            return NFSeDAL.Instance;
        }

        public override string GetKeyString()
        {
            // Number "123" with company "456" gives "123|456".
            return String.Format("{0}|{1}", this.numeroNFSe, this.empresa);
        }

        /// <summary>
        /// Não deve ser utilizado.
        /// </summary>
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
