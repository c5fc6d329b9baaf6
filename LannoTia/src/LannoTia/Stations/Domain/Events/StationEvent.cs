/*
 * Carries one station update: the controller and station it came from, plus an ordered list of
 * topic/payload pairs. Ext TC, port, tool and level start at -1 until set.
 */
using System.Collections.Generic;

namespace LannoTia.Stations.Domain.Events
{
    public class StationEvent
    {
        public StationEvent()
        {
            Events = new List<(string topic, object payload)>();
        }

        /// <summary>
        /// Getter only, so the list object stays fixed and callers append or read pairs in place;
        /// payload is object, so readers must cast.
        /// </summary>
        public List<(string topic, object payload)> Events { get; }
        public string StationControllerId { get; set; } = string.Empty;
        public string StationId { get; set; } = string.Empty;
        /// <summary>
        /// -1 default
        /// </summary>
        public int StationExtTc { get; set; } = -1;
        /// <summary>
        /// -1 default
        /// </summary>
        public int StationPort { get; set; } = -1;
        /// <summary>
        /// -1 default
        /// </summary>
        public int StationTool { get; set; } = -1;
        /// <summary>
        /// -1 default
        /// </summary>
        public int StationLevel { get; set; } = -1;
    }
}
