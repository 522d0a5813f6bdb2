/*
 * Runs one Pinger sweep over a range passed in as an object, then takes over the Pinger's
 * dictionary of addresses that replied.
 */
using System.Collections.Generic;

namespace LANLANIA
{
    internal class AsyncPingWorker
    {
        internal Dictionary<string, int> aliveIPs = new Dictionary<string, int>();
        internal AsyncPingWorker()
        {  
        }
        internal void AsyncPing(object ipRange)
        {
            Pinger p = new Pinger();
            p.AsyncPing((IPRange)ipRange);
            aliveIPs = p.aliveIPs;
        }
    }
}
