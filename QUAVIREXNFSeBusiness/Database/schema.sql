-- QUAVIREX NFSe database (PostgreSQL): the tables and columns the DAL statements name.
-- The Parametros row of each company is made by the installer (see README).

CREATE OR REPLACE FUNCTION isnull(anycompatible, anycompatible) RETURNS anycompatible
    AS 'SELECT coalesce($1, $2)' LANGUAGE sql IMMUTABLE;

-- LoteQry and LogQry compare integer keys with LIKE, which SQL Server converts and PostgreSQL refuses.
CREATE OR REPLACE FUNCTION integerlike(integer, text) RETURNS boolean
    AS 'SELECT $1::text LIKE $2' LANGUAGE sql IMMUTABLE;
CREATE OPERATOR ~~ (LEFTARG = integer, RIGHTARG = text, FUNCTION = integerlike);
CREATE OR REPLACE FUNCTION integerlike(integer, integer) RETURNS boolean
    AS 'SELECT $1::text LIKE $2::text' LANGUAGE sql IMMUTABLE;
CREATE OPERATOR ~~ (LEFTARG = integer, RIGHTARG = integer, FUNCTION = integerlike);

CREATE TABLE Parametros (
    CNPJ                varchar(14) PRIMARY KEY,
    certificado         varchar(500),
    IMunicipal          varchar(15),
    ModoOperacao        integer NOT NULL DEFAULT 0,
    QtdeRPSLoteSinc     integer NOT NULL DEFAULT 3,
    QtdeRPSLoteAssinc   integer NOT NULL DEFAULT 50,
    TempoFechaLote      integer NOT NULL DEFAULT 60,
    TamanhoLote         integer NOT NULL DEFAULT 500,
    DiretorioRecibo     varchar(500),
    DiretorioEntrada    varchar(500),
    DiretorioSaida      varchar(500),
    DiretorioImpressao  varchar(500),
    DiretorioNFSe       varchar(500),
    DiretorioXSD        varchar(500),
    UsaProxy            boolean NOT NULL DEFAULT false,
    DominioProxy        varchar(100),
    SenhaProxy          varchar(100),
    UrlProxy            varchar(500),
    UsuarioProxy        varchar(100),
    TimeOut             integer NOT NULL DEFAULT 120000,
    NomeImpressora      varchar(200),
    ImpressaoAutomatica boolean NOT NULL DEFAULT false,
    WService            boolean NOT NULL DEFAULT false,
    sincPrioritario     boolean NOT NULL DEFAULT false
);

CREATE TABLE Lotes (
    NumeroLote          integer NOT NULL,
    CNPJ                varchar(14) NOT NULL,
    XMLLote             text,
    CodigoSituacao      integer NOT NULL,
    ModoComunicacao     integer NOT NULL,
    DataSituacao        timestamp,
    XMLRetorno          text,
    Protocolo           varchar(50),
    ErrosValidacaoXML   text,
    erroEnvio           boolean NOT NULL DEFAULT false,
    PRIMARY KEY (NumeroLote, CNPJ)
);

CREATE TABLE RPS (
    ID                  serial PRIMARY KEY,
    NumeroRPS           varchar(15) NOT NULL,
    SerieRPS            varchar(5) NOT NULL,
    NumeroLote          integer NOT NULL,
    CNPJ                varchar(14) NOT NULL,
    CodigoSituacao      integer NOT NULL,
    ErrosValidacaoXML   text,
    XMLRPS              text,
    DataSituacao        timestamp
);

CREATE TABLE NFSe (
    NumeroNFSe             varchar(15) NOT NULL,
    IDRPS                  integer,
    CNPJ                   varchar(14) NOT NULL,
    XMLNFSe                text,
    CodigoSituacao         integer NOT NULL,
    SubstituidaPor         varchar(15),
    DataSituacao           timestamp,
    XMLCancelamento        text,
    XMLCancelamentoRetorno text,
    ErroCancelamento       text,
    PRIMARY KEY (NumeroNFSe, CNPJ)
);

CREATE TABLE Logs (
    ID                  serial PRIMARY KEY,
    CNPJ                varchar(14),
    Mensagem            text,
    DataHora            timestamp
);

CREATE TABLE Municipios (
    Codigo              integer PRIMARY KEY,
    Municipio           varchar(100) NOT NULL
);

INSERT INTO Municipios (Codigo, Municipio) VALUES (3106200, 'Belo Horizonte');
