/*
 * Maps key names to localized text through one ResourceManager bound to the SR.srt resources in
 * SR's assembly, resolved against a single shared culture. Each key constant's value is identical
 * to its own name, and the SR members pass one of these constants to GetString to get the
 * translated text back. The culture is static, so one assignment changes every later lookup made
 * through this class. It starts as null, which ResourceManager treats as the calling thread's
 * current UI culture. The formatting overload passes the looked-up text to string.Format, so
 * stored text with placeholders needs matching arguments.
 */
using System.Globalization;
using System.Resources;
using System.Text;

namespace Obsaro.FPGAProgrammer.LocalizedStrings {
    public partial class SR {
        /// <summary>
        /// Nested inside SR and internal, so only code in this assembly reaches it. Every SR
        /// property and method goes through this class.
        /// </summary>
        internal class Keys_SR {
            /// <summary>
            /// The resource entry must be named exactly as this value, because the lookup uses the
            /// string itself. Renaming the value without renaming the entry makes the lookup return
            /// null. This key and the other keys SR exposes as methods with a parameter go through
            /// the formatting overload, with one argument.
            /// </summary>
            public const string FPGAProg_BoardsNeedFPkgFile             = "FPGAProg_BoardsNeedFPkgFile"          ;
            public const string FPGAProg_BootStrappedToLoadPROM         = "FPGAProg_BootStrappedToLoadPROM"      ;
            public const string FPGAProg_btnConnect                     = "FPGAProg_btnConnect"                  ;
            public const string FPGAProg_btnLoadPackage                 = "FPGAProg_btnLoadPackage"              ;
            public const string FPGAProg_btnProgram                     = "FPGAProg_btnProgram"                  ;
            public const string FPGAProg_BusyFlagSet                    = "FPGAProg_BusyFlagSet"                 ;
            public const string FPGAProg_ChecksumMismatch               = "FPGAProg_ChecksumMismatch"            ;
            public const string FPGAProg_chkAdvancedOptions             = "FPGAProg_chkAdvancedOptions"          ;
            public const string FPGAProg_colFPGARev                     = "FPGAProg_colFPGARev"                  ;
            public const string FPGAProg_colName                        = "FPGAProg_colName"                     ;
            public const string FPGAProg_ColonSuccess                   = "FPGAProg_ColonSuccess"                ;
            public const string FPGAProg_colProgFilename                = "FPGAProg_colProgFilename"             ;
            public const string FPGAProg_CommProt                       = "FPGAProg_CommProt"                    ;
            public const string FPGAProg_CommTimeout                    = "FPGAProg_CommTimeout"                 ;
            public const string FPGAProg_CommToInst                     = "FPGAProg_CommToInst"                  ;
            public const string FPGAProg_ConfigFileError                = "FPGAProg_ConfigFileError"             ;
            public const string FPGAProg_ConnectInstFail                = "FPGAProg_ConnectInstFail"             ;
            public const string FPGAProg_Connection                     = "FPGAProg_Connection"                  ;
            public const string FPGAProg_Disconnect                     = "FPGAProg_Disconnect"                  ;
            public const string FPGAProg_DoesNotContainFPGAConfigFile   = "FPGAProg_DoesNotContainFPGAConfigFile";
            public const string FPGAProg_EraseFailed                    = "FPGAProg_EraseFailed"                 ;
            public const string FPGAProg_Erasing                        = "FPGAProg_Erasing"                     ;
            public const string FPGAProg_ErrErasingPROM                 = "FPGAProg_ErrErasingPROM"              ;
            public const string FPGAProg_Error                          = "FPGAProg_Error"                       ;
            public const string FPGAProg_ErrorFlagSet                   = "FPGAProg_ErrorFlagSet"                ;
            public const string FPGAProg_ErrorOccurred                  = "FPGAProg_ErrorOccurred"               ;
            public const string FPGAProg_ErrorWhileProgramming          = "FPGAProg_ErrorWhileProgramming"       ;
            public const string FPGAProg_ErrParsingSVF                  = "FPGAProg_ErrParsingSVF"               ;
            public const string FPGAProg_ErrProgrammingPROM             = "FPGAProg_ErrProgrammingPROM"          ;
            public const string FPGAProg_FileFilter                     = "FPGAProg_FileFilter"                  ;
            public const string FPGAProg_grpBoards                      = "FPGAProg_grpBoards"                   ;
            public const string FPGAProg_grpCommMethod                  = "FPGAProg_grpCommMethod"               ;
            public const string FPGAProg_grpProgOptions                 = "FPGAProg_grpProgOptions"              ;
            public const string FPGAProg_InstPowerCycled                = "FPGAProg_InstPowerCycled"             ;
            public const string FPGAProg_InvalidActionSequence          = "FPGAProg_InvalidActionSequence"       ;
            public const string FPGAProg_InvalidOpcode                  = "FPGAProg_InvalidOpcode"               ;
            public const string FPGAProg_IPAddress                      = "FPGAProg_IPAddress"                   ;
            public const string FPGAProg_JEDECFileError                 = "FPGAProg_JEDECFileError"              ;
            public const string FPGAProg_MCSFileError                   = "FPGAProg_MCSFileError"                ;
            public const string FPGAProg_MCSFileHasNonContiguousData    = "FPGAProg_MCSFileHasNonContiguousData" ;
            public const string FPGAProg_NA                             = "FPGAProg_NA"                          ;
            public const string FPGAProg_NoConfigurationFile            = "FPGAProg_NoConfigurationFile"         ;
            public const string FPGAProg_NoFileSelected                 = "FPGAProg_NoFileSelected"              ;
            public const string FPGAProg_NoFPGAFieldUpdatingCpuBoard    = "FPGAProg_NoFPGAFieldUpdatingCpuBoard" ;
            public const string FPGAProg_NoFPGAFieldUpdatingFirmware    = "FPGAProg_NoFPGAFieldUpdatingFirmware" ;
            public const string FPGAProg_NotAFPGAFile                   = "FPGAProg_NotAFPGAFile"                ;
            public const string FPGAProg_NoUpdates                      = "FPGAProg_NoUpdates"                   ;
            public const string FPGAProg_OperationInterrupted           = "FPGAProg_OperationInterrupted"        ;
            public const string FPGAProg_OperationSuccessful            = "FPGAProg_OperationSuccessful"         ;
            public const string FPGAProg_ProcessInterrupt               = "FPGAProg_ProcessInterrupt"            ;
            public const string FPGAProg_Program                        = "FPGAProg_Program"                     ;
            public const string FPGAProg_Programming                    = "FPGAProg_Programming"                 ;
            public const string FPGAProg_ProgrammingMsg                 = "FPGAProg_ProgrammingMsg"              ;
            public const string FPGAProg_ProgrammingPlusBoardName       = "FPGAProg_ProgrammingPlusBoardName"    ;
            public const string FPGAProg_ProgrammingStatus              = "FPGAProg_ProgrammingStatus"           ;
            public const string FPGAProg_rbEthernet                     = "FPGAProg_rbEthernet"                  ;
            public const string FPGAProg_rbSerial                       = "FPGAProg_rbSerial"                    ;
            public const string FPGAProg_Reboot                         = "FPGAProg_Reboot"                      ;
            public const string FPGAProg_Resetting                      = "FPGAProg_Resetting"                   ;
            public const string FPGAProg_Scanning                       = "FPGAProg_Scanning"                    ;
            public const string FPGAProg_Select                         = "FPGAProg_Select"                      ;
            public const string FPGAProg_SelectEllipse                  = "FPGAProg_SelectEllipse"               ;
            public const string FPGAProg_SerialPortWarning              = "FPGAProg_SerialPortWarning"           ;
            public const string FPGAProg_Success                        = "FPGAProg_Success"                     ;
            public const string FPGAProg_SystemUpdated                  = "FPGAProg_SystemUpdated"               ;
            public const string FPGAProg_TakesALongTime                 = "FPGAProg_TakesALongTime"              ;
            public const string FPGAProg_TDOResponseDontMatch           = "FPGAProg_TDOResponseDontMatch"        ;
            public const string FPGAProg_TimedOut                       = "FPGAProg_TimedOut"                    ;
            public const string FPGAProg_Title                          = "FPGAProg_Title"                       ;
            public const string FPGAProg_UnableToGetToState             = "FPGAProg_UnableToGetToState"          ;
            public const string FPGAProg_UnhandledSVFDirective          = "FPGAProg_UnhandledSVFDirective"       ;
            public const string FPGAProg_Waiting                        = "FPGAProg_Waiting"                     ;
            public const string FPGAProg_Warning                        = "FPGAProg_Warning"                     ;
            public const string FPGAProg_WriteFailed                    = "FPGAProg_WriteFailed"                 ;
            #region Static
            /// <summary>
            /// Backs SR.Culture as well, so setting either one changes the same static value.
            /// Nothing checks the assigned value; assigning null goes back to following the
            /// thread's UI culture.
            /// </summary>
            public static CultureInfo Culture {
                get => _culture;
                set => _culture = value;
            }
            /// <summary>
            /// The base name must match the manifest name of the embedded resources, or lookups
            /// throw MissingManifestResourceException. Taking the assembly from typeof(SR) ties the
            /// lookup to the assembly that holds SR, whichever code makes the call. The manager
            /// searches satellite assemblies for specific cultures, then falls back to the neutral
            /// resources.
            /// </summary>
            public static ResourceManager resourceManager = new ResourceManager("Obsaro.FPGAProgrammer.LocalizedStrings.SR.srt",typeof(SR).Assembly);
            /// <summary>
            /// Resolution walks the culture chain. For example, with _culture null and a UI culture
            /// of fr-FR, the manager tries fr-FR, then fr, then the neutral set. It returns the
            /// first match, or null if no set holds the key.
            /// </summary>
            public static string GetString(string key) {
                return resourceManager.GetString(key,_culture);
            }
            /// <summary>
            /// The looked-up text is the format string and args fill its placeholders. For example,
            /// if the stored text were "{0} failed" and args held "PROM", the result would be "PROM
            /// failed". Extra arguments are ignored. A placeholder index at or beyond the argument
            /// count throws FormatException. A key with no entry gives a null format string, and
            /// string.Format then throws ArgumentNullException.
            /// </summary>
            public static string GetString(string key, params object[] args) {
                return string.Format(resourceManager.GetString(key,_culture),args);
            }
            #endregion
            #region Instance
            /// <summary>
            /// Null until Culture is set. While it is null, each lookup follows the current
            /// thread's UI culture at the moment of the call, not the culture in effect at startup.
            /// </summary>
            static CultureInfo _culture = null;
            #endregion
        }
    }
}
