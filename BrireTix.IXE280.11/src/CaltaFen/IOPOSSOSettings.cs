/*
 * Settings contract the OPOS setup layer calls on a service object: create the device's registry
 * entry under HKLM\Software\OLEForRetail\ServiceOPOS\<class>\<PhysicalName>, report that it
 * changed, and remove it.
 */
using System.Runtime.InteropServices;

namespace CaltaFen
{
    [ComVisible(true)]
    public interface IOPOSSOSettings
    {
        void CreateRegistry(string PhysicalName, string ModelName, int Version);
        void RegistryChanged(string PhysicalName);
        void RemoveRegistry(string PhysicalName);
    }
}
