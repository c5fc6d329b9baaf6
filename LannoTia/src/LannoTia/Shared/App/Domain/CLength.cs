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

        private double _millimeters;

        public void InMillimeters(double millimeters)
        {
            _millimeters = millimeters;
        }

        public double ToMillimeters() => _millimeters;
    }
}
