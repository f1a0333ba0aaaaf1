/*
 * Unit tests that call the core utility classes with fixed inputs and compare against exact
 * expected outputs, so no database is needed. They pin down rules that are easy to break
 * unnoticed: how NaN entries drop out of statistics, where the dashboard tile bands start and end,
 * which CLR and provider types each database type name maps to, and the exact SQL text built
 * around encrypted columns. The only outside state they touch is two environment variables, which
 * the mail test sets before it reads the SendMail singleton.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using Newtonsoft.Json;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Utilities;
using Xunit;

namespace Tests
{
    public class CoreTests
    {
        [Fact]
        public void Cryptography_EncryptsAndHashes()
        {
            string secret = Cryptography.EncryptData("sa-password");
            Assert.NotEqual("sa-password", secret);
            // The encrypted text must differ from the input and must decrypt back to it exactly,
            // so EncryptData and DecryptData have to stay paired.
            Assert.Equal("sa-password", Cryptography.DecryptData(secret));

            Assert.Equal("BA7684446E0BCB012D62784FB209533A2F64ABB3F60A81CB822C81F7BB11AE55", Cryptography.CodificaPasswordNew(" abc "));
            // A password made only of blanks must give an empty string rather than a digest.
            Assert.Equal("", Cryptography.CodificaPasswordNew("  "));
            // 'A'(65)+5+1, 'B'(66)+5+2
            Assert.Equal("GI", Cryptography.CodificaPasswordOld("ab"));

            // The decrypt expression takes the row's own AnagDati.IdAna, hashed with SHA1, as the
            // authenticator. The column is read under that same id that encrypted it.
            Assert.Equal("CONVERT(varchar(50),DecryptByKey(Cognome, 1, HashBytes('SHA1', CONVERT(varbinary, AnagDati.IdAna))))",
                Cryptography.GetDecryptedDbField("Cognome", "varchar(50)"));
            // When an id is passed, it is written into the SQL as a literal (7 here).
            Assert.Contains("Convert(Varbinary(256),@Cognome), 1, HashBytes('SHA1', CONVERT( varbinary , 7))", Cryptography.GetEncriptedDbField("Cognome", 7));
            // Without an id, the expression refers to the IdAna column instead.
            Assert.Contains("CONVERT( varbinary , IdAna)", Cryptography.GetEncriptedDbField("Cognome"));
        }

        [Fact]
        public void Calcoli_IgnoreMissingValues()
        {
            // Once NaN is dropped, the mean of the eight values is 5 and their squared deviations
            // sum to 32. Since 32 / 8 = 4 and √4 = 2, the spread is divided by the count and not
            // by count − 1.
            Assert.Equal(2.0, Calcoli.CalcolaDeviazioneStandard(new List<double> { 2, 4, 4, 4, 5, 5, 7, 9, double.NaN }));
            // A list with nothing left after NaN is dropped gives null, not 0 or NaN.
            Assert.Null(Calcoli.CalcolaDeviazioneStandard(new List<double> { double.NaN }));
            // Input order does not matter: 3, 1, 2 without the NaN has median 2.
            Assert.Equal(2.0, Calcoli.CalcolaPercentile(new List<double> { double.NaN, 3, 1, 2 }, 0.5));
            // With an even count the median falls between 2 and 3, giving 2.5.
            Assert.Equal(2.5, Calcoli.CalcolaPercentile(new List<double> { 4, 1, 2, 3 }, 0.5));
            // A fraction of 1 gives the largest value.
            Assert.Equal(4.0, Calcoli.CalcolaPercentile(new List<double> { 4, 1, 2, 3 }, 1));
        }

        [Fact]
        public void BitUtil_SetsTestsAndSplitsWords()
        {
            int value = 0;
            BitUtil.SetBit(ref value, 3);
            Assert.Equal(8, value);
            Assert.True(BitUtil.IsBitSet(value, 3));
            BitUtil.UnsetBit(ref value, 3);
            Assert.False(BitUtil.IsBitSet(value, 3));
            // An int has bits 0 to 31, so bit 32 must throw rather than wrap around.
            Assert.Throws<ArgumentOutOfRangeException>(() => BitUtil.SetBit(ref value, 32));

            value = 0x12345678;
            Assert.Equal(0x5678, BitUtil.getLowWord(value, 0));
            // The high word 0x1234 is kept, only the low 16 bits are replaced, and the new value
            // is also returned.
            Assert.Equal(0x1234ABCD, BitUtil.setLowWord(ref value, 0xABCD));
        }

        [Fact]
        public void DashboardUtil_TileRules()
        {
            // A null first argument means no data, so no status is shown whatever the second one
            // is.
            Assert.Equal(TileStatus.NOSTATUS, DashboardUtil.GetStatoBGMeasurements(null, 3));
            Assert.Equal(TileStatus.POSITIVE, DashboardUtil.GetStatoBGMeasurements(4, 4));
            // With a first argument of 4, a second of 4 counts as POSITIVE, 3 as NEUTRAL and 2.9
            // as NEGATIVE, so the NEUTRAL band ends at 3 inclusive.
            Assert.Equal(TileStatus.NEUTRAL, DashboardUtil.GetStatoBGMeasurements(4, 3));
            Assert.Equal(TileStatus.NEGATIVE, DashboardUtil.GetStatoBGMeasurements(4, 2.9));

            // Two NEUTRAL inputs give NEGATIVE, one POSITIVE lifts the result to NEUTRAL, and it
            // takes both to be POSITIVE. A zero first argument overrides them all with NOSTATUS.
            Assert.Equal(TileStatus.NEGATIVE, DashboardUtil.GetStatoAverageInsulin(10, TileStatus.NEUTRAL, TileStatus.NEUTRAL));
            Assert.Equal(TileStatus.NEUTRAL, DashboardUtil.GetStatoAverageInsulin(10, TileStatus.POSITIVE, TileStatus.NEUTRAL));
            Assert.Equal(TileStatus.POSITIVE, DashboardUtil.GetStatoAverageInsulin(10, TileStatus.POSITIVE, TileStatus.POSITIVE));
            Assert.Equal(TileStatus.NOSTATUS, DashboardUtil.GetStatoAverageInsulin(0, TileStatus.NEGATIVE, TileStatus.NEGATIVE));

            // 120 lies inside 80–160 and is POSITIVE. 170 lies only inside the wider 70–180 and is
            // NEUTRAL. 200 lies outside both and is NEGATIVE.
            Assert.Equal(TileStatus.POSITIVE, DashboardUtil.GetStatoAverageBG(120, 80, 160, 70, 180));
            Assert.Equal(TileStatus.NEUTRAL, DashboardUtil.GetStatoAverageBG(170, 80, 160, 70, 180));
            Assert.Equal(TileStatus.NEGATIVE, DashboardUtil.GetStatoAverageBG(200, 80, 160, 70, 180));

            Assert.Equal(TileStatus.POSITIVE, DashboardUtil.GetStatoGlucoseRange(80));
            Assert.Equal(TileStatus.NEUTRAL, DashboardUtil.GetStatoGlucoseRange(50));
            // The NEUTRAL band starts at 50 inclusive, so 49 is already NEGATIVE.
            Assert.Equal(TileStatus.NEGATIVE, DashboardUtil.GetStatoGlucoseRange(49));

            // 30.4375 is 365.25 / 12. Two equal dates give one day's share of a month, so a
            // zero-length span counts as one day.
            Assert.Equal(1.0, DashboardUtil.GetMonthsNumber(new DateTime(2024, 1, 1), new DateTime(2024, 1, 1)) * 30.4375, 6);
            Assert.Equal(2.5, DashboardUtil.CalcolaBGMeasurements(5, new DateTime(2024, 1, 2), new DateTime(2024, 1, 1)));
            // No measurements give null rather than a rate of 0.
            Assert.Null(DashboardUtil.CalcolaBGMeasurements(0, new DateTime(2024, 1, 2), new DateTime(2024, 1, 1)));
        }

        [Fact]
        public void DatabaseTypesConverter_MapsTypeNames()
        {
            Assert.Equal(SqlDbType.BigInt, DatabaseTypesConverter.GetSqlDbTypeFromDbString("bigint"));
            // "binary" is expected to map to VarBinary, not Binary.
            Assert.Equal(SqlDbType.VarBinary, DatabaseTypesConverter.GetSqlDbTypeFromDbString("binary"));
            Assert.Equal(SqlDbType.NVarChar, DatabaseTypesConverter.GetSqlDbTypeFromDbString("nvarchar"));
            Assert.Equal(OracleType.Number, DatabaseTypesConverter.GetOracleDbTypeDbString("number"));
            Assert.Equal(typeof(int?), DatabaseTypesConverter.GetClrTypeFromDbString("int", true));
            Assert.Equal(typeof(int), DatabaseTypesConverter.GetClrTypeFromDbString("int", false));
            // The nullable flag changes only value types; image stays byte[].
            Assert.Equal(typeof(byte[]), DatabaseTypesConverter.GetClrTypeFromDbString("image", false));
        }

        /// <summary>
        /// This nested class hides the Tests.Paziente of the data-access tests inside CoreTests, so
        /// the resolver is given this type.
        /// </summary>
        private class Paziente
        {
            public string Nome { get; set; }
            public string CodiceFiscale { get; set; }
        }

        [Fact]
        public void IgnorableSerializerContractResolver_LeavesOutIgnored()
        {
            var resolver = new IgnorableSerializerContractResolver();
            resolver.Ignore(typeof(Paziente), "CodiceFiscale");
            string json = JsonConvert.SerializeObject(new Paziente { Nome = "Mario", CodiceFiscale = "X" },
                new JsonSerializerSettings { ContractResolver = resolver });
            // The ignored property must be absent from the JSON, not written as null.
            Assert.Equal("{\"Nome\":\"Mario\"}", json);
        }

        [Fact]
        public void SendMail_BuildsClientAndMessage()
        {
            // Both variables hold EncryptData output, and the client is expected to decrypt them,
            // as the plain password checked below shows.
            Environment.SetEnvironmentVariable("SmtpMail", Cryptography.EncryptData("reparto@example.org"));
            Environment.SetEnvironmentVariable("SmtpPassword", Cryptography.EncryptData("segreta"));

            var client = SendMail.Instance.Client;
            Assert.Equal("smtp.gmail.com", client.Host);
            Assert.Equal(587, client.Port);
            Assert.True(client.EnableSsl);
            Assert.Equal("segreta", ((System.Net.NetworkCredential)client.Credentials).Password);

            var message = SendMail.Instance.CreateEmail("Prova");
            // Each subject gets the "MEDICI - " prefix, and the configured address is both sender
            // and recipient.
            Assert.Equal("MEDICI - Prova", message.Subject);
            Assert.Equal("reparto@example.org", message.From.Address);
            Assert.Equal("reparto@example.org", message.To[0].Address);
        }
    }
}
