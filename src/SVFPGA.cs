/*
 * Programs an FPGA over a JTAG port reached through a 16-bit control register and a 16-bit shift
 * register. It can either play an SVF file or turn an MCS image, read as Intel HEX records, into
 * SVF-style commands, and it can also write an MCS image to a SPI PROM through a separate SPI
 * controller. LoadSVF and LoadMCS fill cmdstream, and Play walks that list in PlayCommands, which
 * moves the TAP with SetBits clock edges and shifts data through ShiftData. SetBits keeps
 * jtagregval as a copy of the last control-register write and advances curstate on each TCK rising
 * edge, so that tracking holds only while every control write goes through SetBits or
 * SetShiftCount. Progress and cancellation go through the optional BackgroundWorker.
 */
using Obsaro.FPGAProgrammer.LocalizedStrings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;

namespace Obsaro.FPGAProgrammer
{
  public class SVFPGA
  {
    /// <summary>
    /// Uses caller-supplied register access. f6 stays unset here, so the SPI PROM methods, which
    /// call f6 directly, need the other constructor.
    /// </summary>
    public SVFPGA(JTAGRegWriteDel regwrite, JTAGRegReadDel regread, JTAGShiftXferDel shiftxfer, BackgroundWorker bw = null)
    {
      JTAGRegWrite = regwrite;  
      JTAGRegRead = regread;
      JTAGShiftXfer = shiftxfer;
      this.bw = bw;

    }

    public SVFPGA(F6XComm f6, BackgroundWorker bw = null)
    {
      this.f6 = f6;
      // The control register and the shift register are each accessed as 2-byte registers at
      // jtagreg and jtagshiftreg.
      JTAGRegWrite = (val) => f6.RegWrite(jtagreg, val, 2, F6XComm.RegWriteType.WRITE);
      JTAGRegRead = () => (UInt16)f6.RegRead(jtagreg, 2);
      // A shift transfer writes the outgoing word and then reads the same register; ShiftData
      // treats the read value as the bits captured from TDO.
      JTAGShiftXfer = (val) => { f6.RegWrite(jtagshiftreg, val, 2, F6XComm.RegWriteType.WRITE); return (UInt16)f6.RegRead(jtagshiftreg, 2); };
      this.bw = bw;
    }

    public void LoadSVF(String fn)
    {
      // ParseSVFFile closes this reader when it finishes.
      StreamReader sr = new StreamReader(fn);
      cmdstream = ParseSVFFile(sr);
      // SVF streams are played without the IR retry loop used for MCS streams.
      checkir = false;
    }

    /// <summary>
    /// Load an SVF from a stream reader
    /// </summary>
    /// <param name="sr">StreamReader from the SVF</param>
    public void LoadSVF(StreamReader sr)
    {
     cmdstream = ParseSVFFile(sr);
     checkir = false;
    }

    public void LoadMCS(String fn)
    {
      using (StreamReader sr = new StreamReader(fn))
        LoadMCS(sr);
    }

    public void LoadMCS(StreamReader sr)
    {
      // Builds the whole programming run from fixed steps in this order: end states set to IDLE,
      // reset then idle, header/trailer setup, program enable, erase, the EraseDone marker,
      // program init, one block per 16-word page, finish, and program disable.
      cmdstream = new List<SVFCommand>();
      cmdstream.Add(SVFCommand.ParseLine("ENDIR IDLE"));
      cmdstream.Add(SVFCommand.ParseLine("ENDDR IDLE"));
      cmdstream.Add(SVFCommand.ParseLine("STATE RESET"));
      cmdstream.Add(SVFCommand.ParseLine("STATE IDLE"));
      cmdstream.AddRange(InitBypass());
      cmdstream.AddRange(SetProgEnable());
      cmdstream.AddRange(Erase());
      // Placed after Erase, so PlayCommands counts progress only for the shifts that follow it.
      cmdstream.Add(SVFCommand.ParseLine("STATUS EraseDone"));
      cmdstream.AddRange(InitProg());
      cmdstream.AddRange(MCStoSVF(sr));
      cmdstream.AddRange(FinishProg());
      cmdstream.AddRange(SetProgEnable(false));
      // IR shifts in MCS-built streams are retried until the device reports the status bit; see
      // the loop in PlayCommands. LoadSVF clears it again.
      checkir = true;
    }

    public void DumpToSVF(String fn)
    {
      StreamWriter sw = new StreamWriter(fn);

      // Adds back the ';' terminator that ParseSVFFile strips. The synthetic STATUS command is
      // written out along with the rest.
      foreach (SVFCommand cmd in cmdstream)
        sw.WriteLine(cmd.ToString() + ";");
      sw.Close();
    }

    public void Play()
    {
      try
      {
        // On any failure the enable bit is driven low before the exception is passed on, so the
        // port is not left enabled.
        PlayCommands(cmdstream);
      }
      catch (Exception e)
      {
        SetEnable(false);
        throw e;
      }
    }

    /// <summary>
    /// Reads device ID words from the chain: after a reset the IDs sit in the data registers, and
    /// ones are shifted in through Shift-DR 16 bits at a time until an all-ones word comes back.
    /// </summary>
    public UInt32[] InitializeChain()
    {
      UInt16 tmp;
      List<UInt16> tmplist = new List<UInt16>();
      List<UInt32> devlist = new List<UInt32>();

      SetEnable(true);

      ResetState();
      SDRState();

      // shift_ctrl is raised as ShiftData does at the start of a scan. final_shift stays low
      // because the scan length is not known in advance.
      SetBits(final_shift: BitState.Low, shift_ctrl: BitState.High);

      SetShiftCount(0x10);
      for (;;)
      {
        // Each 32-bit ID arrives as two reads, low half first. The loop ends at the first all-ones
        // word, which is what the shifted-in ones produce once the IDs have passed.
        tmp = JTAGShiftXfer(0xffff);

        if (tmp == 0xffff)
        {
          break;
        }
        tmplist.Add(tmp);
      }
      // TMS is set high with no clock edge here. The ResetState call below then clocks five
      // TMS-high edges.
      SetBits(tms: BitState.High);
      SetBits(final_shift: BitState.Low, shift_ctrl: BitState.Low);

      ResetState();

      SetEnable(false);

      //Combine words
      for (int i = 0; i < tmplist.Count; i += 2)
        devlist.Add((uint)(tmplist[i + 1] << 16 | tmplist[i]));

      // Reversed so that the last ID read out comes first in the result.
      return devlist.Reverse<UInt32>().ToArray();
    }

    /// <summary>
    /// Turns a hex string, optionally in parentheses, into 16-bit words with the most significant
    /// word first, slicing four digits at a time from the right. Example: "(123456)" is padded to
    /// "00123456" and gives { 0x0012, 0x3456 }.
    /// </summary>
    private UInt16[] FromHex(String str)
    {
      List<UInt16> data16 = new List<UInt16>();

      str = str.Trim(new char[] { '(', ')' });
      str = new string('0', str.Length % 4) + str;

      for (int i = str.Length - 4; i >= 0; i -= 4)
        data16.Add(UInt16.Parse(str.Substring(i, 4), System.Globalization.NumberStyles.HexNumber));

      data16.Reverse();
      return data16.ToArray();
    }

    /// <summary>
    /// Builds the command list with a STATUS marker in front. Lines are appended after trimming
    /// spaces, with nothing inserted between them, so a command split across lines must break where
    /// no space is needed.
    /// </summary>
    private List<SVFCommand> ParseSVFFile(StreamReader sr)
    {
      String str, fullstr;
      List<SVFCommand> svfqueue = new List<SVFCommand>();
      int linecnt = 0;

      // This marker sets verifyid at the start of playback, so progress is counted for every SIR
      // and SDR of an SVF file.
      svfqueue.Add(SVFCommand.ParseLine("STATUS EraseDone"));
      while (!sr.EndOfStream)
      {
        fullstr = "";

        // Each command can span several lines
        // keep reading till we get a line that ends with ; and add it to the buffer
        while ((!sr.EndOfStream) && (!fullstr.EndsWith(";")))
        {
          str = sr.ReadLine();
          linecnt++;

          // A comment line, "//" or "!", is dropped whole. Text after a command on the same line is
          // kept.
          if (!str.StartsWith("//") && !str.StartsWith("!"))
            fullstr += str.Trim(new char[] { ' ' });
        }

        // Only spaces are trimmed, then all trailing ';' characters are removed.
        fullstr = fullstr.Trim(new char[] { ' ' }).TrimEnd(new char[] { ';' });
        if (fullstr == String.Empty)
          continue;

        svfqueue.Add(SVFCommand.ParseLine(fullstr));
      }

      // This also closes the reader opened by LoadSVF(String).
      sr.Close();
      return svfqueue;
    }

    private List<SVFCommand> RegWrite(UInt32 ir, UInt32 ircnt, UInt16 dr, UInt32 drcnt)
    {
      // Single-word form. For example, RegWrite(0xe8, 16, 0xd0, 8) gives an SIR with bytes 00 00
      // 00 e8 and an SDR with bytes 00 d0.
      return RegWrite(ir, ircnt, new UInt16[] { dr }, drcnt);
    }

    /// <summary>
    /// Builds an SIR of ircnt bits and, when drcnt is above zero, an SDR of drcnt bits, storing
    /// bytes most significant first because ShiftData starts from the last byte. DR words keep
    /// their given order, each as high byte then low byte: { 0x0000, 0x003f } becomes 00 00 00 3f,
    /// and a 24-bit shift sends 0x003f first, then the low byte of 0x0000.
    /// </summary>
    private List<SVFCommand> RegWrite(UInt32 ir, UInt32 ircnt, UInt16[] dr = null, UInt32 drcnt = 0)
    {
      List<SVFCommand> regwrite = new List<SVFCommand>();

      // LSB is shifted first, so the data needs to be right aligned.
      regwrite.Add(new SHIFTCMD(SVFCommand.SVFCmd.SIR, BitConverter.GetBytes(ir).Reverse().ToArray(), ircnt));

      if (drcnt > 0)
        regwrite.Add(new SHIFTCMD(SVFCommand.SVFCmd.SDR, dr.SelectMany(a => BitConverter.GetBytes(a).Reverse()).ToArray(), drcnt));

      return regwrite;
    }

    /// <summary>
    /// Sets the header and trailer scans that PlayCommands wraps around the later SIRs and SDRs.
    /// With includebypass at its default false, each IR scan is preceded by 10 one bits and each DR
    /// scan by one zero bit, with no trailer. Otherwise all four lengths are zero.
    /// </summary>
    private List<SVFCommand> InitBypass()
    {
      List<SVFCommand> bypassinit = new List<SVFCommand>();

      if (!includebypass)
      {
        bypassinit.Add(SVFCommand.ParseLine("TIR 0"));
        bypassinit.Add(SVFCommand.ParseLine("HIR 10 TDI (03ff) SMASK (03ff)"));
        bypassinit.Add(SVFCommand.ParseLine("TDR 0"));
        bypassinit.Add(SVFCommand.ParseLine("HDR 1 TDI (00) SMASK (01)"));
      }
      else
      {
        bypassinit.Add(SVFCommand.ParseLine("TIR 0"));
        bypassinit.Add(SVFCommand.ParseLine("HIR 0"));
        bypassinit.Add(SVFCommand.ParseLine("TDR 0"));
        bypassinit.Add(SVFCommand.ParseLine("HDR 0"));
      }

      return bypassinit;
    }

    private List<SVFCommand> SetProgEnable(Boolean enable = true)
    {
      List<SVFCommand> enableprog = new List<SVFCommand>();

      // Enable sends two instruction/data pairs. Disable sends one instruction with no data, then
      // a 50 TCK wait, which is a 0 ms sleep at the default 1 MHz.
      if (enable)
      {
        enableprog.AddRange(RegWrite(0xe8, 16, 0xd0, 8));
        enableprog.AddRange(RegWrite(0xaa55, 16, new UInt16[] { 0x0000, 0x003f }, 24));
      }
      else
      {
        enableprog.AddRange(RegWrite(0xf0, 16));
        enableprog.Add(SVFCommand.ParseLine("RUNTEST 50 TCK"));
      }

      return enableprog;
    }

    private List<SVFCommand> Erase()
    {
      List<SVFCommand> eraseprog = new List<SVFCommand>();

      // With IRPAUSE as the end state, PlayCommands leaves this erase instruction in Pause-IR, and
      // the following SDR takes SDRState's IRPAUSE path. The end state goes back to IDLE before
      // the wait.
      eraseprog.Add(SVFCommand.ParseLine("ENDIR IRPAUSE"));
      eraseprog.AddRange(RegWrite(0xec, 16, new UInt16[] { 0x0000, 0x003f }, 24));
      eraseprog.Add(SVFCommand.ParseLine("ENDIR IDLE"));
      // At the default 1 MHz this is a host sleep of 140000000 * 1000 / 1000000 = 140000 ms.
      eraseprog.Add(SVFCommand.ParseLine("RUNTEST 140000000 TCK"));

      return eraseprog;
    }

    private List<SVFCommand> InitProg()
    {
      List<SVFCommand> initprog = new List<SVFCommand>();

      // 32 data bits from two words, 0xffff then 0xffec. The 120 TCK wait below truncates to a 0
      // ms sleep at 1 MHz.
      initprog.AddRange(RegWrite(0xf2, 16, new UInt16[] { 0xffff, 0xffec }, 32));
      initprog.AddRange(RegWrite(0xea, 16));
      initprog.Add(SVFCommand.ParseLine("RUNTEST 120 TCK"));

      return initprog;
    }

    /// <summary>
    /// Reads Intel HEX records (':', byte count, 16-bit address, type, data), keeping type 4 as the
    /// upper 16 address bits and collecting type 0 data as 16-bit words; other types and lines are
    /// ignored. A page is emitted as soon as 16 words (32 bytes) gather, at the address of the
    /// page's first record. With 16-byte records, two records fill a page; a third record leaves 8
    /// words that are padded with 0xffff at the end.
    /// </summary>
    private List<SVFCommand> MCStoSVF(StreamReader sr)
    {
      List<SVFCommand> prog = new List<SVFCommand>();
      String line;
      int n, s;
      UInt32 addr = 0;
      UInt32 highaddr = 0;
      UInt16[] data = null;
      Boolean writeaddr = false;

      while (!sr.EndOfStream)
      {
        line = sr.ReadLine();
        if (line[0] == ':')
        {
          n = Int32.Parse(line.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);
          s = Int32.Parse(line.Substring(3, 4), System.Globalization.NumberStyles.HexNumber);
          int type = Int32.Parse(line.Substring(7, 2), System.Globalization.NumberStyles.HexNumber);

          if (type == 4)
            highaddr = UInt32.Parse(line.Substring(9, n * 2), System.Globalization.NumberStyles.HexNumber) << 16;
          if (type == 0)
          {
            if (!writeaddr)
            {
              // The page address comes only from the first record of the page; later records only
              // append data.
              addr = highaddr | (UInt32)s;
              writeaddr = true;
            }
            if (data != null)
              data = data.Concat(FromHex(line.Substring(9, n * 2))).ToArray();
            else
              data = FromHex(line.Substring(9, n * 2));

            // Write page
            if (data.Length >= 16)
            {
              prog.AddRange(GenProgInstructions(addr, data));
              data = null;
              writeaddr = false;
            }
          }
        }
      }

      if (data != null)
      {
        // Pad the last page with 0xffff
        data = data.Concat(new UInt16[16 - data.Length].Select(a => (UInt16)0xffff)).ToArray();
        prog.AddRange(GenProgInstructions(addr, data));
      }

      return prog;
    }

    /// <summary>
    /// Emits one page: 256 data bits (16 words) under instruction 0xed, the 0xeb address write only
    /// for the page at address 0, then instruction 0xea and a 1000 TCK wait, which is 1 ms at 1
    /// MHz.
    /// </summary>
    private List<SVFCommand> GenProgInstructions(UInt32 addr, UInt16[] data)
    {
      List<SVFCommand> prog = new List<SVFCommand>();

      // Swaps the bytes of each word and reverses the word order, so that after RegWrite and
      // ShiftData's last-byte-first reading the first transfer carries the page's first two file
      // bytes, first byte in the low half. For example, file bytes 01 02 give the word 0x0201.
      data = data.Select(a => (UInt16)(a << 8 | a >> 8)).Reverse().ToArray();
      prog.AddRange(RegWrite(0xed, 16, data, 256));

      //First page, write the address
      if (addr == 0)
        prog.AddRange(RegWrite(0xeb, 16, new UInt16[] { 0x0000, 0x0000 }, 24));
      prog.AddRange(RegWrite(0xea, 16));
      prog.Add(SVFCommand.ParseLine("RUNTEST 1000 TCK"));

      return prog;
    }

    private List<SVFCommand> FinishProg()
    {
      List<SVFCommand> finishprog = new List<SVFCommand>();

      // Four instruction/data pairs, each followed by instruction 0xea and a 60 TCK wait (0 ms at
      // 1 MHz).
      finishprog.AddRange(RegWrite(0x0e, 16, 0xfffc, 16));
      finishprog.AddRange(RegWrite(0xea, 16));
      finishprog.Add(SVFCommand.ParseLine("RUNTEST 60 TCK"));
      finishprog.AddRange(RegWrite(0x06, 16, new UInt16[] { 0xffff, 0xffff }, 32));
      finishprog.AddRange(RegWrite(0xea, 16));
      finishprog.Add(SVFCommand.ParseLine("RUNTEST 60 TCK"));
      finishprog.AddRange(RegWrite(0x0c, 16, 0xffff, 16));
      finishprog.AddRange(RegWrite(0xea, 16));
      finishprog.Add(SVFCommand.ParseLine("RUNTEST 60 TCK"));
      finishprog.AddRange(RegWrite(0x09, 16, 0xc0, 8));
      finishprog.AddRange(RegWrite(0xea, 16));
      finishprog.Add(SVFCommand.ParseLine("RUNTEST 60 TCK"));

      return finishprog;
    }

    /// <summary>
    /// Interprets the commands in order. Header, trailer and end IR state are kept in locals and
    /// apply to later scans. SIR and SDR move the TAP to Shift-IR or Shift-DR, shift header, target
    /// and trailer as one scan, check TDO under the mask, and exit to Update or Pause. It throws on
    /// a STATE other than IDLE or RESET and on any TDO mismatch.
    /// </summary>
    private void PlayCommands(IEnumerable<SVFCommand> cmds)
    {
      SVFCommand.JTAGState endirstate = SVFCommand.JTAGState.IDLE;
      SHIFTCMD hir = null, tir = null, hdr = null, tdr = null;

      double freq = 1000000;
      SHIFTCMD lastcmd;
      UInt32 sirdrcnt = 0;
      UInt32 totalcnt;
      bool verifyid = false;

      // The progress total counts only SIR and SDR bits. Header and trailer shifts run with
      // updateprogress false, so they are left out of the running count as well.
      totalcnt = (UInt32)cmds.Where(a => a is SHIFTCMD).Cast<SHIFTCMD>().Sum(a => (long)((a.Cmd == SVFCommand.SVFCmd.SDR || a.Cmd == SVFCommand.SVFCmd.SIR) ? a.Length : 0));

      if (bw != null)
        bw.ReportProgress(-1);

      SetEnable(true);

      foreach (SVFCommand cmd in cmds)
      {
        switch (cmd.Cmd)
        {
          case SVFCommand.SVFCmd.STATUS:
            // Once set, this stays on for the rest of the run and makes target shifts count toward
            // progress.
            if (((STATUS)cmd).Status == STATUS.StatusEnum.EraseDone)
              verifyid = true;
            break;
          // ENDDR has no effect here. The SDR exit below reads endirstate instead.
          case SVFCommand.SVFCmd.ENDDR:
            break;
          case SVFCommand.SVFCmd.ENDIR:
            endirstate = ((STATECMD)cmd).State;
            break;
          case SVFCommand.SVFCmd.STATE:
            SVFCommand.JTAGState state = ((STATECMD)cmd).State;
            if (state == SVFCommand.JTAGState.IDLE)
              IdleState();
            else if (state == SVFCommand.JTAGState.RESET)
              ResetState();
            else
              throw new Exception(SR.FPGAProg_UnableToGetToState(state.ToString()));
            break;
          case SVFCommand.SVFCmd.FREQUENCY:
            freq = ((FREQUENCY)cmd).Frequency;
            break;
          case SVFCommand.SVFCmd.HDR:
            hdr = (SHIFTCMD)cmd;
            break;
          case SVFCommand.SVFCmd.HIR:
            hir = (SHIFTCMD)cmd;
            break;
          case SVFCommand.SVFCmd.TDR:
            tdr = (SHIFTCMD)cmd;
            break;
          case SVFCommand.SVFCmd.TIR:
            tir = (SHIFTCMD)cmd;
            break;
          case SVFCommand.SVFCmd.RUNTEST:
            RUNTEST run = (RUNTEST)cmd;

            // The wait is only a host sleep; no TCK edges are sent. A TCK count becomes count *
            // 1000 / freq ms truncated to whole ms, so 1000 TCK at 1 MHz is 1 ms and 120 TCK is 0.
            if (run.Unit == RUNTEST.DurationUnit.SEC)
            {
              System.Threading.Thread.Sleep((int)(run.Duration * 1000));
            }
            else
            {
              System.Threading.Thread.Sleep((int)(run.Duration * 1000 / freq));
            }
            break;
          case SVFCommand.SVFCmd.SIR:
            lastcmd = (SHIFTCMD)cmd;

            // Saved so that a retried IR scan does not add its bits to the progress count again.
            UInt32 savedcnt = sirdrcnt;
            for (; ; )
            {
              SIRState();

              byte[] readdata;
              // Picks a ShiftSeq so that only the first piece starts the shift engine and only the
              // last piece ends the scan. The header goes first, then the target command, then the
              // trailer; unset or empty pieces are skipped.
              if ((tir == null || tir.Length == 0) && (hir == null || hir.Length == 0))
                readdata = ShiftData(lastcmd, ShiftSeq.StartEnd, ref sirdrcnt, totalcnt, verifyid);
              else if (tir == null || tir.Length == 0)
              {
                ShiftData(hir, ShiftSeq.Start, ref sirdrcnt, totalcnt, false);
                readdata = ShiftData(lastcmd, ShiftSeq.End, ref sirdrcnt, totalcnt, verifyid);
              }
              else if (hir == null || hir.Length == 0)
              {
                readdata = ShiftData(lastcmd, ShiftSeq.Start, ref sirdrcnt, totalcnt, verifyid);
                ShiftData(tir, ShiftSeq.End, ref sirdrcnt, totalcnt, false);
              }
              else
              {
                ShiftData(hir, ShiftSeq.Start, ref sirdrcnt, totalcnt, false);
                readdata = ShiftData(lastcmd, ShiftSeq.Middle, ref sirdrcnt, totalcnt, verifyid);
                ShiftData(tir, ShiftSeq.End, ref sirdrcnt, totalcnt, false);
              }

              // Compares byte by byte under TDOmask. readdata is most significant byte first, the
              // same layout as TDIdata.
              if (lastcmd.TDOdata != null)
                for (int i = 0; i < readdata.Length; i++)
                  if ((lastcmd.TDOdata[i] & lastcmd.TDOmask[i]) != (readdata[i] & lastcmd.TDOmask[i]))
                    throw new Exception(SR.FPGAProg_TDOResponseDontMatch);
              // ShiftData left curstate at Exit1-IR. One clock with TMS low goes to Pause-IR; with
              // TMS high it goes to Update-IR.
              if (endirstate == SVFCommand.JTAGState.IRPAUSE)
                SetBits(tck: BitState.Low, tms: BitState.Low, final_shift: BitState.Low, shift_ctrl: BitState.Low);
              else
                SetBits(tck: BitState.Low, tms: BitState.High, final_shift: BitState.Low, shift_ctrl: BitState.Low);

              SetBits(tck: BitState.High);
              SetBits(tck: BitState.Low);

              // From Update-IR, one more TMS-low clock reaches Idle. Pause-IR is left as it is.
              if (curstate == SVFCommand.JTAGState.UPDATE_IR)
              {
                SetBits(tms: BitState.Low);
                SetBits(tck: BitState.High);
                SetBits(tck: BitState.Low);
              }

              // With checkir set (MCS streams), the scan repeats until bit 4 of the captured
              // 16-bit IR word is set. readdata[1] is that word's low byte because ShiftData
              // returns the high byte first.
              if (!checkir || ((readdata[1] & 0x10) != 0x0))
                break;

              sirdrcnt = savedcnt;

            }

            break;
          case SVFCommand.SVFCmd.SDR:
            lastcmd = (SHIFTCMD)cmd;

            // Same shift layout as SIR, without the retry loop.
            SDRState();

            byte[] data;
            if ((tdr == null || tdr.Length == 0) && (hdr == null || hdr.Length == 0))
              data = ShiftData(lastcmd, ShiftSeq.StartEnd, ref sirdrcnt, totalcnt, verifyid);
            else if (tdr == null || tdr.Length == 0)
            {
              ShiftData(hdr, ShiftSeq.Start, ref sirdrcnt, totalcnt, false);
              data = ShiftData(lastcmd, ShiftSeq.End, ref sirdrcnt, totalcnt, verifyid);
            }
            else if (hdr == null || hdr.Length == 0)
            {
              data = ShiftData(lastcmd, ShiftSeq.Start, ref sirdrcnt, totalcnt, verifyid);
              ShiftData(tdr, ShiftSeq.End, ref sirdrcnt, totalcnt, false);
            }
            else
            {
              ShiftData(hdr, ShiftSeq.Start, ref sirdrcnt, totalcnt, false);
              data = ShiftData(lastcmd, ShiftSeq.Middle, ref sirdrcnt, totalcnt, verifyid);
              ShiftData(tdr, ShiftSeq.End, ref sirdrcnt, totalcnt, false);
            }

            if (lastcmd.TDOdata != null)
              for (int i = 0; i < data.Length; i++)
                if ((lastcmd.TDOdata[i] & lastcmd.TDOmask[i]) != (data[i] & lastcmd.TDOmask[i]))
                  throw new Exception(SR.FPGAProg_TDOResponseDontMatch);

            // TMS low goes to Pause-DR, TMS high to Update-DR; from Update-DR, one more TMS-low
            // clock below reaches Idle.
            if (endirstate == SVFCommand.JTAGState.DRPAUSE)
              SetBits(tms: BitState.Low);
            else
              SetBits(tms: BitState.High);

            SetBits(final_shift: BitState.Low, shift_ctrl: BitState.Low);
            SetBits(tck: BitState.Low);
            SetBits(tck: BitState.High);
            SetBits(tck: BitState.Low);

            if (curstate == SVFCommand.JTAGState.UPDATE_DR)
            {
              SetBits(tms: BitState.Low);
              SetBits(tck: BitState.High);
              SetBits(tck: BitState.Low);
            }
            break;
        }
      }

      // Reached only when no command threw; Play handles the failure case.
      SetEnable(false);
    }

    /// <summary>
    /// Maps this run's 0..1 progress into the [floor, ceil] part of the reported range; for
    /// example, floor 0.5 and ceil 1.0 put the run in the upper half.
    /// </summary>
    public void SetPercentageCeilFloor(double ceil, double floor)
    {
      pctceil = ceil; pctfloor = floor;
    }

    private double pctceil = 1.0;
    private void UpdatePercentage(double val)
    {
      if (bw == null)
        return;

      // For example, floor 0.5, ceil 1.0 and val 0.4 give 0.7, which is reported as 70.
      val = (pctceil - pctfloor) * (val) + pctfloor;

      // Cancellation is checked only here, so it takes effect at the next progress update. The
      // port is disabled before throwing.
      if (bw.CancellationPending)
      {
        SetEnable(false);
        throw new Exception(SR.FPGAProg_OperationInterrupted);
      }
      else
        bw.ReportProgress((int)(val * 100));
    }

    /// <summary>
    /// Bit-by-bit version of a scan piece, driven through SetBits. For bit i it reads TDO before
    /// the clock, sets TDI from bit i%8 of byte i/8 counted from the end, and clocks once; TMS is
    /// high on the last bit of an End or StartEnd piece. Captured bits are packed LSB first and the
    /// list is reversed to most significant first. Its SetBits clock edges keep curstate updated.
    /// </summary>
    private byte[] ShiftDataSlow(SHIFTCMD cmd, ShiftSeq seqentry)
    {
      UInt32 i = 0;
      List<byte> by = new List<byte>();
      byte tdorx = 0;
      Int32 n;
      Int32 s = 0;

      bool ceo;

      while (i < cmd.Length)
      {
        s = (int)(i % 8);
        n = (int)(cmd.TDIdata.Length - (i / 8) - 1);
        i++;

        if (TDOSet())
          tdorx |= (byte)(1 << s);

        if (s == 7)
        {
          by.Add(tdorx);
          tdorx = 0;
        }

        ceo = !((i == cmd.Length) && ((seqentry == ShiftSeq.End) || (seqentry == ShiftSeq.StartEnd)));
        SetBits(tck: BitState.Low, tms: ceo ? BitState.Low : BitState.High, tdi: ((cmd.TDIdata[n] >> s) & 0x1) != 0 ? BitState.High : BitState.Low);

        SetBits(tck: BitState.High);
        SetBits(tck: BitState.Low);
      }

      // Keeps a partial final byte. When Length is a multiple of 8, the last byte was already
      // added at s == 7.
      if (s < 7)
        by.Add(tdorx);

      by.Reverse();
      return by.ToArray();
    }

    /// <summary>
    /// Shifts one scan piece through the shift engine, 16 bits per transfer, starting from the last
    /// two bytes of TDIdata. A remainder of 9 to 15 bits uses a shorter count on two bytes, and 1
    /// to 8 bits uses one byte. Captured bits land in the top of the 16-bit result and are shifted
    /// down by 16 minus the count. Example: 24 bits of 00 00 00 3f shift 0x003f, then 8 bits of
    /// byte 1.
    /// </summary>
    private byte[] ShiftData(SHIFTCMD cmd, ShiftSeq seqentry, ref UInt32 datacnt, UInt32 datatotal, bool updateprogress = false)
    {
      UInt32 numleft = cmd.Length;
      List<byte> by = new List<byte>();
      UInt16 tmp;
      int n = cmd.TDIdata.Length - 1;

      // Start pieces hand clocking to the engine. Middle and End pieces rely on an earlier piece
      // of the same scan having done so.
      if ((seqentry == ShiftSeq.Start) || (seqentry == ShiftSeq.StartEnd))
        SetBits(final_shift: BitState.Low, shift_ctrl: BitState.High);

      // Each piece starts at a count of 16, since a shorter remainder from the previous piece may
      // still be set.
      SetShiftCount(16);
      while (numleft > 0)
      {
        // final_shift goes up before the last transfer of an End piece, even when that transfer is
        // a full 16 bits.
        if (numleft <= 16)
        {
          if ((seqentry == ShiftSeq.End) || (seqentry == ShiftSeq.StartEnd))
            SetBits(final_shift: BitState.High);
        }
        if (numleft >= 16)
        {
          tmp = JTAGShiftXfer((UInt16)((cmd.TDIdata[n - 1] << 8) | cmd.TDIdata[n]));

          by.Add((byte)tmp);
          by.Add((byte)(tmp >> 8));

          if (updateprogress)
            datacnt += 16;
          numleft -= 16;
        }
        else if (numleft > 8)
        {
          SetShiftCount((UInt16)numleft);
          tmp = JTAGShiftXfer((UInt16)((cmd.TDIdata[n - 1] << 8) | cmd.TDIdata[n]));
          // For example, with numleft 10 the captured value is shifted right by 6.
          tmp >>= (UInt16)(16 - numleft);

          by.Add((byte)tmp);
          by.Add((byte)(tmp >> 8));

          if (updateprogress)
            datacnt += numleft;
          numleft = 0;
        }
        else
        {
          SetShiftCount((UInt16)numleft);
          tmp = JTAGShiftXfer(cmd.TDIdata[n]);
          tmp >>= (UInt16)(16 - numleft);

          by.Add((byte)tmp);

          if (updateprogress)
            datacnt += numleft;
          numleft = 0;
        }

        // Progress is updated after each transfer, which is also where cancellation can stop the
        // run.
        if (updateprogress)
          UpdatePercentage((double)datacnt / (double)datatotal);

        // Moves two bytes toward the start of TDIdata.
        n -= 2;
      }

      // Records the engine's final bit as a TMS-high edge, taking curstate from Shift to Exit1;
      // that clock does not go through SetBits.
      if ((seqentry == ShiftSeq.End) || (seqentry == ShiftSeq.StartEnd))
        UpdateState(BitState.High);

      by.Reverse();

      return by.ToArray();
    }

    /// <summary>
    /// NC leaves a bit as it is in jtagregval.
    /// </summary>
    enum BitState
    {
      High,
      Low,
      NC
    }

    /// <summary>
    /// Changes selected bits of the cached control value and writes it once. Bit positions from the
    /// array: 1 tms, 2 tck, 3 tdi, 4 en, 5 final_shift, 7 shift_ctrl. Bits 0 and 6 are not set here
    /// (TDOSet reads bit 0), and bits 8 to 15 keep the shift count. Example: tck Low with tms High
    /// clears 0x4 and sets 0x2.
    /// </summary>
    private void SetBits(BitState tck = BitState.NC, BitState tms = BitState.NC, BitState tdi = BitState.NC, BitState en = BitState.NC, BitState final_shift = BitState.NC, BitState shift_ctrl = BitState.NC)
    {
      BitState[] bits = new BitState[] { BitState.NC, tms, tck, tdi, en, final_shift, BitState.NC, shift_ctrl };
      UInt16 newval = jtagregval;

      for (int i = 0; i < bits.Length; i++)
      {
        if (bits[i] == BitState.High)
          newval |= (UInt16)(1 << i);
        else if (bits[i] == BitState.Low)
          newval &= (UInt16)~(1 << i);
      }

      // No change
      if (newval == jtagregval)
        return;

      // Because unchanged values return early, a repeated tck High produces no extra state step.
      JTAGRegWrite(newval);

      // A rising edge, meaning tck is requested high while the cached value has it low, advances
      // curstate using the TMS bit of the new value.
      if ((tck == BitState.High) && ((jtagregval & 0x4) == 0))
        UpdateState(((newval & 0x2) != 0) ? BitState.High : BitState.Low);

      // Updated after the edge test, which needs the old value.
      jtagregval = newval;
    }

    /// <summary>
    /// Five TMS-high edges in a row force RESET, following the TAP rule that five such clocks reach
    /// Test-Logic-Reset from any state. Otherwise NextState supplies the step.
    /// </summary>
    private void UpdateState(BitState tms)
    {
      // Keep track of the number in sequence for resetting, after a certain number in sequence
      // go to reset state no matter where we are
      if (tms != BitState.High)
        resetcnt = 0;
      else
        resetcnt++;

      SVFCommand.JTAGState newstate;
      if (resetcnt >= 5)
        newstate = SVFCommand.JTAGState.RESET;
      else
        newstate = SVFCommand.NextState(curstate, tms == BitState.High);

      if (newstate != curstate)
        curstate = newstate;
    }

    /// <summary>
    /// Keeps the low byte of the control value and puts the count in the high byte; for example, 16
    /// becomes 0x10 in bits 8 to 15.
    /// </summary>
    private void SetShiftCount(UInt16 cnt)
    {
      // Only change if necessary
      UInt16 newval = (UInt16)(jtagregval & 0xff);
      newval |= (UInt16)(cnt << 8);

      if (newval == jtagregval)
        return;

      JTAGRegWrite(newval);
      jtagregval = newval;
    }

    private Boolean TDOSet()
    {
      // TDO is read from bit 0 of the control register.
      UInt16 rd = JTAGRegRead();
      return ((rd & 0x1) != 0);
    }

    /// <summary>
    /// Clocks cnt TCK cycles through the shift engine with zero TDI words, up to 16 per transfer;
    /// for example, 40 goes as 16, 16 and 8. shift_ctrl stays raised for the duration.
    /// </summary>
    private void TCKCycles(UInt32 cnt)
    {
      SetBits(shift_ctrl: BitState.High);
      while (cnt > 0)
      {
        if (cnt > 16)
        {
          SetShiftCount(16);
          JTAGShiftXfer(0);
          cnt -= 16;
        }
        else
        {
          SetShiftCount((UInt16)cnt);
          JTAGShiftXfer(0);
          cnt = 0;
        }
      }
      SetBits(shift_ctrl: BitState.Low);
    }

    private void SetEnable(Boolean enable)
    {
      if (enable)
        SetBits(en: BitState.High);
      else
        SetBits(en: BitState.Low);

    }

    /// <summary>
    /// Five TMS-high rising edges. UpdateState's counter reaches 5, so curstate becomes RESET
    /// whatever it was before.
    /// </summary>
    private void ResetState()
    {
      SetBits(tck: BitState.Low, tms: BitState.High);
      for (int i = 0; i < 5; i++)
      {
        SetBits(tck: BitState.High);
        SetBits(tck: BitState.Low);
      }
    }

    /// <summary>
    /// A single TMS-low clock from RESET reaches Idle, so any other state goes through a reset
    /// first.
    /// </summary>
    private void IdleState()
    {
      if (curstate != SVFCommand.JTAGState.RESET)
        // Get back to reset and then into idle
        ResetState();

      SetBits(tck: BitState.Low, tms: BitState.Low);
      SetBits(tck: BitState.High);
      SetBits(tck: BitState.Low);
    }

    /// <summary>
    /// Moves to Shift-DR and leaves TCK low. From Idle, a TMS-high clock reaches Select-DR-Scan,
    /// then two TMS-low clocks reach Capture-DR and Shift-DR.
    /// </summary>
    private void SDRState()
    {
      if (curstate == SVFCommand.JTAGState.IRPAUSE)
      {
        // IRPAUSE->SDR update leaks into SDR, have to get back to IDLE then move into SDR
        SetBits(tck: BitState.Low, tms: BitState.High);
        // Traced through three TMS-high edges: Pause-IR to Exit2-IR, then Update-IR, then
        // Select-DR-Scan. TCK is left high, so the next block is skipped.
        SetBits(tck: BitState.High);
        SetBits(tck: BitState.Low);
        SetBits(tck: BitState.High);
        SetBits(tck: BitState.Low);
        SetBits(tck: BitState.High);
      }
      else if ((curstate != SVFCommand.JTAGState.IDLE) && (curstate != SVFCommand.JTAGState.SELECT_DR_SCAN))
        IdleState();

      if (curstate != SVFCommand.JTAGState.SELECT_DR_SCAN)
      {
        SetBits(tck: BitState.Low, tms: BitState.High);
        SetBits(tck: BitState.High);
      }

      SetBits(tck: BitState.Low, tms: BitState.Low);
      SetBits(tck: BitState.High);
      SetBits(tck: BitState.Low);
      SetBits(tck: BitState.High);
      SetBits(tck: BitState.Low);
    }

    /// <summary>
    /// From Idle, two TMS-high clocks reach Select-DR-Scan and Select-IR-Scan, then two TMS-low
    /// clocks reach Capture-IR and Shift-IR, ending with TCK low.
    /// </summary>
    private void SIRState()
    {
      if ((curstate != SVFCommand.JTAGState.IDLE) && (curstate != SVFCommand.JTAGState.SELECT_IR_SCAN))
        IdleState();

      if (curstate != SVFCommand.JTAGState.SELECT_IR_SCAN)
      {
        SetBits(tck: BitState.Low, tms: BitState.High);
        SetBits(tck: BitState.High);
        SetBits(tck: BitState.Low);
      }
      else
        SetBits(tck: BitState.Low, tms: BitState.High);

      SetBits(tck: BitState.High);
      SetBits(tck: BitState.Low, tms: BitState.Low);
      SetBits(tck: BitState.High);
      SetBits(tck: BitState.Low);
      SetBits(tck: BitState.High);
      SetBits(tck: BitState.Low);
    }

    /// <summary>
    /// Writes an MCS image straight to the SPI PROM. This path calls f6, so it needs the F6XComm
    /// constructor.
    /// </summary>
    public void WriteMCS_SV2(string filename)
    {
      using (StreamReader sr = new StreamReader(filename))
        WriteMCS_SV2(sr);
    }

    public void WriteMCS_SV2(StreamReader sr)
    {
      byte[] data = LoadMCS_SV2(sr);

      WritePROMData(data);
    }

    /// <summary>
    /// Flattens Intel HEX data records into one byte array. Each data record must start where the
    /// previous one ended, beginning at address 0. Example: a 16-byte record at 0x0000 makes 0x0010
    /// the next expected address.
    /// </summary>
    private byte[] LoadMCS_SV2(StreamReader sr)
    {
      List<byte> data = new List<byte>();
      String line;
      int n, s;
      UInt32 addr = 0;
      UInt32 highaddr = 0;

      while (!sr.EndOfStream)
      {
        line = sr.ReadLine();
        if (line[0] == ':')
        {
          n = Int32.Parse(line.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);
          s = Int32.Parse(line.Substring(3, 4), System.Globalization.NumberStyles.HexNumber);
          int type = Int32.Parse(line.Substring(7, 2), System.Globalization.NumberStyles.HexNumber);
          
          if (type == 4)
            highaddr = UInt32.Parse(line.Substring(9, n * 2), System.Globalization.NumberStyles.HexNumber) << 16;
          if (type == 0)
          {
            UInt32 newaddr = highaddr | (UInt32)s;
            if (addr != newaddr)
              throw new Exception(SR.FPGAProg_MCSFileHasNonContiguousData);
            
            // s is reused as the byte index once the record address has been checked.
            for (s = 0; s < n; s++)
              data.Add(Byte.Parse(line.Substring((2 * s) + 9, 2), System.Globalization.NumberStyles.HexNumber));
            addr = newaddr + (UInt32)n;
          }
        }
      }
      sr.Close();

      return data.ToArray();
    }

    /// <summary>
    /// Erases the whole PROM, then programs it in 128-byte pages from address 0, sending a write
    /// enable before each page. Example: 300 bytes go as 128, 128 and 44 bytes at addresses 0, 128
    /// and 256.
    /// </summary>
    private void WritePROMData(byte[] data)
    {
      UInt32 i = 0;

      if (ReadIdRegister() == ProductIdMicron)
        FlagStatusSupported = false;
      else
        FlagStatusSupported = false;

      // When flag status is in use, error bits from an earlier operation are cleared before
      // erasing.
      if (FlagStatusSupported)
        if (ReadFlagStatus() != FlagStatus.Ready)
          ClearStatusErrors();

      SetWriteEnable();
      ErasePROM();

      while (i < data.Length)
      {
        byte[] pagedata = data.Skip((int)i).Take(PROMPageSize).ToArray();
        SetWriteEnable();
        WritePage(i, pagedata);
        i += (UInt32)pagedata.Count();
        // Progress is bytes written over the total. Cancellation is checked through
        // UpdatePercentage.
        UpdatePercentage((Double)i / (Double)data.Length);
      }
    }

    /// <summary>
    /// Each page write starts at a multiple of this size, so no write here crosses a 128-byte
    /// boundary.
    /// </summary>
    const int PROMPageSize = 128;

    private byte[] ReadPROM(UInt32 addr, int length)
    {
      // An opcode, then a 3-byte address most significant byte first on a little-endian host; for
      // example, 0x012345 gives 01 23 45.
      return SPIXfer(new byte[] { 3 }.Concat(BitConverter.GetBytes(addr).Take(3).Reverse()).ToArray(), length);
    }

    private void WritePage(UInt32 addr, byte[] data)
    {
      // Same framing as ReadPROM, with the page data after the address. The method returns only
      // when the device reports done.
      SPIXfer(new byte[] { 2 }.Concat(BitConverter.GetBytes(addr).Take(3).Reverse()).Concat(data).ToArray());
     
      //b7 - Ready
      //b6:5 - reserved
      //b4 - Program Error
      //b3 - Program Suspend
      //b2 - Protection Error
      //b1 - Wip
      //b0 - Wel
      if (FlagStatusSupported)
      {
        FlagStatus flagstat;
        do
        {
          flagstat = ReadFlagStatus();
          if (flagstat.HasFlag(FlagStatus.ProgramError))
            throw new Exception(SR.FPGAProg_ErrProgrammingPROM);
        }
        while (!flagstat.HasFlag(FlagStatus.Ready));
      }
      //     b7:6 - Qe, Srwd
      //     b5:2 - BPx
      //     b1 - Wel
      //     b0 - Wip
      else
      {
        StatusByte status;
        do
        {
          status = ReadStatusRegister();
        }
        while (status.HasFlag(StatusByte.Wip));
      }
    }

    private void ErasePROM()
    {
      // Single-byte command with no address. Polling works as in WritePage, with EraseError as the
      // failure bit.
      SPIXfer(new byte[] { 0x60 });
      if (FlagStatusSupported)
      {
        FlagStatus flagstat;
        do
        {
          flagstat = ReadFlagStatus();
          if (flagstat.HasFlag(FlagStatus.EraseError))
            throw new Exception(SR.FPGAProg_ErrErasingPROM);
        }
        while ((flagstat & FlagStatus.Ready) != FlagStatus.Ready);
      }
      else
      {
        //     b7:6 - Qe, Srwd
        //     b5:2 - BPx
        //     b1 - Wel
        //     b0 - Wip 
        StatusByte status;
        do
        {
          status = ReadStatusRegister();

        }
        while (status.HasFlag(StatusByte.Wip));
      }
    }

    private void ClearStatusErrors()
    {
      // Not supported on Micron
      if (FlagStatusSupported)
        SPIXfer(new byte[] { 0x50 });
    }

    private void SetWriteEnable()
    {
      // Sent before the erase and before every page write in WritePROMData.
      SPIXfer(new byte[] { 6 });
    }

    private FlagStatus ReadFlagStatus()
    {
      // When flag status is not in use, every bit is returned set, Ready and the error bits alike.
      // WritePage and ErasePROM test FlagStatusSupported before calling this.
      if (FlagStatusSupported)
        return (FlagStatus)SPIXfer(new byte[] { 0x70 }, 1)[0];
      else
        return FlagStatus.Reserved1 | FlagStatus.Reserved2 | FlagStatus.Ready | FlagStatus.EraseError | FlagStatus.EraseSuspend | FlagStatus.ProgramError | FlagStatus.ProgramSuspend | FlagStatus.ProtectionError;
    }

    private StatusByte ReadStatusRegister()
    {
      return (StatusByte)SPIXfer(new byte[] { 5 }, 1)[0];
    }

    private byte ReadIdRegister()
    {
      // Actually this is a 3 byte register
      return SPIXfer(new byte[] { 0x9f }, 1)[0];
    }

    private byte[] SPIXfer(byte data, int readbytes = 0)
    {
      return SPIXfer(new byte[] { data }, readbytes);
    }

    /// <summary>
    /// Runs one SPI transaction. The bytes go into the data buffer, the control register gets the
    /// total byte count (command plus read) shifted left 8 with bit 0 set, and the status register
    /// is polled until it reads zero. Replies follow the command bytes in the same buffer. Example:
    /// 1 command byte and 1 read byte write 0x201 and return byte 1 of the buffer's first word.
    /// Returns null when nothing is read.
    /// </summary>
    private byte[] SPIXfer(byte[] data, int readbytes = 0)
    {
      UInt32 sendcnt = (UInt32)(data.Length + readbytes);
      // These registers are 32 bit aligned, this thing wants to send 3 byte addresses
      // and 1 byte of data, so the read back is offset within the buffer
      f6.WriteSV(SPI_CONTROLLER + SPI_CONTROLLER_DATA_BUFFER, data);
      f6.WriteSV(SPI_CONTROLLER + SPI_CONTROLLER_CTRL_REG, new UInt32[] { (sendcnt << 8) | 0x1 });

      // Loop until it's done
      while (f6.ReadSV(SPI_CONTROLLER + SPI_CONTROLLER_STATUS_REG) != 0) ;

      if (readbytes == 0)
        return null;

      // Reading starts at the 32-bit word that holds byte data.Length and skips data.Length % 4
      // bytes; for example, a 4-byte command starts at buffer offset 4 with no skip.
      return f6.ReadSV((UInt32)(SPI_CONTROLLER + SPI_CONTROLLER_DATA_BUFFER + (4 * (data.Length / 4))), (readbytes + (data.Length % 4) + 3) / 4)
        .SelectMany(a => BitConverter.GetBytes(a)).Skip(data.Length % 4).Take(readbytes).ToArray();
    }
    #region sixteen-bit serial module
    public delegate UInt16 JTAGRegReadDel();
    public delegate void JTAGRegWriteDel(UInt16 value);
    /// <summary>
    /// Shifts a word out through the shift register and returns the word read back in its place.
    /// </summary>
    public delegate UInt16 JTAGShiftXferDel(UInt16 value);
    #endregion sixteen-bit serial module
    #region 8 bit jtag shift reg
    private const UInt32 cpubase = 0xc0000000;
    /// <summary>
    /// Register addresses used by the F6XComm constructor.
    /// </summary>
    private const UInt32 jtagreg = 0xc00000f4;
    private const UInt32 jtagshiftreg = 0xc00000f8;
    #endregion 8 bit jtag shift reg

    /// <summary>
    /// Built by LoadSVF or LoadMCS, and read by Play and DumpToSVF.
    /// </summary>
    private List<SVFCommand> cmdstream;
    private Boolean includebypass = false;
    private F6XComm f6;
    private BackgroundWorker bw;
    private double pctfloor = 0.0;
    /// <summary>
    /// Set by LoadMCS and cleared by LoadSVF. It turns on the IR retry loop in PlayCommands.
    /// </summary>
    private bool checkir;

    #region ProductID
    private const byte ProductIdIssi = 0x9D;
    private const byte ProductIdMicron = 0x20;
    /// <summary>
    /// Chooses between flag-status polling and status-register Wip polling for erase and program.
    /// </summary>
    private Boolean FlagStatusSupported = false;
    private JTAGRegWriteDel JTAGRegWrite;
    private JTAGRegReadDel JTAGRegRead;
    private JTAGShiftXferDel JTAGShiftXfer;

    /// <summary>
    /// Bit positions of the flag status byte as tested by WritePage and ErasePROM.
    /// </summary>
    [Flags]
    private enum FlagStatus
    {
      Reserved1 = 1 << 0,
      ProtectionError = 1 << 1,
      ProgramSuspend = 1 << 2,
      Reserved2 = 1 << 3,
      ProgramError = 1 << 4,
      EraseError = 1 << 5,
      EraseSuspend = 1 << 6,
      Ready = 1 << 7,
    };

    [Flags]
    private enum StatusByte
    {
      Wip = 1 << 0,
      Wel = 1 << 1,
      Bp0 = 1 << 2,
      Bp1 = 1 << 3,
      Bp2 = 1 << 4,
      Bp3 = 1 << 5,
      Qe = 1 << 6,
      Srwd = 1 << 7
    };
    #endregion ProductID

    #region SPI controller
    /// <summary>
    /// SPI controller base address; the offsets below are added to it for WriteSV and ReadSV.
    /// </summary>
    private const UInt32 SPI_CONTROLLER = 0x38230000;
    private const UInt32 SPI_CONTROLLER_CTRL_REG = 0x0;
    private const UInt32 SPI_CONTROLLER_STATUS_REG = 0x4;
    private const UInt32 SPI_CONTROLLER_DATA_BUFFER = 0x1000;
    private const UInt32 SPI_CONTROLLER_DATA_LENGTH = 0x1000;
    #endregion SPI controller

    /// <summary>
    /// Copy of the last value written to the control register. SetBits and SetShiftCount compare
    /// against it to skip writes, so it stays correct only while all control writes go through
    /// them.
    /// </summary>
    private UInt16 jtagregval;
    /// <summary>
    /// TAP state tracked from clock edges, not read from the hardware.
    /// </summary>
    private SVFCommand.JTAGState curstate;
    /// <summary>
    /// Count of consecutive TMS-high edges, used by UpdateState.
    /// </summary>
    private int resetcnt;
  

    /// <summary>
    /// Position of a piece within one scan. Start raises shift_ctrl, End raises final_shift for the
    /// last transfer and records the exit, StartEnd does both, and Middle does neither.
    /// </summary>
    private enum ShiftSeq
    {
      Start,
      Middle,
      End,
      StartEnd
    }
  }
}
