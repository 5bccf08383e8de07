using Hammock;


/// <summary>
///     Extension methods for <see cref="RestResponse" />.
/// </summary>
public static class RestResponseExt
{
    /// <summary>
    ///     A cloning method to convert <see cref="RestResponseBase" /> to <see cref="RestResponse" />
    /// </summary>
    /// <param name="target"><see cref="RestResponse" /></param>
    /// <param name="source"><see cref="RestResponseBase" /></param>
    /// <returns>Converted <see cref="RestResponse" />.</returns>
    public static RestResponse Clone(this RestResponse target, RestResponseBase source)
    {
        // target only serves as the extension receiver and is left unchanged. Callers must use the
        // returned response.
        var response = new RestResponse();
        response.Cookies = source.Cookies;
        response.ContentType = source.ContentType;
        response.Headers = source.Headers;
        response.InnerResponse = source.InnerResponse;
        response.InnerException = source.InnerException;
        response.Tag = source.Tag;
        response.RequestDate = source.RequestDate;
        response.RequestKeptAlive = source.RequestKeptAlive;
        response.RequestMethod = source.RequestMethod;
        response.RequestUri = source.RequestUri;
        response.ResponseDate = source.ResponseDate;
        response.ResponseUri = source.ResponseUri;
        response.SkippedDueToRateLimitingRule = source.SkippedDueToRateLimitingRule;
        // Content is not assigned, so the returned response has no body from source unless the
        // caller sets one.
        response.StatusCode = source.StatusCode;
        response.StatusDescription = source.StatusDescription;
        response.IsMock = source.IsMock;
        response.TimedOut = source.TimedOut;
        response.TimesTried = source.TimesTried;

        return response;
    }
}
