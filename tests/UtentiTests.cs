/*
 * Tests the user manager against a seeded database. It covers logins and their error codes,
 * directory-based login modes, password changes, operator records, per-user and template
 * permissions, centre links and module settings. The constructor clears the cached centres and the
 * acting user in the shared Instances singleton before seeding. LogInAs sets that acting user, and
 * the tests that change data call it first. The directory tests fill the static user lists of the
 * directory client classes, which the login calls then consult.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Utilities;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.AccessControl;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Attivita;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti;
using SymeNix.FENLEVEL.Medici.ServerComponents.ServerInstances;
using SymeNix.FENLEVEL.Medici.ServerComponents.Utenti;
using Xunit;

namespace Tests
{
    [Collection("Database")]
    public class UtentiTests
    {
        private readonly string connectionString;
        private readonly ManagerUtenti manager;

        public UtentiTests(DatabaseFixture fixture)
        {
            connectionString = fixture.CreateDatabase();
            // Centri and LocalUser live in the process-wide singleton and would otherwise keep
            // values from an earlier test's database.
            Instances.Instance.Centri = null;
            Instances.Instance.LocalUser = null;
            // Seeds two centres, login types 1 and -3, and permission objects 1 to 4. The type-1
            // template grants read on object 2, and centre 1 gets a quality score of 7.5.
            Execute(@"INSERT INTO Centri (IdCentro, Descrizione) VALUES (1, 'Centro Nord'), (2, 'Centro Sud');
                      INSERT INTO Reparti (IdReparto, Descrizione) VALUES (1, 'Diabetologia');
                      INSERT INTO LoginTipi (IdTipoLogin, Descrizione) VALUES (1, 'Medici'), (-3, 'Operatori');
                      INSERT INTO PermessiOggetti (IdPo, Modulo, Oggetto) VALUES (1, 'Anagrafica', NULL), (2, 'Anagrafica', 'Pazienti'), (3, 'Rischio', 'Calcolo'), (4, 'Rischio', NULL);
                      INSERT INTO PermessiDatiTemplate (IdTipoLogin, IdPo, Lettura, Inserimento, Modifica, Eliminazione) VALUES (1, 2, -1, 0, 0, 0);
                      INSERT INTO ScoreQCentro (IdCentro, ScoreQAttuale, AnnoPrec) VALUES (1, 7.5, 2025)");
            // Login 10 has a current password date, login 11 a 2020 date that triggers a forced
            // password update, and login 12 is disabled with -1.
            AddLogin(10, "mrossi", "Segreta1", centro: 1, dataPassword: DateTime.Today);
            AddLogin(11, "lbianchi", "Vecchia1", centro: 1, dataPassword: new DateTime(2020, 1, 1));
            AddLogin(12, "gverdi", "Segreta1", centro: 1, dataPassword: DateTime.Today, disabilitato: -1);
            // Login 10 is also an administrator in centre 2, while its own Login row has
            // Amministratore 0.
            Execute("INSERT INTO LoginCentri (IdLogin, IdCentro, Amministratore, Disabilitato, IdPermessiUtente) VALUES (10, 2, -1, 0, 1)");
            // Login 10's personal permission on object 2 grants read and insert but not modify or
            // delete.
            Execute("INSERT INTO PermessiDati (IdLogin, IdPo, Lettura, Inserimento, Modifica, Eliminazione) VALUES (10, 2, -1, -1, 0, 0)");
            manager = new ManagerUtenti(connectionString);
        }

        private void Execute(string sql, params object[] values) => DatabaseFixture.Execute(connectionString, sql, values);

        private object Scalar(string sql) => DatabaseFixture.Scalar(connectionString, sql);

        private void AddLogin(int id, string login, string password, int centro, DateTime dataPassword, short disabilitato = 0)
        {
            // The password goes into the Password column with the old encoding, with 'N' in
            // Password2, and every seeded login has type -3.
            Execute(@"INSERT INTO Login (IdLogin, Login, Password, Password2, DataPassword, IdCentro, IdReparto, IdTipoLogin, Disabilitato, Amministratore, IdPermessiUtente)
                      VALUES (@p0, @p1, @p2, 'N', @p3, @p4, 1, -3, @p5, 0, 1)", id, login, Cryptography.CodificaPasswordOld(password), dataPassword, centro, disabilitato);
            // The operator row reuses the login id. Its Nominativo is the uppercased login and its
            // Cognome is the login without its first character: "abc" gives "ABC" and "bc".
            Execute("INSERT INTO Operatori (IdOper, IdLogin, Nominativo, Cognome, Nome) VALUES (@p0, @p0, @p1, @p2, 'Nome')", id, login.ToUpper(), login.Substring(1));
        }

        private static T Ok<T>(ServiceResult<T> result)
        {
            // The status message and any exception are shown when the status is not OK.
            Assert.True(result.Status == Status.OK, result.StatusMessage + " " + result.ThrownException);
            return result.Result;
        }

        /// <summary>
        /// Module-setting rows for function 203 set the login mode: ValoreStr selects the mode and
        /// Testo holds its settings. A centre-0 row is expected to act as the default that a
        /// centre-specific row overrides.
        /// </summary>
        private void LoginMode(short scelta, string valore, string testo, int centro = 0) =>
            Execute("INSERT INTO ImpostazioniModuli (IdFunzione, IdScelta, ValoreStr, Testo, IdCentro) VALUES (203, @p0, @p1, @p2, @p3)", scelta, valore, testo, centro);

        /// <summary>
        /// The acting user is placed in the singleton and is an administrator of centre 1 unless
        /// told otherwise.
        /// </summary>
        private void LogInAs(int idLogin, bool amministratore = true) =>
            Instances.Instance.LocalUser = new BaseIdentity("test", "Standard") { Utente = new UtenteLogin { IdLogin = idLogin, IdCentro = 1, Amministratore = amministratore } };

        [Fact]
        public void DoLogin_StandardInDefaultAndOtherCentre()
        {
            // The uppercase user name and the lowercase password are both expected to be accepted
            // against "mrossi" and "Segreta1".
            var result = manager.DoLogin("MROSSI", "segreta1", 1, "127.0.0.1", "Linux", null);
            Assert.Equal(Status.OK, result.Status);
            Assert.Equal(10, result.Result.IdLogin);
            Assert.Equal("Centro Nord", result.Result.DescrizioneCentro);
            Assert.False(result.Result.IsAdmin);
            // The password is dated today, so no post-login action is expected.
            Assert.Empty(result.Actions);
            // The only permission returned is the personal row on object 2.
            var permesso = Assert.Single(result.Result.ListaPermessoDato);
            Assert.Equal(2, permesso.IdPo);
            Assert.NotNull(Scalar("SELECT DataUltimoAccesso FROM Login WHERE IdLogin = 10"));

            var altroCentro = manager.DoLogin("mrossi", "Segreta1", 2, null, null, null);
            Assert.Equal(Status.OK, altroCentro.Status);
            Assert.Equal(2, altroCentro.Result.IdCentro);
            // Logging into centre 2 makes the user an administrator through the LoginCentri row.
            Assert.True(altroCentro.Result.IsAdmin);

            Assert.Equal(nameof(LoginExceptionCodeEnum.PasswordErrata), manager.DoLogin("mrossi", "sbagliata", 1, null, null, null).StatusMessage);
            Assert.Equal(nameof(LoginExceptionCodeEnum.LoginNonTrovato), manager.DoLogin("nessuno", "x", 1, null, null, null).StatusMessage);
            Assert.Equal(nameof(LoginExceptionCodeEnum.IdDisabilitato), manager.DoLogin("gverdi", "Segreta1", 1, null, null, null).StatusMessage);
            // Login 11 has no link to centre 2, so that centre is refused.
            Assert.Equal(nameof(LoginExceptionCodeEnum.LoginCentroNotFound), manager.DoLogin("lbianchi", "Vecchia1", 2, null, null, null).StatusMessage);
            Assert.Equal(nameof(LoginExceptionCodeEnum.IdCentroMissing), manager.DoLogin("mrossi", "Segreta1", 0, null, null, null).StatusMessage);
            Assert.Equal(nameof(LoginExceptionCodeEnum.NOUTENTE_ERR), manager.DoLogin(" ", "x", 1, null, null, null).StatusMessage);

            var vecchia = manager.DoLogin("lbianchi", "Vecchia1", 1, null, null, null);
            Assert.Equal(Status.OK, vecchia.Status);
            // The 2020 password date leads to exactly one action: a forced password update.
            Assert.Equal(PostLoginAction.ForzaAggiornaPassword, Assert.Single(vecchia.Actions));

            Assert.True(manager.VerifyLogin("mrossi", "Segreta1", 1, null).Result);
            Assert.False(manager.VerifyLogin("mrossi", "Errata", 1, null).Result);

            manager.LogAttivitaUtente(TipoAttivitaUtente.Login, 10, 1, "127.0.0.1", "Linux");
            Assert.Equal("Linux", Scalar("SELECT SistemaOperativo FROM LogAttivitaUtenti WHERE IdLogin = 10"));
        }

        [Fact]
        public void DoLogin_DirectoryLogins()
        {
            ETLDAPNet.ETLDAPNet.Users = new List<ETLDAPNet.DirectoryUser>
            {
                new ETLDAPNet.DirectoryUser { UserName = "mrossi", Password = "ad-pass", PinCode = "1234" },
                new ETLDAPNet.DirectoryUser { UserName = "lbianchi", Password = "ad-pass", ChangePasswordMessage = "Cambiare la password" },
                new ETLDAPNet.DirectoryUser { UserName = "nuovo.medico", Password = "plus", Nome = "Anna", Cognome = "Neri",
                    CodiceFiscale = "NRENNA80A41H501X", Email = "anna@example.org", Profili = new[] { "MYSTAR MEDICO" } },
            };
            SymeNix.OpenLDAP.LdapManager.Users = new List<SymeNix.OpenLDAP.LdapUser> { new SymeNix.OpenLDAP.LdapUser { UserName = "mrossi", Password = "ol-pass" } };

            // The directory mode is set for centre 1 only; user 10's local password is no longer
            // enough and the directory password is accepted.
            LoginMode(1, "AD", "LDAP://dc.example.org", 1);
            Assert.Equal(Status.OK, manager.DoLogin("mrossi", "ad-pass", 1, null, null, null).Status);
            // The directory password is handed back in LdapPwd.
            Assert.Equal("ad-pass", manager.DoLogin("mrossi", "ad-pass", 1, null, null, null).Result.LdapPwd);
            Assert.Equal("LDAP_ERRORE_Credenziali non valide", manager.DoLogin("mrossi", "Segreta1", 1, null, null, null).StatusMessage);
            var action = manager.DoLogin("lbianchi", "ad-pass", 1, null, null, null);
            // A directory-side change-password message turns into a ChangePassword action.
            Assert.Equal(PostLoginAction.ChangePassword, Assert.Single(action.Actions));

            // The update has no WHERE clause and changes the only mode row, switching to the
            // second directory library with pipe-separated connection settings.
            Execute("UPDATE ImpostazioniModuli SET ValoreStr = 'OL', Testo = 'ldap.example.org|389|dc=example|uid'");
            Assert.Equal(Status.OK, manager.DoLogin("mrossi", "ol-pass", 1, null, null, null).Status);
            Assert.Equal("LDAP_ERRORE_Utente o password non validi", manager.DoLogin("mrossi", "ad-pass", 1, null, null, null).StatusMessage);

            Execute("UPDATE ImpostazioniModuli SET ValoreStr = 'COHESION', Testo = 'URLWSPROXYCOHESION^http://proxy.example.org|USEWSPROXYCOHESION^N'");
            // The last argument is the PIN. A matching PIN yields a SAML assertion, while a wrong
            // one fails with a directory error.
            var cohesion = manager.DoLogin("mrossi", "ad-pass", 1, null, null, "1234");
            Assert.Equal(Status.OK, cohesion.Status);
            Assert.NotNull(cohesion.Result.SAMLAssertion);
            Assert.StartsWith("LDAP_ERRORE_", manager.DoLogin("mrossi", "ad-pass", 1, null, null, "9999").StatusMessage);

            Execute("UPDATE ImpostazioniModuli SET ValoreStr = 'ADPLUS', Testo = 'https://ldapplus.example.org'");
            // An unknown local user accepted by this mode gets a new Login row of type -3 and the
            // surname from the directory.
            var plus = manager.DoLogin("nuovo.medico", "plus", 1, null, null, null);
            Assert.Equal(Status.OK, plus.Status);
            Assert.Equal("Neri", plus.Result.Cognome);
            Assert.Equal(-3, Convert.ToInt32(Scalar("SELECT IdTipoLogin FROM Login WHERE Login = 'nuovo.medico'")));
            Assert.Equal("LDAP_ERRORE_Credenziali non valide", manager.DoLogin("nuovo.medico", "errata", 1, null, null, null).StatusMessage);
        }

        [Fact]
        public void ChangePassword_ValidatesAndStores()
        {
            LogInAs(10);
            var cambio = new UtenteCambioPassword { IdLogin = 10, OldPassword = "Segreta1", NuovaPassword = "Nuova12345", ConfermaPassword = "Nuova12345" };
            // After the change succeeds, login must work with the new password.
            Assert.True(manager.ChangePasswordOld(cambio).Result);
            Assert.Equal(Status.OK, manager.DoLogin("mrossi", "Nuova12345", 1, null, null, null).Status);

            // Reusing the same request fails because its old password is no longer current.
            Assert.Equal(nameof(LoginExceptionCodeEnum.PASSWORDVECCHIAERRATA_ERR), manager.ChangePasswordOld(cambio).StatusMessage);
            Assert.Equal(nameof(LoginExceptionCodeEnum.NOOLDPASSWORD_ERR), manager.ChangePasswordOld(new UtenteCambioPassword { IdLogin = 10, NuovaPassword = "a", ConfermaPassword = "a" }).StatusMessage);
            Assert.Equal(nameof(LoginExceptionCodeEnum.CONFERMAPASSWORDERRATA_ERR), manager.ChangePasswordOld(new UtenteCambioPassword { IdLogin = 10, OldPassword = "Nuova12345", NuovaPassword = "Altra12345", ConfermaPassword = "Diversa123" }).StatusMessage);
            // The new password must differ from the old one, and "ab" is rejected as too short.
            Assert.Equal(nameof(LoginExceptionCodeEnum.PASSWORDUGUALE_ERR), manager.ChangePasswordOld(new UtenteCambioPassword { IdLogin = 10, OldPassword = "Nuova12345", NuovaPassword = "Nuova12345", ConfermaPassword = "Nuova12345" }).StatusMessage);
            Assert.Equal(nameof(LoginExceptionCodeEnum.PASSWORDCORTA_ERR), manager.ChangePasswordOld(new UtenteCambioPassword { IdLogin = 10, OldPassword = "Nuova12345", NuovaPassword = "ab", ConfermaPassword = "ab" }).StatusMessage);

            var nuova = manager.ChangePassword(new UtenteCambioPassword { IdLogin = 11, OldPassword = "Vecchia1", NuovaPassword = "Sicura12345", ConfermaPassword = "Sicura12345" });
            Assert.True(nuova.Result);
            // The newer ChangePassword stores the new encoding in the Password2 column.
            Assert.Equal(Cryptography.CodificaPasswordNew("Sicura12345"), Scalar("SELECT Password2 FROM Login WHERE IdLogin = 11"));
            Assert.Equal(nameof(LoginExceptionCodeEnum.NONUOVAPASSWORD_ERR), manager.ChangePassword(new UtenteCambioPassword { IdLogin = 11, OldPassword = "x" }).StatusMessage);
        }
            [Fact]
        public void Utenti_ListAndNames()
        {
            LogInAs(10);
            // The login filter "lbi" matches only login 11.
            var lista = manager.GetListaUtenti(new UtenteListaFilter { IdCentro = 1, Login = "lbi" });
            Assert.Equal(Status.OK, lista.Status);
            Assert.Equal("lbianchi", Assert.Single(lista.Result.ListaUtenti).Login);
            // Asking for disabled users on initialisation returns only login 12, along with the
            // list of login types.
            var init = new ServiceResult<ListaUtentiOutput> { Result = Ok(manager.GetListaUtenti(new UtenteListaFilter { IsInit = true, Disabilitato = true })) };
            Assert.Equal("gverdi", Assert.Single(init.Result.ListaUtenti).Login);
            Assert.Contains(init.Result.ListaLoginTipi, t => t.Descrizione == "Medici");

            var nomi = manager.GetNomiUtenti();
            Assert.Equal("MROSSI", nomi.Result[10]);
            // The name map is keyed by IdLogin with Nominativo as value and holds all three
            // logins, the disabled one included.
            Assert.Equal(3, nomi.Result.Count);
        }

        [Fact]
        public void LoginOperatore_InsertReadUpdateAndEdit()
        {
            LogInAs(10);
            var nuovo = new LoginOperatore
            {
                Login = "anuovo", Password2 = "Iniziale1", IdCentro = 1, IdReparto = 1, IdTipoLogin = 1, IdPermessiUtente = 1,
                Nominativo = "NUOVO ANNA", Cognome = "Nuovo", Nome = "Anna", Email = "anna@example.org"
            };
            var inserito = manager.InsertLoginOperatore(nuovo);
            Assert.Equal(Status.OK, inserito.Status);
            int idLogin = inserito.Result.IdLogin.Value;
            // The new login takes id 13, the next after the seeded 12.
            Assert.Equal(13, idLogin);
            // The same login in other letter case is refused as already existing.
            Assert.Equal(nameof(LoginExceptionCodeEnum.LoginGiàEsistente), manager.InsertLoginOperatore(new LoginOperatore { Login = "ANUOVO", Password2 = "x" }).StatusMessage);
            Assert.Equal(Status.OK, manager.DoLogin("anuovo", "Iniziale1", 1, null, null, null).Status);
            // The new type-1 login receives the template's read permission on object 2.
            Assert.Equal(-1, Convert.ToInt32(Scalar("SELECT Lettura FROM PermessiDati WHERE IdLogin = 13 AND IdPo = 2")));

            var letto = manager.GetLoginOperatore(idLogin, inserito.Result.IdOper.Value).Result;
            // Trim makes the comparison ignore any trailing padding in the stored email.
            Assert.Equal("anna@example.org", letto.Email.Trim());
            letto.Telefono = "0612345";
            letto.Password2 = "Cambiata1";
            // The update is expected to save both the new phone number and the new password.
            Assert.Equal(Status.OK, manager.UpdateLoginOperatore(letto, false, false, true, false).Status);
            Assert.Equal("0612345", Scalar("SELECT Telefono FROM Operatori WHERE IdLogin = 13"));
            Assert.Equal(Status.OK, manager.DoLogin("anuovo", "Cambiata1", 1, null, null, null).Status);

            LoginUtenteDB login = manager.GetLogin(idLogin).Result;
            Assert.Equal("anuovo", login.Login);
            Assert.Equal("Nuovo", login.LoginOperator.Cognome);
            // The edit runs as login 13 itself, and its Password2 becomes the new password.
            LogInAs(idLogin);
            login.Password2 = "Ultima123";
            login.LoginOperator.Telefono = "0698765";
            Assert.Equal(RisultatiEditLoginUtente.Ok, Ok(manager.EditLoginUtente(login)));
            Assert.Equal(Status.OK, manager.DoLogin("anuovo", "Ultima123", 1, null, null, null).Status);
            // With a wrong value in Password, the edit is expected not to return Ok.
            login.Password = "Sbagliata";
            Assert.NotEqual(RisultatiEditLoginUtente.Ok, manager.EditLoginUtente(login).Result);
            login.Password = null;
            login.Password2 = "Directory1";
            // The directory variant succeeds with Password cleared and sets the password from
            // Password2.
            Assert.Equal(RisultatiEditLoginUtente.Ok, manager.EditLoginUtenteWithLDAP(login).Result);
            Assert.Equal(Status.OK, manager.DoLogin("anuovo", "Directory1", 1, null, null, null).Status);
        }

        [Fact]
        public void Permessi_UserAndTemplates()
        {
            LogInAs(10);
            GestionePermessi permessi = Ok(manager.GetPermessiUtente(10, 1, true));
            // ListaInfoCentri is expected to include centre 2, the other centre login 10 belongs
            // to.
            Assert.Contains(permessi.ListaInfoCentri, c => c.Item1 == 2);
            // Permissions are grouped by module, and object 2 is found among the children.
            PermessoDatoOggetto pazienti = permessi.ListaPermessi.SelectMany(p => p.ListaPermessiFigli ?? new List<PermessoDatoOggetto>()).Single(p => p.IdPo == 2);
            Assert.Equal(-1, pazienti.Inserimento);
            pazienti.Inserimento = 0;
            pazienti.Modifica = -1;
            // Saving the modified tree writes Modifica -1 to login 10's row for object 2.
            Assert.Equal(Status.OK, manager.SavePermessiUtente(permessi.ListaPermessi).Status);
            Assert.Equal(-1, Convert.ToInt32(Scalar("SELECT Modifica FROM PermessiDati WHERE IdLogin = 10 AND IdPo = 2")));

            Assert.Equal(new[] { "Medici", "Operatori" }, Ok(manager.GetListaLoginTipo(null, null)).Select(t => t.Descrizione).Distinct().OrderBy(d => d));
            GestionePermessi template = Ok(manager.GetTemplatePermessiUtente(1, false, false));
            Assert.Equal(-1, template.ListaPermessi.SelectMany(p => p.ListaPermessiFigli ?? new List<PermessoDatoOggetto>()).Single(p => p.IdPo == 2).Lettura);

            manager.GetCentri();
            // The empty template is given only centre 2 and read on object 3, then saved as
            // "Infermieri".
            GestionePermessi vuoto = Ok(manager.GetTemplatePermessiUtente(null, true, false));
            vuoto.ListaLoginTipoCentro.ForEach(c => c.IsChecked = c.IdCentro == 2);
            vuoto.ListaPermessi.SelectMany(p => p.ListaPermessiFigli ?? new List<PermessoDatoOggetto>()).Single(p => p.IdPo == 3).Lettura = -1;
            Assert.True(manager.InsertTemplatePermessiUtente("Infermieri", vuoto.ListaLoginTipoCentro, vuoto.ListaPermessi).Result);
            short idTipo = Convert.ToInt16(Scalar("SELECT IdTipoLogin FROM LoginTipi WHERE Descrizione = 'Infermieri'"));
            Assert.Equal(2, Convert.ToInt32(Scalar($"SELECT IdCentro FROM LoginTipiCentri WHERE IdTipoLogin = {idTipo}")));
            // A second template with the same name is refused.
            Assert.False(manager.InsertTemplatePermessiUtente("Infermieri", vuoto.ListaLoginTipoCentro, vuoto.ListaPermessi).Result);

            GestionePermessi infermieri = Ok(manager.GetTemplatePermessiUtente(idTipo, false, false));
            infermieri.ListaPermessi.SelectMany(p => p.ListaPermessiFigli ?? new List<PermessoDatoOggetto>()).Single(p => p.IdPo == 3).Modifica = -1;
            // The update both renames the type and stores Modifica -1 on object 3.
            Assert.True(manager.UpdateTemplatePermessiUtente(new LoginTipo { IdTipoLogin = idTipo, Descrizione = "Infermiere" }, infermieri.ListaLoginTipoCentro, infermieri.ListaPermessi).Result);
            Assert.Equal(-1, Convert.ToInt32(Scalar($"SELECT Modifica FROM PermessiDatiTemplate WHERE IdTipoLogin = {idTipo} AND IdPo = 3")));
            Assert.Equal("Infermiere", Scalar($"SELECT Descrizione FROM LoginTipi WHERE IdTipoLogin = {idTipo}"));
        }

        [Fact]
        public void Centri_LoginCentriAndEnabling()
        {
            LogInAs(10);
            // The centre-0 row is the default and the centre-2 row overrides it, so centre 1 hides
            // the PIN field and centre 2 shows it.
            LoginMode(1, "COHESION", "SHOW_PIN_CODE_FIELD^N", 0);
            LoginMode(1, "COHESION", "SHOW_PIN_CODE_FIELD^Y", 2);
            List<Centro> centri = manager.GetCentri().Result;
            Assert.Equal(new[] { "Centro Nord", "Centro Sud" }, centri.Select(c => c.Descrizione));
            Assert.False(centri[0].ShowPinCodeLogin);
            Assert.True(centri[1].ShowPinCodeLogin);
            // Clearing the mode rows returns later logins in this test to the standard password
            // check.
            Execute("DELETE FROM ImpostazioniModuli");

            // GetLoginCentri lists only the extra centre link, not the login's default centre.
            Assert.Equal(2, Assert.Single(manager.GetLoginCentri(10).Result).IdCentro);
            Assert.Equal(1, manager.InsertLoginCentro(new LoginCentro { IdLogin = 11, IdCentro = 2, IdPermessiUtente = 1 }).Result);
            // The new centre link copies the template's read permission on object 2 into
            // PermessiDati2 for that centre.
            Assert.Equal(-1, Convert.ToInt32(Scalar("SELECT Lettura FROM PermessiDati2 WHERE IdLogin = 11 AND IdCentro = 2 AND IdPo = 2")));
            // With the link in place, login 11 can now enter centre 2, which was refused in the
            // first test.
            Assert.Equal(Status.OK, manager.DoLogin("lbianchi", "Vecchia1", 2, null, null, null).Status);
            Assert.Equal(1, manager.UpdateLoginCentro(new LoginCentroExt { IdLogin = 11, IdCentro = 2, Amministratore = true, IdPermessiUtente = 1 }, true, false).Result);
            Assert.True(manager.DoLogin("lbianchi", "Vecchia1", 2, null, null, null).Result.IsAdmin);

            // Passing true disables the centre link, and login in that centre then fails as
            // disabled; AbilitaDisabilitaLogin likewise enables with false and disables with true.
            Assert.True(manager.AbilitaDisabilitaLoginCentro(11, 2, true).Result);
            Assert.Equal(nameof(LoginExceptionCodeEnum.IdDisabilitato), manager.DoLogin("lbianchi", "Vecchia1", 2, null, null, null).StatusMessage);
            Assert.True(manager.AbilitaDisabilitaLogin(12, false).Result);
            Assert.Equal(Status.OK, manager.DoLogin("gverdi", "Segreta1", 1, null, null, null).Status);
            Assert.True(manager.AbilitaDisabilitaLogin(12, true).Result);
            Assert.Equal(nameof(LoginExceptionCodeEnum.IdDisabilitato), manager.DoLogin("gverdi", "Segreta1", 1, null, null, null).StatusMessage);
        }

        [Fact]
        public void Impostazioni_NoteHeaderScoreAndAssertions()
        {
            LogInAs(10);
            LoginMode(1, "COHESION", "URLWSPROXYCOHESION^http://proxy.example.org", 1);
            Execute("INSERT INTO ImpostazioniModuli (IdFunzione, IdScelta, ValoreStr, Testo, IdCentro) VALUES (100, 2, 'X', 'altro centro', 2)");
            // Only centre 1's function-203 row is expected; the function-100 row belongs to centre
            // 2.
            var impostazioni = manager.GetImpostazioniModulo(1).Result;
            Assert.Equal(203, Assert.Single(impostazioni).IdFunzione);

            Assert.True(manager.UpdateNoteUtenteLogin("Nota di prova").Result);
            Assert.Equal("Nota di prova", Scalar("SELECT Note FROM Login WHERE IdLogin = 10"));
            // Only the plain-text part of the header is checked, in the Testo column.
            Assert.True(manager.UpdateIntestazioneCentro(1, "{\\rtf1 Centro}", "Centro").Result);
            Assert.Equal("Centro", Scalar("SELECT Testo FROM Centri WHERE IdCentro = 1"));
            Assert.Equal(7.5, manager.GetScoreQCentro(1).Result.ScoreQAttuale);

            ETLDAPNet.ETLDAPNet.Users = new List<ETLDAPNet.DirectoryUser> { new ETLDAPNet.DirectoryUser { UserName = "mrossi", Password = "idp", PinCode = "1234" } };
            var input = new InputOperazioneAssertion { IdentityProvider = "COHESION", UserName = "mrossi", Password = "idp", PinCode = "1234", IdLogin = 10 };
            EsitoOperazioneAssertion esito = manager.IdentityProviderLogin(input).Result;
            Assert.True(esito.IsOK);
            // The assertion returned by the first login can be regenerated, while an unreadable
            // one and a wrong password both fail.
            input.AssertionBase64 = esito.SAMLAssertionBase64;
            Assert.True(manager.RigeneraAssertion(input).Result.IsOK);
            input.AssertionBase64 = "non valida";
            Assert.False(manager.RigeneraAssertion(input).Result.IsOK);
            input.Password = "errata";
            Assert.False(manager.IdentityProviderLogin(input).Result.IsOK);

            Assert.True(manager.CheckPasswordAggiornamentoFarmaciUtenteSYMENIX("password"));
            // The check is expected to be case-sensitive, so "Password" fails.
            Assert.False(manager.CheckPasswordAggiornamentoFarmaciUtenteSYMENIX("Password"));
        }
    }
}
