// Stand-in for the devices behind the driver wrapper: the DP and PNIO datasets a station of the
// simulated plant keeps.
using System;
using System.Collections.Generic;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public partial class S7DWStation
    {
        public const int DATASET_DP = 1;
        public const int DATASET_PNIO = 2;

        /// <summary>
        /// Datasets keyed by (kind, slot, subslot, index); DP datasets have subslot 0.
        /// </summary>
        public Dictionary<Tuple<int, int, int, int>, byte[]> Datasets { get; } = new Dictionary<Tuple<int, int, int, int>, byte[]>();
    }
}
