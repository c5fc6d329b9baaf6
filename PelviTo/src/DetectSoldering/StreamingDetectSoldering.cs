/*
 * Detects soldering from a stream of power and temperature samples in two phases. While no
 * detection algorithms exist, each sample passed to Add goes to a calibration algorithm. When that
 * algorithm raises IsCalibrated, SelectAlgorithm reads the configuration entries matching
 * Regulation and Tool and keeps at most one per algorithm type. It builds those algorithms and
 * seeds them with the calibration's measured power and temperature spread, maintenance power,
 * selected temperature and sample count. From then on every sample goes to each built algorithm,
 * and one whose status turns to Soldering becomes the selected algorithm that Status,
 * GetSolderingInfo and the power properties read from.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PelviTo.DetectSoldering.Algorithms;
using Newtonsoft.Json.Linq;

namespace PelviTo.DetectSoldering
{
    /// <summary>
    /// Streaming soldering detection. After calibration it runs the algorithms configured for the
    /// current tool and regulation type.
    /// It returns <see cref="Status"/> and can then be queried for start time, end time and the
    /// filtered values: <see cref="GetSolderingInfo"/>.
    /// </summary>
    public class StreamingDetectSoldering : IDetectSoldering
    {
        /// <summary>
        /// Number of samples passed to Add; copied into each algorithm built after calibration so
        /// its count continues from this value.
        /// </summary>
        private int _processedElements;
        /// <summary>
        /// Detection algorithms built by SelectAlgorithm; empty until calibration completes, and it
        /// stays empty if no configuration entry matches Regulation and Tool.
        /// </summary>
        private readonly List<Algorithm> _algorithms;
        /// <summary>
        /// Starts as the calibration algorithm, which is never in _algorithms, and is replaced only
        /// when a built algorithm reports Soldering; until then status, info and power values come
        /// from the calibration algorithm.
        /// </summary>
        private Algorithm _selectedAlgorithm;
        /// <summary>
        /// Read only once, when calibration completes, so later changes to this object have no
        /// effect on the algorithms already built.
        /// </summary>
        private readonly JObject _configuration;

        /// <inheritdoc />
        public double MaintenancePower => _selectedAlgorithm.MaintenancePower;

        /// <inheritdoc />
        public double PowerStd => _selectedAlgorithm.PowerStd;

        /// <summary>
        /// Tool regulation type.
        /// </summary>
        public int Regulation { get; set; }

        /// <inheritdoc />
        public int SelectedTemperature
        {
            get => _selectedAlgorithm.SelectedTemperature;
            set
            {
                // Setting fans out to every built algorithm and also to the selected one, because
                // before any detection the selected algorithm is the calibration algorithm, which
                // the list does not contain.
                _algorithms.ForEach(x => x.SelectedTemperature = value);
                _selectedAlgorithm.SelectedTemperature = value;
            }
        }

        /// <summary>
        /// Tool type, e.g. t210, t245 or t470. It is used for configuration selection.
        /// </summary>
        public string Tool { get; set; }

        /// <inheritdoc />
        public SolderingStatus Status
        {
            get
            {
                // A Soldering state on the selected algorithm takes precedence over everything
                // else.
                if (_selectedAlgorithm.Status == SolderingStatus.Soldering)
                {
                    return _selectedAlgorithm.Status;
                }

                // Otherwise any built algorithm in Waiting makes the whole detector report
                // Waiting; for example, a selected algorithm not soldering plus one Waiting
                // algorithm out of three yields Waiting.
                if (_algorithms.Any(x => x.Status == SolderingStatus.Waiting))
                {
                    return SolderingStatus.Waiting;
                }

                // Before calibration the list is empty, so this returns the calibration
                // algorithm's status.
                return _selectedAlgorithm.Status;
            }
        }

        /// <summary>
        /// Initialize a streaming classificator. The default configuration is used when none is given.
        /// </summary>
        /// <param name="configuration">Json configuration containing algorithms parameters</param>
        public StreamingDetectSoldering(JObject configuration = null)
        {
            // A null argument falls back to the built-in table.
            _configuration = configuration ?? DefaultConfiguration();

            _selectedAlgorithm = new CalibrationAlgorithm();
            // The handler runs at most once, because SelectAlgorithm unsubscribes itself before
            // building the detection algorithms.
            _selectedAlgorithm.IsCalibrated += SelectAlgorithm;

            _algorithms = new List<Algorithm>();
        }

        /// <inheritdoc />
        public SolderingInfo GetSolderingInfo()
        {
            // Delegates to the selected algorithm, so before any detection this reports the
            // calibration algorithm's info.
            return _selectedAlgorithm.GetSolderingInfo();
        }

        /// <summary>
        /// Feeds one sample and returns the running sample count, which is 1 after the first call.
        /// </summary>
        public int Add(int valuePower, int valueTemp, bool toolOutsideStand, bool x = false, bool _2 = false)
        {
            _processedElements++;
            // Captured once before the loop, so when several algorithms switch to Soldering on the
            // same sample the condition below holds for each, and the last one in list order ends
            // up selected.
            var previousStatus = _selectedAlgorithm.Status == SolderingStatus.Soldering;
            // Samples reach the calibration algorithm only while no detection algorithms exist;
            // once SelectAlgorithm has filled the list, the calibration algorithm receives no more
            // samples. If no entry matched, the list stays empty and calibration keeps receiving
            // every sample.
            if (_algorithms.Count == 0)
            {
                _selectedAlgorithm.Add(valuePower, valueTemp, toolOutsideStand);
            }

            // The loop runs over whatever the list holds after the calibration call above; every
            // built algorithm gets each sample, selected or not, so unselected algorithms keep
            // tracking the signal.
            foreach (var algorithm in _algorithms)
            {
                // Status before this sample, so that only a transition into Soldering counts, not
                // an ongoing one.
                var status = algorithm.Status == SolderingStatus.Soldering;
                algorithm.Add(valuePower, valueTemp, toolOutsideStand);
                var currentStatus = algorithm.Status == SolderingStatus.Soldering;

                if (!previousStatus && // We still did not announce a soldering
                    !status && // Previous state was not soldering
                    currentStatus) // This algorithm has detected a soldering
                {
                    // Switching selection changes which algorithm Status, GetSolderingInfo,
                    // MaintenancePower and PowerStd read from; while the selected algorithm is
                    // soldering, previousStatus is true and no other algorithm can take over.
                    _selectedAlgorithm = algorithm;
                }
            }

            // Counted even for samples that only reached the calibration algorithm.
            return _processedElements;
        }

        /// <summary>
        /// Secondary method used to update algorithms.
        /// It is called when the selected algorithm is calibrated (<see cref="Algorithm.IsCalibrated"/>).
        /// </summary>
        private void SelectAlgorithm()
        {
            // Detach first so the handler cannot run a second time for the same calibration
            // algorithm.
            _selectedAlgorithm.IsCalibrated -= SelectAlgorithm;

            // Chosen configuration entry per algorithm type; because entries are keyed by the type
            // string, at most one algorithm of each type is built.
            var first = new Dictionary<string, JObject>();
            var currentStd = new Dictionary<string, double>();

            // A supplied configuration must have the same shape as DefaultConfiguration: an array
            // of entries under key "_".
            var configurations = (JArray)_configuration["_"];
            for (var i = 0; i < configurations.Count; i++)
            {
                var c = (JObject)configurations[i];
                // The value is converted to a string and parsed, so regulationType may be stored
                // as a JSON number or as a numeric string.
                var regulationType = int.Parse((string)c["regulationType"]);
                var tool = (JArray)c["tool"];

                // An entry applies only when its regulationType equals Regulation and its tool
                // list contains Tool in lower case, so tool names in the configuration must be
                // lower case and Tool must be set before calibration completes.
                if (regulationType != Regulation ||
                    tool.FirstOrDefault(x => x.ToString() == Tool.ToLower()) == null)
                {
                    continue;
                }

                var type = (string)c["type"];
                // Types other than the three handled below match no case and are ignored.
                switch (type)
                {
                    case "zScorePower":
                        var std = double.Parse(((string)c["zScorePowerStd"]).Replace(',', '.'),
                            CultureInfo.InvariantCulture);
                        // Only entries whose configured spread exceeds the power spread measured
                        // during calibration are eligible; this continue moves to the next entry
                        // of the for loop.
                        if (std <= _selectedAlgorithm.PowerStd)
                        {
                            continue;
                        }

                        // Among eligible entries the smallest zScorePowerStd wins. With the
                        // default table for regulation 1 and t245 (6.5 and 49.5): a measured
                        // PowerStd of 3 keeps 6.5, one of 10 skips 6.5 and keeps 49.5, and one of
                        // 60 skips both, so no zScorePower algorithm is built.
                        if (!first.ContainsKey(type))
                        {
                            // First
                            first[type] = c;
                            currentStd.Add(type, std);
                        }

                        // For the first eligible entry this compares the entry with itself, so the
                        // replacement below does not happen.
                        var stdCurrent = double.Parse(((string)first[type]["zScorePowerStd"]).Replace(',', '.'),
                            CultureInfo.InvariantCulture);
                        if (std < stdCurrent)
                        {
                            // Lower std
                            first[type] = c;
                            currentStd[type] = std;
                        }

                        break;

                    case "zScoreTemp":
                        std = double.Parse(((string)c["zScoreTempStd"]).Replace(',', '.'),
                            CultureInfo.InvariantCulture);
                        // Same eligibility rule as for power, but checked against the temperature
                        // spread measured during calibration.
                        if (std <= _selectedAlgorithm.TempStd)
                        {
                            continue;
                        }

                        if (!first.ContainsKey(type))
                        {
                            // First
                            first[type] = c;
                            currentStd.Add(type, double.Parse(((string)c["zScoreTempStd"]).Replace(',', '.'),
                                CultureInfo.InvariantCulture));
                        }

                        // Keeps the eligible entry with the lowest zScoreTempStd, as in the power
                        // case.
                        if (std < double.Parse(((string)first[type]["zScoreTempStd"]).Replace(',', '.'),
                            CultureInfo.InvariantCulture))
                        {
                            // Lower std
                            first[type] = c;
                            currentStd[type] = double.Parse(((string)c["zScoreTempStd"]).Replace(',', '.'),
                                CultureInfo.InvariantCulture);
                        }

                        break;

                    case "slopePower":
                        // slopePower entries have no eligibility check. Dictionary.Add throws
                        // ArgumentException on a second matching slopePower entry, so a
                        // configuration may hold at most one per regulation type and tool.
                        first.Add(type, c);

                        break;
                }
            }

            // The dictionary's enumeration order sets the order of _algorithms, which in turn
            // decides which algorithm is selected when several detect soldering on the same
            // sample.
            foreach (var pair in first)
            {
                // Build algorithms
                var type = pair.Key;
                Algorithm algorithm = null;

                if (type == "zScorePower")
                {
                    // Commas are replaced by dots and parsing uses the invariant culture, so "1,3"
                    // and "1.3" both become 1.3. Every key read here must exist in the entry,
                    // because a missing key yields null and the ToString call then throws.
                    algorithm = new ZScorePower(
                        double.Parse(pair.Value["zScorePowerThreshold"].ToString()
                            .Replace(',', '.'), CultureInfo.InvariantCulture),
                        double.Parse(pair.Value["zScorePowerInfluence"].ToString()
                            .Replace(',', '.'), CultureInfo.InvariantCulture),
                        int.Parse(pair.Value["zScorePowerFilter"].ToString()),
                        int.Parse(pair.Value["zScorePowerLag"].ToString()),
                        double.Parse(pair.Value["zScorePowerStd"]
                            .ToString().Replace(',', '.'), CultureInfo.InvariantCulture),
                        int.Parse(pair.Value["zScorePowerDetectCountdown"].ToString()),
                        double.Parse(pair.Value["zScorePowerStopThreshold"]
                            .ToString().Replace(',', '.'), CultureInfo.InvariantCulture));
                }
                else
                {
                    if (type == "zScoreTemp")
                    {
                        // ZScoreTemp takes one argument fewer than ZScorePower: it has no stop
                        // threshold.
                        algorithm = new ZScoreTemp(
                            double.Parse(pair.Value["zScoreTempThreshold"].ToString()
                                .Replace(',', '.'), CultureInfo.InvariantCulture),
                            double.Parse(pair.Value["zScoreTempInfluence"].ToString()
                                .Replace(',', '.'), CultureInfo.InvariantCulture),
                            int.Parse(pair.Value["zScoreTempFilter"].ToString()),
                            int.Parse(pair.Value["zScoreTempLag"].ToString()),
                            double.Parse(pair.Value["zScoreTempStd"]
                                .ToString().Replace(',', '.'), CultureInfo.InvariantCulture),
                            int.Parse(pair.Value["zScoreTempDetectCountdown"].ToString()));
                    }
                    else
                    {
                        if (type == "slopePower")
                        {
                            // slopePowerLag and slopePowerFilter go through int.Parse, so these
                            // values must be whole numbers in the configuration.
                            algorithm = new SlopePower(
                                int.Parse(pair.Value["slopePowerLag"].ToString()
                                    .Replace(',', '.'), CultureInfo.InvariantCulture),
                                float.Parse(pair.Value["slopePower_a"].ToString().Replace(',', '.'),
                                    CultureInfo.InvariantCulture),
                                float.Parse(pair.Value["slopePower_b"].ToString()),
                                int.Parse(pair.Value["slopePowerFilter"].ToString()),
                                float.Parse(pair.Value["slopePowerStopThreshold"].ToString()
                                    .Replace(',', '.'), CultureInfo.InvariantCulture)
                            );
                        }
                    }
                }

                if (algorithm == null)
                {
                    continue;
                }

                // Seeds each new algorithm with values measured during calibration; at this point
                // _selectedAlgorithm is still the calibration algorithm.
                algorithm.MaintenancePower = _selectedAlgorithm.MaintenancePower;
                algorithm.PowerStd = _selectedAlgorithm.PowerStd;
                // Carries over the number of samples already seen, so the new algorithm's count
                // matches the one Add returns.
                algorithm.ProcessedElements = _processedElements;
                algorithm.SelectedTemperature = _selectedAlgorithm.SelectedTemperature;
                // Each algorithm joins the list only after all of its seed values are set, and Add
                // sends it samples from the next call on.
                algorithm.TempStd = _selectedAlgorithm.TempStd;

                // Incorporate algorithm
                _algorithms.Add(algorithm);
            }
        }

        /// <summary>
        /// Json object containing all algorithm configurations based on processed experiments.
        /// </summary>
        /// <returns>Json</returns>
        private JObject DefaultConfiguration()
        {
            // Entries are grouped by regulationType 0 to 3 and list the lower-case tool names they
            // apply to. Where one combination has several zScorePower entries, their increasing
            // zScorePowerStd values let SelectAlgorithm choose by the spread measured during
            // calibration. The default set holds only zScorePower and slopePower entries, so a
            // ZScoreTemp algorithm is built only from a supplied configuration.
            var inverted = new JArray
            {
                new JObject
                {
                    // Values are stored as JSON numbers; SelectAlgorithm converts each one to a
                    // string before parsing it.
                    ["regulationType"] = 0,
                    ["tool"] = new JArray {"t210", "pa"},
                    ["type"] = "slopePower",
                    ["slopePowerLag"] = 24,
                    ["slopePower_a"] = 0.001,
                    ["slopePower_b"] = 1.3,
                    ["slopePowerFilter"] = 8,
                    ["slopePowerStopThreshold"] = 0.1
                },
                new JObject
                {
                    ["regulationType"] = 0,
                    ["tool"] = new JArray {"t245", "ht", "ds", "dr"},
                    ["type"] = "zScorePower",
                    ["zScorePowerThreshold"] = 1.3,
                    ["zScorePowerInfluence"] = 0.1,
                    ["zScorePowerFilter"] = 1,
                    ["zScorePowerLag"] = 14,
                    ["zScorePowerStd"] = 11.0,
                    ["zScorePowerDetectCountdown"] = 14,
                    ["zScorePowerStopThreshold"] = 0.0
                },
                new JObject
                {
                    ["regulationType"] = 0,
                    ["tool"] = new JArray {"t245", "ht", "ds", "dr"},
                    ["type"] = "slopePower",
                    ["slopePowerLag"] = 24,
                    ["slopePower_a"] = 0.0009,
                    ["slopePower_b"] = 1.35,
                    ["slopePowerFilter"] = 8,
                    ["slopePowerStopThreshold"] = 0.05
                },
                new JObject
                {
                    ["regulationType"] = 1,
                    ["tool"] = new JArray {"nt105", "np105"},
                    ["type"] = "zScorePower",
                    ["zScorePowerThreshold"] = 1.3,
                    ["zScorePowerInfluence"] = 0.3,
                    ["zScorePowerFilter"] = 1,
                    ["zScorePowerLag"] = 11,
                    ["zScorePowerStd"] = 11.0,
                    ["zScorePowerDetectCountdown"] = 15,
                    ["zScorePowerStopThreshold"] = 0.0
                },
                new JObject
                {
                    ["regulationType"] = 1,
                    ["tool"] = new JArray {"nt105", "np105"},
                    ["type"] = "zScorePower",
                    ["zScorePowerThreshold"] = 1.4,
                    ["zScorePowerInfluence"] = 0.5,
                    ["zScorePowerFilter"] = 6,
                    ["zScorePowerLag"] = 6,
                    ["zScorePowerStd"] = 43.5,
                    ["zScorePowerDetectCountdown"] = 10,
                    ["zScorePowerStopThreshold"] = 0.0
                },
                new JObject
                {
                    ["regulationType"] = 1,
                    ["tool"] = new JArray {"nt105", "np105"},
                    ["type"] = "slopePower",
                    ["slopePowerLag"] = 25,
                    ["slopePower_a"] = 0.0059,
                    ["slopePower_b"] = 1.28,
                    ["slopePowerFilter"] = 7,
                    ["slopePowerStopThreshold"] = 0.15
                },
                new JObject
                {
                    ["regulationType"] = 1,
                    ["tool"] = new JArray {"t210", "pa"},
                    ["type"] = "slopePower",
                    ["slopePowerLag"] = 24,
                    ["slopePower_a"] = 0.0038,
                    ["slopePower_b"] = 1.32,
                    ["slopePowerFilter"] = 7,
                    ["slopePowerStopThreshold"] = 0.25
                },
                new JObject
                {
                    ["regulationType"] = 1,
                    ["tool"] = new JArray {"t245", "ht", "ds", "dr"},
                    ["type"] = "zScorePower",
                    ["zScorePowerThreshold"] = 1.0,
                    ["zScorePowerInfluence"] = 0.2,
                    ["zScorePowerFilter"] = 1,
                    ["zScorePowerLag"] = 7,
                    ["zScorePowerStd"] = 6.5,
                    ["zScorePowerDetectCountdown"] = 15,
                    ["zScorePowerStopThreshold"] = 0.0
                },
                new JObject
                {
                    ["regulationType"] = 1,
                    ["tool"] = new JArray {"t245", "ht", "ds", "dr"},
                    ["type"] = "zScorePower",
                    ["zScorePowerThreshold"] = 1.8,
                    ["zScorePowerInfluence"] = 0.2,
                    ["zScorePowerFilter"] = 4,
                    ["zScorePowerLag"] = 4,
                    ["zScorePowerStd"] = 49.5,
                    ["zScorePowerDetectCountdown"] = 9,
                    ["zScorePowerStopThreshold"] = 0.0
                },
                new JObject
                {
                    ["regulationType"] = 1,
                    ["tool"] = new JArray {"t245", "ht", "ds", "dr"},
                    ["type"] = "slopePower",
                    ["slopePowerLag"] = 30,
                    ["slopePower_a"] = 0.0014,
                    ["slopePower_b"] = 1.2,
                    ["slopePowerFilter"] = 6,
                    ["slopePowerStopThreshold"] = 0.0
                },
                new JObject
                {
                    ["regulationType"] = 1,
                    ["tool"] = new JArray {"t470"},
                    ["type"] = "zScorePower",
                    ["zScorePowerThreshold"] = 1.9,
                    ["zScorePowerInfluence"] = 0.7,
                    ["zScorePowerFilter"] = 4,
                    ["zScorePowerLag"] = 6,
                    ["zScorePowerStd"] = 25.0,
                    ["zScorePowerDetectCountdown"] = 11,
                    ["zScorePowerStopThreshold"] = 0.0
                },
                new JObject
                {
                    ["regulationType"] = 1,
                    ["tool"] = new JArray {"t470"},
                    ["type"] = "slopePower",
                    ["slopePowerLag"] = 28,
                    ["slopePower_a"] = 0.0087,
                    ["slopePower_b"] = 1.3,
                    ["slopePowerFilter"] = 9,
                    ["slopePowerStopThreshold"] = 0.0
                },
                new JObject
                {
                    ["regulationType"] = 2,
                    ["tool"] = new JArray {"t210", "pa"},
                    ["type"] = "slopePower",
                    ["slopePowerLag"] = 24,
                    ["slopePower_a"] = 0,
                    ["slopePower_b"] = 1.32,
                    ["slopePowerFilter"] = 7,
                    ["slopePowerStopThreshold"] = 0.25
                },
                new JObject
                {
                    ["regulationType"] = 2,
                    ["tool"] = new JArray {"t245", "ht", "ds", "dr"},
                    ["type"] = "zScorePower",
                    ["zScorePowerThreshold"] = 1.9,
                    ["zScorePowerInfluence"] = 0.4,
                    ["zScorePowerFilter"] = 4,
                    ["zScorePowerLag"] = 5,
                    ["zScorePowerStd"] = 49.5,
                    ["zScorePowerDetectCountdown"] = 10,
                    ["zScorePowerStopThreshold"] = 0.0
                },
                new JObject
                {
                    ["regulationType"] = 2,
                    ["tool"] = new JArray {"t245", "ht", "ds", "dr"},
                    ["type"] = "slopePower",
                    ["slopePowerLag"] = 24,
                    ["slopePower_a"] = 0,
                    ["slopePower_b"] = 1.32,
                    ["slopePowerFilter"] = 7,
                    ["slopePowerStopThreshold"] = 0.25
                },
                new JObject
                {
                    ["regulationType"] = 3,
                    ["tool"] = new JArray {"t210", "pa"},
                    ["type"] = "zScorePower",
                    ["zScorePowerThreshold"] = 1.0,
                    ["zScorePowerInfluence"] = 0.3,
                    ["zScorePowerFilter"] = 1,
                    ["zScorePowerLag"] = 9,
                    ["zScorePowerStd"] = 5.0,
                    ["zScorePowerDetectCountdown"] = 14,
                    ["zScorePowerStopThreshold"] = 0.0
                },
                new JObject
                {
                    ["regulationType"] = 3,
                    ["tool"] = new JArray {"t210", "pa"},
                    ["type"] = "zScorePower",
                    ["zScorePowerThreshold"] = 1.3,
                    ["zScorePowerInfluence"] = 0.4,
                    ["zScorePowerFilter"] = 1,
                    ["zScorePowerLag"] = 12,
                    ["zScorePowerStd"] = 14.0,
                    ["zScorePowerDetectCountdown"] = 13,
                    ["zScorePowerStopThreshold"] = 0.0
                },
                new JObject
                {
                    ["regulationType"] = 3,
                    ["tool"] = new JArray {"t210", "pa"},
                    ["type"] = "zScorePower",
                    ["zScorePowerThreshold"] = 1.8,
                    ["zScorePowerInfluence"] = 0.7,
                    ["zScorePowerFilter"] = 1,
                    ["zScorePowerLag"] = 5,
                    ["zScorePowerStd"] = 50.0,
                    ["zScorePowerDetectCountdown"] = 8,
                    ["zScorePowerStopThreshold"] = 0.0
                },
                new JObject
                {
                    ["regulationType"] = 3,
                    ["tool"] = new JArray {"t210", "pa"},
                    ["type"] = "slopePower",
                    ["slopePowerLag"] = 23,
                    ["slopePower_a"] = 0.0009,
                    ["slopePower_b"] = 1.31,
                    ["slopePowerFilter"] = 8,
                    ["slopePowerStopThreshold"] = 0.05
                },
                new JObject
                {
                    ["regulationType"] = 3,
                    ["tool"] = new JArray {"t245", "ht", "ds", "dr"},
                    ["type"] = "zScorePower",
                    ["zScorePowerThreshold"] = 1.0,
                    ["zScorePowerInfluence"] = 0.3,
                    ["zScorePowerFilter"] = 1,
                    ["zScorePowerLag"] = 9,
                    ["zScorePowerStd"] = 5.0,
                    ["zScorePowerDetectCountdown"] = 14,
                    ["zScorePowerStopThreshold"] = 0.0
                },
                new JObject
                {
                    ["regulationType"] = 3,
                    ["tool"] = new JArray {"t245", "ht", "ds", "dr"},
                    ["type"] = "zScorePower",
                    ["zScorePowerThreshold"] = 1.3,
                    ["zScorePowerInfluence"] = 0.4,
                    ["zScorePowerFilter"] = 1,
                    ["zScorePowerLag"] = 12,
                    ["zScorePowerStd"] = 14.0,
                    ["zScorePowerDetectCountdown"] = 13,
                    ["zScorePowerStopThreshold"] = 0.0
                },
                new JObject
                {
                    ["regulationType"] = 3,
                    ["tool"] = new JArray {"t245", "ht", "ds", "dr"},
                    ["type"] = "zScorePower",
                    ["zScorePowerThreshold"] = 1.8,
                    ["zScorePowerInfluence"] = 0.7,
                    ["zScorePowerFilter"] = 1,
                    ["zScorePowerLag"] = 5,
                    ["zScorePowerStd"] = 50.0,
                    ["zScorePowerDetectCountdown"] = 8,
                    ["zScorePowerStopThreshold"] = 0.0
                },
                new JObject
                {
                    ["regulationType"] = 3,
                    ["tool"] = new JArray {"t245", "ht", "ds", "dr"},
                    ["type"] = "slopePower",
                    ["slopePowerLag"] = 23,
                    ["slopePower_a"] = 0.0009,
                    ["slopePower_b"] = 1.31,
                    ["slopePowerFilter"] = 8,
                    ["slopePowerStopThreshold"] = 0.05
                }
            };

            // Wrapping the array under key "_" matches the lookup in SelectAlgorithm.
            return new JObject
            {
                ["_"] = inverted
            };
        }
    }
}
