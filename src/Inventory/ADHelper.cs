/*
 * Extension helpers for timers: turning a span into a crystal price at one crystal per started six
 * minutes, and formatting a span, or the time left until a UTC end point, as text of at most two
 * units.
 */
using System;

namespace Inventory
{
    public static class ADHelper
    {
        /// <summary>
        /// Divides minutes by Cristal2Minutes, subtracts DeltaOpenMinutes and rounds up, so a
        /// quotient up to 0.01 above a whole number rounds down: 30 or 30.03 minutes give 5, 31
        /// give 6, zero gives 0.
        /// </summary>
        public static int ConvertToCristals(this TimeSpan timeSpan)
        {
            return (int) Math.Ceiling((timeSpan.TotalMinutes/Cristal2Minutes) - DeltaOpenMinutes);
        }

        private const double DeltaOpenMinutes = 0.01;
        public static readonly float Cristal2Minutes = 6f;
        public static readonly TimeSpan ADTimerReward = new TimeSpan(0, 30, 0);
        public static readonly TimeSpan MinADLength = new  TimeSpan(0,0,10);

        /// <summary>
        /// The end point is compared with UtcNow, so it must be UTC; a past point gives a negative
        /// span and an empty string.
        /// </summary>
        public static string GetTimerString(this DateTime endTimePotint)
        {
            return GetTimerString(endTimePotint - DateTime.UtcNow);
        }

        /// <summary>
        /// Starts at the largest nonzero unit, then keeps the next unit even if zero, stopping at
        /// two parts: 1 day 0 hours 5 minutes shows days and 0 hours. Zero or negative spans give
        /// an empty string.
        /// </summary>
        public static string GetTimerString(this TimeSpan timerSpan)
        {
            string timersString = string.Empty;
            var maxParts = 2;
            var currentPart = 0;
            if (timerSpan.Days > 0)
            {
                timersString += timerSpan.Days + "д.";
                currentPart++;
            }
            if (timerSpan.Hours > 0 || currentPart > 0)
            {
                if (currentPart < maxParts)
                {
                    timersString += (currentPart > 0 ? " " : string.Empty) + timerSpan.Hours + "ч.";
                    currentPart++;
                }
            }
            if (timerSpan.Minutes > 0 || currentPart > 0)
            {
                if (currentPart < maxParts)
                {
                    timersString += (currentPart > 0 ? " " : string.Empty) + timerSpan.Minutes + "м.";
                    currentPart++;
                }

            }
            if (timerSpan.Seconds > 0 || currentPart > 0)
            {
                if (currentPart < maxParts)
                {
                    timersString += (currentPart > 0 ? " " : string.Empty) + timerSpan.Seconds + "с.";
                    currentPart++;
                }
            }

            return timersString;
        }
    }
}
