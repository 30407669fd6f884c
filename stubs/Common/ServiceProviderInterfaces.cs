// Stand-in for the maker's torneTec.Common.ServiceProviderInterfaces (not served by any registry): only what
// CoreAdapter calls. The interfaces are implemented by the host.
namespace torneTec.Common.ServiceProviderInterfaces
{
    using System;
    using System.Collections.Generic;

    public interface ISpServiceProvider
    {
        object GetService(Guid serviceId);
    }

    // Services the host registers, handed out by type.
    public static class ServiceProviderAccess
    {
        private static readonly Dictionary<Type, object> s_Services = new Dictionary<Type, object>();

        public static void Register<T>(T service) where T : class
        {
            lock (s_Services)
            {
                s_Services[typeof(T)] = service;
            }
        }

        public static T GetType<T>() where T : class
        {
            lock (s_Services)
            {
                object service;
                return s_Services.TryGetValue(typeof(T), out service) ? (T)service : null;
            }
        }
    }

    public enum GlobalState
    {
        ioCircuitReady,
        eMeasurementState,
    }

    // A COM service: the host hands it out by this GUID (Mono gives types without one Guid.Empty).
    [System.Runtime.InteropServices.Guid("8e766fe0-cd7a-4e33-9fba-93aa065b3112")]
    public interface IGlobalStateProvider
    {
        void GetGlobalState(GlobalState state, out int value);
    }

    public interface ITraybarProvider
    {
        void ShowTrayNotification(string title, string text);
    }

    public interface ISimpleProgressProvider
    {
        void StartNewGlobalProgress(string title, string description);

        void ChangeDescription(string description);

        void Progress(int progress);

        void CloseProgressbar();
    }
}
