namespace LannoTia.Shared.App.Domain
{
    /// <summary>
    /// A length, held in millimetres as the solder feeder reports it.
    /// </summary>
    public class CLength
    {
        public enum LengthUnit : byte
        {
            Millimeters = 0,
            Inches = 1
        }

        private const double MILLIMETERS_PER_INCH = 25.4;

        private double _millimeters;

        public void InMillimeters(double millimeters)
        {
            _millimeters = millimeters;
        }

        public void InInches(double inches)
        {
            _millimeters = inches * MILLIMETERS_PER_INCH;
        }

        public double ToMillimeters() => _millimeters;

        public double ToInches() => _millimeters / MILLIMETERS_PER_INCH;
    }
}
