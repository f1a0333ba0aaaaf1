-- Patients' demographic data of the clinical record
CREATE TABLE AnagDati (
    IdAna int NOT NULL PRIMARY KEY,
    Cognome nvarchar(40) NULL,
    Nome nvarchar(40) NULL,
    Sesso char(1) NULL,
    DDN datetime NULL,
    CodFiscale nvarchar(16) NULL,
    IdCentro int NULL,
    GesMultiCentro smallint NOT NULL DEFAULT 0,
    Deleted smallint NOT NULL DEFAULT 0
)
GO
CREATE TABLE FarmaciDati (
    IdAna int NOT NULL,
    IdFarm int NOT NULL,
    IdPrescr int NOT NULL
)
GO
CREATE TABLE AnagMultiCentro (
    IdAna int NOT NULL,
    IdCentro int NOT NULL,
    Deleted smallint NOT NULL DEFAULT 0
)
GO
CREATE TABLE AnagCampiDinamici (
    IdCampo int NOT NULL PRIMARY KEY,
    Nome nvarchar(50) NOT NULL,
    Descrizione nvarchar(100) NULL,
    Tipo nvarchar(20) NULL,
    Grandezza int NULL,
    Obbligatorio smallint NULL,
    Codificato smallint NULL,
    NomeCodifica nvarchar(50) NULL,
    VisualizzaGriglia smallint NULL,
    VisualizzaDettaglio smallint NULL,
    VisualizzaRicerca smallint NULL,
    GruppoDettaglio nvarchar(50) NULL,
    Posizione int NULL,
    TipoDettaglio nvarchar(50) NULL,
    SolaLettura smallint NULL,
    SottoGruppo nvarchar(50) NULL,
    ObbligatorioBloccato smallint NULL,
    QueryRicerca int NULL,
    Criptato smallint NULL
)
GO
CREATE TABLE AnagCodifiche (
    Campo nvarchar(50) NOT NULL,
    Codice nvarchar(10) NOT NULL,
    Descrizione nvarchar(100) NULL
)
GO
CREATE TABLE AnamnesiDiabetologica (
    IdAna int NOT NULL,
    Data datetime NOT NULL,
    TipoDiabete int NULL
)
GO
CREATE TABLE Farmaci (
    IdFarm int NOT NULL PRIMARY KEY,
    CodiceATC nvarchar(10) NULL,
    Descrizione nvarchar(100) NULL
)
GO
CREATE TABLE FarmaciDatiDescr (
    IdAna int NOT NULL,
    IdPrescr int NOT NULL,
    Data datetime NOT NULL
)
GO
CREATE TABLE ValoriNumImpostazioni (
    IdValore int NOT NULL PRIMARY KEY,
    Descrizione nvarchar(100) NULL,
    UM nvarchar(20) NULL,
    CodiceAMD nvarchar(10) NULL
)
GO
CREATE TABLE ValoriNumDati (
    IdAna int NOT NULL,
    IdValore int NOT NULL,
    Valore float NULL,
    Data datetime NOT NULL
)
GO
CREATE TABLE StiliDiVitaDati (
    IdAna int NOT NULL,
    Data datetime NOT NULL,
    Fumatore int NULL
)
GO
CREATE TABLE SchedeCodifiche (
    IdCodice int NOT NULL PRIMARY KEY,
    CodiceAMD nvarchar(10) NULL,
    CodiceICD9CM nvarchar(10) NULL,
    Descrizione nvarchar(200) NULL
)
GO
CREATE TABLE SchedeCodificheDati (
    IdAna int NOT NULL,
    IdCodice int NOT NULL,
    Data datetime NOT NULL,
    Ripetuto smallint NULL,
    Permanente smallint NULL
)
GO
CREATE TABLE Impostazioni (
    IdImpostazioni int NOT NULL PRIMARY KEY
)
GO
