/*
 * Exposes the lookup culture on SR by forwarding to Keys_SR's shared static culture.
 */
using System.Globalization;
using System.Resources;

namespace Obsaro.FPGAProgrammer.LocalizedStrings {
    public partial class SR {
        public static CultureInfo Culture {
            get => Keys_SR.Culture;
            set => Keys_SR.Culture = value;
        }

    }
}
