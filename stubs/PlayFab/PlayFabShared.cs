// Stand-in for the PlayFab SDK's settings and error types (the PlayFab SDK is not here): PlayFabSettings.TitleId is only a setting.
using System.Collections.Generic;
using System.Linq;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId;
    }

    // The codes the game names, and those the stand-in server answers with.
    public enum PlayFabErrorCode
    {
        ServiceUnavailable,
        AccountBanned,
        AccountNotFound,
        NotAuthenticated,
        InvalidFacebookToken,
        InvalidReceipt,
        InsufficientFunds,
        InvalidParams
    }

    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;

        public string GenerateErrorReport()
        {
            string report = Error + ": " + ErrorMessage;
            if (ErrorDetails != null)
                report += string.Concat(ErrorDetails.Select(d => "\n" + d.Key + ": " + string.Join(", ", d.Value)));
            return report;
        }
    }
}
