/*
 * Detector states and the record of one soldering: start and end as sample counts (-1 when unset),
 * plus power and temperature samples.
 */
using System.Collections.Generic;

namespace PelviTo.DetectSoldering
{
    public enum SolderingStatus { Calibrating, Waiting, Ready, Soldering }
    public struct SolderingInfo
    {
        public int start;
        public int end;
        public List<int> power;
        public List<int> temperature;
    }

}
