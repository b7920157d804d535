using ESRI.ArcGIS.Video.Base.Model;

namespace ESRI.ArcGIS.Video.Integration.Model
{
    /// <summary>
    /// One bookmark of a video: its ID, the elapsed time and metadata timestamp it marks, and the
    /// user's name and description for it.
    /// </summary>
    public class VideoBookmarkInfo : AbstractNotifyPropertyChanged, IVideoBookmarkInfo
    {
        private string id;
        private string name;
        private string elapsedTime;
        private string unixTimeStamp;
        private string description;

        public string ID
        {
            get { return id; }
            set { id = value; OnPropertyChanged("ID"); }
        }

        public string Name
        {
            get { return name; }
            set { name = value; OnPropertyChanged("Name"); }
        }

        public string ElapsedTime
        {
            get { return elapsedTime; }
            set { elapsedTime = value; OnPropertyChanged("ElapsedTime"); }
        }

        public string UNIXTimeStamp
        {
            get { return unixTimeStamp; }
            set { unixTimeStamp = value; OnPropertyChanged("UNIXTimeStamp"); }
        }

        public string Description
        {
            get { return description; }
            set { description = value; OnPropertyChanged("Description"); }
        }
    }
}
