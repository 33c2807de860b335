using System.ComponentModel;

namespace NordeVan
{
    /// <summary>
    /// One tilt/sensor calibration point of a band, shown as a row of the band's data grid.
    /// The cell brushes are held as object so that the band model loads without WPF; the grid
    /// binds them as Background and the validators assign System.Windows.Media brushes.
    /// </summary>
    public class TiltSensorDataRow : INotifyPropertyChanged
    {
        private float? _tiltValue;
        private int? _sensorValue;
        private object _tiltBrush;
        private object _sensorBrush;

        public event PropertyChangedEventHandler PropertyChanged;

        public float? TiltValue { get { return _tiltValue; } set { if (value != _tiltValue) { _tiltValue = value; NotifyPropertyChanged("TiltValue"); } } }
        public int? SensorValue { get { return _sensorValue; } set { if (value != _sensorValue) { _sensorValue = value; NotifyPropertyChanged("SensorValue"); } } }
        public object TiltBrush { get { return _tiltBrush; } set { if (value != _tiltBrush) { _tiltBrush = value; NotifyPropertyChanged("TiltBrush"); } } }
        public object SensorBrush { get { return _sensorBrush; } set { if (value != _sensorBrush) { _sensorBrush = value; NotifyPropertyChanged("SensorBrush"); } } }

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
