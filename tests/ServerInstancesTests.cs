/*
 * Tests the server-instance layer. One test covers the settings manager, which reads the Settings
 * table, serves later reads from a cached copy and refreshes that copy on update. The other covers
 * the process-wide Instances singleton, which maps tokens to identities and holds
 * installation-wide values. Both classes of state outlive a single test.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Common;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti;
using SymeNix.FENLEVEL.Medici.ServerComponents.ServerInstances;
using Xunit;

namespace Tests
{
    [Collection("Database")]
    public class ServerInstancesTests
    {
        private readonly DatabaseFixture fixture;

        public ServerInstancesTests(DatabaseFixture fixture) { this.fixture = fixture; }

        [Fact]
        public void Settings_ReadOnceThenCachedAndUpdated()
        {
            string connectionString = fixture.CreateDatabase();
            DatabaseFixture.Execute(connectionString, "INSERT INTO Settings (Language, DimensioneMaxAllegatiMB) VALUES ('it-IT', 5)");

            var manager = new ManagerServerInstances(connectionString);
            // The first read takes the connection string explicitly and loads the single Settings
            // row.
            ServiceResult<DbSettings> read = manager.GetSettings(connectionString);
            Assert.Equal(Status.OK, read.Status);
            Assert.Equal("it-IT", read.Result.Language);
            Assert.Equal(5, read.Result.DimensioneMaxAllegatiMB);

            DatabaseFixture.Execute(connectionString, "UPDATE Settings SET DimensioneMaxAllegatiMB = 7");
            // The table now says 7, but the parameterless read still returns 5, showing that later
            // reads come from the cached copy.
            Assert.Equal(5, manager.GetSettings().Result.DimensioneMaxAllegatiMB);

            ServiceResult<int> updated = manager.UpdateSettings(new DbSettings { Language = "it-IT", DimensioneMaxAllegatiMB = 9 });
            Assert.Equal(Status.OK, updated.Status);
            // The update reports 1 for the one settings row, and the cached copy reflects 9
            // without a fresh read.
            Assert.Equal(1, updated.Result);
            Assert.Equal(9, manager.GetSettings().Result.DimensioneMaxAllegatiMB);

            var empty = new ManagerServerInstances(fixture.CreateDatabase());
            // A fresh database has no Settings row, so the expected default language is "en-GB".
            Assert.Equal("en-GB", empty.GetSettingsInternal().Result.Language);

            // Prefixing the catalog name points at a database that does not exist: "Initial
            // Catalog=x" becomes "Initial Catalog=missingx". The failure comes back as
            // Status.Error with the exception attached rather than being thrown.
            var broken = new ManagerServerInstances(connectionString.Replace("Initial Catalog=", "Initial Catalog=missing"));
            ServiceResult<int> failed = broken.UpdateSettings(new DbSettings());
            Assert.Equal(Status.Error, failed.Status);
            Assert.NotNull(failed.ThrownException);
        }

        [Fact]
        public void Instances_KeepsUsersByTokenAndValues()
        {
            var identity = new BaseIdentity("mrossi", "Standard") { Utente = new UtenteLogin { IdLogin = 3 } };
            // Assigning Current registers the identity under its token, which the indexer then
            // finds.
            Instances.Instance.Current = identity;
            Assert.Same(identity, Instances.Instance[identity.Token]);
            // The token is expected to stay valid for about an hour from now.
            Assert.True(identity.TokenExpireDate > DateTime.Now.AddMinutes(59));
            Assert.Null(Instances.Instance[Guid.NewGuid()]);
            // Assigning null through the indexer removes the entry, so the same token no longer
            // resolves.
            Instances.Instance[identity.Token] = null;
            Assert.Null(Instances.Instance[identity.Token]);

            Instances.Instance.InstallationName = "Ambulatorio";
            Assert.Equal("Ambulatorio", Instances.Instance.InstallationName);
            Assert.Equal(10000, Instances.Instance.RisultatiMassimiRicercaPaziente);
            Assert.False(Instances.Instance.VersioneCloud);
            Assert.Equal("StratificazioneRischioCV", Instances.ShortApplicationName);
        }
    }
}
