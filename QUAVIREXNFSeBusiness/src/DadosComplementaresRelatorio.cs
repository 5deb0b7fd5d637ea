/*
 * Holds the text fields shown on a report about an issued note. The number is kept as two parts:
 * the setter takes the first four characters as one part and the rest, with leading spaces and
 * zeros removed, as the other, and the getter rejoins them with " / ".
 */
using System;

namespace QUAVIREX.NFSe.Business
{
    public class DadosComplementaresRelatorio
    {
        private string _naturezaOperacao;
        public string naturezaOperacao
        {
            get { return _naturezaOperacao; }
            set { _naturezaOperacao = value; }
        }

        private string _municipioServico;
        public string municipioServico
        {
            get { return _municipioServico; }
            set { _municipioServico = value; }
        }

        private string _municipioPrestador;
        public string municipioPrestador
        {
            get { return _municipioPrestador; }
            set { _municipioPrestador = value; }
        }

        private string _municipioTomador;
        public string municipioTomador
        {
            get { return _municipioTomador; }
            set { _municipioTomador = value; }
        }

        private string _anoNFSe;
        private string _numeroNFSe;

        /// <summary>
        /// For example, setting "1234000056" stores "1234" and "56", and reading gives "1234 / 56".
        /// The setter needs at least four characters, because Substring throws on a shorter value,
        /// and it also throws on null.
        /// </summary>
        public string numeroNFSe
        {
            get { return _anoNFSe+" / "+_numeroNFSe; }
            set { _anoNFSe = value.Substring(0, 4); _numeroNFSe = value.Substring(4).TrimStart(new char[]{' ', '0'}); }
        }
    }
}
