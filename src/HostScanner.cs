/*
 * Finds which addresses in an IpRangeSet answer a ping. ScanHosts and ScanHostsWorker walk the
 * range and send one asynchronous Ping per address, pausing a little longer as the count grows.
 * They then block in WaitForReplies until every PingCompleted callback has run or progress stalls.
 * The callbacks run on other threads and share sentCount, completedCount and results with the
 * scanning thread; both counters are reset when a scan starts. PingHost is a separate synchronous
 * check of one host.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;

internal sealed class HostScanner
{
    /// <summary>
    /// Reachable addresses are the keys; the value is always 0, so only the key set carries
    /// meaning. Callbacks write to it under a lock on this object.
    /// </summary>
    private Dictionary<string, int> results = new Dictionary<string, int>();
    /// <summary>
    /// Incremented atomically by OnPingCompleted and compared against sentCount by WaitForReplies.
    /// </summary>
    private int completedCount = 0;
    private int sentCount = 0;
    /// <summary>
    /// Per-ping timeout in milliseconds; WaitForReplies also sleeps timeout + 1000 ms between
    /// progress checks.
    /// </summary>
    private int timeout = 2000;

    public HostScanner()
    {
    }

    internal Dictionary<string, int> ScanHosts(IpRangeSet range)
    {
        results = new Dictionary<string, int>();

        // With no network available, an empty dictionary is returned and nothing is sent.
        if (!NetworkInterface.GetIsNetworkAvailable())
        {
            return results;
        }

        completedCount = 0;
        sentCount = 0;
        byte[] buffer = Encoding.ASCII.GetBytes(ResourceStrings.ResolveString(429125404));
        int baseDelay = 1;
        int delay = baseDelay;
        range.Reset();

        string address;
        // NextAddress returns an empty string once the range is exhausted, which ends the loop.
        while ((address = range.NextAddress()) != string.Empty)
        {
            Ping ping = new Ping();
            ping.PingCompleted += new PingCompletedEventHandler(OnPingCompleted);
            sentCount++;
            // The pause grows by 1 ms per 1000 sends: 1 ms up to send 999, 2 ms from send 1000, 3
            // ms from send 2000. It stops being recalculated once it reaches 100 ms, at send
            // 99000.
            if (delay < 100)
            {
                delay = baseDelay + sentCount / 1000;
            }
            Thread.Sleep(delay);
            // Parse sits outside the try, so an unparsable address throws out of the scan; only
            // SendAsync exceptions are logged and skipped.
            IPAddress ip = IPAddress.Parse(address);
            try
            {
                ping.SendAsync(ip, timeout, buffer, null);
            }
            catch (Exception ex)
            {
                Trace.TraceWarning(ResourceStrings.ResolveString(429125371) + ex.ToString());
            }
        }

        Trace.TraceInformation(string.Concat(ResourceStrings.ResolveString(429125343), baseDelay, ResourceStrings.ResolveString(429125290), delay));
        // Blocks until the callbacks catch up or stall, so the returned dictionary holds every
        // success reported before then.
        WaitForReplies();
        return results;
    }

    /// <summary>
    /// Same scan as ScanHosts, taking the range as an object to fit a thread-start signature. It
    /// does not replace results, so reachable addresses from earlier runs stay in the dictionary.
    /// </summary>
    internal void ScanHostsWorker(object state)
    {
        IpRangeSet range = (IpRangeSet)state;

        if (!NetworkInterface.GetIsNetworkAvailable())
        {
            return;
        }

        completedCount = 0;
        sentCount = 0;
        range.Reset();
        byte[] buffer = Encoding.ASCII.GetBytes(ResourceStrings.ResolveString(429125404));
        int baseDelay = 1;
        int delay = baseDelay;

        string address;
        while ((address = range.NextAddress()) != string.Empty)
        {
            Ping ping = new Ping();
            ping.PingCompleted += new PingCompletedEventHandler(OnPingCompleted);
            sentCount++;
            if (delay < 100)
            {
                delay = baseDelay + sentCount / 1000;
            }
            Thread.Sleep(delay);
            IPAddress ip = IPAddress.Parse(address);
            try
            {
                ping.SendAsync(ip, timeout, buffer, null);
            }
            catch (Exception ex)
            {
                Trace.TraceWarning(ResourceStrings.ResolveString(429125371) + ex.ToString());
            }
        }

        Trace.TraceInformation(string.Concat(ResourceStrings.ResolveString(429125343), baseDelay, ResourceStrings.ResolveString(429125290), delay));
        WaitForReplies();
    }

    /// <summary>
    /// Polls every timeout + 1000 ms (3000 ms by default). A round in which completedCount did not
    /// move ends the wait and returns the number still outstanding; otherwise it returns 0 once all
    /// sent pings completed. Example: 500 sent and 480 done, then still 480 after 3 s, returns 20.
    /// </summary>
    private int WaitForReplies()
    {
        Trace.TraceInformation(ResourceStrings.ResolveString(429125305), sentCount, completedCount);
        int lastCompleted = completedCount;

        while (sentCount != completedCount)
        {
            Thread.Sleep(timeout + 1000);
            if (lastCompleted == completedCount)
            {
                int missing = sentCount - completedCount;
                Trace.TraceInformation(string.Concat(ResourceStrings.ResolveString(429125226), missing, ResourceStrings.ResolveString(429125168)));
                return missing;
            }
            lastCompleted = completedCount;
            Trace.TraceInformation(ResourceStrings.ResolveString(429125305), sentCount, completedCount);
        }

        Trace.TraceInformation(ResourceStrings.ResolveString(429125047));
        return 0;
    }

    internal void OnPingCompleted(object sender, PingCompletedEventArgs e)
    {
        try
        {
            // Counted first, so a callback that throws below still counts toward WaitForReplies.
            Interlocked.Increment(ref completedCount);
            // e.Reply can be null when the ping ended in error; the exception that follows is
            // caught and logged by the null branch below.
            if (e.Reply.Status == IPStatus.Success)
            {
                lock (results)
                {
                    // Indexer assignment, so a duplicate reply overwrites the entry instead of
                    // throwing.
                    results[e.Reply.Address.ToString()] = 0;
                }
            }
        }
        catch (Exception ex)
        {
            if (e.Reply != null)
            {
                Trace.TraceError(ResourceStrings.ResolveString(429125017), e.Reply.Address, e.Reply.Status, Environment.NewLine + ex.ToString());
            }
            else
            {
                Trace.TraceError(ResourceStrings.ResolveString(429124949), Environment.NewLine + ex.ToString());
            }
        }
        (sender as IDisposable).Dispose();
    }

    /// <summary>
    /// Sends one synchronous ping with a 1000 ms timeout; any exception maps to IPStatus.Unknown,
    /// and the Ping is disposed in finally either way.
    /// </summary>
    internal static IPStatus PingHost(string host)
    {
        Ping ping = new Ping();
        IPStatus status = IPStatus.Success;
        PingReply reply = null;
        try
        {
            byte[] buffer = Encoding.ASCII.GetBytes(ResourceStrings.ResolveString(429125404));
            int pingTimeout = 1000;
            reply = ping.Send(host, pingTimeout, buffer);
            status = reply.Status;
        }
        catch (Exception ex)
        {
            status = IPStatus.Unknown;
            Trace.TraceError(ResourceStrings.ResolveString(429124925) + host + ResourceStrings.ResolveString(429124872) + ex.ToString());
            if (reply != null)
            {
                Trace.TraceError(reply.Status.ToString());
                if (reply.Options != null)
                {
                    Trace.TraceError(reply.Options.ToString());
                }
            }
        }
        finally
        {
            ping.Dispose();
        }
        return status;
    }
}
