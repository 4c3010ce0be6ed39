using System;
using System.Linq;

namespace Melrivik.Helper {
    /// <summary>
    /// Represents results from web functions
    /// </summary>
    public class WebResult {

        /// <summary>
        /// Response code from web request
        /// </summary>
        public enum ResultCode {
            /// <summary>
            /// Code is unknown (probably of a request)
            /// </summary>
            Unknown,

            /// <summary>
            /// The operation succeeded
            /// </summary>
            Success,

            /// <summary>
            /// The user must verify their email address
            /// </summary>
            Verify,

            /// <summary>
            /// The user's account is blocked
            /// </summary>
            Block,

            /// <summary>
            /// There was a generic server error
            /// </summary>
            Error
        }

        /// <summary>
        /// Gets or sets the result code of the web request
        /// </summary>
        public ResultCode Code { get; set; }

        /// <summary>
        /// Gets or sets the text data of the reply
        /// </summary>
        public string Data { get; set; } = string.Empty;


        /// <summary>
        /// Instantiates the WebResult
        /// </summary>
        public WebResult() {

        }

        /// <summary>
        /// Parses the raw server response text for the ResultCode and data
        /// </summary>
        /// <param name="responseText">A string returned from the http server</param>
        public void ParseReponseString(string responseText) {
            try {
                string codeString;
                // The expected format is "CODE:data", split at the first colon only, so data may
                // contain colons. For example, "OK:a:b" gives code "OK" and Data "a:b".
                if (responseText.Contains(":")) {
                    codeString = responseText.Substring(0, responseText.IndexOf(":"));
                    Data = responseText.Substring(codeString.Length + 1);
                }
                else {
                    // A reply with no colon is treated as a bare code with no data.
                    codeString = responseText;
                    Data = string.Empty;
                }

                // An unrecognised code leaves Code unchanged: Unknown on a new instance, or the
                // previous result when the object is reused.
                SetCodeFromString(codeString);
            }
            catch {
                // Any exception, such as from a null response, is reported as a server error with
                // no data.
                Code = ResultCode.Error;
                Data = string.Empty;
            }
        }

        /// <summary>
        /// Sets the result code based off the code text returned by the server
        /// </summary>
        /// <param name="responseText">The text of a web response</param>
        public void SetCodeFromString(string responseText) {
            // Matching is exact and case-sensitive. Text other than these four values changes
            // nothing.
            switch (responseText) {
                case "OK":
                    Code = ResultCode.Success;
                    break;
                case "VERIFY":
                    Code = ResultCode.Verify;
                    break;
                case "BLOCK":
                    Code = ResultCode.Block;
                    break;
                case "ERROR":
                    Code = ResultCode.Error;
                    break;
            }
        }

    }
}
