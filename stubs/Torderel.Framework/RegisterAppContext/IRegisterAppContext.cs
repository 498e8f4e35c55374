/*
 * Stand-in for the host's app-context registration (the messaging service's plug-in
 * Torderel.CC.RegisterAppContext): a page registers its app context; disposing ends it.
 */
using System;

namespace Torderel.Framework.RegisterAppContext
{
    public interface IRegisterAppContext
    {
        IDisposable Register(string appId, string version);
    }
}
