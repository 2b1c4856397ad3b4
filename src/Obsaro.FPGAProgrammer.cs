/*
 * Exposes one shared EnumLocalizer, built over an FPGA instance whose GetString looks each key up
 * in LocalizedStrings.SR.Keys_SR.
 */
using System.Windows.Forms;
using System.IO.Ports;
using Obsaro.Core;
using Obsaro.FPGAProgrammer;

namespace Obsaro.FPGAProgrammer
{
    public class FPGA: ILocalizedStringProvider
    {
        public static Obsaro.Core.EnumLocalizer Localizer
        {
            get
            {
                return s_oLocalizer;
            }
        }

        public string GetString(string sKey)
        {
            return LocalizedStrings.SR.Keys_SR.GetString(sKey);
        }

        private static EnumLocalizer s_oLocalizer = new EnumLocalizer(new FPGA());
    }
}
