/*
 * Turns SVF text lines into typed command objects and models the JTAG TAP state machine. ParseLine
 * trims trailing semicolons, splits on spaces, maps the first token to SVFCmd and passes the whole
 * token array to a subclass constructor, which reads its own arguments from index 1 on. Each
 * subclass ToString writes the command back in SVF form. NextState walks the TAP table one clock
 * at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Obsaro.FPGAProgrammer.LocalizedStrings;
namespace Obsaro.FPGAProgrammer
{
    abstract class SVFCommand
    {
        public enum SVFCmd 
        { 
            STATE, ENDIR, ENDDR, RUNTEST, TIR, HIR, TDR, HDR, SIR, SDR, TRST, FREQUENCY, STATUS
        }
        
        public enum JTAGState 
        { 
            RESET, IDLE, SELECT_DR_SCAN, SELECT_IR_SCAN, CAPTURE_DR, CAPTURE_IR, SHIFT_DR, SHIFT_IR, EXIT1_DR, EXIT1_IR, DRPAUSE, IRPAUSE, EXIT2_DR, EXIT2_IR, UPDATE_DR, UPDATE_IR 
        }
        
        /// <summary>
        /// Each state maps to its successor on TMS=0 at index 0 and on TMS=1 at index 1. Five TMS=1
        /// steps reach RESET from any state, e.g. SHIFT_DR, EXIT1_DR, UPDATE_DR, SELECT_DR_SCAN,
        /// SELECT_IR_SCAN, RESET.
        /// </summary>
        static Dictionary<JTAGState, JTAGState[]> statemap = new Dictionary<JTAGState, JTAGState[]>()
        {
            {JTAGState.RESET, new JTAGState[]{JTAGState.IDLE, JTAGState.RESET}},
            {JTAGState.IDLE, new JTAGState[]{JTAGState.IDLE, JTAGState.SELECT_DR_SCAN}},
            {JTAGState.SELECT_DR_SCAN, new JTAGState[]{JTAGState.CAPTURE_DR, JTAGState.SELECT_IR_SCAN}},
            {JTAGState.CAPTURE_DR, new JTAGState[]{JTAGState.SHIFT_DR, JTAGState.EXIT1_DR}},
            {JTAGState.SHIFT_DR, new JTAGState[]{JTAGState.SHIFT_DR, JTAGState.EXIT1_DR}},
            {JTAGState.EXIT1_DR, new JTAGState[]{JTAGState.DRPAUSE, JTAGState.UPDATE_DR}},
            {JTAGState.DRPAUSE, new JTAGState[]{JTAGState.DRPAUSE, JTAGState.EXIT2_DR}},
            {JTAGState.EXIT2_DR, new JTAGState[]{JTAGState.SHIFT_DR, JTAGState.UPDATE_DR}},
            {JTAGState.UPDATE_DR, new JTAGState[]{JTAGState.IDLE, JTAGState.SELECT_DR_SCAN}},
            {JTAGState.SELECT_IR_SCAN, new JTAGState[]{JTAGState.CAPTURE_IR, JTAGState.RESET}},
            {JTAGState.CAPTURE_IR, new JTAGState[]{JTAGState.SHIFT_IR, JTAGState.EXIT1_IR}},
            {JTAGState.SHIFT_IR, new JTAGState[]{JTAGState.SHIFT_IR, JTAGState.EXIT1_IR}},
            {JTAGState.EXIT1_IR, new JTAGState[]{JTAGState.IRPAUSE, JTAGState.UPDATE_IR}},
            {JTAGState.IRPAUSE, new JTAGState[]{JTAGState.IRPAUSE, JTAGState.EXIT2_IR}},
            {JTAGState.EXIT2_IR, new JTAGState[]{JTAGState.SHIFT_IR, JTAGState.UPDATE_IR}},
            {JTAGState.UPDATE_IR, new JTAGState[]{JTAGState.IDLE, JTAGState.SELECT_DR_SCAN}}
        };

        public static JTAGState NextState(JTAGState curstate, bool tms)
        {
            // NextState(IDLE, true) picks index 1, giving SELECT_DR_SCAN; NextState(IDLE, false)
            // stays in IDLE.
            return statemap[curstate][tms?1:0];
        }

        public SVFCmd Cmd { get; private set; }
        public SVFCommand(SVFCmd cmd)
        {
            Cmd = cmd;
        }

        public static IEnumerable<SVFCommand> ParseLines(params string[] lines)
        {
            // Select is lazy, so nothing is parsed and no parse error is raised until the result
            // is enumerated.
            return lines.Select(a => ParseLine(a));
        }
        
        public static SVFCommand ParseLine(string line)
        {
            // "SIR 8 TDI (A1);" gives the tokens SIR, 8, TDI, (A1). A line must end directly in
            // its semicolon, and hex data must have no spaces inside the parentheses, or it splits
            // into extra tokens. An empty line leaves no tokens[0] and throws.
            string[] tokens = line.TrimEnd(';').Split(new char []{' '}, StringSplitOptions.RemoveEmptyEntries);
            // Enum.Parse here is case-sensitive, so the keyword must be upper case. An unknown
            // name throws ArgumentException, while a numeric token such as 99 parses to an
            // undefined value and falls to the default case.
            SVFCmd cmd = (SVFCmd)Enum.Parse(typeof(SVFCmd), tokens[0]);
            switch(cmd)
            {
                case SVFCmd.STATE: case SVFCmd.ENDIR: case SVFCmd.ENDDR: 
                    return new STATECMD(cmd, tokens);
                case SVFCmd.TIR: case SVFCmd.HIR: case SVFCmd.TDR: case SVFCmd.HDR: case SVFCmd.SIR: case SVFCmd.SDR:
                    return new SHIFTCMD(cmd, tokens);
                case SVFCmd.TRST:
                    return new TRST(cmd, tokens);
                case SVFCmd.FREQUENCY:
                    return new FREQUENCY(cmd, tokens);
                case SVFCmd.RUNTEST:
                    return new RUNTEST(cmd, tokens);
                case SVFCmd.STATUS:
                    return new STATUS(cmd, tokens);
                default: 
                    throw new Exception(SR.FPGAProg_UnhandledSVFDirective(cmd.ToString()));
            }
        }
    }

    class TRST: SVFCommand
    {
        public bool On { get; private set; }

        public TRST(SVFCmd cmd, string[] args)
            : base(cmd)
        {
            // The token is compared case-insensitively against On; any other word, OFF included,
            // gives false.
            On = string.Compare(args[1], "On", true) == 0;
        }

        public override string ToString()
        {
            return Cmd.ToString() + " " + ((On)?"ON":"OFF");
        }
    }

    class STATECMD : SVFCommand
    {
        public JTAGState State { get; private set; }
        
        public STATECMD(SVFCmd cmd, string[] args)
            : base(cmd)
        {
            // Only the first state after the keyword is read, and it must match a JTAGState name
            // exactly, such as IDLE or DRPAUSE.
            State = (JTAGState)Enum.Parse(typeof(JTAGState), args[1]);
        }

        public override string ToString()
        {
            return Cmd.ToString() + " " + State.ToString();
        }
    }

    class FREQUENCY: SVFCommand
    {
        public double Frequency { get; private set; }
        
        public FREQUENCY(SVFCmd cmd, string[] args)
            : base(cmd)
        {
            // Only the number is read; any unit token after it is ignored, and ToString always
            // shows HZ. SVF numbers use a decimal point whatever the culture.
            this.Frequency = double.Parse(args[1], CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return Cmd.ToString() + " " + Frequency.ToString(CultureInfo.InvariantCulture) + " HZ";
        }
    }

    class RUNTEST: SVFCommand
    {
        public enum DurationUnit { TCK, SEC };
        public double Duration { get; private set; }
        public DurationUnit Unit { get; private set; }
        
        public RUNTEST(SVFCmd cmd, string[] args)
            : base(cmd)
        {
            Duration = double.Parse(args[1], CultureInfo.InvariantCulture);
            // "RUNTEST 100 TCK" gives Duration 100 and Unit TCK; the unit must be exactly TCK or
            // SEC, and any further tokens are ignored.
            Unit = (DurationUnit)Enum.Parse(typeof(DurationUnit), args[2]);
        }

        public override string ToString()
        {
            return Cmd.ToString() + " " + Duration.ToString(CultureInfo.InvariantCulture) + " " + Unit.ToString();
        }

    }

    class STATUS: SVFCommand
    {
        public enum StatusEnum { EraseDone };
        public StatusEnum Status { get; private set; }

        public STATUS(SVFCmd cmd, string[] args)
            : base(cmd)
        {
            // EraseDone is the only accepted value, matched case-sensitively.
            Status = (StatusEnum)Enum.Parse(typeof(StatusEnum), args[1]);
        }

        public override string ToString()
        {
            return Cmd.ToString() + " " + Status.ToString();
        }
    }

    class SHIFTCMD : SVFCommand
    {
        public uint Length { get; private set; }
        /// <summary>
        /// Each array stays null unless its keyword appears in the line; ToString writes only the
        /// non-null ones.
        /// </summary>
        public byte[] TDIdata { get; private set; }
        public byte[] TDImask { get; private set; }
        public byte[] TDOdata { get; private set; }
        public byte[] TDOmask { get; private set; }
        
        public SHIFTCMD(SVFCmd cmd, string[] args)
            : base(cmd)
        {
            this.Length = uint.Parse(args[1]);
            // Arguments after the length come in keyword/data pairs: "SDR 16 TDI (0A1F) MASK
            // (FFFF)" sets TDIdata {0x0A,0x1F} and TDOmask {0xFF,0xFF}. An odd trailing token
            // makes args[i+1] throw.
            for (int i = 2; i < args.Length; i+= 2)
            {
                byte[] data = GetData(args[i+1]);
                // Keywords are matched case-insensitively; an unrecognised keyword's data is still
                // parsed and then dropped.
                switch(args[i].ToUpper())
                {
                    case "TDI": TDIdata = data;
                        break;
                    case "SMASK": TDImask = data;
                        break;
                    case "TDO" : TDOdata = data;
                        break;
                    case "MASK": TDOmask = data;
                        break;
                }
            }
        }
        
        /// <summary>
        /// Builds a TDI-only shift without parsing; the masks and TDO stay null.
        /// </summary>
        public SHIFTCMD(SVFCmd cmd, byte[] TDIdata, uint len)
            : base(cmd)
        {
            this.TDIdata = TDIdata;
            this.Length = len;
        }

        /// <summary>
        /// Hex digits are read in pairs from the left, e.g. "(0A1F)" gives { 0x0A, 0x1F }. An odd
        /// count gets a leading zero, so "(A1F)" gives the same.
        /// </summary>
        byte[] GetData(string str)
        {
            str = str.Trim('(', ')');
            str = str.PadLeft(str.Length + str.Length % 2, '0');
            byte[] ret = new byte[str.Length / 2];
            for (int i = 0; i < ret.Length; i++)
                ret[i] = byte.Parse(str.Substring(i * 2, 2), NumberStyles.HexNumber);

            return ret;
        }
        private string BAToString(byte[] data)
        {
            // Writes two lower-case hex digits per byte, so {0x0A,0x1F} gives 0a1f; an empty
            // array, as from "()", makes Aggregate throw.
            return data.Select(a => a.ToString("x2")).Aggregate((a, b) => a + b);
        }
        public override string ToString()
        {
            // A Length of 8 with TDIdata {0xA1} renders as SIR 8 TDI (a1).
            string retstr = Cmd.ToString() + " " + Length.ToString();
            if (TDIdata != null)
                retstr += " TDI (" + BAToString(TDIdata) + ")";
            if (TDImask != null)
                retstr += " SMASK (" + BAToString(TDImask) + ")";
            if (TDOdata != null)
                retstr += " TDO (" + BAToString(TDOdata) + ")";
            if (TDOmask != null)
                retstr += " MASK (" + BAToString(TDOmask) + ")";
            return retstr.Trim();
        }
    }
}
