/*
 * Value type pairing start and end integers with power and temperature lists.
 */
using System.Collections.Generic;

namespace EvsaTix.src.Station.Assistant
{
    public struct SolderingInfo
    {
        public int start;
        public int end;
        public List<int> power;
        public List<int> temperature;
    }
}
