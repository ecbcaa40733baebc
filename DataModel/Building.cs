namespace DataModel
{
    /// <summary>
    /// A building outline: its corners, joined into a polygon.
    /// </summary>
    public class Building : CoordinateList
    {
        private string m_id;

        public Building()
        {
            ConnectCoordinates = true;
        }

        public string ID
        {
            get { return m_id; }
            set
            {
                if (m_id == value)
                    return;

                m_id = value;
                OnPropertyChanged("ID");
            }
        }
    }
}
