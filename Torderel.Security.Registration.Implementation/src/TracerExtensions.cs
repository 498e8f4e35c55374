/*
 * Adds helpers that write method entry and exit at Verbose and turn an HTTP reply into a
 * three-line trace message. The message gives the status, the request ID, the request URI and the
 * Registration-Error header. Null replies and replies without a request are reported instead of
 * throwing.
 */
namespace Torderel.Security.Registration.Implementation
{
  using System.Linq;
  using System.Net.Http;
  using Torderel.Framework.Diagnostics;
  using System.Runtime.CompilerServices;

  internal static class TracerExtensions
  {
    /// <summary>
    /// The compiler fills methodName with the caller's name, so a call from Register writes "Begin
    /// of method: Register".
    /// </summary>
    internal static void TraceMethodBegin(this ITracer tracer, [CallerMemberName] string methodName = "")
    {
      tracer.Trace(Level.Verbose, $"Begin of method: {methodName}");
    }

    internal static void TraceMethodEnd(this ITracer tracer, [CallerMemberName] string methodName = "")
    {
      tracer.Trace(Level.Verbose, $"End of method: {methodName}");
    }

    internal static void TraceHttpResponseMessage(this ITracer tracer, Level level,
      HttpResponseMessage httpResponseMessage)
    {
      var message = null as string;

      // A null reply or a missing request is checked first because the branch below reads
      // RequestMessage.RequestUri.
      if (httpResponseMessage == null)
      {
        message = $"RestCall to RZ was cancelled with an exception without response.{System.Environment.NewLine}";
      }
      else if (httpResponseMessage.RequestMessage == null)
      {
        message = $"RestCall to RZ was cancelled with response without a request message.{System.Environment.NewLine}";
      }
      else
      {
        var requestId = "<unknown>";
        var registrationError = "<empty>";

        // Contains is checked first because GetValues throws when a header is absent; if the
        // header is missing, the placeholder text stays.
        if (httpResponseMessage.Headers.Contains("Registration-Error"))
        {
          registrationError = httpResponseMessage.Headers.GetValues("Registration-Error").FirstOrDefault();
        }

        if (httpResponseMessage.Headers.Contains("X-Vcap-Request-Id"))
        {
          requestId = httpResponseMessage.Headers.GetValues("X-Vcap-Request-Id").FirstOrDefault();
        }

        // For example: "StatusCode: <BadRequest>, RequestId: <abc>", then "Uri: <…>", then
        // "Registration-Error: <…>".
        message = $"RestCall ins RZ - StatusCode: <{httpResponseMessage.StatusCode}>, RequestId: <{requestId}> {System.Environment.NewLine}";
        message += $"Uri: <{httpResponseMessage.RequestMessage.RequestUri}> {System.Environment.NewLine}";
        message += $"{"Registration-Error"}: <{registrationError}>";
      }

      tracer.Trace(level, message);
    }
  }
}
