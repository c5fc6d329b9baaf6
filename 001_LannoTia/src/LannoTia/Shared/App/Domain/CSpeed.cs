namespace LannoTia.Shared.App.Domain
{
    /// <summary>
    /// A feeding speed, held in millimetres per second as the solder feeder reports it.
    /// </summary>
    public class CSpeed
    {
        private const double MILLIMETERS_PER_INCH = 25.4;

        private double _millimetersPerSecond;

        public void InMillimetersPerSecond(double millimetersPerSecond)
        {
            _millimetersPerSecond = millimetersPerSecond;
        }

        public void InInchesPerSecond(double inchesPerSecond)
        {
            _millimetersPerSecond = inchesPerSecond * MILLIMETERS_PER_INCH;
        }

        public double ToMillimetersPerSecond() => _millimetersPerSecond;

        public double ToInchesPerSecond() => _millimetersPerSecond / MILLIMETERS_PER_INCH;
    }
}
