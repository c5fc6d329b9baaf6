using EvsaTix.Station;
using EvsaTix.Units;

namespace DataMILEVIA
{
	/// <summary>
	/// 
	/// Continuous mode queue (combining data from HA channels) for stations in which the fetch channel is not required
	/// 
	/// </summary>
	internal class ContinuousModeQueue_HA : ContinuousModeQueue
	{
		private struct stAcumPortData
		{
			public int temperatureUTI;
			public int externalTC1_TempUTI;
			public int externalTC2_TempUTI;
			public int power;
			public int flow;
		};

		private stAcumPortData[] m_acumData;

		protected override void InitializeData()
		{ 
			// One accumulator per counted port, sized from the status given at initialization.
			m_acumData = new stAcumPortData[m_continuousModeStatus.PortCount()];
		}

        /// <summary>
        /// This queue type does not use assistant data, so calls are ignored.
        /// </summary>
        public override void SetSolderingAssistantData(bool isSoldering, bool isCalibrating, int tenthsOfSecondSoldering, Port port)
        {

        }
    }
}
