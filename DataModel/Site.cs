/*
 * Holds the site's address and position; each setter returns early when the value is unchanged, so
 * PropertyChanged fires only on a real change, carrying the property's name.
 */
namespace DataModel
{
    /// <summary>
    /// The site's address and geocoded position. The maps follow its address.
    /// </summary>
    public class Site : ModelBase
    {
        private string m_address;
        private double m_latitude;
        private double m_longitude;

        public string Address
        {
            get { return m_address; }
            set
            {
                if (m_address == value)
                    return;

                m_address = value;
                OnPropertyChanged("Address");
            }
        }

        public double Latitude
        {
            get { return m_latitude; }
            set
            {
                // Exact double comparison: reassigning the same geocoded value raises nothing,
                // while any differing value, however small the difference, does.
                if (m_latitude == value)
                    return;

                m_latitude = value;
                OnPropertyChanged("Latitude");
            }
        }

        public double Longitude
        {
            get { return m_longitude; }
            set
            {
                if (m_longitude == value)
                    return;

                m_longitude = value;
                OnPropertyChanged("Longitude");
            }
        }
    }
}
