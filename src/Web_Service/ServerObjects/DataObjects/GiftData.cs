/*
 * One gift: its id, status, sender, source, expiry countdown and valuables. CompareTo ranks gifts
 * by status and then by expiry, IsValid checks the fields a gift needs, and ToString writes the
 * fields line by line.
 */
using System;
using System.Collections.Generic;
using System.Text;

using MideRel.Extensions;

namespace Web_Service.ServerObjects.DataObjects
{
    public class GiftData : IComparable<GiftData>
    {
        /// <summary>
        /// In an ascending sort, 1 places this gift after the other one and -1 places it before.
        /// </summary>
        private const int PRECEDS_OTHER = 1;
        private const int FOLLOWING_AFTER_OTHER = -1;

        public enum GiftStatusType
        {
            New = 0,
            Pending = 1,
        }

        public enum SourceType
        {
            Player = 0,
            GameServer = 1,
            CRM = 2
        }

        public string GiftId;
        public GiftStatusType Status;
        public GiftPlayer From;
        public SourceType Source;
        public int ExpiresInSecs;
        public List<ValuablesAmountData> Valuables;

        public bool IsClaimed { get; set; }

        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.AppendLine("GiftData:");
            sb.AppendLine("GiftId = " + GiftId);                                                    sb.AppendLine("Status = " + Status);
            sb.AppendLine("From = " + From);                                                        sb.AppendLine("Source = " + Source);
            // Valuables are printed only when the list is non-null and has entries, each through
            // ToStringNullOk.
            sb.AppendLine("ExpiresInSecs = " + ExpiresInSecs);                                      if (!Valuables.IsNullOrEmpty())
            {
               sb.AppendLine("ExpiresInSecs:");                                                     
               foreach (ValuablesAmountData valuab in Valuables)
               {
                   sb.AppendLine(valuab.ToStringNullOk());
               }
            }

            return sb.ToString();
        }

        /// <summary>
        /// New gifts sort before Pending ones; for the same status, or any other status value, the
        /// gift that expires sooner comes first. Example: a New gift at 60 against a Pending gift
        /// at 10 gives -1, and two New gifts at 60 and 10 give 1. other must not be null.
        /// </summary>
        public int CompareTo(GiftData other)
        {
            int isSmaller = ExpiresInSecs.CompareTo(other.ExpiresInSecs);
            if ((Status == GiftStatusType.New) && (other.Status == GiftStatusType.Pending))
            {
                return FOLLOWING_AFTER_OTHER;
            }
            else if ((Status == GiftStatusType.New) && (other.Status == GiftStatusType.New))
            {
                return isSmaller;
            }
            else if ((Status == GiftStatusType.Pending) && (other.Status == GiftStatusType.New))
            {
                return PRECEDS_OTHER;
            }
            else  // SR: Here we cannot assume that it's the (other.GiftStatusType == GiftStatusType.Pending) situation only because in case where there are too new gifts - the grid filling with the gifts doesn't include the pending statuses
            {
                return isSmaller;
            }
        }

        /// <summary>
        /// Needs a non-empty GiftId, a sender object and at least one valuable, and player gifts
        /// also need a non-empty PlayerId. Testing result first keeps a null From from being read.
        /// A GameServer gift with a null PlayerId passes, while the same gift from a player fails.
        /// </summary>
        private bool GetIsValid()
        {
            bool result = (!string.IsNullOrEmpty(GiftId) && From != null && Valuables != null && Valuables.Count > 0);
            if (Source == SourceType.Player && result)
            {
                result &= (!string.IsNullOrEmpty(From.PlayerId));
            }

            return result;
        }

        public bool IsValid
        {
            get { return GetIsValid(); }
        }
    }
}
