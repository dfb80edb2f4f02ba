// Stand-in for RhinoCommon (part of the Rhino 3D host), not the real library: host utilities.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Rhino.Runtime
{
    public static class HostUtils
    {
        /// <summary>An id of this computer: the same on every run on the same machine.</summary>
        public static Guid DeviceId
        {
            get
            {
                using (var md5 = MD5.Create())
                    return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName)));
            }
        }
    }
}
