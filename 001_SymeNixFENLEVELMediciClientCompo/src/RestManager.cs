/*
 * Wraps HttpWebRequest calls to a JSON REST service. It handles login, token storage and the
 * Authorization header for either OAuth bearer tokens or an older Basic scheme, as chosen by
 * Instances.Instance.VersioneOAuth. Each call sets the shared Method, ContentType and PostData
 * fields and then calls CreateRequest, which builds the URL, attaches the token, writes any body
 * and stamps the logged user's LastRequest. Login stores the token that ExecuteRequest later
 * sends, and RefreshToken replaces it. Failed replies become LoginException, SilentException or
 * ThrownException, and events let the host react.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;
using System.Timers;
using System.Web;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti;
using Newtonsoft.Json;
using Timer = System.Timers.Timer;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls
{
    public class RestManager
    {
        #region Fields
        private string _user;
        private string _password;
        /// <summary>
        /// Session token sent by CreateRequest on every request. RestManagerWithoutCredentials
        /// presets it, and Login and RefreshToken replace it.
        /// </summary>
        private string _token;
        /// <summary>
        /// Per-call request settings. Callers set Method, ContentType and PostData before
        /// CreateRequest reads them, so a call that skips one inherits the value left by the
        /// previous call.
        /// </summary>
        private string _contentType;
        private string _baseAddress;
        private string _requestMethod = "GET";
        private int _idcentro;
        private Byte[] _postData;
        #endregion

        #region TokenAccess
        /// <summary>
        /// Both locks are static, so they serialize across every RestManager instance. The first
        /// guards token access; the second lets only one RefreshToken run at a time.
        /// </summary>
        private static readonly object m_LockObj = new object();
        private static readonly object m_LockObjRefreshToken = new object();
        
        public string Token
        {
            get
            {
                string res;
                lock (m_LockObj)
                {
                    res = _token;
                }
                return res;
            }
        }
        /// <summary>
        /// Shape of the JSON error body from the Token endpoint. Only its error field is read, when
        /// an OAuth login fails with a reply other than 401.
        /// </summary>
        public class ErrorMessage
        {
            public string error { get; set; }
        }

        #endregion

        #region Events
        /// <summary>
        /// Raised on an HTTP 401 reply just before a LoginException is thrown. With no subscriber,
        /// a 401 falls through to a ThrownException instead.
        /// </summary>
        public event EventHandler OnAuthenticationRequired;
        /// <summary>
        /// Raised when a response body is exactly "Token scaduto". A handler that sets Result to
        /// true makes ExecuteRequest repeat the whole call.
        /// </summary>
        public event EventHandler<BooleanEventArgs> OnSessionExpired;
        #endregion

        #region "Constructor"
        /// <summary>
        /// Only stores the base URL. The token stays null until Login or
        /// RestManagerWithoutCredentials sets it.
        /// </summary>
        public RestManager(string ServiceAddress)
        {
            BaseAddress = ServiceAddress;
        }
        /// <summary>
        /// Builds a client for calls made before login. Under OAuth, the empty token makes
        /// CreateRequest skip the Bearer header. Otherwise the fixed GUID string goes into the
        /// Basic header like a real token.
        /// </summary>
        public static RestManager RestManagerWithoutCredentials(string ServiceAddress)
        {
            if (Instances.Instance.VersioneOAuth)
                return new RestManager(ServiceAddress) { _token = string.Empty };
            return new RestManager(ServiceAddress) { _token = new Guid("ffffffff-ffff-ffff-ffff-ffffffffffff").ToString() };
        }
        #endregion

        #region MembersAccess
        private String BaseAddress { get { return _baseAddress; } set { _baseAddress = value; } }
        private String Method { get { return _requestMethod; } set { _requestMethod = value; } }
        private String ContentType { get { return _contentType; } set { _contentType = value; } }
        private Byte[] PostData { get { return _postData; } set { _postData = value; } }
        #endregion

        #region Utils
        /// <summary>
        /// Reads the whole body as a string. A Content-Encoding of exactly "gzip" is decompressed
        /// and decoded as UTF-8. Any other reply goes through StreamReader, which defaults to UTF-8
        /// and honours a byte-order mark. A null response stream yields null.
        /// </summary>
        private string GetContentFromResponse(HttpWebResponse response)
        {
            string ResponseContent = null;

            using (Stream resStream = response.GetResponseStream())
            {
                if (response.Headers["Content-Encoding"] == "gzip")
                {
                    if (resStream != null)
                    {
                        using (GZipStream decompressedStream = new GZipStream(resStream, CompressionMode.Decompress))
                        {
                            using (MemoryStream decompressedRes = new MemoryStream())
                            {
                                decompressedStream.CopyTo(decompressedRes);
                                ResponseContent = Encoding.UTF8.GetString(decompressedRes.ToArray());
                            }
                        }
                    }
                }
                else
                {
                    if (resStream != null)
                    {
                        using (StreamReader reader = new StreamReader(resStream))
                        {
                            ResponseContent = reader.ReadToEnd();
                        }
                    }
                }
            }

            return ResponseContent;
        }

        // se la stringa di versione Oauth non è valorizzata vuol dire che stiamo usando una versione del servizio  Rest senza token sul header di tipo OAuth2, per cui utilizziamo la vecchia distribuzione On Premises
        private WebRequest CreateRequest(string ControllerName, string MethodName)
        {
            try
            {
                // ServicePointManager is process-wide, so this affects every HttpWebRequest in the
                // application. It stops the client from waiting for a 100-Continue reply before
                // sending a body.
                ServicePointManager.Expect100Continue = false;
                // The URL is base/controller/method; for example, base "B" with "Utenti" and
                // "GetLoginUtente" gives "B/Utenti/GetLoginUtente".
                WebRequest request = WebRequest.Create(String.Format("{0}/{1}/{2}", BaseAddress, ControllerName, MethodName));
                request.Method = Method;
                request.ContentType = ContentType;
                // Starts at zero and is raised only if a body is written below, so a POST without
                // a body sends Content-Length 0.
                request.ContentLength = 0;
                // 600000 ms, which is ten minutes per request.
                request.Timeout = 600000;

                #region "Gestione OAuth"
                if (!Instances.Instance.VersioneOAuth)
                {
                    string bodyLoginUtenteBase64;
                    // In the older scheme the token is wrapped as JSON with a token field, encoded
                    // with the system default code page, then Base64-encoded and sent as Basic
                    // credentials.
                    if (_token != Guid.Empty.ToString())
                    {
                        bodyLoginUtenteBase64 = JsonConvert.SerializeObject(new { token = _token });
                        bodyLoginUtenteBase64 = Convert.ToBase64String(Encoding.Default.GetBytes(bodyLoginUtenteBase64));
                        request.Headers["Authorization"] = "Basic " + bodyLoginUtenteBase64;
                    }
                }
                // Under OAuth, a null or empty token sends no Authorization header at all.
                if (Instances.Instance.VersioneOAuth && !string.IsNullOrEmpty(_token))
                    lock (m_LockObj)
                    {
                        request.Headers["Authorization"] = "Bearer " + _token;
                    }
                #endregion

                // Writing the body here opens the request stream, after which HttpWebRequest
                // refuses header changes. Login and RefreshToken therefore leave PostData null, so
                // they can still add headers and write their own body later.
                if (this.PostData != null)
                {
                    request.ContentLength = this.PostData.Length;
                    Stream stream = request.GetRequestStream();
                    stream.Write(this.PostData, 0, this.PostData.Length);
                    stream.Close();
                }

                // LastRequest is stamped when the request is built, before it is sent, so failed
                // calls count too. The listed chat-polling methods and the Token endpoint never
                // move it.
                if (Instances.Instance.LoggedUser!=null )
                    if (MethodName != "SL_CheckNuoviMessaggiChatPaziente" 
                        && MethodName != "SL_CheckNuoviMessaggiChat" && MethodName != "CheckNuoviMessaggiChat"
                        && MethodName != "CheckNuoviMessaggiChatPaziente" && MethodName != "MDP_CheckNuoviMessaggiChat"
                        && MethodName != "MDP_CheckNuoviMessaggiChatPaziente" && MethodName != "Token")
                    {
                     Instances.Instance.LoggedUser.LastRequest = DateTime.Now;   
                    }
                return request;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
        
        #region Login/Authenticate

        /// <summary>
        /// Authenticates and stores the session token. With OAuth it makes two calls: a password
        /// grant to the Token endpoint, then Utenti/GetLoginUtente with the new bearer token,
        /// merging the grant's flags into the result's Actions. Without OAuth it sends the
        /// credentials as a Base64 JSON Basic header to Access/Authenticate. isCheckingPassword
        /// suppresses OnAuthenticationRequired on a 401, and in the older scheme it also leaves the
        /// stored token untouched.
        /// </summary>
        public ServiceResultWithAction<UtenteLoginResult, PostLoginAction> Login(string user, string password, int idcentro, string pinCode, bool isCheckingPassword = false, string ipv4 = "", double ram = 0)
        {
            if (Instances.Instance.VersioneOAuth)
            {
                _user = user;
                _password = password;
                _idcentro = idcentro;
                //richiesta di token
                #region client/pass base 64 Oauth
                string id = "YOUR_CLIENT_ID",
                       secret = "YOUR_CLIENT_SECRET",
                            idsecret = string.Format("{0}:{1}", id, secret),
                            base64Val = Convert.ToBase64String(Encoding.UTF8.GetBytes(idsecret));
                #endregion

                // A null PostData keeps CreateRequest from opening the request stream, so the
                // Authorization and ContentType overrides below are still allowed.
                Method = "POST";
                ContentType = "application/json";
                PostData = null;
                
               
                // An empty controller puts Token directly under the base address. CreateRequest
                // may add a Bearer header from an earlier session, and the next line overwrites it
                // with the client's Basic credentials.
                HttpWebRequest request = (HttpWebRequest)CreateRequest(string.Empty, "Token");
                request.Headers["Authorization"] = "Basic " + base64Val;
                request.UserAgent = Environment.OSVersion.ToString();
                #region sha1

                const string salt = "z12{0}W-7{1}Ht4";
                // The salted string is lower-cased and trimmed before hashing, so the hash ignores
                // letter case in user and password. SHA-1 gives 20 bytes, which are written as 40
                // upper-case hex digits.
                string saltedKey = string.Format(salt, user, password); 
                string sha512HText = "";
                System.Security.Cryptography.SHA1CryptoServiceProvider cryptoSha512 = new System.Security.Cryptography.SHA1CryptoServiceProvider();
                try
                {
                    byte[] hash = cryptoSha512.ComputeHash(new UTF8Encoding().GetBytes(saltedKey.ToLower().Trim()));
                    for (int i = 0; i < hash.Length; i++)
                    {
                        sha512HText += hash[i].ToString("X2");
                    }
                }
                finally
                {
                    if (cryptoSha512 != null)
                    {
                        cryptoSha512.Dispose();
                        cryptoSha512 = null;
                    }
                }

                #endregion
                // Scope is five space-separated values: idcentro, pinCode, ipv4, ram and the hash.
                // With idcentro 3, pinCode "9", an empty ipv4 and ram 0, it is "3 9  0 " followed
                // by the hash, where the empty ipv4 leaves a double space. ram uses the current
                // culture, so 7.5 may appear as "7,5".
                string scope = string.Format("{0} {1} {2} {3} {4}", idcentro, pinCode, ipv4, ram, sha512HText);
                // Each value is URL-encoded, so the form body is plain ASCII and the ASCII encoder
                // below loses nothing.
                string postData = string.Format("grant_type=password&username={0}&password={1}&scope={2}", HttpUtility.UrlEncode(user), HttpUtility.UrlEncode( password), HttpUtility.UrlEncode(scope));
                
                System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
                byte[] data = encoding.GetBytes(postData);//(la stringa contenente Username, password e IDCentro)
                // Replaces the application/json type that CreateRequest set, because the Token
                // endpoint receives a form body.
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = data.Length;

                Stream streamForDataUtente = request.GetRequestStream();
                streamForDataUtente.Write(data, 0, data.Length);

                try
                {
                    #region operationLoginToken
                    string resContentOauth = GetContentFromResponse((HttpWebResponse)request.GetResponse());
                    var oAuth = JsonConvert.DeserializeObject<OAuth>(resContentOauth);
                    _token = oAuth.access_token;
                    var actions = new List<PostLoginAction>();
                    string message = null;
                    // The grant's flags are strings, and only an exact lower-case "true" adds an
                    // action. The LDAP message later replaces the service's StatusMessage if it is
                    // not blank.
                    if (oAuth.forzaCambioPassword == "true")
                        actions.Add(
                            PostLoginAction.FORZACAMBIODATI); // carico una post login azione per questo codice
                    if (oAuth.passwordScaduta == "true")
                        actions.Add(PostLoginAction.PASSWORDSCADUTA);
                    if (oAuth.ldapOkWithMessage == "true")
                    {
                        actions.Add(PostLoginAction.LDAPOKWITHMESSAGE);
                        message = oAuth.statusMessageLDAP;
                    }
                    #endregion

                    #region ChiamataAlServizioGetLogin
                    // CreateRequest still reads Method POST and a null PostData here, so this is a
                    // POST without a body. _token already holds the new access token, and the
                    // explicit Bearer header sets the same value.
                    HttpWebRequest requestGetLoginUtente = (HttpWebRequest) CreateRequest("Utenti", "GetLoginUtente");
                    requestGetLoginUtente.Headers["Authorization"] = "Bearer " + oAuth.access_token;
                    requestGetLoginUtente.ContentType = "application/json";
                    string resContentOauthGetLoginUtente =
                        GetContentFromResponse((HttpWebResponse)requestGetLoginUtente.GetResponse());
                    var resultVersioneOauth =
                        JsonConvert
                            .DeserializeObject<ServiceResultWithAction<UtenteLoginResult, PostLoginAction>>(
                                resContentOauthGetLoginUtente);
                    // The token, the full OAuth reply and the grant's actions are written onto the
                    // service result, replacing any Actions the service sent.
                    resultVersioneOauth.Result.Token = oAuth.access_token;
                    resultVersioneOauth.Result.Utente.OAuth = oAuth;
                    resultVersioneOauth.Actions = actions;
                    // A service-level failure is thrown as ThrownException, which the first catch
                    // below rethrows unchanged rather than wrapping it again.
                    if (resultVersioneOauth.Status == Status.Exception)
                        throw new ThrownException(resultVersioneOauth.StatusMessage,
                            resultVersioneOauth.ThrownException,
                            new {usr = user, idc = idcentro, check = isCheckingPassword});
                    if (!string.IsNullOrWhiteSpace(message))
                        resultVersioneOauth.StatusMessage = message;
                    if (!isCheckingPassword)
                        lock (m_LockObj)
                        {
                            _token = resultVersioneOauth.Result.Token;
                        }

                    return resultVersioneOauth;
                    #endregion
                 }
                catch (ThrownException)
                {
                    throw;
                }
                catch (WebException ex)
                {
                    // On a 401 with a subscriber, outside a password check, the host is notified
                    // and the raw body becomes the LoginException message. Any other error body is
                    // parsed as ErrorMessage for its error text. Exceptions thrown inside this
                    // catch skip the catch (Exception) below.
                    HttpWebResponse response = (HttpWebResponse)ex.Response;
                    string content = GetContentFromResponse(response);
                    if ((response.StatusCode == HttpStatusCode.Unauthorized) && (OnAuthenticationRequired != null) && !isCheckingPassword)
                    {
                        OnAuthenticationRequired(this, new EventArgs());
                        throw new LoginException(content);

                    }

                    ErrorMessage com = JsonConvert.DeserializeObject<ErrorMessage>(content);
                    throw new ThrownException(string.Format("Errore durante la richiesta al server {0}\\{1}", "Login", "Token"),
                                            new Exception(com.error, ex),
                                            new { usr = user, idc = idcentro, check = isCheckingPassword });
                }
                catch (Exception ex)
                {
                    throw new ThrownException(string.Format("Errore durante la richiesta al server {0}\\{1}", "Login", "Token"),
                                   ex, new { usr = user, idc = idcentro, check = isCheckingPassword});
                }
            }
            else
            {
                #region Vecchia Gestione di autenticazione

                _user = user;
                _password = password;
                _idcentro = idcentro;

                // Credentials, centre id and PIN go as JSON, encoded with the system default code
                // page and then Base64, into a Basic header on Access/Authenticate. The token
                // field is sent empty.
                string bodyLoginUtenteBase64 =
                    JsonConvert.SerializeObject(new { user = _user, password = _password, idcentro = _idcentro, pinCode = pinCode, token = string.Empty });
                bodyLoginUtenteBase64 = Convert.ToBase64String(Encoding.Default.GetBytes(bodyLoginUtenteBase64));

                Method = "POST";
                ContentType = "application/json";
                PostData = null;

                HttpWebRequest request = (HttpWebRequest)CreateRequest("Access", "Authenticate");
                request.Headers["Authorization"] = "Basic " + bodyLoginUtenteBase64;
                request.UserAgent = Environment.OSVersion.ToString();

                try
                {
                    string resContent = GetContentFromResponse((HttpWebResponse)request.GetResponse());
                    ServiceResultWithAction<UtenteLoginResult, PostLoginAction> resultVersioneOld = JsonConvert.DeserializeObject<ServiceResultWithAction<UtenteLoginResult, PostLoginAction>>(resContent);
                    if (resultVersioneOld.Status == Status.Exception)
                        throw new ThrownException(resultVersioneOld.StatusMessage, resultVersioneOld.ThrownException, new { usr = user, idc = idcentro, check = isCheckingPassword });

                    // A password check leaves the current session token in place; only a real
                    // login replaces it.
                    if (!isCheckingPassword)
                        _token = resultVersioneOld.Result.Token;
                    return resultVersioneOld;
                }
                catch (ThrownException)
                {

                    throw;
                }
                catch (WebException ex)
                {
                    HttpWebResponse response = (HttpWebResponse)ex.Response;
                    // As in the OAuth branch, a 401 notifies a subscriber unless a password is
                    // being checked. Any other error keeps the raw body as the inner exception
                    // message.
                    string content = GetContentFromResponse(response);
                    if ((response.StatusCode == HttpStatusCode.Unauthorized) && (OnAuthenticationRequired != null) && !isCheckingPassword)
                    {
                        OnAuthenticationRequired(this, new EventArgs());
                        throw new LoginException(content);
                    }

                    throw new ThrownException(string.Format("Errore durante la richiesta al server {0}\\{1}", "Access", "Authenticate"),
                                              new Exception(content, ex),
                                              new { usr = user, idc = idcentro, check = isCheckingPassword });
                }
                catch (Exception ex)
                {
                    throw new ThrownException(string.Format("Errore durante la richiesta al server {0}\\{1}", "Access", "Authenticate"),
                                              ex, new { usr = user, idc = idcentro, check = isCheckingPassword });
                }
                #endregion
            }
        }
        
        
        #endregion

        #region metodo che fa il refresh del token se ancora valido
        /// <summary>
        /// Exchanges the logged user's refresh token for a new access token, and requires
        /// Instances.Instance.LoggedUser and its OAuth to be set. The new token is stored under
        /// m_LockObj, and the whole OAuth reply replaces LoggedUser.OAuth, so the next refresh uses
        /// the newly issued refresh token. Only ThrownException is caught and rethrown, so
        /// WebException and other errors reach the caller unwrapped.
        /// </summary>
        public void RefreshToken()
        {
            lock (m_LockObjRefreshToken)
            {
                #region RefreshTokenSeScaduto
                
                string id = "YOUR_CLIENT_ID",
                        secret = "YOUR_CLIENT_SECRET",
                        idsecret = string.Format("{0}:{1}", id, secret),
                        base64Val = Convert.ToBase64String(Encoding.UTF8.GetBytes(idsecret));

                
                Method = "POST";
                ContentType = "application/json";
                PostData = null;

                HttpWebRequest request = (HttpWebRequest)CreateRequest(string.Empty, "Token");
                request.Headers["Authorization"] = "Basic " + base64Val;
                request.UserAgent = Environment.OSVersion.ToString();
                
                string postData = string.Format("grant_type=refresh_token&refresh_token={0}", Instances.Instance.LoggedUser.OAuth.refresh_token);

                System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
                byte[] data = encoding.GetBytes(postData);
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = data.Length;

                Stream streamForDataUtente = request.GetRequestStream();
                streamForDataUtente.Write(data, 0, data.Length);

                try
                {
                    #region operationLoginToken
                    string resContentOauth = GetContentFromResponse((HttpWebResponse)request.GetResponse());
                    var oAuth = JsonConvert.DeserializeObject<OAuth>(resContentOauth);
                    lock (m_LockObj)
                    {
                        _token = oAuth.access_token;
                    }
                    Instances.Instance.LoggedUser.OAuth = oAuth;
                }
                catch (ThrownException)
                {
                    throw;
                }

                #endregion
                #endregion
            }
        }
        #endregion

        /// <summary>
        /// Sends one JSON call to Controller/Methodo and deserializes the reply as TOut; a null
        /// Input sends no body. On a WebException the body decides the outcome. Exactly "Token
        /// scaduto" takes the session-expired path. A 401 with a subscriber raises
        /// OnAuthenticationRequired and throws LoginException. Anything else becomes a
        /// ThrownException carrying the body and the call's inputs.
        /// </summary>
        public TOut ExecuteRequest<TIn, TOut>(string Controller, string Methodo, TIn Input, string WebRequestMethod = "POST")
        {

            Method = WebRequestMethod;
            ContentType = "application/json";

            // Reset first because PostData is instance state; otherwise a null Input would resend
            // the previous call's body.
            PostData = null;
            if (Input != null)
            {
                string jsonString = JsonConvert.SerializeObject(Input);
                Byte[] postData = Encoding.UTF8.GetBytes(jsonString);
                PostData = postData;
            }

            // When there is a body, CreateRequest has already written it, so errors while writing
            // come out of CreateRequest rather than the try below.
            HttpWebRequest request = (HttpWebRequest)CreateRequest(Controller, Methodo);

            try
            {
                string resContent = GetContentFromResponse((HttpWebResponse)request.GetResponse());
                return JsonConvert.DeserializeObject<TOut>(resContent);
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (WebException ex)
            {
                HttpWebResponse response = (HttpWebResponse)ex.Response;
                string content = GetContentFromResponse(response);

                if (content.Equals("Token scaduto"))
                {
                    // An expired token on LogOut counts as a successful logout and returns a
                    // ServiceResult<bool> with Result true. TOut must then be that type, or the
                    // cast throws.
                    if (Controller == "Access" && Methodo == "LogOut")
                    {
                        return (TOut)(object)new ServiceResult<bool>() {Result = true};
                    }
                    var eventData = new BooleanEventArgs();
                    if (OnSessionExpired != null)
                        OnSessionExpired(this, eventData);
                    // The retry rebuilds and sends the request from the start, and it passes
                    // through here again if the reply is still "Token scaduto".
                    if (eventData.Result)
                    {
                        return ExecuteRequest<TIn, TOut>(Controller, Methodo, Input, WebRequestMethod);
                    }
                    // Without a retry, no logged user leads to a LoginException with the
                    // ExpiredToken code; otherwise a SilentException is thrown. Throws inside this
                    // catch skip the catch (Exception) below.
                    if (Instances.Instance.LoggedUser == null)
                    {
                        throw new LoginException(LoginExceptionCodeEnum.ExpiredToken.ToString());
                    }
                    else
                    {
                        throw new SilentException();
                    }
                }
                else 
                if ((response.StatusCode == HttpStatusCode.Unauthorized) && (OnAuthenticationRequired != null))
                {
                    OnAuthenticationRequired(this, new EventArgs());
                    throw new LoginException(LoginExceptionCodeEnum.ExpiredToken.ToString());
                }


                throw new ThrownException(string.Format("Errore durante la richiesta al server {0}\\{1}", Controller, Methodo),
                                          new Exception(content, ex),
                                          new { controller = Controller, methodo = Methodo, value = Input });
            }
            catch (Exception ex)
            {
                throw new ThrownException(string.Format("Errore durante la richiesta al server {0}\\{1}", Controller, Methodo),
                                          ex,
                                          new { controller = Controller, methodo = Methodo, value = Input });
            }


        }

        /// <summary>
        /// Variant without an input body. SilentException and ThrownException pass through
        /// unchanged, and any other exception is wrapped in a ThrownException naming the controller
        /// and method.
        /// </summary>
        public TOut ExecuteRequest<TOut>(string Controller, string Methodo, string WebRequestMethod = "POST")
        {
            try
            {
                return ExecuteRequest<object, TOut>(Controller, Methodo, null, WebRequestMethod);
            }
            catch (SilentException)
            {
                throw;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ThrownException(string.Format("Errore durante la richiesta al server {0}\\{1}", Controller, Methodo),
                                           ex,
                                           new { controller = Controller, methodo = Methodo });
            }
        }

        #region check Token
        /// <summary>
        /// A System.Timers.Timer created stopped with a 15000 ms interval. Once enabled it fires
        /// every 15 seconds on a thread-pool thread, so OnAuthCheck handlers do not run on the UI
        /// thread.
        /// </summary>
        private readonly Timer checkAuthTimer = new Timer {Interval = 15000, Enabled = false};

        public event ElapsedEventHandler OnAuthCheck;
        public void SetAuthCheck()
        {
            // Removing the handler before adding it keeps repeated SetAuthCheck calls from
            // attaching OnAuthCheckEvent twice.
            checkAuthTimer.Elapsed -= OnAuthCheckEvent;
            checkAuthTimer.Elapsed += OnAuthCheckEvent;
            checkAuthTimer.Enabled = true;
            
        }

        public void RemoveAuthCheck()
        {
            // Detaches the handler and stops the timer, so no further OnAuthCheck ticks arrive
            // until SetAuthCheck is called again.
            checkAuthTimer.Elapsed -= OnAuthCheckEvent;  
            checkAuthTimer.Enabled = false;
        }

        /// <summary>
        /// Forwards each tick to OnAuthCheck with this RestManager as sender; with no subscriber,
        /// the tick does nothing.
        /// </summary>
        private void OnAuthCheckEvent(object sender, ElapsedEventArgs e)
        {
            if (OnAuthCheck != null)
                OnAuthCheck(this,e);
        }
        #endregion
    }
}
