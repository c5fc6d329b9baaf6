/*
 * Averages station samples for a soldering station's enabled ports over fixed windows and queues
 * one result per window. AddData adds each sample's power and temperature to per-port sums. Once
 * m_captureWindow samples have arrived, it divides the sums, copies the latest sample's port,
 * status and desoldering values, fills the soldering-assistant fields and appends the result to
 * m_dataList. Those assistant fields come either from the station's own sample or from values
 * stored by SetSolderingAssistantData, depending on a constructor flag. Both per-port arrays are
 * created in InitializeData and stay null until it has run.
 */
using EvsaTix.General;
using EvsaTix.Station;
using EvsaTix.Units;
using System.Security.Cryptography.X509Certificates;

namespace DataMILEVIA
{
    /// <summary>
    /// 
    /// Continuous mode queue (combining data from SOLD channels) for stations in which the fetch channel is not required
    /// 
    /// </summary>
    internal class ContinuousModeQueue_SOLD : ContinuousModeQueue
    {
        /// <summary>
        /// Running sums for one enabled port over the current window. They are kept as int and
        /// divided only when the window closes.
        /// </summary>
        private struct stAcumPortData
        {
            public int temperatureUTI;
            public int power;
        }

        //Data to send in each window. As the queue fetches data every X ms, we have to add up each window
        private stAcumPortData[] m_acumData;

        //Solder assistant data
        private stSolderingAssistantData[] _solderingAssistantData;
        /// <summary>
        /// When true, soldering and calibrating are copied from the station sample rather than from
        /// stored assistant data.
        /// </summary>
        private bool _nativeAssistantData;
        /// <summary>
        /// In native mode, this value is reported as tenthsOfSecondSoldering whenever the stored
        /// assistant data says the port is not soldering.
        /// </summary>
        private int _nativeAssistantTeenthOfSecondDelay;

        public ContinuousModeQueue_SOLD(bool nativeAssistantData, int nativeAssistantTeenthOfSecondDelay)
        {
            _nativeAssistantData = nativeAssistantData;
            _nativeAssistantTeenthOfSecondDelay = nativeAssistantTeenthOfSecondDelay;
        }

        protected override void InitializeData()
        {
            m_acumData = new stAcumPortData[m_continuousModeStatus.PortCount()];
            _solderingAssistantData = new stSolderingAssistantData[m_continuousModeStatus.PortCount()];
        }

        /// <summary>
        /// The last values pushed through SetSolderingAssistantData for one enabled port. They
        /// persist across windows until they are overwritten.
        /// </summary>
        private struct stSolderingAssistantData
        {
            public bool isSoldering;
            public bool isCalibrating;
            public int tenthsOfSecondSoldering;
        }

        public override void AddData(ContinuousModeData stationData)
		{
			// Note that data being added can come from different threads
			lock (syncObj)
			{
                    // Counts the samples in the current window. It is compared for equality with
                    // m_captureWindow and reset to 0 when a window closes.
                    m_captureMSCount += 1;
                    int iNum = 0;
                    // Enabled ports are packed into consecutive slots. With port1 and port3 on,
                    // station index 0 goes to slot 0 and index 2 goes to slot 1. Indexes past 3
                    // are never counted.
                    for(int i = 0; i < stationData.data.Length; i++)
                    {
                        if ((i == 0 && m_continuousModeStatus.port1) || 
                            (i == 1 && m_continuousModeStatus.port2) ||
                            (i == 2 && m_continuousModeStatus.port3) ||
                            (i == 3 && m_continuousModeStatus.port4))
                        {
                            m_acumData[iNum].power += ((ContinuousModePortData_SOLD)stationData.data[i]).power;
                            m_acumData[iNum].temperatureUTI += ((ContinuousModePortData_SOLD)stationData.data[i]).temperature.UTI;
                            iNum++;
                        }
                    }


                    // Example: with a window of 4 and power samples 10, 12, 14 and 17, the sum is
                    // 53, and 53 divided by 4 gives 13 because integer division drops the
                    // remainder. Temperature is averaged the same way.
                    if (m_captureMSCount == m_captureWindow)
					{
						// The sequence advances once per emitted result, not once per sample.
						m_userSequence += 1;

						ContinuousModeData aggregatedData = new ContinuousModeData
                        {
                            sequence = m_userSequence,
                            data = new EvsaTix.Station.ContinuousModePortData_SOLD[m_continuousModeStatus.PortCount()],
                        };

                        for (int i = 0; i < m_continuousModeStatus.PortCount(); i++)
                        {
                            aggregatedData.data[i] = new ContinuousModePortData_SOLD();
                        }

                        int j = 0;
                        for (int i = 0; i < stationData.data.Length; i++)
                        {
                            if ((i == 0 && m_continuousModeStatus.port1) ||
                                (i == 1 && m_continuousModeStatus.port2) ||
                                (i == 2 && m_continuousModeStatus.port3) ||
                                (i == 3 && m_continuousModeStatus.port4))
                            {
                                // Port, status and desoldering are not averaged; they are taken
                                // from the sample that closed the window.
                                ContinuousModePortData_SOLD portData = ((ContinuousModePortData_SOLD)aggregatedData.data[j]);
                                portData.power = this.m_acumData[j].power / this.m_captureWindow;
                                portData.temperature = new CTemperature(this.m_acumData[j].temperatureUTI / this.m_captureWindow);
                                portData.port = ((ContinuousModePortData_SOLD)stationData.data[i]).port;
                                portData.status = ((ContinuousModePortData_SOLD)stationData.data[i]).status;
                                portData.desoldering = ((ContinuousModePortData_SOLD)stationData.data[i]).desoldering;
                                // In native mode the flag is copied from the closing sample;
                                // otherwise the stored isSoldering becomes 1 or 0. Calibrating on
                                // the next line follows the same rule.
                                portData.soldering = (OnOff)(byte)(_nativeAssistantData ? (byte)((ContinuousModePortData_SOLD)stationData.data[i]).soldering : _solderingAssistantData[j].isSoldering ? 1 : 0);
                                portData.calibrating = (OnOff)(byte)(_nativeAssistantData ? (byte)((ContinuousModePortData_SOLD)stationData.data[i]).calibrating : _solderingAssistantData[j].isCalibrating ? 1 : 0);
                                // In native mode, this is the stored count while the stored data
                                // says soldering, and otherwise the constructor's delay value. In
                                // non-native mode it is always the stored count.
                                portData.tenthsOfSecondSoldering = _nativeAssistantData ? _solderingAssistantData[j].isSoldering ? _solderingAssistantData[j].tenthsOfSecondSoldering : _nativeAssistantTeenthOfSecondDelay : _solderingAssistantData[j].tenthsOfSecondSoldering;
                                // The sums are cleared per slot so that the next window starts
                                // from zero.
                                m_acumData[j].power = 0;
                                m_acumData[j].temperatureUTI = 0;

                                j++;
                            }
                        }

						m_dataList.Add(aggregatedData);
						m_captureMSCount = 0;
					}
            }
        }

        /// <summary>
        /// Stores values for one port. The Port value is cast to a station index from 0 to 3 and
        /// mapped to its packed slot: with port2 and port4 on, a value of 3 lands in slot 1. A port
        /// that is off or outside 0 to 3 changes nothing. ContinuousModeQueueListStation forwards
        /// this call to every queue.
        /// </summary>
        public override void SetSolderingAssistantData(bool isSoldering, bool isCalibrating, int tenthsOfSecondSoldering, Port port)
        {
            int portNum = (int)port;
            int iNum = 0;
            for (int i = 0; i < 4; i++)
            {
                if ((i == 0 && m_continuousModeStatus.port1) ||
                    (i == 1 && m_continuousModeStatus.port2) ||
                    (i == 2 && m_continuousModeStatus.port3) ||
                    (i == 3 && m_continuousModeStatus.port4))
                {
                    if (portNum == i)
                    {
                        _solderingAssistantData[iNum].isSoldering = isSoldering;
                        _solderingAssistantData[iNum].isCalibrating = isCalibrating;
                        _solderingAssistantData[iNum].tenthsOfSecondSoldering = tenthsOfSecondSoldering;
                    }

                    iNum++;
                }
            }
        }
    }
}
