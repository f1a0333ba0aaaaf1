-- Users, logins, centres and permissions (part 006). Flags are smallint: -1 true, 0 false.
CREATE TABLE Centri (
    IdCentro int NOT NULL PRIMARY KEY,
    Descrizione nvarchar(100) NULL,
    TestoRTF ntext NULL,
    Testo ntext NULL,
    IDComune int NULL
)
GO
CREATE TABLE Comuni (
    IDComune int NOT NULL PRIMARY KEY,
    CodComune nvarchar(10) NULL,
    CodReg nvarchar(10) NULL
)
GO
CREATE TABLE Reparti (
    IdReparto int NOT NULL PRIMARY KEY,
    Descrizione nvarchar(100) NULL
)
GO
CREATE TABLE RepartiEventi (
    IdReparto int NOT NULL,
    IdTipoLogin smallint NOT NULL,
    EventiAbilitati nvarchar(255) NULL
)
GO
CREATE TABLE Login (
    IdLogin int NOT NULL PRIMARY KEY,
    Login nvarchar(50) NOT NULL,
    Password nvarchar(100) NULL,
    Password2 nvarchar(100) NULL,
    DataPassword smalldatetime NULL,
    DataUltimoAccesso smalldatetime NULL,
    CodFiscale nchar(16) NULL,
    IdCentro int NULL,
    IdReparto int NULL,
    IdTipoLogin smallint NULL,
    Disabilitato smallint NOT NULL DEFAULT 0,
    Amministratore smallint NOT NULL DEFAULT 0,
    AmmDisCreaUtenti smallint NOT NULL DEFAULT 0,
    IdPermessiUtente smallint NOT NULL DEFAULT 0,
    Operatore smallint NULL,
    MedicoMMG smallint NULL,
    MedicoReparto smallint NULL,
    Paziente smallint NULL,
    CentroServizi smallint NULL,
    Amministrativo smallint NULL,
    Specializzando smallint NULL,
    TipoLogon smallint NULL,
    IdLingua smallint NULL,
    Note nvarchar(max) NULL,
    sUserAuth nvarchar(50) NULL,
    IdLoginInput int NULL,
    DataInput smalldatetime NULL
)
GO
CREATE TABLE Operatori (
    IdOper int NOT NULL PRIMARY KEY,
    IdLogin int NULL,
    CodiceEmpam nchar(10) NULL,
    Codice nchar(10) NULL,
    Nominativo nvarchar(40) NULL,
    Cognome nvarchar(40) NULL,
    Nome nvarchar(30) NULL,
    Indirizzo nvarchar(40) NULL,
    Localita nvarchar(40) NULL,
    Telefono nvarchar(20) NULL,
    TelCell nvarchar(20) NULL,
    email nvarchar(50) NULL,
    TipoRapporto smallint NULL,
    IdLoginInput int NULL,
    DataInput smalldatetime NULL
)
GO
CREATE TABLE LoginCentri (
    IdLogin int NOT NULL,
    IdCentro int NOT NULL,
    Amministratore smallint NOT NULL DEFAULT 0,
    Disabilitato smallint NOT NULL DEFAULT 0,
    IdPermessiUtente smallint NOT NULL DEFAULT 0,
    AmmDisCreaUtenti smallint NOT NULL DEFAULT 0,
    IdLoginInput int NULL,
    DataInput smalldatetime NULL,
    PRIMARY KEY (IdLogin, IdCentro)
)
GO
CREATE TABLE LoginTipi (
    IdTipoLogin smallint NOT NULL PRIMARY KEY,
    Descrizione nvarchar(100) NULL
)
GO
CREATE TABLE LoginTipiCentri (
    IdTipoLogin smallint NOT NULL,
    IdCentro int NOT NULL,
    PRIMARY KEY (IdTipoLogin, IdCentro)
)
GO
CREATE TABLE PermessiOggetti (
    IdPo int NOT NULL PRIMARY KEY,
    Modulo nvarchar(100) NULL,
    Oggetto nvarchar(100) NULL,
    IdScheda int NULL
)
GO
CREATE TABLE PermessiDati (
    IdLogin int NOT NULL,
    IdPo int NOT NULL,
    Lettura int NULL,
    Inserimento int NULL,
    Modifica int NULL,
    Eliminazione int NULL,
    PRIMARY KEY (IdLogin, IdPo)
)
GO
CREATE TABLE PermessiDati2 (
    IdLogin int NOT NULL,
    IdPo int NOT NULL,
    IdCentro int NOT NULL,
    Lettura int NULL,
    Inserimento int NULL,
    Modifica int NULL,
    Eliminazione int NULL,
    PRIMARY KEY (IdLogin, IdPo, IdCentro)
)
GO
CREATE TABLE PermessiDatiTemplate (
    IdTipoLogin smallint NOT NULL,
    IdPo int NOT NULL,
    Lettura int NULL,
    Inserimento int NULL,
    Modifica int NULL,
    Eliminazione int NULL,
    PRIMARY KEY (IdTipoLogin, IdPo)
)
GO
CREATE TABLE MediciMMG (
    IdMMG int NOT NULL PRIMARY KEY,
    Nominativo nvarchar(80) NULL,
    CognomeMMG nvarchar(40) NULL,
    NomeMMG nvarchar(40) NULL,
    CodFiscMMG nvarchar(16) NULL,
    IdLogin int NULL
)
GO
CREATE TABLE ImpostazioniModuli (
    IdFunzione smallint NOT NULL,
    IdScelta smallint NOT NULL,
    ValoreStr nvarchar(255) NULL,
    Testo ntext NULL,
    IdCentro int NOT NULL
)
GO
CREATE TABLE ScoreQCentro (
    IdCentro int NOT NULL PRIMARY KEY,
    ScoreQAttuale float NULL,
    DataCalcoloScoreQ smalldatetime NULL,
    ScoreQAnnoPrec float NULL,
    AnnoPrec int NULL,
    IdLoginInput int NULL,
    DataInput smalldatetime NULL
)
GO
CREATE TABLE LogAttivitaUtenti (
    IdLog int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    IdLogin int NOT NULL,
    IdCentro int NOT NULL,
    Data datetime NOT NULL,
    TipoAttivita int NOT NULL,
    IndirizzoIP nvarchar(50) NULL,
    SistemaOperativo nvarchar(100) NULL
)
GO
