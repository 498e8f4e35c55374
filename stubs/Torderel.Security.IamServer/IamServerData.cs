/*
 * Stand-in for the IAM server's store: the data file IamServer.data.xml beside the program, whose
 * sections seed the stand-in services.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace Torderel.Security.IamServer
{
    internal static class IamServerData
    {
        internal static XElement Section(string name)
        {
            return XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IamServer.data.xml")).Root.Element(name);
        }
    }
}
