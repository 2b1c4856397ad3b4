using System.IO.Ports;

namespace Obsaro.Core
{
    /// <summary>
    /// Gives a localized string for a resource key.
    /// </summary>
    public interface ILocalizedStringProvider
    {
        string GetString(string sKey);
    }

    /// <summary>
    /// Shared localizer that looks keys up through one string provider.
    /// </summary>
    public class EnumLocalizer
    {
        private ILocalizedStringProvider m_oProvider;

        public EnumLocalizer(ILocalizedStringProvider oProvider)
        {
            m_oProvider = oProvider;
        }

        public string GetString(string sKey)
        {
            return m_oProvider.GetString(sKey);
        }
    }

    public static class SerialPortHelper
    {
        /// <summary>
        /// Serial ports present on this machine.
        /// </summary>
        public static string[] GetPortNames()
        {
            return SerialPort.GetPortNames();
        }
    }
}
