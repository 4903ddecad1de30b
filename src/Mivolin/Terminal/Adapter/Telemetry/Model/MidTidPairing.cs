/*
 * Groups one Mid value with an ordered list of Tid strings and drops a repeated Tid, keeping the
 * first occurrence. Equality compares Mid and the Tids in order, so the same Tids added in a
 * different order make unequal pairings. The hash folds in the same values in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace Mivolin.Terminal.Adapter.Telemetry.Model
{
    public class MidTidPairing
    {
        public string Mid { get; private set; }

        /// <summary>
        /// Duplicate checks use List.Contains, a linear scan, in both the constructor and AddTid.
        /// </summary>
        private List<string> tids { get; set; }

        public MidTidPairing(string mid, string[] tids)
        {
            // A null Mid is rejected. A null tids array just gives an empty list.
            if(mid == null) throw new ArgumentNullException("mid");

            Mid = mid;
            this.tids = new List<string>();

            if (tids != null)
            {
                foreach (var tid in tids)
                {
                    if (!this.tids.Contains(tid))
                    {
                        this.tids.Add(tid);
                    }
                }
            }
        }

        public MidTidPairing(string mid) : this(mid, null)
        {
        }

        public void AddTid(string newTid)
        {
            if (!tids.Contains(newTid))
            {
                tids.Add(newTid);
            }
        }

        public string[] GetTids()
        {
            // Returns a copy, so callers cannot change the pairing's list through it.
            return tids.ToArray();
        }

        public override bool Equals(object obj)
        {
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }

            var other = obj as MidTidPairing;
            return other != null && Mid.Equals(other.Mid) &&
                   Enumerable.SequenceEqual(this.tids, other.tids);
        }

        public override int GetHashCode()
        {
            var hash = 27;
            // Starts at 27 and computes 13*hash + value hash for Mid and then each Tid. Under
            // default unchecked arithmetic, large results wrap rather than throw.
            hash = (13 * hash) + Mid.GetHashCode();
            foreach (var tid in tids)
            {
                hash = (13 * hash) + tid.GetHashCode();
            }
            return hash;
        }

        public override string ToString()
        {
            return "MidTidPairing { Mid: " + Mid + " , Tids: [" + string.Join(", ", tids.ToArray()) + "] }";
        }
    }
}
