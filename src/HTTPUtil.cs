/*
 * Checks whether a BestHTTP request finished with a 2xx or 3xx response. It also builds an error
 * string from a response, or returns a fixed connection-failure text when there is no response.
 */
using BestHTTP;

public class HTTPUtil
{
    public static bool StatusCheck(HTTPRequest req, HTTPResponse res)
    {
        if (req.State != HTTPRequestStates.Finished)
        {
            return false;
        }
        if (res == null)
        {
            return false;
        }
        // For example, 302 counts as success and 404 does not.
        if (res.StatusCode >= 200 && res.StatusCode < 400)
        {
            return true;
        }
        return false;
    }

    public static string GetErrorMessage(HTTPResponse res)
    {
        if (res != null)
            return "res code=[" + res.StatusCode + "] " + res.DataAsText;
        return " HTTP接続失敗 ";
    }

}
