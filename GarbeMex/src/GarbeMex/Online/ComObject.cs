using System;
using System.Runtime.InteropServices;

namespace GarbeMex.Online
{
    /// <summary>
    /// Script bridge that passes URLs from a hosted page.
    /// </summary>
    [ComVisible(true)]
    public class ComObject
    {
        public event Action<string> ReceiveUrlEvent;

        public void receiveUrl(string urlData)
        {
            // Copy first so an unsubscribe between the null check and the call cannot cause a null
            // reference.
            Action<string> handler = ReceiveUrlEvent;
            if (handler != null)
            {
                handler(urlData);
            }
        }
    }
}
