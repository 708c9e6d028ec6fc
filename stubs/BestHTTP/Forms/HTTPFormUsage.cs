// Replacement for BestHTTP's BestHTTP.Forms.HTTPFormUsage: how AddField's fields are sent. The
// stand-in HTTPRequest sends them URL-encoded in either case.
namespace BestHTTP.Forms
{
    public enum HTTPFormUsage
    {
        Automatic,
        UrlEncoded
    }
}
