/*
 * Abstract base for screen tracking: every concrete subclass implements TrackScreen and can use
 * the protected TrackerId.
 */
using System;

namespace ZalneNex.Shared.Services
{
    public abstract class TrackingService
    {
        public abstract void TrackScreen(TrackingScreen screen);
        public virtual Boolean TrackingEnabled { get; set; }

        protected string TrackerId
        {
            get
            {
                return "UA-XXXXXXXX-X";
            }
        }
    }
}
