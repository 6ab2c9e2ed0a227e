// Stand-in for the Leadshine DMC motion card library (csLTDMC). No card is attached here:
// the card is plain state, kept per card and axis, that tests and the example read back.
using System.Collections.Generic;

namespace csLTDMC
{
    public class AxisState
    {
        public double SFactor;
        public double StartSpeed, MaxSpeed, AccTime, DecTime, StopSpeed;
        public long Position;
        public bool Jogging;
        public ushort JogDir;
        public uint IoStatus;
    }

    public static class LTDMC
    {
        static readonly Dictionary<(ushort, ushort), AxisState> axes = new Dictionary<(ushort, ushort), AxisState>();
        static readonly Dictionary<(ushort, ushort), ushort> outBits = new Dictionary<(ushort, ushort), ushort>();

        public static AxisState Axis(ushort CardNo, ushort axis)
        {
            if (!axes.TryGetValue((CardNo, axis), out var state))
                axes[(CardNo, axis)] = state = new AxisState();
            return state;
        }

        public static short dmc_set_s_profile(ushort CardNo, ushort axis, ushort s_mode, double s_para)
        {
            Axis(CardNo, axis).SFactor = s_para;
            return 0;
        }

        public static short dmc_set_profile(ushort CardNo, ushort axis, double Min_Vel, double Max_Vel, double Tacc, double Tdec, double stop_vel)
        {
            var a = Axis(CardNo, axis);
            (a.StartSpeed, a.MaxSpeed, a.AccTime, a.DecTime, a.StopSpeed) = (Min_Vel, Max_Vel, Tacc, Tdec, stop_vel);
            return 0;
        }

        public static short dmc_vmove(ushort CardNo, ushort axis, ushort dir)
        {
            var a = Axis(CardNo, axis);
            a.Jogging = true;
            a.JogDir = dir;
            return 0;
        }

        public static short dmc_pmove(ushort CardNo, ushort axis, int Dist, ushort posi_mode)
        {
            var a = Axis(CardNo, axis);
            // A real card only starts the move here and the axis reaches its end over time; this
            // stub sets Position at once and treats any posi_mode but 0 as absolute.
            a.Position = posi_mode == 0 ? a.Position + Dist : Dist;
            return 0;
        }

        public static short dmc_write_outbit(ushort CardNo, ushort bitno, ushort on_off)
        {
            outBits[(CardNo, bitno)] = on_off;
            return 0;
        }

        public static short dmc_read_outbit(ushort CardNo, ushort bitno)
        {
            return (short)(outBits.TryGetValue((CardNo, bitno), out var v) ? v : 0);
        }

        public static uint dmc_axis_io_status(ushort CardNo, ushort axis)
        {
            return Axis(CardNo, axis).IoStatus;
        }
    }
}
