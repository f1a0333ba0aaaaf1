using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Utilities;
using SymeNix.FENLEVEL.Medici.CommonComponents.DataAccess;
using SymeNix.FENLEVEL.Medici.CommonComponents.DataAccess.Configuration;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The values match what the GesMultiCentro column stores: the insert writes -1, and the entity
    /// mapper must turn it back into MultiCentro.
    /// </summary>
    public enum Gestione { Singolo = 0, MultiCentro = -1 }

    public class Paziente
    {
        public int IdAna { get; set; }
        public string Cognome { get; set; }
        public DateTime? DDN { get; set; }
        public Gestione GesMultiCentro { get; set; }
    }

    /// <summary>Opens the protected id helpers of BaseDataAccess to the tests.</summary>
    public class PazientiDataAccess : BaseDataAccess
    {
        public PazientiDataAccess(string connectionString) : base(connectionString, DBEngineType.SQLServer) { }
        public int NewId(int? idAna = null, bool minId = false) => GetNewId<SqlCommand>("AnagDati", "IdAna", idAna, minId);
        public int NewIdFromTable(int idAna, int idPrescr) => GetNewIdFromTable<SqlCommand>("FarmaciDati", "IdFarm", idAna, idPrescr);
    }

    [Collection("Database")]
    public class DataAccessTests
    {
        private readonly string connectionString;

        /// <summary>
        /// xUnit builds a new instance for every fact, so each fact creates and fills a fresh
        /// database.
        /// </summary>
        public DataAccessTests(DatabaseFixture fixture) { connectionString = fixture.CreateDatabase(); }

        private void Insert(BaseDataAccess data, int idAna, string cognome, DateTime? ddn, short multi = 0)
        {
            // Insert is called many times on the same object, so the previous command's parameters
            // are removed first.
            data.ClearCommandParameters();
            data.Query = "INSERT INTO AnagDati (IdAna, Cognome, DDN, GesMultiCentro) VALUES (@IdAna, @Cognome, @DDN, @Multi)";
            data.AddParameter("IdAna", SqlDbType.Int, idAna);
            data.AddParameter("Cognome", SqlDbType.NVarChar, 40, cognome);
            data.AddParameter("DDN", SqlDbType.SmallDateTime, ddn);
            data.AddParameter("Multi", SqlDbType.SmallInt, multi);
            data.ExecuteNoQuery();
        }

        [Fact]
        public void BaseDataAccess_ReadsWritesAndTransacts()
        {
            using (var data = new PazientiDataAccess(connectionString))
            {
                data.OpenConnection();
                // On an empty AnagDati the first new id is 1.
                Assert.Equal(1, data.NewId());
                Insert(data, 1, "Rossi", new DateTime(1950, 3, 4), -1);
                Insert(data, 2, "Bianchi", null);

                data.ClearCommandParameters();
                data.AddParameter("Cognome", SqlDbType.NVarChar, 40, "B%");
                var found = data.GetAllEntities<Paziente>("SELECT IdAna, Cognome, DDN, GesMultiCentro FROM AnagDati WHERE Cognome LIKE @Cognome");
                Assert.Equal("Bianchi", Assert.Single(found).Cognome);
                Assert.Null(found[0].DDN);

                data.ClearCommandParameters();
                var rossi = data.GetSingleEntity<Paziente>("SELECT * FROM AnagDati WHERE IdAna = 1");
                Assert.Equal(new DateTime(1950, 3, 4), rossi.DDN);
                Assert.Equal(Gestione.MultiCentro, rossi.GesMultiCentro);

                data.Query = "SELECT COUNT(*) FROM AnagDati";
                Assert.Equal(2, Convert.ToInt32(data.ExecuteScalar()));
                data.Query = "SELECT IdAna, Cognome FROM AnagDati ORDER BY IdAna";
                DataSet set = data.ExecuteDataSet();
                Assert.Equal("Rossi", set.Tables[0].Rows[0]["Cognome"]);

                // With ids 1 and 2 stored, the next id is 3.
                Assert.Equal(3, data.NewId());
                Assert.Equal(-1, data.NewId(minId: true));
                Assert.Equal(2, data.NewId(idAna: 1));
                Assert.Equal(1, data.NewIdFromTable(1, 5));

                data.BeginTransaction();
                Insert(data, 3, "Verdi", null);
                // The rolled-back Verdi (3) must not show up in the list below, while the
                // committed Neri (4) must.
                data.RollbackTransaction();
                data.BeginTransaction();
                Insert(data, 4, "Neri", null);
                data.CommitTransaction();
                data.ClearCommandParameters();
                Assert.Equal(new[] { 1, 2, 4 }, data.GetAllEntities<Paziente>("SELECT IdAna FROM AnagDati ORDER BY IdAna").Select(p => p.IdAna));

                // Inserting IdAna 1 again breaks the key. MariaDB reports 1062, TSql.ErrorNumber
                // turns it into 2627, and the data layer wraps the SqlException in
                // ThrownException.
                var duplicate = Assert.Throws<ThrownException>(() => Insert(data, 1, "Rossi", null));
                Assert.Equal(2627, ((SqlException)duplicate.InnerException).Number);
                data.CloseConnection();
            }
        }

        [Fact]
        public void ConnectionStringsManager_ReadsTheConfiguredConnections()
        {
            var manager = ConnectionStringsManager.Instance;
            // These values come from the connection settings the test host is configured with, not
            // from the fixture's databases.
            Assert.Equal("Clinica", Constants.CurrentConnectionName);
            Assert.Equal(DBEngineType.SQLServer, Constants.CurrentDBEngineType);
            var builder = new SqlConnectionStringBuilder(manager["Clinica"]);
            Assert.Equal("EtWeb", builder.InitialCatalog);
            Assert.Equal("sa", builder.UserID);
            Assert.Equal("segreta", builder.Password);
            Assert.Contains("Data Source=oracle-host", manager["Archivio"]);
            Assert.Contains("provider=System.Data.SqlClient", manager[DBEngineType.SQLServer, "Clinica"]);
            // The entry is marked as encrypted, yet the indexer above is expected to hand back the
            // plain password.
            Assert.True(ConnectionStringsManager.IsDbCrypted("Clinica"));
        }
    }
}
