/*
 * Holds a byte transform that XORs a buffer in place with a stream built from three seed bytes. It
 * also holds a launcher that attaches a new progress form to a ChangeReportWriter and starts it
 * through LongTaskRunner.
 */
using System.Xml.Schema;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Security.Principal;
using NetWrixLib;

internal static class ByteTransform
{
    /// <summary>
    /// iv needs at least three bytes. value is overwritten and returned, and each output byte also
    /// mixes in the previous input byte.
    /// </summary>
    public static byte[] ApplyKeystream(byte[] iv, byte[] value)
    {
        byte prev = iv[1];
        int keyLen = value.Length;
        prev = (byte)(keyLen + 11 ^ prev + 7);

        uint randSeed = (uint)iv[0] | (uint)iv[2] << 8;
        uint inc = (uint)(prev << 3);
        randSeed += inc;

        byte cur;
        ushort rnd16 = 0;
        for (int i = 0; i < keyLen; i++)
        {
            if (0 == (i & 1))
            {
                // One linear congruential step yields 16 bits, used as the low byte for even i and
                // the high byte for the next odd i.
                randSeed = randSeed * 214013 + 2531011;
                rnd16 = (ushort)(randSeed >> 16);
            }
            byte rnd8 = (byte)rnd16;
            rnd16 >>= 8;
            cur = value[i];
            value[i] = (byte)(cur ^ iv[1] ^ (byte)((prev + 3)) ^ rnd8);
            prev = cur;
        }

        return value;
    }
}

internal static class ProgressLauncher
{
    internal static void Launch(ChangeReportWriter writer)
    {

        ProgressBarF progressBar = new ProgressBarF();

        // The writer receives the progress form before the runner is built around both.
        writer.ProgressBar = progressBar;

        LongTaskRunner runner = new LongTaskRunner(progressBar, writer);



        progressBar.Do(runner);

    }


}
