/*
 * Sweeps an IP range with asynchronous ICMP echoes and collects the addresses that answered.
 * AsyncPing sends one Ping per address, pacing the sends with a short sleep, and counts them in
 * pingCounter. PingCompletedCallback counts each completion in pingCompletedCounter and adds
 * successful repliers to aliveIPs. PingWaiter then blocks until both counts match or completions
 * stop advancing, so AsyncPing returns only when the sweep is done or stalled. PingIP_old is a
 * separate synchronous check of one address.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.NetworkInformation;
using System.Threading;
using System.Net;
using System.Diagnostics;

namespace LANLANIA
{
    internal class Pinger
    {
        internal void AsyncPing(object oipRange)
        {
            IPRange ipRange = (IPRange)oipRange;
            // With no network available it returns at once, leaving the counters and aliveIPs as
            // they were.
            if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable()) 
            {
                return;
            }
            pingCompletedCounter = 0;
            pingCounter = 0;
           
            string sNextIP;
            // The enumerator is reset before GetNextIP is called; an empty string ends the range.
            ipRange.InitIPEnumerator();
           
            byte[] buffer = Encoding.ASCII.GetBytes("aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa");

            int sleep_start;
            int sleep = sleep_start = 1;
            while ((sNextIP = ipRange.GetNextIP()) != "")
            {
                Ping pingSender = new Ping();
                pingSender.PingCompleted += new PingCompletedEventHandler(PingCompletedCallback);
                pingCounter++;
                // The delay grows by 1 ms per 1000 sends and stops growing once it reaches 100.
                // For example, after 2500 sends it is 1 + 2 = 3 ms.
                if (sleep < 100)
                    sleep = sleep_start + pingCounter / 1000;
                Thread.Sleep(sleep); //course heavy cpu

                IPAddress address = IPAddress.Parse(sNextIP);
                try
                {
                    pingSender.SendAsync(address, pingTimeout, buffer, null);
                }
                catch (Exception ex)
                {
                    // No callback comes for a ping that was not sent: it is not counted, and its
                    // Ping object is disposed here.
                    pingCounter--;
                    pingSender.Dispose();
                    Trace.TraceWarning("SendAsync exception. "+ex.ToString());
                }              
            }
            Trace.TraceInformation("sleep_start="+sleep_start+", sleep="+sleep);
            // Its return value, the number of pings that never completed, is not used here.
            PingWaiter();
        }

        private int PingWaiter()
        {
            Trace.TraceInformation("pingCounter={0} , pingCompletedCounter={1}", pingCounter, pingCompletedCounter);
            int prePingCompletedCounter = pingCompletedCounter;
            // Each round waits pingTimeout plus one second, and a round with no new completions
            // ends the wait. Example: with 500 sent, 495 done after one round and still 495 after
            // the next, it returns 5.
            while (pingCounter != pingCompletedCounter)  
            {
                Thread.Sleep(pingTimeout + 1000);
                if (prePingCompletedCounter == pingCompletedCounter)
                {
                    int losePacketCounter = pingCounter - pingCompletedCounter;
                    Trace.TraceInformation("Ping counter is frozen. PingCompletedCallback was not executed " + losePacketCounter + " times. 1) just so happens 2)(?) something is wrong with the network 3)(?)fairwall (ICMP, TCP port 445)  4)lost packets?");
                    return losePacketCounter;
                }
                prePingCompletedCounter = pingCompletedCounter;
                Trace.TraceInformation("pingCounter={0} , pingCompletedCounter={1}", pingCounter, pingCompletedCounter);
            }
            Trace.TraceInformation("Ping completed.");
            return 0;
        }

        internal void PingCompletedCallback(object sender, PingCompletedEventArgs e)
        {
            try
            {
                // Counted before the status check, so failed and timed-out pings also count as
                // completed. Callbacks run on several threads at once.
                Interlocked.Increment(ref pingCompletedCounter);
                // If Reply is null, reading Status throws after the increment, and the catch logs
                // the error without an address.
                if (e.Reply.Status == IPStatus.Success)
                {
                    Trace.TraceInformation("Ping success " + e.Reply.Address);
                    if (e.Reply.Status == IPStatus.Success)
                        lock (aliveIPs) aliveIPs[e.Reply.Address.ToString()] = 0;
                }
            }
            catch (Exception ex)
            {
                if (e.Reply != null)
                    Trace.TraceError("PingCompletedCallback error for {0}: {1} {2} ", e.Reply.Address, e.Reply.Status, Environment.NewLine + ex.ToString());
                else
                {
                    Trace.TraceError("PingCompletedCallback error: {0} ", Environment.NewLine + ex.ToString());
                }
            }
            // Each Ping is disposed after its callback, whatever the outcome.
            if (sender is System.IDisposable) { ((IDisposable)sender).Dispose(); }
        }

        internal Dictionary<string, int> aliveIPs = new Dictionary<string, int>();
        internal int pingCompletedCounter = 0;
        internal int pingCounter = 0;
        /// <summary>
        /// Timeout in milliseconds for each async ping; PingWaiter's rounds are one second longer.
        /// </summary>
        int pingTimeout = 2000;

        /// <summary>
        /// Sends number synchronous pings with a 1000 ms timeout and returns only the last status.
        /// Example: number 3 gives three sends and the third's status. Number 0 leaves pingReply
        /// null, which ends in the catch with IPStatus.Unknown.
        /// </summary>
        internal IPStatus PingIP_old(string ip, int number)
        {
            Ping pingSender = new Ping();
            IPStatus ret = IPStatus.Success;
            PingReply pingReply = null;
            try
            {
                string sData = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
                byte[] buffer = Encoding.ASCII.GetBytes(sData);
                int pingTimeout = 1000;

                for (int i = 1; i <= number; i++)
                    pingReply = pingSender.Send(ip, pingTimeout, buffer);
                ret = pingReply.Status;
            }
            catch (Exception ex)
            {
                ret = IPStatus.Unknown;    
                Trace.TraceError(ip +": IP don't reply (exception). "+ ex.ToString());
                if (pingReply != null) 
                {
                    Trace.TraceError(pingReply.Status.ToString()); 
                    if (pingReply.Options != null) Trace.TraceError(pingReply.Options.ToString());
                }
            }
            pingSender.Dispose();
            return ret;
        }
    }
}
