namespace LannoTia.Stations.Domain.Profiles
{
    /// <summary>
    /// Contains the temperature and time information of a point in time in a PM/PH profile.
    /// </summary>
    public class CProfileDataPoint_PH
    {
        #region PUBLIC_ATTRIBUTES
        /// <summary>
        /// Seconds past since the profile teaching started
        /// </summary>
        public short time;
        /// <summary>
        /// Value of the tip's temperature in this point of the profile (in hundredths of a Celsius degree)
        /// </summary>
        public short value;
        #endregion
    }
}
