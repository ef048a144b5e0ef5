/*
 * Decides online status by sending one synchronous ping to a fixed public host, which blocks the
 * calling thread. Only a Success reply counts. Any other status, or any exception such as a failed
 * name lookup, yields false.
 */
using System;
using System.Net.NetworkInformation;

namespace LiftingGear_Windows.Classes
{
    class InternetChecker
    {
        public static bool CheckForInternetConnection()
        {
            try
            {
                Ping myPing = new Ping();
                String host = "www.google.com.pk";
                PingReply reply = myPing.Send(host);
                if (reply.Status.ToString() == "Success")
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
