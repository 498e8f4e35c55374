/*
 * Writes messages or exceptions at a chosen trace level.
 */
namespace Torderel.Security.Registration.Implementation
{
  using System;
  using Torderel.Framework.Diagnostics;

  public interface ITracer
  {
    void Trace(Level level, string message);

    void Trace(Level level, Exception exception);
  }
}
