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
