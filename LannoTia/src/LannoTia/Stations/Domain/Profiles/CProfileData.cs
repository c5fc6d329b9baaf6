/*
 * Named profile whose raw bytes default to an empty array, not null.
 */
namespace LannoTia.Stations.Domain.Profiles
{
    public class CProfileData
    {
        #region PUBLIC_ATTRIBUTES
        public string Name;
        public byte[] Data = new byte[0];
        #endregion
    }
}
