/*
 * Plain data holders: a named reference soldering buffer that starts empty, and a soldering result
 * with energy, similarity and soldering time in tenths of a second.
 */
using LannoTia.Stations.Domain.Ports;
using LannoTia.Shared.App.Domain;

namespace LannoTia.Stations.Domain.Assistant
{
    public class ReferenceSolderingData
    {
        #region Vars ...
        public string Name;
        public byte[] Data = new byte[] { };
        #endregion
    }

    public class SolderingResult
    {
        public int Energy;
        public int Similarity;
        public int TenthsOfSecondSoldering;
    }
}
