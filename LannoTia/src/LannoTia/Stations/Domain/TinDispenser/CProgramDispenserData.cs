/*
 * One dispenser program: a name, an on/off flag and three length and speed pairs, all starting
 * empty, off or zero.
 */
using LannoTia.Shared.App.Domain;

namespace LannoTia.Stations.Domain.TinDispenser
{
    public class CProgramDispenserData
    {
        #region PUBLIC_ATTRIBUTES
        public string Name = "";
        public OnOff Enabled = OnOff._OFF;
        public ushort Length_1 = 0;
        public ushort Speed_1 = 0;
        public ushort Length_2 = 0;
        public ushort Speed_2 = 0;
        public ushort Length_3 = 0;
        public ushort Speed_3 = 0;
        #endregion
    }
}
