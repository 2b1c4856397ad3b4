namespace Obsaro.FPGAProgrammer
{
    public static class FPGAConstants
    {
        /// <summary>
        /// Extension of FPGA update packages: a zip holding manifest.xml and the images.
        /// </summary>
        public const string FPGAFileExtension = ".fpkg";
    }
}
