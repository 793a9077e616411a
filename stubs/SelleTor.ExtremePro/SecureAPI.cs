// Stands in for the maker's drive library (and the drives behind it): works on simulated
// hardware in the folder named by SELLETOR_HOST (layout in SimHost.cs).
using SelleTor.ExtremePro;

namespace SecureAPI
{
    // Self-encrypting-drive (TCG) queries by port, from the drive's sed and sed_activated fields.
    public static class SecureDrives
    {
        public static bool IsSelfEncrypting(int portId)
        {
            KeyFile d = portId < 0 ? null : SimHost.drive(portId);
            return d != null && d.flag("sed");
        }

        // True when the drive's encryption is switched on (locking enabled).
        public static bool IsActivated(int portId)
        {
            KeyFile d = portId < 0 ? null : SimHost.drive(portId);
            return d != null && d.flag("sed") && d.flag("sed_activated");
        }
    }
}
