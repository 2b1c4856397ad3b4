namespace Obsaro.FPGAProgrammer.LocalizedStrings {
    public partial class SR {
        
        public SR() {
        }
        
        public static string FPGAProg_BoardsNeedFPkgFile(string sErrBoards) {
            return Keys_SR.GetString(Keys_SR.FPGAProg_BoardsNeedFPkgFile, sErrBoards);
        }
        
        public static string FPGAProg_BootStrappedToLoadPROM {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_BootStrappedToLoadPROM);
            }
        }
        
        public static string FPGAProg_btnConnect {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_btnConnect);
            }
        }
        
        public static string FPGAProg_btnLoadPackage {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_btnLoadPackage);
            }
        }
        
        public static string FPGAProg_btnProgram {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_btnProgram);
            }
        }
        
        public static string FPGAProg_BusyFlagSet {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_BusyFlagSet);
            }
        }
        
        public static string FPGAProg_ChecksumMismatch {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_ChecksumMismatch);
            }
        }
        
        public static string FPGAProg_chkAdvancedOptions {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_chkAdvancedOptions);
            }
        }
        
        public static string FPGAProg_colFPGARev {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_colFPGARev);
            }
        }
        
        public static string FPGAProg_colName {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_colName);
            }
        }
        
        public static string FPGAProg_ColonSuccess {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_ColonSuccess);
            }
        }
        
        public static string FPGAProg_colProgFilename {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_colProgFilename);
            }
        }
        
        public static string FPGAProg_CommProt {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_CommProt);
            }
        }
        
        public static string FPGAProg_CommTimeout {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_CommTimeout);
            }
        }
        
        public static string FPGAProg_CommToInst {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_CommToInst);
            }
        }
        
        public static string FPGAProg_ConfigFileError {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_ConfigFileError);
            }
        }
        
        public static string FPGAProg_ConnectInstFail {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_ConnectInstFail);
            }
        }
        
        public static string FPGAProg_Connection {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_Connection);
            }
        }
        
        public static string FPGAProg_Disconnect {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_Disconnect);
            }
        }
        
        public static string FPGAProg_DoesNotContainFPGAConfigFile {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_DoesNotContainFPGAConfigFile);
            }
        }
        
        public static string FPGAProg_EraseFailed {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_EraseFailed);
            }
        }
        
        public static string FPGAProg_Erasing {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_Erasing);
            }
        }
        
        public static string FPGAProg_ErrErasingPROM {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_ErrErasingPROM);
            }
        }
        
        public static string FPGAProg_Error {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_Error);
            }
        }
        
        public static string FPGAProg_ErrorFlagSet {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_ErrorFlagSet);
            }
        }
        
        public static string FPGAProg_ErrorOccurred(string sError) {
            return Keys_SR.GetString(Keys_SR.FPGAProg_ErrorOccurred, sError);
        }
        
        public static string FPGAProg_ErrorWhileProgramming {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_ErrorWhileProgramming);
            }
        }
        
        public static string FPGAProg_ErrParsingSVF {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_ErrParsingSVF);
            }
        }
        
        public static string FPGAProg_ErrProgrammingPROM {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_ErrProgrammingPROM);
            }
        }
        
        public static string FPGAProg_FileFilter {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_FileFilter);
            }
        }
        
        public static string FPGAProg_grpBoards {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_grpBoards);
            }
        }
        
        public static string FPGAProg_grpCommMethod {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_grpCommMethod);
            }
        }
        
        public static string FPGAProg_grpProgOptions {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_grpProgOptions);
            }
        }
        
        public static string FPGAProg_InstPowerCycled {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_InstPowerCycled);
            }
        }
        
        public static string FPGAProg_InvalidActionSequence {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_InvalidActionSequence);
            }
        }
        
        public static string FPGAProg_InvalidOpcode {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_InvalidOpcode);
            }
        }
        
        public static string FPGAProg_IPAddress {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_IPAddress);
            }
        }
        
        public static string FPGAProg_JEDECFileError {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_JEDECFileError);
            }
        }
        
        public static string FPGAProg_MCSFileError {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_MCSFileError);
            }
        }
        
        public static string FPGAProg_MCSFileHasNonContiguousData {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_MCSFileHasNonContiguousData);
            }
        }
        
        public static string FPGAProg_NA {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_NA);
            }
        }
        
        public static string FPGAProg_NoConfigurationFile {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_NoConfigurationFile);
            }
        }
        
        public static string FPGAProg_NoFileSelected {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_NoFileSelected);
            }
        }
        
        public static string FPGAProg_NoFPGAFieldUpdatingCpuBoard {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_NoFPGAFieldUpdatingCpuBoard);
            }
        }
        
        public static string FPGAProg_NoFPGAFieldUpdatingFirmware {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_NoFPGAFieldUpdatingFirmware);
            }
        }
        
        public static string FPGAProg_NotAFPGAFile(string s) {
            return Keys_SR.GetString(Keys_SR.FPGAProg_NotAFPGAFile, s);
        }
        
        public static string FPGAProg_NoUpdates {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_NoUpdates);
            }
        }
        
        public static string FPGAProg_OperationInterrupted {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_OperationInterrupted);
            }
        }
        
        public static string FPGAProg_OperationSuccessful {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_OperationSuccessful);
            }
        }
        
        public static string FPGAProg_ProcessInterrupt {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_ProcessInterrupt);
            }
        }
        
        public static string FPGAProg_Program {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_Program);
            }
        }
        
        public static string FPGAProg_Programming {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_Programming);
            }
        }
        
        public static string FPGAProg_ProgrammingMsg {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_ProgrammingMsg);
            }
        }
        
        public static string FPGAProg_ProgrammingPlusBoardName(string sProgBoard) {
            return Keys_SR.GetString(Keys_SR.FPGAProg_ProgrammingPlusBoardName, sProgBoard);
        }
        
        public static string FPGAProg_ProgrammingStatus {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_ProgrammingStatus);
            }
        }
        
        public static string FPGAProg_rbEthernet {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_rbEthernet);
            }
        }
        
        public static string FPGAProg_rbSerial {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_rbSerial);
            }
        }
        
        public static string FPGAProg_Reboot {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_Reboot);
            }
        }
        
        public static string FPGAProg_Resetting {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_Resetting);
            }
        }
        
        public static string FPGAProg_Scanning {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_Scanning);
            }
        }
        
        public static string FPGAProg_Select {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_Select);
            }
        }
        
        public static string FPGAProg_SelectEllipse {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_SelectEllipse);
            }
        }
        
        public static string FPGAProg_SerialPortWarning {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_SerialPortWarning);
            }
        }
        
        public static string FPGAProg_Success {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_Success);
            }
        }
        
        public static string FPGAProg_SystemUpdated {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_SystemUpdated);
            }
        }
        
        public static string FPGAProg_TakesALongTime {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_TakesALongTime);
            }
        }
        
        public static string FPGAProg_TDOResponseDontMatch {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_TDOResponseDontMatch);
            }
        }
        
        public static string FPGAProg_TimedOut {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_TimedOut);
            }
        }
        
        public static string FPGAProg_Title {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_Title);
            }
        }
        
        public static string FPGAProg_UnableToGetToState(string s) {
            return Keys_SR.GetString(Keys_SR.FPGAProg_UnableToGetToState, s);
        }
        
        public static string FPGAProg_UnhandledSVFDirective(string s) {
            return Keys_SR.GetString(Keys_SR.FPGAProg_UnhandledSVFDirective, s);
        }
        
        public static string FPGAProg_Waiting {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_Waiting);
            }
        }
        
        public static string FPGAProg_Warning {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_Warning);
            }
        }
        
        public static string FPGAProg_WriteFailed {
            get {
                return Keys_SR.GetString(Keys_SR.FPGAProg_WriteFailed);
            }
        }
    }
}
