/*
 * Tests connectivity by sending one synchronous ICMP ping to a fixed public host. It returns true
 * only for a Success reply. Any exception, such as a failed name lookup, yields false instead of
 * propagating.
 */
using System.Net.NetworkInformation;

namespace LiftingGear_Windows.Classes
{
    class InternetChecker
    {
        public static bool CheckForInternetConnection()
        {
            try
            {
                var myPing = new Ping();
                PingReply reply = myPing.Send("www.google.com.pk");
                if (reply.Status.ToString() == "Success")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
