/*
 * Builds the HTTPS and WebSocket addresses a Windows client uses to reach its REST backend, and
 * declares the data types exchanged at login plus a CPU probe. RestUris keeps per-session state in
 * fields that callers set after construction: server host, security key, customer key, user and
 * device ids, and the server configuration. Each builder reads those fields at call time, so a Uri
 * reflects whatever was set before the call. Most builders join mServer with a path and query
 * through httpUri. Builders that target a host from mServerCofig build the string themselves and
 * return null or an empty string, or fall back to mServer, when that configuration is absent.
 * GlobalDefs switches a host name and an upgrade channel on one static flag, and CPUSpec fills its
 * fields from WMI when it is constructed.
 */
using log4net;
using System;
using System.Runtime.CompilerServices;
using System.Text;

namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Only builds addresses and performs no requests. mSecureKey, mServerCofig, userid and
    /// deviceId are public and are never set after construction inside this class, so callers must
    /// assign them directly before using the builders that read them.
    /// </summary>
    public class RestUris
    {
        /// <summary>
        /// Shared by all instances and used only by httpUri, to record the inputs of a URI that
        /// failed to parse.
        /// </summary>
        private static ILog log = LogManager.GetLogger(typeof(RestUris).Name);
        /// <summary>
        /// Chooses the BRUCE or default branch in getLogin, getVersion, getValidatePwd and the
        /// hand-up, hand-down and mute builders. The constructor also derives mLoginPathPrefix and
        /// mUrlDeviceType from it.
        /// </summary>
        public VellaLix.Service.Types.WinDeviceType mDeviceType;
        /// <summary>
        /// Read once at construction and appended as version= to the embedded page URLs and the
        /// meeting-control link; it is not refreshed later.
        /// </summary>
        public string mH5Version;
        /// <summary>
        /// Read only by getLogin; every other builder uses mPathPrefix or a literal path.
        /// </summary>
        private string mLoginPathPrefix;
        private string mPathPrefix;
        /// <summary>
        /// Starts empty and is inserted into queries without escaping. Until a caller assigns it,
        /// every securityKey parameter is sent with no value.
        /// </summary>
        public string mSecureKey;
        private string mServer;
        /// <summary>
        /// Supplies separate hosts for the push, log, upload, VOD, AI, semantic and content-source
        /// services, plus the embedded page URLs. While it is null those builders return null or an
        /// empty string, or fall back to mServer.
        /// </summary>
        public ServerConfigResponse mServerCofig;
        /// <summary>
        /// Sent as customizedkey= by getCustomConfigUri, by the non-BRUCE branch of getVersion and
        /// by the page URL builders. It stays empty until SetCustomerKey is called.
        /// </summary>
        private string mCustomerKey;
        /// <summary>
        /// Holds its own leading ampersand, so it can only follow an existing parameter, as in
        /// securityKey=k&amp;deviceType=5.
        /// </summary>
        private string mUrlDeviceType;
        /// <summary>
        /// Used as a path segment for logout, device lists, circle, album, favorites and SDK
        /// logout, and as the di value in hand-up, hand-down and mute. While unassigned it is 0,
        /// which gives paths such as user/0/nemos.
        /// </summary>
        public long userid;
        /// <summary>
        /// Read only by getNemoNumber; the other builders that need a device id take it as a
        /// parameter.
        /// </summary>
        public long deviceId;

        /// <summary>
        /// Sets every string field to a defined value before the device-type branch, so no builder
        /// sees a null prefix, key or suffix.
        /// </summary>
        public RestUris(VellaLix.Service.Types.WinDeviceType deviceType)
        {
            this.mLoginPathPrefix = string.Empty;
            this.mPathPrefix = string.Empty;
            this.mH5Version = VellaLix.Utils.Common.VersionUtil.getSoftwareVersion();
            this.mSecureKey = "";
            this.mServer = string.Empty;
            this.mCustomerKey = "";
            this.mUrlDeviceType = "";
            this.mDeviceType = deviceType;
            // BRUCE uses its own login prefix and device type 7; every other device type uses
            // 5. Only login paths differ; mPathPrefix is the same in both branches.
            if (deviceType == VellaLix.Service.Types.WinDeviceType.BRUCE)
            {
                this.mLoginPathPrefix = "/api/rest/v3/bruce/";
                this.mPathPrefix = "/api/rest/v3/en/";
                this.mUrlDeviceType = "&deviceType=7";
            }
            else
            {
                this.mLoginPathPrefix = "/api/rest/v3/en/";
                this.mPathPrefix = "/api/rest/v3/en/";
                this.mUrlDeviceType = "&deviceType=5";
            }
        }
        private Uri httpUri(string host, string path, string query, string fragment)
        {
            Uri res;
            try
            {
                string urlAddress = "https://" + host + path;
                if (query != null && query != "")
                {
                    // The check covers the whole address, not only the path, so builders that
                    // write their query inline get & as the separator.
                    if (urlAddress.Contains("?"))
                    {
                        urlAddress = urlAddress + "&" + query;

                    }
                    else
                    {
                        urlAddress = urlAddress + "?" + query;

                    }
                }
                return new Uri(urlAddress);
            }
            catch (UriFormatException e)
            {
                // Uri parsing is the only step here that can throw. The inputs are logged and the
                // error is rethrown as ArgumentException, so callers see ArgumentException and
                // never UriFormatException.
                log.Error("http uri params, host:" + host + "path: " + path + " query: " + query + "fragment: " + fragment);
                throw new ArgumentException("cannot create uri", e);
            }       
        }

        /// <summary>
        /// Affects only URIs built afterwards; Uri objects returned earlier keep the old host.
        /// </summary>
        public void SetServerAddress(string address)
        {
            this.mServer = address;
        }

        public void SetCustomerKey(string customerKey)
        {
            this.mCustomerKey = customerKey;
        }

        /// <summary>
        /// Uses accessServer exactly as configured, with no scheme added, so that value must
        /// already carry one. Returns null until mServerCofig is assigned.
        /// </summary>
        public Uri getPushServerUri()
        {
            string query = string.Empty;
            string urlAddress = string.Empty;
            if (this.mServerCofig == null)
            {
                return null;
            }
            // Gives securityKey=<key> followed by the device-type suffix, for example
            // securityKey=k&deviceType=5.
            query = string.Format("securityKey={0}", this.mSecureKey, "") + this.mUrlDeviceType;
            urlAddress = this.mServerCofig.accessServer + "/websocket/message?" + query;
            return new Uri(urlAddress);
        }

        /// <summary>
        /// Targets the same WebSocket endpoint as getPushServerUri but identifies the device by
        /// serial number, with no security key and no device-type suffix.
        /// </summary>
        public Uri getWaitActivate(string deviceSn)
        {
            
            string urlAddress = null;
            if (this.mServerCofig == null)
            {
                return null;
            }
            string query = string.Format("deviceSn={0}", deviceSn);
            urlAddress = this.mServerCofig.accessServer + "/websocket/message?" + query;
            return new Uri(urlAddress);
        }

        /// <summary>
        /// For deviceId 42 the result ends
        /// /api/rest/v3/en/device/42/configs?securityKey=k&amp;deviceType=5.
        /// </summary>
        public Uri getDeviceConfigUri(long deviceId)
        {
            string path = string.Format(this.mPathPrefix + "device/{0}/configs", deviceId);
            string param = string.Format("securityKey={0}", this.mSecureKey) + this.mUrlDeviceType;
            return this.httpUri(this.mServer, path, param, null);
        }

        /// <summary>
        /// Queries by customer key instead of security key, so only SetCustomerKey needs to have
        /// been called.
        /// </summary>
        public Uri getCustomConfigUri(long deviceId)
        {
            string path = string.Format(this.mPathPrefix + "clientcustomization", deviceId);
            string param = string.Format("customizedkey={0}", this.mCustomerKey) + this.mUrlDeviceType;
            return this.httpUri(this.mServer, path, param, null);
        }

        /// <summary>
        /// Both ids come from the arguments, not from the userid and deviceId fields, and no
        /// device-type suffix is added.
        /// </summary>
        public Uri getUserObserverPermission(long deviceId, long userId)
        {
            string path = string.Format(this.mPathPrefix + "nemo/{0}/user/{1}/config", deviceId, userId);
            string param = string.Format("securityKey={0}", this.mSecureKey);
            return this.httpUri(this.mServer, path, param, null);
        }

        public Uri getUpdateNemoStatus()
        {
            string param = string.Format("securityKey={0}", this.mSecureKey);
            return this.httpUri(this.mServer, this.mPathPrefix + "nemostatus", param, null);
        }

        /// <summary>
        /// Sends deviceType=7 literally whatever mDeviceType is, and reads the deviceId field, so
        /// that field must be assigned first.
        /// </summary>
        public Uri getNemoNumber()
        {
            string param = null;
            string path = string.Format(this.mPathPrefix + "device/{0}/nemo_number", this.deviceId);
            param = string.Format("securityKey={0}&deviceType=7", this.mSecureKey);
            return this.httpUri(this.mServer, path, param, null);
        }

        /// <summary>
        /// The path segment comes from the userid field. deviceSn is sent as a query parameter
        /// together with the security key.
        /// </summary>
        public Uri getUnbind(long deviceId, string deviceSn)
        {
            string param = null;
            string path = string.Format(this.mPathPrefix + "nemo/{0}/unbindItself", this.userid);
            param = string.Format("deviceSn={0}&&securityKey={1}", deviceSn, this.mSecureKey);
            return this.httpUri(this.mServer, path, param, null);
        }

        /// <summary>
        /// Calls getServerConfig identified by security key. getNemoRoomConfig calls the same path
        /// identified by serial number instead.
        /// </summary>
        public Uri getConfig()
        {
            string query = string.Format("securityKey={0}", this.mSecureKey) + this.mUrlDeviceType;
            return this.httpUri(this.mServer, this.mPathPrefix + "getServerConfig", query, null);
        }

        public Uri getNemoRoomConfig(string sn)
        {
            // Version, model and OS values are fixed strings and deviceType=7 is hard-coded
            // regardless of mDeviceType; only the serial number varies.
            string query = string.Format("nemoSn={0}&softVersion=1.0.0-12345&hardVersion=1.0.0&model=bruce&os=0.0.1-001&deviceType=7", sn);
            return this.httpUri(this.mServer, this.mPathPrefix + "getServerConfig", query, null);
        }

        /// <summary>
        /// Sends no query, so it needs neither a security key nor a customer key.
        /// </summary>
        public Uri getAnonymousLoginUrl()
        {
            return this.httpUri(this.mServer, this.mPathPrefix + "anonymous/login", null, null);
        }

        /// <summary>
        /// Attaches no query parameters, so only mServer must be set. LoginResponse below carries
        /// the securityKey field that login returns.
        /// </summary>
        public Uri getLogin()
        {
            if (this.mDeviceType == VellaLix.Service.Types.WinDeviceType.BRUCE)
            {
                // BRUCE posts to "loginv2" under its own prefix; the others post to "login"
                // under the shared prefix.
                return this.httpUri(this.mServer, this.mLoginPathPrefix + "loginv2", null, null);
            }
            return this.httpUri(this.mServer, this.mLoginPathPrefix + "login", null, null);
        }

        /// <summary>
        /// Embeds the userid field in the path; userid 1001 gives
        /// /api/rest/v3/en/1001/logout?securityKey=k.
        /// </summary>
        public Uri getLogout()
        {
            string path = string.Format(this.mPathPrefix + "{0}/logout", this.userid);
            string param = string.Format("securityKey={0}", this.mSecureKey);
            return this.httpUri(this.mServer, path, param, null);
        }

        /// <summary>
        /// userid is converted with ToString before formatting; with the default 0 the path is
        /// user/0/nemos.
        /// </summary>
        public Uri getDevicesList()
        {
            string param = string.Format("securityKey={0}", this.mSecureKey) + this.mUrlDeviceType;
            string path = string.Format(this.mPathPrefix + "user/{0}/nemos", this.userid.ToString());
            return this.httpUri(this.mServer, path, param, null);
        }

        /// <summary>
        /// Same shape as getDevicesList; only the final path segment differs.
        /// </summary>
        public Uri getCloudMettingRoomsList()
        {
            string param = string.Format("securityKey={0}", this.mSecureKey) + this.mUrlDeviceType;
            string path = string.Format(this.mPathPrefix + "user/{0}/cloudMeetingRooms", this.userid.ToString());
            return this.httpUri(this.mServer, path, param, null);
        }

        /// <summary>
        /// Identified by serial number only; no security key or device-type suffix is sent.
        /// </summary>
        public Uri getRemoteBindCode(string deviceSn)
        {
            string param = null;
            param = string.Format("deviceSn={0}", deviceSn);
            return this.httpUri(this.mServer, this.mPathPrefix + "bindCode", param, null);
        }

        /// <summary>
        /// Puts userid under circleofnemo, where getCircleOfNemo puts a caller-supplied nemo id.
        /// </summary>
        public Uri getCycleCallNotification()
        {
            string param = string.Format("securityKey={0}", this.mSecureKey);
            string path = string.Format(this.mPathPrefix + "circleofnemo/{0}/callNotification", this.userid);
            return this.httpUri(this.mServer, path, param, null);
        }

        /// <summary>
        /// The local named param holds the path and query holds the parameters. The argument order
        /// to httpUri decides which is which.
        /// </summary>
        public Uri getCircleOfNemo(string nemoId)
        {
            string param = string.Format(this.mPathPrefix + "circleofnemo/{0}", nemoId);
            string query = string.Format("securityKey={0}", this.mSecureKey);
            return this.httpUri(this.mServer, param, query, null);
        }

        /// <summary>
        /// Passes an empty query, which httpUri treats like null, so the result carries no security
        /// key.
        /// </summary>
        public Uri getCustomizedfeaturesOfNemo()
        {
            string path = string.Format(this.mPathPrefix + "nemo/{0}/customizedfeatures", this.userid);
            string param = "";
            return this.httpUri(this.mServer, path, param, null);
        }

        public Uri getDebugLogUpload()
        {
            string param = null;
            if (this.mServerCofig == null)
            {
                return null;
            }
            param = string.Format("securityKey={0}", this.mSecureKey);
            string debugLogServer = this.mServerCofig.logServer.Substring(this.mServerCofig.logServer.LastIndexOf("://") + 3);
            return this.httpUri(debugLogServer, this.mPathPrefix + "debugLogUpload", param, null);
        }

        /// <summary>
        /// The local names are swapped: param holds the path containing userid and path holds the
        /// query. They are passed to httpUri as path and query, in that order.
        /// </summary>
        public Uri getAlbumOfNemo()
        {
            string param = string.Format(this.mPathPrefix + "album/records/{0}", this.userid);
            string path = string.Format("securityKey={0}", this.mSecureKey);
            return this.httpUri(this.mServer, param, path, null);
        }

        /// <summary>
        /// Same swapped-name pattern as getAlbumOfNemo, for the favorites path of userid.
        /// </summary>
        public Uri getVodMetadataOfNemo()
        {
            string param = string.Format(this.mPathPrefix + "favorites/{0}", this.userid);
            string path = string.Format("securityKey={0}", this.mSecureKey);
            return this.httpUri(this.mServer, param, path, null);
        }

        /// <summary>
        /// item_key is placed in the path as given, without escaping.
        /// </summary>
        public Uri getAlbumItem(string item_key)
        {
            string param = string.Format(this.mPathPrefix + "albumitem/{0}", item_key);
            string path = string.Format("securityKey={0}", this.mSecureKey);
            return this.httpUri(this.mServer, param, path, null);
        }

        public Uri getRealtimePicture()
        {
            string param = string.Format("securityKey={0}", this.mSecureKey);
            return this.httpUri(this.mServer, this.mPathPrefix + "nemoPicture", param, null);
        }

        /// <summary>
        /// With configuration present, logServer is used with its own scheme and the query is
        /// appended after a fixed ?. Without it, the upload goes to mServer over https through
        /// httpUri. Unlike getDebugLogUpload, this builder does not strip the scheme from
        /// logServer.
        /// </summary>
        public Uri getCrashUpload()
        {
            string param = string.Format("securityKey={0}", this.mSecureKey);
            if (this.mServerCofig != null)
            {
                string urlAddress = this.mServerCofig.logServer + this.mPathPrefix + "crashLogUpload?" + param;
                return new Uri(urlAddress);
            }
            return this.httpUri(this.mServer, this.mPathPrefix + "crashLogUpload", param, null);
        }

        /// <summary>
        /// Same fallback pattern as getCrashUpload, with vodUpload as the preferred host.
        /// </summary>
        public Uri getUploadRecordingFile()
        {
            string param = string.Format("securityKey={0}", this.mSecureKey);
            if (this.mServerCofig != null)
            {
                string urlAddress = this.mServerCofig.vodUpload + this.mPathPrefix + "upload?" + param;
                return new Uri(urlAddress);
            }
            return this.httpUri(this.mServer, this.mPathPrefix + "upload", param, null);
        }

        /// <summary>
        /// Same fallback pattern, but neither branch uses mPathPrefix; both target /ai/v2/upload.
        /// </summary>
        public Uri getAIFeatureUploadUri()
        {
            string param = string.Format("securityKey={0}", this.mSecureKey);
            if (this.mServerCofig != null)
            {
                string urlAddress = this.mServerCofig.aiUpload + "/ai/v2/upload?" + param;
                return new Uri(urlAddress);
            }
            return this.httpUri(this.mServer, "/ai/v2/upload", param, null);
        }

        /// <summary>
        /// Returns an empty string rather than null when no configuration exists, unlike
        /// getAlbumClearUriPrefix, which returns null.
        /// </summary>
        public string getDebuglogServer()
        {
            if (this.mServerCofig != null)
            {
                return this.mServerCofig.logServer;
            }
            return "";
        }

        public string getAlbumClearUriPrefix()
        {
            if (this.mServerCofig != null)
            {
                return this.mServerCofig.albumServerClearPrefix;
            }
            return null;
        }

        /// <summary>
        /// Uses /api/rest/version outside mPathPrefix. type comes from GlobalDefs.UpgradeType at
        /// call time, so platform win with IsProductionEnv false gives platform=win&amp;type=adhoc
        /// followed by the serial or customer-key parameter.
        /// </summary>
        public Uri getVersion(string platform, string queryStr)
        {
            if (this.mDeviceType == VellaLix.Service.Types.WinDeviceType.BRUCE)
            {
                // BRUCE identifies itself by serial number through queryStr. Other device types
                // send the customer key and ignore queryStr.
                return this.httpUri(this.mServer, "/api/rest/version", "platform=" + platform + "&type=" + GlobalDefs.UpgradeType + "&sn=" + queryStr, null);
            }
            return this.httpUri(this.mServer, "/api/rest/version", "platform=" + platform + "&type=" + GlobalDefs.UpgradeType + "&customizedkey=" + this.mCustomerKey, null);
        }

        /// <summary>
        /// Authenticates with the secureKey argument instead of mSecureKey. fileName is inserted
        /// without escaping.
        /// </summary>
        public Uri getVodThumbnailUri(string fileName, long fileId, string secureKey)
        {
            string param = string.Format("fileName={0}&fileId={1}&securityKey={2}", fileName, fileId, secureKey);
            return this.httpUri(this.mServer, this.mPathPrefix + "thumbnail", param, null);
        }

        /// <summary>
        /// Built directly on vodBrokerHost with no fallback to mServer, and null until
        /// configuration exists.
        /// </summary>
        public Uri getVodPlayUrl(string cryptoKey, long fid)
        {
            if (this.mServerCofig == null)
            {
                return null;
            }
            string param = string.Format("fid={0}&cryptoKey={1}&securityKey={2}", fid, cryptoKey, this.mSecureKey);
            return new Uri(this.mServerCofig.vodBrokerHost + "/vod/v3/en/play.link?" + param);
        }

        /// <summary>
        /// Sends province and city as UTF-8 Base64 and percent-encodes + as %2B and = as %3d. For
        /// province Ab the Base64 text is QWI= and the parameter becomes QWI%3d. If encoding
        /// throws, for example on a null name, the error is printed to the console and that name is
        /// sent empty.
        /// </summary>
        public Uri getPhoneAreaCode(string province, string city)
        {
            string encodedProvince = null;
            try
            {
                encodedProvince = Convert.ToBase64String(Encoding.UTF8.GetBytes(province), Base64FormattingOptions.None);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                Console.Write(e.StackTrace);
            }
            if (encodedProvince != null)
            {
                encodedProvince = encodedProvince.Replace("+", "%2B");
                encodedProvince = encodedProvince.Replace("=", "%3d");
            }
            else
            {
                encodedProvince = "";
            }
            string encodedCity = null;
            try
            {
                encodedCity = Convert.ToBase64String(Encoding.UTF8.GetBytes(city), Base64FormattingOptions.None);
            }
            catch (Exception e3)
            {
                Console.WriteLine(e3.ToString());
                Console.Write(e3.StackTrace);
            }
            if (encodedCity != null)
            {
                encodedCity = encodedCity.Replace("+", "%2B");
                encodedCity = encodedCity.Replace("=", "%3d");
            }
            else
            {
                encodedCity = "";
            }
            // The security key goes first, followed by the two encoded names.
            string param = string.Format("securityKey={0}&provincename={1}&cityname={2}", this.mSecureKey, encodedProvince, encodedCity);
            return this.httpUri(this.mServer, this.mPathPrefix + "cityinfo/areacode", param, null);
        }

        public Uri getPhoneAvailableTime()
        {
            string param = string.Format("securityKey={0}", this.mSecureKey);
            return this.httpUri(this.mServer, this.mPathPrefix + "pstn/availabletime", param, null);
        }

        /// <summary>
        /// nemoNumber becomes a path segment as given.
        /// </summary>
        public Uri getNemoInfo(string nemoNumber)
        {
            string path = string.Format(this.mPathPrefix + "nemo_number/{0}", nemoNumber);
            string param = string.Format("securityKey={0}", this.mSecureKey);
            return this.httpUri(this.mServer, path, param, null);
        }

        public Uri getContactInfo(string phoneNumber)
        {
            string query = string.Format("phone={0}&securityKey={1}", phoneNumber, this.mSecureKey);
            return this.httpUri(this.mServer, this.mPathPrefix + "users/query", query, null);
        }

        /// <summary>
        /// shareCode becomes the path segment between meetingrooms/ and /callUrlInfo, and the
        /// device-type suffix follows the security key.
        /// </summary>
        public Uri getAnonymousCallUriInfo(string shareCode)
        {
            string param = string.Format("securityKey={0}", this.mSecureKey) + this.mUrlDeviceType;
            return this.httpUri(this.mServer, this.mPathPrefix + "meetingrooms/" + shareCode + "/callUrlInfo", param, null);
        }

        /// <summary>
        /// Requests version v4 and appends the device-type suffix after areaCode. getSDKCallUriInfo
        /// builds the same query against sdk/callUrlInfo.
        /// </summary>
        public Uri getCallUriInfo(string inputNumber, string areaCode)
        {
            string param = string.Format("securityKey={0}&number={1}&areaCode={2}&version=v4", this.mSecureKey, inputNumber, areaCode) + this.mUrlDeviceType;
            return this.httpUri(this.mServer, this.mPathPrefix + "callUrlInfoV2", param, null);
        }

        public Uri getSDKCallUriInfo(string inputNumber, string areaCode)
        {
            string param = string.Format("securityKey={0}&number={1}&areaCode={2}&version=v4", this.mSecureKey, inputNumber, areaCode) + this.mUrlDeviceType;
            return this.httpUri(this.mServer, this.mPathPrefix + "sdk/callUrlInfo", param, null);
        }

        /// <summary>
        /// Carries the remote call URL as callUrl together with the security key; no device-type
        /// suffix is added.
        /// </summary>
        public Uri getRemoteUriInfo(string uri)
        {
            string param = string.Format("securityKey={0}&callUrl={1}", this.mSecureKey, uri);
            return this.httpUri(this.mServer, this.mPathPrefix + "incomingcallUrlInfo", param, null);
        }

        /// <summary>
        /// This builder and the two content-source builders use their own configured hosts, put no
        /// security key in the URI, and return null before configuration exists.
        /// </summary>
        public Uri getSemanticsUnderstandUri()
        {
            if (this.mServerCofig == null)
            {
                return null;
            }
            return new Uri(this.mServerCofig.semanticServer + "/semantics/rest/v1/understand");
        }

        public Uri getContentSourceQueryUri()
        {
            if (this.mServerCofig == null)
            {
                return null;
            }
            return new Uri(this.mServerCofig.contentSourceServer + "/contentsource/rest/v1/query");
        }

        public Uri getContentSourceQuerySizeUri()
        {
            if (this.mServerCofig == null)
            {
                return null;
            }
            return new Uri(this.mServerCofig.contentSourceServer + "/contentsource/rest/v1/querySize");
        }

        /// <summary>
        /// Uses /api/rest/enterprisenemos outside mPathPrefix with no security key. getNemoUseMode
        /// reaches the same resource under mPathPrefix with a profile id and the security key.
        /// </summary>
        public Uri getEnterpriseMode(string deviceSN)
        {
            string param = string.Format("nemoSN={0}", deviceSN);
            return this.httpUri(this.mServer, "/api/rest/enterprisenemos", param, null);
        }

        public Uri getNemoUseMode(string deviceSN, string profileId)
        {
            string path = string.Format(this.mPathPrefix + "enterprisenemos/{0}", deviceSN);
            string param = string.Format("profileId={0}&securityKey={1}", profileId, this.mSecureKey);
            return this.httpUri(this.mServer, path, param, null);
        }

        public Uri getValidatePwd()
        {
            string param;
            if (this.mDeviceType == VellaLix.Service.Types.WinDeviceType.BRUCE)
            {
                // Only BRUCE adds deviceType=7; other device types send the security key alone.
                param = string.Format("securityKey={0}&deviceType={1}", this.mSecureKey, "7");
                return this.httpUri(this.mServer, this.mPathPrefix + "cloudmeeting/validation", param, null);
            }
            param = string.Format("securityKey={0}", this.mSecureKey);
            return this.httpUri(this.mServer, this.mPathPrefix + "cloudmeeting/validation", param, null);
        }

        /// <summary>
        /// Returns a template, not a finished URL: the {0} after conferenceNo= is left for the
        /// caller to fill, for example with string.Format. Returns an empty string when the
        /// configuration or its URL is missing or empty, so callers must test for empty before
        /// formatting.
        /// </summary>
        public string getMeetingControlUrl()
        {
            if (this.mServerCofig != null && this.mServerCofig.conferenceControlUrl != null && this.mServerCofig.conferenceControlUrl.Length > 0)
            {
                string param = string.Format("version={0}&securityKey={1}&customizedkey={2}", this.mH5Version, this.mSecureKey, this.mCustomerKey);
                return this.mServerCofig.conferenceControlUrl + "?conferenceNo={0}&platform=pc&" + param;
            }
            return string.Empty;
        }

        /// <summary>
        /// Also a template, but the caller's {0} is the first query item, right after ?.
        /// </summary>
        public string getShareCenterUrl()
        {
            if (this.mServerCofig != null && this.mServerCofig.shareCenterUrl != null && this.mServerCofig.shareCenterUrl.Length > 0)
            {
                string param = string.Format("&version={0}&securityKey={1}&customizedkey={2}", this.mH5Version, this.mSecureKey, this.mCustomerKey);
                return this.mServerCofig.shareCenterUrl + "?{0}&platform=pc&" + param;
            }
            return string.Empty;
        }

        /// <summary>
        /// A complete URL with no placeholder and no security key; userid is added as uid.
        /// </summary>
        public string getNemoLiveListUrl()
        {
            if (this.mServerCofig != null && this.mServerCofig.pcclientLiveEntryUrl != null && this.mServerCofig.pcclientLiveEntryUrl.Length > 0)
            {
                return this.mServerCofig.pcclientLiveEntryUrl + "list?uid=" + this.userid + "&version=" + this.mH5Version + "&customizedkey=" + this.mCustomerKey;
            }
            return string.Empty;
        }

        /// <summary>
        /// {0} sits directly after control, so the caller supplies the rest of the path and the
        /// start of the query; every item appended afterwards begins with &amp;.
        /// </summary>
        public string getNemoLiveInfoUrl()
        {
            if (this.mServerCofig != null && this.mServerCofig.pcclientLiveEntryUrl != null && this.mServerCofig.pcclientLiveEntryUrl.Length > 0)
            {
                return this.mServerCofig.pcclientLiveEntryUrl + "control{0}&version=" + this.mH5Version + "&customizedkey=" + this.mCustomerKey;
            }
            return string.Empty;
        }

        /// <summary>
        /// Same form as getNemoLiveInfoUrl under manage, with userid added as uid after the
        /// caller's part.
        /// </summary>
        public string getHostLiveUrl()
        {
            if (this.mServerCofig != null && this.mServerCofig.pcclientLiveEntryUrl != null && this.mServerCofig.pcclientLiveEntryUrl.Length > 0)
            {
                return this.mServerCofig.pcclientLiveEntryUrl + "manage{0}&uid=" + this.userid + "&version=" + this.mH5Version + "&customizedkey=" + this.mCustomerKey;
            }
            return string.Empty;
        }

        /// <summary>
        /// Appends {0} and then the version, securityKey and customizedkey items, each starting
        /// with &amp;. No ? is added, so the caller's value must supply any separator after the
        /// base. The builders from here to getMeetingDetailUrl share this form, each with its own
        /// configured URL.
        /// </summary>
        public string getScheduledMeetingUrl()
        {
            if (this.mServerCofig != null && this.mServerCofig.pcScheduledMeetingUrl != null && this.mServerCofig.pcScheduledMeetingUrl.Length > 0)
            {
                return this.mServerCofig.pcScheduledMeetingUrl + "{0}&version=" + this.mH5Version + "&securityKey=" + this.mSecureKey + "&customizedkey=" + this.mCustomerKey;
            }
            return string.Empty;
        }

        public string getEditScheduledMeetingUrl()
        {
            if (this.mServerCofig != null && this.mServerCofig.pcEditScheduledMeetingUrl != null && this.mServerCofig.pcEditScheduledMeetingUrl.Length > 0)
            {
                return this.mServerCofig.pcEditScheduledMeetingUrl + "{0}&version=" + this.mH5Version + "&securityKey=" + this.mSecureKey + "&customizedkey=" + this.mCustomerKey;
            }
            return string.Empty;
        }

        public string getJoinMeetingUrl()
        {
            if (this.mServerCofig != null && this.mServerCofig.pcJoinMeetingUrl != null && this.mServerCofig.pcJoinMeetingUrl.Length > 0)
            {
                return this.mServerCofig.pcJoinMeetingUrl + "{0}&version=" + this.mH5Version + "&securityKey=" + this.mSecureKey + "&customizedkey=" + this.mCustomerKey;
            }
            return string.Empty;
        }

        public string getInviteMeetingUrl()
        {
            if (this.mServerCofig != null && this.mServerCofig.pcInviteMeetingUrl != null && this.mServerCofig.pcInviteMeetingUrl.Length > 0)
            {
                return this.mServerCofig.pcInviteMeetingUrl + "{0}&version=" + this.mH5Version + "&securityKey=" + this.mSecureKey + "&customizedkey=" + this.mCustomerKey;
            }
            return string.Empty;
        }

        public string getHostMeetingUrl()
        {
            if (this.mServerCofig != null && this.mServerCofig.pcHostMeetingUrl != null && this.mServerCofig.pcHostMeetingUrl.Length > 0)
            {
                return this.mServerCofig.pcHostMeetingUrl + "{0}&version=" + this.mH5Version + "&securityKey=" + this.mSecureKey + "&customizedkey=" + this.mCustomerKey;
            }
            return string.Empty;
        }

        public string getEditLiveUrl()
        {
            if (this.mServerCofig != null && this.mServerCofig.pcEditLiveUrl != null && this.mServerCofig.pcEditLiveUrl.Length > 0)
            {
                return this.mServerCofig.pcEditLiveUrl + "{0}&version=" + this.mH5Version + "&securityKey=" + this.mSecureKey + "&customizedkey=" + this.mCustomerKey;
            }
            return string.Empty;
        }

        public string getMyCalendarUrl()
        {
            if (this.mServerCofig != null && this.mServerCofig.pcCalendarUrl != null && this.mServerCofig.pcCalendarUrl.Length > 0)
            {
                return this.mServerCofig.pcCalendarUrl + "{0}&version=" + this.mH5Version + "&securityKey=" + this.mSecureKey + "&customizedkey=" + this.mCustomerKey;
            }
            return string.Empty;
        }

        public string getMeetingDetailUrl()
        {
            if (this.mServerCofig != null && this.mServerCofig.pcMeetingDetailUrl != null && this.mServerCofig.pcMeetingDetailUrl.Length > 0)
            {
                return this.mServerCofig.pcMeetingDetailUrl + "{0}&version=" + this.mH5Version + "&securityKey=" + this.mSecureKey + "&customizedkey=" + this.mCustomerKey;
            }
            return string.Empty;
        }

        /// <summary>
        /// Writes the query straight into the path and passes an empty query, so httpUri adds
        /// nothing. Only displayName is escaped, with null treated as empty; extId and extUserId
        /// are inserted as given. extId e1, displayName A B and extUserId u give a path ending
        /// sdk/user?extId=e1&amp;displayName=A%20B&amp;externalUserId=u.
        /// </summary>
        public Uri getSDKUser(string extId, string displayName, string extUserId)
        {
            string path = this.mPathPrefix + "sdk/user?extId={0}&displayName={1}";
            path = string.Format(path, extId, Uri.EscapeDataString(displayName ?? string.Empty));
            if (extUserId != null && extUserId.Length > 0)
            {
                path = path + "&externalUserId=" + extUserId;
            }
            return this.httpUri(this.mServer, path, "", null);
        }

        public Uri getSDKConference(string extId)
        {
            string path = this.mPathPrefix + "sdk/conference?extId={0}";
            path = string.Format(path, extId);
            return this.httpUri(this.mServer, path, "", null);
        }

        /// <summary>
        /// Same inline-query form as getSDKConference; neither sends a security key.
        /// </summary>
        public Uri getSDKLogin(string extId)
        {
            string path = this.mPathPrefix + "sdk/login?extId={0}";
            path = string.Format(path, extId);
            return this.httpUri(this.mServer, path, "", null);
        }

        /// <summary>
        /// userid goes into the path and the security key into the inline query.
        /// </summary>
        public Uri getSDKLogout()
        {
            string path = this.mPathPrefix + "sdk/{0}/logout?securityKey={1}";
            path = string.Format(path, this.userid, this.mSecureKey);
            return this.httpUri(this.mServer, path, "", null);
        }

        public Uri getSetDisplayNameUrl()
        {
            string path = this.mPathPrefix + "userDevice?securityKey={0}";
            path = string.Format(path, this.mSecureKey);
            return this.httpUri(this.mServer, path, "", null);
        }

        /// <summary>
        /// type=5 is fixed here whatever mDeviceType is.
        /// </summary>
        public Uri getEnterContactUrl()
        {
            string path = this.mPathPrefix + "buffet/contacts3?securityKey={0}&type={1}";
            path = string.Format(path, this.mSecureKey, "5");
            return this.httpUri(this.mServer, path, "", null);
        }

        /// <summary>
        /// Writes the whole query inline under /api/rest/v2, bypassing mPathPrefix. For userid 1001
        /// on a non-BRUCE device, the di value is 1001@DESK.
        /// </summary>
        public Uri getHandsUpUrl(string meetingId)
        {
            string path;
            string param;
            if (this.mDeviceType == VellaLix.Service.Types.WinDeviceType.BRUCE)
            {
                // The di value joins the user id with "@BRUCE" for BRUCE and "@DESK" otherwise.
                // BRUCE also adds deviceType=7. The hand-up, hand-down and mute builders share
                // this pattern.
                path = "/api/rest/v2/page/handup?meetingId={0}&di={1}@BRUCE&securityKey={2}&deviceType={3}";
                param = string.Format(path, new object[]
                {
                    meetingId,
                    this.userid,
                    this.mSecureKey,
                    "7"
                });
                return this.httpUri(this.mServer, param, "", null);
            }
            path = "/api/rest/v2/page/handup?meetingId={0}&di={1}@DESK&securityKey={2}";
            path = string.Format(path, meetingId, this.userid, this.mSecureKey);
            return this.httpUri(this.mServer, path, "", null);
        }

        public Uri getHandsDownUrl(string meetingId)
        {
            string path;
            string param;
            if (this.mDeviceType == VellaLix.Service.Types.WinDeviceType.BRUCE)
            {
                path = "/api/rest/v2/page/handdown?meetingId={0}&di={1}@BRUCE&securityKey={2}&deviceType={3}";
                param = string.Format(path, new object[]
                {
                    meetingId,
                    this.userid,
                    this.mSecureKey,
                    "7"
                });
                return this.httpUri(this.mServer, param, "", null);
            }
            path = "/api/rest/v2/page/handdown?meetingId={0}&di={1}@DESK&securityKey={2}";
            path = string.Format(path, meetingId, this.userid, this.mSecureKey);
            return this.httpUri(this.mServer, path, "", null);
        }

        public Uri getEndSpeakingUrl(string meetingId)
        {
            string path;
            string param;
            if (this.mDeviceType == VellaLix.Service.Types.WinDeviceType.BRUCE)
            {
                path = "/api/rest/v2/page/mute?meetingId={0}&di={1}@BRUCE&securityKey={2}&deviceType={3}";
                param = string.Format(path, new object[]
                {
                    meetingId,
                    this.userid,
                    this.mSecureKey,
                    "7"
                });
                return this.httpUri(this.mServer, param, "", null);
            }
            path = "/api/rest/v2/page/mute?meetingId={0}&di={1}@DESK&securityKey={2}";
            path = string.Format(path, meetingId, this.userid, this.mSecureKey);
            return this.httpUri(this.mServer, path, "", null);
        }

        /// <summary>
        /// This and the builders that follow spell out their paths literally instead of using
        /// mPathPrefix, so a change to that prefix does not reach them.
        /// </summary>
        public Uri getRecordAuthorUrl(string conferenceNo)
        {
            string path = "/api/rest/v3/en/recording/authorization?confNumber={0}&securityKey={1}";
            path = string.Format(path, conferenceNo, this.mSecureKey);
            return this.httpUri(this.mServer, path, "", null);
        }

        public Uri getChargeStorageUrl(string recordingUrl)
        {
            string path = "/api/rest/v3/en/charge/storage?recordingUrl={0}&securityKey={1}";
            path = string.Format(path, recordingUrl, this.mSecureKey);
            return this.httpUri(this.mServer, path, "", null);
        }

        public Uri getPasswordModifyUrl()
        {
            string path = "/api/rest/v3/en/password/";
            return this.httpUri(this.mServer, path, "", null);
        }

        /// <summary>
        /// Returns null when either argument is null or empty, so callers must handle null.
        /// Otherwise the action is always register.
        /// </summary>
        public Uri getVertifyVertificationCodeUrl(string phone, string vertificationCode)
        {
            if (phone != null && phone.Length > 0 && vertificationCode != null && vertificationCode.Length > 0)
            {
                string path = "/api/rest/v3/en/verificationCode?phone={0}&verificationCode={1}&action=register";
                path = string.Format(path, phone, vertificationCode);
                return this.httpUri(this.mServer, path, "", null);
            }
            return null;
        }

        /// <summary>
        /// Defaults to the register action; passing false selects resetpwd. Both send channel=sms.
        /// </summary>
        public Uri getVerificationCodeUrl(bool isRegister = true)
        {
            string path = "/api/rest/v3/en/verificationCode?action=resetpwd&channel=sms";
            if (isRegister)
            {
                path = "/api/rest/v3/en/verificationCode?action=register&channel=sms";
            }
            return this.httpUri(this.mServer, path, "", null);
        }

        public Uri getRegisterUrl()
        {
            string path = "/api/rest/v3/en/register";
            return this.httpUri(this.mServer, path, "", null);
        }

        public Uri getBindEmailUrl()
        {
            string path = "/api/rest/v3/en/email/bind?securityKey={0}";
            path = string.Format(path, this.mSecureKey);
            return this.httpUri(this.mServer, path, "", null);
        }

        /// <summary>
        /// type -1, or a null or empty string, yields null instead of a URI. type 2 with text x
        /// gives validate?type=2&amp;validate=x.
        /// </summary>
        public Uri getCheckRegisterFormatUrl(int type, string validataStr)
        {
            if (type != -1 && validataStr != null && validataStr.Length > 0)
            {
                string path = "/api/rest/v3/en/account/info/validate?type={0}&validate={1}";
                path = string.Format(path, type, validataStr);
                return this.httpUri(this.mServer, path, "", null);
            }
            return null;
        }

        public Uri getCloudMeetingModifyUrl(string id)
        {
            string path = "/api/rest/v3/en/cloudMeetingRooms/{0}?securityKey={1}";
            path = string.Format(path, id, this.mSecureKey);
            return this.httpUri(this.mServer, path, "", null);
        }

        public Uri getCheckWssTimeUrl()
        {
            string path = "/api/rest/crtt2";
            return this.httpUri(this.mServer, path, "", null);
        }

        /// <summary>
        /// Uses logServer with its own scheme, unlike getDebugLogUpload, which strips it. Returns
        /// null before configuration exists.
        /// </summary>
        public Uri getEventReportUrl()
        {
            if (this.mServerCofig == null)
            {
                return null;
            }
            return new Uri(this.mServerCofig.logServer + "/api/rest/v3/en/eventReport");
        }

        /// <summary>
        /// Returns null unless both the serial number and the model are non-empty.
        /// </summary>
        public Uri getScreenSaverUrl(string sn, string model)
        {
            if (sn != null && sn.Length > 0 && model != null && model.Length > 0)
            {
                string path = "/api/rest/v3/en/device/screensaver?sn={0}&model={1}";
                path = string.Format(path, sn, model);
                return this.httpUri(this.mServer, path, "", null);
            }
            return null;
        }
    }

    /// <summary>
    /// Both properties read IsProductionEnv on every access, so changing the flag at runtime
    /// changes later results, including the type= parameter built by RestUris.getVersion.
    /// </summary>
    public sealed class GlobalDefs
    {
        /// <summary>
        /// Defaults to false, which selects the non-production host and the adhoc upgrade channel.
        /// </summary>
        public static bool IsProductionEnv = false;

        public static string ServerHost
        {
            get
            {
                if (IsProductionEnv)
                {
                    return "cloud.videoconf.example";
                }
                return "dev.videoconf.example";
            }
        }

        public static string UpgradeType
        {
            get
            {
                if (IsProductionEnv)
                {
                    return "release";
                }
                return "adhoc";
            }
        }
    }

    /// <summary>
    /// ToString prints *** in place of the password; every other field, including account, is
    /// printed as stored.
    /// </summary>
    public class LoginRequest
    {
        public string account;
        public string password;
        public string deviceSn;
        public string deviceDisplayName;
        public int deviceType;
        public string model;
        public override string ToString()
        {
            return "LoginRequest [account=" + this.account + ", password=***, deviceSn=" + this.deviceSn + ", deviceDisplayName=" + this.deviceDisplayName + ", type=" + this.deviceType + ", model=" + this.model + "]";
        }
    }

    /// <summary>
    /// Fields are public with no initializers, so any left unassigned hold null, 0 or false.
    /// </summary>
    public class LoginResponse
    {
        public const long STATIC_ID = 1L;
        public long id;
        public UserProfile userProfile;
        public UserDevice userDevice;
        public string securityKey;
        public string resolution;
        public int frameRate;
        public string rxResolution;
        public int rxFrameRate;
        public string serverUrl;
        public string indentity;
        public string kickedOutPrompt;
        public string nemoNumber;
        public bool userInEnterprise;
    }

    public class LoginEPResponse
    {
        public string securityKey;
        public string sn;
        public string number;
        public long id;
        public string name;
    }

    /// <summary>
    /// Queries WMI once, in the constructor. If the query or any parse throws, the error is logged
    /// and the fields keep whatever was set so far, so when nothing was read CPU_Name stays unknown
    /// and the counts stay 0.
    /// </summary>
    public class CPUSpec
    {
        private static ILog log = LogManager.GetLogger(typeof(CPUSpec).Name);
        public string CPU_Name;
        public int CPU_MaxClockSpeed;
        public int CPU_NumberOfCores;
        public int CPU_NumberOfLogicalProcessors;

        public CPUSpec()
        {
            this.CPU_Name = "unknown";
            try
            {
                System.Management.SelectQuery selectQuery = new System.Management.SelectQuery("select Name,MaxClockSpeed,NumberOfCores,NumberOfLogicalProcessors from Win32_Processor  ");
                System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher(selectQuery);
                // With several Win32_Processor instances, such as two sockets, each pass
                // overwrites the fields, so the last processor's values remain and the counts are
                // not summed.
                foreach (System.Management.ManagementObject queryObj in searcher.Get())
                {
                    this.CPU_Name = queryObj.Properties["Name"].Value.ToString();
                    // Each value is parsed from its string form. A null property Value makes
                    // ToString throw, and the catch below logs that failure.
                    this.CPU_MaxClockSpeed = int.Parse(queryObj.Properties["MaxClockSpeed"].Value.ToString());
                    this.CPU_NumberOfCores = int.Parse(queryObj.Properties["NumberOfCores"].Value.ToString());
                    this.CPU_NumberOfLogicalProcessors = int.Parse(queryObj.Properties["NumberOfLogicalProcessors"].Value.ToString());
                }
            }
            catch (Exception e)
            {
                log.Error("Failed to get CPU spec:ex=" + e.ToString());
            }
        }
    }
}
