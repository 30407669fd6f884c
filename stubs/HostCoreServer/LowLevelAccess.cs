// Stand-in for the maker's torneTec.HostCoreServer.DeviceListProvider.LowLevelAccess (not served by any registry): only what CoreAdapter calls.
using System;
using System.Collections.Generic;
using System.Net;

namespace torneTec.HostCoreServer.DeviceListProvider.LowLevelAccess
{
    public enum HWGeneration
    {
        G32
    }

    public sealed class HWConnection
    {
        public HWConnection(HWGeneration generation, IntPtr lowLevelHandle)
        {
            this.Generation = generation;
            this.LowLevelHandle = lowLevelHandle;
        }

        public HWGeneration Generation { get; }

        public IntPtr LowLevelHandle { get; }

        public uint SerialNumber { get; internal set; }

        public IPAddress Address { get; internal set; }
    }

    public sealed class HWCommunication
    {
        private readonly List<HWConnection> connections = new List<HWConnection>();
        private int lastHandle;

        public IList<HWConnection> Connections
        {
            get { lock (this.connections) { return this.connections.ToArray(); } }
        }

        public HWConnection CreateHWConnection(HWGeneration generation, uint serialNumber, IPAddress address)
        {
            lock (this.connections)
            {
                var connection = new HWConnection(generation, new IntPtr(++this.lastHandle)) { SerialNumber = serialNumber, Address = address };
                this.connections.Add(connection);
                return connection;
            }
        }

        public void DeleteHWConnection(HWConnection connection)
        {
            lock (this.connections)
            {
                this.connections.RemoveAll(c => c.LowLevelHandle == connection.LowLevelHandle);
            }
        }
    }

    public static class HWOperator
    {
        public static readonly HWCommunication Communication = new HWCommunication();
    }
}
