/*
 * Plain holder of station usage counters, each a public field starting at zero and read or written
 * directly with no checks or limits.
 */
namespace LannoTia.Stations.Domain.Ports
{
    public class CountersData
    {
        #region PUBLIC_ATTRIBUTES
        /// <summary>
        /// GLOBAL_COUNTER is 0 and PARTIAL_COUNTER is 1; no field in this class refers to them.
        /// </summary>
        public enum CounterTypes
        {
            GLOBAL_COUNTER = 0,
            PARTIAL_COUNTER = 1
        }

        public int ContPlugMinutes = 0;
        public int ContWorkMinutes = 0;
        public int ContWorkCycles = 0;
        public int ContIdleMinutes = 0;
        public int ContSleepMinutes = 0;
        public int ContHiberMinutes = 0;
        public int ContSleepCycles = 0;
        public int ContDesoldCycles = 0;
        public int ContSuctionCycles = 0;
        /// <summary>
        /// The only counter typed long, so it can hold totals past the int range of the others.
        /// </summary>
        public long ContTinLength = 0;
        public int ContWorkIntakeMinutes = 0;
        public int ContStandIntakeMinutes = 0;
        public int ContWorkMinutes_Power = 0;
        public int ContWorkMinutes_Temp = 0;
        public int ContWorkMinutes_Profile = 0;
        public int ContWorkCycles_Power = 0;
        public int ContWorkCycles_Temp = 0;
        public int ContWorkCycles_Profile = 0;
        public int ContCleaningContinuousModeMinutes = 0;
        public int ContCleaningDetectionModeMinutes = 0;
        public int ContDoorOpenCycles = 0;
        #endregion
    }
}
