/*
 * Client for an authorization service rooted at baseUrl. GetAcessCode POSTs the device serial
 * number and model type and returns a short code plus an access key. GetSecretKey GETs the secret
 * key for an access key, returning null while none is available or when the request fails with a
 * WebException. Each overload without a token makes a fresh WebRequestCancelationToken, and each
 * request is registered through Reset so that a Cancel from another thread can abort it.
 */
namespace CalvaVo.FieldSoftware.RouteReading.Presenter {
    using System;
    using System.IO;
    using System.Net;
    using CalvaVo.FieldSoftware.Native;
    using Newtonsoft.Json.Linq;

    public class BEACONDeviceAPI {
        private string baseUrl;

        public BEACONDeviceAPI(string baseUrl) {
            this.baseUrl = baseUrl;
        }

        public AccessKey GetAcessCode(string serialNumber) {
            return GetAcessCode(serialNumber, new WebRequestCancelationToken());
        }

        public AccessKey GetAcessCode(string serialNumber, WebRequestCancelationToken token) {
            var request = token.Reset(WebRequest.Create(this.baseUrl + "/v1/Authorization"));
            request.ContentType = "application/json";
            request.Method = "POST";
            var type = SafeNativeMethods.IsRanger3() ? "Ranger 3" : "Ranger X";
            // Doubled braces are literal braces in string.Format; for serial ABC on a Ranger X the
            // body is {"serialNumber": "ABC", "type": "Ranger X"}.
            string jsonPayload = string.Format("{{\"serialNumber\": \"{0}\", \"type\": \"{1}\"}}", serialNumber, type);
            request.ContentLength = jsonPayload.Length;
            using(var io = new StreamWriter(request.GetRequestStream())) {
                io.Write(jsonPayload);
            }

            AccessKey result = null;

            // Unlike GetSecretKey, nothing is caught here, so a failed or aborted request reaches
            // the caller as a WebException.
            using(var response = request.GetResponse()) {
                string responseText = new StreamReader(response.GetResponseStream()).ReadToEnd();
                JObject userObject = JObject.Parse(responseText);
                result = new AccessKey {
                    ShortCode = userObject["shortCode"].Value<string>(),
                    Value = userObject["accessKey"].Value<string>()
                };
            }
            return result;
        }

        public string GetSecretKey(string accessKey) {
            return GetSecretKey(accessKey, new WebRequestCancelationToken());
        }

        public string GetSecretKey(string accessKey, WebRequestCancelationToken token) {
            string url = string.Format("{0}/v1/Authorization?accessKey={1}", this.baseUrl, Uri.EscapeDataString(accessKey));
            var request = token.Reset(WebRequest.Create(url));
            request.ContentType = "application/json";
            request.Method = "GET";

            string secretKey = null;
            WebResponse response = null;

            try {
                response = request.GetResponse();
                var responseText = new StreamReader(response.GetResponseStream()).ReadToEnd();
                // An empty body yields null, as does a WebException; exceptions of any other type,
                // such as a JSON parse error, still propagate.
                if (!string.IsNullOrEmpty(responseText)) {
                    secretKey = JObject.Parse(responseText)["secretKey"].Value<string>();
                }
            }
            catch (WebException) {
            }
            finally {
                response.SafeDispose();
            }
            return secretKey;
        }
    }

    public class AccessKey {
        public string ShortCode { get; set; }
        public string Value { get; set; }
    }
}
