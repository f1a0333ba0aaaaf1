/*
 * Exercises the cardiovascular-risk plug-in against a real database. The constructor seeds the
 * lookup tables and builds the plug-in. The row helpers insert patients, diabetes history, exams,
 * diagnoses, drugs and smoking data. Call then invokes the plug-in's public methods by name
 * through the same Base64 JSON envelope the host uses. Tests that read or write SDRCValutazioni
 * first run AggiornaDatabase, which the first test shows gives that table its primary key and
 * foreign key. The risk tests start from one complete, in-target patient and change a single datum
 * per case, then compare the computed score with the expected one.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anagrafica;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti;
using SymeNix.StratificazioneRischioCV.ServerManager;
using SymeNix.StratificazioneRischioCV.ServerManager.Componenti;
using Xunit;

namespace Tests
{
    /// <summary>
    /// xUnit runs every class in the "Database" collection one at a time and hands them the same
    /// DatabaseFixture instance.
    /// </summary>
    [Collection("Database")]
    public class RischioCVTests
    {
        /// <summary>
        /// Every seeded date is an offset from this one value, so ages and diabetes durations come
        /// out as whole years relative to the same day the assertions use.
        /// </summary>
        private static readonly DateTime Oggi = DateTime.Today;
        private readonly string connectionString;
        private readonly ServerManager plugin;

        public RischioCVTests(DatabaseFixture fixture)
        {
            // xUnit builds a new instance for each test, so each test works on the database the
            // fixture returns here and starts from the same seed rows.
            connectionString = fixture.CreateDatabase();
            // Seeds diabetes types 1, 2 and 5, the numeric exams whose negative ids the helpers
            // use, four diagnosis codes, three drugs by ATC code, eight demographic fields and the
            // settings row. The three albuminuria exams carry AMD codes, and the risk cases below
            // name their thresholds by those codes. Field 8 (Telefono) is seeded but is not among
            // the seven names GetImpostazioniAnagrafica is expected to return.
            Execute(@"INSERT INTO AnagCodifiche (Campo, Codice, Descrizione) VALUES ('tipodiab', '1', 'Tipo 1'), ('tipodiab', '2', 'Tipo 2'), ('tipodiab', '5', 'Secondario');
                      INSERT INTO ValoriNumImpostazioni (IdValore, Descrizione, UM, CodiceAMD) VALUES
                        (-685, 'PAS', 'mmHg', NULL), (-686, 'PAD', 'mmHg', NULL), (-185, 'LDL', 'mg/dl', NULL), (-928, 'BMI', 'kg/m2', NULL),
                        (-231, 'HbA1c', '%', NULL), (-1820, 'eGFR', 'ml/min', NULL), (-204, 'Creatinina', 'mg/dl', NULL),
                        (-300, 'Microalbuminuria', 'mg/l', 'AMD026'), (-301, 'Albuminuria', 'mg/min', 'AMD024'), (-302, 'Albumina/creatinina', 'mg/mmol', 'AMD911');
                      INSERT INTO SchedeCodifiche (IdCodice, CodiceAMD, CodiceICD9CM, Descrizione) VALUES
                        (1, 'AMD047', NULL, 'Infarto'), (2, NULL, '402.0', 'Ipertrofia ventricolare'), (3, 'AMD204', NULL, 'Retinopatia'), (4, 'AMD130', NULL, 'Nessuna retinopatia');
                      INSERT INTO Farmaci (IdFarm, CodiceATC, Descrizione) VALUES (1, 'C09AA01', 'Captopril'), (2, 'C10AA01', 'Simvastatina'), (3, 'A10BA02', 'Metformina');
                      INSERT INTO AnagCampiDinamici (IdCampo, Nome, Tipo, Grandezza, Criptato, QueryRicerca) VALUES
                        (1, 'IdAna', 'int', 4, 0, NULL), (2, 'IdCentro', 'int', 4, 0, NULL), (3, 'Cognome', 'varchar', 40, -1, 1), (4, 'Nome', 'varchar', 40, 0, 1),
                        (5, 'Sesso', 'char', 1, 0, NULL), (6, 'DDN', 'datetime', 8, 0, NULL), (7, 'CodFiscale', 'varchar', 16, 0, NULL), (8, 'Telefono', 'varchar', 20, 0, NULL);
                      INSERT INTO Impostazioni (IdImpostazioni) VALUES (1)");
            // This instance gets no token or service address, unlike the anonymized instances
            // later, which take six arguments and read demographics from an external service.
            plugin = new ServerManager(connectionString, 0, AppDomain.CurrentDomain.BaseDirectory, "LOCAL");
        }

        private void Execute(string sql, params object[] values) => DatabaseFixture.Execute(connectionString, sql, values);

        private object Scalar(string sql) => DatabaseFixture.Scalar(connectionString, sql);

        /// <summary>Calls a public method of the plug-in by name with Base64 JSON, as the host does, and decodes the reply.</summary>
        private static T Call<T>(ServerManager target, string method, object parameter)
        {
            // The parameter is serialized to JSON first, so a plain string such as "NULLA" travels
            // as a quoted JSON string literal inside the Base64 text.
            string argument = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(parameter)));
            // Reflection finds the method by name only, so a misspelt name gives a null MethodInfo
            // and fails on Invoke, and an overloaded name makes GetMethod throw.
            string reply = (string)typeof(ServerManager).GetMethod(method).Invoke(target, new object[] { argument });
            // The reply is unwrapped in the reverse order, and the envelope is typed with T so
            // that Result arrives already deserialized.
            var esito = JsonConvert.DeserializeObject<EsitoOperazione<T>>(Encoding.UTF8.GetString(Convert.FromBase64String(reply)));
            // Every Call also asserts success, using the plug-in's error text as the failure
            // message; the rejected-token check below calls the method directly for this reason.
            Assert.True(esito.IsOK, esito.Errore);
            return esito.Result;
        }

        /// <summary>
        /// The default tax code is "CF" plus the id (id 7 gives "CF7"), so each patient has a
        /// distinct non-null value. The multi and deleted flags use -1 for set; patient 6 below,
        /// with deleted -1, is expected to be missing from searches.
        /// </summary>
        private void Paziente(int idAna, string cognome, string nome, string sesso, DateTime? ddn, int centro = 1, string cf = null, short multi = 0, short deleted = 0) =>
            Execute("INSERT INTO AnagDati (IdAna, Cognome, Nome, Sesso, DDN, CodFiscale, IdCentro, GesMultiCentro, Deleted) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)",
                idAna, cognome, nome, sesso, ddn, cf ?? ("CF" + idAna), centro, multi, deleted);

        /// <summary>
        /// A patient may get several anamnesis rows; GetTipoDiabete is expected to pick the latest
        /// one dated on or before today.
        /// </summary>
        private void Diabete(int idAna, int tipo, DateTime esordio) =>
            Execute("INSERT INTO AnamnesiDiabetologica (IdAna, Data, TipoDiabete) VALUES (@p0, @p1, @p2)", idAna, esordio, tipo);

        /// <summary>
        /// The default date is one month ago. The risk cases add overriding values dated yesterday,
        /// so the newer value wins: case 6 adds a systolic value of 150 over the baseline 120 and
        /// expects high risk.
        /// </summary>
        private void Esame(int idAna, int idValore, double valore, DateTime? data = null) =>
            Execute("INSERT INTO ValoriNumDati (IdAna, IdValore, Valore, Data) VALUES (@p0, @p1, @p2, @p3)", idAna, idValore, valore, data ?? Oggi.AddMonths(-1));

        private void Diagnosi(int idAna, int idCodice, DateTime? data = null) =>
            Execute("INSERT INTO SchedeCodificheDati (IdAna, IdCodice, Data) VALUES (@p0, @p1, @p2)", idAna, idCodice, data ?? Oggi.AddMonths(-2));

        private void Farmaco(int idAna, int idFarm, int idPrescr) =>
            Execute("INSERT INTO FarmaciDati (IdAna, IdFarm, IdPrescr) VALUES (@p0, @p1, @p2); INSERT INTO FarmaciDatiDescr (IdAna, IdPrescr, Data) VALUES (@p0, @p2, @p3)",
                idAna, idFarm, idPrescr, Oggi.AddMonths(-3));

        private void Fumo(int idAna, int fumatore, DateTime? data = null) =>
            Execute("INSERT INTO StiliDiVitaDati (IdAna, Data, Fumatore) VALUES (@p0, @p1, @p2)", idAna, data ?? Oggi.AddMonths(-1), fumatore);

        /// <summary>A type 2 patient of 30, diabetic for 3 years, with every datum present and in target: moderate risk.</summary>
        private void PazienteCompleto(int idAna, int eta = 30, string sesso = "M", int tipo = 2, int anniDiabete = 3)
        {
            // Subtracting ten extra days puts the birthday safely in the past, so the age is
            // exactly eta full years: eta 60 means born 60 years and 10 days ago, giving age 60.
            Paziente(idAna, "Paziente" + idAna, "Test", sesso, Oggi.AddYears(-eta).AddDays(-10));
            // The extra five days make the diabetes duration exactly anniDiabete full years in the
            // same way.
            Diabete(idAna, tipo, Oggi.AddYears(-anniDiabete).AddDays(-5));
            // Baseline values are systolic 120, diastolic 80, LDL 100, BMI 24, microalbuminuria
            // 10, eGFR 90, smoking value 1 and diagnosis 4. Together they cover every datum that
            // case 20 lists as missing.
            Esame(idAna, -685, 120);
            Esame(idAna, -686, 80);
            Esame(idAna, -185, 100);
            Esame(idAna, -928, 24);
            Esame(idAna, -300, 10);
            Esame(idAna, -1820, 90);
            Fumo(idAna, 1);
            Diagnosi(idAna, 4);
        }

        private SDRCValutazioni NuovoRischio(int idAna, string sesso = "M", DateTime? ddn = null)
        {
            // The `as` binds tighter than `??`, so the DDN stored for the patient is read whenever
            // ddn is null. A NULL column comes back as DBNull, and `as DateTime?` turns it into
            // null, so patient 1 is still assessed with no birth date.
            var anagrafica = new Anagrafica { IdAna = idAna, Sesso = sesso, DDN = ddn ?? Scalar($"SELECT DDN FROM AnagDati WHERE IdAna = {idAna}") as DateTime? };
            var rischi = Call<List<SDRCValutazioni>>(plugin, "GetListaRischiPaziente",
                new { anagrafica, login = new UtenteLogin { IdLogin = 10, IdCentro = 1 }, nuovoRischio = true });
            // With nuovoRischio true, the freshly computed assessment is first in the list; the
            // history test sees today's date ahead of the older row.
            return rischi[0];
        }

        [Fact]
        public void AggiornaDatabase_CreatesTableKeyAndForeignKeyOnce()
        {
            // Both constraint counts are checked after the first run, and the second run must
            // still report success on the already-updated database.
            Assert.True(Call<bool>(plugin, "AggiornaDatabase", "NULLA"));
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS WHERE TABLE_NAME = 'SDRCValutazioni' AND CONSTRAINT_TYPE = 'PRIMARY KEY'")));
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS WHERE CONSTRAINT_NAME = 'FK_SDRCValutazioni_AnagDati'")));
            Assert.True(Call<bool>(plugin, "AggiornaDatabase", "NULLA"));

            // Port 1 is not expected to answer, so this shows the database update succeeds in
            // anonymized mode without reaching the service.
            var anonimo = new ServerManager(connectionString, 0, ".", "HOST", "token", "http://127.0.0.1:1");
            Assert.True(Call<bool>(anonimo, "AggiornaDatabase", "NULLA"));
            // Execute throws if no object of this name exists, so this line alone asserts that the
            // update created it.
            Execute("SELECT 1 FROM __tabletype_SDRCIdAnaListType");
        }

        [Fact]
        public void GetImpostazioniAnagrafica_ReadsTheDemographicFields()
        {
            var campi = Call<List<ImpostazioniAnagrafica>>(plugin, "GetImpostazioniAnagrafica", "NULLA");
            // The seven names are expected in IdCampo order, with field 8 left out.
            Assert.Equal(new[] { "IdAna", "IdCentro", "Cognome", "Nome", "Sesso", "DDN", "CodFiscale" }, campi.Select(c => c.Nome));
            // Criptato was seeded as -1 and is expected to read back as true.
            Assert.True(campi[2].Criptato);
            Assert.Equal(40, campi[2].Grandezza);
            // QueryRicerca keeps its stored 1, while a NULL column stays null, as the next
            // assertion checks for IdAna.
            Assert.Equal(1, (int)campi[2].QueryRicerca);
            Assert.Null(campi[0].QueryRicerca);
        }

        [Fact]
        public void GetListaAnagrafica_FiltersByCentreAndFields()
        {
            Call<bool>(plugin, "AggiornaDatabase", "NULLA");
            Paziente(1, "Rossi", "Mario", "M", new DateTime(1950, 3, 4), cf: "RSSMRA50C04H501X");
            Paziente(2, "Rossini", "Anna", "F", new DateTime(1960, 5, 6));
            // Patient 3 is only in centre 2. Patient 4 is in centre 2 with the multi-centre flag
            // set. Patient 5 is in centre 2 but is linked to centre 1 by the AnagMultiCentro row
            // below. Patient 6 is deleted.
            Paziente(3, "Rosa", "Luca", "M", new DateTime(1970, 1, 1), centro: 2);
            Paziente(4, "Rossetti", "Ugo", "M", null, centro: 2, multi: -1);
            Paziente(5, "Rosi", "Ada", "F", null, centro: 2);
            Paziente(6, "Rossi", "Cancellato", "M", null, deleted: -1);
            Execute("INSERT INTO AnagMultiCentro (IdAna, IdCentro, Deleted) VALUES (5, 1, 0)");
            // Patient 1 has two assessments, with the later one (2025-02-20) scoring 3. Patient 2
            // has one, scoring 2.
            Execute(@"INSERT INTO SDRCValutazioni (IdAna, DataScore, Score, IdLoginInput, DataInput, IdCentro) VALUES
                      (1, '2024-01-10', 1, 10, '2024-01-10', 1), (1, '2025-02-20', 3, 10, '2025-02-20', 1), (2, '2025-01-01', 2, 10, '2025-01-01', 1)");

            // Each search is forced to centre 1 and sorted by IdAna, because the result order is
            // not part of what is asserted.
            List<Anagrafica> Cerca(FiltriRicerca filtri) { filtri.IdCentro = 1; return Call<List<Anagrafica>>(plugin, "GetListaAnagrafica", filtri).OrderBy(a => a.IdAna).ToList(); }

            // All six surnames start with "Ros" and the lowercase filter still matches them.
            // Patient 3 drops out for its centre and patient 6 for its deleted flag, while 4 and 5
            // stay through the multi-centre flag and link.
            Assert.Equal(new[] { 1, 2, 4, 5 }, Cerca(new FiltriRicerca { Cognome = "ros" }).Select(a => a.IdAna));
            // Patient 6 is also named "Rossi" but is deleted, so only patient 1 remains.
            var rossi = Assert.Single(Cerca(new FiltriRicerca { Cognome = "Rossi", Nome = "M" }));
            // The reported risk is the score of the latest assessment (3 from 2025), not the 2024
            // score of 1, and DataScore is that assessment's date.
            Assert.Equal(3, rossi.IdRischioPaziente);
            Assert.Equal(new DateTime(2025, 2, 20), rossi.DataScore);
            // A patient with no assessment reports -1.
            Assert.Equal(-1, Cerca(new FiltriRicerca { Cognome = "Rosi" })[0].IdRischioPaziente);
            Assert.Equal(1, Assert.Single(Cerca(new FiltriRicerca { CodFiscale = "RSSMRA50C04H501X" })).IdAna);
            Assert.Equal(2, Assert.Single(Cerca(new FiltriRicerca { Sesso = "F", DDN = new DateTime(1960, 5, 6) })).IdAna);
            Assert.Equal(2, Assert.Single(Cerca(new FiltriRicerca { IdRischioPaziente = 2 })).IdAna);
            // A filter of -1 is expected to return exactly the patients that have an assessment, 1
            // and 2.
            Assert.Equal(new[] { 1, 2 }, Cerca(new FiltriRicerca { IdRischioPaziente = -1 }).Select(a => a.IdAna));
        }

        [Fact]
        public void GetListaAnagrafica_AnonymizedThroughTheService()
        {
            // A unique folder per run keeps parallel or leftover runs from sharing the data file.
            string folder = Path.Combine(Path.GetTempPath(), "anonym-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The service serves these three records. Only the local database holds assessments,
            // so results must join both sources by IdAna.
            File.WriteAllText(Path.Combine(folder, "pazienti.json"), @"[
                {""IdAna"":1,""Cognome"":""Rossi"",""Nome"":""Mario"",""Sesso"":""M"",""DDN"":""1950-03-04T00:00:00"",""CodFiscale"":""RSSMRA50C04H501X"",""IdCentro"":1},
                {""IdAna"":2,""Cognome"":""Rossini"",""Nome"":""Anna"",""Sesso"":""F"",""DDN"":""1960-05-06T00:00:00"",""CodFiscale"":""RSSNNA60E46H501Y"",""IdCentro"":1},
                {""IdAna"":3,""Cognome"":""Bianchi"",""Nome"":""Carla"",""Sesso"":""F"",""DDN"":""1970-01-01T00:00:00"",""CodFiscale"":""BNCCRL70A41H501Z"",""IdCentro"":1}]");
            int port = DatabaseFixture.FreePort();
            // The built service assembly is found in any build subfolder under the stubs tree, and
            // First throws if it has not been built.
            string dll = Directory.GetFiles(Path.Combine(DatabaseFixture.Root, "stubs", "AnagraficaAnonym", "bin"), "AnagraficaAnonym.dll", SearchOption.AllDirectories).First();
            // The process arguments are the port, the shared token "segreto" and the data file
            // path, in that order.
            using (Process service = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" {port} segreto \"{folder}/pazienti.json\"") { UseShellExecute = false }))
            {
                try
                {
                    // Waiting for the port keeps the plug-in's first request from racing the
                    // service start-up.
                    DatabaseFixture.WaitForPort(port);
                    var anonimo = new ServerManager(connectionString, 0, ".", "HOST", "segreto", $"http://127.0.0.1:{port}");
                    Call<bool>(anonimo, "AggiornaDatabase", "NULLA");
                    // The local rows carry placeholder names and null sex and birth date. Every
                    // real name or date asserted below must therefore come from the service.
                    foreach (int id in new[] { 1, 2, 3 }) Paziente(id, "anonimo", "anonimo", null, null);
                    Execute(@"INSERT INTO SDRCValutazioni (IdAna, DataScore, Score, IdLoginInput, DataInput, IdCentro) VALUES
                              (1, '2025-02-20', 3, 10, '2025-02-20', 1), (2, '2025-01-01', 2, 10, '2025-01-01', 1)");
                    var campi = Call<List<ImpostazioniAnagrafica>>(anonimo, "GetImpostazioniAnagrafica", "NULLA");

                    // The surname filter is applied to the service data: "ross" matches the first
                    // two records, not the third.
                    var perNome = Call<List<Anagrafica>>(anonimo, "GetListaAnagrafica", new FiltriRicerca { IdCentro = 1, Cognome = "ross", ListaCampiAnag = campi });
                    Assert.Equal(new[] { "Rossi", "Rossini" }, perNome.OrderBy(a => a.IdAna).Select(a => a.Cognome));
                    Assert.Equal(new DateTime(1950, 3, 4), perNome.Single(a => a.IdAna == 1).DDN);
                    // Patient 2's risk value of 2 comes from the local assessment table, merged
                    // with the service record.
                    Assert.Equal(2, perNome.Single(a => a.IdAna == 2).IdRischioPaziente);

                    var perRischio = Call<List<Anagrafica>>(anonimo, "GetListaAnagrafica", new FiltriRicerca { IdCentro = 1, IdRischioPaziente = 3, ListaCampiAnag = campi });
                    // Filtering by risk 3 selects patient 1 locally, while the tax code comes from
                    // the service.
                    Assert.Equal("RSSMRA50C04H501X", Assert.Single(perRischio).CodFiscale);

                    var perSesso = Call<List<Anagrafica>>(anonimo, "GetListaAnagrafica", new FiltriRicerca { IdCentro = 1, Sesso = "F", DDN = new DateTime(1960, 5, 6), ListaCampiAnag = campi });
                    Assert.Equal("Anna", Assert.Single(perSesso).Nome);

                    // The wrong token makes the service reject the request. The call is made by
                    // hand because Call would fail on the expected error.
                    var rifiutato = new ServerManager(connectionString, 0, ".", "HOST", "sbagliato", $"http://127.0.0.1:{port}");
                    string reply = rifiutato.GetListaAnagrafica(Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new FiltriRicerca { IdCentro = 1, ListaCampiAnag = campi }))));
                    var esito = JsonConvert.DeserializeObject<EsitoOperazione<List<Anagrafica>>>(Encoding.UTF8.GetString(Convert.FromBase64String(reply)));
                    Assert.False(esito.IsOK);
                    Assert.Contains("Token non valido", esito.Errore);
                }
                finally
                {
                    // The finally block stops the service and removes its folder even when an
                    // assertion throws.
                    service.Kill();
                    Directory.Delete(folder, true);
                }
            }
        }

        [Fact]
        public void GetTipoDiabete_LatestOnOrBeforeToday()
        {
            Paziente(1, "Rossi", "Mario", "M", new DateTime(1950, 3, 4));
            // There are three rows: type 1 in 2000, type 2 in 2010 and type 5 ten days in the
            // future. The future row must be ignored, which leaves the 2010 row as the latest.
            Diabete(1, 1, new DateTime(2000, 1, 1));
            Diabete(1, 2, new DateTime(2010, 1, 1));
            Diabete(1, 5, Oggi.AddDays(10));
            AnamnesiDiabetologica tipo = Call<AnamnesiDiabetologica>(plugin, "GetTipoDiabete", 1);
            Assert.Equal(2, tipo.TipoDiabete);
            // The name comes from the AnagCodifiche row for field 'tipodiab' and code '2'.
            Assert.Equal("Tipo 2", tipo.NomeDiabete);
            Assert.Equal(new DateTime(2010, 1, 1), tipo.DataDiabete);
        }

        [Fact]
        public void GetListaRischiPaziente_RecalculatesHistoryAndStoresTodayOnce()
        {
            Call<bool>(plugin, "AggiornaDatabase", "NULLA");
            PazienteCompleto(1, eta: 60, anniDiabete: 12);
            Farmaco(1, 1, 1);
            // A week-old stored assessment scores 0 and was entered by login 7, so both the
            // recalculation and the stored update are visible.
            Execute("INSERT INTO SDRCValutazioni (IdAna, DataScore, Score, IdLoginInput, DataInput, IdCentro) VALUES (1, @p0, 0, 7, @p0, 1)", Oggi.AddDays(-7));
            var anagrafica = new Anagrafica { IdAna = 1, Sesso = "M", DDN = Oggi.AddYears(-60).AddDays(-10) };
            object Parametri(bool nuovo) => new { anagrafica, login = new UtenteLogin { IdLogin = 10, IdCentro = 1 }, nuovoRischio = nuovo };

            var storico = Call<List<SDRCValutazioni>>(plugin, "GetListaRischiPaziente", Parametri(false));
            var vecchio = Assert.Single(storico);
            Assert.Equal(0, vecchio.VecchioScore);
            // The history call recalculates the old assessment. It keeps the stored 0 as
            // VecchioScore, reports 2 as Score, and writes the 2 back to the table.
            Assert.Equal(2, vecchio.Score);
            Assert.Equal(2, Convert.ToInt32(Scalar("SELECT Score FROM SDRCValutazioni WHERE IdAna = 1")));

            var conNuovo = Call<List<SDRCValutazioni>>(plugin, "GetListaRischiPaziente", Parametri(true));
            // Asking for a new assessment puts today's result before the older row.
            Assert.Equal(new[] { Oggi, Oggi.AddDays(-7) }, conNuovo.Select(r => r.DataScore));
            // A second same-day request still yields two rows, and the table holds two, so today's
            // assessment is stored only once.
            Assert.Equal(2, Call<List<SDRCValutazioni>>(plugin, "GetListaRischiPaziente", Parametri(true)).Count);
            Assert.Equal(2, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM SDRCValutazioni WHERE IdAna = 1")));
        }

        [Fact]
        public void CalcolaRischio_EveryRule()
        {
            Call<bool>(plugin, "AggiornaDatabase", "NULLA");
            // Cases are collected first and checked together, so a failure message names the case
            // with its expected score, computed score and alert text.
            var attesi = new List<(string caso, int idAna, int score, string sesso)>();
            void Caso(string caso, int idAna, int score, string sesso = "M") => attesi.Add((caso, idAna, score, sesso));

            Paziente(1, "SenzaDDN", "Test", "M", null);
            Caso("senza data di nascita", 1, 0);
            Paziente(2, "SenzaDiabete", "Test", "M", Oggi.AddYears(-40));
            Caso("senza diabete", 2, 0);
            PazienteCompleto(3, tipo: 1);
            // A complete patient with type 1 diabetes is expected to score 0.
            Caso("tipo di diabete fuori da 2-5", 3, 0);
            PazienteCompleto(4); Diagnosi(4, 1);
            Caso("malattia cardiovascolare", 4, 3);
            PazienteCompleto(5, eta: 60); Farmaco(5, 1, 1); Farmaco(5, 2, 2);
            Caso("età, antipertensivo e statina", 5, 3);
            // The overriding exams are dated yesterday and the smoking value 2 today, so they
            // supersede the month-old baseline.
            PazienteCompleto(6); Esame(6, -685, 150, Oggi.AddDays(-1)); Esame(6, -185, 160, Oggi.AddDays(-1)); Fumo(6, 2, Oggi);
            Caso("pressione, LDL e fumo", 6, 3);
            PazienteCompleto(7); Esame(7, -686, 95, Oggi.AddDays(-1)); Esame(7, -928, 31, Oggi.AddDays(-1)); Esame(7, -185, 140, Oggi.AddDays(-1));
            Caso("diastolica, BMI e LDL", 7, 3);
            // Type 5 at age 45 with 15 years of diabetes and two drugs is expected to score 2, not
            // 3.
            PazienteCompleto(9, eta: 45, tipo: 5, anniDiabete: 15); Farmaco(9, 1, 1); Farmaco(9, 2, 2);
            Caso("tipo 5: a 45 anni l'età non conta, 10 anni con 2 fattori", 9, 2);
            // Age 30 with 23 years of diabetes means onset at about 7, and this early,
            // long-lasting case is expected to score 3.
            PazienteCompleto(10, eta: 30, anniDiabete: 23);
            Caso("esordio precoce di lunga durata", 10, 3);
            PazienteCompleto(11); Esame(11, -300, 35, Oggi.AddDays(-1));
            Caso("microalbuminuria AMD026 >= 30", 11, 3);
            PazienteCompleto(12); Esame(12, -301, 20, Oggi.AddDays(-1));
            Caso("albuminuria AMD024 >= 20", 12, 3);
            // The 2.6 ratio is at or above the 2.5 threshold for a man, so the score is 3. Case 14
            // has a woman with 3.0, below her 3.5 threshold, so she stays at the baseline 1.
            PazienteCompleto(13); Esame(13, -302, 2.6, Oggi.AddDays(-1));
            Caso("rapporto AMD911 >= 2.5 nell'uomo", 13, 3);
            PazienteCompleto(14, sesso: "F"); Esame(14, -302, 3.0, Oggi.AddDays(-1));
            Caso("rapporto AMD911 sotto 3.5 nella donna", 14, 1, "F");
            PazienteCompleto(15); Esame(15, -1820, 25, Oggi.AddDays(-1));
            Caso("eGFR misurato sotto 30", 15, 3);
            // Without a newer measured eGFR, creatinine 4.0 in a man is expected to give an eGFR
            // below 30, so the score is 3. Case 17 has a woman with creatinine 1.0, which gives an
            // eGFR above 30 and the baseline 1.
            PazienteCompleto(16); Esame(16, -204, 4.0, Oggi.AddDays(-1));
            Caso("eGFR da creatinina nell'uomo", 16, 3);
            PazienteCompleto(17, sesso: "F"); Esame(17, -204, 1.0, Oggi.AddDays(-1));
            Caso("eGFR da creatinina nella donna, sopra 30", 17, 1, "F");
            PazienteCompleto(18); Diagnosi(18, 2);
            Caso("ipertrofia ventricolare sinistra", 18, 3);
            PazienteCompleto(19); Diagnosi(19, 3);
            Caso("retinopatia", 19, 3);
            // Only the demographics and diabetes are present, so the score is 0, and the alert
            // lists each missing datum as checked after the loop.
            Paziente(20, "Incompleto", "Test", "M", Oggi.AddYears(-30)); Diabete(20, 2, Oggi.AddYears(-3));
            Caso("dati mancanti", 20, 0);
            PazienteCompleto(21, eta: 40, anniDiabete: 12);
            Caso("dieci anni di diabete con un fattore", 21, 2);
            PazienteCompleto(22);
            Caso("moderato", 22, 1);

            foreach (var (caso, idAna, score, sesso) in attesi)
            {
                // The DDN is read from AnagDati inside NuovoRischio, while the sex comes from the
                // case.
                SDRCValutazioni rischio = NuovoRischio(idAna, sesso);
                Assert.True(score == rischio.Score, $"{caso}: atteso {score}, calcolato {rischio.Score} {rischio.Alert}");
            }
            // Patient 1's stored DDN is NULL, so the alert must mention the missing birth date.
            Assert.Contains("data di nascita", NuovoRischio(1, ddn: null).Alert);
            string mancanti = NuovoRischio(20).Alert;
            foreach (string dato in new[] { "Pressione Diastolica", "Pressione Sistolica", "Colesterolo LDL", "Fumatore", "BMI", "Proteinuria", "eGFR", "Retinopatia" })
                Assert.Contains(dato, mancanti);
        }
    }
}
