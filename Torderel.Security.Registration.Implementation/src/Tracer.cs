/*
 * Forwards trace calls to the framework's static tracer under one fixed category and picks the
 * matching method for each level. Off drops the entry. Any other value, such as an integer cast to
 * Level, throws ArgumentOutOfRangeException.
 */
namespace Torderel.Security.Registration.Implementation
{
  using System;
  using Torderel.Framework.Diagnostics;
  using Torderel.Framework.PlugInModel;

  using TorderelTracer = Torderel.Framework.Diagnostics.Tracer;

  [Service(typeof(ITracer))]
  public sealed class Tracer : ITracer
  {
    /// <summary>
    /// Every entry from this assembly is grouped under this category.
    /// </summary>
    private const string Category = "Torderel.Security.Registration.Implementation";

    public void Trace(Level level, string message)
    {
      switch (level)
      {
        case Level.Critical:
          TorderelTracer.Critical(Category, message);
          break;
        case Level.Error:
          TorderelTracer.Error(Category, message);
          break;
        case Level.Warning:
          TorderelTracer.Warning(Category, message);
          break;
        case Level.Information:
          TorderelTracer.Information(Category, message);
          break;
        case Level.Verbose:
          TorderelTracer.Verbose(Category, message);
          break;
        case Level.Off:
          break;
        default:
          throw new ArgumentOutOfRangeException(nameof(level), level, null);
      }
    }

    /// <summary>
    /// This overload mirrors the message overload but passes the exception object to the
    /// framework's exception methods.
    /// </summary>
    public void Trace(Level level, Exception exception)
    {
      switch (level)
      {
        case Level.Critical:
          TorderelTracer.CriticalException(Category, exception);
          break;
        case Level.Error:
          TorderelTracer.ErrorException(Category, exception);
          break;
        case Level.Warning:
          TorderelTracer.WarningException(Category, exception);
          break;
        case Level.Information:
          TorderelTracer.InformationException(Category, exception);
          break;
        case Level.Verbose:
          TorderelTracer.VerboseException(Category, exception);
          break;
        case Level.Off:
          break;
        default:
          throw new ArgumentOutOfRangeException(nameof(level), level, null);
      }
    }
  }
}
