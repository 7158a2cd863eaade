using System;

#if FW_SERVER
namespace Net.Server
#else
namespace bririlin.unity.util
#endif
{
    /// <summary>
    /// Exception for 'SafetyNet'
    /// </summary>
    public class SafetyNetException : BririlinException
    {
        public enum ErrorCode
        {
            Error = 100,
            ErrorCommunication,
            ErrorCheckEnabledCommunication,
            ErrorGooglePlayServicesCommunication,
            ErrorGetNonceCommunication,
            ErrorSafetyNetCommunication,
            ErrorJwsValidationCommunication,
            ErrorCheckEnabledPackageNameUndefined,

            ActionNotSupported = 110,
            PostJwsNone = 120,
            AppliVersion = 130,
            PackageName = 140,

            PackageNameDefinition = 150,
            AppliVersionDefinition = 160,
            InvalidNonce = 170,
            InvalidTimestamp = 180,
            InvalidPackageName = 190,
            InvalidApkCertificateDigest = 200,
            InvalidApkDigest = 210,
            InvalidCtsProfileMatchIsFalse = 220,
            InvalidBasicIntegrityIsFalse = 230,
            PidDefinition = 240,
        }

        private ErrorCode errorCode_;

        public ErrorCode Error { get; private set; }

        public SafetyNetException(ErrorCode errorCode, string message = "", Exception exception = null)
            : base(message, string.Empty, exception)
        {
            Error = errorCode;
            switch (errorCode)
            {
                case ErrorCode.InvalidBasicIntegrityIsFalse:
                case ErrorCode.InvalidCtsProfileMatchIsFalse:
                case ErrorCode.InvalidApkDigest:
                case ErrorCode.InvalidApkCertificateDigest:
                case ErrorCode.InvalidPackageName:
                case ErrorCode.InvalidTimestamp:
                case ErrorCode.ErrorCheckEnabledPackageNameUndefined:
                    displayMessage_ = "ストアから再ダウンロードをお願いします。";
                    break;

                case ErrorCode.InvalidNonce:
                default:
                    displayMessage_ = "電波状況と端末時刻<br>を確認して下さい。";
                    break;
            }
            displayMessage_ = bririlin.unity.util.Language.LT(displayMessage_) + "<br>(" + (int)errorCode + ")<br>" + message;
        }

        public override string ToString()
        {
            if (InnerException != null)
            {
                return InnerException.ToString();
            }
            return base.ToString();
        }
    }
}
