-- A small clinical record for the example: two patients of centre 1 with their diabetes, exams and a drug.
INSERT INTO AnagCampiDinamici (IdCampo, Nome, Tipo, Grandezza, Criptato) VALUES
  (1, 'IdAna', 'int', 4, 0), (2, 'IdCentro', 'int', 4, 0), (3, 'Cognome', 'varchar', 40, 0), (4, 'Nome', 'varchar', 40, 0),
  (5, 'Sesso', 'char', 1, 0), (6, 'DDN', 'datetime', 8, 0), (7, 'CodFiscale', 'varchar', 16, 0)
GO
INSERT INTO AnagCodifiche (Campo, Codice, Descrizione) VALUES ('tipodiab', '2', 'Diabete mellito tipo 2')
GO
INSERT INTO Impostazioni (IdImpostazioni) VALUES (1)
GO
INSERT INTO AnagDati (IdAna, Cognome, Nome, Sesso, DDN, CodFiscale, IdCentro) VALUES
  (1, 'Rossi', 'Mario', 'M', '1955-04-12', 'RSSMRA55D12H501A', 1),
  (2, 'Rossini', 'Anna', 'F', '1990-09-30', 'RSSNNA90P70H501B', 1)
GO
INSERT INTO AnamnesiDiabetologica (IdAna, Data, TipoDiabete) VALUES (1, '2008-06-01', 2), (2, '2021-02-15', 2)
GO
INSERT INTO ValoriNumImpostazioni (IdValore, Descrizione, UM, CodiceAMD) VALUES
  (-685, 'Pressione sistolica', 'mmHg', NULL), (-686, 'Pressione diastolica', 'mmHg', NULL), (-185, 'Colesterolo LDL', 'mg/dl', NULL),
  (-928, 'BMI', 'kg/m2', NULL), (-1820, 'eGFR', 'ml/min', NULL), (-300, 'Microalbuminuria', 'mg/l', 'AMD026')
GO
INSERT INTO Farmaci (IdFarm, CodiceATC, Descrizione) VALUES (1, 'C09AA02', 'Enalapril')
GO
INSERT INTO FarmaciDati (IdAna, IdFarm, IdPrescr) VALUES (1, 1, 1)
GO
INSERT INTO FarmaciDatiDescr (IdAna, IdPrescr, Data) VALUES (1, 1, '2026-10-01')
GO
INSERT INTO SchedeCodifiche (IdCodice, CodiceAMD, Descrizione) VALUES (1, 'AMD130', 'Assenza di retinopatia')
GO
INSERT INTO ValoriNumDati (IdAna, IdValore, Valore, Data) VALUES
  (1, -685, 135, '2026-11-02'), (1, -686, 85, '2026-11-02'), (1, -185, 110, '2026-11-02'), (1, -928, 27, '2026-11-02'),
  (1, -1820, 75, '2026-11-02'), (1, -300, 12, '2026-11-02'),
  (2, -685, 118, '2026-11-20'), (2, -686, 76, '2026-11-20'), (2, -185, 95, '2026-11-20'), (2, -928, 22, '2026-11-20'),
  (2, -1820, 110, '2026-11-20'), (2, -300, 8, '2026-11-20')
GO
INSERT INTO StiliDiVitaDati (IdAna, Data, Fumatore) VALUES (1, '2026-11-02', 1), (2, '2026-11-20', 1)
GO
INSERT INTO SchedeCodificheDati (IdAna, IdCodice, Data) VALUES (1, 1, '2026-05-10'), (2, 1, '2026-06-11')
GO
